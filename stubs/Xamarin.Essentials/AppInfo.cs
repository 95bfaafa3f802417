// Stand-in for Xamarin.Essentials: AppInfo, read from the running app's own assembly and the device's theme.
using System;
using System.Reflection;
using Xamarin.Forms;

namespace Xamarin.Essentials
{
    public static class AppInfo
    {
        public static string PackageName => "com.velrivik.projecthermes";

        public static string Name => AppAssembly.GetCustomAttribute<AssemblyProductAttribute>()?.Product ?? AppAssembly.GetName().Name;

        /// <summary>
        /// Major.minor.build of the app's assembly version, e.g. "1.0.0".
        /// </summary>
        public static string VersionString => AppAssembly.GetName().Version.ToString(3);

        /// <summary>
        /// The revision of the app's assembly version, as Android's version code.
        /// </summary>
        public static string BuildString => AppAssembly.GetName().Version.Revision.ToString();

        /// <summary>
        /// The theme of the device's system (the Forms platform's), Unspecified before Forms.Init.
        /// Numbered as OSAppTheme, since callers cast between the two.
        /// </summary>
        public static AppTheme RequestedTheme => (AppTheme)(int)(FormsPlatform.Services?.RequestedTheme ?? OSAppTheme.Unspecified);

        /// <summary>
        /// The app is the running Forms Application's assembly, else the program started.
        /// </summary>
        private static Assembly AppAssembly => Application.Current?.GetType().Assembly ?? Assembly.GetEntryAssembly();
    }

    public enum AppTheme
    {
        Unspecified = 0,
        Light = 1,
        Dark = 2
    }
}
