/*
 * Lets the user choose an export time range, and optionally one image time, on an overview chart
 * that always spans the whole record. When the data context becomes a TimeSelectorVM, the control
 * creates the overview chart and an XT display group. It binds the enabled scope channels of the
 * selected non-array channels and requests one display of the full record. Each incoming frame is
 * raised to the view model once per selected channel. The export start and end are synced both
 * ways between the chart rectangle and the view model, and cached copies stop the changes from
 * echoing back. Selecting images adds a time picker cursor and shows the image viewer, and Dispose
 * removes the channels, cursor, chart and display group.
 */
namespace TwinCAT.Measurement.Scope.Control.ExportWizard
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using TwinCAT.Measurement.Scope.API.Export;
    using TwinCAT.Scope2.ScopeClient;
    using TwinCAT.Scope2.Communications;
    using System.Windows.Forms;
    using TwinCAT.Measurement.Scope.API;
    using TwinCAT.Measurement.Scope.API.Model;
    using TwinCAT.Scope2.Charting.ChartingBase;
    using OverviewChart = TwinCAT.Measurement.Scope.Control.OverviewChart;

    /// <summary>
    /// Interaction logic for TimeSelectorV.xaml
    /// </summary>
    public partial class TimeSelectorV : System.Windows.Controls.UserControl, IDisposable
    {
        #region Fields

        /// <summary>
        /// Points requested per display; it follows the width reported by the overview and falls
        /// back to 100 when that width is 0.
        /// </summary>
        int Resolution = 100;

        DisplayGroup dg;

        TimeSelectorVM vm;

        OverviewChart Overview;

        /// <summary>
        /// Cached export range, compared with view-model changes so that values this control wrote
        /// itself do not move the rectangle again.
        /// </summary>
        long _EndTime;

        long _StartTime;

        /// <summary>
        /// Record bounds, read once from the view model; they define the span of the overview and
        /// of the time picker cursor.
        /// </summary>
        long _RecordStartTime;

        long _RecordEndTime;

        /// <summary>
        /// Exists only while images are selected; its Position is a fraction of the record, kept
        /// between 0 and 1.
        /// </summary>
        TwinCAT.Scope2.Charting.ChartingBase.Cursor TimePickerCursor;

        protected bool disposed;
        #endregion

        #region Constructors

        public TimeSelectorV()
        {
            InitializeComponent();
            DataContextChanged += TimeSelectorV_DataContextChanged;
        }
        #endregion

        #region Properties

        public bool Disposed
        {
            get { return disposed; }
        }
        #endregion

        #region Methods

        /// <summary>
        /// A reported width of 0 would request a display with no points, so the default is used
        /// instead, and the record is then requested again at the new resolution.
        /// </summary>
        void Overview_RectangleWidthChanged(object sender, int e)
        {
            if (e != 0)
            {
                // Set to overview width
                Resolution = e;
            }
            else
            {
                // Set to default
                Resolution = 100;
            }


            GetDisplay();
        }

        private void GetDisplay()
        {
            // dg is null until a TimeSelectorVM data context arrives and again after Dispose, so
            // calls before then do nothing.
            if (dg != null)
            {
                // Request the whole record as one display of Resolution points, then go to the
                // record start time. The overview always covers the full record, not just the
                // export range.
                dg.SetDisplayWidth(_RecordEndTime - _RecordStartTime, (uint)Resolution);
                dg.Goto(_RecordStartTime, false);
                dg.GetDisplay();
            }
        }

        private void TimeSelectorV_DataContextChanged(object sender, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            if (DataContext is TimeSelectorVM)
            {
                vm = (TimeSelectorVM)DataContext;

                Overview = new OverviewChart(vm.UseGraphic);
                
                Overview.OverViewRectangleChanged += OnOverViewRectangleChanged;
                
                Overview.RectangleWidthChanged += Overview_RectangleWidthChanged;

                dg = vm.Client.CreateGroup(scopeDisplayModes.XT);

                dg.DisplayEvent += DisplayGroup_DisplayEvent;
                
                Overview.SourceID = dg.ClientHandle;

                vm.SelectedChannels.CollectionChanged += SelectedChannels_CollectionChanged;
                vm.SelectedImages.CollectionChanged += SelectedImages_CollectionChanged;

                vm.ExportEndTimeChanged += TimeSelectorVM_EndTimeChanged;
                vm.ExportStartTimeChanged += TimeSelectorVM_StartTimeChanged;

                _EndTime = vm.ExportEndTime;
                _StartTime = vm.ExportStartTime;

                _RecordEndTime = vm.RecordEndTime;
                _RecordStartTime = vm.RecordStartTime;

                Overview.CurrentPosition = vm.RecordStartTime;
                Overview.DisplayWidth = vm.RecordEndTime - vm.RecordStartTime;

                Overview.CreateChart();
                Overview.StartTime = vm.RecordStartTime;
                Overview.RecordLength = vm.RecordEndTime - vm.RecordStartTime;

                // Tracks scope client channels already bound, so an acquisition shared by several
                // selected channels is bound only once; array channels are neither bound nor added
                // to the overview.
                List<ClientChannel> added = new List<ClientChannel>();
                foreach (var channel in vm.SelectedChannels.Where(x => !IsArrayChannel(x)))
                {
                    foreach (var item in channel.ContainedAcquisitions)
                    {
                        if (item.Enabled && item.ScopeClientChannel != null && !added.Contains(item.ScopeClientChannel))
                        {
                            added.Add(item.ScopeClientChannel);
                            dg.BindChannel(new ClientChannel[] { item.ScopeClientChannel });
                        }
                    }
                    // The channel is added to the overview even when none of its acquisitions was
                    // bound.
                    Overview.AddChannel(channel);
                }
                GetDisplay();

                // Check if needs Vision Overview
                if (vm.SelectedImages.Count > 0)
                {
                    ShowVisionControls();
                }
                else
                {
                    HideVisionControls();
                }
            }
        }

        /// <summary>
        /// Clamps drags past the chart edges, so a position of 1.3 becomes 1 and the image time
        /// stays inside the record.
        /// </summary>
        private void TimePickerCursor_PositionChanged(object sender, EventArgs e)
        {
            // Check boundaries
            if (TimePickerCursor.Position < 0)
                TimePickerCursor.Position = 0;
            if (TimePickerCursor.Position > 1)
                TimePickerCursor.Position = 1;
            RefreshMarkerPosition();
        }

        /// <summary>
        /// Maps the cursor fraction to a record time, e.g. record 1,000,000 to 3,000,000 at
        /// position 0.25 gives 1,000,000 + 2,000,000 × 0.25 = 1,500,000.
        /// </summary>
        private void RefreshMarkerPosition()
        {
            if (vm != null)
            {
                // Convert Cursor position to ns
                vm.ImagePosition = (long)(
                    _RecordStartTime +
                    (double)(_RecordEndTime - _RecordStartTime) * TimePickerCursor.Position);
            }
        }

        private void DisplayGroup_DisplayEvent(object sender, DisplayFrameEventArgs e)
        {
            // With 3 frames and 2 selected channels this raises 6 events, each carrying the frame,
            // the display start and end times and the group handle.
            foreach (var item in e.ChannelFrames)
            {
                foreach (var c in vm.SelectedChannels)
                {
                    vm.RaiseAddDataToOverview(c, new AddDataYTEventArgs(item, Direction.Forward, true, e.DisplayStartTime, e.EndTime, dg.ClientHandle));
                }
            }
        }

        /// <summary>
        /// A value equal to the cache is an echo of OnOverViewRectangleChanged, which updates the
        /// cache before writing the view model, so it is ignored.
        /// </summary>
        private void TimeSelectorVM_StartTimeChanged(object sender, long e)
        {
            if (e != _StartTime)
            {
                _StartTime = e;
                // The rectangle is given as a start and a length, so both cached times must be
                // current.
                Overview.SetRectangle(_StartTime, _EndTime - _StartTime, false);
            }
        }

        private void TimeSelectorVM_EndTimeChanged(object sender, long e)
        {
            if (e != _EndTime)
            {
                _EndTime = e;
                Overview.SetRectangle(_StartTime, _EndTime - _StartTime, false);
            }
        }

        /// <summary>
        /// A channel counts as an array channel if any acquisition is an array without forced
        /// oversampling; a channel with no acquisitions does not count.
        /// </summary>
        private bool IsArrayChannel(Channel channel)
        {
            foreach (var item in channel.ContainedAcquisitions)
            {
                if (item.IsArray && !item.ForceOversampling)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// For added channels, binds each enabled client channel the group does not hold yet. For
        /// removed channels, unbinds a client channel only when no remaining selected channel still
        /// uses it. The display is requested again once at the end if anything changed.
        /// </summary>
        private void SelectedChannels_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            bool refresh = false;
            if (e.NewItems != null)
            {
                foreach (Channel ch in e.NewItems.OfType<Channel>().Where(x => !IsArrayChannel(x)))
                {
                    if (dg != null)
                    {
                        foreach (var item in ch.ContainedAcquisitions)
                        {
                            if (item.Enabled && item.ScopeClientChannel != null && !dg.IsBind(item.ScopeClientChannel))
                            {
                                dg.BindChannel(new ClientChannel[] { item.ScopeClientChannel });
                            }
                        }
                    }

                    Overview.AddChannel(ch);
                    // Set for every added non-array channel, even when all its client channels
                    // were already bound.
                    refresh = true;
                }
            }
            if (e.OldItems != null)
            {
                foreach (Channel ch in e.OldItems.OfType<Channel>().Where(x => !IsArrayChannel(x)))
                {
                    foreach (var acq in ch.ContainedAcquisitions)
                    {
                        if (acq.Enabled && acq.ScopeClientChannel != null && !vm.SelectedChannels.Any(x => x.ContainedAcquisitions.Any(y => y.ScopeClientChannel == acq.ScopeClientChannel)))
                        {
                            dg.UnbindChannel(new ClientChannel[] { acq.ScopeClientChannel }, -1);
                            // Removing a channel whose client channels are all still in use does
                            // not request the display again.
                            refresh = true;
                        }
                    }
                    Overview.RemoveChannel(ch);
                }
            }

            if (refresh)
            {
                GetDisplay();
            }
        }

        private void SelectedImages_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Check if needs Vision Overview
            if (vm.SelectedImages.Count > 0)
            {
                ShowVisionControls();
            }
            else
            {
                HideVisionControls();
            }
        }

        /// <summary>
        /// The cursor is created only once, starts in the middle (0.5) and pushes its time to the
        /// view model right away; the chart is narrowed to 400 to make room for the image viewer.
        /// </summary>
        private void ShowVisionControls()
        {
            if (TimePickerCursor == null)
            {
                TimePickerCursor = Overview.AddTimePickerCursor();
                TimePickerCursor.Position = 0.5f;
                TimePickerCursor.PositionChanged += TimePickerCursor_PositionChanged;
                RefreshMarkerPosition();
            }
            overViewHost.Width = 400;
            ImageViewer.Visibility = Visibility.Visible;
        }

        private void HideVisionControls()
        {
            // The image position is reset to 0 only when a cursor existed; RemoveTimePicker and
            // the width reset still run either way.
            if (TimePickerCursor != null)
            {
                TimePickerCursor.PositionChanged -= TimePickerCursor_PositionChanged;
                vm.ImagePosition = 0;
            }
            Overview.RemoveTimePicker();
            TimePickerCursor = null;
            overViewHost.Width = 550;
            ImageViewer.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// The overview is a Windows Forms control, hosted here and filled to the host's size; it
        /// is created in the data-context handler.
        /// </summary>
        private void overViewHost_Loaded(object sender, RoutedEventArgs e)
        {
            Overview.Dock = DockStyle.Fill;

            overViewHost.Child = Overview;
        }

        /// <summary>
        /// The cache is updated before the view model is written, so the resulting
        /// ExportStartTimeChanged and ExportEndTimeChanged events match it and return early. The
        /// rectangle is then set from the view model's stored values.
        /// </summary>
        private void OnOverViewRectangleChanged(object sender, OverViewRectangleChangedEventArgs e)
        {
            if (vm != null)
            {
                _StartTime = e.RectangleStart;
                _EndTime = e.RectangleEnd;
                vm.ExportStartTime = e.RectangleStart;
                vm.ExportEndTime = e.RectangleEnd;
                Overview.SetRectangle(vm.ExportStartTime, vm.ExportEndTime - vm.ExportStartTime, true);
            }
        }

        /// <summary>
        /// Cleanup runs only on an explicit Dispose with a view model present. Channels are removed
        /// and the cursor is hidden before the chart is disposed, and the group is removed from the
        /// client before it is disposed. disposed is set in every case, so later calls do nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposed && disposing && vm != null)
            {
                foreach (var c in vm.SelectedChannels)
                {
                    Overview.RemoveChannel(c);
                }

                if (TimePickerCursor != null)
                {
                    HideVisionControls();
                }

                Overview.Dispose();

                if (dg != null && vm.Client != null)
                {
                    vm.Client.RemoveGroup(dg.ClientHandle);
                    dg.Dispose();
                    dg = null;
                }
            }
            disposed = true;
        }

        /// <summary>
        /// The finalizer passes false, so it releases nothing and only marks the control as
        /// disposed.
        /// </summary>
        ~TimeSelectorV()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            // Managed cleanup is already done here, so the finalizer does not need to run.
            GC.SuppressFinalize(this);
        }
        #endregion
    }



}
