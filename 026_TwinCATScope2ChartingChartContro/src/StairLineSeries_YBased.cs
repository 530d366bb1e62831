/*
 * Y-first stair series: the corner between values uses the previous X and the new Y, so each step
 * rises first and then runs across.
 */
namespace TwinCAT.Scope2.Charting.ChartControlLib_DX
{
	internal class StairLineSeries_YBased : StairLineSeries
	{
		internal StairLineSeries_YBased(DxChartCanvas parentChart) :
			base(parentChart)
		{
		}

		protected override Microsoft.DirectX.Vector3 createDoubledPoint(Microsoft.DirectX.Vector3 newPoint, Microsoft.DirectX.Vector3 prevPoint)
		{
			return new Microsoft.DirectX.Vector3(prevPoint.X, newPoint.Y, (float)0);
		}
	}
}
