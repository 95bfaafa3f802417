/*
 * Opens the system's details screen for this app, where the user can change its permissions.
 */
using Android.App;
using Android.Content;
using Android.Net;
using VelriVik.Mobile.Common.Shared.Services.OperatingSystem;
using Xamarin.Essentials;

[assembly: Xamarin.Forms.Dependency(typeof(VelriVik.Mobile.Common.Platforms.Android.Services.OperatingSystem.OperatingSystemSettingsService))]

// ReSharper disable once CheckNamespace
namespace VelriVik.Mobile.Common.Platforms.Android.Services.OperatingSystem
{
    public class OperatingSystemSettingsService : IOperatingSystemSettingsService
    {
        public void OpenApplicationSettings()
        {
            var activity = Platform.CurrentActivity ?? Platform.AppContext;
            var appSettingsIntent = new Intent();
            appSettingsIntent.SetAction("android.settings.APPLICATION_DETAILS_SETTINGS");
            appSettingsIntent.SetData(Uri.Parse("package:" + Application.Context.PackageName));
            // NoHistory keeps the settings screen out of the back stack once the user leaves it.
            appSettingsIntent.AddFlags(ActivityFlags.NoHistory);
            // Starting an activity from a non-activity context requires NewTask on Android.
            if (!(activity is Activity))
                appSettingsIntent.AddFlags(ActivityFlags.NewTask);
            activity.StartActivity(appSettingsIntent);
        }
    }
}
