namespace TwinCAT.Measurement.Scope.Control
{
    using System;
    using System.Collections.ObjectModel;
    using System.Linq;
    using TwinCAT.Analytics.DataScout;
    using TwinCAT.Measurement.ControlBaseModels;

    /// <summary>
    /// Properties of a single track: its data type, chosen from the single types.
    /// </summary>
    public class SingleTrackProperties : ColorViewModelBase
    {
        private SingleTrack _track;
        private DataTypeComboboxItem _selectedType;

        public SingleTrackProperties(SingleTrack track)
        {
            // The list is built once; types added to the type manager later are not offered.
            SelectableTypes = new ReadOnlyCollection<DataTypeComboboxItem>(TypeManager.Instance.SingleTypes.Select(x => new DataTypeComboboxItem(x)).ToList());
            _track = track;
            _track.DataTypeChanged += Track_DataTypeChanged;
            // Called once so the track's current type is shown from the start.
            Track_DataTypeChanged(_track, EventArgs.Empty);
        }

        public SingleTrack Track => _track;

        public ReadOnlyCollection<DataTypeComboboxItem> SelectableTypes { get; }

        /// <summary>A chosen type is written to the track; a type set on the track is shown here.</summary>
        public DataTypeComboboxItem SelectedType
        {
            get { return _selectedType; }
            set
            {
                if (_selectedType != value)
                {
                    _selectedType = value;
                    RaisePropertyChanged("SelectedType");
                    // The track is written only when its type differs, so the DataTypeChanged it
                    // raises finds the same item and stops there. A null choice leaves the track
                    // unchanged.
                    if (_track != null && value != null && _track.DataType != value.Type)
                        _track.DataType = value.Type;
                }
            }
        }

        private void Track_DataTypeChanged(object sender, EventArgs e)
        {
            // A type not among the single types selects nothing.
            SelectedType = SelectableTypes.FirstOrDefault(x => x.Type == _track?.DataType);
        }

        protected override void Dispose(bool disposing)
        {
            // A second Dispose, or one after the track was dropped, does nothing.
            if (!IsDisposed && disposing && _track != null)
            {
                _track.DataTypeChanged -= Track_DataTypeChanged;
                _track = null;
            }
            base.Dispose(disposing);
        }
    }

    /// <summary>
    /// Properties of a multi track: how its variables are exported (without parent, as struct or as array).
    /// </summary>
    public class MultiTrackProperties : ColorViewModelBase
    {
        private MultiTrack _track;

        public MultiTrackProperties(MultiTrack track)
        {
            _track = track;
            // No initial change is raised: the getter always reads the track.
            _track.ExportAsChanged += Track_ExportAsChanged;
        }

        public MultiTrack Track => _track;

        public MultiExport ExportAs
        {
            // Once disposed, Parentless is read and writes are ignored.
            get { return _track?.ExportAs ?? MultiExport.Parentless; }
            set
            {
                if (_track != null)
                    _track.ExportAs = value;
            }
        }

        private void Track_ExportAsChanged(object sender, EventArgs e)
        {
            RaisePropertyChanged("ExportAs");
        }

        protected override void Dispose(bool disposing)
        {
            if (!IsDisposed && disposing && _track != null)
            {
                _track.ExportAsChanged -= Track_ExportAsChanged;
                _track = null;
            }
            base.Dispose(disposing);
        }
    }
}
