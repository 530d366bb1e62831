/*
 * An overview chart for the given graphic library that adds nothing to its base OverviewChart.
 */
namespace TwinCAT.Measurement.Scope.Control
{
    using TwinCAT.Scope2.Charting.ChartingBase;
    using TwinCAT.Scope2.Communications;

    class FusionOverviewChart : OverviewChart
    {
        public FusionOverviewChart(GraphicLibrary graphicLib) : base(graphicLib)
        {
        }
    }
}
