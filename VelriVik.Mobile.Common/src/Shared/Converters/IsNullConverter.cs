/*
 * Yields true only for null and false for any other value; a binding that writes back gets
 * NotSupportedException.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace VelriVik.Mobile.Common.Shared.Converters
{
    public class IsNullConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value == null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
