/*
 * Specializes the trigger visualizer, taking its start position from the chart's operating start
 * time and its display width from the parent scope's record time.
 */
using TwinCAT.Scope2.Charting.ChartingBase;


namespace TwinCAT.Scope2.View.ScopeViewControlLib
{
    internal class TriggerVisualizerOverview : TriggerVisualizer
    {
        internal TriggerVisualizerOverview(ScopeViewControlChart parentChart, ChartControl chartControl)
            : base(parentChart, chartControl) { }

        protected override long CurrentStartPos
        {
            get { return parentChart.ChartOperating.StartTime; }
        }

        protected override long CurrentDisplayWidth
        {
            // The width is the scope's record time, not a chart-level value.
            get { return parentChart.ParentScope.Operating.RecordTime; }
        }
    }
}
