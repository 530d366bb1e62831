namespace TwinCAT.Measurement.Scope.Control
{
    using System;
    using System.Collections.ObjectModel;
    using System.Linq;
    using TwinCAT.Analytics.DataScout;
    using TwinCAT.Measurement.Scope.Control.Properties;
    using TwinCAT.Scope2.Charting.ChartingBase;
    using TwinCAT.Measurement.ControlBaseModels;

    /// <summary>
    /// Provides the editable properties of a <see cref="ContainerTrack"/>.
    /// </summary>
    public class ContainerTrackProperties : ColorViewModelBase
    {
        /// <summary>The update flag.</summary>
        bool _update = false;
        /// <summary>The update flag.</summary>
        bool _setFromTrack = false;

        /// <summary>The available types within the array listing.</summary>
        ObservableCollection<DataTypeComboboxItem> _selectableArrayTypes;
        /// <summary>Cached readonly version of <see cref="_selectableArrayTypes"/>.</summary>
        ReadOnlyObservableCollection<DataTypeComboboxItem> _readonlySelectableArrayTypes;

        /// <summary>
        /// Initializes a new instance of the <see cref="ContainerTrackProperties"/> class.
        /// </summary>
        /// <param name="track">The track.</param>
        public ContainerTrackProperties(ContainerTrack track)
            : base()
        {
            // The read-only wrapper is built once over the live collection; later Clear and Add
            // calls reach bindings through it.
            this._selectableArrayTypes = new ObservableCollection<DataTypeComboboxItem>();
            this._readonlySelectableArrayTypes = new ReadOnlyObservableCollection<DataTypeComboboxItem>(this._selectableArrayTypes);
            // Assigned last because the setter subscribes to track events and fills the lists,
            // which needs both collections in place.
            this.Track = track;
        }

        /// <summary>Gets the list of possible array types for the container.</summary>
        public ReadOnlyObservableCollection<DataTypeComboboxItem> SelectableArrayTypes
        {
            get { return this._readonlySelectableArrayTypes; }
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
        /// Raises the selected type changed event <see cref="SelectedType"/>.
        /// </summary>
        void OnSelectedTypeChanged()
        {
            this.RaisePropertyChanged("SelectedType");

            // Selections made while syncing from the track are not written back, avoiding a loop
            // through ArrayTypeChanged.
            if (Track != null && !_setFromTrack)
            {
                Track.ArrayType = SelectedType?.Type;
            }
        }

        /// <summary>The array type selectable.</summary>
        bool _arrayTypeSelectable = false;
        /// <summary>
        /// Gets whether an array can be selected.
        /// </summary>
        public bool ArrayTypeSelectable
        {
            get { return this._arrayTypeSelectable; }
            set
            {
                if (this._arrayTypeSelectable != value)
                {
                    this._arrayTypeSelectable = value;
                    this.OnArrayTypeSelectableChanged();
                }
            }
        }
        /// <summary>
        /// Raises the array type selectable changed event <see cref="ArrayTypeSelectable"/>.
        /// </summary>
        protected internal virtual void OnArrayTypeSelectableChanged()
        {
            this.RaisePropertyChanged("ArrayTypeSelectable");
        }

        /// <summary>The container track.</summary>
        ContainerTrack _track;
        /// <summary>
        /// Gets or sets the track.
        /// </summary>
        public ContainerTrack Track
        {
            get { return this._track; }
            set
            {
                if (this._track != value)
                {
                    // Handlers are removed from the old track before the field changes, so each
                    // track is subscribed at most once.
                    this.OnBeforeTrackChanged();
                    this._track = value;
                    this.OnTrackChanged();
                }
            }
        }
        /// <summary>
        /// Raises the before track changed event <see cref="Track"/>.
        /// </summary>
        protected internal virtual void OnBeforeTrackChanged()
        {
            this.RaisePropertyChanging("Track");

            if (Track != null)
            {
                Track.CanBeArrayChanged -= this.Track_CanBeArrayChanged;
                Track.ContainerTypeChanged -= this.Track_ContainerTypeChanged;
                Track.ArrayTypeChanged -= this.Track_ArrayTypeChanged;
                Track.ArrayClassificationChanged -= this.Track_ArrayClassificationChanged;
            }
        }
        /// <summary>
        /// Raises the track changed event <see cref="Track"/>.
        /// </summary>
        protected internal virtual void OnTrackChanged()
        {
            this.RaisePropertyChanged("Track");

            if (Track != null)
            {
                Track.CanBeArrayChanged += this.Track_CanBeArrayChanged;
                Track.ContainerTypeChanged += this.Track_ContainerTypeChanged;
                Track.ArrayTypeChanged += this.Track_ArrayTypeChanged;
                Track.ArrayClassificationChanged += this.Track_ArrayClassificationChanged;

                // Radio states are synced before the array type list, and the list before
                // ArrayTypeSelectable is computed from the same container type.
                this.UpdateContainerType();
                this.UpdateSelectableArrayTypes();
                this.ArrayTypeSelectable = Track.ContainerType == ContainerTypes.Array;
            }
        }

        /// <summary>The is array flag.</summary>
        bool _isArray = false;
        /// <summary>
        /// Gets or sets whether the track is an array.
        /// </summary>
        public bool IsArray
        {
            get { return this._isArray; }
            set
            {
                if (this._isArray != value)
                {
                    this._isArray = value;
                    this.OnIsArrayChanged();
                }
            }
        }
        /// <summary>
        /// Raises the is array changed event <see cref="IsArray"/>.
        /// </summary>
        protected internal virtual void OnIsArrayChanged()
        {
            this.RaisePropertyChanged("IsArray");

            // Only the state turning true writes to the track; turning false is left to the paired
            // flag so the track gets one assignment per switch.
            if (this.IsArray && !this._update && this.Track != null)
            {
                this.Track.ContainerType = ContainerTypes.Array;
            }
        }

        /// <summary>The is struct flag.</summary>
        bool _isStruct = false;
        /// <summary>
        /// Gets or sets whether the track is a struct.
        /// </summary>
        public bool IsStruct
        {
            get { return this._isStruct; }
            set
            {
                if (this._isStruct != value)
                {
                    this._isStruct = value;
                    this.OnIsStructChanged();
                }
            }
        }
        /// <summary>
        /// Raises the is struct changed event <see cref="IsStruct"/>.
        /// </summary>
        protected internal virtual void OnIsStructChanged()
        {
            this.RaisePropertyChanged("IsStruct");

            // Skipped while _update is set, since UpdateContainerType mirrors the track and must
            // not write back to it.
            if (this.IsStruct && !this._update && this.Track != null)
            {
                this.Track.ContainerType = ContainerTypes.Struct;
            }
        }

        /// <summary>
        /// Updates the determined <see cref="Track"/>'s <see cref="DataElement.ContainerType"/>.
        /// </summary>
        void UpdateContainerType()
        {
            // The flag suppresses write-back for both flags set below; both are set even when the
            // track is null so the controls reset.
            this._update = true;
            if (this.Track != null)
            {
                this.IsStruct = this.Track.ContainerType == ContainerTypes.Struct;
                this.IsArray = this.Track.ContainerType == ContainerTypes.Array;
            }
            else
            {
                this.IsStruct = false;
                this.IsArray = false;
            }
            this._update = false;
        }
        /// <summary>
        /// Updates the available array types.
        /// </summary>
        void UpdateSelectableArrayTypes()
        {
            // Unlike the array track list, this list is rebuilt from scratch each time, so the
            // previous item instances are discarded.
            _selectableArrayTypes.Clear();

            if (Track != null)
            {
                switch (Track.ContainerType)
                {
                    // For non-array containers the list stays empty and the selection is left
                    // unchanged.
                    default:
                        break;
                    case ContainerTypes.Array:

                        switch (Track.ArrayClassification)
                        {
                            // For PreStruct every container type is offered except the struct and
                            // struct array types.
                            case ArrayClass.MultiPrimitive:
                                foreach (var type in TypeManager.Instance.ContainerTypes)
                                {
                                    if (type != TypeManager.Instance.GetStructType() && type != TypeManager.Instance.GetStructArrayType())
                                        this._selectableArrayTypes.Add(new DataTypeComboboxItem(type));
                                }
                                break;
                            case ArrayClass.SinglePrimitive:
                                foreach (var type in TypeManager.Instance.SingleTypes)
                                {
                                    this._selectableArrayTypes.Add(new DataTypeComboboxItem(type));
                                }
                                break;
                            // Struct and StructArray classes allow exactly one fixed entry.
                            case ArrayClass.SingleStruct:
                                this._selectableArrayTypes.Add(new DataTypeComboboxItem(TypeManager.Instance.GetStructType()));
                                break;
                            case ArrayClass.MultiStruct:
                                this._selectableArrayTypes.Add(new DataTypeComboboxItem(TypeManager.Instance.GetStructArrayType()));
                                break;
                            // Any other classification offers only the track's current array type.
                            default:
                                this._selectableArrayTypes.Add(new DataTypeComboboxItem(Track.ArrayType));
                                break;
                        }
                        // Picks the entry matching the track's array type, or null if none
                        // matches.
                        this.SelectedType = this._selectableArrayTypes.FirstOrDefault(x => x.Type == Track.ArrayType);
                        break;
                }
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
                base.Dispose(disposing);

                if (disposing)
                {
                    // Clearing the track unsubscribes all four track events.
                    this.Track = null;
                }
            }
        }
        
        /// <summary>
        /// Handler for when the <see cref="Track"/>'s <see cref="DataElement.ContainerType"/> is changed.
        /// </summary>
        /// <param name="sender">sending object</param>
        /// <param name="e">event args</param>
        void Track_ContainerTypeChanged(object sender, EventArgs e)
        {
            // Held across both updates so neither the radio states nor the reselected type is
            // pushed back into the track.
            this._setFromTrack = true;
            this.UpdateContainerType();
            this.UpdateSelectableArrayTypes();
            this._setFromTrack = false;
        }

        /// <summary>
        /// Handler for when the <see cref="Track"/>'s <see cref="DataElement.CanBeArray"/> is changed.
        /// </summary>
        /// <param name="sender">sending object</param>
        /// <param name="e">event args</param>
        void Track_CanBeArrayChanged(object sender, EventArgs e)
        {
            // Recomputed from the container type, not from CanBeArray; a null track gives false.
            this.ArrayTypeSelectable = Track?.ContainerType == ContainerTypes.Array;
        }

        /// <summary>
        /// Handler for when the <see cref="Track"/>'s <see cref="DataElement.ArrayType"/> is changed.
        /// </summary>
        /// <param name="sender">sending object</param>
        /// <param name="e">event args</param>
        void Track_ArrayTypeChanged(object sender, EventArgs e)
        {
            this._setFromTrack = true;
            // Only searches the current list; if the new array type is not listed, the selection
            // becomes null.
            this.SelectedType = _selectableArrayTypes.FirstOrDefault(x => x.Type == Track.ArrayType);
            this._setFromTrack = false;
        }

        /// <summary>
        /// Handler for when the <see cref="Track"/>'s <see cref="DataElement.ArrayClassification"/> is changed.
        /// </summary>
        /// <param name="sender">sending object</param>
        /// <param name="e">event args</param>
        void Track_ArrayClassificationChanged(object sender, EventArgs e)
        {
            this._setFromTrack = true;
            this.UpdateSelectableArrayTypes();
            this._setFromTrack = false;
        }
    }
}
