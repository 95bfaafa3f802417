// Stand-in for Sharpnado.Tabs: a round button among the tabs; it is never selected, a tap runs TapCommand.
using System.Windows.Input;
using Xamarin.Forms;

namespace Sharpnado.Tabs
{
    /// <summary>
    /// The button properties are only stored. Nothing here draws the circle or its background,
    /// which the real TabButton does.
    /// </summary>
    public class TabButton : TabItem
    {
        public static readonly BindableProperty ButtonBackgroundColorProperty =
            BindableProperty.Create(nameof(ButtonBackgroundColor), typeof(Color), typeof(TabButton), Color.Default);

        public static readonly BindableProperty ButtonCircleSizeProperty =
            BindableProperty.Create(nameof(ButtonCircleSize), typeof(double), typeof(TabButton), -1d);

        public static readonly BindableProperty ButtonPaddingProperty =
            BindableProperty.Create(nameof(ButtonPadding), typeof(Thickness), typeof(TabButton), default(Thickness));

        public static readonly BindableProperty CornerRadiusProperty =
            BindableProperty.Create(nameof(CornerRadius), typeof(int), typeof(TabButton), 0);

        public static readonly BindableProperty TapCommandProperty =
            BindableProperty.Create(nameof(TapCommand), typeof(ICommand), typeof(TabButton));

        public Color ButtonBackgroundColor
        {
            get => (Color)GetValue(ButtonBackgroundColorProperty);
            set => SetValue(ButtonBackgroundColorProperty, value);
        }

        public double ButtonCircleSize
        {
            get => (double)GetValue(ButtonCircleSizeProperty);
            set => SetValue(ButtonCircleSizeProperty, value);
        }

        public Thickness ButtonPadding
        {
            get => (Thickness)GetValue(ButtonPaddingProperty);
            set => SetValue(ButtonPaddingProperty, value);
        }

        public int CornerRadius
        {
            get => (int)GetValue(CornerRadiusProperty);
            set => SetValue(CornerRadiusProperty, value);
        }

        public ICommand TapCommand
        {
            get => (ICommand)GetValue(TapCommandProperty);
            set => SetValue(TapCommandProperty, value);
        }
    }
}
