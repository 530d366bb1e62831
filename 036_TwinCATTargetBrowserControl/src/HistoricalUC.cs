/*
 * Hosts a historical-record view: a record list plus a filter designer, bound to a HistoricalVM
 * created in the constructor. Records reach the view model from the Records setter, the Refresh
 * button or the attached extension model's RecordsChanged event. Changes to the view model's
 * record list and selection go back out as lists of Record, raised as this control's own events,
 * and the selection is also written to the extension model. Apply and Reset run the view model's
 * filter or reset and show or hide the "filtered" label. The view model listens to a static
 * timestamp-selection event only between Loaded and Unloaded.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Threading;
using TwinCAT.TargetBrowser.Definition;
using TwinCAT.TargetBrowser.Utilities;
using Forms = System.Windows.Forms;

namespace TwinCAT.TargetBrowser.Control
{
    public partial class HistoricalUC : UserControl, INotifyPropertyChanged, IComponentConnector
    {
        /// <summary>
        /// Guards the one-time zeroing of grid rows 1 and 2 in UserControl_Loaded, since Loaded can
        /// fire again whenever the control re-enters the visual tree.
        /// </summary>
        private bool _init = false;
        private HistoricalVM _viewModel;

        private ITargetBrowserExtensionModelHist _extensionModel = null;

        public HistoricalUC()
        {
            // Loads the markup, so it must run before the lines below touch ucRecordList or
            // ucFilterDesigner.
            CustomComponentInitializer.internatInitializeComponent(this, ref _contentLoaded, "TwinCAT.TargetBrowser.Control", "Controls/RecordWindow/HistoricalUC");

            _viewModel = new HistoricalVM();
            this.DataContext = _viewModel;
            // Each child control gets its own part of the view model as DataContext rather than
            // the whole HistoricalVM.
            ucRecordList.DataContext = _viewModel.RecordList;
            ucFilterDesigner.DataContext = _viewModel.FilterDesigner;

            // These handlers turn view-model changes into this control's public RecordsChanged and
            // SelectedRecordsChanged events, converting RecordVM to Record.
            _viewModel.RecordList.RecordsChanged += new EventHandler<ValueEventArgs<ObservableCollection<RecordVM>>>(RecordList_RecordsChanged);
            _viewModel.RecordList.SelectedRecordsChanged += new EventHandler<ValueEventArgs<List<RecordVM>>>(RecordList_SelectedRecordsChanged);
        }

        public event EventHandler<ValueEventArgs<List<Record>>> RecordsChanged;

        public event EventHandler<ValueEventArgs<List<Record>>> SelectedRecordsChanged;

        public event PropertyChangedEventHandler PropertyChanged;

        internal ITargetBrowserExtensionModelHist HistoricalExtensionModel
        {
            get { return _extensionModel; }
            // The old model is unhooked before replacement so it stops pushing records here;
            // setting null unhooks but leaves the shown records as they are, because
            // OnHistoricalExtensionModelChanged does nothing on null.
            set
            {
                if (_extensionModel != null)
                    OnBeforeHistoricalExtensionModelChanged();
                _extensionModel = value;
                OnHistoricalExtensionModelChanged();
            }
        }

        protected internal virtual void OnBeforeHistoricalExtensionModelChanged()
        {
            if (_extensionModel != null)
            {
                _extensionModel.RecordsChanged -= _extensionModel_RecordsChanged;
            }
        }

        protected internal virtual void OnHistoricalExtensionModelChanged()
        {
            if (_extensionModel != null)
            {
                // A newly attached model starts with an empty list; its records appear only on its
                // next RecordsChanged or when Refresh is clicked.
                ViewModel.SetRecords(new List<Record>().AsReadOnly());
                _extensionModel.RecordsChanged += _extensionModel_RecordsChanged;
            }
        }

        internal HistoricalVM ViewModel
        {
            get { return _viewModel; }
        }

        public List<Record> Records
        {
            // Builds new Record objects on every read, so editing the returned list does not
            // change the view.
            get { return AsRecordList(ViewModel.RecordList.Records); }
            set
            {
                // Null is treated as an empty list.
                if (value != null)
                {
                    ViewModel.SetRecords(value.AsReadOnly());
                }
                else
                {
                    ViewModel.SetRecords(new List<Record>().AsReadOnly());
                }
            }
        }

        public List<Record> SelectedRecords
        {
            get { return AsRecordList(ViewModel.RecordList.SelectedRecords); }
            set
            {
                if (value != null)
                {
                    // Each record is wrapped in a new RecordVM with a null second argument; a null
                    // value leaves the selection unchanged.
                    var recVMs = new List<RecordVM>();
                    foreach (Record rec in value)
                    {
                        recVMs.Add(new RecordVM(rec, null));
                    }
                    ViewModel.RecordList.SelectedRecords = recVMs;
                }
            }
        }

        private bool _filteredView = false;
        public bool FilteredView
        {
            get { return _filteredView; }
            set
            {
                // Assigning the current value does nothing, so neither the label nor
                // PropertyChanged is touched.
                if (value != _filteredView)
                {
                    _filteredView = value;
                    OnFilteredViewChanged();
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("FilteredView"));
                }
            }
        }

        private void OnFilteredViewChanged()
        {
            if (_filteredView)
                this.lblFiltered.Visibility = Visibility.Visible;
            else
                this.lblFiltered.Visibility = Visibility.Hidden;
        }

        public List<TimeRange> TimeRangeSelections(Record rec)
        {
            // Returns an empty list for a null record and also when no shown record matches.
            if (rec == null) return new List<TimeRange>();

            List<TimeRange> result = new List<TimeRange>();
            foreach (RecordVM recVM in ViewModel.RecordList.Records)
            {
                // A record matches on ID plus exact start and end time; the first match wins and
                // its ranges are returned as new TimeRange objects.
                if (recVM.ID == rec.ID &&
                    recVM.RecTimeRange.StartTime == rec.TimeRange.StartTime &&
                    recVM.RecTimeRange.EndTime == rec.TimeRange.EndTime)
                {
                    foreach (TimeRange tr in recVM.TimeRanges)
                    {
                        result.Add(new TimeRange(tr.StartTime, tr.EndTime));
                    }
                    break;
                }
            }
            return result;
        }

        public void SetTimeRangeSelections(Record rec, List<TimeRange> rngs)
        {
            // Null input does nothing, as does a record with no match; an empty rngs clears that
            // record's selections.
            if ((rec == null) || (rngs == null)) return;

            foreach (RecordVM recVM in ViewModel.RecordList.Records)
            {
                if (recVM.ID == rec.ID &&
                    recVM.RecTimeRange.StartTime == rec.TimeRange.StartTime &&
                    recVM.RecTimeRange.EndTime == rec.TimeRange.EndTime)
                {
                    // Removes every existing selection, one index at a time from the end, before
                    // adding the new ones.
                    for (int i = recVM.Selections.Count - 1; i >= 0; i--)
                        recVM.Selections.RemoveAt(i);

                    foreach (TimeRange tr in rngs)
                    {
                        recVM.Selections.Add(new RngSelectionElementVM(tr.StartTime, tr.EndTime));
                    }
                    break;
                }
            }
        }

        public void RefreshColors(TargetBrowserColors colors)
        {
            if (ViewModel != null)
            {
                // New brushes are built from the colors each call, then both child controls
                // refresh with the same colors.
                ViewModel.ForegroundColor = new SolidColorBrush(colors.TextColor);
                ViewModel.BackgroundColor = new SolidColorBrush(colors.BackgroundColor);
                ViewModel.ControlDarkColor = new SolidColorBrush(colors.ControlDarkBackground);
                ViewModel.ControlLightColor = new SolidColorBrush(colors.ControlLightBackground);
            }
            ucRecordList.RefreshColors(colors);
            ucFilterDesigner.RefreshColors(colors);
        }

        private void SwitchFilterDesignerVisibility(bool visible)
        {
            if (visible)
            {
                // Showing gives row 2 a 10-pixel height and lets row 1 size to content with a
                // 20-pixel minimum; hiding sets both rows and the minimum to zero so no gap is
                // left.
                this.MainGrid.RowDefinitions[2].Height = new GridLength(10, GridUnitType.Pixel);
                this.MainGrid.RowDefinitions[1].MinHeight = 20;
                this.MainGrid.RowDefinitions[1].Height = GridLength.Auto;
                this.FilterDesignerSplitter.Visibility = this.ucFilterDesigner.Visibility = Visibility.Visible;
            }
            else
            {
                this.MainGrid.RowDefinitions[2].Height = new GridLength(0);
                this.MainGrid.RowDefinitions[1].MinHeight = 0;
                this.MainGrid.RowDefinitions[1].Height = new GridLength(0);
                this.FilterDesignerSplitter.Visibility = this.ucFilterDesigner.Visibility = Visibility.Collapsed;
            }
        }

        // bttons
        private void btnReset_Click(object sender, RoutedEventArgs e)
        {
            // FilteredView reflects only the last button used: Reset clears it here, Apply sets
            // it, and Refresh also clears it.
            ViewModel.Reset();
            FilteredView = false;
        }

        private void btnApply_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.Filter();
            FilteredView = true;
        }

        // setting panel
        private void btnFilterEditor_Checked(object sender, RoutedEventArgs e)
        {
            SwitchFilterDesignerVisibility(true);
        }

        private void btnFilterEditor_Unchecked(object sender, RoutedEventArgs e)
        {
            SwitchFilterDesignerVisibility(false);
        }

        private void btnRefresh_Click(object sender, RoutedEventArgs e)
        {
            if (_extensionModel != null)
            {
                // Reloads the extension model's current records, which ends any filtered view;
                // without a model the click does nothing.
                ViewModel.SetRecords(_extensionModel.Records);
                FilteredView = false;
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The event is static and keeps its listeners alive, so the view model listens only
            // while this view is loaded; Unloaded lets it go.
            TimestampTextBoxUC.ShowTimestampSelection += _viewModel.TimestampTextBoxUC_ShowTimestampSelection;

            // Only the first load zeroes rows 1 and 2, so the filter area starts hidden; later
            // loads keep whatever layout is current.
            if (!_init)
            {
                _init = true;

                this.MainGrid.RowDefinitions[1].Height = new GridLength(0, GridUnitType.Pixel);
                this.MainGrid.RowDefinitions[2].Height = new GridLength(0, GridUnitType.Pixel);
            }
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Pairs with the subscription in UserControl_Loaded so the static event stops holding
            // the view model once the view is unloaded.
            TimestampTextBoxUC.ShowTimestampSelection -= _viewModel.TimestampTextBoxUC_ShowTimestampSelection;
        }

        private void RecordList_RecordsChanged(object sender, ValueEventArgs<ObservableCollection<RecordVM>> e)
        {
            // The view model's collection is converted anew for each event, so subscribers get
            // their own list.
            if (RecordsChanged != null)
                RecordsChanged(this, new ValueEventArgs<List<Record>>(AsRecordList(e.Value)));
        }

        private void RecordList_SelectedRecordsChanged(object sender, ValueEventArgs<List<RecordVM>> e)
        {
            // The extension model receives records built from ID, time range and alias only, while
            // subscribers of SelectedRecordsChanged get records with tags through AsRecordList; a
            // null selection becomes an empty list.
            if (_extensionModel != null)
            {
                var recs = new List<Record>();
                if (e.Value != null)
                {
                    foreach (RecordVM recVM in e.Value)
                    {
                        recs.Add(new Record(recVM.ID, recVM.RecTimeRange, recVM.Alias));
                    }
                }
                _extensionModel.SelectedRecords = recs.AsReadOnly();
            }
            if (SelectedRecordsChanged != null)
                SelectedRecordsChanged(this, new ValueEventArgs<List<Record>>(AsRecordList(e.Value)));
        }

        void _extensionModel_RecordsChanged(object sender, ValueEventArgs<ReadOnlyCollection<Record>> e)
        {
            // Replaces the view model's records directly; FilteredView is not touched here.
            ViewModel.SetRecords(e.Value);
        }

        private List<Record> AsRecordList(IEnumerable<RecordVM> recVMs)
        {
            var recs = new List<Record>();
            if (recVMs != null)
            {
                foreach (RecordVM recVM in recVMs)
                {
                    // Each record gets a fresh tag collection; a RecordVM with null Tags yields an
                    // empty collection rather than null.
                    var tags = CollectionInitializer.CreateTagCollection();
                    if (recVM.Tags != null)
                    {
                        foreach (RecordTagVM tagVM in recVM.Tags)
                        {
                            tags.Add(new Tag(tagVM.Name, tagVM.Value));
                        }
                    }
                    recs.Add(new Record(recVM.ID, recVM.RecTimeRange, recVM.Alias, tags));
                }
            }
            return recs;
        }

        private void MainGrid_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // The preview event runs before child controls handle the click, so any left click in
            // the grid closes the timestamp selection unless its source is the
            // TimestampSelectionUC itself.
            if (!(e.Source is TimestampSelectionUC))
            {
                ViewModel.CloseTimestampSelection();
            }
        }
    }
}
