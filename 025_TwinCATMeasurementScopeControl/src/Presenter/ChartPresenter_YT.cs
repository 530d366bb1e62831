/*
 * Specializes chart presentation for time-based (YT) charts. It keeps the charting library's
 * X-axis ranges in step with the chart model's PositionAbsolute and DisplayWidth across panning,
 * zoom end, width changes and mouse-wheel zoom. It also maintains one TriggerGroupPresenter per
 * connected trigger group, with one cursor per chart for each trigger marker. It sets each
 * sequence chart layer's X offset to the chart's AnchorTimestamp whenever the anchor, a repeat
 * data collector's anchor or the layer set changes. OnChartChanging unbinds and disposes what
 * OnChartChanged later rebuilds for the new chart, so the two must stay symmetric.
 */
namespace TwinCAT.Measurement.Scope.Control.Presenter
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Forms;
    using TwinCAT.Measurement.ProjectBase;
    using TwinCAT.Measurement.Scope.API;
    using TwinCAT.Measurement.Scope.API.Model;
    using TwinCAT.Scope2.Charting.ChartingBase;
    using Axis = TwinCAT.Scope2.Charting.ChartingBase.Axis;
    using Marker = TwinCAT.Scope2.Charting.ChartingBase.Marker;

    /// <summary>
    /// Presenter for a YT chart: the X axis shows time, and the visible window runs from
    /// PositionAbsolute to PositionAbsolute + DisplayWidth.
    /// </summary>
    internal class ChartPresenter_YT : ChartPresenter
    {
        #region Ctor

        /// <summary>
        /// Initializes a new instance of the <see cref="ChartPresenter_YT"/> class.
        /// </summary>
        /// <param name="GraphicLib">The graphic lib.</param>
        /// <param name="DXMemoryError">The dx memory error errorhandler.</param>
        public ChartPresenter_YT(TwinCAT.Scope2.Communications.GraphicLibrary GraphicLib, Action<Exception> DXMemoryError) : base(GraphicLib, DXMemoryError)
        {
        }

        #endregion Ctor

        #region Properties

        /// <summary>
        /// Gets the YT chart.
        /// </summary>
        /// <value>
        /// The YT chart.
        /// </value>
        private YTChart YTChart { get { return this.Chart as YTChart; } }

        #endregion Properties

        #region update marker triggers

        /// <summary>
        /// Each chart in the view gets its own cursor for the trigger marker, attached to its first
        /// X axis; a chart without X axes gets none.
        /// </summary>
        private void AddTriggerCursor(TriggerMarkerPresenter tmp)
        {
            // for all charts in ScopeView
            foreach (TwinCAT.Scope2.Charting.ChartingBase.Chart chart in this.chartingChartControl.Charts)
            {
                // new cursor on Xaxes
                Axis firstXAxis = chart.XAxes.FirstOrDefault();
                // Charts without an X axis are skipped, so the marker presenter may end up with
                // fewer cursors than there are charts.
                if (firstXAxis == null) continue;
                // The cursor is attached to the axis and given its ParentChart, which
                // RemoveTriggerCursor later uses to find the axis to detach it from.
                AttachableMarker newCursor = tmp.CreateMarker();
                firstXAxis.AddAxesMarker(newCursor);
                newCursor.Cursor.ParentChart = chart;

                // add in Presenter
                tmp.AddMarker(newCursor);
            }
        }
        /// <summary>
        /// Undoes AddTriggerCursor for every cursor of the marker presenter: hides it, detaches it
        /// from its parent chart's first X axis, removes it from the presenter and disposes it.
        /// </summary>
        private void RemoveTriggerCursor(TriggerMarkerPresenter tmp)
        {
            // The loop runs over a snapshot because tmp.RemoveMarker changes tmp.Cursors while the
            // loop is running.
            foreach (AttachableMarker cursor in tmp.Cursors.ToArray())
            {
                // The cursor is hidden before it is detached and disposed.
                cursor.Visible = false;

                // remove cursor from xaxes
                Axis axis = cursor.Cursor.ParentChart.XAxes.FirstOrDefault();
                if (axis != null)
                {
                    Marker marker = cursor;
                    if (marker != null) axis.RemoveAxesMarker(marker);
                }

                //remove cursor from presenter
                tmp.RemoveMarker(cursor);
                // Disposal comes last, after the axis and the presenter no longer hold the cursor.
                cursor?.Dispose();
            }
        }

        #endregion update marker triggers

        /// <summary>
        /// A new YT axis group starts with its time axes showing the chart's current window. For
        /// example, position 5000 and width 1000 give 5000..6000.
        /// </summary>
        protected override void AddedAxisGroupPres(AxisGroupPresenter axisGroupPresenter)
        {
            base.AddedAxisGroupPres(axisGroupPresenter);

            if (axisGroupPresenter is AxisGroupPresenter_YT yt)
            {
                // Only time axes that already have a charting axis are set; the others have
                // nothing to receive a range yet.
                foreach (AxisPresenter_TimeAxis timeAxis in yt.AxisPresenter.OfType<AxisPresenter_TimeAxis>().Where(x => x.ChartingAxis != null))
                {
                    timeAxis.ChartingAxis.ManualRange = new ValueRange(this.Chart.PositionAbsolute, this.Chart.PositionAbsolute + this.Chart.DisplayWidth);
                }

                // Plain assignment replaces any handler already held in UpdateTimeOffset;
                // RemoveAxisGroup detaches it again with -=.
                yt.UpdateTimeOffset = UpdateSequenceChartTimeOffset;
            }
        }

        /// <summary>
        /// Accepts null so callers can pass the result of an 'as' cast for any chart-layer member.
        /// </summary>
        private void addedRepeatDataCollector(RepeatDataCollector repeatDataCollector) {
            if (repeatDataCollector != null) repeatDataCollector.AnchorTimestampChanged += repeatDataCollector_AnchorTimestampChanged;
        }
        /// <summary>
        /// Accepts null like the add method, and detaches the same handler that was attached there.
        /// </summary>
        private void removedRepeatDataCollector(RepeatDataCollector repeatDataCollector) {
            if (repeatDataCollector != null) repeatDataCollector.AnchorTimestampChanged -= repeatDataCollector_AnchorTimestampChanged;
        }

        /// <summary>
        /// Detaches the wheel handler that SetChartParams attached to this chart's canvas.
        /// </summary>
        internal override void RemoveChart(TwinCAT.Scope2.Charting.ChartingBase.Chart remChart)
        {
            base.RemoveChart(remChart);

            remChart.Canvas.MouseWheel -= Canvas_MouseWheel;
        }

        /// <summary>
        /// YT charts return true for this flag from the base presenter.
        /// </summary>
        protected override bool MarkerOnlyOnCollapsedFirstAxis { get { return true; } }
        /// <summary>
        /// After the base removes the group, the handler is detached from the first YT axis group
        /// still left in axisGroups, if there is one.
        /// </summary>
        protected override void RemoveAxisGroup(AxisGroup axisGroup)
        {
            base.RemoveAxisGroup(axisGroup);

            AxisGroupPresenter_YT yt = axisGroups.OfType<AxisGroupPresenter_YT>().FirstOrDefault();
            if (yt != null) yt.UpdateTimeOffset -= UpdateSequenceChartTimeOffset;
        }

        /// <summary>
        /// Note the argument order: the constructor of AxisGroupPresenter_YT takes the chart
        /// second, before displayWidth.
        /// </summary>
        protected override AxisGroupPresenter CreateAxisGroupPresenter(AxisGroup ag, long displayWidth, uint resolution, bool v, TwinCAT.Scope2.Charting.ChartingBase.Chart chart, int idx)
        {
            return new AxisGroupPresenter_YT(ag, chart, displayWidth, resolution, v, idx);
        }
        /// <summary>
        /// Each charting chart set up here gets the wheel handler, which RemoveChart and Dispose
        /// detach again.
        /// </summary>
        internal override void SetChartParams(TwinCAT.Scope2.Charting.ChartingBase.Chart CChart)
        {
            base.SetChartParams(CChart);

            CChart.Canvas.MouseWheel += this.Canvas_MouseWheel;

            // The result is null when there is no chart or no GetMarkerImageSpace delegate; only
            // then is the header space left unchanged. Here it is applied only to the first
            // charting chart.
            int? markerImageSpace = this.Chart?.GetMarkerImageSpace?.Invoke();
            if (markerImageSpace != null)
            {
                var chrt = this.chartingChartControl.Charts.FirstOrDefault();
                if (chrt != null) chrt.MinXHeaderPlaceholder = markerImageSpace.Value;
            }
        }
        /// <summary>
        /// Panning moves the window only for a chart with no master chart. relativeMoveX is a
        /// fraction of the display width. For example, width 1000 and move 0.25 shift the position
        /// by 250: the shift is subtracted normally and added when the first model X axis is
        /// inverted.
        /// </summary>
        protected override void RefreshXAchesAfterPanning(TwinCAT.Scope2.Charting.ChartingBase.ChartCanvasBase canvas, float relativeMoveX)
        {
            if (this.Chart.MasterChart == Guid.Empty)
            {
                // If no X axis exists in any axis group, '?? false' treats the chart as not
                // inverted.
                if (this.Chart.SubMember.OfType<AxisGroup>().SelectMany(x => x.SubMember.OfType<TwinCAT.Measurement.Scope.API.Model.Axis>()).Where(x => x.Orientation == AxisOrientation.X).FirstOrDefault()?.Inverted ?? false)
                {
                    this.Chart.PositionAbsolute = this.Chart.PositionAbsolute + (long)(relativeMoveX * this.Chart.DisplayWidth);
                }
                else
                {
                    this.Chart.PositionAbsolute = this.Chart.PositionAbsolute - (long)(relativeMoveX * this.Chart.DisplayWidth);
                }
            }
        }
        /// <summary>
        /// Runs while this.Chart still refers to the outgoing chart. It removes every subscription
        /// made in OnChartChanged and disposes the trigger group presenters, so the old chart keeps
        /// no references to this presenter.
        /// </summary>
        protected override void OnChartChanging()
        {
            base.OnChartChanging();

            // unbind events
            this.Chart.MaxMarkerImageSizeChanged -= this.Chart_MaxMarkerImageSizeChanged;
            this.Chart.ChartPositionChanged -= Chart_ChartPositionChanged;
            this.Chart.AnchorTimestampChanged -= Chart_AnchorTimestampChanged;
            foreach (TriggerGroupPresenter tmp in this.triggerGroups)
            {
                tmp.MarkerContentChanged -= this.TriggerMarkerContentChanged;
                tmp.InvokeEvent -= this.SubConnector_InvokeEvent;
                tmp.Member_Clicked -= this.SubPresenter_Clicked;
                tmp.Dispose();
            }
            // The list is cleared so that OnChartChanged can rebuild it for the new chart without
            // duplicates.
            this.triggerGroups.Clear();

            // Repeat data collectors found in the old chart's layers lose the anchor handler that
            // OnChartChanged or addedChartLayer attached.
            foreach (RepeatDataCollector repeatDataCollector in this.Chart.GetChartLayers().GetSubMember<RepeatDataCollector>())
            {
                this.removedRepeatDataCollector(repeatDataCollector);
            }

            this.Chart.TriggerGroupBindingsChanged -= Chart_TriggerGroupBindingsChanged;
        }
        /// <summary>
        /// Binds to the new chart. When the chart is null, only the base does its work.
        /// </summary>
        protected override void OnChartChanged()
        {
            base.OnChartChanged();

            if (this.Chart != null)
            {
                this.Chart.MaxMarkerImageSizeChanged += this.Chart_MaxMarkerImageSizeChanged;
                this.Chart.AnchorTimestampChanged += Chart_AnchorTimestampChanged;

                // Connect to TriggerGroups
                foreach (TriggerGroup member in this.Chart.GetConnectedTriggerGroups())
                {
                    // One presenter is created per trigger group connected at this moment; later
                    // changes come through Chart_TriggerGroupBindingsChanged.
                    TriggerGroupPresenter tmp = new TriggerGroupPresenter(member);
                    tmp.MarkerContentChanged += this.TriggerMarkerContentChanged;
                    tmp.InvokeEvent += this.SubConnector_InvokeEvent;
                    tmp.Member_Clicked += this.SubPresenter_Clicked;
                    this.triggerGroups.Add(tmp);
                }

                this.Chart.ChartPositionChanged += Chart_ChartPositionChanged;

                // Every new presenter is placed in the current window at once, rather than waiting
                // for the first position change.
                foreach (TriggerGroupPresenter item in this.triggerGroups)
                {
                    item.SetPosition(this.Chart.PositionAbsolute, this.Chart.PositionAbsolute + this.Chart.DisplayWidth);
                }

                this.Chart.TriggerGroupBindingsChanged += Chart_TriggerGroupBindingsChanged;

                // Unlike SetChartParams and Chart_MaxMarkerImageSizeChanged, which set only the
                // first charting chart, this sets the header space on every chart.
                int? markerImageSpace = this.Chart?.GetMarkerImageSpace?.Invoke();
                if (markerImageSpace != null)
                {
                    foreach (var item in this.chartingChartControl.Charts)
                    {
                        item.MinXHeaderPlaceholder = markerImageSpace.Value;
                    }
                }

                // Anchor handlers are attached for collectors already present; collectors added
                // later come through addedChartLayer or ChartLayer_MemberContentChanged.
                foreach (RepeatDataCollector repeatDataCollector in this.Chart.GetChartLayers().GetSubMember<RepeatDataCollector>())
                {
                    this.addedRepeatDataCollector(repeatDataCollector);
                }

                // The chart's position stack is cleared once the new chart is fully bound.
                this.Chart.ClearPositionStack();
            }

        }
        /// <summary>
        /// Computes the X range and applies it to every X axis of every chart. In overwrite mode
        /// the range ignores tStart and tend: it is tposAbs..tposAbs + DisplayWidth +
        /// newWheelDWidth. For example, 2000 with width 1000 and no pending wheel width gives
        /// 2000..3000, and with newWheelDWidth 800 it gives 2000..3800. Otherwise the base computes
        /// the range.
        /// </summary>
        protected override Tuple<long, long> SetChartsScreen(long tStart, long tend, long tposAbs)
        {
            long displayMin = tposAbs;
            long displayMax = displayMin + this.Chart.DisplayWidth;

            Tuple<long, long> MinMaxDXRange;
            if (this.YTChart.DisplayOverwriteMode)
            {
                MinMaxDXRange = new Tuple<long, long>(displayMin, displayMax + this.newWheelDWidth);
            }
            else
            {
                MinMaxDXRange = base.SetChartsScreen(tStart, tend, tposAbs);
            }

            foreach (var chart in this.chartingChartControl.Charts)
            {
                // manical Range
                foreach (Axis xAxis in chart.XAxes)
                {
                    xAxis.ManualRange = new ValueRange(MinMaxDXRange.Item1, MinMaxDXRange.Item2);
                }
            }

            return MinMaxDXRange;
        }
        /// <summary>
        /// Turns a finished zoom into model values. A horizontal range sets PositionAbsolute, and
        /// also DisplayWidth when the chart has no master. For example, 1200..1700 gives position
        /// 1200 and width 500. A vertical range is applied directly to its axis.
        /// </summary>
        protected override void Chart_ZoomEnds(object sender, ZoomEventArgs e)
        {
            try
            {
                // block dip change d-width absolute
                this.ignorePTChanges = true;
                foreach (var axis in e.AxisRanges.Keys)
                {
                    if (axis.Direction == System.Windows.Forms.Orientation.Horizontal)
                    {
                        ValueRange xAxisRange = e.AxisRanges[axis];

                        // scope
                        if (this.Chart.MasterChart == Guid.Empty)
                        {
                            this.Chart.DisplayWidth = xAxisRange.Difference.ExplicitLong;
                        }
                        this.Chart.PositionAbsolute = xAxisRange.Min.ExplicitLong;
                    }
                    else
                    {
                        // binding of y-Achse zoom
                        if (this.ZoomStyle?.YZoom ?? true)
                        {
                            this.zoomActive = true;

                            // minimaler letzter Touch:
                            axis.Autoscale = false;

                            // Zoom-Range für alle Achsen
                            axis.ManualRange = e.AxisRanges[axis];
                        }
                    }
                }
                // Runs once after all axes are handled. Any exception is passed to Errorhandler
                // rather than thrown back into the charting control.
                this.UpdateAxisGroupDisplayValues();
            }
            catch (Exception ex)
            {
                Errorhandler(ex);
            }
        }
        /// <summary>
        /// After the base handling, every X axis and every trigger group presenter is realigned to
        /// PositionAbsolute..PositionAbsolute + DisplayWidth.
        /// </summary>
        protected override void Chart_DisplayWidthChanged(object sender, EventArgs e)
        {
            base.Chart_DisplayWidthChanged(sender, e);

            //for YT-Charts
            if (this.chartingChartControl != null)
            {
                foreach (var chart in this.chartingChartControl.Charts)
                {
                    foreach (Axis xAxis in chart.XAxes)
                    {
                        xAxis.ManualRange = new ValueRange(this.Chart.PositionAbsolute, this.Chart.PositionAbsolute + this.Chart.DisplayWidth);
                    }
                }
            }

            foreach (TriggerGroupPresenter tmp in this.triggerGroups)
            {
                tmp.SetPosition(this.Chart.PositionAbsolute, this.Chart.PositionAbsolute + this.Chart.DisplayWidth);
            }
        }

        /// <summary>
        /// Offsets are recomputed only when chart layers are added to an EchoChartLayerCollection;
        /// removals and other containers are left to the base.
        /// </summary>
        protected override void Chart_SubMemberContentChanged(object sender, TwinCAT.Measurement.ProjectBase.SubContentChangedEventArgs<TwinCAT.Measurement.ProjectBase.MeasurementMemberContainerBase, TwinCAT.Measurement.ProjectBase.MeasurementMemberBase> e)
        {
            base.Chart_SubMemberContentChanged(sender, e);

            if (e.Container is EchoChartLayerCollection && e.Added != null && e.Added.OfType<ChartLayer>().Any())
            {
                UpdateSequenceChartTimeOffsets();
            }
        }

        /// <summary>
        /// Each sequence layer presenter gets its X offset as soon as it is created, so it need not
        /// wait for an anchor change.
        /// </summary>
        protected override SequenceChartLayerPresenter addAxisGroupChartLayerPresenter(AxisGroupPresenter_C axisGroupPresenter, ChartLayer chartLayer)
        {
            var ret = base.addAxisGroupChartLayerPresenter(axisGroupPresenter, chartLayer);
            this.UpdateSequenceChartTimeOffset(ret);

            return ret;
        }

        /// <summary>
        /// Hooks the anchor event of every repeat data collector inside the newly added layer.
        /// </summary>
        protected override void addedChartLayer(ChartLayer chartLayer)
        {
            base.addedChartLayer(chartLayer);

            foreach (RepeatDataCollector collector in chartLayer.GetSubMember<RepeatDataCollector>())
            {
                this.addedRepeatDataCollector(collector);
            }
        }
        /// <summary>
        /// Mirror of addedChartLayer: unhooks the collectors of the removed layer.
        /// </summary>
        protected override void removedChartLayer(ChartLayer chartLayer)
        {
            base.removedChartLayer(chartLayer);

            foreach (RepeatDataCollector collector in chartLayer.GetSubMember<RepeatDataCollector>())
            {
                this.removedRepeatDataCollector(collector);
            }
        }

        /// <summary>
        /// When any collector's anchor moves, every sequence layer offset is recomputed from the
        /// chart's AnchorTimestamp.
        /// </summary>
        private void repeatDataCollector_AnchorTimestampChanged(object sender, EventArgs e)
        {
            this.UpdateSequenceChartTimeOffsets();
        }
        /// <summary>
        /// Walks every sequence chart layer of every YT axis group; groups of other types are
        /// skipped.
        /// </summary>
        private void UpdateSequenceChartTimeOffsets()
        {
            foreach (AxisGroupPresenter_YT axisGroup in this.axisGroups.OfType<AxisGroupPresenter_YT>())
            {
                foreach (SequenceChartLayerPresenter sequenceChartLayer in axisGroup.SequenceChartLayers)
                {
                    this.UpdateSequenceChartTimeOffset(sequenceChartLayer);
                }
                
            }
        }
        /// <summary>
        /// A null layer or a layer without a graph is skipped. The offset comes from the chart's
        /// AnchorTimestamp converted to double, not from the collector that raised the event.
        /// </summary>
        private void UpdateSequenceChartTimeOffset(SequenceChartLayerPresenter sequenceChartLayer)
        {
            if(sequenceChartLayer!=null && sequenceChartLayer.Graph != null)
                sequenceChartLayer.Graph.XOffset = (double)this.Chart.AnchorTimestamp;
        }

        /// <summary>
        /// Wheel zoom for live charts with no master chart. The zoom acts only when default wheel
        /// zoom is on or the zoom key is held. Ticks build up a pending width in newWheelDWidth,
        /// where 0 means nothing is pending. Any exception is passed to Errorhandler.
        /// </summary>
        private void Canvas_MouseWheel(object sender, MouseEventArgs e)
        {

            try
            {

                if (!this.chartingChartControl.DefaultMouseWheelZoom && !this.chartScrollControl.ZoomModeKeyPressed)
                {
                    return;
                }
                if (this.Chart.Live == true && this.Chart.MasterChart == Guid.Empty)
                {
                    // The timer is stopped here and started again below, so its countdown restarts
                    // on every wheel tick.
                    this.wheelEndTimer.Enabled = false;
                    long curWdt = this.newWheelDWidth == 0 ? this.Chart.DisplayWidth : this.newWheelDWidth;
                    // The step is 2·10^(digits−2). For example, width 5000 gives KBase 3 and a
                    // step of 200, so wheel forward gives 4800 and wheel back gives 5200. Width
                    // 150 gives a step of 20.
                    var KBase = (int)Math.Log10(curWdt);
                    if (e.Delta > 0)
                    {
                        this.newWheelDWidth = curWdt - (long)Math.Pow(10, KBase - 1) * 2;
                    }
                    else
                    {
                        this.newWheelDWidth = curWdt + (long)Math.Pow(10, KBase - 1) * 2;
                    }
                    // The pending width never drops below 100.
                    if (this.newWheelDWidth < 100)
                    {
                        this.newWheelDWidth = 100;
                    }

                    // Overwrite mode only previews the new width on the X axes. DisplayWidth is
                    // not changed here, and SetChartsScreen adds the pending width to its range.
                    if (this.YTChart.DisplayOverwriteMode == true)
                    {
                        foreach (var chart in this.chartingChartControl.Charts)
                        {
                            foreach (Axis xAxis in chart.XAxes)
                            {
                                xAxis.ManualRange = new ValueRange(this.Chart.PositionAbsolute, this.Chart.PositionAbsolute + this.newWheelDWidth);
                            }
                        }
                        this.wheelEndTimer.Start();
                    }
                    else // scope
                    {
                        // Once the pending width differs from DisplayWidth by a factor of 2 or
                        // more, it is committed and the pending value is cleared. For example,
                        // 1000 against 480 gives 2.08, so it is committed. Smaller changes are
                        // only previewed on the axes.
                        float factor = (float)this.Chart.DisplayWidth / this.newWheelDWidth;
                        if (factor >= 2 | factor <= 0.5)
                        {//big jump factor 2
                            this.Chart.DisplayWidth = this.newWheelDWidth;
                            this.newWheelDWidth = 0;
                        }
                        else
                        {//small stepth directly
                            // If the recorded data spans less than the display width, the preview
                            // starts at the current position. Otherwise it ends at the newest
                            // sample. For example, EndTime 10000 with a pending width of 800 gives
                            // 9200..10000.
                            if (this.Chart.Live == false | this.Chart.EndTime < this.Chart.StartTime + this.Chart.DisplayWidth)
                            {
                                foreach (var chart in this.chartingChartControl.Charts)
                                {
                                    foreach (Axis xAxis in chart.XAxes)
                                    {
                                        xAxis.ManualRange = new ValueRange(this.Chart.PositionAbsolute, this.Chart.PositionAbsolute + this.newWheelDWidth);
                                    }
                                }
                            }
                            else
                            {
                                foreach (var chart in this.chartingChartControl.Charts)
                                {
                                    foreach (Axis xAxis in chart.XAxes)
                                    {
                                        xAxis.ManualRange = new ValueRange(this.Chart.EndTime - this.newWheelDWidth, this.Chart.EndTime);
                                    }
                                }

                                // The charting control is called with ForceDetermin(false) after
                                // the live preview range is set.
                                this.chartingChartControl.ForceDetermin(false);
                            }
                            this.wheelEndTimer.Start();

                        }
                    }

                }
            }
            catch (Exception ex)
            {
                Errorhandler(ex);
            }
        }

        /// <summary>
        /// Uses the start and end carried by the event. The snapshot keeps the loop valid even if a
        /// handler changes the trigger group list.
        /// </summary>
        private void Chart_ChartPositionChanged(object sender, ChartTimePosEventArgs e)
        {
            foreach (TriggerGroupPresenter tmp in this.triggerGroups.ToArray())
            {
                tmp.SetPosition(e.ChartStartTime, e.ChartEndTime);
            }
        }
        /// <summary>
        /// The new size becomes the header placeholder of the first charting chart only.
        /// </summary>
        private void Chart_MaxMarkerImageSizeChanged(object sender, int e)
        {
            var chrt = this.chartingChartControl.Charts.FirstOrDefault();
            if (chrt != null) chrt.MinXHeaderPlaceholder = e;
        }
        /// <summary>
        /// After the base handling, every trigger group presenter is moved to the new window.
        /// </summary>
        protected override void Chart_PositionAbsoluteChanged(object sender, EventArgs e)
        {
            base.Chart_PositionAbsoluteChanged(sender, e);

            foreach (TriggerGroupPresenter tmp in this.triggerGroups.ToArray())
            {
                tmp.SetPosition(this.Chart.PositionAbsolute, this.Chart.PositionAbsolute + this.Chart.DisplayWidth);
            }
        }
        /// <summary>
        /// Any change to the chart's anchor recomputes every sequence layer offset.
        /// </summary>
        private void Chart_AnchorTimestampChanged(object sender, EventArgs e)
        {
            this.UpdateSequenceChartTimeOffsets();
        }
        /// <summary>
        /// Keeps triggerGroups in step with the chart's bindings. An added group gets a presenter
        /// only if none exists for it yet, so duplicate notifications create nothing. A removed
        /// group's presenter has its markers cleared, its handlers detached, and is disposed.
        /// </summary>
        private void Chart_TriggerGroupBindingsChanged(object sender, TriggerGroupContentChangedEventArgs e)
        {
            // added triggerGroup
            if (e.Added != null)
            {
                var GrpPres = this.triggerGroups.Find(tgc => tgc.TriggerGroup == e.Added);
                if (GrpPres == null)
                {
                    TriggerGroupPresenter tmp = new TriggerGroupPresenter(e.Added);
                    tmp.MarkerContentChanged += this.TriggerMarkerContentChanged;
                    tmp.InvokeEvent += this.SubConnector_InvokeEvent;
                    tmp.Member_Clicked += this.SubPresenter_Clicked;
                    // The new presenter is placed in the current window before it is added to the
                    // list.
                    tmp.SetPosition(this.Chart.PositionAbsolute, this.Chart.PositionAbsolute + this.Chart.DisplayWidth);
                    this.triggerGroups.Add(tmp);
                }
            }

            if (e.Removed != null)
            {
                foreach (TriggerGroupPresenter item in this.triggerGroups)
                {
                    if (item.TriggerGroup == e.Removed)
                    {
                        item.RemoveAllMarker();
                        item.MarkerContentChanged -= this.TriggerMarkerContentChanged;
                        item.InvokeEvent -= this.SubConnector_InvokeEvent;
                        item.Member_Clicked -= this.SubPresenter_Clicked;
                        item.Dispose();
                        this.triggerGroups.Remove(item);
                        // The loop must stop here, because removing from the list being walked
                        // would make the next iteration throw.
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Each added marker presenter gets one cursor per chart that has an X axis, and each
        /// removed one loses all of its cursors.
        /// </summary>
        private void TriggerMarkerContentChanged(object sender, TriggerMarksConntentChangedEventArgs e)
        {
            foreach (var rem in e.Added)
            {
                this.AddTriggerCursor(rem);
            }
            foreach (var rem in e.Removed)
            {
                this.RemoveTriggerCursor(rem);
            }
        }

        /// <summary>
        /// After the base handling, members added to or removed from a layer are passed on as
        /// repeat data collectors; any other member type becomes null and is ignored.
        /// </summary>
        protected override void ChartLayer_MemberContentChanged(object sender, TwinCAT.Measurement.ProjectBase.ContentChangedArgs<TwinCAT.Measurement.ProjectBase.MeasurementMemberBase> e)
        {
            base.ChartLayer_MemberContentChanged(sender, e);

            if (e.Added != null)
            {
                foreach (var item in e.Added)
                {
                    this.addedRepeatDataCollector(item as RepeatDataCollector);
                }
            }
            if (e.Removed != null)
            {
                foreach (var item in e.Removed)
                {
                    this.removedRepeatDataCollector(item as RepeatDataCollector);
                }
            }
        }

        #region Destructors
        /// <summary>
        /// Finalizes an instance of the <see cref="ChartPresenter_YT" /> class.
        /// </summary>
        ~ChartPresenter_YT()
        {
            // With disposing false, managed unhooking is skipped and only base.Dispose runs.
            this.Dispose(false);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Diposes this instance.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The managed cleanup runs only while the presenter is not yet marked disposed and
            // Dispose was called with disposing true. It detaches the wheel handler from every
            // chart, then detaches and disposes the axis group presenters and the trigger group
            // presenters.
            if (!this.disposed)
            {
                if (disposing)
                {
                    if (this.chartingChartControl.Charts != null)
                    {
                        foreach (var chart in this.chartingChartControl.Charts)
                        {
                            chart.Canvas.MouseWheel -= this.Canvas_MouseWheel;
                        }
                    }

                    foreach (AxisGroupPresenter_C item in this.axisGroups)
                    {
                        item.InvokeEvent -= this.SubConnector_InvokeEvent;
                        item.Dispose();
                    }
                    foreach (TriggerGroupPresenter item in this.triggerGroups)
                    {
                        item.InvokeEvent -= this.SubConnector_InvokeEvent;
                        item.MarkerContentChanged -= this.TriggerMarkerContentChanged;
                        item.Dispose();
                    }
                }
            }
            // The base Dispose is called in every case, including a repeat call or a call from the
            // finalizer.
            base.Dispose(disposing);
        }
        #endregion
    }
}
