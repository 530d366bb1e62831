using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace CalreTra.TcDriveManagerLib
{
    /// <summary>
    /// Provides interface to a TwinCAT DM2 Bode plot control
    /// </summary>
    public interface ITcDM2BodePlot
    {
        /// <summary>
        /// return underlying bode editor control
        /// </summary>
        System.Object BodeEditorCtrl { get; }

        /// <summary>
        /// Gets or sets the TargetAbsoluteAmsNetId and port number.
        /// </summary>
        /// <value>
        /// The TargetAbsoluteAmsNetId and port number.
        /// </value>
        TwinCAT.Ads.AmsNetId TargetAbsoluteAmsNetId { get; set; }

        /// <summary>
        /// Gets or sets the axis Id (NCToPLC task number).
        /// </summary>
        /// <value>
        /// The axis Id.
        /// </value>
        UInt32 AxisId { get; set; }

        /// <summary>
        /// Gets or sets the dynamic container Id.
        /// </summary>
        /// <value>
        /// The dynamic container Id.
        /// </value>
        UInt32 DynContainerId { get; set; }

        /// <summary>
        /// Gets or sets if the device limitations need to be considered.
        /// </summary>
        /// <value>
        /// The check drive limitations.
        /// </value>
        bool CheckDriveLimitations { get; set; }

        /// <summary>
        /// Gets or sets the signal generator.
        /// </summary>
        /// <value>
        /// The Bode plot signal generator.
        /// </value>
        TcDM2BodeplotSignalGenerator SignalGenerator { get; set; }

        /// <summary>
        /// Gets the settings of signal generator.
        /// </summary>
        Dictionary<TcDM2BodeplotSignalGenerator, TcDM2BodeplotSignalGeneratorSettings> SignalGeneratorSettings { get; }

        /// <summary>
        /// Gets or sets the velocity amplitude scaling mode.
        /// </summary>
        /// <value>
        /// The Bode plot test velocity amplitude scaling mode.
        /// </value>
        TcDM2BodeplotVelocityAmplitudeScalingMode VelocityAmplitudeScalingMode { get; set; }

        /// <summary>
        /// Gets or sets the frequency steps.
        /// </summary>
        /// <value>
        /// The frequency steps (1 means exact Bode image with dense frequency;
        /// 4 for medium measuring speed; 5 for short Bode Test time; 10 for super fast Bode Test).
        /// </value>
        uint FrequencySteps { get; set; }

        /// <summary>
        /// Gets or sets the minimum frequency.
        /// </summary>
        /// <value>
        /// The Bode Plot minimum frequency.
        /// </value>
        uint MinFrequency { get; set; }

        /// <summary>
        /// Gets or sets the maximum frequency.
        /// </summary>
        /// <value>
        /// The Bode Plot maximum frequency.
        /// </value>
        uint MaxFrequency { get; set; }

        /// <summary>
        /// the amplitude of signal for test(current mode it's torque, velocity mode)
        /// e.g for velocity mode: Velocity signal amplitude + central base amplitude < 100%MotorSpeed \n
        /// </summary>
        double VelocitySignalAmplitude { get; set; }

        /// <summary>
        /// The base velocity (factory setting is 50 percentage of %MotorSpeed)for Bode measurements
        /// e.g for velocity mode: Velocity signal amplitude + central base amplitude < 100%MotorSpeed\n
        /// </summary>
        double VelocityBaseAmplitude { get; set; }

        /// <summary>
        /// Actual position window for overflow status in position control loops
        /// e.g position controller
        /// </summary>
        double PositionMonitoringWindow { get; set; }

        /// <summary>
        /// the total dead time of your motion system, [ms] unit \n
        /// sum of sensors delay, algorithm delay, noises filtering, module waiting time, motor torque build-up delay, et.al. dead time. \n
        /// dead time have highly affection on phase margin, and it is required for phase margin correction
        /// </summary>
        double UserDeadTime { get; set; }

        /// <summary>
        /// the measure time under specific frequency \n
        /// it's recommended to give at least 200ms
        /// </summary>
        double MeasureTime { get; set; }

        /// <summary>
        /// the settling time under specific frequency. It is the time required for current operation system to settling, e.g 100ms
        /// </summary>
        double SettingTime { get; set; }


        /// <summary>
        /// enable the auto scale function or not
        /// </summary>
        bool AutoScale { get; set; }

        /// <summary>
        /// Bode plot Trace Level, it specify which type of debug trace files would be generated in during measuring. 
        /// </summary>
        TcDM2BodeplotTraceLevel TraceLevel { get; set; }

        /// <summary>
        /// BodePlot Test mode
        /// </summary>
        TcDM2BodeplotMode BodeplotMode { get; set; }

        /// <summary>
        /// status flag, Mechanic Transmission Response Measurement included to the Bode plot measurement or not
        /// </summary>
        bool MechanicResponseIncluded { get; }

        /// <summary>
        /// Sets the drive manager to calculate automatically the correction factor for mechanic response.
        /// If true, this factor will be calulated by drive manager by adding the vel loop Kp to the factor from the live motor.
        /// If false, the correction factor can be read from MechanicResponseVeloTorqueGainCorrectionFactor
        /// </summary>
        /// <value>
        /// The correction factor will be calculated automatically by drive.
        /// </value>
        bool MechanicResponseVeloTorqueGainCorrectionFactorCalculatedAutomatically { get; set; }

        /// <summary>
        /// Correction factor of mechanic response,[dB] unit, default = 35dB
        /// </summary>
        double MechanicResponseVeloTorqueGainCorrectionFactor { get; set; }

        /// <summary>
        /// BodePlot has timeout check or not
        /// </summary>
        bool DoCheckTimeout { get; set; }

        /// <summary>
        /// Err status code from the underlying Bodeplot, and the esplanation of error code can be found in TcDriveBaseHMC.dll/BodeplotError
        /// </summary>
        TcDM2BodeplotError BodePlotError { get; set; }


        /// <summary>
        /// get record set count
        /// </summary>
        /// <returns></returns>
        int GetBodeSetCount();

        /// <summary>
        /// add marker for the bode plot
        /// </summary>
        /// <param name="fFrequency">Frequency for the marker</param>
        /// <param name="sName">Name for the marker</param>
        /// <param name="sTitle">Title for the marker</param>
        /// <returns></returns>
        int AddMarker(double fFrequency, string sName, string sTitle = "");

        /// <summary>
        /// set marker style
        /// </summary>
        /// <param name="markerIdx"></param>
        /// <param name="color"></param>
        /// <param name="lineStyle"></param>
        void SetMarkerStyle(int markerIdx, Color color, DashStyle lineStyle = DashStyle.Solid);

        /// <summary>
        /// set the default record set color
        /// </summary>
        /// <param name="color">color of record set</param>
        void SetDefaultBodeSetColor(Color color);

        /// <summary>
        /// set the record set color
        /// </summary>
        /// <param name="setIdx">The index of record set </param>
        /// <param name="color">color of record set</param>
        void SetBodeSetColor(int setIdx, Color color);

        /// <summary>
        /// set visibility of a record set
        /// </summary>
        /// <param name="setIdx">The index of record set </param>
        /// <param name="visibilityMode">Visibility mode of record set</param>
        void SetBodeSetVisibility(int setIdx, int visibilityMode);

        /// <summary>
        /// set the default visibility mode for all records set in view
        /// default is SET_VISIBLE 
        /// </summary>
        /// <param name="visibilityMode">visibility mode of record set</param>
        void SetDefaultBodeSetVisibility(int visibilityMode);

        /// <summary>
        /// Compute the absolute Excitation current from Bode result containing excitation current(tl) result and actual speed(nml)
        /// </summary>
        /// <param name="maxCurrent"></param>
        /// <param name="meanCurrent"></param>
        /// <returns></returns>
        bool GetExcitationCurrent(out double maxCurrent, out double meanCurrent);

        /// <summary>
        /// Compute bandwidth of the Bode result at the index setIdx.
        /// </summary>
        /// <param name="setIdx"></param>
        /// <returns></returns>
        double? DetectBandwidth(int setIdx);

        /// <summary>
        /// Compute gain index of gain margin, and compute the gain margin.
        /// </summary>
        /// <param name="setIdx">record index</param>
        /// <returns>Item1:gain margin Item2:phase of gain margin</returns>
        Tuple<double, double> DetectGainMargin(int setIdx);

        /// <summary>
        /// Compute gain index of phase margin, and compute the phase margin.
        /// </summary>
        /// <param name="setIdx">record index</param>
        /// <returns>Item1:phase margin Item2:gain of phase margin</returns>
        Tuple<double, double> DetectPhaseMargin(int setIdx);

        /// <summary>
        /// Bode plot dection of characteristic parameters:bandwidth,gain margin and phase margin.
        /// </summary>
        /// <param name="setIdx"></param>
        /// <returns></returns>
        TcDM2BodePlotCharacteristics DetectCharacteristics(int setIdx);

        /// <summary>
        /// remove the marker by index
        /// </summary>
        /// <param name="nIndex"></param>
        void RemoveMarker(int nIndex);

        /// <summary>
        /// Set the visibility of a marker
        /// </summary>
        /// <param name="markerIdx"></param>
        /// <param name="visibilityMode"></param>
        void SetMarkerVisibility(int markerIdx, int visibilityMode);

        /// <summary>
        /// remove the reocrd set by index
        /// </summary>
        /// <param name="nIndex"></param>
        void RemoveBodeSet(int nIndex);

        /// <summary>
        /// add comment to a record set
        /// </summary>
        /// <param name="nIndex"></param>
        /// <param name="sComment"></param>
        void AddCommentToRecordSet(int nIndex, string sComment);

        /// <summary>
        /// add comment to the bode plot
        /// </summary>
        /// <param name="sComment"></param>
        void AddCommentToBodePlot(string sComment);

        /// <summary>
        /// Export the bode plot to .tcbodeGroup file
        /// </summary>
        /// <param name="sFileName"></param>
        void Export(string sFileName);

        /// <summary>
        /// Refshes the bodeplot with all available record sets
        /// </summary>
        void ResetPlot();

        /// <summary>
        /// Start Bodeplot in asynchronous way, user have to pass some call-back function for notification, generally callbacked when the underlying bode plot is finished.
        /// </summary>
        System.Threading.Tasks.Task<VerifyResult> StartPlot();

        /// <summary>
        /// stop bode plot measurement
        /// </summary>
        void StopPlot();

        /// <summary>
        /// Releases underlying chart and all resources
        /// </summary>
        void Dispose();
    }
}
