// Stand-in for Xamarin.Forms.Platform.Android: CarouselViewRenderer's keeping of a CarouselView's Position and CurrentItem in step, as the item shown.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;

namespace Xamarin.Forms.Platform.Android
{
    /// <summary>
    /// Internal: the platform makes it for a shown carousel. A new Position shows its item as
    /// CurrentItem, a new CurrentItem moves Position to it, and when the items change the current
    /// item keeps its place; a removed current item gives way to the item now at its position (the
    /// last when it was the last).
    /// </summary>
    internal sealed class CarouselViewRenderer : IDisposable
    {
        private readonly CarouselView _carouselView;
        private INotifyCollectionChanged _itemsSource;

        internal CarouselViewRenderer(CarouselView carouselView)
        {
            _carouselView = carouselView;
            _carouselView.PropertyChanged += OnElementPropertyChanged;
            UpdateItemsSource();
        }

        public void Dispose()
        {
            _carouselView.PropertyChanged -= OnElementPropertyChanged;
            SetItemsSource(null);
        }

        private void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == ItemsView.ItemsSourceProperty.PropertyName)
            {
                UpdateItemsSource();
            }
            else if (e.PropertyName == CarouselView.PositionProperty.PropertyName)
            {
                var items = Items();
                if (_carouselView.Position >= 0 && _carouselView.Position < items.Count)
                {
                    SetCurrentItem(items[_carouselView.Position]);
                }
            }
            else if (e.PropertyName == CarouselView.CurrentItemProperty.PropertyName)
            {
                var position = Items().IndexOf(_carouselView.CurrentItem);
                if (position >= 0)
                {
                    SetPosition(position);
                }
            }
        }

        private void UpdateItemsSource()
        {
            SetItemsSource(_carouselView.ItemsSource as INotifyCollectionChanged);
            UpdateFromItems();
        }

        private void SetItemsSource(INotifyCollectionChanged itemsSource)
        {
            if (_itemsSource != null)
            {
                _itemsSource.CollectionChanged -= OnCollectionChanged;
            }

            _itemsSource = itemsSource;
            if (_itemsSource != null)
            {
                _itemsSource.CollectionChanged += OnCollectionChanged;
            }
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => UpdateFromItems();

        /// <summary>
        /// With no items nothing changes.
        /// </summary>
        private void UpdateFromItems()
        {
            var items = Items();
            if (items.Count == 0)
            {
                return;
            }

            var position = items.IndexOf(_carouselView.CurrentItem);
            if (position < 0)
            {
                position = Math.Clamp(_carouselView.Position, 0, items.Count - 1);
            }

            SetPosition(position);
            SetCurrentItem(items[position]);
        }

        private List<object> Items() => _carouselView.ItemsSource?.Cast<object>().ToList() ?? new List<object>();

        private void SetPosition(int position) => ((IElementController)_carouselView).SetValueFromRenderer(CarouselView.PositionProperty, position);

        private void SetCurrentItem(object item) => ((IElementController)_carouselView).SetValueFromRenderer(CarouselView.CurrentItemProperty, item);
    }
}
