/*
 * Colours the Android status bar from the app resource "StatusBarColor" and picks the status bar
 * icon style for the given theme. The window changes are posted to the main thread.
 */
using System;
using Android.OS;
using Android.Views;
using VelriVik.Mobile.Common.Shared.Services.UI;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.Dependency(typeof(VelriVik.Mobile.Common.Platforms.Android.Services.UI.StatusBarThemeService))]

// ReSharper disable once CheckNamespace
namespace VelriVik.Mobile.Common.Platforms.Android.Services.UI
{
    public class StatusBarThemeService : IStatusBarThemeService
    {
        private const string StatusBarColorResourceKey = "StatusBarColor";

        public void SetStatusBarColor(OSAppTheme theme)
        {
            // The resource lookup comes first, so a missing key throws even on devices too old for
            // the colour to be applied.
            if (!Application.Current.Resources.TryGetValue(StatusBarColorResourceKey, out var resourceObject))
            {
                throw new ArgumentException("Cannot find the Resource Key called 'StatusBarColor' which specifies the color of the StatusBar in Android");
            }
            
            if ((int)Build.VERSION.SdkInt < (int)BuildVersionCodes.Lollipop)
            {
                return;
            }

            Device.BeginInvokeOnMainThread(() =>
            {
                var window = Platform.CurrentActivity.Window;

                if (window is null)
                {
                    return;
                }
                window.AddFlags(WindowManagerFlags.DrawsSystemBarBackgrounds);
                window.ClearFlags(WindowManagerFlags.TranslucentStatus);
                // The resource is cast to a Forms Color, so it must hold one, and the cast runs
                // inside the posted main-thread action.
                window.SetStatusBarColor(((Color)resourceObject).ToAndroid());

                if ((int)Build.VERSION.SdkInt >= (int)BuildVersionCodes.M)
                {
                    var decorView = window.DecorView;
                    // On API 23 and later, Light sets only the light status bar flag, which gives
                    // dark icons. Dark resets the flags to Visible, and other themes keep the
                    // current flags.
                    decorView.SystemUiVisibility = theme switch
                    {
                        OSAppTheme.Light => (StatusBarVisibility)SystemUiFlags.LightStatusBar,
                        OSAppTheme.Dark => StatusBarVisibility.Visible,
                        _ => window.DecorView.SystemUiVisibility
                    };
                }
            });
        }
    }
}
