/*
 * Maps a repeating flag to a schedule index and back: repeating is 0 and one-off is 1, and only
 * index 0 converts back to repeating; values of other types give 0 or false.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace ProjectHermes.Features.Settings.Reminders.Converters
{
    public class ReminderScheduleConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if(value is bool isRepeating)
                return isRepeating ? 0 : 1;

            return 0;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is int schedule)
                return schedule == 0;

            return false;
        }
    }
}
