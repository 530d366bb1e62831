/*
 * Bode plot view exposing gain and phase chart objects, refresh and disposal.
 */
namespace CalreTra.TcDriveManagerLib
{
	public interface ITcDM2AdvancedTuningBodeplot
    {
		object GainChartCtrl { get; }
		object PhaseChartCtrl { get; }

		void RefreshPlot( DMAdvancedTuningBodePlotModel bodeBlotModel );

		void Dispose();
	}
}
