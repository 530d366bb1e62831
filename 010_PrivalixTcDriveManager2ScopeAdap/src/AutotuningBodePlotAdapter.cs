using System;
using System.Drawing.Drawing2D;
using TwinCAT.Ads;
using CalreTra.TcDriveManagerLib;

namespace Privalix.TcDriveManager2.ScopeAdapter
{
    /// <summary>
    /// Inherits the throwing members of the base class and adds its own, so this type cannot be
    /// used as a working plot yet.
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


        /// <summary>
        /// The constructor itself throws, so no instance of this type can be created.
        /// </summary>
        public AutotuningBodePlotAdapter()
        {
            throw new Exception("not implemented");
        }


        #region Public


        public DMAutotuningBodePlotFrequencyResponseWrapper GetAutotuningBodePlotFrequencyResponseWrapper()
        {
            throw new Exception("not implemented");
        }

        public void SetBodeRecordSet(DMAutotuningBodePlotFrequencyResponseWrapper frequencyResponse, string sName = "")
        {
            throw new Exception("not implemented");
        }

        public void AddFilterSet(DMAutotuningOutputWrapper outputWrapper)
        {
            throw new Exception("not implemented");
        }


        #endregion

        #endregion
    }
}
