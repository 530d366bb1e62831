using System;
using System.Drawing;
using System.Collections.Generic;
using System.Threading.Tasks;
using TwinCAT.Ads;
using CalreTra.TcDriveManagerLib;

namespace Privalix.TcDriveManager2.ScopeAdapter
{
    /// <summary>
    /// Every method here throws on call; only the properties hold values, so callers can set and
    /// read settings but cannot run, reset or export a plot through this class.
    /// </summary>
    public class BodePlotAdapter : ITcDM2BodePlot
    {
        #region Properties

        public TcDM2BodeplotMode BodeplotMode { get; set; }

        public bool MechanicResponseIncluded { get; set; }
        public bool MechanicResponseVeloTorqueGainCorrectionFactorCalculatedAutomatically { get; set; }
        public double MechanicResponseVeloTorqueGainCorrectionFactor { get; set; }

        /// <summary>
        /// Four marker slots, all the same red; a marker index beyond three has no color entry
        /// here.
        /// </summary>
        public static readonly Color[] MarkerColors = new Color[] { Color.FromArgb(239, 0, 0), Color.FromArgb(239, 0, 0), Color.FromArgb(239, 0, 0), Color.FromArgb(239, 0, 0) };
        /// <summary>
        /// Six default colors for Bode sets; a set index of six or more falls outside this array
        /// and needs wrapping or its own color.
        /// </summary>
        public static readonly Color[] BodeSetColors = new Color[] { Color.Black,           Color.FromArgb(239, 0, 0),      Color.FromArgb(102, 102, 102),  Color.FromArgb(000, 128, 000), Color.FromArgb(239, 141, 141),   Color.FromArgb(000, 000, 255) };

        public object BodeEditorCtrl { get; set; }
        // Measurement properties
        public AmsNetId TargetAbsoluteAmsNetId { get; set; }
        public uint AxisId { get; set; }
        public uint DynContainerId { get; set; }
        public bool CheckDriveLimitations { get; set; }
        public uint FrequencySteps { get; set; }
        public uint MinFrequency { get; set; }
        public uint MaxFrequency { get; set; }
        public double VelocitySignalAmplitude { get; set; }
        public double VelocityBaseAmplitude { get; set; }
        /// <summary>
        /// Getter only and never assigned in this class, so it stays null unless a derived class
        /// sets a backing value.
        /// </summary>
        public Dictionary<TcDM2BodeplotSignalGenerator, TcDM2BodeplotSignalGeneratorSettings> SignalGeneratorSettings { get; }
        public double PositionMonitoringWindow { get; set; }
        public double UserDeadTime { get; set; }
        public double MeasureTime { get; set; }
        public double SettingTime { get; set; }
        // Scope properties
        public bool AutoScale { get; set; }
        public TcDM2BodeplotTraceLevel TraceLevel { get; set; }
        public TcDM2BodeplotSignalGenerator SignalGenerator { get; set; }
        public TcDM2BodeplotVelocityAmplitudeScalingMode VelocityAmplitudeScalingMode { get; set; }
        public bool DoCheckTimeout { get; set; }
        public TcDM2BodeplotError BodePlotError { get; set; }
        #endregion

        #region Methods



        #region Public

        /// <summary>
        /// Throws instead of releasing anything, so a using block or explicit dispose on this type
        /// ends in an exception.
        /// </summary>
        public void Dispose()
        {
            throw new Exception("not implemented");
        }


        public void ResetPlot()
        {
            throw new Exception("not implemented");
        }


        public void RemoveBodeSet(int nIndex)
        {
            throw new Exception("not implemented");
        }

        public void SetBodeSetColor(int setIdx, Color color)
        {
            throw new Exception("not implemented");
        }


        public void SetDefaultBodeSetColor(Color color)
        {
            throw new Exception("not implemented");
        }


        public void SetBodeSetVisibility(int setIdx, int visibilityMode)
        {
            throw new Exception("not implemented");
        }

        public void SetDefaultBodeSetVisibility(int visibilityMode)
        {
            throw new Exception("not implemented");
        }


        public int GetBodeSetCount()
        {
            throw new Exception("not implemented");
        }


        public bool GetExcitationCurrent(out double maxCurrent, out double meanCurrent)
        {
            throw new Exception("not implemented");
        }


        public double? DetectBandwidth(int setIdx)
        {
            throw new Exception("not implemented");
        }


        public Tuple<double, double> DetectGainMargin(int setIdx)
        {
            throw new Exception("not implemented");
        }


        public Tuple<double, double> DetectPhaseMargin(int setIdx)
        {
            throw new Exception("not implemented");
        }

        public TcDM2BodePlotCharacteristics DetectCharacteristics(int setIdx)
        {
            throw new Exception("not implemented");
        }


        public int AddMarker(double fFrequency, string sName, string sTitle = "")
        {
            throw new Exception("not implemented");
        }

        public void RemoveMarker(int nIndex)
        {
            throw new Exception("not implemented");
        }


        public void SetMarkerStyle(int markerIdx, Color color, System.Drawing.Drawing2D.DashStyle lineStyle = System.Drawing.Drawing2D.DashStyle.Solid)
        {
            throw new Exception("not implemented");
        }


        public void SetMarkerVisibility(int markerIdx, int visibilityMode)
        {
            throw new Exception("not implemented");
        }


        public void AddCommentToRecordSet(int nIndex, string sComment)
        {
            throw new Exception("not implemented");
        }

        public void AddCommentToBodePlot(string sComment)
        {
            throw new Exception("not implemented");
        }


        public void Export(string sFileName)
        {
            throw new Exception("not implemented");
        }


        /// <summary>
        /// Marked async, yet it throws before any await, so the exception surfaces when the
        /// returned task is awaited, not at the call.
        /// </summary>
        public async Task<VerifyResult> StartPlot()
        {
            throw new Exception("not implemented");
        }


        public void StopPlot()
        {
            throw new Exception("not implemented");
        }


        #endregion

        #endregion
    }
}
