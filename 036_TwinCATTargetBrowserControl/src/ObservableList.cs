/*
 * Extends ObservableCollection with bulk insert and remove that edit the underlying List<T>
 * directly, then raise one Reset notification plus Count and Item[] property changes instead of
 * one event per item.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace TwinCAT.TargetBrowser.Control
{
    class ObservableList<T> : ObservableCollection<T>
    {
        public void RemoveRange(int index, int count)
        {
            // CheckReentrancy throws if a CollectionChanged handler tries to modify the collection
            // while an event is being raised.
            this.CheckReentrancy();
            (this.Items as List<T>).RemoveRange(index, count);
            this.OnReset();
        }
        public void InsertRange(int index, IEnumerable<T> collection)
        {
            this.CheckReentrancy();
            (this.Items as List<T>).InsertRange(index, collection);
            this.OnReset();
        }

        private void OnReset()
        {
            this.OnPropertyChanged("Count");
            this.OnPropertyChanged("Item[]");
            this.OnCollectionChanged(new System.Collections.Specialized.NotifyCollectionChangedEventArgs(System.Collections.Specialized.NotifyCollectionChangedAction.Reset));
        }
        private void OnPropertyChanged(string propertyName)
        {
            this.OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
        }
    }
}
