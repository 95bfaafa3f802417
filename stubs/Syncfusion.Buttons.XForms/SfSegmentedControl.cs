// Stand-in for Syncfusion SfSegmentedControl (Syncfusion.Buttons.XForms): a plain Forms view, a
// picker of the segments, whose choice sets SelectedIndex.
using System.Collections;
using System.Linq;
using Xamarin.Forms;

namespace Syncfusion.XForms.Buttons
{
    public class SfSegmentedControl : ContentView
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(object), typeof(SfSegmentedControl), propertyChanged: OnItemsSourceChanged);

        public static readonly BindableProperty SelectedIndexProperty = BindableProperty.Create(nameof(SelectedIndex), typeof(int), typeof(SfSegmentedControl), -1, propertyChanged: (b, o, n) => ((SfSegmentedControl)b).ShowSelection());

        /// <summary>
        /// Only stored: the picker here ignores it, while Syncfusion's control lays out this many
        /// segments across its width.
        /// </summary>
        public static readonly BindableProperty VisibleSegmentsCountProperty = BindableProperty.Create(nameof(VisibleSegmentsCount), typeof(int), typeof(SfSegmentedControl), 0);

        /// <summary>
        /// The settings are only given the control as parent; their Color is never drawn here,
        /// unlike Syncfusion's selection indicator.
        /// </summary>
        public static readonly BindableProperty SelectionIndicatorSettingsProperty = BindableProperty.Create(nameof(SelectionIndicatorSettings), typeof(SelectionIndicatorSettings), typeof(SfSegmentedControl), propertyChanged: OnSelectionIndicatorSettingsChanged);

        private readonly Picker _picker = new Picker();
        private bool _syncing;

        public SfSegmentedControl()
        {
            _picker.SelectedIndexChanged += (sender, e) =>
            {
                if (!_syncing)
                {
                    SelectedIndex = _picker.SelectedIndex;
                }
            };
            Content = _picker;
        }

        public object ItemsSource
        {
            get => GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public int SelectedIndex
        {
            get => (int)GetValue(SelectedIndexProperty);
            set => SetValue(SelectedIndexProperty, value);
        }

        public int VisibleSegmentsCount
        {
            get => (int)GetValue(VisibleSegmentsCountProperty);
            set => SetValue(VisibleSegmentsCountProperty, value);
        }

        public SelectionIndicatorSettings SelectionIndicatorSettings
        {
            get => (SelectionIndicatorSettings)GetValue(SelectionIndicatorSettingsProperty);
            set => SetValue(SelectionIndicatorSettingsProperty, value);
        }

        private static void OnSelectionIndicatorSettingsChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (newValue is Element settings)
            {
                settings.Parent = (Element)bindable;
            }
        }

        private static void OnItemsSourceChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = (SfSegmentedControl)bindable;
            control._syncing = true;
            control._picker.ItemsSource = (newValue as IEnumerable)?.Cast<object>().ToList();
            control._syncing = false;
            control.ShowSelection();
        }

        /// <summary>
        /// An index with no segment (yet) shows no choice, and is kept until the segments come.
        /// </summary>
        private void ShowSelection()
        {
            _syncing = true;
            _picker.SelectedIndex = SelectedIndex < _picker.Items.Count ? SelectedIndex : -1;
            _syncing = false;
        }
    }

    public class SelectionIndicatorSettings : Element
    {
        public static readonly BindableProperty ColorProperty = BindableProperty.Create(nameof(Color), typeof(Color), typeof(SelectionIndicatorSettings), Color.Default);

        public Color Color
        {
            get => (Color)GetValue(ColorProperty);
            set => SetValue(ColorProperty, value);
        }
    }
}
