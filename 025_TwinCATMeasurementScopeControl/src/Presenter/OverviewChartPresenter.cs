/*
 * Keeps an OverviewChart control in step with a chart model and the first OverviewChart sub-member
 * of that chart, and turns user actions on the control back into chart navigation. Assigning
 * ChartModel unhooks the old chart, picks its overview sub-model, hooks chart and control events
 * and copies width, border colour and master state. Assigning OverviewModel swaps the overview
 * event handlers the same way and pushes start time, axis settings, colours, source ID, record
 * length, channels, trigger groups and markers into the control. After that, each handler forwards
 * a single model change to the control, while clicks and rectangle drags on the control move the
 * chart. The control must exist before ChartModel is assigned, because both setters write to it.
 */
using System;
using System.Linq;
using System.Windows.Forms;

using TwinCAT.Measurement.ProjectBase;
using TwinCAT.Measurement.Scope.API;
using TwinCAT.Measurement.Scope.API.Model;

namespace TwinCAT.Measurement.Scope.Control.Presenter
{
    /// <summary>
    /// MVP Controller class for the Overview chart
    /// </summary>
    public class OverviewChartPresenter : OverviewBasePresenter
    {
        #region fields
        Chart _ChartModel;
        API.Model.OverviewChart _OverviewModel;
        OverviewChart _OverviewControl;
        /// <summary>
        /// When true, Invoke and BeginInvoke run the delegate on the calling thread even if the
        /// control needs marshalling.
        /// </summary>
        bool _suppressInvoke;
        #endregion

        #region constructor
        public OverviewChartPresenter(Chart ModelChart, Scope2.Communications.GraphicLibrary GraphicLib)
        {
            // Created first because the ChartModel assignment at the end of the constructor
            // already writes to this control.
            _OverviewControl = new OverviewChart(GraphicLib);

            // Copies the presenter's current flag, which is false until SuppressInvoke is set.
            _OverviewControl.SuppressInvoke = this.SuppressInvoke;
            _OverviewControl.AutoInvokeDisplayControl = AutoInvokeDisplayControl;

            _OverviewControl.RefreshChannelData += _OverviewControl_RefreshChannelData;

            // Goes through the property, not the field, so OnChartModelChanged does the wiring; a
            // null chart leaves everything unhooked.
            this.ChartModel = ModelChart;
        }
        #endregion

        /// <summary>
        /// The channel argument is ignored; any refresh request asks the whole overview model for
        /// its display, and nothing happens without an overview model.
        /// </summary>
        private void _OverviewControl_RefreshChannelData(object sender, Channel e)
        {
            OverviewModel?.GetDisplay();
        }

        #region properties
        protected override MeasurementMemberBase Model => OverviewModel;

        Chart ChartModel
        {
            get => _ChartModel;
            set
            {
                // Assigning the same chart again does nothing, so handlers are never subscribed
                // twice.
                if (_ChartModel != value)
                {
                    // Unhooking runs while _ChartModel still points to the old chart, since
                    // OnBeforeChartModelChanged detaches through ChartModel.
                    if (_ChartModel != null)
                        this.OnBeforeChartModelChanged();

                    _ChartModel = value;
                    this.OnChartModelChanged();
                }
            }
        }

        void OnBeforeChartModelChanged()
        {
            // Cleared first so the overview handlers are removed from the old sub-model before the
            // chart handlers go.
            this.OverviewModel = null;

            _OverviewControl.Clicked -= this.OverviewControl_Clicked;
            _OverviewControl.OverViewRectangleChanged -= this.OverviewChart_OverViewRectangleChanged;

            ChartModel.TriggerGroupBindingsChanged -= this.ChartModel_TriggerGroupBindingsChanged;
            ChartModel.ChartPositionChanged -= this.ChartModel_ChartPositionChanged;
            ChartModel.DisplayWidthChanged -= this.ChartModel_DisplayWidthChanged;
            ChartModel.CMasterChartChanged -= this.ChartModel_CMasterChartChanged;
            ChartModel.ClearDisplay -= this.ChartModel_ClearDisplay;
            ChartModel.StartTimeChanged -= this.ChartModel_StartTimeChanged;
            ChartModel.DisplayColorChanged -= this.ChartModel_DisplayColorChanged;
        }

        void OnChartModelChanged()
        {
            if (ChartModel != null)
            {
                // Null when the chart has no OverviewChart sub-member; the chart handlers below
                // still get hooked, and they check OverviewModel for null before touching the
                // control. _ChartModel is already set here, so OnOverviewModelChanged can read the
                // chart's trigger groups.
                this.OverviewModel = ChartModel.SubMember.OfType<API.Model.OverviewChart>().FirstOrDefault();

                _OverviewControl.Clicked += this.OverviewControl_Clicked;
                _OverviewControl.OverViewRectangleChanged += this.OverviewChart_OverViewRectangleChanged;
                ChartModel.TriggerGroupBindingsChanged += this.ChartModel_TriggerGroupBindingsChanged;
                ChartModel.ChartPositionChanged += this.ChartModel_ChartPositionChanged;
                ChartModel.DisplayWidthChanged += this.ChartModel_DisplayWidthChanged;
                ChartModel.CMasterChartChanged += this.ChartModel_CMasterChartChanged;
                ChartModel.ClearDisplay += this.ChartModel_ClearDisplay;
                ChartModel.StartTimeChanged += this.ChartModel_StartTimeChanged;
                ChartModel.DisplayColorChanged += this.ChartModel_DisplayColorChanged;

                _OverviewControl.DisplayWidth = ChartModel.DisplayWidth;
                _OverviewControl.BorderColor = ChartModel.DisplayColor;
                // Passes true when MasterChart is Guid.Empty, that is, when no master chart is
                // assigned.
                _OverviewControl.SetMasterValues(ChartModel.MasterChart == Guid.Empty);
            }
        }

        API.Model.OverviewChart OverviewModel
        {
            get => _OverviewModel;
            set
            {
                if (_OverviewModel != value)
                {
                    // As with ChartModel, the old sub-model is unhooked only if there was one, and
                    // a null value just leaves it unhooked.
                    if (_OverviewModel != null)
                        this.OnBeforeOverviewModelChanged();

                    _OverviewModel = value;
                    this.OnOverviewModelChanged();
                }
            }
        }

        void OnBeforeOverviewModelChanged()
        {
            OverviewModel.ChannelAdded -= this.OverviewModel_ChannelAdded; ;
            OverviewModel.StartTimeChanged -= this.OverviewModel_StartTimeChanged;
            OverviewModel.ChannelRemoved -= this.OverviewModel_ChannelRemoved;
            OverviewModel.MarkerAdded -= this.OverviewModel_MarkerAdded;
            OverviewModel.MarkerRemoved -= this.OverviewModel_MarkerRemoved;
            OverviewModel.InvertedTimeAxisChanged -= this.OverviewModel_InvertedTimeAxisChanged;
            OverviewModel.DisplayColorChanged -= this.OverviewModel_DisplayColorChanged;
            OverviewModel.RecordTimeChanged -= this.OverviewModel_RecordTimeChanged;
            // The control's width handler is tied to the overview model's lifetime, so it is
            // removed here with the model events.
            _OverviewControl.RectangleWidthChanged -= this.OverviewControl_RectangleWidthChanged;
            OverviewModel.ForeColorChanged -= this.OverviewModel_ForeColorChanged;
            OverviewModel.SourceIDChanged -= this.OverviewModel_SourceIDChanged;
            OverviewModel.ProjectStateChanged -= this.OverviewModel_ProjectStateChanged;
            OverviewModel.OverviewVisibleChanged -= this.OverviewModel_OverviewVisibleChanged;
        }

        void OnOverviewModelChanged()
        {
            if (OverviewModel != null)
            {
                OverviewModel.StartTimeChanged += this.OverviewModel_StartTimeChanged;
                OverviewModel.ChannelAdded += this.OverviewModel_ChannelAdded;
                OverviewModel.ChannelRemoved += this.OverviewModel_ChannelRemoved;
                OverviewModel.MarkerAdded += this.OverviewModel_MarkerAdded;
                OverviewModel.MarkerRemoved += this.OverviewModel_MarkerRemoved;
                OverviewModel.InvertedTimeAxisChanged += this.OverviewModel_InvertedTimeAxisChanged;
                OverviewModel.DisplayColorChanged += this.OverviewModel_DisplayColorChanged;
                OverviewModel.RecordTimeChanged += this.OverviewModel_RecordTimeChanged;
                OverviewModel.ForeColorChanged += this.OverviewModel_ForeColorChanged;
                OverviewModel.SourceIDChanged += this.OverviewModel_SourceIDChanged;

                // The model's resolution is the control's pixel width, e.g. a 640-pixel-wide
                // client area gives Resolution 640.
                OverviewModel.Resolution = (uint)_OverviewControl.ClientRectangle.Width;
                OverviewModel.ProjectStateChanged += this.OverviewModel_ProjectStateChanged;
                OverviewModel.OverviewVisibleChanged += this.OverviewModel_OverviewVisibleChanged;
                // Takes visibility from the model, so a hidden overview stays hidden after a model
                // change.
                this.Visible = OverviewModel.OverviewVisible;


                _OverviewControl.CreateChart();
                // Hooked only after CreateChart, so a width change then updates Resolution on the
                // current model.
                _OverviewControl.RectangleWidthChanged += this.OverviewControl_RectangleWidthChanged;
                _OverviewControl.StartTime = OverviewModel.StartTime;
                _OverviewControl.Invert = OverviewModel.InvertedTimeAxis;
                _OverviewControl.CanvasColor = OverviewModel.DisplayColor;
                _OverviewControl.AxisColor = OverviewModel.ForeColor;
                _OverviewControl.SourceID = OverviewModel.SourceID;

                // GetRecordTime is an optional delegate; without it the control keeps its previous
                // record length.
                if (OverviewModel.GetRecordTime is not null)
                    _OverviewControl.RecordLength = OverviewModel.GetRecordTime();

                foreach (var channel in OverviewModel.Channels)
                    _OverviewControl.AddChannel(channel);

                // Trigger groups belong to the chart, not the overview model, so they are read
                // from ChartModel.
                foreach (var triggerGroup in ChartModel.GetConnectedTriggerGroups())
                    _OverviewControl.AddTriggerGroupBinding(triggerGroup);

                // Goes through the virtual AddMarker so derived presenters see initial markers the
                // same way as later ones.
                foreach (var marker in OverviewModel.Markers)
                    this.AddMarker(marker);
            }
        }

        /// <summary>
        /// Null after Dispose.
        /// </summary>
        public override UserControl Control
        {
            get { return _OverviewControl; }
        }

        public bool SuppressInvoke
        {
            get => _suppressInvoke;
            set
            {
                _suppressInvoke = value;
                // Forwarded so the control marshals its own updates by the same rule as the
                // presenter.
                _OverviewControl.SuppressInvoke = _suppressInvoke;
            }
        }
        #endregion

        #region methods
        /// <summary>
        /// Posts the delegate to the UI thread without waiting, but only when called from another
        /// thread and invoking is not suppressed; otherwise it runs at once. After Dispose the
        /// control is null, so the delegate also runs directly.
        /// </summary>
        protected void BeginInvoke(MethodInvoker dg)
        {
            if (this.Control?.InvokeRequired == true && !SuppressInvoke)
                this.Control.BeginInvoke(dg);
            else
                dg.Invoke();
        }

        protected override void OnAutoInvokeDisplayControlChanged()
        {
            // Guarded because the control is null once the presenter is disposed.
            if (_OverviewControl !=null)
                _OverviewControl.AutoInvokeDisplayControl = AutoInvokeDisplayControl;
        }

        protected override void Dispose(bool disposing)
        {
            // Only the first call does work; clearing OverviewModel unhooks the overview events
            // before the control is disposed.
            if (!disposed)
            {
                OverviewModel = null;
                if (_OverviewControl != null)
                {
                    _OverviewControl.Dispose();
                    _OverviewControl = null;
                }
            }
            disposed = true;
        }

        /// <summary>
        /// Like BeginInvoke, but blocks until the UI thread has run the delegate.
        /// </summary>
        protected override void Invoke(MethodInvoker dg)
        {
            if (this.Control?.InvokeRequired == true && !SuppressInvoke)
                this.Control.Invoke(dg);
            else
                dg.Invoke();
        }

        /// <summary>
        /// Only the model is changed; the presenter's Visible follows through
        /// OverviewModel_OverviewVisibleChanged when the model raises that event. Without an
        /// overview model the call is ignored.
        /// </summary>
        public override void SetVisible(bool value)
        {
            if (OverviewModel != null)
                OverviewModel.OverviewVisible = value;
        }

        private void OverviewModel_StartTimeChanged(object sender, EventArgs e)
        {
            _OverviewControl.StartTime = OverviewModel.StartTime;
        }

        private void OverviewModel_ProjectStateChanged(object sender, EventArgs e)
        {
            if (OverviewModel != null)
            {
                // Record length is refreshed only while the scope is in Reply or Running state;
                // other state changes leave it as it is.
                if (OverviewModel.ScopeState == ScopeViewState.Reply || OverviewModel.ScopeState == ScopeViewState.Running)
                {
                    if (OverviewModel.GetRecordTime is not null)
                        _OverviewControl.RecordLength = OverviewModel.GetRecordTime();
                }
            }
        }

        private void OverviewModel_SourceIDChanged(object sender, EventArgs e)
        {
            if (_OverviewControl != null)
                _OverviewControl.SourceID = OverviewModel.SourceID;
        }

        private void OverviewModel_ChannelAdded(object sender, Channel e)
        {
            _OverviewControl.AddChannel(e);
        }

        private void OverviewModel_ChannelRemoved(object sender, Channel e)
        {
            _OverviewControl.RemoveChannel(e);
        }

        private void OverviewModel_MarkerRemoved(object sender, TimeMarker e)
        {
            this.RemoveMarker(e);
        }

        private void OverviewModel_MarkerAdded(object sender, TimeMarker e)
        {
            this.AddMarker(e);
        }

        private void OverviewModel_InvertedTimeAxisChanged(object sender, EventArgs e)
        {
            _OverviewControl.Invert = OverviewModel.InvertedTimeAxis;
        }

        private void OverviewModel_DisplayColorChanged(object sender, EventArgs e)
        {
            _OverviewControl.CanvasColor = OverviewModel.DisplayColor;
        }

        private void OverviewModel_ForeColorChanged(object sender, EventArgs e)
        {
            _OverviewControl.AxisColor = OverviewModel.ForeColor;
        }

        /// <summary>
        /// Uses the value carried by the event instead of calling GetRecordTime.
        /// </summary>
        private void OverviewModel_RecordTimeChanged(object sender, long recordTime)
        {
            if (_OverviewControl!=null)
                _OverviewControl.RecordLength = recordTime;
        }

        private void OverviewModel_OverviewVisibleChanged(object sender, EventArgs e)
        {
            // A missing model counts as not visible.
            this.Visible = OverviewModel?.OverviewVisible == true;
        }

        /// <summary>
        /// The event value is ignored; the width is read again from the client rectangle, as in
        /// OnOverviewModelChanged.
        /// </summary>
        private void OverviewControl_RectangleWidthChanged(object sender, int e)
        {
            OverviewModel.Resolution = (uint)_OverviewControl.ClientRectangle.Width;
        }

        private void OverviewControl_Clicked(object sender, MeasurementMemberBase e)
        {
            // Jumps happen only when the chart is not live; a trigger release is tested before a
            // marker, and 0.2 is passed as the offset for both.
            if (e is TriggerReleaseInfo releaseInfo && ChartModel != null && !ChartModel.Live)
            {
                ChartModel.JumpToWithOffset(releaseInfo.ReleaseTime, 0.2);
            }
            else if (e is Marker marker && ChartModel != null && !ChartModel.Live)
            {
                ChartModel.JumpToWithOffset(marker.TimePosition, 0.2);
            }
            // Every click is passed on, whether or not the chart jumped.
            this.SubPresenter_Clicked(this, e);
        }
        
        private void OverviewChart_OverViewRectangleChanged(object sender, OverViewRectangleChangedEventArgs e)
        {
            // Dragging the rectangle over a live chart stops the live display first, so the chosen
            // position is not overwritten by new data.
            if (e.IsMoving && ChartModel.Live)
                ChartModel.StopDisplay();

            // Data fetching stays suspended while width and position are written, and the finally
            // block restores the earlier setting even if a setter throws.
            var wasSuspended = ChartModel.SuspendGetData;
            ChartModel.SuspendGetData = true;
            try
            {
                //only change the display width when shrinking not when the display rectangle is moving
                if (!e.IsMoving)
                    ChartModel.DisplayWidth = e.RectangleEnd - e.RectangleStart;

                //check to not show not recorded part
                if (e.RectangleStart < ChartModel.StartTime)
                {
                    // Example: StartTime 0 and a rectangle starting at -1 give position 0, and
                    // SetRectangle asks the control to redraw the rectangle at the corrected
                    // place.
                    ChartModel.PositionAbsolute = ChartModel.StartTime;
                    e.SetRectangle = true; //so the triggered redraw will correct the overview
                }
                else if (e.RectangleEnd > ChartModel.EndTime)
                {
                    // Example: EndTime 10, DisplayWidth 2 and a rectangle ending at 11 give
                    // position 8, so the view ends exactly at the recorded end.
                    ChartModel.PositionAbsolute = ChartModel.EndTime - ChartModel.DisplayWidth;
                    e.SetRectangle = true;
                }
                else
                {
                    // Inside the recorded range the chart simply starts where the rectangle
                    // starts.
                    ChartModel.PositionAbsolute = e.RectangleStart;
                }
            }
            finally
            {
                ChartModel.SuspendGetData = wasSuspended;
            }
        }

        private void ChartModel_TriggerGroupBindingsChanged(object sender, TriggerGroupContentChangedEventArgs e)
        {
            if ((OverviewModel != null))
            {
                // Added and Removed are checked separately, so one event can both add and remove a
                // binding.
                if (e.Added != null)
                    _OverviewControl.AddTriggerGroupBinding(e.Added);

                if (e.Removed != null)
                    _OverviewControl.RemoveTriggerGroupBinding(e.Removed);
            }
        }

        private void ChartModel_ChartPositionChanged(object sender, ChartTimePosEventArgs e)
        {
            if ((OverviewModel != null))
            {
                // Keeps the overview's position marker on the chart's current start time.
                _OverviewControl.CurrentPosition = e.ChartStartTime;
            }
        }

        private void ChartModel_DisplayWidthChanged(object sender, EventArgs e)
        {
            if ((OverviewModel != null))
            {
                _OverviewControl.DisplayWidth = ChartModel.DisplayWidth;
            }
        }

        private void ChartModel_CMasterChartChanged(object sender, EventArgs e)
        {
            if ((OverviewModel != null))
            {
                _OverviewControl.SetMasterValues(ChartModel.MasterChart == Guid.Empty);
            }
        }

        private void ChartModel_ClearDisplay(object sender, EventArgs e)
        {
            if ((OverviewModel != null))
            {
                // Only the control's channels are cleared; the model's channel list is left as it
                // is.
                _OverviewControl.ClearChannels();
            }
        }

        private void ChartModel_StartTimeChanged(object sender, EventArgs e)
        {
            // A new chart start time can change the recorded span, so the record length is fetched
            // again when the delegate exists.
            if (OverviewModel is not null && OverviewModel.GetRecordTime is not null)
                _OverviewControl.RecordLength = OverviewModel.GetRecordTime();
        }

        private void ChartModel_DisplayColorChanged(object sender, EventArgs e)
        {
            if (_OverviewControl != null)
                _OverviewControl.BorderColor = ChartModel.DisplayColor;
        }

        /// <summary>
        /// Virtual hook used for both initial and added markers; a TimeMarker from MarkerAdded is
        /// passed here as a Marker.
        /// </summary>
        protected virtual void AddMarker(Marker marker)
        {
            _OverviewControl.AddMarker(marker);
        }

        protected virtual void RemoveMarker(Marker marker)
        {
            _OverviewControl.RemoveMarker(marker);
        }

        ~OverviewChartPresenter()
        {
            // Runs the same cleanup path as Dispose, with disposing set to false.
            Dispose(false);
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
