// Stand-in for Sharpnado.Tabs: shows only the child at SelectedIndex and loads a lazy view the first time it is shown.
using Xamarin.Forms;

namespace Sharpnado.Tabs
{
    public class ViewSwitcher : Grid
    {
        public static readonly BindableProperty SelectedIndexProperty =
            BindableProperty.Create(nameof(SelectedIndex), typeof(int), typeof(ViewSwitcher), -1, BindingMode.TwoWay, propertyChanged: (bindable, oldValue, newValue) => ((ViewSwitcher)bindable).ShowSelected());

        public int SelectedIndex
        {
            get => (int)GetValue(SelectedIndexProperty);
            set => SetValue(SelectedIndexProperty, value);
        }

        /// <summary>
        /// Only stored: this stub shows the selected view at once whatever the value, where
        /// Sharpnado's ViewSwitcher animates the view it reveals when Animate is set.
        /// </summary>
        public bool Animate { get; set; }

        protected override void OnChildAdded(Element child)
        {
            base.OnChildAdded(child);
            ShowSelected();
        }

        private void ShowSelected()
        {
            for (var i = 0; i < Children.Count; i++)
            {
                var view = Children[i];
                view.IsVisible = i == SelectedIndex;
                if (view.IsVisible && view is ILazyView lazyView && !lazyView.IsLoaded)
                {
                    lazyView.LoadView();
                }
            }
        }
    }
}
