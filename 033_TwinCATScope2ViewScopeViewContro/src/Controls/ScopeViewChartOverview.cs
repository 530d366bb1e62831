/*
 * Shows a compressed overview of a parent scope chart: one chart that spans a whole record time,
 * with a rectangle marking the part the parent chart currently displays. Assigning ParentChart
 * hooks the parent's channel, style, axis and timing events, rebuilds the inner chart with
 * createChart and only then creates the trigger visualizer, so Charts[0] and its two axes exist
 * before anything indexes them. Sample data arrives through the parent's DisplayGroupOverview once
 * the parent raises SetSendGroudOccured; each frame moves the fixed X range, trims old points and
 * appends new ones. Dragging or resizing the rectangle on a master chart goes the other way and
 * repositions the parent chart. The setManualRange flag is shared between the send-group handler
 * and frame processing and decides when the X range is re-based.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;

using TwinCAT.Scope2.View.ScopeViewControlLib.Controls;

using TwinCAT.Scope2.Tools;

using TwinCAT.Scope2.Charting.ChartingBase;
using TwinCAT.Scope2.ScopeClient;
using TwinCAT.Scope2.Communications;

namespace TwinCAT.Scope2.View.ScopeViewControlLib.Controls
{
    /// <summary>
    /// User control that holds a single ChartControl filling its whole area; all drawing goes
    /// through Charts[0] of that control.
    /// </summary>
    internal class ScopeViewChartOverview : System.Windows.Forms.UserControl
    {
        /// <summary>
        /// Gives other code access to the inner chart control, for example to reach the overview
        /// chart and its axes.
        /// </summary>
        internal TwinCAT.Scope2.Charting.ChartingBase.ChartControl ChartControlOverview { get { return this.chartControl1; }}
        /// <summary>
        /// Trigger marker helper for the overview; a new one is created for each parent chart in
        /// OnParentChartChanged and the old one is released when the parent is replaced.
        /// </summary>
        private TriggerVisualizerOverview triggerVisu;

        private ScopeViewControlChart parentChart;
        /// <summary>
        /// While true, the next non-empty channel frame sets the X range to start at that frame's
        /// first timestamp; it starts true, is cleared by that frame and is set again on each
        /// SetSendGroudOccured.
        /// </summary>
        bool setManualRange = true;

        internal ScopeViewChartOverview()
        {
            InitializeComponent();
            // Keeps the user control's background equal to the chart control's background, so both
            // areas show one color.
            this.chartControl1.BackColorChanged += new EventHandler(chartControl1_BackColorChanged);
        }

        void chartControl1_BackColorChanged(object sender, EventArgs e)
        {
            this.BackColor = this.chartControl1.BackColor;
        }

        #region Properties
        /// <summary>
        /// Assigning the instance already set does nothing. On a change, every handler on the old
        /// parent is removed and its trigger visualizer released before the field is swapped;
        /// OnParentChartChanged then hooks the new parent. Assigning null detaches the control and
        /// leaves the chart content as it was.
        /// </summary>
        public ScopeViewControlChart ParentChart
        {
            get { return this.parentChart; }
            set
            {
                if (this.parentChart != value)
                {
                    if (this.parentChart != null)
                    {
                        // Each removal in this block pairs with an addition in
                        // OnParentChartChanged; if one is missing, the old parent's events keep
                        // driving this control after the switch.
                        this.parentChart.ConnectedChannels.ContentChanged -= this.ConnectedChannels_ContentChanged;

                        // Delegates compare by target and method, so this new delegate removes the
                        // one added earlier.
                        this.parentChart.SetSendGroudOccured -= new EventHandler(parentChart_SetSendGroudOccured);

                        this.parentChart.ChartOperating.DisplayWidthChanged -= ChartOperating_DisplayWidthChanged;
                        this.parentChart.ChartOperating.PositionAbsoluteChanged -= ChartOperating_PositionAbsoluteChanged;

                        this.parentChart.Style.BackgroundColorChanged -= Style_BackgroundColorChanged;
                        this.parentChart.Style.BorderColorChanged -= Style_BorderColorChanged;

                        this.parentChart.XAxis.Style.ColorChanged -= Style_ColorChanged;
                        this.parentChart.XAxis.InvertChanged -= XAxis_InvertChanged;

                        this.parentChart.ParentScope.Operating.RecordTimeChanged -= new System.EventHandler(this.Operating_RecordTimeChanged);

                        if (this.triggerVisu != null)
                        {
                            this.triggerVisu.Release();
                        }
                    }

                    this.parentChart = value;

                    this.OnParentChartChanged();
                }
            }
        }

        public event System.EventHandler ParentChartChanged;
        /// <summary>
        /// Subscribes to the new parent, rebuilds the chart and creates the trigger visualizer on
        /// the rebuilt chart control. ParentChartChanged is raised in every case, including when
        /// the parent is now null.
        /// </summary>
        protected internal virtual void OnParentChartChanged()
        {
            if (this.parentChart != null)
            {
                this.parentChart.ConnectedChannels.ContentChanged += this.ConnectedChannels_ContentChanged;

                this.parentChart.SetSendGroudOccured += parentChart_SetSendGroudOccured;

                this.parentChart.ChartOperating.DisplayWidthChanged += ChartOperating_DisplayWidthChanged;
                this.parentChart.ChartOperating.PositionAbsoluteChanged += ChartOperating_PositionAbsoluteChanged;

                this.parentChart.Style.BackgroundColorChanged += Style_BackgroundColorChanged;
                this.parentChart.Style.BorderColorChanged += Style_BorderColorChanged;

                
                this.parentChart.XAxis.Style.ColorChanged += Style_ColorChanged;
                this.parentChart.XAxis.InvertChanged += XAxis_InvertChanged;

                this.parentChart.ParentScope.Operating.RecordTimeChanged += new System.EventHandler(this.Operating_RecordTimeChanged);

                // createChart clears and refills Charts, so the visualizer created next and every
                // handler that indexes Charts[0] find a chart with its axes.
                this.createChart();
                this.triggerVisu = new TriggerVisualizerOverview(this.parentChart, this.chartControl1);
            }
            if (this.ParentChartChanged != null)
            {
                this.ParentChartChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// The record time sets the label format of the X axis, so the format is chosen again
        /// whenever the record time changes.
        /// </summary>
        private void Operating_RecordTimeChanged(object sender, System.EventArgs e)
        {
            this.SetDateTimeCustomRange();
        }

        private void XAxis_InvertChanged(object sender, EventArgs e)
        {
            // SetRectangle mirrors the rectangle when the axis is inverted, so the rectangle has
            // to be recomputed after copying the flag.
            this.chartControl1.Charts[0].XAxes[0].Invert = this.parentChart.XAxis.Invert;
            this.SetRectangle(ParentChart.ChartOperating.StartTime, this.ParentChart.ChartOperating.EndTime);
        }

        private void Style_BorderColorChanged(object sender, EventArgs e)
        {
            // The parent's border color fills the area around the canvas, while the canvas itself
            // takes the parent's background color.
            this.chartControl1.BackColor = this.parentChart.Style.BorderColor;
        }

        private void Style_ColorChanged(object sender, EventArgs e)
        {
            this.chartControl1.Charts[0].XAxes[0].Color = this.parentChart.XAxis.Style.Color;
        }

        private void Style_BackgroundColorChanged(object sender, EventArgs e)
        {
            this.chartControl1.Charts[0].Canvas.BackColor = parentChart.Style.BackgroundColor;
        }

        void ChartOperating_PositionAbsoluteChanged(object sender, EventArgs e)
        {
            
            // In live mode nothing happens here; the range then follows the incoming display
            // frames.
            if (!this.ParentChart.ChartOperating.Live)
            {
                // The overview range is one record time wide and starts at the recording start
                // time.
                this.SetTimeRange(this.parentChart.ParentScope.Operating.StatusTimes.StartRecord, this.parentChart.ParentScope.Operating.StatusTimes.StartRecord + this.parentChart.ParentScope.Operating.RecordTime);
            }
        }

        void ChartOperating_DisplayWidthChanged(object sender, EventArgs e)
        {
            if (!this.ParentChart.ChartOperating.Live)
            {
                // Here the range starts at the chart's StartTime rather than at the recording
                // start, but it is still one record time wide.
                this.SetTimeRange(this.parentChart.ChartOperating.StartTime, this.parentChart.ChartOperating.StartTime + this.parentChart.ParentScope.Operating.RecordTime);
            }
        }

        /// <summary>
        /// Converts the panned rectangle from pixels into fractions of the canvas width, applies
        /// them to the parent chart and calls Goto. Example: canvas width 500, left 20, rectangle X
        /// 120 and width 100, RecordTime 10000 gives a width fraction of 0.2. For a resize,
        /// DisplayWidth becomes 2000; relPos is (120-20)/500 = 0.2, so the target is StartTime +
        /// 2000.
        /// </summary>
        void Canvas_OverviewPanningFinished(object sender, OverviewPanningArgs e)
        {
            Rectangle range = e.PannedRectangle;

            double displayWidthOverview = (double)range.Width / (double)this.chartControl1.Charts[0].Canvas.CanvasRect.Width;
            if (!e.Move)
            {
                // Only a resize changes the display width; a plain move keeps the current width.
                this.parentChart.ChartOperating.DisplayWidth = (long)(this.parentChart.ParentScope.Operating.RecordTime * displayWidthOverview);
            }

            if (e.Move)
            {
                // For a move, StopDisplay is called before the parent is repositioned.
                parentChart.ChartOperating.StopDisplay();
            }

            Double relPos = 0.0;

            // With an inverted axis the position is measured from the right edge. With the same
            // numbers, (500 - 120 - 100 + 20) / 500 = 0.6, so the target is StartTime + 6000.
            if (!this.ParentChart.XAxis.Invert)
            {
                relPos = ((range.X - this.chartControl1.Charts[0].Canvas.CanvasRect.Left)) / (double)this.chartControl1.Charts[0].Canvas.CanvasRect.Width;
            }
            else
            {
                relPos = (this.chartControl1.Charts[0].Canvas.CanvasRect.Width - range.X - range.Width + this.chartControl1.Charts[0].Canvas.CanvasRect.Left) / (double)this.chartControl1.Charts[0].Canvas.CanvasRect.Width;
            }

            // If the window would extend past EndTime, the parent jumps to EndTime and the
            // rectangle is redrawn for a span of StartTime to StartTime + RecordTime.
            if (this.parentChart.ParentScope.Operating.RecordTime * relPos + this.parentChart.ChartOperating.StartTime + this.parentChart.ChartOperating.DisplayWidth > this.parentChart.ChartOperating.EndTime)
            {
                this.parentChart.ChartOperating.Goto(this.parentChart.ChartOperating.EndTime);

                SetRectangle(this.parentChart.ChartOperating.StartTime, this.parentChart.ChartOperating.StartTime + this.parentChart.ParentScope.Operating.RecordTime);
            }
            else if (this.parentChart.ParentScope.Operating.RecordTime * relPos + this.parentChart.ChartOperating.StartTime < this.parentChart.ChartOperating.StartTime)
            {
                this.parentChart.ChartOperating.Goto(this.parentChart.ChartOperating.StartTime);
                SetRectangle(this.parentChart.ChartOperating.StartTime, this.parentChart.ChartOperating.StartTime + this.parentChart.ParentScope.Operating.RecordTime);
            }
            else
            {
                // Inside the limits the target time is truncated to a whole long value.
                this.parentChart.ChartOperating.Goto((long)(this.parentChart.ParentScope.Operating.RecordTime * relPos + this.parentChart.ChartOperating.StartTime));
            }
        }

        /// <summary>
        /// Sets setManualRange again so the next data frame re-bases the X range, and subscribes to
        /// the display events of the parent's overview display group.
        /// </summary>
        void parentChart_SetSendGroudOccured(object sender, EventArgs e)
        {
            this.setManualRange = true;
            this.parentChart.DisplayGroupOverview.DisplayEvent += displayGroupOverview_DisplayEvent;
                    
        }

        /// <summary>
        /// Removed channels are handled before added ones. Their main chart values are cleared and
        /// their overview graphs taken out of the chart; XY channels also lose their X graph. Added
        /// XY channels get their X graph first and then the Y graph. Any exception ends processing
        /// of the current batch and is not passed on to the caller.
        /// </summary>
        void ConnectedChannels_ContentChanged(object sender, EventList<ScopeViewControlChannel>.TCollection_Changed_EventArgs<ScopeViewControlChannel> e)
        {
            try
            {

                foreach (ScopeViewControlChannel channel in e.Removed)
                {
                    if (channel.ChartChannel != null)
                    {
                        // Values of the channel's main chart graph are cleared as well, not only
                        // those of the overview graph.
                        channel.ChartChannel.ClearValues();
                    }
                    if (channel.ChartChannelOverview != null && this.chartControl1.Charts != null)
                    {
                        this.chartControl1.Charts[0].RemoveGraph(channel.ChartChannelOverview);
                    }
                    // An XY channel owns a second overview graph for its X values, which has to be
                    // removed separately.
                    if ((channel is ScopeViewControlXYChannel) && ((ScopeViewControlXYChannel)channel).ChartChannelXOverview != null && this.chartControl1.Charts != null)
                    {
                        this.chartControl1.Charts[0].RemoveGraph(((ScopeViewControlXYChannel)channel).ChartChannelXOverview);
                    }
                }

                foreach (ScopeViewControlChannel channel in e.Added)
                {
                    if (channel is ScopeViewControlXYChannel)
                    {
                        this.addXChannel(channel as ScopeViewControlXYChannel);
                        this.addChannel(channel);
                    }
                    else
                    {
                        this.addChannel(channel);
                    }
                }
            }
            catch
            { }
        }


        void ScopeViewChartOverview_AcquisitionChanged(object sender, System.EventArgs e)
        {
            this.addChannel((ScopeViewControlChannel)sender);
            ((ScopeViewControlChannel)sender).AcquisitionChanged -= this.ScopeViewChartOverview_AcquisitionChanged;
        }

        void ScopeViewChartOverview_XAcquisitionChanged(object sender, System.EventArgs e)
        {
            this.addXChannel((ScopeViewControlXYChannel)sender);
            ((ScopeViewControlXYChannel)sender).XAcquisitionChanged -= this.ScopeViewChartOverview_XAcquisitionChanged;
        }

        /// <summary>
        /// Fixes the X axis to start..end, lets the trigger visualizer check its marker against
        /// that span, then redraws the rectangle. Every caller in this class passes a span exactly
        /// one RecordTime wide.
        /// </summary>
        private void SetTimeRange(long start, long end)
        {
            this.chartControl1.Charts[0].XAxes[0].ManualRange = new ValueRange(start,end);

            if (this.triggerVisu != null)
            {
                this.triggerVisu.CheckMarker(start, end);
            }
            SetRectangle(start, end);
        }



        /// <summary>
        /// Does nothing while the overview is hidden. A time-only refresh just moves the range on
        /// the calling thread. Full frames go to NewDisplayFrameOverview, marshalled to the parent
        /// scope's thread when AutoInvokeDisplayControl is set and an invoke is required; otherwise
        /// the frame is processed on the current thread.
        /// </summary>
        private void displayGroupOverview_DisplayEvent(object sender, DisplayFrameEventArgs e)
        {
            if (!this.parentChart.Style.VisibleOverview)
            {
                return;
            }
            DisplayFrame d = NewDisplayFrameOverview;
            if (e.RefreshTimeOnly)
            {
                this.SetTimeRange(e.StartRecordTime, e.StartRecordTime + this.parentChart.ParentScope.Operating.RecordTime);
                return;
            }
            if (this.parentChart.ParentScope.Operating.AutoInvokeDisplayControl)
            {
                if (this.parentChart.ParentScope.InvokeRequired)
                {
                    // Control.Invoke is synchronous, so the event returns only after the frame has
                    // been processed.
                    this.parentChart.ParentScope.Invoke(d, new object[] { e });
                    return;
                }
                d(e);
                return;
            }
            d(e);
        }

        /// <summary>
        /// Turns the parent's DisplayWidth and PositionAbsolute into fractions of the span
        /// start..end and hands them to the canvas. Example: start 0, end 10000, DisplayWidth 2000
        /// and PositionAbsolute 3000 give a width of 0.2 and a start of 0.3; when inverted the
        /// start becomes 1 - 0.3 - 0.2 = 0.5. Because the division is in double, start equal to end
        /// gives non-finite values rather than an exception.
        /// </summary>
        private void SetRectangle(long start, long end)
        {
            if(this.chartControl1 == null || this.chartControl1.Charts == null)
                return;

            // Both calls run before the synchronous repaint below.
            this.chartControl1.InvokeDetermin();
            this.chartControl1.Invalidate();

            if (this.chartControl1.IsHandleCreated)
            {
                // Control.Invoke needs a window handle, so the repaint is skipped until the handle
                // exists. When it runs, Update and Refresh execute on the control's thread and the
                // caller waits for them.
                this.chartControl1.Invoke(new MethodInvoker(delegate
                {
                    this.chartControl1.Update();
                    this.chartControl1.Refresh();
                }));
            }

            if (this.chartControl1.Charts.Count > 0)
            {
                double displayWidthOverview = (double)this.parentChart.ChartOperating.DisplayWidth / (double)(end - start);

                double displayStartOverview = ((double)this.parentChart.ChartOperating.PositionAbsolute - start) / (double)(end - start);

                if (this.parentChart.XAxis.Invert)
                {
                    // Mirrors the start so the rectangle is measured from the right edge, matching
                    // the inverted axis.
                    displayStartOverview = 1.0 - displayStartOverview -displayWidthOverview;
                }
                this.chartControl1.Charts[0].Canvas.SetRectangle((float)displayStartOverview, (float)displayWidthOverview, false);
            }

        }

        /// <summary>
        /// On ClearDisplay, every overview graph of every channel on the parent's axes is emptied.
        /// Each non-empty channel frame then adjusts the X range, trims stale points when moving
        /// forward and appends its samples. ForceDetermin runs at the end even when the frame was
        /// skipped.
        /// </summary>
        private void NewDisplayFrameOverview(DisplayFrameEventArgs e)
        {
            if (!e.RefreshTimeOnly && parentChart.Style.VisibleOverview)
            {
                if (e.ClearDisplay)
                {
                    foreach (ScopeViewControlYAxis axis in parentChart.Axes)
                    {
                        foreach (ScopeViewControlChannel channel in axis.Channels)
                        {
                            if (channel.ChartChannelOverview != null)
                            {
                                channel.ChartChannelOverview.ClearValues();
                            }
                            if (channel is ScopeViewControlXYChannel)
                            {
                                if (((ScopeViewControlXYChannel)channel).ChartChannelXOverview != null)
                                {
                                    ((ScopeViewControlXYChannel)channel).ChartChannelXOverview.ClearValues();
                                }
                            }
                        }
                    }
                }
                

                foreach (DisplayFrameEventArgs.ChannelFrame cf in e.ChannelFrames)
                {
                    if (cf.Values.Count > 0)
                    {
                        // The client channel's Tag maps back to the view channel that owns the
                        // overview graphs.
                        ScopeViewControlChannel ch = cf.Channel.Tag as ScopeViewControlChannel;

                        // The first frame after re-arming starts the range at its first timestamp;
                        // for example, Times[0] = 5000 with RecordTime 10000 gives 5000..15000.
                        // Otherwise the range moves only when the frame's last timestamp passes
                        // the current maximum; for example, 17000 against a maximum of 15000 gives
                        // 7000..17000, which keeps the newest sample at the right edge.
                        if (this.setManualRange)
                        {
                            this.setManualRange = false;
                            this.SetTimeRange(cf.Times[0], cf.Times[0] + this.parentChart.ParentScope.Operating.RecordTime);
                        }

                        else if (this.chartControl1.Charts[0].XAxes[0].ManualRange.Max < cf.Times[cf.Times.Count - 1])
                        {
                            this.SetTimeRange(cf.Times[cf.Times.Count - 1] - this.parentChart.ParentScope.Operating.RecordTime, cf.Times[cf.Times.Count - 1]);
                        }
                        // When moving forward without a clear, old points are trimmed first. If
                        // the frame starts at or before DisplayStartTime, the graph is emptied.
                        // Otherwise points before DisplayStartTime and after the frame's first
                        // timestamp are removed, so the new samples follow without overlapping.
                        if (e.Forward)
                        {
                            if (!e.ClearDisplay)
                            {
                                if (cf.Times[0] <= e.DisplayStartTime)
                                {
                                    // A frame belongs either to the channel's Y client channel or,
                                    // for an XY channel, to its X client channel; comparing
                                    // cf.Channel decides which overview graph is trimmed.
                                    if (cf.Channel == ch.ScopeClientChannel)
                                    {
                                        ch.ChartChannelOverview.ClearValues();
                                        ch.ChartChannelOverview.RemoveBeginRange(ch.ChartChannel.Count);
                                    }
                                    if (ch is ScopeViewControlXYChannel)
                                    {
                                        if (cf.Channel == ((ScopeViewControlXYChannel)ch).XClientChannel)
                                        {
                                            if (((ScopeViewControlXYChannel)ch).ChartChannelXOverview != null)
                                            {
                                                ((ScopeViewControlXYChannel)ch).ChartChannelXOverview.ClearValues();
                                                ((ScopeViewControlXYChannel)ch).ChartChannelXOverview.RemoveBeginRange(ch.ChartChannel.Count);
                                            }
                                        }
                                    }

                                }
                                else
                                {
                                    if (cf.Channel == ch.ScopeClientChannel)
                                    {
                                        ch.ChartChannelOverview.RemoveBeginSmallerX(e.DisplayStartTime);
                                        ch.ChartChannelOverview.RemoveEndGreaterX(cf.Times[0]);
                                    }
                                    if (ch is ScopeViewControlXYChannel)
                                    {
                                        if (cf.Channel == ((ScopeViewControlXYChannel)ch).XClientChannel)
                                        {
                                            if (((ScopeViewControlXYChannel)ch).ChartChannelXOverview != null)
                                            {
                                                ((ScopeViewControlXYChannel)ch).ChartChannelXOverview.RemoveBeginSmallerX(e.DisplayStartTime);
                                                ((ScopeViewControlXYChannel)ch).ChartChannelXOverview.RemoveEndGreaterX(cf.Times[0]);
                                            }
                                        }
                                    }

                                }
                            }

                            // For XY channels, the Y client channel's frame feeds the Y overview
                            // graph and any other frame feeds the X graph, if one exists. Other
                            // channels always feed the Y graph.
                            if (ch is ScopeViewControlXYChannel)
                            {
                                if (cf.Channel == ch.ScopeClientChannel)
                                {
                                    ch.AddOverviewValues(cf.Times, cf.Values);
                                }
                                else if (ch is ScopeViewControlXYChannel)
                                {
                                    if (((ScopeViewControlXYChannel)ch).ChartChannelXOverview != null)
                                    {
                                        ((ScopeViewControlXYChannel)ch).AddXOverviewValues(cf.Times, cf.Values);
                                    }
                                }
                            }
                            else
                            {
                                ch.AddOverviewValues(cf.Times, cf.Values);
                            }
                        }
                    }
                }
            }

            // Runs whether or not the frame was drawn, including for hidden overviews and
            // time-only refreshes.
            this.chartControl1.ForceDetermin(false);
        }

        /// <summary>
        /// Rebuilds the overview from scratch. It adds one chart built with the DirectX or GDI
        /// factory chosen by UseGraphic, sets its colors and mouse mode, and adds one X and one Y
        /// axis. It then adds a graph for each channel, plus X graphs in XY mode. The Y axis is
        /// hidden and autoscaled. The X axis has a fixed range with date-time labels, and its label
        /// range is 0..RecordTime.
        /// </summary>
        private void createChart()
        {
            if (this.parentChart != null)
            {
                chartControl1.BackColor = this.parentChart.Style.BorderColor;

                this.chartControl1.Charts.Clear();

                if (this.parentChart.ParentScope.Operating.UseGraphic == Communications.GraphicLibrary.DirectX)
                {
                    this.chartControl1.Charts.Add(new TwinCAT.Scope2.Charting.ChartingBase.Chart(this.chartControl1, new TwinCAT.Scope2.Charting.ChartControlLib_DX.ChartFactory()));

                }
                else
                {
                    this.chartControl1.Charts.Add(new TwinCAT.Scope2.Charting.ChartingBase.Chart(this.chartControl1, new TwinCAT.Scope2.Charting.ChartControlLib_GDI.ChartFactory()));
                }
                this.chartControl1.Charts[0].Canvas.BackColor = this.parentChart.Style.BackgroundColor;

                if (this.ParentChart.IsMaster)
                {
                    // Only the master chart gets an interactive overview rectangle; other charts
                    // show the overview without mouse interaction.
                    this.chartControl1.Charts[0].Canvas.DefaultMouseMode = MouseMode.Modify | MouseMode.Modify;
                    this.chartControl1.Charts[0].Canvas.UseOverviewRectangle = true;
                }
                else
                {
                    this.chartControl1.Charts[0].Canvas.DefaultMouseMode = MouseMode.None;
                    this.chartControl1.Charts[0].Canvas.UseOverviewRectangle = false;
                }
                // The chart is new on each rebuild, so this handler is attached exactly once per
                // canvas.
                this.chartControl1.Charts[0].Canvas.OverviewPanningFinished += new EventHandler<OverviewPanningArgs>(Canvas_OverviewPanningFinished);

                // The axes have to exist before SetDateTimeCustomRange and addChannel run, because
                // both index XAxes[0] or YAxes[0].
                this.chartControl1.Charts[0].XAxes.Add(new TwinCAT.Scope2.Charting.ChartingBase.Axis(Orientation.Horizontal));
                this.chartControl1.Charts[0].YAxes.Add(new TwinCAT.Scope2.Charting.ChartingBase.Axis(Orientation.Vertical));
                this.chartControl1.Charts[0].XAxes[0].Visible = true;
                this.chartControl1.Charts[0].XAxes[0].Invert = this.parentChart.XAxis.Invert;

                this.chartControl1.Charts[0].XAxes[0].LabelFormatType = LabelFormatType.DateTimeCustomFormat;
                this.SetDateTimeCustomRange();

                this.chartControl1.Charts[0].YAxes[0].Visible = false;
                this.chartControl1.Charts[0].YAxes[0].Autoscale = true;

                this.chartControl1.Charts[0].XAxes[0].SubGrid.Visible = false;
                this.chartControl1.Charts[0].YAxes[0].SubGrid.Visible = false;
                this.chartControl1.Charts[0].XAxes[0].Autoscale = false;
                this.chartControl1.Charts[0].XAxes[0].LabelRange = new TwinCAT.Scope2.Charting.ChartingBase.ValueRange(0L, this.parentChart.ParentScope.Operating.RecordTime);
                this.chartControl1.Charts[0].XAxes[0].Color = this.parentChart.XAxis.Style.Color;

                foreach (ScopeViewControlChannel channel in this.parentChart.Channels)
                {
                    this.addChannel(channel);
                }
                // In XY mode a second pass adds the X graphs; the cast requires every channel of
                // the parent to be an XY channel.
                if (parentChart.ChartType == scopeDisplayModes.XY)
                {
                    foreach (ScopeViewControlChannel channel in this.parentChart.Channels)
                    {
                        this.addXChannel((ScopeViewControlXYChannel)channel);
                    }
                }
            }
        }

        /// <summary>
        /// Picks the X label format from RecordTime: date and time above the larger threshold,
        /// hours and minutes above the smaller, and hours, minutes and seconds otherwise. It
        /// returns early while no chart exists yet.
        /// </summary>
        private void SetDateTimeCustomRange()
        {
            if(this.chartControl1.Charts == null || chartControl1.Charts.Count < 1)
                return;

            long recordTime = this.parentChart.ParentScope.Operating.RecordTime;
            if (recordTime > 864000000000)
            {

                // The newline puts the date and the time on separate label lines.
                this.chartControl1.Charts[0].XAxes[0].DateTimeFormatString = "dd.MM.yy \n H:mm";
            }
            else if (recordTime > 36000000000)
            {
                this.chartControl1.Charts[0].XAxes[0].DateTimeFormatString = "H:mm";
            }
            else
            {
                this.chartControl1.Charts[0].XAxes[0].DateTimeFormatString = "H:mm:ss";
            }

        }


        /// <summary>
        /// Optionally hooks the channel's X acquisition events, removes any existing X overview
        /// graph and adds a new graph typed by the X data type. Calling it again replaces the graph
        /// rather than adding a second one.
        /// </summary>
        private void addXChannel(ScopeViewControlXYChannel channel, bool addAcqEvent = true)
        {
            if (addAcqEvent)
            {
                // Removing the handlers before adding them leaves exactly one subscription per
                // channel, however often this runs.
                channel.XAcquisitionChanged -= this.Xchannel_AcquisitionChanged;
                channel.XAcquisition.DataTypeChanged -= this.XAcquisition_DataTypeChanged;

                channel.XAcquisitionChanged += this.Xchannel_AcquisitionChanged;
                channel.XAcquisition.DataTypeChanged += this.XAcquisition_DataTypeChanged;

            }
            if (channel.ChartChannelXOverview != null)
            {
                this.chartControl1.Charts[0].RemoveGraph(channel.ChartChannelXOverview);
            }

            // X values are always long timestamps, and the value type follows the acquisition's
            // data type; BIT and BIT_ARRAY_8 are both drawn as bool. Data types not listed here
            // create no graph.
            switch (channel.XAcquisition.DataType)
            {
                case Scope2DataType.BIT:
                    channel.ChartChannelXOverview = this.chartControl1.Charts[0].AddGraph<long, bool>(this.chartControl1.Charts[0].XAxes[0], this.chartControl1.Charts[0].YAxes[0]);
                    break;
                case Scope2DataType.BIT_ARRAY_8:
                    channel.ChartChannelXOverview = this.chartControl1.Charts[0].AddGraph<long, bool>(this.chartControl1.Charts[0].XAxes[0], this.chartControl1.Charts[0].YAxes[0]);
                    break;
                case Scope2DataType.INT16:
                    channel.ChartChannelXOverview = this.chartControl1.Charts[0].AddGraph<long, short>(this.chartControl1.Charts[0].XAxes[0], this.chartControl1.Charts[0].YAxes[0]);
                    break;
                case Scope2DataType.INT32:
                    channel.ChartChannelXOverview = this.chartControl1.Charts[0].AddGraph<long, Int32>(this.chartControl1.Charts[0].XAxes[0], this.chartControl1.Charts[0].YAxes[0]);
                    break;
                case Scope2DataType.INT64:
                    channel.ChartChannelXOverview = this.chartControl1.Charts[0].AddGraph<long, Int64>(this.chartControl1.Charts[0].XAxes[0], this.chartControl1.Charts[0].YAxes[0]);
                    break;
                case Scope2DataType.INT8:
                    channel.ChartChannelXOverview = this.chartControl1.Charts[0].AddGraph<long, sbyte>(this.chartControl1.Charts[0].XAxes[0], this.chartControl1.Charts[0].YAxes[0]);
                    break;
                case Scope2DataType.REAL32:
                    channel.ChartChannelXOverview = this.chartControl1.Charts[0].AddGraph<long, float>(this.chartControl1.Charts[0].XAxes[0], this.chartControl1.Charts[0].YAxes[0]);
                    break;
                case Scope2DataType.REAL64:
                    channel.ChartChannelXOverview = this.chartControl1.Charts[0].AddGraph<long, double>(this.chartControl1.Charts[0].XAxes[0], this.chartControl1.Charts[0].YAxes[0]);
                    break;
                case Scope2DataType.UINT16:
                    channel.ChartChannelXOverview = this.chartControl1.Charts[0].AddGraph<long, UInt16>(this.chartControl1.Charts[0].XAxes[0], this.chartControl1.Charts[0].YAxes[0]);
                    break;
                case Scope2DataType.UINT32:
                    channel.ChartChannelXOverview = this.chartControl1.Charts[0].AddGraph<long, UInt32>(this.chartControl1.Charts[0].XAxes[0], this.chartControl1.Charts[0].YAxes[0]);
                    break;
                case Scope2DataType.UINT64:
                    channel.ChartChannelXOverview = this.chartControl1.Charts[0].AddGraph<long, UInt64>(this.chartControl1.Charts[0].XAxes[0], this.chartControl1.Charts[0].YAxes[0]);
                    break;
                case Scope2DataType.UINT8:
                    channel.ChartChannelXOverview = this.chartControl1.Charts[0].AddGraph<long, byte>(this.chartControl1.Charts[0].XAxes[0], this.chartControl1.Charts[0].YAxes[0]);
                    break;
                default:
                    break;
            }

            if (channel.ChartChannelXOverview != null)
            {
                // The graph copies color and visibility from the channel's style and is drawn with
                // a thin, non-antialiased line.
                channel.ChartChannelXOverview.Color = channel.Style.Color;
                channel.ChartChannelXOverview.Visible = channel.Style.Visible;
                channel.ChartChannelXOverview.LineWidth = 1.0F;
                channel.ChartChannelXOverview.Antialias = false;
                
            }

        }

        /// <summary>
        /// Does for the channel's Y acquisition what addXChannel does for X: optional event hookup,
        /// removal of the old graph and creation of a graph of the matching type.
        /// </summary>
        private void addChannel(ScopeViewControlChannel channel, bool addAcqEvent = true)
        {
            if (addAcqEvent)
            {
                channel.AcquisitionChanged -= this.channel_AcquisitionChanged;
                channel.Acquisition.DataTypeChanged -= this.Acquisition_DataTypeChanged;

                channel.AcquisitionChanged += this.channel_AcquisitionChanged;
                channel.Acquisition.DataTypeChanged += this.Acquisition_DataTypeChanged;

            }
            if (channel.ChartChannelOverview != null)
            {
                this.chartControl1.Charts[0].RemoveGraph(channel.ChartChannelOverview);
            }

            switch (channel.Acquisition.DataType)
            {
                case Scope2DataType.BIT:
                    channel.ChartChannelOverview = this.chartControl1.Charts[0].AddGraph<long, bool>(this.chartControl1.Charts[0].XAxes[0], this.chartControl1.Charts[0].YAxes[0]);
                    break;
                case Scope2DataType.BIT_ARRAY_8:
                    channel.ChartChannelOverview = this.chartControl1.Charts[0].AddGraph<long, bool>(this.chartControl1.Charts[0].XAxes[0], this.chartControl1.Charts[0].YAxes[0]);
                    break;
                case Scope2DataType.INT16:
                    channel.ChartChannelOverview = this.chartControl1.Charts[0].AddGraph<long, short>(this.chartControl1.Charts[0].XAxes[0], this.chartControl1.Charts[0].YAxes[0]);
                    break;
                case Scope2DataType.INT32:
                    channel.ChartChannelOverview = this.chartControl1.Charts[0].AddGraph<long, Int32>(this.chartControl1.Charts[0].XAxes[0], this.chartControl1.Charts[0].YAxes[0]);
                    break;
                case Scope2DataType.INT64:
                    channel.ChartChannelOverview = this.chartControl1.Charts[0].AddGraph<long, Int64>(this.chartControl1.Charts[0].XAxes[0], this.chartControl1.Charts[0].YAxes[0]);
                    break;
                case Scope2DataType.INT8:
                    channel.ChartChannelOverview = this.chartControl1.Charts[0].AddGraph<long, sbyte>(this.chartControl1.Charts[0].XAxes[0], this.chartControl1.Charts[0].YAxes[0]);
                    break;
                case Scope2DataType.REAL32:
                    channel.ChartChannelOverview = this.chartControl1.Charts[0].AddGraph<long, float>(this.chartControl1.Charts[0].XAxes[0], this.chartControl1.Charts[0].YAxes[0]);
                    break;
                case Scope2DataType.REAL64:
                    channel.ChartChannelOverview = this.chartControl1.Charts[0].AddGraph<long, double>(this.chartControl1.Charts[0].XAxes[0], this.chartControl1.Charts[0].YAxes[0]);
                    break;
                case Scope2DataType.UINT16:
                    channel.ChartChannelOverview = this.chartControl1.Charts[0].AddGraph<long, UInt16>(this.chartControl1.Charts[0].XAxes[0], this.chartControl1.Charts[0].YAxes[0]);
                    break;
                case Scope2DataType.UINT32:
                    channel.ChartChannelOverview = this.chartControl1.Charts[0].AddGraph<long, UInt32>(this.chartControl1.Charts[0].XAxes[0], this.chartControl1.Charts[0].YAxes[0]);
                    break;
                case Scope2DataType.UINT64:
                    channel.ChartChannelOverview = this.chartControl1.Charts[0].AddGraph<long, UInt64>(this.chartControl1.Charts[0].XAxes[0], this.chartControl1.Charts[0].YAxes[0]);
                    break;
                case Scope2DataType.UINT8:
                    channel.ChartChannelOverview = this.chartControl1.Charts[0].AddGraph<long, byte>(this.chartControl1.Charts[0].XAxes[0], this.chartControl1.Charts[0].YAxes[0]);
                    break;
                default:
                    break;
            }

            if (channel.ChartChannelOverview != null)
            {
                channel.ChartChannelOverview.Color = channel.Style.Color;
                channel.ChartChannelOverview.Visible = channel.Style.Visible;
                channel.ChartChannelOverview.LineWidth = 1.0F;
                channel.ChartChannelOverview.Antialias = false;
            }
        }

        /// <summary>
        /// The graph is rebuilt for the new data type; false is passed because the handlers are
        /// already attached.
        /// </summary>
        void Acquisition_DataTypeChanged(object sender, EventArgs e)
        {
            if (sender is Acquisition)
            {
                ScopeViewControlChannel ch = ((Acquisition)sender).ParentChannel;
                addChannel(ch, false);                
            }
        }

        void channel_AcquisitionChanged(object sender, EventArgs e)
        {
            if (sender is ScopeViewControlChannel)
            {
                ScopeViewControlChannel ch = (ScopeViewControlChannel)sender;
                addChannel(ch, false);
            }
        }
        void XAcquisition_DataTypeChanged(object sender, EventArgs e)
        {
            if (sender is Acquisition)
            {
                // This handler is only attached to the X acquisition of XY channels, so the parent
                // channel is cast to the XY type.
                ScopeViewControlXYChannel ch = (ScopeViewControlXYChannel)((Acquisition)sender).ParentChannel;
                if (ch != null)
                {
                    addXChannel(ch, false);
                }
            }
        }

        void Xchannel_AcquisitionChanged(object sender, EventArgs e)
        {
            if (sender is ScopeViewControlChannel)
            {
                // Rebuilds the X graph without attaching the handlers again.
                ScopeViewControlXYChannel ch = (ScopeViewControlXYChannel)sender;
                if (ch != null)
                {
                    addXChannel(ch, false);
                }
            }
        }

        #endregion
        /// <summary>
        /// Has the signature of NewDisplayFrameOverview, so that method can be passed to
        /// Control.Invoke.
        /// </summary>
        private delegate void DisplayFrame(DisplayFrameEventArgs e);


        #region UI
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The single child chart control, docked to fill this control.
        /// </summary>
        private TwinCAT.Scope2.Charting.ChartingBase.ChartControl chartControl1;

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.chartControl1 = new TwinCAT.Scope2.Charting.ChartingBase.ChartControl();
            this.SuspendLayout();
            //
            // chartControl1
            //
            this.chartControl1.AutoRefresh = true;
            this.chartControl1.BackColor = System.Drawing.SystemColors.Control;
            this.chartControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.chartControl1.GradientBackground = false;
            this.chartControl1.LayoutCharts = TwinCAT.Scope2.Charting.ChartingBase.ChartControl.ChartLayout.SingleColumn;
            this.chartControl1.LayoutSuspended = false;
            this.chartControl1.Location = new System.Drawing.Point(0, 0);
            this.chartControl1.Margin = new System.Windows.Forms.Padding(2);
            this.chartControl1.Name = "chartControl1";
            this.chartControl1.ResizeableCharts = false;
            this.chartControl1.Size = new System.Drawing.Size(562, 488);
            this.chartControl1.TabIndex = 0;
            //
            // ScopeViewChartOverview
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.chartControl1);
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "ScopeViewChartOverview";
            this.Size = new System.Drawing.Size(562, 488);
            this.ResumeLayout(false);
        }
        #endregion
    }
}
