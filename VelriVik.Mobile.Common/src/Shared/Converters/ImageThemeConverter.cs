/*
 * Turns a bound string that holds a {0} placeholder into a theme-specific name by inserting
 * "Light" or "Dark". The theme comes from the stored preferred theme, with the system theme as a
 * fallback.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using VelriVik.Mobile.Common.Shared.Helpers;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace VelriVik.Mobile.Common.Shared.Converters
{
    public class ImageThemeConverter : IValueConverter
    {
        private readonly IThemeHelper _themeHelper;

        public ImageThemeConverter()
        {
            // Empty dictionary lists are enough here, because only PreferredTheme is read, and
            // that value comes from stored preferences rather than from the dictionaries.
            _themeHelper = new ThemeHelper(new List<ResourceDictionary>(),
                new List<ResourceDictionary>());
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is string str)
            {
                var theme = _themeHelper.PreferredTheme;
                if (theme == OSAppTheme.Unspecified)
                {
                    // A system theme that is unspecified counts as light, the same rule
                    // ThemeHelper uses.
                    theme = AppInfo.RequestedTheme == AppTheme.Unspecified ||
                            AppInfo.RequestedTheme == AppTheme.Light
                        ? OSAppTheme.Light
                        : OSAppTheme.Dark;
                }

                // For example, "logo_{0}.png" becomes "logo_Dark.png" in dark mode and
                // "logo_Light.png" in light mode.
                return theme switch
                {
                    OSAppTheme.Light => string.Format(str, "Light"),
                    OSAppTheme.Dark => string.Format(str, "Dark"),
                    _ => str
                };
            }

            // Non-string values give an empty string rather than null.
            return "";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return false;
        }
    }
}
