/*
 * Links a YT chart to an axis group: it creates YT channel presenters, picks the generic graph
 * type for each sequence chart layer from its data collectors, and wires presenters to this group.
 * Each layer presenter's GraphChanged event is forwarded through the UpdateTimeOffset delegate,
 * and each time-axis presenter asks this group for the display width through the GetDisplayWidth
 * callback. Handlers added in AddChartLayer and AddAxis are removed in RemoveChartLayer,
 * RemoveAxis and Dispose before the base class is called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using TwinCAT.Measurement.ProjectBase;
using TwinCAT.Measurement.Scope.API;
using TwinCAT.Measurement.Scope.API.Model;
using TwinCAT.Scope2.Charting.ChartingBase;
using TwinCAT.Scope2.Communications;
using Axis = TwinCAT.Measurement.Scope.API.Model.Axis;
using Marker = TwinCAT.Measurement.Scope.API.Model.Marker;
using Chart = TwinCAT.Scope2.Charting.ChartingBase.Chart;

namespace TwinCAT.Measurement.Scope.Control.Presenter
{
    /// <summary>
    /// The presenter handling the mediation between the YT chart and a <see cref="AxisGroup"/>.
    /// </summary>
    internal class AxisGroupPresenter_YT : AxisGroupPresenter_C
    {
        /// <summary>
        /// Update time offset command.
        /// </summary>
        /// <param name="seqLayerPresenter">Sequence chart layer presenter.</param>
        internal delegate void DelUpdateTimeOffset(SequenceChartLayerPresenter seqLayerPresenter);

        /// <summary>
        /// Update time offset command.
        /// </summary>
        internal DelUpdateTimeOffset UpdateTimeOffset;

        public AxisGroupPresenter_YT(AxisGroup axisGroup, Chart chart, long DisplayWidth, long Resolution, bool TimeAxisVisible, int idx)
            : base(axisGroup, chart, DisplayWidth, Resolution, TimeAxisVisible, idx) { }

        /// <inheritdoc/>
        protected override bool CanUseSequenceChartLayer { get { return true; } }

        /// <inheritdoc/>
        protected override ChannelPresenter CreateChannelPresenter(Channel channel, long displayWidth, long resolution)
            => new ChannelPresenter_YT(channel, displayWidth, resolution);

        /// <inheritdoc/>
        protected internal override void AddSingleAxisMarkerPresenter(MarkerPresenter_SingleAxis presenter_SingleAxis)
        {
            base.AddSingleAxisMarkerPresenter(presenter_SingleAxis);
        }

        /// <inheritdoc/>
        protected internal override List<MarkerPresenter> RemoveMarker(Marker marker)
        {
            return base.RemoveMarker(marker);
        }

        /// <inheritdoc/>
        internal override void AddChartLayerGraphs(SequenceChartLayerPresenter updatePresenter)
        {
            // Both type codes stay Empty, and the layer's Graph is left unchanged, when no
            // collector has an acquisition.
            TypeCode xSourceDataType = TypeCode.Empty;
            TypeCode ySourceDataType = TypeCode.Empty;
            // Only the first collector with a non-null Acquisition decides the graph types; any
            // later collectors are ignored here.
            var dataCollecotorChannel = updatePresenter.RefDataCollector.FirstOrDefault<AcquisitionInterpreter>(x => x.Acquisition != null);
            if (dataCollecotorChannel != null)
            {
                // The x source is always typed as long, whichever usage the collector has.
                xSourceDataType = System.Type.GetTypeCode(typeof(long)); // As the x-Axis is a time axis
                ySourceDataType = System.Type.GetTypeCode(DataTypeConverter.Scope2ToType(dataCollecotorChannel.Acquisition.DataType));
                // The collector's usage chooses the order of the generic arguments: for Y the
                // ChartValue side takes the acquisition's type and the long side takes the time;
                // for X the order is swapped. Any other usage leaves Graph unchanged.
                if (dataCollecotorChannel.Usage == DataUsage.Y)
                {
                    updatePresenter.Graph = Graph<ChartValue, long>.GetUnconnectedInstance(ySourceDataType, xSourceDataType);
                }
                else if (dataCollecotorChannel.Usage == DataUsage.X)
                {
                    updatePresenter.Graph = Graph<long, ChartValue>.GetUnconnectedInstance(xSourceDataType, ySourceDataType);
                }
            }
        }

        /// <inheritdoc/>
        internal override SequenceChartLayerPresenter AddChartLayer(ChartLayer chartLayer)
        {
            // call base implementation to create a presenter for our chartLayer
            SequenceChartLayerPresenter chartLayerPresenter = base.AddChartLayer(chartLayer);

            if (chartLayerPresenter != null)
            {
                // Each new graph on this layer then reaches UpdateTimeOffset through
                // ChartLayerPresenter_GraphChanged.
                chartLayerPresenter.GraphChanged += new System.EventHandler(this.ChartLayerPresenter_GraphChanged);
            }

            return chartLayerPresenter;
        }

        /// <inheritdoc/>
        internal override void RemoveChartLayer(ChartLayer chartLayer)
        {
            // unsubscribe from the events
            SequenceChartLayerPresenter chartLayerPresenter = this.SequenceChartLayers.FirstOrDefault(x => x.ChartLayer == chartLayer);
            // When no presenter matches the layer, nothing is unsubscribed, but the base removal
            // still runs.
            if (chartLayerPresenter != null)
            {
                // Removal works with a new delegate instance because delegates compare equal when
                // their target and method match the ones added in AddChartLayer.
                chartLayerPresenter.GraphChanged -= new System.EventHandler(this.ChartLayerPresenter_GraphChanged);
            }

            // call base implementation to remove the presenter for our chartLayer
            base.RemoveChartLayer(chartLayer);
        }

        /// <inheritdoc/>
        protected override AxisPresenter AddAxis(Axis axis)
        {
            var axisPresenter = base.AddAxis(axis);

            if (axisPresenter is AxisPresenter_TimeAxis timeAxisPresenter)
            {
                // Sets the label format from the width the group holds at the moment the axis is
                // added.
                timeAxisPresenter.UpdateLabelFormatType(this.DisplayWidth);
                // The axis reads the width through a callback instead of storing a copy, so it
                // always gets the group's current DisplayWidth.
                timeAxisPresenter.GetDisplayWidth += this.GetDisplayWidth;
            }

            return axisPresenter;
        }

        /// <inheritdoc/>
        protected override void RemoveAxis(Axis axis)
        {
            // Only time-axis presenters hold the width callback; other axis types go straight to
            // the base removal.
            AxisPresenter_TimeAxis timeAxisPresenter = this.AxisPresenter.OfType<AxisPresenter_TimeAxis>().FirstOrDefault(x => x.Axis == axis);
            if (timeAxisPresenter != null)
            {
                timeAxisPresenter.GetDisplayWidth -= this.GetDisplayWidth;
            }

            base.RemoveAxis(axis);
        }

        /// <inheritdoc/>
        protected override void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                // Handlers are detached only on an explicit dispose; the disposed flag stops a
                // second pass from running this again.
                if (disposing)
                {
                    foreach (AxisPresenter_TimeAxis timeAxisPresenter in this.AxisPresenter.OfType<AxisPresenter_TimeAxis>())
                    {
                        // unsubscribe from the events
                        timeAxisPresenter.GetDisplayWidth -= this.GetDisplayWidth;
                    }
                }
            }

            // The base dispose runs on every call, including finalizer-driven ones.
            base.Dispose(disposing);
        }

        /// <summary>
        /// Event from <see cref="SequenceChartLayerPresenter"/> to signal changed graph.
        /// </summary>
        /// <param name="sender">The sender is always a <see cref="SequenceChartLayerPresenter"/>.</param>
        /// <param name="e">Event args do not affect the behavior.</param>
        private void ChartLayerPresenter_GraphChanged(object sender, System.EventArgs e)
        {
            // Senders of any other type are ignored, and nothing happens when no UpdateTimeOffset
            // delegate is assigned.
            if (sender is SequenceChartLayerPresenter seqLayerPresenter)
            {
                this.UpdateTimeOffset?.Invoke(seqLayerPresenter);
            }
        }

        /// <summary>
        /// Getter for the display width.
        /// </summary>
        /// <returns>The display width.</returns>
        private long GetDisplayWidth()
        {
            // Returns the value current at call time, so time axes see later changes to
            // DisplayWidth.
            return this.DisplayWidth;
        }
    }
}
