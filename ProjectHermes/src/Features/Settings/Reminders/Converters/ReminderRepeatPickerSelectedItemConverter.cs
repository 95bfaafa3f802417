/*
 * Converts a repeat interval between a TimeSpan and the three strings the repeat picker selects,
 * using a single space for zero days or zero hours as the picker's blank entries do.
 */
using System;
using System.Globalization;
using System.Collections.Generic;
using Xamarin.Forms;

namespace ProjectHermes.Features.Settings.Reminders.Converters
{
    public class ReminderRepeatPickerSelectedItemConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // For example 1 day 2 hours 30 minutes gives "1","2","30", and 90 minutes gives "
            // ","1","30"; seconds are dropped.
            if (value is TimeSpan timeSpan)
            {
                var days = timeSpan.Days == 0 ? " " : $"{timeSpan.Days}";
                var hours = timeSpan.Hours == 0 ? " " : $"{timeSpan.Hours}";
                var minutes = $"{timeSpan.Minutes}";

                return new List<object>
                {
                    days,
                    hours,
                    minutes
                };
            }

            // Anything that is not a TimeSpan selects one hour: blank days, 1 hour, 0 minutes.
            return new List<object>
                {
                    " ",
                    "1",
                    "0"
                };
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Blank day or hour strings become 0; any other string must parse as an integer or
            // int.Parse throws. A value that is not a list falls back to one hour.
            if(value is IList<object> timeList)
            {
                var days = timeList[0].ToString() == " " ? 0 : int.Parse(timeList[0].ToString());
                var hours = timeList[1].ToString() == " " ? 0 : int.Parse(timeList[1].ToString());
                var minutes = int.Parse(timeList[2].ToString());

                return new TimeSpan(days, hours, minutes, 0);
            }

            return new TimeSpan(0, 1, 0, 0);
        }
    }
}
