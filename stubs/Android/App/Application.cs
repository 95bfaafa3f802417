// Stand-in for Mono.Android: Android.App.Application, Service, ActivityManager, NotificationImportance and the manifest attributes.
using System;
using Android.Content;

namespace Android.App
{
    public class Application : Context
    {
        public static Context Context { get; } = new Application();
    }

    /// <summary>
    /// This Service is not abstract and has no OnBind, unlike Android's Service, whose subclasses
    /// must implement OnBind.
    /// </summary>
    public class Service : Context
    {
    }

    public class ActivityManager
    {
        /// <summary>
        /// The process is in the foreground while one of its activities is resumed.
        /// </summary>
        public static void GetMyMemoryState(RunningAppProcessInfo outState)
        {
            // Only Foreground or Cached come out here; Android also reports other levels, such as
            // Visible or Service.
            outState.Importance = Instrumentation.HasResumedActivity ? Importance.Foreground : Importance.Cached;
        }

        public class RunningAppProcessInfo
        {
            public Importance Importance { get; set; }
        }
    }

    public enum Importance
    {
        Foreground = 100,
        Cached = 400,
    }

    public enum NotificationImportance
    {
        Low = 2,
        Default = 3,
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }

        public string Name { get; set; }

        public string Icon { get; set; }

        public string Theme { get; set; }

        public bool MainLauncher { get; set; }

        public Content.PM.LaunchMode LaunchMode { get; set; }

        public Content.PM.ConfigChanges ConfigurationChanges { get; set; }

        public Content.PM.ScreenOrientation ScreenOrientation { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions)
        {
            Actions = actions;
        }

        public string[] Actions { get; }

        public string[] Categories { get; set; }

        public string DataScheme { get; set; }

        public string DataHost { get; set; }

        public string DataPath { get; set; }

        public bool AutoVerify { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceAttribute : Attribute
    {
    }
}
