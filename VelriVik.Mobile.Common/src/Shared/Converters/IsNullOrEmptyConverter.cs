/*
 * Mirrors IsNotNullOrEmptyConverter with the result inverted, giving true for null, blank strings
 * and empty sequences; converting back is not supported.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;

namespace VelriVik.Mobile.Common.Shared.Converters
{
    public class IsNullOrEmptyConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            //Check for strings before checking Enumerable since a string is IEnumerable
            if (value is string inputString)
            {
                // Text made only of whitespace counts as empty, so "  " gives true.
                return string.IsNullOrWhiteSpace(inputString);
            }
            else if (value is IEnumerable<object> inputEnumerable)
            {
                // Covariance lets only sequences of reference-type elements match here; a
                // List<int> drops to the null check and gives false even when it has no items.
                return inputEnumerable != null && !inputEnumerable.Any();
            }
            
            return value == null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
