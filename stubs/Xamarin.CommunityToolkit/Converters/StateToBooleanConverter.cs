// Stand-in for Xamarin.CommunityToolkit: true when the layout state is StateToCompare.
using System;
using System.Globalization;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.Converters
{
    public class StateToBooleanConverter : IValueConverter
    {
        public LayoutState StateToCompare { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is LayoutState state && state == StateToCompare;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
