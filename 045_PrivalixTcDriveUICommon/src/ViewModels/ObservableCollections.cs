using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;

namespace Privalix.TcDriveUICommon.ViewModels
{
    /// <summary>
    /// An observable collection that sorts its items in place by a key.
    /// </summary>
    public class SortableObservableCollection<T> : ObservableCollection<T>
    {
        public SortableObservableCollection() { }

        public SortableObservableCollection(IEnumerable<T> items) : base(items) { }

        public void Sort<TKey>(Func<T, TKey> keySelector)
        {
            // Moves the items one by one into the sorted order. This raises Move notifications,
            // not a Reset, so selections and bound items are kept.
            Reorder(this.OrderBy(keySelector).ToList());
        }

        public void SortDescending<TKey>(Func<T, TKey> keySelector)
        {
            Reorder(this.OrderByDescending(keySelector).ToList());
        }

        public void ForEach(Action<T> action)
        {
            // Iterates over a snapshot, so the action may add or remove items of this collection.
            foreach (T item in this.ToList())
                action(item);
        }

        public void InsertRange(int index, IEnumerable<T> items)
        {
            // Inserts in order from index on: InsertRange(1, [a, b]) on [x, y] gives [x, a, b, y].
            // The snapshot also covers items being this collection.
            foreach (T item in items.ToList())
                Insert(index++, item);
        }

        public void RemoveRange(int index, int count)
        {
            // Removes at the same index each time because later items shift down. Reaching past
            // the end throws.
            for (int i = 0; i < count; i++)
                RemoveAt(index);
        }

        private void Reorder(List<T> sorted)
        {
            for (int i = 0; i < sorted.Count; i++)
            {
                int old = IndexOf(sorted[i]);
                if (old != i)
                    Move(old, i);
            }
        }
    }

    /// <summary>
    /// An observable collection that adds many items with one change notification.
    /// </summary>
    public class ObservableRangeCollection<T> : ObservableCollection<T>
    {
        public void AddRange(IEnumerable<T> items, NotifyCollectionChangedAction notificationMode = NotifyCollectionChangedAction.Add)
        {
            if (items == null)
                throw new ArgumentNullException(nameof(items));
            // Throws if called from a CollectionChanged handler that is changing the collection
            // again.
            CheckReentrancy();
            // Adding through Items bypasses the per-item notifications.
            foreach (T item in items)
                Items.Add(item);
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(Count)));
            OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
            // One reset for the whole range: list views do not take a multi-item Add.
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
    }
}
