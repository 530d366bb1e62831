/*
 * Drives two scatter charts that form a Bode plot: gain in dB and phase in degrees, both against
 * frequency in Hz. The constructor gives each chart one axes set. RefreshPlot rebuilds both charts
 * from scratch: it resets them and re-adds axes with whole-number frequency labels. When a model
 * is supplied, it plots its frequency-response points and fits the ranges, then redraws both
 * charts. With a null model the charts show empty axes.
 */
using CalreTra.TcDriveManagerLib;
using CalreTra.TcDriveManagerUI.Helper;
using Privalix.TcDriveUICommon.ViewModels;
using System;
using System.Linq;
using System.Windows.Media;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    public class BodePlotViewModel : ObservableObject
    {
        public BodePlotViewModel()
        {
            gainVM.AddAxes(0, "Frequency [Hz]", "Magnitude [dB]", null, null);
            phaseVM.AddAxes(0, "Frequency [Hz]", "Phase [°]", null, null);
        }

        private ScatterViewModel gainVM = new ScatterViewModel();
        public ScatterViewModel GainVM { get { return this.gainVM; } }

        private ScatterViewModel phaseVM = new ScatterViewModel();
        public ScatterViewModel PhaseVM { get { return this.phaseVM; } }

        public void RefreshPlot(DMAdvancedTuningBodePlotModel bodeBlotModel)
        {
            try
            {
                // Both charts are reset and their axes re-added before plotting, because the
                // series and ranges below all address axes index 0.
                gainVM.Reset();
                phaseVM.Reset();
                AxesViewModel axesGain = gainVM.AddAxes(0, "Frequency [Hz]", "Magnitude [dB]", null, null);
                axesGain.XAxis.ValueFormat = "F0";
                AxesViewModel axesPhase = phaseVM.AddAxes(0, "Frequency [Hz]", "Phase [°]", null, null);
                axesPhase.XAxis.ValueFormat = "F0";

                if (bodeBlotModel != null)
                {
                    // Max and Min throw InvalidOperationException on an empty FrequencyReponse;
                    // the catch rethrows it, so RefreshView is then never reached.
                    double[] xAxisValues = bodeBlotModel.FrequencyReponse.Select(o => o.Frequency).ToArray();
                    double[] yvalues = bodeBlotModel.FrequencyReponse.Select(o => o.Gain).ToArray();
                    double[] phases = bodeBlotModel.FrequencyReponse.Select(o => o.Phase).ToArray();

                    // The x range always reaches at least 10000 Hz. A highest frequency of 2500
                    // gives 10000; a highest of 20000 gives 20000. The lower x bound is fixed at
                    // 1.
                    double xMaxChart = Math.Max(xAxisValues.Max(), 10000);

                    // gain
                    SeriesViewModel lineAxesGain = gainVM.AddSeries("gain", xAxisValues, yvalues, 0, Brushes.Red);
                    lineAxesGain.IsLegendVisible = false;
                    double yMin = yvalues.Min();
                    double yMax = yvalues.Max();
                    var yLimits = MotorPlot.calcAxisLimits(yMin, yMax);
                    // Tick spacing is the limit span divided by the third tuple element. For
                    // example, limits -40 and 20 with a third element of 6 give a tick every 10
                    // dB.
                    axesGain.YAxis.Interval = Math.Abs(yLimits.Item2 - yLimits.Item1) / yLimits.Item3;
                    gainVM.SetCartesianXYRange(0, 1, xMaxChart, yLimits.Item1, yLimits.Item2);

                    // phase
                    double yMinp = Math.Min(phases.Min(), -180);
                    double yMaxp = Math.Max(phases.Max(), 180);
                    SeriesViewModel lineAxesPhase = phaseVM.AddSeries("phase", xAxisValues, phases, 0, Brushes.Red);
                    lineAxesPhase.IsLegendVisible = false;
                    var yLimitsp = MotorPlot.calcAxisLimits(yMinp, yMaxp);
                    axesPhase.YAxis.Interval = Math.Abs(yLimitsp.Item2 - yLimitsp.Item1) / yLimitsp.Item3;
                    phaseVM.SetCartesianXYRange(0, 1, xMaxChart, yLimitsp.Item1, yLimitsp.Item2);
                }

                gainVM.RefreshView();
                phaseVM.RefreshView();

            }
            catch
            {
                throw;
            }
        }
    }
}
