// Stand-in for Sharpnado.Tabs: the badge shown on a tab.
using Xamarin.Forms;

namespace Sharpnado.Tabs
{
    public class BadgeView : Frame
    {
        public static readonly BindableProperty ShowIndicatorProperty =
            BindableProperty.Create(nameof(ShowIndicator), typeof(bool), typeof(BadgeView), false);

        public bool ShowIndicator
        {
            get => (bool)GetValue(ShowIndicatorProperty);
            set => SetValue(ShowIndicatorProperty, value);
        }
    }
}
