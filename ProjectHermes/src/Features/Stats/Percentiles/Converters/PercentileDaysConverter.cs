/*
 * Binding converter that turns an int day count into readable duration text through
 * ToReadableDuration; any other value passes through unchanged, and converting back throws.
 */
using System;
using System.Globalization;
using Xamarin.Forms;
using ProjectHermes.Infrastructure.ExtensionMethods;

namespace ProjectHermes.Features.Stats.Percentiles.Converters
{
    public class PercentileDaysConverter : IValueConverter
    {
        public PercentileDaysConverter()
        {
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is int intValue)
            {
                // An int of 45 becomes a 45-day TimeSpan before it is formatted.
                return new TimeSpan(intValue, 0, 0, 0).ToReadableDuration();
            }

            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
