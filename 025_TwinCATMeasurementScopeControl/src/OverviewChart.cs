/*
 * Shows a whole recording as a small overview chart inside a WinForms control and marks the span
 * shown elsewhere as a rectangle that the user can drag. CreateChart builds one chart with a time
 * X axis and a hidden autoscaling Y axis, and most other members read Charts[0] and expect that
 * chart to exist. Presenters for channels, fusion channels, markers and trigger groups are kept in
 * lists; their graphs and markers go into that chart through AddGraph, RemoveGraph and
 * MarkerContentChanged, and their InvokeEvent callbacks are moved to the UI thread here. StartTime
 * and RecordLength set the visible time range, CurrentPosition and DisplayWidth set the rectangle,
 * and a finished pan is turned back into times and raised as OverViewRectangleChanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using TwinCAT.Analytics.DataScout;
using TwinCAT.Measurement.ProjectBase;
using TwinCAT.Measurement.Scope.API.Model;
using TwinCAT.Measurement.Scope.Control.Presenter;
using TwinCAT.Scope2.Charting.ChartingBase;
using TwinCAT.Scope2.Communications;
using TwinCAT.Scope2.Tools;
using Cursor = TwinCAT.Scope2.Charting.ChartingBase.Cursor;
using Marker = TwinCAT.Measurement.Scope.API.Model.Marker;
using Axis = TwinCAT.Scope2.Charting.ChartingBase.Axis;

namespace TwinCAT.Measurement.Scope.Control
{
    internal class OverviewChart : UserControl
    {
        /// <summary>
        /// Handed to CreateChartHelper.AddChart each time CreateChart builds the chart.
        /// </summary>
        private GraphicLibrary GraphicLib;
        private List<TriggerGroupPresenter> TriggerGroupPresenters;
        private List<OverviewChannelPresenter> channelPresenter;
        /// <summary>
        /// Fusion-channel presenters, kept apart from channelPresenter because they get a pixel
        /// resolution and no SourceID.
        /// </summary>
        private List<ChannelPresenter_FusionOverview> sequences;
        private List<MarkerPresenter> markerPresenter;
        /// <summary>
        /// Single time-picker cursor that AddTimePickerCursor hands back again until it is
        /// disposed.
        /// </summary>
        private Cursor TimePickerCursor;
        private ChartControl chartingChartControl;
        /// <summary>
        /// Set by CreateChart and cleared in Dispose; while false, the colour, inversion and
        /// rectangle handlers skip every access to Charts[0].
        /// </summary>
        private bool ChartCreated;
        private int _SourceID;
        private bool _AutoInvokeDisplayControl;
        /// <summary>
        /// DisplayWidth and CurrentPosition use the same time units as StartTime and RecordLength;
        /// SetRectangle turns them into fractions of RecordLength.
        /// </summary>
        private long _DisplayWidth;
        private long _CurrentPosition;
        private bool _Invert;
        private long _RecordLength;
        private long _StartTime;
        /// <summary>
        /// When true, Connector_InvokeEvent runs callbacks on the calling thread even if the chart
        /// control needs Invoke.
        /// </summary>
        private bool _suppressInvoke;
        private IContainer components;

        /// <summary>
        /// Creates only the empty ChartControl and the presenter lists and docks the control. No
        /// chart exists yet, so CreateChart must run before anything that indexes Charts[0].
        /// </summary>
        internal OverviewChart(GraphicLibrary GraphicLib)
        {
            InitializeComponent();
            this.GraphicLib = GraphicLib;
            chartingChartControl = new ChartControl();
            TriggerGroupPresenters = new List<TriggerGroupPresenter>();
            channelPresenter = new List<OverviewChannelPresenter>();
            sequences = new List<ChannelPresenter_FusionOverview>();
            markerPresenter = new List<MarkerPresenter>();
            // Resizing is forwarded so that listeners and the fusion presenters' resolution follow
            // the chart's pixel width.
            chartingChartControl.ClientSizeChanged += ChartingChartControl_ClientSizeChanged;

            chartingChartControl.Margin = new Padding(1);
            chartingChartControl.Dock = DockStyle.Fill;
            Controls.Add(chartingChartControl);
        }

        /// <summary>
        /// Exclusive end of the overview range; for example StartTime 500 and RecordLength 1000
        /// give 1500. It bounds the axis range, the trigger-group positions and the marker display
        /// range.
        /// </summary>
        private long EndTime
        {
            get { return StartTime + RecordLength; }
        }

        internal event EventHandler<int> RectangleWidthChanged;
        internal event EventHandler<OverViewRectangleChangedEventArgs> OverViewRectangleChanged;
        internal event EventHandler<MeasurementMemberBase> Clicked;
        internal event EventHandler<Channel> RefreshChannelData;

        /// <summary>
        /// Pushed to the channel presenters only when the value actually changes; fusion presenters
        /// never receive it.
        /// </summary>
        public int SourceID
        {
            get { return _SourceID; }
            set
            {
                if (value != _SourceID)
                {
                    _SourceID = value;
                    OnSourceIDChanged();
                }
            }
        }

        private void OnSourceIDChanged()
        {
            // Dispose sets channelPresenter to null, so this may be called after teardown.
            if (channelPresenter != null)
            {
                foreach (OverviewChannelPresenter ocp in channelPresenter)
                {
                    ocp.SourceID = SourceID;
                }
            }
        }

        public bool AutoInvokeDisplayControl
        {
            get { return _AutoInvokeDisplayControl; }
            set
            {
                if (value != _AutoInvokeDisplayControl)
                {
                    _AutoInvokeDisplayControl = value;
                    OnAutoInvokeDisplayControlChanged();
                }
            }
        }

        /// <summary>
        /// Applies to both regular and fusion presenters; presenters added later copy the current
        /// value in AddChannel.
        /// </summary>
        private void OnAutoInvokeDisplayControlChanged()
        {
            foreach (OverviewChannelPresenter ocp in channelPresenter)
            {
                ocp.AutoInvokeDisplayControl = AutoInvokeDisplayControl;
            }
            foreach (ChannelPresenter_FusionOverview ch in sequences)
            {
                ch.AutoInvokeDisplayControl = AutoInvokeDisplayControl;
            }
        }

        /// <summary>
        /// Flips the time axis and recomputes the range; SetTimeRange ends by drawing the rectangle
        /// mirrored for the new direction.
        /// </summary>
        private void OnInvertedTimeAxisChanged()
        {
            if (ChartCreated)
            {
                chartingChartControl.Charts[0].XAxes[0].Invert = Invert;
                SetTimeRange();
            }
        }

        /// <summary>
        /// Changing DisplayWidth or CurrentPosition each redraw the rectangle once;
        /// SetRectangle(long, long, bool) changes both with one redraw.
        /// </summary>
        public long DisplayWidth
        {
            get { return _DisplayWidth; }
            set
            {
                if (_DisplayWidth != value)
                {
                    _DisplayWidth = value;
                    SetRectangle();
                }
            }
        }

        public long CurrentPosition
        {
            get { return _CurrentPosition; }
            set
            {
                if (_CurrentPosition != value)
                {
                    _CurrentPosition = value;
                    SetRectangle();
                }
            }
        }

        public bool Invert
        {
            get { return _Invert; }
            set
            {
                if (_Invert != value)
                {
                    _Invert = value;
                    OnInvertedTimeAxisChanged();
                }
            }
        }

        /// <summary>
        /// Relabels the axis before applying the new range. SetLabels reads Charts[0] without
        /// checking ChartCreated, so CreateChart must have run first.
        /// </summary>
        internal long RecordLength
        {
            get { return _RecordLength; }
            set
            {
                if (value != _RecordLength)
                {
                    _RecordLength = value;
                    SetLabels();
                    SetTimeRange();
                }
            }
        }

        internal long StartTime
        {
            get { return _StartTime; }
            set
            {
                if (_StartTime != value)
                {
                    _StartTime = value;
                    SetTimeRange();
                }
            }
        }
        /// <summary>
        /// The three colours are applied by CreateChart and, once the chart exists, again whenever
        /// they change.
        /// </summary>
        private Color _CanvasColor = Color.FromArgb(255, 238, 238, 238);

        internal Color CanvasColor
        {
            get { return _CanvasColor; }
            set
            {
                if (value != _CanvasColor)
                {
                    _CanvasColor = value;
                    OnCanvasColorChanged();
                }
            }
        }

        private void OnCanvasColorChanged()
        {
            if (ChartCreated)
            {
                chartingChartControl.Charts[0].Canvas.BackColor = CanvasColor;
            }
        }

        private Color _BorderColor = Color.FromArgb(255, 225, 228, 232);

        internal Color BorderColor
        {
            get { return _BorderColor; }
            set
            {
                if (value != _BorderColor)
                {
                    _BorderColor = value;
                    OnBorderColorChanged();
                }
            }
        }

        private void OnBorderColorChanged()
        {
            if (ChartCreated)
            {
                chartingChartControl.BackColor = BorderColor;
            }
        }
        private Color _AxisColor = Color.DarkSlateGray;

        internal Color AxisColor
        {
            get { return _AxisColor; }
            set
            {
                if (value != _AxisColor)
                {
                    _AxisColor = value;
                    OnAxisColorColorChanged();
                }
            }
        }

        private void OnAxisColorColorChanged()
        {
            if (ChartCreated)
            {
                chartingChartControl.Charts[0].XAxes[0].Color = AxisColor;
                chartingChartControl.Charts[0].XAxes[0].Grid.Color = AxisColor;

                chartingChartControl.Charts[0].YAxes[0].Color = AxisColor;
                chartingChartControl.Charts[0].YAxes[0].Grid.Color = AxisColor;
            }
        }

        public bool SuppressInvoke
        {
            get { return _suppressInvoke; }
            set { _suppressInvoke = value; }
        }

        /// <summary>
        /// Moves everything that depends on StartTime and EndTime: trigger-group positions, the
        /// fixed X-axis range, trimming of old graph points, the rectangle and the positions of
        /// single-axis markers.
        /// </summary>
        private void SetTimeRange()
        {
            // Iterates a copy, so the presenter list can change during SetPosition without
            // breaking the loop.
            foreach (TriggerGroupPresenter pres in TriggerGroupPresenters.ToArray())
            {
                pres.SetPosition(StartTime, EndTime);
            }

            if (chartingChartControl.Charts.Count > 0)
            {
                // While the user is dragging the overview rectangle, nothing below runs. The axis
                // range, trimming, rectangle and marker positions keep their values until a later
                // call after the pan.
                if (chartingChartControl.Charts[0].Canvas.PanningOverview)
                {
                    return;
                }
                chartingChartControl.Charts[0].XAxes[0].ManualRange = new ValueRange(StartTime, EndTime);
            }

            foreach (OverviewChannelPresenter ocp in channelPresenter)
            {
                foreach (IGraph graph in ocp.GetGraphs())
                {
                    // Drops points whose X lies before StartTime, so regular channel graphs keep
                    // no data to the left of the range; fusion graphs are not trimmed here.
                    graph.RemoveBeginSmallerX(StartTime);
                }
            }
            SetRectangle();

            foreach (var pres in markerPresenter.OfType<MarkerPresenter_SingleAxis>())
            {
                pres.RefreshChartingMarkerPosition();
            }
        }

        /// <summary>
        /// Turns the time window into fractions of the record. With StartTime 0, RecordLength 1000,
        /// CurrentPosition 200 and DisplayWidth 100, width is 0.1 and left is 0.2.
        /// </summary>
        private void SetRectangle()
        {
            if (!ChartCreated)
            {
                return;
            }

            // Like SetTimeRange, this leaves the rectangle alone during a pan, so the user's drag
            // is not overwritten.
            if (chartingChartControl.Charts[0].Canvas.PanningOverview)
            {
                return;
            }
            chartingChartControl.InvokeDetermin();

            chartingChartControl.Invalidate();
            double width = (double)DisplayWidth / RecordLength;
            double left = (double)(CurrentPosition - StartTime) / RecordLength;
            // Mirrors the rectangle for an inverted axis: with left 0.2 and width 0.1 the new left
            // is 1 - 0.2 - 0.1 = 0.7.
            if (Invert)
            {
                left = 1 - left - width;
            }
            chartingChartControl.Charts[0].Canvas.SetRectangle((float)left, (float)width, false);
        }

        /// <summary>
        /// Picks the X-axis label format by record length: date plus hour and minute for long
        /// records, hour and minute for medium ones, and seconds added for short ones. The
        /// 12/24-hour part and the am/pm suffix come from the current hour format.
        /// </summary>
        private void SetLabels()
        {
            TimeNDateConversions.GetCurrentHourFormat(out string am, out string h12, false);
            if ((RecordLength) > 864000000000)//more then 1 day
            {
                chartingChartControl.Charts[0].XAxes[0].DateTimeFormatString = CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern + "\n" + h12 + ":mm" + am;
            }
            else if ((RecordLength) > 36000000000)
            {
                chartingChartControl.Charts[0].XAxes[0].DateTimeFormatString = h12 + ":mm" + am;
            }
            else
            {
                chartingChartControl.Charts[0].XAxes[0].DateTimeFormatString = h12 + ":mm:ss" + am;
            }
            chartingChartControl.Charts[0].XAxes[0].LabelRange = new ValueRange(0, RecordLength);
        }

        /// <summary>
        /// Writes the backing fields directly, past the property setters, so changing both values
        /// causes one redraw, or none when NoInvalidation is true. The stored values are drawn by
        /// the next SetRectangle call.
        /// </summary>
        internal void SetRectangle(long Position, long Width, bool NoInvalidation = false)
        {
            _CurrentPosition = Position;
            _DisplayWidth = Width;
            if (!NoInvalidation)
            {
                SetRectangle();
            }
        }

        /// <summary>
        /// Returns quietly when no chart exists. The master overview allows panning with a visible
        /// rectangle; any other overview disables both mouse panning and the rectangle.
        /// </summary>
        internal void SetMasterValues(bool isMaster)
        {
            if (chartingChartControl?.Charts == null || !chartingChartControl.Charts.Any())
            {
                return;
            }
            if (isMaster)
            {
                chartingChartControl.Charts[0].Canvas.DefaultMouseMode = MouseMode.Panning;
                chartingChartControl.Charts[0].Canvas.UseOverviewRectangle = true;
            }
            else
            {
                chartingChartControl.Charts[0].Canvas.DefaultMouseMode = MouseMode.None;
                chartingChartControl.Charts[0].Canvas.UseOverviewRectangle = false;
            }
        }

        /// <summary>
        /// Rebuilds the chart from scratch with layout suspended: existing charts are cleared, one
        /// chart is added, and one time axis and one value axis are attached. Presenters added
        /// earlier are not reattached to the new chart.
        /// </summary>
        public void CreateChart(LabelFormatType xAxisLabelFormat)
        {
            chartingChartControl.LayoutSuspended = true;
            chartingChartControl.BackColor = BorderColor;
            chartingChartControl.Charts.Clear();
            // The error handler is empty, so failures reported to it are ignored; the lines below
            // assume AddChart added a chart at index 0.
            CreateChartHelper.AddChart(chartingChartControl, GraphicLib, ChartCreateErrorHandler);
            chartingChartControl.Charts[0].Canvas.BackColor = CanvasColor;
            chartingChartControl.Charts[0].Canvas.DefaultMouseMode = MouseMode.Panning;
            // Wheel zoom is turned off, so the view changes only through rectangle panning and the
            // range properties.
            chartingChartControl.Charts[0].Canvas.UseOverviewRectangle = true;
            chartingChartControl.Charts[0].Canvas.OverviewPanningFinished += Canvas_OverviewPanningFinished;
            chartingChartControl.Charts[0].Canvas.EnableMouseWheel = false;
            // Autoscale is off, so the visible time span comes only from the ManualRange set in
            // SetTimeRange.
            Axis axis_time = new Axis(Orientation.Horizontal)
            {
                Visible = true,
                Invert = Invert,
                LabelFormatType = xAxisLabelFormat,
                Autoscale = false,
                Color = AxisColor
            };
            chartingChartControl.Charts[0].XAxes.Add(axis_time);
            axis_time.Grid.Color = AxisColor;
            axis_time.SubGrid.Visible = false;
            // The value axis stays hidden and autoscales, so every graph fills the chart height
            // whatever its units.
            Axis axis_value = new Axis(Orientation.Vertical)
            {
                Color = AxisColor,
                Visible = false,
                Autoscale = true
            };
            chartingChartControl.Charts[0].YAxes.Add(axis_value);
            axis_value.Grid.Color = AxisColor;
            axis_value.SubGrid.Visible = false;
            // Set only after both axes exist, because the change handlers read XAxes[0] and
            // YAxes[0].
            ChartCreated = true;
            chartingChartControl.LayoutSuspended = false;
        }

        /// <summary>
        /// Uses time-span labels by default.
        /// </summary>
        public void CreateChart()
        {
            CreateChart(LabelFormatType.TimeSpan);
        }

        private static void ChartCreateErrorHandler(Exception ex)
        {
        }

        /// <summary>
        /// Does nothing if a presenter for this channel already exists. Graphs the presenter
        /// already holds are inserted directly before AddGraph is subscribed, and later graphs
        /// arrive through the event. Any exception is swallowed, and a presenter that fails before
        /// Add is not kept.
        /// </summary>
        public void AddChannel(Channel channel)
        {
            try
            {
                if (channelPresenter.Any(x => x.Channel == channel))
                {
                    return;
                }

                OverviewChannelPresenter ocp = new OverviewChannelPresenter(channel);
                foreach (IGraph graph in ocp.GetGraphs())
                {
                    OverviewChannelPresenter_AddGraph(null, graph);
                }
                ocp.AddGraph += OverviewChannelPresenter_AddGraph;
                ocp.RemoveGraph += OverviewChannelPresenter_RemoveGraph;
                ocp.InvokeEvent += Connector_InvokeEvent;
                ocp.RefreshChannelData += Ocp_RefreshChannelData;
                ocp.AutoInvokeDisplayControl = AutoInvokeDisplayControl;
                ocp.SourceID = SourceID;
                channelPresenter.Add(ocp);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Does not remove graphs from the chart itself; that depends on the presenter raising
        /// RemoveGraph.
        /// </summary>
        public void RemoveChannel(Channel channel)
        {
            try
            {
                if (channelPresenter != null)
                {
                    OverviewChannelPresenter ocp = channelPresenter.FirstOrDefault(x => x.Channel == channel);
                    if (ocp != null)
                    {
                        // Dispose runs while the handlers are still attached, so any RemoveGraph
                        // or InvokeEvent it raises still reaches this chart.
                        ocp.Dispose();
                        ocp.RefreshChannelData -= Ocp_RefreshChannelData;
                        ocp.AddGraph -= OverviewChannelPresenter_AddGraph;
                        ocp.RemoveGraph -= OverviewChannelPresenter_RemoveGraph;
                        ocp.InvokeEvent -= Connector_InvokeEvent;
                        channelPresenter.Remove(ocp);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Unlike the Channel overload, this has no try/catch, so exceptions reach the caller;
        /// duplicates are ignored.
        /// </summary>
        public void AddChannel(FusionChannel channel)
        {
            if (!sequences.Any(x => x.Channel == channel))
            {
                // Starts at the current pixel width of the chart;
                // ChartingChartControl_ClientSizeChanged keeps it up to date afterwards.
                ChannelPresenter_FusionOverview chp = new ChannelPresenter_FusionOverview(channel, chartingChartControl.ClientRectangle.Width);
                foreach (IGraph graph in chp.GetGraphs())
                {
                    OverviewChannelPresenter_AddGraph(null, graph);
                }
                chp.AddGraph += OverviewChannelPresenter_AddGraph;
                chp.RemoveGraph += OverviewChannelPresenter_RemoveGraph;
                chp.InvokeEvent += Connector_InvokeEvent;
                chp.RefreshChannelData += Ocp_RefreshChannelData;
                chp.AutoInvokeDisplayControl = AutoInvokeDisplayControl;
                sequences.Add(chp);
            }

        }

        public void RemoveChannel(FusionChannel channel)
        {
            try
            {
                ChannelPresenter_FusionOverview chp = sequences.FirstOrDefault(x => x.Channel == channel);
                if (chp != null)
                {

                    // Graphs are removed from the chart here before Dispose, while the Channel
                    // overload leaves that to presenter events.
                    foreach (IGraph graph in chp.GetGraphs())
                    {
                        OverviewChannelPresenter_RemoveGraph(null, graph);
                    }

                    chp.Dispose();
                    chp.AddGraph -= OverviewChannelPresenter_AddGraph;
                    chp.RemoveGraph -= OverviewChannelPresenter_RemoveGraph;
                    chp.InvokeEvent -= Connector_InvokeEvent;
                    chp.RefreshChannelData -= Ocp_RefreshChannelData;
                    sequences.Remove(chp);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Removes every presenter of any kind bound to the marker; the copy lets the list shrink
        /// inside the loop.
        /// </summary>
        public void RemoveMarker(Marker marker)
        {
            foreach (MarkerPresenter markerPres in markerPresenter.Where(x => x.Marker == marker).ToArray())
            {
                MarkerPresenter_SingleAxis pres = markerPres as MarkerPresenter_SingleAxis;
                if (pres != null)
                {
                    pres.HeaderTypeValidating -= Pres_HeaderTypeValidating;
                }
                markerPres.Member_Clicked -= Tmc_Member_Clicked;
                markerPres.Dispose();
                markerPresenter.Remove(markerPres);
            }
        }

        public void AddMarker(Marker marker)
        {
            try
            {
                // An existing presenter for the same marker is kept instead of creating a second
                // one.
                MarkerPresenter_SingleAxis pres = markerPresenter.OfType<MarkerPresenter_SingleAxis>().FirstOrDefault(x => x.Marker == marker);
                if (pres != null)
                {
                    return;
                }
                // Overview markers use a fixed title header, take no input, show no bandwidth and
                // measure their position against the whole record range.
                pres = new MarkerPresenter_SingleAxis(marker);
                pres.InsideOverview = true;
                pres.ChartingMarker.HeaderType = HeaderType.Titel;
                // Pres_HeaderTypeValidating cancels every change, so the header stays a title.
                pres.HeaderTypeValidating += Pres_HeaderTypeValidating;

                // XAxes.First() throws if CreateChart has not run; the catch below then drops the
                // marker without adding it.
                chartingChartControl.Charts[0].XAxes.First().AddAxesMarker(pres.ChartingMarker);
                pres.Member_Clicked += Tmc_Member_Clicked;
                pres.GetDisplayedRange = GetDisplayRange;

                pres.ChartingMarker.Enabled = false;
                pres.ChartingMarker.Cursor.Enabled = false;
                pres.ShowBandwidth = false;
                pres.RefreshChartingMarkerPosition();
                markerPresenter.Add(pres);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Returns the existing cursor unless it is missing or disposed, so repeated calls never
        /// add a second time-picker cursor.
        /// </summary>
        public Cursor AddTimePickerCursor()
        {
            if (TimePickerCursor != null && !TimePickerCursor.Disposed)
            {
                return TimePickerCursor;
            }

            TimePickerCursor = new Cursor(CursorDirection.Horizontal, Color.Blue, 2f, System.Drawing.Drawing2D.DashStyle.Solid);
            chartingChartControl.Charts[0].AddCursor(TimePickerCursor);
            return TimePickerCursor;
        }

        /// <summary>
        /// Acts only when there is exactly one chart holding the cursor; otherwise the field is
        /// kept unchanged.
        /// </summary>
        public void RemoveTimePicker()
        {
            if (chartingChartControl.Charts.Count == 1 && chartingChartControl.Charts[0].CursorCollection.Contains(TimePickerCursor))
            {
                chartingChartControl.Charts[0].RemoveCursor(TimePickerCursor);
                TimePickerCursor.Dispose();
                TimePickerCursor = null;
            }
        }

        /// <summary>
        /// Blocks any header-type change on overview markers.
        /// </summary>
        private void Pres_HeaderTypeValidating(object sender, ValidatingEventArgs e)
        {
            e.Cancel = true;
        }

        /// <summary>
        /// Markers in the overview always measure against the full record, StartTime to EndTime,
        /// not the rectangle; derived classes may override this.
        /// </summary>
        protected virtual ValueRange GetDisplayRange(MarkerPresenter marker)
        {
            return new ValueRange(StartTime, EndTime);
        }

        /// <summary>
        /// One presenter per trigger group, placed at the current range right away; SetTimeRange
        /// moves it later. Its markers arrive through MarkerContentChanged.
        /// </summary>
        public void AddTriggerGroupBinding(TriggerGroup triggerGroup)
        {
            try
            {
                if (!TriggerGroupPresenters.Any(x => x.TriggerGroup == triggerGroup))
                {
                    TriggerGroupPresenter tgp = new TriggerGroupPresenter(triggerGroup);
                    tgp.InvokeEvent += Connector_InvokeEvent;
                    tgp.MarkerContentChanged += TGConnector_MarkerContentChanged;
                    tgp.SetPosition(StartTime, EndTime);
                    TriggerGroupPresenters.Add(tgp);
                }
            }
            catch (Exception)
            {
            }
        }

        public void RemoveTriggerGroupBinding(TriggerGroup triggerGroup)
        {
            try
            {
                TriggerGroupPresenter tgp = TriggerGroupPresenters.FirstOrDefault(x => x.TriggerGroup == triggerGroup);
                if (tgp != null)
                {
                    // Markers are removed while MarkerContentChanged is still attached, so any
                    // Removed notifications raised here still reach RemoveTriggerCursor.
                    tgp.RemoveAllMarker();
                    tgp.MarkerContentChanged -= TGConnector_MarkerContentChanged;
                    tgp.InvokeEvent -= Connector_InvokeEvent;
                    tgp.Dispose();
                    TriggerGroupPresenters.Remove(tgp);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Click forwarding is attached even before the chart exists, but a chart marker is created
        /// and attached to the first X axis only once CreateChart has run.
        /// </summary>
        private void AddTriggerCursor(TriggerMarkerPresenter tmp)
        {
            tmp.Member_Clicked += Tmc_Member_Clicked;
            if (ChartCreated)
            {
                AttachableMarker marker = tmp.CreateMarker();
                marker.HeaderType = HeaderType.Titel;
                chartingChartControl.Charts[0].XAxes.First().AddAxesMarker(marker);
                // The cursor's ParentChart is set so that RemoveTriggerCursor can find the axis to
                // detach it from.
                marker.Cursor.ParentChart = chartingChartControl.Charts[0];
                marker.Enabled = false;
                tmp.AddMarker(marker);
            }
        }

        private void Tmc_Member_Clicked(object sender, MeasurementMemberBase e)
        {
            if (Clicked != null)
            {
                Clicked(sender, e);
            }
        }

        /// <summary>
        /// Walks a copy of the presenter's markers because RemoveMarker changes that collection
        /// while the loop runs.
        /// </summary>
        private void RemoveTriggerCursor(TriggerMarkerPresenter tmp)
        {
            tmp.Member_Clicked -= Tmc_Member_Clicked;
            foreach (AttachableMarker m in tmp.Cursors.ToArray())
            {
                m.Visible = false;
                Axis axis = m.Cursor.ParentChart.XAxes.FirstOrDefault();
                if (axis != null)
                {
                    axis.RemoveAxesMarker(m);
                }
                tmp.RemoveMarker(m);
                m?.Dispose();
            }
        }

        /// <summary>
        /// Re-raises with this control as sender; the argument is null when the presenter's sender
        /// is not a Channel.
        /// </summary>
        private void Ocp_RefreshChannelData(object sender, EventArgs e)
        {
            RefreshChannelData?.Invoke(this, sender as Channel);
        }

        private void ChartingChartControl_ClientSizeChanged(object sender, EventArgs e)
        {
            RectangleWidthChanged?.Invoke(this, chartingChartControl.ClientRectangle.Width);
            foreach (ChannelPresenter_FusionOverview chp in sequences)
            {
                chp.Resolution = chartingChartControl.ClientRectangle.Width;
            }
        }

        /// <summary>
        /// Reverses SetRectangle: with CanvasRect.Left 10, canvas width 500 and a panned rectangle
        /// at X 110, width 50, left is 0.2 and width 0.1; with StartTime 0 and RecordLength 1000
        /// that gives position 200 and end 300.
        /// </summary>
        private void Canvas_OverviewPanningFinished(object sender, OverviewPanningArgs e)
        {
            double width = (double)e.PannedRectangle.Width / chartingChartControl.Charts[0].Canvas.CanvasRect.Width;
            double left = (double)(e.PannedRectangle.X - chartingChartControl.Charts[0].Canvas.CanvasRect.Left) / chartingChartControl.Charts[0].Canvas.CanvasRect.Width;
            if (Invert)
            {
                left = 1 - left - width;
            }
            long position = (long)(RecordLength * left) + StartTime;
            long end = position + (long)(RecordLength * width);

            OverViewRectangleChangedEventArgs ovrca = new OverViewRectangleChangedEventArgs
            (position, end, e.Move, e.Mode);
            OverViewRectangleChanged?.Invoke(this, ovrca);
            // Listeners set SetRectangle on the arguments to have the rectangle redrawn from
            // CurrentPosition and DisplayWidth after they have handled the pan.
            if (ovrca.SetRectangle)
            {
                SetRectangle();
            }
        }

        /// <summary>
        /// Runs a presenter callback on the chart's UI thread when needed. When Invoke is not
        /// required or SuppressInvoke is set, it runs directly on the calling thread. Invoked is
        /// set to true in both branches.
        /// </summary>
        private void Connector_InvokeEvent(object sender, InvokeEventArgs e)
        {
            if (chartingChartControl.InvokeRequired && !SuppressInvoke)
            {
                try
                {
                    // If the chart has been disposed, the callback is dropped but Invoked is still
                    // reported as true.
                    chartingChartControl.Invoke(e.Method);
                }
                catch (ObjectDisposedException)
                {
                }
                e.Invoked = true;
            }
            else
            {
                e.Method();
                e.Invoked = true;
            }
        }

        private void OverviewChannelPresenter_RemoveGraph(object sender, IGraph e)
        {
            // Tolerates missing charts through null-conditionals, so graph removals after teardown
            // do nothing.
            chartingChartControl.Charts?.FirstOrDefault()?.RemoveGraph(e);
        }

        private void OverviewChannelPresenter_AddGraph(object sender, IGraph e)
        {
            // Every graph shares the single time axis and the single value axis and requires that
            // CreateChart has run.
            chartingChartControl.Charts[0].InsertGraph(e, chartingChartControl.Charts[0].XAxes[0], chartingChartControl.Charts[0].YAxes[0]);
        }

        private void TGConnector_MarkerContentChanged(object sender, TriggerMarksConntentChangedEventArgs e)
        {
            // Added markers are processed before removed ones.
            foreach (TriggerMarkerPresenter tmp in e.Added)
            {
                AddTriggerCursor(tmp);
            }
            foreach (TriggerMarkerPresenter tmp in e.Removed)
            {
                RemoveTriggerCursor(tmp);
            }
        }

        /// <summary>
        /// Clears only regular channel presenters; fusion sequences and markers stay as they are.
        /// </summary>
        internal void ClearChannels()
        {
            foreach (OverviewChannelPresenter ocp in channelPresenter)
            {
                ocp.ClearDisplay(true);
            }
            chartingChartControl.ForceDetermin(false);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // The IsDisposed check keeps the teardown from running twice. Presenters are disposed
            // before their handlers are detached, and channelPresenter and markerPresenter are set
            // to null, which the null checks elsewhere rely on.
            if (!IsDisposed)
            {

                if (channelPresenter != null)
                {
                    foreach (OverviewChannelPresenter ocp in channelPresenter)
                    {
                        ocp.Dispose();
                        ocp.AddGraph -= OverviewChannelPresenter_AddGraph;
                        ocp.RemoveGraph -= OverviewChannelPresenter_RemoveGraph;
                        ocp.InvokeEvent -= Connector_InvokeEvent;
                        ocp.RefreshChannelData -= Ocp_RefreshChannelData;
                    }
                    channelPresenter.Clear();
                    channelPresenter = null;
                }

                foreach (ChannelPresenter_FusionOverview chp in sequences)
                {
                    chp.Dispose();
                    chp.AddGraph -= OverviewChannelPresenter_AddGraph;
                    chp.RemoveGraph -= OverviewChannelPresenter_RemoveGraph;
                    chp.InvokeEvent -= Connector_InvokeEvent;
                    chp.RefreshChannelData -= Ocp_RefreshChannelData;
                }
                sequences.Clear();

                foreach (TriggerGroupPresenter tgp in TriggerGroupPresenters)
                {
                    tgp.Dispose();
                    tgp.MarkerContentChanged -= TGConnector_MarkerContentChanged;
                    tgp.InvokeEvent -= Connector_InvokeEvent;
                }

                if (markerPresenter != null)
                {
                    foreach (MarkerPresenter tgp in markerPresenter)
                    {
                        tgp.Dispose();
                    }
                    markerPresenter.Clear();
                    markerPresenter = null;
                }
                TriggerGroupPresenters.Clear();
                chartingChartControl.Dispose();
                ChartCreated = false;
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // OverviewChart
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Name = "OverviewChart";
            this.ResumeLayout(false);

        }

        #endregion
    }
}
