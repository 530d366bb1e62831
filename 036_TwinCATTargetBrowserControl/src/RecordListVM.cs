using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Media;
using TwinCAT.TargetBrowser.Definition;
using TwinCAT.TargetBrowser.Utilities;

namespace TwinCAT.TargetBrowser.Control
{
    /// <summary>
    /// The records the record list shows and the ones the user selected.
    /// </summary>
    internal class RecordListVM : ModelBase
    {
        private readonly ObservableCollection<RecordVM> _records = new ObservableCollection<RecordVM>();
        private List<RecordVM> _selectedRecords = new List<RecordVM>();
        private RecordVM _selectedRecord;
        private SolidColorBrush _foregroundColor;
        private SolidColorBrush _backgroundColor;

        public event EventHandler<ValueEventArgs<ObservableCollection<RecordVM>>> RecordsChanged;

        public event EventHandler<ValueEventArgs<List<RecordVM>>> SelectedRecordsChanged;

        public ObservableCollection<RecordVM> Records
        {
            get { return _records; }
        }

        public List<RecordVM> SelectedRecords
        {
            get { return _selectedRecords; }
            set
            {
                // Null becomes an empty list, so the getter never returns null. The event is
                // raised on every assignment and carries the list itself, not a copy.
                _selectedRecords = value ?? new List<RecordVM>();
                RaisePropertyChanged("SelectedRecords");
                SelectedRecordsChanged?.Invoke(this, new ValueEventArgs<List<RecordVM>>(_selectedRecords));
            }
        }

        public RecordVM SelectedRecord
        {
            get { return _selectedRecord; }
            set
            {
                // Assigning the current record again raises nothing.
                if (_selectedRecord != value)
                {
                    _selectedRecord = value;
                    RaisePropertyChanged("SelectedRecord");
                }
            }
        }

        public SolidColorBrush ForegroundColor
        {
            get { return _foregroundColor; }
            // The property change is raised on every assignment, even an equal brush.
            private set { _foregroundColor = value; RaisePropertyChanged("ForegroundColor"); }
        }

        public SolidColorBrush BackgroundColor
        {
            get { return _backgroundColor; }
            private set { _backgroundColor = value; RaisePropertyChanged("BackgroundColor"); }
        }

        /// <summary>
        /// Shows the given records; selected records that are no longer shown leave the selection.
        /// </summary>
        public void SetRecords(IEnumerable<RecordVM> records)
        {
            // The input is copied before _records is cleared. Passing Records itself would
            // otherwise empty the source before it is read.
            List<RecordVM> list = records == null ? new List<RecordVM>() : records.ToList();
            _records.Clear();
            foreach (RecordVM record in list)
                _records.Add(record);
            // This fires before the selection is trimmed, so handlers may still see selected
            // records that are no longer shown.
            RecordsChanged?.Invoke(this, new ValueEventArgs<ObservableCollection<RecordVM>>(_records));
            // The selection is replaced only when a selected record has dropped out, so
            // SelectedRecordsChanged fires only then. The remaining selected records keep their
            // order.
            if (_selectedRecords.Any(r => !list.Contains(r)))
                SelectedRecords = _selectedRecords.Where(r => list.Contains(r)).ToList();
        }

        public void SetColors(TargetBrowserColors colors)
        {
            // New brushes are created on each call, and both properties raise a change.
            ForegroundColor = new SolidColorBrush(colors.TextColor);
            BackgroundColor = new SolidColorBrush(colors.ControlLightBackground);
        }
    }
}
