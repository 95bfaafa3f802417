// Stand-in for Sharpnado.Tabs: a tab of a TabHostView, showing its icon and, when set, its badge.
using Xamarin.Forms;

namespace Sharpnado.Tabs
{
    public abstract class TabItem : ContentView
    {
        public static readonly BindableProperty IsSelectedProperty =
            BindableProperty.Create(nameof(IsSelected), typeof(bool), typeof(TabItem), false);

        public static readonly BindableProperty SelectedTabColorProperty =
            BindableProperty.Create(nameof(SelectedTabColor), typeof(Color), typeof(TabItem), Color.Default);

        public static readonly BindableProperty IconImageSourceProperty =
            BindableProperty.Create(nameof(IconImageSource), typeof(ImageSource), typeof(TabItem));

        public static readonly BindableProperty BadgeProperty =
            BindableProperty.Create(nameof(Badge), typeof(BadgeView), typeof(TabItem), propertyChanged: (bindable, oldValue, newValue) => ((Grid)((TabItem)bindable).Content).Children.Add((View)newValue));

        protected TabItem()
        {
            var icon = new Image();
            icon.SetBinding(Image.SourceProperty, new Binding(nameof(IconImageSource), source: this));
            Content = new Grid { Children = { icon } };
        }

        /// <summary>
        /// IsSelected changes nothing drawn in this stub, where the real tab tints its selected
        /// icon with SelectedTabColor.
        /// </summary>
        public bool IsSelected
        {
            get => (bool)GetValue(IsSelectedProperty);
            set => SetValue(IsSelectedProperty, value);
        }

        public Color SelectedTabColor
        {
            get => (Color)GetValue(SelectedTabColorProperty);
            set => SetValue(SelectedTabColorProperty, value);
        }

        public ImageSource IconImageSource
        {
            get => (ImageSource)GetValue(IconImageSourceProperty);
            set => SetValue(IconImageSourceProperty, value);
        }

        public BadgeView Badge
        {
            get => (BadgeView)GetValue(BadgeProperty);
            set => SetValue(BadgeProperty, value);
        }
    }
}
