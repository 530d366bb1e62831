/*
 * Presents an axis group as a row of single-bar charts, one chart per enabled channel, supplied by
 * whoever handles CreateChart. Each chart gets its own horizontal axis, fixed to the channel's
 * clamped position ±1. Each chart also gets a vertical axis registered with the group's single
 * value-axis presenter. Charts are placed in a container at (GroupPosition, position + offset),
 * where the offset comes from the GetUnStackedOffset handler. Channel and marker position events
 * detach and re-attach markers on the x axis of every chart whose channel position equals the
 * marker position. RefreshChannelPositions renumbers enabled channels by position after every add,
 * remove or chart change.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using TwinCAT.Measurement.ControlBaseModels.MarkerTable;
using TwinCAT.Measurement.ProjectBase;
using TwinCAT.Measurement.Scope.API;
using TwinCAT.Scope2.Charting;
using TwinCAT.Scope2.Charting.ChartingBase;
using Orientation = System.Windows.Forms.Orientation;
using Model = TwinCAT.Measurement.Scope.API.Model;

namespace TwinCAT.Measurement.Scope.Control.Presenter
{
    internal class AxisGroupPresenter_SingleBar : AxisGroupPresenter
    {
        /// <summary>
        /// Horizontal axis most recently built by CreateChannelPresenter or Cpsb_CreateChart;
        /// SetXAxisSettings configures this field, so it must be assigned before that call.
        /// </summary>
        Axis xAxis;
        /// <summary>
        /// The base receives int.MaxValue as its last argument, while the real group position is
        /// kept in the local groupPosition field.
        /// </summary>
        public AxisGroupPresenter_SingleBar(Model.AxisGroup axisGroup, long DisplayWidth, long Resolution, bool TimeAxisVisible, int groupPosition)
            : base(axisGroup, DisplayWidth, Resolution, TimeAxisVisible, int.MaxValue)
        {
            this.groupPosition = groupPosition;
        }

        int groupPosition;
        /// <summary>
        /// The setter only relocates charts when the value actually differs, so assigning the same
        /// position again does nothing.
        /// </summary>
        public int GroupPosition { get { return groupPosition; } set { if (groupPosition != value) { groupPosition = value; GroupPositionChanged(); } } }

        private void GroupPositionChanged()
        {
            // Each chart keeps its second container coordinate and only takes the new group
            // position as its first; listeners are then told to re-place it.
            foreach (ChannelPresenter_SingleBar v in ChannelPresenters)
            {
                (v.Chart)?.SetContainerPosition(GroupPosition, v.Chart.ContainerPosition[1]);
                RefreshChannelChartPosition?.Invoke(this, v.Chart);
            }
        }

        /// <summary>
        /// The handler must set GetChartArgs.higherChart; if it stays null, no chart exists and
        /// CreateChannelPresenter returns null for an enabled channel.
        /// </summary>
        public event EventHandler<GetChartArgs> CreateChart;
        /// <summary>
        /// The handler fills OffsetArgs.offset, which is added to a channel's position to form the
        /// chart's second container coordinate.
        /// </summary>
        public event EventHandler<OffsetArgs> GetUnStackedOffset;
        public event EventHandler RefreshAfterSizeChange;
        /// <summary>
        /// Raised with the chart of a channel presenter that gave up its chart, after markers and
        /// position numbering were updated.
        /// </summary>
        public event EventHandler<Chart> RemoveChart;
        public event EventHandler<Chart> RefreshChannelChartPosition;

        private void Chart_SizeChanged(object sender, EventArgs e)
        {
            RefreshAfterSizeChange?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Passes the same offset on to every channel presenter's UpdateOffset.
        /// </summary>
        internal void RefreshChartPositionOffsets(int offset)
        {
            foreach (var v in ChannelPresenters)
            {
                ((ChannelPresenter_SingleBar)v).UpdateOffset(offset);
            }
        }

        /// <summary>
        /// Unsubscribes from the outgoing group's colour event before the base swaps groups, so an
        /// old group cannot recolour these charts.
        /// </summary>
        protected override void OnBeforeAxisGroupChanged()
        {
            AxisGroup.DisplayColorChanged -= AxisGroup_DisplayColorChanged;
            base.OnBeforeAxisGroupChanged();
        }
        protected override void OnAxisGroupChanged()
        {
            base.OnAxisGroupChanged();
            // Called directly with a null sender to apply the new group's colour at once; the
            // handler itself guards against a null group.
            AxisGroup_DisplayColorChanged(null, EventArgs.Empty);
            if (AxisGroup != null) AxisGroup.DisplayColorChanged += AxisGroup_DisplayColorChanged;
        }

        private void AxisGroup_DisplayColorChanged(object sender, EventArgs e)
        {
            if (AxisGroup != null)
            {
                foreach (var v in ChannelPresenters.OfType<ChannelPresenter_SingleBar>().Where(x => x.Chart != null))
                {
                    v.Chart.Canvas.BackColor = AxisGroup.DisplayColor;
                }
            }
        }

        /// <summary>
        /// Only value axes get a presenter here; any other axis kind yields null. The presenter
        /// starts with an empty list of charting axes, which CreateYAxis fills later, one per
        /// chart.
        /// </summary>
        protected override AxisPresenter AddAxis(Model.Axis axis)
        {
            Model.ValueAxis sesvA = axis as Model.ValueAxis;
            if (sesvA != null)
            {
                AxisPresenter_ValueAxis_SingleBar sesv = new AxisPresenter_ValueAxis_SingleBar(sesvA, new List<Axis>(), TimeAxisVisible);
                sesv.InvokeEvent += SubConnector_InvokeEvent;
                sesv.Member_Clicked += SubPresenter_Clicked;
                AxisPresenter.Add(sesv);
                ResetAllGraphs();
                return sesv;
            }
            return null;
        }

        /// <summary>
        /// The new axis is added to the matching axis list of every single-bar channel chart, so
        /// all charts share it.
        /// </summary>
        protected override Axis CreateAxis(AxisOrientation axisOrientation)
        {
            Axis axis = null;
            switch (axisOrientation)
            {
                case AxisOrientation.X:
                    axis = new Axis(Orientation.Horizontal);
                    foreach (var c in ChannelPresenters.OfType<ChannelPresenter_SingleBar>())
                    {
                        c.Chart.XAxes.Add(axis);
                    }
                    break;
                case AxisOrientation.Y:
                    axis = new Axis(Orientation.Vertical);
                    foreach (var c in ChannelPresenters.OfType<ChannelPresenter_SingleBar>())
                    {
                        c.Chart.YAxes.Add(axis);
                    }
                    break;
            }
            return axis;
        }
        /// <summary>
        /// Refuses a channel that already has a presenter, and refuses any channel unless exactly
        /// one Y-oriented axis presenter exists, because CreateYAxis binds each chart's vertical
        /// axis to that presenter. Disabled channels get a presenter without a chart.
        /// </summary>
        protected override ChannelPresenter CreateChannelPresenter(Model.Channel channel, long displayWidth, long resolution)
        {
            if (ChannelPresenters.Any(x => x.Channel == channel))
            {
                return null;
            }
            if (AxisPresenter.Where(x => x.Axis.Orientation == AxisOrientation.Y).Count() != 1)
            {
                return null;
            }
            Chart chart = null;
            ChannelPresenter_SingleBar cpsb;
            OffsetArgs beun;
            if (channel.Enabled)
            {

                GetChartArgs ga = new GetChartArgs() { higherChart = chart };
                CreateChart?.Invoke(this, ga);
                chart = ga.higherChart;
                if (chart == null) return null;
                chart.RightMarging_WithXAxes = 10;
                chart.LeftMarging_WithXAxes = 10;
                // Copies the first presenter's marker header height into the new chart, so x
                // headers line up across charts.
                if (ChannelPresenters.Count() > 0 && (ChannelPresenters.First() as ChannelPresenter_SingleBar).Chart != null) 
                {
                    chart.MinXHeaderPlaceholder = (ChannelPresenters.First() as ChannelPresenter_SingleBar).Chart.MarkerXHeaderPlaceholder;
                }
                xAxis = new Axis(Orientation.Horizontal);
                chart.XAxes.Add(xAxis);
                SetXAxisSettings();
                xAxis.TitleLabel.Text = channel.Name;
                xAxis.TitleLabel.UseToolTip = ShowToolTip.VisibleIfSpaceToSmall;
                Axis yAxis = CreateYAxis(chart);
                cpsb = new ChannelPresenter_SingleBar(channel, displayWidth, resolution, chart);

                foreach (var graph in cpsb.GetGraphs())
                {
                    chart.InsertGraph(graph, xAxis, yAxis);
                }
            }
            else
            {
                cpsb = new ChannelPresenter_SingleBar(channel, displayWidth, resolution, chart);
            }
            beun = new OffsetArgs();
            GetUnStackedOffset?.Invoke(this, beun);
            cpsb.PositionOffset = beun.offset;

            // The first ChartPositionStyle under the channel style decides placement. A negative
            // Position is clamped to 0.
            var style = channel.GetSubMember<Model.ChannelStyle, Model.ChartPositionStyle>().FirstOrDefault();
            int pos = style.Position;
            if (pos < 0) pos = 0;
            if (channel.Enabled)
            {
                // Centres the bar on its position. For example, Position 3 gives an x range of [2,
                // 4] and a container coordinate of 3 + offset; Position -2 is clamped to 0, giving
                // [-1, 1].
                xAxis.ManualRange = new ValueRange(pos - 1, pos + 1);
                chart.SetContainerPosition(groupPosition, pos + beun.offset);
                RefreshChannelChartPosition?.Invoke(this, chart);

                xAxis.Color = style.DisplayColor;
                // A width weight of 0 with a minimum canvas size of 70×20 keeps each bar chart at
                // a fixed minimum footprint.
                chart.WidthSizeWeight = new WeightFactor(0);
                chart.Canvas.MinimumSize = new Size(70, 20);
            }   

            // These subscriptions, including those on the position style, are removed again in
            // RemoveChannel.
            cpsb.RemoveChart += Cpsb_RemoveChart;
            cpsb.CreateChart += Cpsb_CreateChart;
            cpsb.RefreshXPlaceholder += Cpsb_RefreshXPlaceholder;
            cpsb.RefreshPosition += Cpsb_RefreshPosition;
            style.BeforePositionChanged += Channel_BeforePositionChanged;
            style.PositionChanged += Channel_PositionChanged;

            return cpsb;
        }

        /// <summary>
        /// Renumbers channels before notifying, so listeners placing the sender's chart see current
        /// ChannelPosition values.
        /// </summary>
        private void Cpsb_RefreshPosition(object sender, EventArgs e)
        {
            RefreshChannelPositions();
            RefreshChannelChartPosition?.Invoke(this, (sender as ChannelPresenter_SingleBar).Chart);
        }

        /// <summary>
        /// Collects enabled channels that have a ChartPositionStyle, sorts them by Position, and
        /// assigns consecutive indices. For example, positions 5, 2 and 9 become ChannelPosition 1,
        /// 0 and 2. OrderBy is stable, so equal positions keep presenter order. Disabled channels
        /// keep whatever ChannelPosition they had.
        /// </summary>
        private void RefreshChannelPositions()
        {
            List<Tuple<int, ChannelPresenter_SingleBar>> list = new List<Tuple<int, ChannelPresenter_SingleBar>>();
            foreach (var channelPresenter in ChannelPresenters.OfType<ChannelPresenter_SingleBar>())
            {
                if (channelPresenter.Channel != null && channelPresenter.Channel.Enabled)
                {
                    var s1 = channelPresenter.Channel.SubMember.OfType<Model.ChannelStyle>().FirstOrDefault();
                    if (s1 != null)
                    {
                        var s2 = s1.SubMember.OfType<Model.ChartPositionStyle>().FirstOrDefault();
                        if (s2 != null)
                        {
                            list.Add(new Tuple<int, ChannelPresenter_SingleBar>(s2.Position, channelPresenter));
                        }
                    }
                }
            }
            int count = 0;
            foreach (var t in list.OrderBy(x => x.Item1))
            {
                t.Item2.ChannelPosition = count;
                count++;
            }
        }

        /// <summary>
        /// Copies the sender presenter's chart marker header height into the MinXHeaderPlaceholder
        /// of each presenter's chart that passes the check below.
        /// </summary>
        private void Cpsb_RefreshXPlaceholder(object sender, EventArgs e)
        {
            ChannelPresenter_SingleBar cpsb = sender as ChannelPresenter_SingleBar;
            foreach (var v in ChannelPresenters.OfType<ChannelPresenter_SingleBar>())
            {
                if (!ReferenceEquals(v.Chart, sender)&& v.Chart!=null)
                {
                    v.Chart.MinXHeaderPlaceholder = cpsb.Chart.MarkerXHeaderPlaceholder;
                }
            }
        }

        /// <summary>
        /// Detaches the charting markers of markers whose position equals the style's Position as
        /// read when this event is raised.
        /// </summary>
        private void Channel_BeforePositionChanged(object sender, EventArgs e)
        {
            if (Markers != null)
            {
                foreach (var m in Markers.OfType<MarkerPresenter_SingleAxis>().Where(x => x.Marker.Position == (sender as Model.ChartPositionStyle).Position)) RemoveChartingMarker(m);
            }
        }

        /// <summary>
        /// Re-attaches markers matching the style's Position as read now. A marker that still holds
        /// a charting marker is detached first, so it is never on two axes.
        /// </summary>
        private void Channel_PositionChanged(object sender, EventArgs e)
        {
            if (Markers != null)
            {
                foreach (var m in Markers.OfType<MarkerPresenter_SingleAxis>().Where(x => x.Marker.Position == (sender as Model.ChartPositionStyle).Position))
                {
                    if (m.ChartingMarker != null) RemoveChartingMarker(m);
                    AddChartingMarker(m);
                }
            }
        }

        /// <summary>
        /// Handles a presenter dropping its chart. Markers at its channel position are removed from
        /// the chart's first x axis and disposed, positions are renumbered, listeners get the
        /// chart, and the chart's y axis is unregistered from the value-axis presenter.
        /// </summary>
        private void Cpsb_RemoveChart(object sender, EventArgs e)
        {
            ChannelPresenter_SingleBar cpsb = sender as ChannelPresenter_SingleBar;
            if (cpsb != null && Markers != null && cpsb.Channel != null)
            {
                Model.ChartPositionStyle style = cpsb.Channel.Style?.SubMember.OfType<Model.ChartPositionStyle>().FirstOrDefault();
                if (style != null) foreach (var m in Markers.OfType<MarkerPresenter_SingleAxis>().Where(x => x.Marker.Position == style.Position))
                    {
                        // Only markers actually attached to this chart are disposed; matching
                        // markers that live on another chart are left alone.
                        if (cpsb.Chart?.XAxes?.FirstOrDefault()?.AxesMarker.Contains(m.ChartingMarker) == true)
                        {
                            cpsb.Chart.XAxes.First().RemoveAxesMarker(m.ChartingMarker);
                            m.ChartingMarker.Dispose();
                            m.ChartingMarker = null;
                        }
                    }
                                
            }
            RefreshChannelPositions();
            RemoveChart?.Invoke(this, (sender as ChannelPresenter_SingleBar).Chart);

            var delChan = sender as ChannelPresenter_SingleBar;
            if (delChan != null && delChan.Chart?.YAxes?.Count > 0)
            {
                var valAx = AxisPresenter.OfType<AxisPresenter_ValueAxis_SingleBar>().FirstOrDefault();
                if (valAx != null && valAx.ChartingAxes.Contains(delChan.Chart.YAxes.First()))
                    valAx.RemoveChartingAxis(delChan.Chart.YAxes.First());
            }
        }
        /// <summary>
        /// Builds a chart on request from a presenter created without one, repeating the
        /// enabled-channel setup of CreateChannelPresenter. It also attaches markers at the channel
        /// position and applies the group colour. Nothing is configured when the handler returns no
        /// chart or the sender has no channel.
        /// </summary>
        private void Cpsb_CreateChart(object sender, GetChartArgs e)
        {
            CreateChart?.Invoke(this, e);
            if (e.higherChart != null)
            {
                ChannelPresenter_SingleBar cpsb = sender as ChannelPresenter_SingleBar;
                if (cpsb != null && cpsb.Channel != null)
                {
                    e.higherChart.RightMarging_WithXAxes = 10;
                    e.higherChart.LeftMarging_WithXAxes = 10;
                    if (ChannelPresenters.Count() > 0 && (ChannelPresenters.First() as ChannelPresenter_SingleBar).Chart != null)
                    {
                        e.higherChart.MinXHeaderPlaceholder = (ChannelPresenters.First() as ChannelPresenter_SingleBar).Chart.MarkerXHeaderPlaceholder;
                    }
                    xAxis = new Axis(Orientation.Horizontal);
                    e.higherChart.XAxes.Add(xAxis);
                    SetXAxisSettings();
                    xAxis.TitleLabel.Text = cpsb.Channel.Name;
                    xAxis.TitleLabel.UseToolTip = ShowToolTip.VisibleIfSpaceToSmall;
                    Axis yAxis = CreateYAxis(e.higherChart);

                    foreach (var graph in cpsb.GetGraphs())
                    {
                        e.higherChart.InsertGraph(graph, xAxis, yAxis);
                    }
                    OffsetArgs beun = new OffsetArgs();
                    GetUnStackedOffset?.Invoke(this, beun);
                    cpsb.PositionOffset = beun.offset;
                    // Unlike CreateChannelPresenter, this reads the position style with First(),
                    // so a channel without ChannelStyle or ChartPositionStyle throws here.
                    var cps = cpsb.Channel.SubMember.OfType<Model.ChannelStyle>().First().SubMember.OfType<Model.ChartPositionStyle>().First();
                    int pos = cps.Position;
                    if (pos<0) pos = 0;
                    xAxis.ManualRange = new ValueRange(pos - 1, pos + 1);
                    e.higherChart.SetContainerPosition(groupPosition, pos+beun.offset);
                    RefreshChannelPositions();
                    RefreshChannelChartPosition?.Invoke(this, e.higherChart);
                    xAxis.Color = cps.DisplayColor;

                    if (Markers != null)
                    {
                        foreach (var m in Markers.OfType<MarkerPresenter_SingleAxis>().Where(x => x.Marker.Position == cps.Position))
                        {
                            // A charting marker is created on demand. It is attached only when the
                            // chart has exactly one x axis and the group contains the channel.
                            if (m.ChartingMarker == null) m.ChartingMarker = new AttachableMarker(false);
                            if (e.higherChart.XAxes.Count == 1 && AxisGroup.Contains(cpsb.Channel, false))
                            {
                                e.higherChart.XAxes.First().AddAxesMarker(m.ChartingMarker);
                            }
                        }
                    }
                    e.higherChart.Canvas.BackColor = AxisGroup.DisplayColor;
                    e.higherChart.WidthSizeWeight = new WeightFactor(0);
                    e.higherChart.Canvas.MinimumSize = new Size(70, 20);


                }
            }
        }

        /// <summary>
        /// Adds a vertical axis to the chart and registers it with the first Y-oriented axis
        /// presenter when that is a single-bar value axis. Only the first registered axis stays
        /// visible: after the second chart is added, Count is 2 and its axis title and ticks are
        /// hidden, so one scale is shown for the group.
        /// </summary>
        internal Axis CreateYAxis(Chart chart)
        {
            Axis axis = new Axis(Orientation.Vertical);
            chart.YAxes.Add(axis);
            var valAxis = AxisPresenter.FirstOrDefault(x => x.Axis.Orientation == AxisOrientation.Y);
            if (valAxis != null)
            {
                AxisPresenter_ValueAxis_SingleBar avas = valAxis as AxisPresenter_ValueAxis_SingleBar;
                if (avas != null)
                {
                    if (valAxis != null) valAxis.AddChartingAxis(axis);
                    if (avas.ChartingAxes.Count() > 1)
                    {
                        axis.TitleLabel.Visible = false;
                        axis.TitleLabel.Enabled = false;
                        axis.Visible = false;
                        axis.VisibleTicks = false;
                    }
                }
            }
            SetValueAxisSettings(axis);
            return axis;
        }
        /// <summary>
        /// Works on the xAxis field: it hides grid and ticks, centres the title and fixes the range
        /// to [-1, 1]. Callers overwrite the range with the channel's position ±1.
        /// </summary>
        private void SetXAxisSettings()
        {
            xAxis.Grid.Visible = false;
            xAxis.SubGrid.Visible = false;
            xAxis.VisibleTicks = false;
            xAxis.TitleLabel.Enabled = true;
            xAxis.TitleLabel.DrawStringFormat.Alignment = StringAlignment.Center;
            xAxis.Autoscale = false;
            xAxis.ManualRange = new ValueRange(-1, +1);
        }

        private void SetValueAxisSettings(Axis axis)
        {
            axis.SubGrid.Visible = false;
            axis.Autoscale = false;
        }

        /// <summary>
        /// After the base creates the presenter, positions are renumbered. The chart's size changes
        /// are forwarded as RefreshAfterSizeChange, the group colour is applied, listeners re-place
        /// the chart, and existing markers at the channel's position are attached.
        /// </summary>
        protected override ChannelPresenter AddChannel(Model.Channel channel)
        {
            ChannelPresenter cp = base.AddChannel(channel);
            RefreshChannelPositions();
            if (cp is ChannelPresenter_SingleBar cpsb)
            {
                if (cpsb.Chart != null)
                {
                    cpsb.Chart.SizeChanged += Chart_SizeChanged;
                    if (AxisGroup != null && cpsb.Chart.Canvas != null) cpsb.Chart.Canvas.BackColor = AxisGroup.DisplayColor;

                    RefreshChannelChartPosition?.Invoke(this, cpsb.Chart);
                }
                var position = channel.SubMember.OfType<Model.ChannelStyle>().FirstOrDefault();
                if (position != null)
                {
                    var pos = position.SubMember.OfType<Model.ChartPositionStyle>().FirstOrDefault();
                    if (pos != null)
                    {
                        foreach (var m in Markers.OfType<MarkerPresenter_SingleAxis>().Where(x => x.Marker.Position == pos.Position))
                        {
                            AddChartingMarker(m);
                        }
                    }
                }
            }
            return cp;
        }
        /// <summary>
        /// Presenters of another type go straight to the base. For single-bar presenters, the
        /// position style is read before the base removal so its handlers can still be detached.
        /// The y axis is unregistered first, so the value-axis presenter no longer holds it.
        /// </summary>
        protected override void RemoveChannel(Model.Channel channel)
        {
            ChannelPresenter_SingleBar cpsb = ChannelPresenters.OfType<ChannelPresenter_SingleBar>().FirstOrDefault(x => x.Channel == channel);
            if (cpsb == null) { base.RemoveChannel(channel); return; }
            var pos = channel.GetSubMember<Model.ChannelStyle, Model.ChartPositionStyle>().FirstOrDefault();
            var avas = AxisPresenter.OfType<AxisPresenter_ValueAxis_SingleBar>().FirstOrDefault();
            if (avas != null && cpsb.Chart != null && cpsb.Chart.YAxes.Count > 0 && avas.ChartingAxes.Contains(cpsb.Chart.YAxes.First())) avas.RemoveChartingAxis(cpsb.Chart.YAxes.First());
            if (cpsb.Chart != null) cpsb.Chart.SizeChanged -= Chart_SizeChanged;
            base.RemoveChannel(channel);
            cpsb.RemoveChart -= Cpsb_RemoveChart;
            cpsb.CreateChart -= Cpsb_CreateChart;
            cpsb.RefreshPosition -= Cpsb_RefreshPosition;
            cpsb.RefreshXPlaceholder -= Cpsb_RefreshXPlaceholder;
            if (pos != null)
            {
                pos.BeforePositionChanged -= Channel_BeforePositionChanged;
                pos.PositionChanged -= Channel_PositionChanged;
            }
            // Renumbers the remaining enabled channels so their indices stay consecutive after the
            // removal.
            RefreshChannelPositions();
        }

        /// <summary>
        /// Drops the background image of every existing chart canvas.
        /// </summary>
        internal override void ClearImage()
        {
            foreach (var cpsb in ChannelPresenters.OfType<ChannelPresenter_SingleBar>())
            {
                if (cpsb.Chart != null) cpsb.Chart.Canvas.ChartBackgroundImage = null;
            }
        }

        /// <summary>
        /// The same bitmap goes to every chart. The first assignment happens directly; replacing an
        /// existing image happens while holding the canvas's ChangeBackgroundLock, so it is
        /// serialized with other code that locks that object.
        /// </summary>
        internal override void UpdateImage(Bitmap e)
        {
            foreach (var cpsb in ChannelPresenters.OfType<ChannelPresenter_SingleBar>())
            {
                if (cpsb.Chart != null)
                {
                    if (cpsb.Chart.Canvas.ChartBackgroundImage == null)
                    {
                        cpsb.Chart.Canvas.ChartBackgroundImage = e;
                    }
                    else
                    {
                        lock (cpsb.Chart.Canvas.ChangeBackgroundLock)
                        {
                            cpsb.Chart.Canvas.ChartBackgroundImage = e;
                        }
                    }
                }
            }
        }

        #region Marker + Diff-Cursor

        /// <summary>
        /// Time markers are ignored by this presenter. Other markers are tracked so that moving
        /// them re-attaches them to the chart at their new position.
        /// </summary>
        protected internal override void AddMarker(Model.Marker marker)
        {
            if (marker is Model.TimeMarker) return;
            base.AddMarker(marker);
            marker.BeforePositionChanged += Marker_BeforePositionChanged;
            marker.PositionChanged += Marker_PositionChanged;
        }

        /// <summary>
        /// Unsubscribes before the base removal, so a later position change of the removed marker
        /// triggers nothing here.
        /// </summary>
        protected internal override List<MarkerPresenter> RemoveMarker(Model.Marker marker)
        {
            marker.BeforePositionChanged -= Marker_BeforePositionChanged;
            marker.PositionChanged -= Marker_PositionChanged;
            return base.RemoveMarker(marker);
        }

        /// <summary>
        /// Attaches the marker to the single x axis of each chart whose channel's raw Position
        /// equals the marker position and whose channel belongs to the group. For example, a marker
        /// at 2 lands on the chart of the channel with Position 2.
        /// </summary>
        protected internal override void AddChartingMarker(MarkerPresenter_SingleAxis markerConnector)
        {
            if (markerConnector.ChartingMarker == null) markerConnector.ChartingMarker = new AttachableMarker(false);
            foreach (ChannelPresenter_SingleBar v in ChannelPresenters)
            {
                var cps = v.Channel.SubMember.OfType<Model.ChannelStyle>().FirstOrDefault().SubMember.OfType<Model.ChartPositionStyle>().FirstOrDefault();
                if (cps.Position == markerConnector.Marker.Position && v.Chart != null && v.Chart.XAxes.Count == 1 && AxisGroup.Contains(v.Channel, false))
                {
                    v.Chart.XAxes.First().AddAxesMarker(markerConnector.ChartingMarker);
                }
            }
        }

        /// <summary>
        /// Removes the charting marker from the first x axis of every chart holding it. It is
        /// disposed and cleared only if at least one chart held it; otherwise the object is kept as
        /// is.
        /// </summary>
        internal override void RemoveChartingMarker(MarkerPresenter_SingleAxis markerConnector)
        {
            bool removed = false;
            foreach (ChannelPresenter_SingleBar v in ChannelPresenters)
            {
                if (v.Chart?.XAxes.FirstOrDefault()?.AxesMarker.Contains(markerConnector.ChartingMarker) == true)
                {
                    v.Chart.XAxes.First().RemoveAxesMarker(markerConnector.ChartingMarker);
                    removed = true;
                }
            }
            if (removed)
            {
                markerConnector.ChartingMarker.Dispose();
                markerConnector.ChartingMarker = null;
            }
        }


        /// <summary>
        /// Finds the presenters of the moving marker and detaches their charting markers while the
        /// old position still applies.
        /// </summary>
        private void Marker_BeforePositionChanged(object sender, EventArgs e)
        {
            foreach (var v in Markers)
            {
                if (v.Marker == sender)
                {
                    RemoveChartingMarker((v as MarkerPresenter_SingleAxis));
                }
            }
        }

        /// <summary>
        /// Re-attaches the moved marker's presenters to the charts matching its new position.
        /// </summary>
        private void Marker_PositionChanged(object sender, EventArgs e)
        {
            foreach (var v in Markers)
            {
                if (v.Marker == sender)
                {
                    AddChartingMarker((v as MarkerPresenter_SingleAxis));
                }
            }
        }

        #endregion

        /// <summary>
        /// When the base yields no range, the marker position ±1 is used. For example, position 4
        /// gives [3, 5], the same width as a channel chart's x range.
        /// </summary>
        protected override TwinCAT.Scope2.Charting.ChartingBase.ValueRange GetDisplayRange(MarkerPresenter_SingleAxis markerPresenter)
        {
            var res = base.GetDisplayRange(markerPresenter);
            if (res == null) res = new ValueRange(markerPresenter.Marker.Position - 1, markerPresenter.Marker.Position + 1);
            return res;
        }

        
    }

}
