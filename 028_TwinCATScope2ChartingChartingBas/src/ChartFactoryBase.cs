/*
 * Abstract base whose subclasses build the canvas for a given chart.
 */
namespace TwinCAT.Scope2.Charting.ChartingBase
{
	public abstract class ChartFactoryBase
	{

		public static bool SUPPORT_DPIAWARENESSCONTEXT = false;
        
		public abstract ChartCanvasBase CreateChart(Chart parent);

	}
}
