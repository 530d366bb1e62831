// Stand-in for the HMI chart library (a renderer that is not part of this code base): an HMI chart
// draws through the GDI canvas factory.
using TwinCAT.Scope2.Charting.ChartingBase;

namespace TwinCAT.Scope2.Charting.ChartControlLib_HMI
{
    public class HMIChart : Chart
    {
        public HMIChart(ChartControl chartControl, ChartFactoryBase factory) : base(chartControl, factory) { }
    }

    public static class ChartFactory
    {
        public static readonly ChartFactoryBase Instance = ChartControlLib_GDI.ChartFactory.Instance;
    }
}
