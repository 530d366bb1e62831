/*
 * Draws one channel's newest sample as a single marker at a fixed x position (the channel
 * position) on a chart of its own, with optional horizontal min/max lines around it. Assigning a
 * chart wires its drag/drop and marker-header events and calls UpdatePosition. UpdatePosition sets
 * the x range to position ±1, reapplies the container offset and Y-axis visibility, builds the
 * two-point min/max x arrays and replays the last data event. AddData clears the graphs on every
 * frame, so each graph holds only the latest point. Enabling or disabling the channel raises
 * RemoveChart or CreateChart so the owner removes or supplies the chart.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using TwinCAT.Measurement.ProjectBase;
using System.Windows.Forms;

namespace TwinCAT.Measurement.Scope.Control.Presenter
{
    using API;
    using API.Model;
    using Scope2.Charting.ChartingBase;
    using Chart = TwinCAT.Scope2.Charting.ChartingBase.Chart;
    using Axis = TwinCAT.Scope2.Charting.ChartingBase.Axis;
    class ChannelPresenter_SingleBar : ChannelPresenter
    {
        /// <summary>
        /// Most recent data event that produced a point; UpdatePosition replays it after a move,
        /// and ClearDisplay and Dispose set it back to null.
        /// </summary>
        private API.AddDataEventArgs lastDataEvent;
        /// <summary>
        /// X coordinate of this channel's marker; the value 0 also selects the channel whose Y axis
        /// is shown (see UpdateYAxis).
        /// </summary>
        private int channelPosition;
        public ChannelPresenter_SingleBar(TwinCAT.Measurement.Scope.API.Model.Channel Channel, long DisplayWidth, long Resolution, Chart chart)
            : base(Channel, DisplayWidth, Resolution)
        {
            this.Chart = chart;
            this.UpdateYAxis();
        }
        internal int ChannelPosition
        {
            set
            {
                if (this.channelPosition != value)
                {
                    this.channelPosition = value;
                }
                // UpdatePosition runs even when the value is unchanged, so assigning the same
                // position re-lays out the chart and replays the last data.
                this.UpdatePosition();
            }
            get { return this.channelPosition; }
        }

        /// <summary>
        /// Raised before the chart is disposed, both when the channel is disabled and in Dispose.
        /// </summary>
        internal event EventHandler RemoveChart;
        /// <summary>
        /// Handlers are expected to put a chart into args.higherChart; whatever is there, including
        /// null, becomes Chart.
        /// </summary>
        internal event EventHandler<GetChartArgs> CreateChart;
        internal event EventHandler RefreshXPlaceholder;
        /// <summary>
        /// Raised when the channel's position style changes and once when a channel with a position
        /// style is attached.
        /// </summary>
        internal event EventHandler RefreshPosition;

        private Chart chart = null;
        public Chart Chart
        {
            set
            {
                // Handlers are moved from the old chart to the new one, so a replaced or nulled
                // chart no longer forwards drag/drop or placeholder events here.
                if (this.chart != value)
                {
                    if (this.chart != null)
                    {
                        this.chart.DragDrop -= this.Chart_DragDrop;
                        this.chart.DragOver -= this.Chart_DragOver;
                        this.chart.MarkerXHeaderPlaceholderChanged -= Chart_MarkerXHeaderPlaceholderChanged;
                    }
                    this.chart = value;
                    if (this.chart != null)
                    {
                        this.chart.DragDrop += this.Chart_DragDrop;
                        this.chart.DragOver += this.Chart_DragOver;
                        this.chart.MarkerXHeaderPlaceholderChanged += Chart_MarkerXHeaderPlaceholderChanged;
                        // Only a non-null chart is positioned; setting null skips layout entirely.
                        this.UpdatePosition();
                    }
                }
            }
            get { return this.chart; }
        }

        private void Chart_DragOver(object sender, HandledDragDropEventArgs e)
        {
            // Drops are only handled when they land on the chart canvas itself, not on other chart
            // elements.
            if (sender is ChartCanvasBase)
                this.DragOver(e);
        }

        /// <summary>
        /// Keeps the first container coordinate and sets the second to channelPosition + offset,
        /// e.g. position 2 with offset 3 gives 5; the Y-axis visibility is then refreshed.
        /// </summary>
        internal void UpdateOffset(int offset)
        {
            this.PositionOffset = offset;
            if (this.chart != null)
                this.chart.SetContainerPosition(this.chart.ContainerPosition[0], (channelPosition + PositionOffset));
            this.UpdateYAxis();
        }

        /// <summary>
        /// Added to channelPosition in UpdateOffset; UpdatePosition reapplies the stored value.
        /// </summary>
        public int PositionOffset = 0;

        private void Chart_DragDrop(object sender, HandledDragDropEventArgs e)
        {
            if (sender is ChartCanvasBase)
                DragDrop(e);
        }

        /// <summary>
        /// Checks the formats in the order text, single Guid, Guid array, lets the channel decide
        /// the interaction, and casts the resulting InteractionType to DragDropEffects by numeric
        /// value; e stays unhandled when the result is None.
        /// </summary>
        private void DragOver(HandledDragDropEventArgs e)
        {
            InteractionType interactionType = InteractionType.None;
            if (e.Data.GetDataPresent(DataFormats.UnicodeText))
            {
                string s = (string)e.Data.GetData(DataFormats.UnicodeText);
                // Raw key/mouse state is passed on as UInt32 so the channel can vary the
                // interaction by modifier keys.
                interactionType = Channel.PrepaireInteraction(new List<object>() { s }, Convert.ToUInt32(e.KeyState));
            }
            else if (e.Data.GetDataPresent(typeof(Guid).ToString()))
            {
                Guid g = (Guid)e.Data.GetData(typeof(Guid).ToString());
                interactionType = Channel.PrepaireInteraction(new List<object>() { g }, Convert.ToUInt32(e.KeyState));
            }
            else if (e.Data.GetDataPresent("GUIDS"))
            {
                Guid[] arr = e.Data.GetData("GUIDS") as Guid[];
                // A "GUIDS" entry that is not a Guid array yields no interaction.
                if (arr != null)
                {
                    interactionType = Channel.PrepaireInteraction(arr.Cast<object>().ToList(), Convert.ToUInt32(e.KeyState));
                }
            }
            if (interactionType != InteractionType.None)
            {
                e.Effect = (System.Windows.Forms.DragDropEffects)(interactionType);
                e.Handled = true;
            }
        }

        /// <summary>
        /// Only acts on the effect chosen in DragOver; here the formats are checked as single Guid,
        /// Guid array, then text.
        /// </summary>
        private void DragDrop(HandledDragDropEventArgs e)
        {
            if (e.Effect != DragDropEffects.None)
            {
                if (e.Data.GetDataPresent(typeof(Guid).ToString()))
                {
                    Guid tmp = (Guid)e.Data.GetData(typeof(Guid).ToString());
                    switch (e.Effect)
                    {
                        case DragDropEffects.Copy:
                            // Bit 32 of the Windows Forms key state is the Alt key; it is passed
                            // to Copy as its flag.
                            Channel.Copy(new List<object>() { tmp }, (e.KeyState & 32) == 32);
                            e.Handled = true;
                            break;
                        case DragDropEffects.Link:
                            Channel.Link(new List<object>() { tmp });
                            e.Handled = true;
                            break;
                        // Other effects such as Move are left unhandled.
                        default:
                            break;
                    }
                }
                else if (e.Data.GetDataPresent("GUIDS"))
                {
                    Guid[] arr = e.Data.GetData("GUIDS") as Guid[];

                    if (arr != null)
                    {
                        switch (e.Effect)
                        {
                            case DragDropEffects.Copy:
                                Channel.Copy(arr.Cast<object>().ToList(), (e.KeyState & 32) == 32);
                                e.Handled = true;
                                break;
                            case DragDropEffects.Link:
                                Channel.Link(arr.Cast<object>().ToList());
                                e.Handled = true;
                                break;
                            default:
                                break;
                        }
                    }
                }
                else
                {
                    // Any payload not caught above is read as text; a non-string yields null and
                    // nothing happens.
                    string s = e.Data.GetData(DataFormats.UnicodeText) as string;
                    if (s != null)
                    {
                        var txt = new List<object>() { s };
                        // Text can only be copied, never linked.
                        if (e.Effect == DragDropEffects.Copy)
                        {
                            Channel.Copy(txt, (e.KeyState & 32) == 32);
                            e.Handled = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Puts the marker in the middle of a window two units wide: for position 3 the x range is
        /// 2..4 and Min_Index and Max_Index are both {2, 4}, so min/max lines span the whole
        /// visible width.
        /// </summary>
        private void UpdatePosition()
        {
            if (this.chart != null && this.chart.XAxes.FirstOrDefault() != null)
                this.chart.XAxes.First().ManualRange = new ValueRange(this.channelPosition - 1, this.channelPosition + 1);
            // Also reapplies the container position and Y-axis visibility for the new position.
            this.UpdateOffset(this.PositionOffset);
            this.Min_Index = new long[2] { this.channelPosition - 1, this.channelPosition + 1 };
            this.Max_Index = new long[2] { this.channelPosition - 1, this.channelPosition + 1 };
            // The stored event is fed to every graph presenter again so the point moves to the new
            // x position without waiting for fresh data.
            if (this.lastDataEvent != null)
            {
                foreach (var g in this._GraphPresenter)
                {
                    this.AddData(g, this.lastDataEvent);
                }
            }
        }

        /// <summary>
        /// After the base handling, graphs that are not yet on the chart are inserted on its first
        /// X and Y axes, so the chart needs at least one of each.
        /// </summary>
        override protected void Interpreter_AcquisitionChanged(object sender, EventArgs e)
        {
            base.Interpreter_AcquisitionChanged(sender, e);
            foreach (var gp in this._GraphPresenter)
            {
                if (this.Chart != null && Chart.Graphs.Contains(gp.Graph) == false && gp.Graph != null)
                {
                    this.Chart.InsertGraph(gp.Graph, this.Chart.XAxes.First(), this.Chart.YAxes.First());
                }
            }
        }

        private void Chart_MarkerXHeaderPlaceholderChanged(object sender, EventArgs e)
        {
            this.RefreshXPlaceholder?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Detaches the handlers attached in OnChannelChanged from the channel that is being
        /// replaced.
        /// </summary>
        override protected void OnBeforeChannelChanged()
        {
            base.OnBeforeChannelChanged();
            if (this.Channel != null)
            {
                this.Channel.NameChanged -= this.Channel_NameChanged;
                // First() throws when the channel has no ChannelStyle, so channels are expected to
                // carry one.
                ChannelStyle csm = this.Channel.SubMember.OfType<ChannelStyle>().First();
                if (csm != null)
                {
                    ChartPositionStyle cps = csm.SubMember.OfType<ChartPositionStyle>().First();
                    if (cps != null)
                    {
                        cps.PositionChanged -= this.Cps_PositionChanged;
                        cps.DisplayColorChanged -= this.Cps_DisplayColorChanged;
                    }
                }
                this.Channel.EnabledChanged -= Channel_EnabledChanged;
            }
        }

        /// <summary>
        /// Mirrors OnBeforeChannelChanged; RefreshPosition is raised before the position handlers
        /// are attached so the owner can place the new channel at once.
        /// </summary>
        override protected void OnChannelChanged()
        {
            base.OnChannelChanged();
            if (this.Channel != null)
            {
                this.Channel.NameChanged += this.Channel_NameChanged;
                ChannelStyle csm = this.Channel.SubMember.OfType<ChannelStyle>().First();
                if (csm != null)
                {
                    ChartPositionStyle cps = csm.SubMember.OfType<ChartPositionStyle>().First();
                    if (cps != null)
                    {
                        this.RefreshPosition?.Invoke(this, EventArgs.Empty);
                        cps.PositionChanged += this.Cps_PositionChanged;
                        cps.DisplayColorChanged += this.Cps_DisplayColorChanged;
                    }
                }
                this.Channel.EnabledChanged += Channel_EnabledChanged;
            }
        }

        /// <summary>
        /// The position style's display color is applied to every X axis of the chart.
        /// </summary>
        private void Cps_DisplayColorChanged(object sender, EventArgs e)
        {
            var style = sender as ChartPositionStyle;
            if (style != null && this.Chart != null)
            {
                foreach (Axis item in this.Chart.XAxes)
                {
                    item.Color = style.DisplayColor;
                }
            }
        }

        /// <summary>
        /// Graphs are reset first; a disabled channel gives up its chart, any other state asks the
        /// owner for one.
        /// </summary>
        private void Channel_EnabledChanged(object sender, EventArgs e)
        {
            this.ResetGraphs();
            // A null channel compares as not false, so it goes to the CreateChart branch.
            if (this.Channel?.Enabled == false)
            {
                this.RemoveChart?.Invoke(this, EventArgs.Empty);
                if (this.chart != null && this.chart.XAxes.Count > 0)
                {
                    this.chart.XAxes.First().ClearAxesMarker();
                }
                // Setting Chart to null afterwards also removes this presenter's handlers through
                // the setter.
                this.Chart?.Dispose();
                this.Chart = null;
                this.RemoveGraphs();
            }
            else
            {
                GetChartArgs args = new GetChartArgs() { };
                this.CreateChart?.Invoke(this, args);
                this.Chart = args.higherChart;
            }
        }

        /// <summary>
        /// Only the channel at position 0 shows its Y axis and ticks; every other channel hides
        /// axis, ticks and title. The position-0 branch leaves the title label as it is.
        /// </summary>
        private void UpdateYAxis()
        {
            if (this.chart != null && this.chart.YAxes.Count > 0)
            {
                if (this.ChannelPosition == 0)
                {
                    this.chart.YAxes.First().Visible = true;
                    this.chart.YAxes.First().VisibleTicks = true;
                }
                else
                {
                    this.chart.YAxes.First().Visible = false;
                    this.chart.YAxes.First().VisibleTicks = false;
                    this.chart.YAxes.First().TitleLabel.Visible = false;
                    this.chart.YAxes.First().TitleLabel.Enabled = false;
                }
            }
        }

        /// <summary>
        /// The owner is notified first so it can assign the new ChannelPosition, and the Y-axis
        /// visibility is updated afterwards.
        /// </summary>
        private void Cps_PositionChanged(object sender, EventArgs e)
        {
            this.RefreshPosition?.Invoke(this, EventArgs.Empty);
            this.UpdateYAxis();
        }

        /// <summary>
        /// Runs under the presenter's GraphLock; every graph is cleared before adding, so the chart
        /// only ever shows the newest value.
        /// </summary>
        override protected void AddData(GraphPresenter graphPresenter, AddDataEventArgs e)
        {
            lock (graphPresenter.GraphLock)
            {
                if (graphPresenter.GraphInitialized)
                {
                    if (graphPresenter.Graph != null)
                    {
                        // Rescaling on clear is enabled only for this update and switched off
                        // again at the end.
                        graphPresenter.Graph.RescaleOnClear = true;
                        graphPresenter.Graph.ScaleManual = false;
                        graphPresenter.Graph.ClearValues();

                        if (graphPresenter.MinGraph != null)
                        {
                            graphPresenter.MinGraph.ClearValues();
                        }
                        if (graphPresenter.MaxGraph != null)
                        {
                            graphPresenter.MaxGraph.ClearValues();
                        }

                        // An empty frame leaves the graphs cleared and keeps the previous
                        // lastDataEvent.
                        if (e.Frame.Times.Count > 0)
                        {
                            Scope2.ScopeClient.SingleChannelFrame firstFrame = e.Frame.FirstFrame();
                            // The scales are checked on the frame set, but the values used are the
                            // last entries of the first frame's min and max scales.
                            if (e.Frame.MinScale != null && e.Frame.MaxScale != null)
                            {
                                this.AddSingleValuesMinMax(graphPresenter, firstFrame.MinScale.Last(), firstFrame.MaxScale.Last());
                            }

                            // The whole value list is converted and its last element plotted at x
                            // = channelPosition; e.g. values [1, 2, 5] at position 4 give the
                            // point (4, 5) after conversion.
                            graphPresenter.Graph.Add(Convert.ToInt64(this.channelPosition), firstFrame.Values.ConvertAll(this.ValueConverter).Last());
                            this.lastDataEvent = e;
                        }

                        graphPresenter.Graph.RescaleOnClear = false;
                    }
                }
            }
        }

        internal override void ClearDisplay(bool RescaleOnClear = true)
        {
            // Dropped so that a later UpdatePosition does not replay data that was cleared.
            this.lastDataEvent = null;
            base.ClearDisplay(RescaleOnClear);
        }

        /// <summary>
        /// Each line is two points at one level: position 2 with min -1 draws (1, -1) to (3, -1).
        /// </summary>
        private void AddSingleValuesMinMax(GraphPresenter graphPresenter, double min, double max)
        {
            if (graphPresenter.MMStyle != null)
            {
                // The values are stored even when ShowMin or ShowMax is off, so
                // MMStyle_PropertyChanged can draw them later from Min_Value and Max_Value.
                this.Min_Value = new double[2] { min, min };
                this.Max_Value = new double[2] { max, max };

                if (graphPresenter.MMStyle.ShowMin)
                {
                    (graphPresenter.MinGraph as Graph<long, double>)?.AddRange(this.Min_Index, this.Min_Value);
                }
                if (graphPresenter.MMStyle.ShowMax)
                {
                    (graphPresenter.MaxGraph as Graph<long, double>)?.AddRange(this.Max_Index, this.Max_Value);
                }
            }
        }

        /// <summary>
        /// Subscribes to the presenter's style swaps and to its current style; RemoveGraphPresenter
        /// detaches the same handlers.
        /// </summary>
        override internal void AddGraphPresenter(GraphPresenter graphPresenter)
        {
            base.AddGraphPresenter(graphPresenter);
            if (graphPresenter != null)
            {
                graphPresenter.MMStyleChanged += this.GraphPresenter_MMStyleChanged;
                graphPresenter.BeforeMMStyleChanged += this.GraphPresenter_BeforeMMStyleChanged;
                if (graphPresenter.MMStyle != null)
                {
                    graphPresenter.MMStyle.PropertyChanged += this.MMStyle_PropertyChanged;
                }
            }
        }

        override internal void RemoveGraphPresenter(GraphPresenter graphPresenter)
        {
            base.RemoveGraphPresenter(graphPresenter);
            if (graphPresenter != null)
            {
                graphPresenter.BeforeMMStyleChanged -= this.GraphPresenter_BeforeMMStyleChanged;
                graphPresenter.MMStyleChanged -= this.GraphPresenter_MMStyleChanged;
                if (graphPresenter.MMStyle != null)
                {
                    graphPresenter.MMStyle.PropertyChanged -= this.MMStyle_PropertyChanged;
                }
            }
        }

        /// <summary>
        /// Paired with GraphPresenter_MMStyleChanged: the handler is taken off the old style here
        /// and put on the new one there, so it follows the current style instance.
        /// </summary>
        private void GraphPresenter_BeforeMMStyleChanged(object sender, EventArgs e)
        {
            GraphPresenter gp = sender as GraphPresenter;
            if (gp != null)
            {
                gp.MMStyle.PropertyChanged -= this.MMStyle_PropertyChanged;
            }
        }

        private void GraphPresenter_MMStyleChanged(object sender, EventArgs e)
        {
            GraphPresenter gp = sender as GraphPresenter;
            if (gp != null && gp.MMStyle != null)
            {
                gp.MMStyle.PropertyChanged += this.MMStyle_PropertyChanged;
            }
        }

        /// <summary>
        /// The owning presenter is found by reference to the style; on a ShowMin or ShowMax change
        /// the stored min and max are drawn again with the new flags.
        /// </summary>
        private void MMStyle_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            GraphPresenter gp = this._GraphPresenter.FirstOrDefault(x => x.MMStyle == sender);
            if (gp != null)
            {

                switch (e.PropertyName)
                {
                    case nameof(MinMaxStyle.ShowMin):
                        this.AddSingleValuesMinMax(gp, this.Min_Value.First(), this.Max_Value.First());
                        break;
                    case nameof(MinMaxStyle.ShowMax):
                        this.AddSingleValuesMinMax(gp, this.Min_Value.First(), this.Max_Value.First());
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// The graph is taken off the chart before the base handling runs.
        /// </summary>
        override protected void GraphPresenter_RemoveGraph(object sender, IGraph graph)
        {
            if (graph != null && this.Chart != null && this.Chart.Graphs.Contains(graph))
            {
                this.Chart.RemoveGraph(graph);
            }
            base.GraphPresenter_RemoveGraph(sender, graph);
        }

        override protected void GraphPresenter_AddGraph(object sender, IGraph graph)
        {
            base.GraphPresenter_AddGraph(sender, graph);
            if (graph != null && this.Chart != null && !this.Chart.Graphs.Contains(graph))
            {
                // The value graph holds one point, so it is drawn as a mark rather than a line.
                graph.SeriesType = SeriesTypes.MarksOnly;

                this.Chart.InsertGraph(graph, this.Chart.XAxes.First(), this.Chart.YAxes.First());
            }
        }

        override protected void CreateMinGraph(GraphPresenter graphPresenter)
        {
            base.CreateMinGraph(graphPresenter);
            if (graphPresenter.MinGraph != null && this.Chart != null && !this.Chart.Graphs.Contains(graphPresenter.MinGraph))
            {
                // Min and max graphs hold two points and are drawn as lines across the x window.
                graphPresenter.MinGraph.SeriesType = SeriesTypes.Line;

                this.Chart.InsertGraph(graphPresenter.MinGraph, this.Chart.XAxes.First(), this.Chart.YAxes.First());
            }
        }
        override protected void CreateMaxGraph(GraphPresenter graphPresenter)
        {
            base.CreateMaxGraph(graphPresenter);
            if (graphPresenter.MaxGraph != null && this.Chart != null && !this.Chart.Graphs.Contains(graphPresenter.MaxGraph))
            {
                graphPresenter.MaxGraph.SeriesType = SeriesTypes.Line;

                this.Chart.InsertGraph(graphPresenter.MaxGraph, this.Chart.XAxes.First(), this.Chart.YAxes.First());
            }
        }

        /// <summary>
        /// Runs only once; tears down the chart the same way a disabled channel does, then drops
        /// the stored data before the base dispose.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                this.RemoveChart?.Invoke(this, EventArgs.Empty);
                if (this.chart != null && this.chart.XAxes.Count > 0)
                {
                    this.chart.XAxes.First().ClearAxesMarker();
                }
                ((ChartElement)this.Chart)?.Dispose();
                this.Chart = null;
                this.lastDataEvent = null;
                base.Dispose(disposing);
            }
        }

        /// <summary>
        /// The channel name becomes the X-axis title only when the chart has exactly one X axis.
        /// </summary>
        private void Channel_NameChanged(object sender, EventArgs e)
        {
            if (this.Chart != null)
            {
                if (Chart.XAxes.Count == 1)
                {
                    this.Chart.XAxes.First().TitleLabel.Text = this.Channel.Name;
                }
            }
        }
    }
}
