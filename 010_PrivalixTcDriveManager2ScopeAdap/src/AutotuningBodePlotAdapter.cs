using System;
using System.Linq;
using System.Drawing.Drawing2D;
using TwinCAT.Ads;
using CalreTra.TcDriveManagerLib;

namespace Privalix.TcDriveManager2.ScopeAdapter
{
    /// <summary>
    /// The Bode plot of autotuning: a frequency response handed in by the tuning becomes a record
    /// set, and the filtered response of an autotuning output another one.
    /// </summary>
    public class AutotuningBodePlotAdapter : BodePlotAdapter, ITcDM2AutotuningBodePlot
    {
        #region Properties

        /// <summary>
        /// The three values below are only stored; nothing in this class reads them.
        /// </summary>
        public bool IsAutoAdjustmentVelocityAmplitude { get; set; }

        public double AutoAdjustmentVelocityBaseAmplitudeMaxValue { get; set; }

        public double AutoAdjustmentVelocitySignalAmplitudeMaxValue { get; set; }
        public double AutoAdjustmentMaxCurrentThreshold { get; set; }


        #endregion

        #region Methods


        public AutotuningBodePlotAdapter()
        {
        }


        #region Public


        /// <summary>A copy of the frequency response of the last record set (an empty one without sets).</summary>
        public DMAutotuningBodePlotFrequencyResponseWrapper GetAutotuningBodePlotFrequencyResponseWrapper()
        {
            return sets.Count > 0 ? (DMAutotuningBodePlotFrequencyResponseWrapper)sets[sets.Count - 1].Response.Clone() : new DMAutotuningBodePlotFrequencyResponseWrapper();
        }

        public void SetBodeRecordSet(DMAutotuningBodePlotFrequencyResponseWrapper frequencyResponse, string sName = "")
        {
            AddBodeSet((DMAutotuningBodePlotFrequencyResponseWrapper)frequencyResponse.Clone(), sName);
        }

        /// <summary>The Bode result of a valid autotuning output (with its filters) as a record set.</summary>
        public void AddFilterSet(DMAutotuningOutputWrapper outputWrapper)
        {
            if (outputWrapper?.IsOutputValid == true && outputWrapper.AutotuningOutput.aBodeResultValues?.Count > 0)
                AddBodeSet(new DMAutotuningBodePlotFrequencyResponseWrapper { FrequencyResponse = outputWrapper.AutotuningOutput.aBodeResultValues.ToList() }, "Filter");
        }


        #endregion

        #endregion
    }
}
