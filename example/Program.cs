// The example: Android's part for the app on this machine. Without arguments it launches MainActivity
// as Android does; with "app" it starts behind MainActivity's app-integrity check, as tests do.
using System;
using Android.App;
using Android.Content;
using Android.OS;
using ProjectHermes;
using ProjectHermes.Droid;
using ProjectHermes.Droid.Helpers;
using ProjectHermes.Droid.Service;
using ProjectHermes.Features.Settings;
using ProjectHermes.Resources.Fonts;
using VelriVik.Mobile.Auth.Common.Platforms.Android.Services.Authentication.Providers;
using Xamarin.Facebook;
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
        /// Forms, then the app; sign-in results are handed on as MainActivity hands them.
        /// </summary>
        private sealed class AppActivity : FormsAppCompatActivity
        {
            protected override void OnCreate(Bundle savedInstanceState)
            {
                MainActivity.CallbackManager = CallbackManagerFactory.Create();
                LoggingHelper.ConfigureLogging();
                base.OnCreate(savedInstanceState);
                Xamarin.Essentials.Platform.Init(this, savedInstanceState);
                Forms.Init(this, savedInstanceState);
                LoadApplication(new App());
            }

            protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
            {
                base.OnActivityResult(requestCode, resultCode, data);
                MainActivity.CallbackManager.OnActivityResult(requestCode, Convert.ToInt32(resultCode), data);
                GoogleAuthService.HandleActivityResult(requestCode, resultCode, data);
                FacebookAuthService.HandleActivityResult(requestCode, resultCode, data);
            }
        }
    }
}
