/*
 * Lists the Y axis scale modes 0 to 7: grow-only and grow-and-shrink auto scaling, with and
 * without zero, fixed and absolute min/max, and XY synchronisation.
 */
namespace TwinCAT.Scope2.Communications
{
	public enum ScaleModes : int
	{
		AutoGrowOnly        = 0,
		AutoGrowNShrink     = 1,
		MinMaxGrowOnly      = 2,
		MinMax              = 3,
		MinMaxAbs           = 4,
		ZeroAutoGrowNShrink = 5,
		SynchronizeXY       = 6,
		ZeroAutoGrowOnly    = 7
	}
}
