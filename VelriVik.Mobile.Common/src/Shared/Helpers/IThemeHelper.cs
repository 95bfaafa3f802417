/*
 * Declares a preferred OSAppTheme that can be set and read, a method to apply it, and its
 * preferences key name.
 */
using Xamarin.Forms;

namespace VelriVik.Mobile.Common.Shared.Helpers
{
    public interface IThemeHelper
    {
        void SetPreferredTheme(OSAppTheme userSelectedTheme);
        void ApplyTheme();
        string PreferredThemePreferencesKey { get; }
        OSAppTheme PreferredTheme { get; }
    }
}
