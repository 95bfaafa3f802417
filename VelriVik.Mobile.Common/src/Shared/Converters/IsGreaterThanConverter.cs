/*
 * Gives true when a boxed int value is larger than the integer in the converter parameter, e.g.
 * value 5 with parameter "3" gives true.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace VelriVik.Mobile.Common.Shared.Converters
{
    public class IsGreaterThanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A non-int value, or a parameter that does not parse (null included), gives false.
            return value is int number && int.TryParse(parameter?.ToString(), out var greaterThanAmount)
                ? number > greaterThanAmount
                : false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
