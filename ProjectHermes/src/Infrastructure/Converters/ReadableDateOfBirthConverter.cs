/*
 * Value converter that shows a DateTime as the time elapsed until now, using ToReadableDuration;
 * converting back is unsupported.
 */
using System;
using System.Globalization;

using ProjectHermes.Infrastructure.ExtensionMethods;

using Xamarin.Forms;

namespace ProjectHermes.Infrastructure.Converters
{
    public class ReadableDateOfBirthConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            DateTime dateTime;

            if (value is DateTime)
            {
                dateTime = (DateTime)value;
            }
            else
            {
                // Null or any non-DateTime value yields an empty string instead of throwing, so an
                // unset binding renders blank.
                return "";
            }

            return dateTime.ToReadableDuration();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
