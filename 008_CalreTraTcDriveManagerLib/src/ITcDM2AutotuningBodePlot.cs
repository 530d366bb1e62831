/*
 * Extends ITcDM2BodePlot with auto-adjustment settings for velocity amplitudes and a current
 * threshold, plus reading the frequency response and adding record and filter sets; the record
 * set's name argument is optional.
 */
namespace CalreTra.TcDriveManagerLib
{
	public interface ITcDM2AutotuningBodePlot : ITcDM2BodePlot
	{
		bool IsAutoAdjustmentVelocityAmplitude { get; set; }
		double AutoAdjustmentVelocityBaseAmplitudeMaxValue { get; set; }
		double AutoAdjustmentVelocitySignalAmplitudeMaxValue { get; set; }
		double AutoAdjustmentMaxCurrentThreshold { get; set; }

		DMAutotuningBodePlotFrequencyResponseWrapper GetAutotuningBodePlotFrequencyResponseWrapper();
		void SetBodeRecordSet( DMAutotuningBodePlotFrequencyResponseWrapper frequencyResponse, string sName = "" );
		void AddFilterSet( DMAutotuningOutputWrapper outputWrapper );
	}
}
