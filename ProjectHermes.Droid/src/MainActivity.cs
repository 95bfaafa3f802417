/*
 * Starts and hosts the Android side of the Xamarin.Forms app. OnCreate applies the theme,
 * initialises logging, ads and UI libraries, creates notification channels and loads the Forms
 * App. After loading, it schedules a periodic background sync, checks the app signature and passes
 * any notification-tap intent on. Login results from Google and Facebook come back through
 * OnActivityResult and use the static CallbackManager created at the start of OnCreate.
 */
using System;
using System.Collections.Generic;
using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Gms.Ads;
using Android.OS;
using Android.Runtime;
using Android.Views;
using AndroidX.Work;
using Xamarin.Facebook;
using VelriVik.Mobile.Auth.Common.Platforms.Android.Services.Authentication.Providers;
using DryIoc;
using FFImageLoading.Forms.Platform;
using Java.Util.Concurrent;
using Plugin.LocalNotification;
using Plugin.LocalNotification.Platform.Droid;
using ProjectHermes.Droid.Helpers;
using ProjectHermes.Droid.Service;
using ProjectHermes.Resources;
using Serilog;
using VelriVik.Mobile.Common.Shared.Helpers;
using VelriVik.Mobile.Common.Shared.Services.App;
using Acr.UserDialogs;
using Sharpnado.HorizontalListView.Droid;
using Syncfusion.XForms.Android.PopupLayout;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Task = System.Threading.Tasks.Task;

namespace ProjectHermes.Droid
{
    /// <summary>
    /// SingleInstance reuses the running activity, so later launches, deep links and notification
    /// taps arrive through OnNewIntent rather than OnCreate. Orientation and screen-size changes do
    /// not recreate the activity.
    /// </summary>
    [Activity(Label = "@string/ApplicationTitle", Name = "com.velrivik.projecthermes.MainActivity", Icon = "@mipmap/icon", Theme = "@style/SplashScreenTheme", MainLauncher = true, LaunchMode = LaunchMode.SingleInstance, ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize, ScreenOrientation = ScreenOrientation.Portrait)]
    [IntentFilter(new[] { Intent.ActionView }, Categories = new[] { Intent.CategoryDefault, Intent.CategoryBrowsable }, DataScheme = "https", DataHost = "www.nuborntracker.example", DataPath = "/nuborntracker/linkUser.html", AutoVerify = true)]
    [IntentFilter(new[] { Intent.ActionView }, Categories = new[] { Intent.CategoryDefault, Intent.CategoryBrowsable }, DataScheme = "nuborntracker")]
    public class MainActivity : FormsAppCompatActivity
    {
        // Static and assigned first in OnCreate, because OnActivityResult forwards Facebook login
        // results to it.
        public static ICallbackManager CallbackManager;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            CallbackManager = CallbackManagerFactory.Create();

            // Runs before base.OnCreate so the chosen theme replaces the splash theme before any
            // view is built.
            SetAndroidThemeColors();

            LoggingHelper.ConfigureLogging();

            base.OnCreate(savedInstanceState);

            ConfigureAdvertising();

            Platform.Init(this, savedInstanceState);

            // Forms must be initialised before LoadApplication creates the App.
            Xamarin.Forms.Forms.Init(this, savedInstanceState);

            UserDialogs.Init(this);

            SfPopupLayoutRenderer.Init();
            
            SharpnadoInitializer.Initialize(loggerEnable: false, measureEnable: false);

            CachedImageRenderer.Init(true);
            CachedImageRenderer.InitImageViewHandler();

            ConfigureNotificationChannels();

            LoadApplication(new App());

            SetupSyncBackgroundWorker();

            // Runs after LoadApplication, so the Forms DependencyService lookup inside it can
            // resolve the platform service.
            CheckAppIntegrity();

            // Handles the launch intent when the app is cold-started by tapping a notification.
            NotificationCenter.NotifyNotificationTapped(Intent);

            // AdjustPan shifts the window up for the soft keyboard instead of resizing the layout.
            Window?.SetSoftInputMode(SoftInput.AdjustPan);

            Window?.AddFlags(WindowManagerFlags.Fullscreen);
            Window?.ClearFlags(WindowManagerFlags.ForceNotFullscreen);
        }

        private void ConfigureAdvertising()
        {
            MobileAds.Initialize(this);
        }

        private void SetAndroidThemeColors()
        {
            // When the container is null, a ThemeHelper with empty resource lists is used only to
            // read PreferredTheme.
            var themeHelper = App.Container?.Resolve<IThemeHelper>() ?? 
                              new ThemeHelper(new List<ResourceDictionary>(), new List<ResourceDictionary>());
            var platformTheme = themeHelper.PreferredTheme;

            // Any value other than Dark or Light leaves the splash theme from the Activity
            // attribute in place.
            switch (platformTheme)
            {
                case OSAppTheme.Dark:
                    SetTheme(Resource.Style.TechTargets_FormsApp_DarkTheme_NoActionBar);
                    break;
                case OSAppTheme.Light:
                    SetTheme(Resource.Style.TechTargets_FormsApp_LightTheme_NoActionBar);
                    break;

            }
        }

        // Called from OnCreate once the app is loaded.
        private static void SetupSyncBackgroundWorker()
        {
            // Repeats every 45 minutes, with the first run 10 minutes after it is enqueued.
            var backgroundWorkRequest = new PeriodicWorkRequest.Builder(typeof(SyncClientListenableWorker), TimeSpan.FromMinutes(45))
                .SetInitialDelay(10, TimeUnit.Minutes)
                .Build();

            // Replace means each OnCreate cancels the existing work with this unique name and
            // enqueues it again, which restarts the 10-minute initial delay.
            WorkManager.GetInstance(Platform.AppContext).EnqueueUniquePeriodicWork("SyncClientListenableWorker",
                ExistingPeriodicWorkPolicy.Replace, (PeriodicWorkRequest)backgroundWorkRequest);
        }

        private static void ConfigureNotificationChannels()
        {
            NotificationCenter.CreateNotificationChannel(new NotificationChannelRequest
            {
                Id = "General",
                Name = MobileResources.General,
                Description = MobileResources.General,
                Sound = Resource.Raw.dingbell.ToString(),
            });

            NotificationCenter.CreateNotificationChannel(new NotificationChannelRequest
            {
                Id = "ActivityReminders",
                Name = MobileResources.Reminders,
                Description = MobileResources.RemindersDescription,
                Sound = Resource.Raw.dingbell.ToString(),
                VibrationPattern = new long[] {0, 400, 200, 400}
            });

            // Low importance with no sound or vibration, so in-progress notifications stay quiet.
            NotificationCenter.CreateNotificationChannel(new NotificationChannelRequest
            {
                Id = "InProgressActivities",
                Name = MobileResources.InProgressReminders,
                Description = MobileResources.InProgressRemindersDescription,
                Importance = NotificationImportance.Low,
                Sound = string.Empty,
                EnableVibration = false,
            });
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            // Passes the result to Xamarin.Essentials so its pending permission requests can
            // complete.
            Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);

            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            // Each login provider receives the same result, so the Facebook SDK callback and both
            // auth services all see it.
            CallbackManager.OnActivityResult(requestCode, Convert.ToInt32(resultCode), data);
            GoogleAuthService.HandleActivityResult(requestCode, resultCode, data);
            FacebookAuthService.HandleActivityResult(requestCode, resultCode, data);
        }

        private static void CheckAppIntegrity()
        {
            var appIntegrityService = DependencyService.Get<IAppIntegrityService>();
            // If the signature is not in the allowed list, the error is logged and the process
            // exits with code 0 right away.
            if (!appIntegrityService.IsValid(AppSettings.Security.ValidAndroidAppSignatures))
            {
                Log.Error("Security - App Integrity Breach Detected");
                System.Environment.Exit(0);
            }
        }

        protected override void OnNewIntent(Intent intent)
        {
            base.OnNewIntent(intent);
            
            // Needed because SingleInstance sends notification taps to the running activity here
            // instead of to OnCreate.
            NotificationCenter.NotifyNotificationTapped(intent);
        }
    }
}
