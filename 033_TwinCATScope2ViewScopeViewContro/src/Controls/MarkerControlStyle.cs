/*
 * Holds a marker control's saved layout: the column widths, the rows it created and an
 * UnsavedChanges flag. Adding or removing rows marks the style dirty, and each row's
 * UnsavedChangesChanged is forwarded so that the row's flag becomes the style's flag. Whenever the
 * style's own flag changes, it is copied down to every row. Widths can come from a GetWidthValue
 * delegate that reads them live from the view. The explicit IMarkerControlStyle.CreatedRows
 * converts between the interface list and the observable collection.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows;

using TwinCAT.Scope2.Communications;

namespace TwinCAT.Scope2.View.ScopeViewControlLib.Controls
{
    public class MarkerControlStyle : IMarkerControlStyle
    {
        // Delegates
        public delegate List<double> GetWidthValues();

        // Events
        public event System.EventHandler UnsavedChangesChanged;

        // Fields
        private GetWidthValues getValues = null;
        /// <summary>
        /// Raises the event first, then copies the new flag to every row in CreatedRows.
        /// </summary>
        protected internal virtual void OnUnsavedChangesChanged()
        {
            if (this.UnsavedChangesChanged != null)
            {
                this.UnsavedChangesChanged(this, System.EventArgs.Empty);
            }
            foreach (MarkerControlRowM ctrlRow in this.CreatedRows)
            {
                ctrlRow.UnsavedChanges = unsavedChanges;
            }
        }
        /// <summary>
        /// Both are created here so the getters do not return null and the CreatedRows change
        /// subscription is in place from the start.
        /// </summary>
        public MarkerControlStyle()
        {
            WidthValues = new List<double>();
            CreatedRows = new ObservableCollection<MarkerControlRowM>();
        }
        /// <summary>
        /// Each source row is wrapped in a new MarkerControlRowM built from it.
        /// </summary>
        public MarkerControlStyle(IMarkerControlStyle controlStyle)
            : this()
        {
            WidthValues = controlStyle.WidthValues;
            // Replaces the collection made by this(); the setter unhooks the old one and hooks the
            // new one.
            CreatedRows = new ObservableCollection<MarkerControlRowM>();
            foreach (IMarkerControlRow row in controlStyle.CreatedRows)
            {
                CreatedRows.Add(new MarkerControlRowM(row));
            }
            // Adding the rows above set the flag to true through the collection handler, so it is
            // cleared at the end.
            UnsavedChanges = false;
        }

        // Properties
        internal GetWidthValues GetWidthValue
        {
            get
            {
                return this.getValues;
            }
            // Once a delegate is set, every read of WidthValues calls it.
            set
            {
                if (this.getValues != value)
                {
                    this.getValues = value;
                }
            }
        }

        private bool unsavedChanges = false;
        public bool UnsavedChanges
        {
            get
            {
                return this.unsavedChanges;
            }
            set
            {
                if (this.unsavedChanges != value)
                {
                    this.unsavedChanges = value;
                    this.OnUnsavedChangesChanged();
                }
            }
        }

        private List<double> _WidthValues;
        public List<double> WidthValues
        { 
            get 
            {
                // With a delegate present, each read replaces the stored list with the delegate's
                // result, so a list assigned through the setter is returned only while no delegate
                // is set.
                if (this.getValues != null)
                {
                    this._WidthValues = getValues();
                }
                return this._WidthValues;
            }
            set
            {
                if (this._WidthValues != value)
                {
                    // Assigning a different list clears UnsavedChanges before the list is stored.
                    this.UnsavedChanges = false;
                    this._WidthValues = value;
                }
            }
        }

        private ObservableCollection<MarkerControlRowM> _CreatedRows;
        public ObservableCollection<MarkerControlRowM> CreatedRows
        { 
            get { return this._CreatedRows; }
            set
            {
                // The flag is cleared and the subscription moves to the new collection. Rows
                // already in that collection are not hooked to Row_UnsavedChangesChanged; only
                // rows added later are.
                if (this._CreatedRows != value)
                {
                    if (this._CreatedRows != null)
                    {
                        this._CreatedRows.CollectionChanged -= this._CreatedRows_CollectionChanged;
                    }
                    this.UnsavedChanges = false;
                    this._CreatedRows = value;
                    this._CreatedRows.CollectionChanged += this._CreatedRows_CollectionChanged;
                }
            }
        }

        private void _CreatedRows_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Any add, remove or reset of rows marks the style dirty before the per-row wiring.
            this.UnsavedChanges = true;
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    foreach (var item in e.NewItems)
                    {
                        ((MarkerControlRowM)item).UnsavedChangesChanged += this.Row_UnsavedChangesChanged;
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    foreach (var item in e.OldItems)
                    {
                        ((MarkerControlRowM)item).UnsavedChangesChanged -= this.Row_UnsavedChangesChanged;
                    }
                    break;
                case NotifyCollectionChangedAction.Reset:
                    foreach (MarkerControlRowM row in this.CreatedRows)
                    {
                        row.UnsavedChangesChanged -= this.Row_UnsavedChangesChanged;
                    }
                    break;
                default:
                    break;
            }
            return;
        }

        private void Row_UnsavedChangesChanged(object sender, EventArgs e)
        {
            // The row's flag is copied as is, so a row reporting false also clears the style's
            // flag.
            this.UnsavedChanges = ((MarkerControlRowM)sender).UnsavedChanges;
        }

        List<IMarkerControlRow> IMarkerControlStyle.CreatedRows
        {
            get
            {
                // A new list on each read, so changes to it do not alter this style's rows.
                return new List<IMarkerControlRow>(this.CreatedRows);
            }
            set
            {
                // Null is ignored and leaves the current rows in place.
                if (value == null)
                {
                    return;
                }

                this.CreatedRows = new ObservableCollection<MarkerControlRowM>();
                foreach (IMarkerControlRow markerControl in value)
                {
                    // Each entry must be a MarkerControlRowM; any other implementation throws
                    // InvalidCastException.
                    CreatedRows.Add((MarkerControlRowM)markerControl);
                }
                // The adds above marked the style dirty, so the flag is cleared after loading.
                this.UnsavedChanges = false;
            }
        }
    }
}
