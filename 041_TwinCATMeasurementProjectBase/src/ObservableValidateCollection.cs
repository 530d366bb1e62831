using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace TwinCAT.Measurement.ProjectBase
{
    /// <summary>
    /// An observable collection whose handlers may refuse a new item (ValidateNewItem, Value: the
    /// item) or any change (ValidateAnyChange, Value: the kind of change); a refused change leaves
    /// the collection as it was.
    /// </summary>
    [Serializable]
    public class ObservableValidateCollection<T> : ObservableCollection<T>
    {
        public ObservableValidateCollection()
        {
        }

        public ObservableValidateCollection(System.Collections.Generic.IEnumerable<T> items)
            : base(items)
        {
        }

        public event EventHandler<ValidatingEventArgs> ValidateNewItem;

        public event EventHandler<ValidatingEventArgs> ValidateAnyChange;

        /// <summary>
        /// A refused new item stops here, so ValidateAnyChange is never raised for it. All handlers
        /// share one args object, and the last value of Cancel counts.
        /// </summary>
        private bool Accept(NotifyCollectionChangedAction action, bool hasNewItem, T item)
        {
            if (hasNewItem)
            {
                var e = new ValidatingEventArgs(item);
                ValidateNewItem?.Invoke(this, e);
                if (e.Cancel)
                    return false;
            }
            var any = new ValidatingEventArgs(action);
            ValidateAnyChange?.Invoke(this, any);
            return !any.Cancel;
        }

        protected override void InsertItem(int index, T item)
        {
            // A refusal is silent: no exception and no CollectionChanged.
            if (Accept(NotifyCollectionChangedAction.Add, true, item))
                base.InsertItem(index, item);
        }

        protected override void SetItem(int index, T item)
        {
            // A replace checks only the incoming item, not the one it replaces.
            if (Accept(NotifyCollectionChangedAction.Replace, true, item))
                base.SetItem(index, item);
        }

        protected override void RemoveItem(int index)
        {
            // Removal has no new item, so only ValidateAnyChange is asked.
            if (Accept(NotifyCollectionChangedAction.Remove, false, default(T)))
                base.RemoveItem(index);
        }

        protected override void MoveItem(int oldIndex, int newIndex)
        {
            if (Accept(NotifyCollectionChangedAction.Move, false, default(T)))
                base.MoveItem(oldIndex, newIndex);
        }

        protected override void ClearItems()
        {
            // Clear is reported as Reset. A refused clear keeps every item.
            if (Accept(NotifyCollectionChangedAction.Reset, false, default(T)))
                base.ClearItems();
        }
    }
}
