// Stand-in for Sharpnado.Forms.HorizontalListView: a pager that shows the item at CurrentIndex, built from ItemsSource and ItemTemplate (a ViewCell template gives its View).
using System.Collections;
using System.Collections.Specialized;
using System.Linq;
using Xamarin.Forms;

[assembly: XmlnsDefinition("http://sharpnado.com", "Sharpnado.HorizontalListView.RenderedViews")]

namespace Sharpnado.HorizontalListView.RenderedViews
{
    public class HorizontalListView : ContentView
    {
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(HorizontalListView), propertyChanged: OnItemsSourceChanged);

        public static readonly BindableProperty ItemTemplateProperty =
            BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(HorizontalListView), propertyChanged: (bindable, oldValue, newValue) => ((HorizontalListView)bindable).ShowCurrentItem());

        public static readonly BindableProperty ColumnCountProperty =
            BindableProperty.Create(nameof(ColumnCount), typeof(int), typeof(HorizontalListView), 0);

        public static readonly BindableProperty SnapStyleProperty =
            BindableProperty.Create(nameof(SnapStyle), typeof(SnapStyle), typeof(HorizontalListView), SnapStyle.None);

        public static readonly BindableProperty CurrentIndexProperty =
            BindableProperty.Create(nameof(CurrentIndex), typeof(int), typeof(HorizontalListView), -1, BindingMode.TwoWay, propertyChanged: (bindable, oldValue, newValue) => ((HorizontalListView)bindable).ShowCurrentItem());

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public DataTemplate ItemTemplate
        {
            get => (DataTemplate)GetValue(ItemTemplateProperty);
            set => SetValue(ItemTemplateProperty, value);
        }

        /// <summary>
        /// ColumnCount and SnapStyle are only stored: nothing here reads them, whereas the library
        /// lays out and snaps its items by them.
        /// </summary>
        public int ColumnCount
        {
            get => (int)GetValue(ColumnCountProperty);
            set => SetValue(ColumnCountProperty, value);
        }

        public SnapStyle SnapStyle
        {
            get => (SnapStyle)GetValue(SnapStyleProperty);
            set => SetValue(SnapStyleProperty, value);
        }

        public int CurrentIndex
        {
            get => (int)GetValue(CurrentIndexProperty);
            set => SetValue(CurrentIndexProperty, value);
        }

        private static void OnItemsSourceChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var listView = (HorizontalListView)bindable;
            if (oldValue is INotifyCollectionChanged oldItems)
            {
                oldItems.CollectionChanged -= listView.OnItemsChanged;
            }

            if (newValue is INotifyCollectionChanged newItems)
            {
                newItems.CollectionChanged += listView.OnItemsChanged;
            }

            listView.ShowCurrentItem();
        }

        private void OnItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            ShowCurrentItem();
        }

        /// <summary>
        /// The view is rebuilt from the template on every change of index, items or template. With
        /// the default index of -1, an index past the end or a null item, nothing shows. The
        /// library instead lays out every item in a scrolling row.
        /// </summary>
        private void ShowCurrentItem()
        {
            var item = ItemsSource?.Cast<object>().ElementAtOrDefault(CurrentIndex);
            if (item == null || ItemTemplate == null)
            {
                Content = null;
                return;
            }

            var content = ItemTemplate.CreateContent();
            var view = content as View ?? ((ViewCell)content).View;
            view.BindingContext = item;
            Content = view;
        }
    }
}
