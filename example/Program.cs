// The example: Android's part for the app on this machine. Without arguments it launches MainActivity
// as Android does; with "app" it starts behind MainActivity's app-integrity check, as tests do.
using System;
using Android.App;
using Android.OS;
using ProjectHermes;
using ProjectHermes.Droid;
using ProjectHermes.Droid.Helpers;
using ProjectHermes.Droid.Service;
using ProjectHermes.Features.Settings;
using ProjectHermes.Resources.Fonts;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace Example
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            if (args.Length > 1 || (args.Length == 1 && args[0] != "app"))
            {
                Console.Error.WriteLine("usage: dotnet run --project example [-- app]");
                return 2;
            }

            Activity activity = args.Length == 0 ? new MainActivity() : new AppActivity();
            return new Session(activity, () => new PushNotificationHandlerService(), new Screen(typeof(FontIcons), typeof(IconFont)), Console.Out).Run(Console.In);
        }

        /// <summary>
        /// A plain activity hosting the app: the app's logging (to standard error), the platform and
        /// Forms, then the app.
        /// </summary>
        private sealed class AppActivity : FormsAppCompatActivity
        {
            protected override void OnCreate(Bundle savedInstanceState)
            {
                LoggingHelper.ConfigureLogging();
                base.OnCreate(savedInstanceState);
                Xamarin.Essentials.Platform.Init(this, savedInstanceState);
                Forms.Init(this, savedInstanceState);
                LoadApplication(new App());
            }
        }
    }
}
