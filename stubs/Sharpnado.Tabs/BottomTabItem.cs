// Stand-in for Sharpnado.Tabs: a selectable bottom-bar tab.
using Xamarin.Forms;

namespace Sharpnado.Tabs
{
    public class BottomTabItem : TabItem
    {
        public static readonly BindableProperty IsTextVisibleProperty =
            BindableProperty.Create(nameof(IsTextVisible), typeof(bool), typeof(BottomTabItem), true);

        public static readonly BindableProperty UnselectedIconColorProperty =
            BindableProperty.Create(nameof(UnselectedIconColor), typeof(Color), typeof(BottomTabItem), Color.Default);

        public static readonly BindableProperty IconSizeProperty =
            BindableProperty.Create(nameof(IconSize), typeof(double), typeof(BottomTabItem), 30d);

        public bool IsTextVisible
        {
            get => (bool)GetValue(IsTextVisibleProperty);
            set => SetValue(IsTextVisibleProperty, value);
        }

        public Color UnselectedIconColor
        {
            get => (Color)GetValue(UnselectedIconColorProperty);
            set => SetValue(UnselectedIconColorProperty, value);
        }

        public double IconSize
        {
            get => (double)GetValue(IconSizeProperty);
            set => SetValue(IconSizeProperty, value);
        }
    }
}
