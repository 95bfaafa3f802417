/*
 * Turns a whole number of seconds into an hours:minutes:seconds string for display, and parses
 * such a string back into whole seconds.
 */
using System;
using Xamarin.Forms;

namespace ProjectHermes.Features.Common.Converters
{
    public class DurationToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is int num)
            {
                // A negative count of seconds shows as blank rather than as a negative time.
                if (num < 0)
                    return string.Empty;

                TimeSpan t = TimeSpan.FromSeconds(num);
                // The hh specifier prints only the hours part, which runs from 0 to 23, so 3725
                // seconds gives "01:02:05".
                return t.ToString("hh\\:mm\\:ss");
            }

            return string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is string text)
            {
                if (TimeSpan.TryParse(text, out TimeSpan t))
                {
                    // Any fraction of a second is cut off by the cast to int, not rounded.
                    return (int)t.TotalSeconds;
                }
            }

            // A non-string value or text that TimeSpan cannot parse both come back as 0.
            return 0;
        }
    }
}
