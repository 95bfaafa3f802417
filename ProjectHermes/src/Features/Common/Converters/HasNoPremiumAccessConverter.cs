/*
 * Yields true only when the bound value is an AccountType that lacks premium access. A null or
 * non-AccountType value yields false, so this is not the exact inverse of the premium-access
 * converter: both return false for such input.
 */
using System;
using ProjectHermes.Common.Representations.Enums;
using Xamarin.Forms;

namespace ProjectHermes.Features.Common.Converters
{
    public class HasNoPremiumAccessConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value is AccountType accountType
                && !accountType.HasPremiumAccess();
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
