/*
 * Extends an observable collection of trigger window rows so that a property change on any row is
 * reported as a Replace collection change for that row at its current index. Row PropertyChanged
 * handlers are attached and detached as rows enter and leave, through the collection's own
 * CollectionChanged handler subscribed in the constructor. Listeners that watch only
 * CollectionChanged therefore refresh a row when one of its properties changes.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using TwinCAT.Measurement.Scope.API;

namespace TwinCAT.Measurement.Scope.Control
{
    public class TriggerWindowObservableCollection : ObservableCollection<TwinCAT.Measurement.Scope.API.TriggerWindowControlRowM>
    {
        public TriggerWindowObservableCollection()
            : base()
        {
            this.CollectionChanged += TriggerWindowObservableCollectionCollectionChanged;
        }

        protected override void ClearItems()
        {
            foreach (var item in this)
            {
                item.PropertyChanged -= ItemPropertyChanged;
            }
            base.ClearItems();
        }

        /// <summary>
        /// Handlers follow membership: they are attached on insert and detached on removal. A Reset
        /// supplies no OldItems, so ClearItems detaches them before clearing.
        /// </summary>
        void TriggerWindowObservableCollectionCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                foreach (var item in e.NewItems)
                {
                    (item as TriggerWindowControlRowM).PropertyChanged += ItemPropertyChanged;
                }
            }
            if (e.OldItems != null)
            {
                foreach (var item in e.OldItems)
                {
                    (item as TriggerWindowControlRowM).PropertyChanged -= ItemPropertyChanged;
                }
            }
        }

        private void ItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Old and new item are the same row, e.g. Replace(row, row, 3) for the row at index 3;
            // this event also reaches the handler above, which attaches for NewItems before
            // detaching for OldItems, so the row keeps one subscription.
            var reset = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, sender, sender, IndexOf((TwinCAT.Measurement.Scope.API.TriggerWindowControlRowM)sender));
            OnCollectionChanged(reset);
        }
    }
}
