// Stand-in for Sharpnado.Tabs: lays its tabs out in a row; SelectedIndex counts the selectable tabs only (not a TabButton), and a tap selects a tab or runs a TabButton's TapCommand.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using Sharpnado.Shades;
using Xamarin.Forms;

namespace Sharpnado.Tabs
{
    public class TabHostView : Shadows
    {
        public static readonly BindableProperty SelectedIndexProperty =
            BindableProperty.Create(nameof(SelectedIndex), typeof(int), typeof(TabHostView), -1, BindingMode.TwoWay, propertyChanged: (bindable, oldValue, newValue) => ((TabHostView)bindable).UpdateSelection());

        private readonly Grid _grid = new Grid { ColumnSpacing = 0 };

        public TabHostView()
        {
            Tabs.CollectionChanged += OnTabsChanged;
            Content = _grid;
        }

        public ObservableCollection<TabItem> Tabs { get; } = new ObservableCollection<TabItem>();

        public int SelectedIndex
        {
            get => (int)GetValue(SelectedIndexProperty);
            set => SetValue(SelectedIndexProperty, value);
        }

        private List<TabItem> SelectableTabs => Tabs.Where(tab => !(tab is TabButton)).ToList();

        private void OnTabsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            foreach (TabItem tab in e.NewItems)
            {
                tab.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => OnTabTapped(tab)) });
                _grid.ColumnDefinitions.Add(new ColumnDefinition());
                Grid.SetColumn(tab, _grid.Children.Count);
                _grid.Children.Add(tab);
            }

            UpdateSelection();
        }

        private void OnTabTapped(TabItem tab)
        {
            if (tab is TabButton button)
            {
                button.TapCommand?.Execute(null);
                return;
            }

            SelectedIndex = SelectableTabs.IndexOf(tab);
        }

        private void UpdateSelection()
        {
            var selectableTabs = SelectableTabs;
            for (var i = 0; i < selectableTabs.Count; i++)
            {
                selectableTabs[i].IsSelected = i == SelectedIndex;
            }
        }
    }
}
