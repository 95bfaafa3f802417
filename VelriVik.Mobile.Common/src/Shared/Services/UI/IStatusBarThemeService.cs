/*
 * Declares setting the status bar colour for a given OSAppTheme.
 */
using Xamarin.Forms;

namespace VelriVik.Mobile.Common.Shared.Services.UI
{
    public interface IStatusBarThemeService
    {
        void SetStatusBarColor(OSAppTheme theme);
    }
}
