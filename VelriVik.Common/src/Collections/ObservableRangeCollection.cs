/*
 * AddRange writes straight into the inner Items list, so the base collection raises no event per
 * item. Once the items are in, it raises the Count, indexer and collection-changed notifications a
 * single time. Both constructors leave the collection ready for use.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace VelriVik.Common.Collections
{
    /// <summary>
    /// An ObservableCollection that adds many items with one notification.
    /// </summary>
    public class ObservableRangeCollection<T> : ObservableCollection<T>
    {
        public ObservableRangeCollection()
        {
        }

        public ObservableRangeCollection(IEnumerable<T> collection) : base(collection)
        {
        }

        /// <summary>
        /// Add raises one Add for the new items; Reset raises one Reset.
        /// </summary>
        public void AddRange(IEnumerable<T> collection, NotifyCollectionChangedAction notificationMode = NotifyCollectionChangedAction.Add)
        {
            if (notificationMode != NotifyCollectionChangedAction.Add && notificationMode != NotifyCollectionChangedAction.Reset)
            {
                throw new ArgumentException("Only Add and Reset are supported", nameof(notificationMode));
            }

            // Throws when called from inside a CollectionChanged handler while other handlers are
            // attached, just as the base class's own changes do.
            CheckReentrancy();

            var startIndex = Count;
            // Copied first, so the source is enumerated only once and the same list is both stored
            // and reported in the event.
            var addedItems = new List<T>(collection);

            foreach (var item in addedItems)
            {
                Items.Add(item);
            }

            // This check runs after the loop, which adds nothing for an empty range, so an empty
            // range changes nothing and raises no notifications.
            if (addedItems.Count == 0)
            {
                return;
            }

            OnPropertyChanged(new PropertyChangedEventArgs(nameof(Count)));
            OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
            // For Add, startIndex is the Count from before the loop: adding 3 items to a 5-item
            // collection reports them at index 5.
            OnCollectionChanged(notificationMode == NotifyCollectionChangedAction.Reset
                ? new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset)
                : new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, addedItems, startIndex));
        }
    }
}
