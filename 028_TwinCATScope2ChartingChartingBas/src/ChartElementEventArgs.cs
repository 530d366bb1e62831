/*
 * Event data carrying one chart element, fixed when the arguments are created.
 */
namespace TwinCAT.Scope2.Charting.ChartingBase
{
	using System;

	public class ChartElementEventArgs : EventArgs
	{
		private ChartElement element;

		public ChartElement ChartElement
		{
			get
			{
				return element;
			}
		}

		internal ChartElementEventArgs(ChartElement element)
		{
			this.element = element;
		}
	}
}
