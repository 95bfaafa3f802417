/*
 * Combines several bound values into one boolean that is true only when every value is a boolean
 * true, and in reverse can only spread a true result back to every binding.
 */
using System;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;

namespace VelriVik.Mobile.Common.Shared.Converters
{
    public class AllTrueMultiConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values == null || !targetType.IsAssignableFrom(typeof(bool)))
                return false;

            // An empty array gives true because All holds when there is nothing to check; a null
            // or non-bool entry makes the result false.
            return values.All(t => t is bool && ((bool)t));
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            if (value is bool boolValue)
            {
                if (targetTypes.All(t => t.IsAssignableFrom(typeof(bool))))
                {
                    if (boolValue)
                    {
                        return targetTypes.Select(t => (object)true).ToArray();
                    }
                }
            }

            // A false value cannot be split back, since any single false input could have caused
            // it, so no values are returned.
            return null;
        }
    }
}
