using System;
using System.Collections.Generic;
using System.Linq;

namespace TwinCAT.Scope2.Tools
{
    /// <summary>
    /// A list that tells its content changes: ContentChanged gives the items added and removed
    /// and the items it holds afterwards.
    /// </summary>
    public class EventList<T> : List<T>
    {
        /// <summary>
        /// Each array is copied when the event is raised. A null argument becomes an empty array,
        /// so handlers never see null.
        /// </summary>
        public class TCollection_Changed_EventArgs<TItem> : EventArgs
        {
            public TCollection_Changed_EventArgs(IEnumerable<TItem> contained, IEnumerable<TItem> added, IEnumerable<TItem> removed)
            {
                // Contained is a snapshot of the list right after the change, so later edits do
                // not alter what a handler already received.
                Contained = (contained ?? Enumerable.Empty<TItem>()).ToArray();
                Added = (added ?? Enumerable.Empty<TItem>()).ToArray();
                Removed = (removed ?? Enumerable.Empty<TItem>()).ToArray();
            }

            public TItem[] Contained { get; }
            public TItem[] Added { get; }
            public TItem[] Removed { get; }
        }

        public event EventHandler<TCollection_Changed_EventArgs<T>> ContentChanged;

        /// <summary>
        /// These members hide the List&lt;T&gt; members rather than override them. Calls made
        /// through a List&lt;T&gt;, IList&lt;T&gt; or ICollection&lt;T&gt; reference reach the base
        /// method and raise no ContentChanged.
        /// </summary>
        public new void Add(T item)
        {
            base.Add(item);
            OnContentChanged(new[] { item }, null);
        }

        public new void AddRange(IEnumerable<T> items)
        {
            // The items are materialized once, so the same items are added and reported, even for
            // a lazy sequence that yields different items on each pass.
            T[] added = items.ToArray();
            base.AddRange(added);
            OnContentChanged(added, null);
        }

        public new void Insert(int index, T item)
        {
            base.Insert(index, item);
            OnContentChanged(new[] { item }, null);
        }

        public new bool Remove(T item)
        {
            // An item that is not in the list raises no event.
            if (!base.Remove(item))
                return false;
            OnContentChanged(null, new[] { item });
            return true;
        }

        public new void RemoveAt(int index)
        {
            // The item is read before removal so it can be reported. An invalid index throws here,
            // before the list changes.
            T item = this[index];
            base.RemoveAt(index);
            OnContentChanged(null, new[] { item });
        }

        public new void Clear()
        {
            // The snapshot is taken before clearing. Clearing an empty list still raises the
            // event, with nothing removed.
            T[] removed = ToArray();
            base.Clear();
            OnContentChanged(null, removed);
        }

        private void OnContentChanged(IEnumerable<T> added, IEnumerable<T> removed)
        {
            ContentChanged?.Invoke(this, new TCollection_Changed_EventArgs<T>(this, added, removed));
        }
    }
}
