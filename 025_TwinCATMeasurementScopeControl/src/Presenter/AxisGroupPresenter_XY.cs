/*
 * Specializes the axis-group presenter for charts that plot one channel against another instead of
 * against time. Channel presenters are created as XY variants. Shapes are drawn as unconnected
 * double/double graphs on the chart's first X and Y axes. Time markers, except image markers,
 * become axis-pair marker presenters that call back here to learn whether a channel belongs to the
 * group, which horizontal and vertical charting axes to use, and, through IsInsideDisplay, whether
 * their time position is inside the shown range. Sequence chart layers get a graph typed from
 * their X and Y acquisitions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TwinCAT.Measurement.ControlBaseModels;
using TwinCAT.Measurement.ProjectBase;
using TwinCAT.Measurement.Scope.API;
using TwinCAT.Measurement.Scope.API.Model;
using TwinCAT.Scope2.Charting.ChartingBase;
using Axis = TwinCAT.Measurement.Scope.API.Model.Axis;
using Marker = TwinCAT.Measurement.Scope.API.Model.Marker;
using Chart = TwinCAT.Scope2.Charting.ChartingBase.Chart;

namespace TwinCAT.Measurement.Scope.Control.Presenter;

internal class GetChartArgs : EventArgs
{
    public TwinCAT.Scope2.Charting.ChartingBase.Chart higherChart;
}

internal class OffsetArgs : EventArgs
{
    public int offset;
}

internal class AxisGroupPresenter_XY : AxisGroupPresenter_C
{
    internal delegate bool DelIsInsideRecord(long markerTime);

    /// <summary>
    /// Set by the owner. While it is null, marker visibility is neither updated on a time change
    /// nor validated.
    /// </summary>
    internal DelIsInsideRecord IsInsideDisplay;

    public AxisGroupPresenter_XY(AxisGroup axisGroup, Chart chart, long DisplayWidth, long Resolution,
        bool TimeAxisVisible, int idx) : base(axisGroup, chart, DisplayWidth,
        Resolution, TimeAxisVisible, idx)
    {
    }

    /// <summary>
    /// Allows sequence chart layers for this group; their graph and presenter come from
    /// AddChartLayerGraphs and GetOCLPresenterInstance below.
    /// </summary>
    protected override bool CanUseSequenceChartLayer => true;

    protected override ChannelPresenter CreateChannelPresenter(Channel channel, long displayWidth, long resolution)
    {
        return new ChannelPresenter_XY(channel, displayWidth, resolution);
    }

    protected override void RemoveChannel(Channel channel)
    {
        // Each XY marker holds a cursor per channel, so the removed channel's cursor is dropped
        // before the base removes the channel itself.
        if (Markers != null)
            foreach (var marker in Markers.OfType<MarkerPresenter_XYAxis>())
                marker.RemoveChannelCursor(channel);

        base.RemoveChannel(channel);
    }

    internal override void RefreshCharting()
    {
        base.RefreshCharting();
        // After the base refresh, every shape of the group is added again so each gets a new graph
        // on the chart.
        if (AxisGroup != null)
            foreach (var shape in AxisGroup.SubMember.OfType<ScopeShape>()) AddShape(shape);
    }

    protected override void AddShape(ScopeShape shape)
    {
        base.AddShape(shape);
        if (Chart != null)
        {
            var graph = Graph<Double, Double>.GetUnconnectedInstance();
            // The graph is bound to the first X and first Y axis, so First() throws if the chart
            // has no axes.
            Chart.InsertGraph(graph, Chart.XAxes.First(), Chart.YAxes.First());

            var completion = new ShapePresenter(graph, shape);
            ShapePresenters.Add(completion);
        }
    }

    protected internal override void AddMarker(Marker marker)
    {
        // Time markers take the axis-pair path, and image markers among them are not added at all;
        // every other marker goes to the base class.
        if (marker is TimeMarker timeMarker)
        {
            if (!(timeMarker is ImageMarker))
                AddAxisPairMarker(timeMarker);
        }
        else
        {
            base.AddMarker(marker);
        }
    }

    protected internal virtual void AddAxisPairMarker(Marker marker)
    {
        if (!(marker is PropertyUpdaterMarker))
        {
            MarkerPresenter_XYAxis markerPresenter;
            // Reusing the presenter for the same marker keeps UseChannel, ValidateVisiblePoint and
            // TimePositionChanged from being attached twice. UpdateAxes and Member_Clicked are
            // attached on both paths.
            if (Markers.OfType<MarkerPresenter_XYAxis>().Any(x => x.Marker == marker))
            {
                markerPresenter = Markers.OfType<MarkerPresenter_XYAxis>().FirstOrDefault(x => x.Marker == marker);
            }
            else
            {
                markerPresenter = new MarkerPresenter_XYAxis(marker);
                markerPresenter.UseChannel += MarkerUseChannel;
                markerPresenter.ValidateVisiblePoint += Mp_ValidateVisiblePoint;
                markerPresenter.Marker.TimePositionChanged += Marker_TimePositionChanged;
            }
            markerPresenter.UpdateAxes += Mp_UpdateAxes;
            markerPresenter.Member_Clicked += SubPresenter_Clicked;

            // Marker values are computed before the presenter is registered.
            markerPresenter.updateMarkerValues();
            AddMarkerPresenter(markerPresenter);
        }
    }

    private void Marker_TimePositionChanged(object sender, EventArgs e)
    {
        // Recomputes VisiblePoint for every presenter of the moved marker from its new time
        // position.
        if (sender is TimeMarker marker && IsInsideDisplay != null)
            foreach (var markerPresenter in Markers.OfType<MarkerPresenter_XYAxis>()
                         .Where(x => x.Marker == marker)) markerPresenter.VisiblePoint = IsInsideDisplay(marker.TimePosition);
    }

    private void Mp_ValidateVisiblePoint(object sender, ValidatingEventArgs e)
    {
        // Cancels a VisiblePoint change that disagrees with IsInsideDisplay. For example, setting
        // true while the marker's time lies outside the display is cancelled.
        if (sender is MarkerPresenter_XYAxis markerPresenter)
            if (IsInsideDisplay != null)
                e.Cancel = (bool)e.Value != IsInsideDisplay(markerPresenter.Marker.TimePosition);
    }

    protected internal override List<MarkerPresenter> RemoveMarker(Marker marker)
    {
        // Detaches the three handlers attached when the presenter was created, before the base
        // removes it.
        foreach (var markerPresenter in Markers.OfType<MarkerPresenter_XYAxis>().Where(x => x.Marker == marker))
        {
            markerPresenter.UseChannel -= MarkerUseChannel;
            markerPresenter.ValidateVisiblePoint -= Mp_ValidateVisiblePoint;
            markerPresenter.Marker.TimePositionChanged -= Marker_TimePositionChanged;
        }

        return base.RemoveMarker(marker);
    }

    private bool MarkerUseChannel(Channel channel)
    {
        return AxisGroup.Contains(channel, false);
    }

    private void Mp_UpdateAxes(object sender, CursorPoint e)
    {
        if (e != null)
        {
            // The first horizontal charting axis becomes X and the first vertical one becomes Y;
            // either is null when no such axis exists.
            e.XAxis =
                AxisPresenter.OfType<AxisPresenter_SingleChartingAxis>().Select(x => x.ChartingAxis).FirstOrDefault(x =>
                    x.Direction == System.Windows.Forms.Orientation.Horizontal);
            e.YAxis =
                AxisPresenter.OfType<AxisPresenter_SingleChartingAxis>().Select(x => x.ChartingAxis).FirstOrDefault(x =>
                    x.Direction == System.Windows.Forms.Orientation.Vertical);
        }
    }

    protected override AxisPresenter AddAxis(Axis axis)
    {
        var axiss = base.AddAxis(axis);

        // A new axis can change which horizontal or vertical axis comes first, so every existing
        // cursor point is pointed at the current pair again.
        foreach (var marker in Markers.OfType<MarkerPresenter_XYAxis>())
            foreach (var channelpoint in marker._ChartingPoints.Values)
            {
                channelpoint.XAxis =
                    AxisPresenter.OfType<AxisPresenter_SingleChartingAxis>().Select(x => x.ChartingAxis).FirstOrDefault(
                        x => x.Direction == System.Windows.Forms.Orientation.Horizontal);
                channelpoint.YAxis =
                    AxisPresenter.OfType<AxisPresenter_SingleChartingAxis>().Select(x => x.ChartingAxis).FirstOrDefault(
                        x => x.Direction == System.Windows.Forms.Orientation.Vertical);
            }

        return axiss;
    }

    internal override void AddChartLayerGraphs(SequenceChartLayerPresenter updatePresenter)
    {
        var xInter = updatePresenter.RefDataCollector.FirstOrDefault<AcquisitionInterpreter>(x => x.Usage == DataUsage.X);
        var yInter = updatePresenter.RefDataCollector.FirstOrDefault<AcquisitionInterpreter>(x => x.Usage == DataUsage.Y);

        // A graph is built only when both X and Y interpreters and acquisitions exist and neither
        // data type is VOID; otherwise the layer's Graph is left unchanged.
        if (xInter != null && yInter != null && xInter.Acquisition != null && yInter.Acquisition != null &&
            xInter.Acquisition.DataType != Scope2.Communications.Scope2DataType.VOID &&
            yInter.Acquisition.DataType != Scope2.Communications.Scope2DataType.VOID)
        {
            // The Scope2 data type is mapped to a .NET type and then to its TypeCode, so the graph
            // stores values in each acquisition's own type.
            var xtype =
                Type.GetTypeCode(Scope2.Communications.DataTypeConverter.Scope2ToType(xInter.Acquisition.DataType));
            var ytype =
                Type.GetTypeCode(Scope2.Communications.DataTypeConverter.Scope2ToType(yInter.Acquisition.DataType));

            updatePresenter.Graph =
                Graph<ChartValue, ChartValue>.GetUnconnectedInstance(xtype,
                    ytype);
        }
    }

    protected internal override SequenceChartLayerPresenter GetOCLPresenterInstance()
    {
        return new SequenceChartLayerPresenter_XY();
    }
}
