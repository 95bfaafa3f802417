/*
 * A toolbar item with a bindable IsVisible that shows or hides itself by adding itself to or
 * removing itself from its parent ContentPage's ToolbarItems. Visibility is applied once when the
 * item gets a parent, and again on every IsVisible change after that. Changes made while the item
 * has no parent are ignored until OnParentSet applies the current value.
 */
using System.Collections.Generic;
using Xamarin.Forms;

namespace ProjectHermes.Features.Common
{
    public class BindableToolbarItem : ToolbarItem
    {
        public static readonly BindableProperty IsVisibleProperty =
            BindableProperty.Create(
                nameof(IsVisible),
                typeof(bool),
                typeof(BindableToolbarItem),
                true,
                BindingMode.TwoWay,
                propertyChanged: UpdateToolbarVisibility);
        
        /// <summary>
        /// The base call runs first, so Parent is already assigned. An item that starts with
        /// IsVisible false is removed from the page it was just added to.
        /// </summary>
        protected override void OnParentSet()
        {
            base.OnParentSet();
            InitVisibility();
        }

        public bool IsVisible
        {
            get { return (bool)GetValue(IsVisibleProperty); }
            set
            {
                // Skips SetValue and the extra PropertyChanged when the value is unchanged.
                if (IsVisible == value)
                {
                    return;
                }

                SetValue(IsVisibleProperty, value);
                OnPropertyChanged(nameof(IsVisible));
            }
        }
        
        private void InitVisibility()
        {
            UpdateToolbarVisibility(this, false, IsVisible);
        }

        private static void UpdateToolbarVisibility(BindableObject bindable, object oldValue, object newValue)
        {
            // With no parent there is no ToolbarItems list to change yet. OnParentSet replays the
            // value later.
            if (bindable is BindableToolbarItem toolbar && toolbar.Parent == null)
            {
                return;
            }

            if (bindable is BindableToolbarItem toolbarItem)
            {
                // Assumes the parent is a ContentPage. Any other parent type makes this cast throw
                // InvalidCastException.
                IList<ToolbarItem> items = ((ContentPage)toolbarItem.Parent).ToolbarItems;
                if ((bool)newValue)
                {
                    // The membership checks make the handler a no-op when the list already matches
                    // the requested state.
                    if (items.Contains(toolbarItem))
                    {
                        return;
                    }

                    // The list change is posted to the main thread, so it happens after this
                    // handler returns.
                    Device.BeginInvokeOnMainThread(() => items.Add(toolbarItem));
                }
                else
                {
                    if (!items.Contains(toolbarItem))
                    {
                        return;
                    }

                    Device.BeginInvokeOnMainThread(() => items.Remove(toolbarItem));
                }
            }
        }
    }
}
