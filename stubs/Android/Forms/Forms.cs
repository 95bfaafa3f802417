// Stand-in for Xamarin.Forms.Platform.Android: Forms.Init and ExportRendererAttribute (namespace Xamarin.Forms), which let Xamarin.Forms run on the stand-in device.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using Android.Content;
using Android.OS;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace Xamarin.Forms
{
    public static class Forms
    {
        public static bool IsInitialized { get; private set; }

        /// <summary>
        /// Sets the platform services (main-thread queue, timers, assemblies, named sizes), the
        /// device's screen and idiom, the system styles, and registers every ExportRenderer,
        /// ExportEffect and Dependency attribute of the app's assemblies.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Init(Context activity, Bundle bundle)
        {
            MainQueue.SetMainThread();
            LoadAppAssemblies(activity.GetType().Assembly, Assembly.GetCallingAssembly());

            Device.PlatformServices = new AndroidPlatformServices(activity);
            Device.Info = new AndroidDeviceInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            Device.SetFlowDirection(FlowDirection.LeftToRight);
            DependencyService.Register<ISystemResourcesProvider, ResourcesProvider>();
            Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });
            IsInitialized = true;
        }

        /// <summary>
        /// Xamarin.Android loads all of the app's assemblies at start; here they are the ones that
        /// the activity's, the caller's and the entry assembly reference, directly or not.
        /// </summary>
        private static void LoadAppAssemblies(Assembly activityAssembly, Assembly callingAssembly)
        {
            var seen = new HashSet<string>();
            var pending = new Stack<Assembly>(new[] { activityAssembly, callingAssembly, Assembly.GetEntryAssembly() });
            while (pending.Count > 0)
            {
                var assembly = pending.Pop();
                if (assembly == null || !seen.Add(assembly.FullName))
                {
                    continue;
                }

                foreach (var reference in assembly.GetReferencedAssemblies())
                {
                    try
                    {
                        pending.Push(Assembly.Load(reference));
                    }
                    catch (Exception ex) when (ex is System.IO.FileNotFoundException || ex is System.IO.FileLoadException || ex is BadImageFormatException)
                    {
                        // Not shipped with the app: it can hold nothing to register.
                    }
                }
            }
        }
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target)
        {
        }
    }
}
