// Stand-in for Syncfusion SfPicker (Syncfusion.SfPicker.XForms): a plain Forms view, the header
// text over one Forms picker per column. An ItemsSource of lists gives one column per list, and
// SelectedItem then holds one item per column, as an ObservableCollection<object>.
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;

namespace Syncfusion.SfPicker.XForms
{
    public class SfPicker : ContentView
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(object), typeof(SfPicker), propertyChanged: OnColumnsChanged);

        public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(SfPicker), propertyChanged: (b, o, n) => ((SfPicker)b).ShowSelection());

        public static readonly BindableProperty ColumnHeaderTextProperty = BindableProperty.Create(nameof(ColumnHeaderText), typeof(object), typeof(SfPicker), propertyChanged: OnColumnsChanged);

        public static readonly BindableProperty ShowColumnHeaderProperty = BindableProperty.Create(nameof(ShowColumnHeader), typeof(bool), typeof(SfPicker), false, propertyChanged: OnColumnsChanged);

        public static readonly BindableProperty HeaderTextProperty = BindableProperty.Create(nameof(HeaderText), typeof(string), typeof(SfPicker), propertyChanged: (b, o, n) => ((SfPicker)b)._header.Text = (string)n);

        /// <summary>
        /// BorderColor, ColumnHeaderBackgroundColor, ColumnHeaderTextColor and
        /// UnSelectedItemTextColor are only stored in this stub and nothing here draws with them,
        /// while Syncfusion's picker uses them to draw its border, column headers and unselected
        /// items.
        /// </summary>
        public static readonly BindableProperty BorderColorProperty = BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(SfPicker), Color.Default);

        public static readonly BindableProperty HeaderBackgroundColorProperty = BindableProperty.Create(nameof(HeaderBackgroundColor), typeof(Color), typeof(SfPicker), Color.Default, propertyChanged: (b, o, n) => ((SfPicker)b)._header.BackgroundColor = (Color)n);

        public static readonly BindableProperty HeaderTextColorProperty = BindableProperty.Create(nameof(HeaderTextColor), typeof(Color), typeof(SfPicker), Color.Default, propertyChanged: (b, o, n) => ((SfPicker)b)._header.TextColor = (Color)n);

        public static readonly BindableProperty ColumnHeaderBackgroundColorProperty = BindableProperty.Create(nameof(ColumnHeaderBackgroundColor), typeof(Color), typeof(SfPicker), Color.Default);

        public static readonly BindableProperty ColumnHeaderTextColorProperty = BindableProperty.Create(nameof(ColumnHeaderTextColor), typeof(Color), typeof(SfPicker), Color.Default);

        /// <summary>
        /// This stub gives this colour to every column's whole picker text, whereas Syncfusion uses
        /// it only for the selected item.
        /// </summary>
        public static readonly BindableProperty SelectedItemTextColorProperty = BindableProperty.Create(nameof(SelectedItemTextColor), typeof(Color), typeof(SfPicker), Color.Default, propertyChanged: OnColumnsChanged);

        public static readonly BindableProperty UnSelectedItemTextColorProperty = BindableProperty.Create(nameof(UnSelectedItemTextColor), typeof(Color), typeof(SfPicker), Color.Default);

        private readonly Label _header = new Label();
        private readonly StackLayout _columns = new StackLayout { Orientation = StackOrientation.Horizontal };
        private readonly List<Picker> _pickers = new List<Picker>();
        private bool _syncing;

        public SfPicker()
        {
            Content = new StackLayout { Children = { _header, _columns } };
        }

        public object ItemsSource
        {
            get => GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public object SelectedItem
        {
            get => GetValue(SelectedItemProperty);
            set => SetValue(SelectedItemProperty, value);
        }

        public object ColumnHeaderText
        {
            get => GetValue(ColumnHeaderTextProperty);
            set => SetValue(ColumnHeaderTextProperty, value);
        }

        public bool ShowColumnHeader
        {
            get => (bool)GetValue(ShowColumnHeaderProperty);
            set => SetValue(ShowColumnHeaderProperty, value);
        }

        public string HeaderText
        {
            get => (string)GetValue(HeaderTextProperty);
            set => SetValue(HeaderTextProperty, value);
        }

        public Color BorderColor
        {
            get => (Color)GetValue(BorderColorProperty);
            set => SetValue(BorderColorProperty, value);
        }

        public Color HeaderBackgroundColor
        {
            get => (Color)GetValue(HeaderBackgroundColorProperty);
            set => SetValue(HeaderBackgroundColorProperty, value);
        }

        public Color HeaderTextColor
        {
            get => (Color)GetValue(HeaderTextColorProperty);
            set => SetValue(HeaderTextColorProperty, value);
        }

        public Color ColumnHeaderBackgroundColor
        {
            get => (Color)GetValue(ColumnHeaderBackgroundColorProperty);
            set => SetValue(ColumnHeaderBackgroundColorProperty, value);
        }

        public Color ColumnHeaderTextColor
        {
            get => (Color)GetValue(ColumnHeaderTextColorProperty);
            set => SetValue(ColumnHeaderTextColorProperty, value);
        }

        public Color SelectedItemTextColor
        {
            get => (Color)GetValue(SelectedItemTextColorProperty);
            set => SetValue(SelectedItemTextColorProperty, value);
        }

        public Color UnSelectedItemTextColor
        {
            get => (Color)GetValue(UnSelectedItemTextColorProperty);
            set => SetValue(UnSelectedItemTextColorProperty, value);
        }

        private bool IsMultiColumn => ItemsSource is IEnumerable items && items.Cast<object>().Any() && items.Cast<object>().All(x => x is IEnumerable && !(x is string));

        /// <summary>
        /// Builds one picker per column, titled with its column header when those are shown.
        /// </summary>
        private static void OnColumnsChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = (SfPicker)bindable;
            control._syncing = true;
            control._pickers.Clear();
            control._columns.Children.Clear();

            var columns = control.IsMultiColumn ? ((IEnumerable)control.ItemsSource).Cast<IEnumerable>().ToList() : new List<IEnumerable> { control.ItemsSource as IEnumerable };
            var headers = (control.ColumnHeaderText as IEnumerable)?.Cast<object>().ToList() ?? new List<object>();
            for (var i = 0; i < columns.Count; i++)
            {
                // Each column header becomes the title of a Forms picker in this stub, whereas
                // Syncfusion shows column headers in a row of their own above the columns.
                var picker = new Picker
                {
                    ItemsSource = columns[i]?.Cast<object>().ToList(),
                    Title = control.ShowColumnHeader && i < headers.Count ? headers[i]?.ToString() : null,
                    TextColor = control.SelectedItemTextColor
                };
                picker.SelectedIndexChanged += (sender, e) => control.OnPicked();
                control._pickers.Add(picker);
                control._columns.Children.Add(picker);
            }

            control._syncing = false;
            control.ShowSelection();
        }

        private void ShowSelection()
        {
            _syncing = true;
            var selected = IsMultiColumn ? (SelectedItem as IEnumerable)?.Cast<object>().ToList() : new List<object> { SelectedItem };
            for (var i = 0; i < _pickers.Count; i++)
            {
                _pickers[i].SelectedIndex = selected != null && i < selected.Count ? _pickers[i].ItemsSource?.IndexOf(selected[i]) ?? -1 : -1;
            }

            _syncing = false;
        }

        private void OnPicked()
        {
            if (!_syncing)
            {
                SelectedItem = IsMultiColumn ? new ObservableCollection<object>(_pickers.Select(x => x.SelectedItem)) : _pickers.FirstOrDefault()?.SelectedItem;
            }
        }
    }
}
