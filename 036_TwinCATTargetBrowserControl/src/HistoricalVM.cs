/*
 * Holds the state behind a historical record view: a master collection of RecordVM wrappers, a
 * record list view model that shows all of them or a filtered subset, and a filter designer that
 * supplies tag names and applies the filter. Records arrive through SetRecords, either as time
 * ranges numbered into Record objects or as ready records, and both paths refill the master
 * collection and then pass it to the filter designer and the record list. Filter and Reset only
 * change what the record list shows and leave the master collection as it is. A timestamp
 * selection control can be opened over the view, which disables the view until
 * CloseTimestampSelection hides and closes it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Media;

namespace TwinCAT.TargetBrowser.Control
{
    using TwinCAT.TargetBrowser.Definition;
    using TwinCAT.TargetBrowser.Utilities;

    internal class HistoricalVM : ModelBase
    {
        #region fields

        private SolidColorBrush _foregroundColor;

        private SolidColorBrush _backgroundColor;

        private SolidColorBrush _controlDarkColor;

        private SolidColorBrush _controlLightColor;

        private RecordListVM _recordList = new RecordListVM();

        private FilterDesignerVM _filterDesigner = new FilterDesignerVM();

        /// <summary>
        /// Master collection of every loaded record; SetRecords clears and refills this same
        /// instance, and Filter and Reset both read from it.
        /// </summary>
        private ObservableCollection<RecordVM> _records = new ObservableCollection<RecordVM>();

        private bool _viewEnabled = true;

        /// <summary>
        /// Holds a control only while a selection is open: set by
        /// TimestampTextBoxUC_ShowTimestampSelection and set back to null by
        /// CloseTimestampSelection.
        /// </summary>
        private TimestampSelectionUC _timestampSelectionUC;

        private Visibility _visibilityTimeSelection = Visibility.Collapsed;

        /// <summary>
        /// Left at the default Visibility value, which is Visible, while the time selection starts
        /// Collapsed.
        /// </summary>
        private Visibility _visibilityRecordList;

        #endregion

        #region creation & initalization

        public HistoricalVM()
        {
            // Colors go through the property setters, so each one raises PropertyChanged during
            // construction.
            this.SetColors(new TargetBrowserColors());
        }

        #endregion

        #region properties

        /// <summary>
        /// False while a timestamp selection is shown, so the rest of the view cannot be used at
        /// the same time.
        /// </summary>
        public Boolean ViewEnabled
        {
            get { return this._viewEnabled; }
            set
            {
                // Like the other setters, this notifies only when the value really changes, which
                // avoids needless binding updates.
                if (this._viewEnabled != value)
                {
                    this._viewEnabled = value;
                    this.RaisePropertyChanged("ViewEnabled");
                }
            }
        }

        public TimestampSelectionUC TimestampSelectionUC
        {
            get { return this._timestampSelectionUC; }
            set
            {
                if (this._timestampSelectionUC != value)
                {
                    this._timestampSelectionUC = value;
                    this.RaisePropertyChanged("TimestampSelectionUC");
                }
            }
        }

        public Visibility VisibilityTimeSelection
        {
            get { return _visibilityTimeSelection; }
            set
            {
                if (this._visibilityTimeSelection != value)
                {
                    this._visibilityTimeSelection = value;
                    this.RaisePropertyChanged("VisibilityTimeSelection");
                }
            }
        }

        public Visibility VisibilityRecordList
        {
            get { return _visibilityRecordList; }
            set
            {
                if (this._visibilityRecordList != value)
                {
                    this._visibilityRecordList = value;
                    this.RaisePropertyChanged("VisibilityRecordList");
                }
            }
        }

        /// <summary>
        /// Gets and sets the foreground color.
        /// </summary>
        public SolidColorBrush ForegroundColor
        {
            get { return _foregroundColor; }
            set
            {
                if (this._foregroundColor != value)
                {
                    this._foregroundColor = value;
                    this.RaisePropertyChanged("ForegroundColor");
                }
            }
        }

        /// <summary>
        /// Gets and sets the background color.
        /// </summary>
        public SolidColorBrush BackgroundColor
        {
            get { return this._backgroundColor; }
            set
            {
                if (this._backgroundColor != value)
                {
                    this._backgroundColor = value;
                    this.RaisePropertyChanged("BackgroundColor");
                }
            }
        }

        public SolidColorBrush ControlDarkColor
        {
            get { return _controlDarkColor; }
            set
            {
                if (this._controlDarkColor != value)
                {
                    this._controlDarkColor = value;
                    this.RaisePropertyChanged("ControlDarkColor");
                }
            }
        }

        public SolidColorBrush ControlLightColor
        {
            get { return _controlLightColor; }
            set
            {
                if (this._controlLightColor != value)
                {
                    this._controlLightColor = value;
                    this.RaisePropertyChanged("ControlLightColor");
                }
            }
        }


        public RecordListVM RecordList
        {
            get { return this._recordList; }
        }

        public FilterDesignerVM FilterDesigner
        {
            get { return this._filterDesigner; }
        }
        #endregion

        #region methods
        /// <summary>
        /// Updates colors.
        /// </summary>
        private void SetColors(TargetBrowserColors colors)
        {
            // A new brush object is created for each color, so the reference comparison in every
            // setter sees a change and notifies.
            this.ForegroundColor = new SolidColorBrush(colors.TextColor);
            this.BackgroundColor = new SolidColorBrush(colors.BackgroundColor);
            this.ControlDarkColor = new SolidColorBrush(colors.ControlDarkBackground);
            this.ControlLightColor = new SolidColorBrush(colors.ControlLightBackground);
        }

        public void Filter()
        {
            // The filter runs on the full master collection, not on what is currently shown, so
            // applying a second filter does not narrow the result of the first.
            this._recordList.SetRecords(this._filterDesigner.Apply(_records));
        }

        public void Reset()
        {
            this._recordList.SetRecords(_records);
        }

        /// <summary>
        /// Turns time ranges into records numbered from 0 in their given order, each with an empty
        /// string as the third argument; for example three ranges become records 0, 1 and 2. A null
        /// collection gives an empty list.
        /// </summary>
        public void SetRecords(ReadOnlyCollection<TimeRange> rngs)
        {
            List<Record> records = new List<Record>();

            if (rngs != null)
            {
                Int64 ii = 0;
                foreach (TimeRange rng in rngs)
                {
                    records.Add(new Record(ii, rng, ""));
                    ++ii;
                }
            }
            this.SetRecords(records.AsReadOnly());
        }

        public void SetRecords(ReadOnlyCollection<Record> records)
        {
            // Null is handled by calling this method again with an empty list, so the master
            // collection is cleared and the dependants are refreshed as for any empty input.
            if (records == null)
            {
                this.SetRecords(new List<Record>().AsReadOnly());
                return;
            }

            _records.Clear();
            foreach (Record record in records)
            {
                _records.Add(new RecordVM(record, null));
            }
            // Tag names are taken from the freshly loaded records, so the filter designer offers
            // only tags present in the current data.
            this._filterDesigner.SetTagNames(_records);
            this._recordList.SetRecords(_records);
        }

        /// <summary>
        /// Hides the selection, closes and releases its control and enables the view again. With no
        /// control open, it still resets the visibility and ViewEnabled.
        /// </summary>
        public void CloseTimestampSelection()
        {
            this.VisibilityTimeSelection = System.Windows.Visibility.Collapsed;
            if (this.TimestampSelectionUC != null)
            {
                this.TimestampSelectionUC.Close();
                this.TimestampSelectionUC = null;
            }
            this.ViewEnabled = true;
        }

        /// <summary>
        /// Shows the given control and disables the view; CloseTimestampSelection reverses all
        /// three steps.
        /// </summary>
        internal void TimestampTextBoxUC_ShowTimestampSelection(TimestampSelectionUC selection)
        {
            this.TimestampSelectionUC = selection;
            this.VisibilityTimeSelection = System.Windows.Visibility.Visible;
            this.ViewEnabled = false;
        }
        #endregion
    }
}
