namespace TwinCAT.Measurement.Scope.Control
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Input;
    using TwinCAT.Analytics.DataScout;
    using TwinCAT.Measurement.ControlBaseModels;
    using TwinCAT.Measurement.Scope.Control.Properties;
    using TwinCAT.Scope2.Charting.ChartingBase;

    /// <summary>
    /// Provides tracks data within the context of TC3Analytics.
    /// </summary>
    public class ArrayTrackProperties : ColorViewModelBase
    {
        /// <summary>The update flag.</summary>
        bool _setFromTrack = false;

        /// <summary>The selectable types.</summary>
        System.Collections.ObjectModel.ObservableCollection<DataTypeComboboxItem> _selectableTypes;

        /// <summary>Cached readonly interface to selectable types.</summary>
        System.Collections.ObjectModel.ReadOnlyObservableCollection<DataTypeComboboxItem> _readonlySelectableTypes;


        /// <summary>
        /// Initializes a new instance of the <see cref="ArrayTrackProperties"/> class.
        /// </summary>
        /// <param name="track">The track.</param>
        public ArrayTrackProperties(ArrayTrack track)
            : base()
        {
            this._selectableTypes = new System.Collections.ObjectModel.ObservableCollection<DataTypeComboboxItem>();
            // The read-only wrapper is created once over the live collection, so bindings see
            // later additions without the property being raised again.
            this._readonlySelectableTypes = new System.Collections.ObjectModel.ReadOnlyObservableCollection<DataTypeComboboxItem>(this._selectableTypes);
            this.InitCommands();

            // Assigned last because the setter subscribes to the track and fills the type list,
            // which needs the collection and commands to exist already.
            this.Track = track;
        }

        /// <summary>Gets the list of types that can be selected.</summary>
        public System.Collections.ObjectModel.ReadOnlyObservableCollection<DataTypeComboboxItem> SelectableTypes
        {
            get { return this._readonlySelectableTypes; }
        }

        /// <summary>The track.</summary>
        ArrayTrack _track;
        /// <summary>
        /// Gets or sets the associated track.
        /// </summary>
        public ArrayTrack Track
        {
            get { return this._track; }
            set
            {
                if (this._track != value)
                {
                    // Unsubscribing happens before the field is replaced so handlers are removed
                    // from the old track, not the new one.
                    this.OnBeforeTrackChanged();
                    this._track = value;
                    this.OnTrackChanged();
                }
            }
        }

        /// <summary>
        /// Raises the before track changed event <see cref="Track"/>.
        /// </summary>
        void OnBeforeTrackChanged()
        {
            this.RaisePropertyChanging("Track");

            if (Track != null)
            {
                Track.BaseTypeChanged -= this.Track_BaseTypeChanged;
                ((System.Collections.Specialized.INotifyCollectionChanged)Track.DataElements).CollectionChanged -= this.ArrayTrack_DataElementsCollectionChanged;
            }
        }
        /// <summary>
        /// Raises the track changed event <see cref="Track"/>.
        /// </summary>
        void OnTrackChanged()
        {
            this.RaisePropertyChanged("Track");

            if (Track != null)
            {
                Track.BaseTypeChanged += this.Track_BaseTypeChanged;
                ((System.Collections.Specialized.INotifyCollectionChanged)Track.DataElements).CollectionChanged += this.ArrayTrack_DataElementsCollectionChanged;
                // Entries are only added or updated here, never removed, so switching tracks keeps
                // earlier items and existing selections stay valid references.
                this.UpdateSelectableTypes();
            }
        }

        /// <summary>The selected type.</summary>
        DataTypeComboboxItem _selectedType;
        /// <summary>
        /// Gets or sets the currently selected type.
        /// </summary>
        public DataTypeComboboxItem SelectedType
        {
            get { return this._selectedType; }
            set
            {
                if (this._selectedType != value)
                {
                    this._selectedType = value;
                    this.OnSelectedTypeChanged();
                }
            }
        }
        /// <summary>
        /// Raises the selceted type changed event <see cref="SelectedType"/>.
        /// </summary>
        void OnSelectedTypeChanged()
        {
            this.RaisePropertyChanged("SelectedType");

            // While the change comes from the track itself, the value is not written back, which
            // would otherwise loop through BaseTypeChanged.
            if (Track != null && !_setFromTrack)
            {
                Track.BaseType = SelectedType?.Type;
            }
        }

        #region TearApartCommand
        /// <summary>The tear apart command.</summary>
        TwinCAT.Measurement.ControlBaseModels.RelayCommand _tearApartCommand;
        /// <summary>
        /// Gets or sets the command <see cref="ICommand"/> to tear apart the variable list into the components.
        /// </summary>
        public TwinCAT.Measurement.ControlBaseModels.RelayCommand TearApartCommand
        {
            get { return this._tearApartCommand; }
            set
            {
                if (this._tearApartCommand != value)
                {
                    this._tearApartCommand = value;
                    this.OnTearApartCommandChanged();
                }
            }
        }
        /// <summary>
        /// Raises the tear apart command changed event <see cref="TearApartCommand"/>.
        /// </summary>
        void OnTearApartCommandChanged()
        {
            this.RaisePropertyChanged("TearApartCommand");
        }
        #endregion

        /// <summary>
        /// Initializes commands.
        /// </summary>
        void InitCommands()
        {
            this.TearApartCommand = new RelayCommand((x) =>
            {
                if (this.Track != null)
                    this.Track.TearApart();
            });
        }

        /// <summary>
        /// Updates the determined selectable data types.
        /// </summary>
        void UpdateSelectableTypes()
        {
            // With no data elements nothing is rebuilt, so the list keeps whatever it held before.
            if (Track != null && Track.DataElements.Any())
            {
                List<DataType> compatibles = new List<DataType>();

                foreach (var element in Track.DataElements)
                {
                    foreach (var variable in element.Variables)
                        compatibles.Add(variable.DataType);
                }

                // Duplicates are dropped so each variable type is checked once per candidate type.
                IEnumerable<DataType> variableTypes = compatibles.Distinct();

                foreach (var type in TypeManager.Instance.SingleTypes)
                {
                    // Existing items are reused by type so the combo box keeps its item instances
                    // and the current selection survives an update.
                    var display = _selectableTypes.FirstOrDefault(x => x.Type == type);
                    if (display == null)
                    {
                        display = new DataTypeComboboxItem(type);
                        this._selectableTypes.Add(display);
                    }

                    // A type is compatible only if it accepts every variable type present; for
                    // example, if one of three distinct variable types fails, the entry is marked
                    // incompatible.
                    if (variableTypes.All(x => type.Compatible(x)))
                        display.TypeCompatibility = DataTypeComboboxItem.Compatibility.Compatible;
                    else
                        display.TypeCompatibility = DataTypeComboboxItem.Compatibility.Incompatible;
                }

                // The selection is set from the track only while nothing is chosen yet, so a user
                // choice is not overwritten here.
                if (this.SelectedType == null && Track.BaseType != null)
                    this.SelectedType = this._selectableTypes.FirstOrDefault(x => x.Type == Track.BaseType);
            }
        }

        /// <summary>
        /// Disposes of all resources.
        /// </summary>
        /// <param name="disposing">disposing call</param>
        protected override void Dispose(bool disposing)
        {
            if (!this.IsDisposed)
            {
                // Base disposal runs first; IsDisposed guards against the body running twice.
                base.Dispose(disposing);

                if (disposing)
                {
                    // Setting the track to null runs the unsubscribe path, so the track no longer
                    // holds a reference to this view model.
                    this.Track = null;
                    this.TearApartCommand = null;
                }
            }
        }
        
        /// <summary>
        /// Handler for when the <see cref="Track"/>'s <see cref="BaseTrack.BaseType"/> property changes.
        /// </summary>
        /// <param name="sender">sending object</param>
        /// <param name="e">event args</param>
        void Track_BaseTypeChanged(object sender, EventArgs e)
        {
            // The flag stays set across both steps so neither the list update nor the new
            // selection writes the base type back to the track.
            this._setFromTrack = true;
            this.UpdateSelectableTypes();
            // If the track's base type has no matching entry, the selection becomes null.
            this.SelectedType = this._selectableTypes.FirstOrDefault(x => x.Type == Track?.BaseType);
            this._setFromTrack = false;
        }

        /// <summary>
        /// Handler for when the <see cref="Track"/>'s <see cref="BaseTrack.DataElements"/> collection changes.
        /// </summary>
        /// <param name="sender">sending object</param>
        /// <param name="e">event args</param>
        void ArrayTrack_DataElementsCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            this._setFromTrack = true;
            this.UpdateSelectableTypes();
            this._setFromTrack = false;
        }
    }
}
