using System;
using System.Globalization;
using System.Text;

namespace CalreTra.TcDriveManagerLib
{
    /// <summary>
    /// Wrapper class for autotuning input parameters
    ///
	/// This class is a simple data container class for input parameters.
    /// This class is not used for the autotuning itself.
    /// It is used to debug input parameters for the autotuning
    /// </summary>
    public class DMAutotuningInputWrapper : ICloneable
    {
        /// <summary>
        /// Initialize new autotuning input
        /// </summary>
        public DMAutotuningInputWrapper()
        {
            // Eight filter slots, all null until SetFilter fills them; the output wrapper reads
            // the same count of eight.
            this.Filter = new FilterParameters[8];
        }

        /// <summary>
        /// Velocity control gain: Kv
        /// </summary>
        public double Kv { get; set; }

        /// <summary>
        /// Velocity control proportional gain: Kpn
        /// </summary>
        public double Kpn { get; set; }

        /// <summary>
        /// Velocity control time constant: Tnn
        /// </summary>
        public double Tnn { get; set; }

        /// <summary>
        /// Current control proportional gain: Kpi
        /// </summary>
        public double Kpi { get; set; }

        /// <summary>
        /// Current control integral gain: Tni
        /// </summary>
        public double Tni { get; set; }

        /// <summary>
        /// Current actual value filter time constant: Td
        /// </summary>
        public double Td { get; set; }

        /// <summary>
        /// Sampling time of the cyclic drive interface: TdIsr
        /// </summary>
        public double TdIsr { get; set; }

        /// <summary>
        /// Motor winding terminal-terminal inductance: L_ph_ph
        /// </summary>
        public double L_ph_ph { get; set; }

        /// <summary>
        /// Motor winding terminal-terminal resistance: R_ph_ph
        /// </summary>
        public double R_ph_ph { get; set; }

        /// <summary>
        /// Motor current control time constant: Te
        /// The Te parameter is adjustable in the in the application but only read only parameter here.
        /// Calculation see TcMotor help: To-be adjusted value for the electrical time constant is Te = L_ph_ph/2.8 s / (0.5*R_ph_ph) s
        /// </summary>
        public double Te
        {
            get
            {
                // Returns 0 instead of dividing by zero when no resistance is set.
                if (this.R_ph_ph == 0)
                    return 0;

                // Example: L_ph_ph 0.0056 and R_ph_ph 2.0 give (0.0056 / 2.8) / 1.0 = 0.002.
                return ((this.L_ph_ph / 2.8) / (this.R_ph_ph / 2.0));
            }
        }

        /// <summary>
        /// Motor torque constant: Kt
        /// </summary>
        public double Kt { get; set; }

        /// <summary>
        /// Motor moment of inertia: Jm
        /// </summary>
        public double MotorMomentInertia { get; set; }

        /// <summary>
        /// Bandwidth of the motor feedback speed filter
        /// </summary>
        public double SpeedFilterBandwidth { get; set; }

        /// <summary>
        /// Load moment of inertia: Jl
        /// </summary>
        public double LoadMomentInertia { get; set; }

        /// <summary>
        /// Disturbance torque observer: Active
        /// </summary>
        public bool VeloCtrlObserverActive { get; set; }

        /// <summary>
        /// Disturbance torque observer: Correction factor
        /// </summary>
        public double VeloCtrlObserverCorrectionFactor { get; set; }

        /// <summary>
        /// Disturbance torque observer: Damping
        /// </summary>
        public double VeloCtrlObserverDamping { get; set; }

        /// <summary>
        /// Disturbance torque observer: Highpass time constant
        /// </summary>
        public double VeloCtrlObserverHighpassTimeConstant { get; set; }

        /// <summary>
        /// Disturbance torque observer: Bandwidth
        /// </summary>
        public double VeloCtrlObserverBandwith { get; set; }

        /// <summary>
        /// Cycle time of cyclic interface
        /// </summary>
        public double CycleTime { get; set; }

        /// <summary>
        /// Mechanic calculation: Include the real value filters
        /// </summary>
        public bool MechanicInFrequencyResponseIncluded { get; set; }

        /// <summary>
        /// Mechanic calculation: Gain correction
        /// </summary>
        public double MechanicFrequencyResponseVeloTorqueGainCorrection { get; set; }

        /// <summary>
        /// Filter configuration
        /// </summary>
        public FilterParameters[] Filter { get; private set; }


        /// <summary>
        /// Set filter configuration at filter index
        /// </summary>
        /// <param name="idx">filter index</param>
        /// <param name="DriveManagerFilterType">filter type</param>
        /// <param name="fLowPassFreq">Lowpass filter frequency in Hz</param>
        /// <param name="fLowPassDamping">Lowpass filter damping</param>
        /// <param name="fHighPassFreq">Highpass filter frequency in Hz</param>
        /// <param name="fHighPassDamping">Highpass filter damping</param>
        public void SetFilter(int idx, ControllerFilterType DriveManagerFilterType, double fLowPassFreq, double fLowPassDamping, double fHighPassFreq, double fHighPassDamping)
        {
            // An index at or above the length is ignored without error; a negative index passes
            // this check and the array access then throws.
            if (idx < this.Filter?.Length)
            {
                // A ControllerFilterType with no case falls back to NoFilter.
                FilterType eTmpFilterType = FilterType.NoFilter;

                switch (DriveManagerFilterType)
                {
                    case ControllerFilterType.NoFilter:
                        eTmpFilterType = FilterType.NoFilter;
                        break;
                    case ControllerFilterType.Notch:
                        eTmpFilterType = FilterType.Notch;
                        break;
                    case ControllerFilterType.PhaseCorrection1stOrder:
                        eTmpFilterType = FilterType.PhaseCorrection1stOrder;
                        break;
                    case ControllerFilterType.PhaseCorrection2ndOrder:
                        eTmpFilterType = FilterType.PhaseCorrection2ndOrder;
                        break;
                    case ControllerFilterType.LowPass1stOrder:
                        eTmpFilterType = FilterType.LowPass1stOrder;
                        break;
                    case ControllerFilterType.LowPass2ndOrder:
                        eTmpFilterType = FilterType.LowPass2ndOrder;
                        break;
                    default:
                        break;
                }

                // Replaces the slot with a new object, so a FilterParameters shared with an
                // earlier clone is left unchanged.
                Filter[idx] = new FilterParameters();
                Filter[idx].eType = eTmpFilterType;
                Filter[idx].fLowpassFrequency = fLowPassFreq;
                Filter[idx].fLowpassDamping = fLowPassDamping;
                Filter[idx].fHighpassFrequency = fHighPassFreq;
                Filter[idx].fHighpassDamping = fHighPassDamping;
                // True for every type whose enum value is not zero.
                Filter[idx].bIsUserDefined = Convert.ToBoolean((uint)Filter[idx].eType);
            }
        }

        /// <summary>
        /// Get the whole filter configuration
        /// </summary>
        /// <returns></returns>
        public DMAutotuningFilterWrapper[] GetFilter()
        {
            DMAutotuningFilterWrapper[] result = null;

            // Keeps the slot indexes, so empty slots come back as null entries and not as a
            // shorter array.
            if (this.Filter != null && this.Filter.Length > 0)
            {
                result = new DMAutotuningFilterWrapper[this.Filter.Length];

                for (int i = 0; i < result.Length; i++)
                {
                    if (Filter[i] != null)
                        result[i] = new DMAutotuningFilterWrapper(Filter[i]);
                }
            }

            return result;
        }

        /// <summary>
        /// Get String representation of result
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            StringBuilder sbTemp = new StringBuilder();

            sbTemp.AppendLine("Kv;"   + this.Kv.ToString(CultureInfo.InvariantCulture));
            sbTemp.AppendLine("Kpn;"  + this.Kpn.ToString(CultureInfo.InvariantCulture));
            sbTemp.AppendLine("Tnn;"  + this.Tnn.ToString(CultureInfo.InvariantCulture));
            sbTemp.AppendLine("Kpi;"  + this.Kpi.ToString(CultureInfo.InvariantCulture));
            sbTemp.AppendLine("Tni;"  + this.Tni.ToString(CultureInfo.InvariantCulture));
            sbTemp.AppendLine("Td;"   + this.Td.ToString(CultureInfo.InvariantCulture));
            sbTemp.AppendLine("TdIsr;"   + this.TdIsr.ToString(CultureInfo.InvariantCulture));
            sbTemp.AppendLine("L_ph_ph;" + this.L_ph_ph.ToString(CultureInfo.InvariantCulture));
            sbTemp.AppendLine("R_ph_ph;" + this.R_ph_ph.ToString(CultureInfo.InvariantCulture));
            sbTemp.AppendLine("Te;" + this.Te.ToString(CultureInfo.InvariantCulture));
            sbTemp.AppendLine("Kt;" + this.Kt.ToString(CultureInfo.InvariantCulture));
            sbTemp.AppendLine("Jm;"   + this.MotorMomentInertia.ToString(CultureInfo.InvariantCulture));
            sbTemp.AppendLine("Jl;"   + this.LoadMomentInertia.ToString(CultureInfo.InvariantCulture));
            // Booleans are written as fixed True and False text, whatever the culture.
            sbTemp.AppendLine("ObsActive;"   + (this.VeloCtrlObserverActive == true ? "True" : "False"));
            sbTemp.AppendLine("ObsCorrFactor;"  + this.VeloCtrlObserverCorrectionFactor.ToString(CultureInfo.InvariantCulture));
            sbTemp.AppendLine("ObsDamping;"  + this.VeloCtrlObserverDamping.ToString(CultureInfo.InvariantCulture));
            sbTemp.AppendLine("ObsBandwidth;"  + this.VeloCtrlObserverBandwith.ToString(CultureInfo.InvariantCulture));
            sbTemp.AppendLine("ObsHPT;"   + this.VeloCtrlObserverHighpassTimeConstant.ToString(CultureInfo.InvariantCulture));
            sbTemp.AppendLine("CycleTime;" + this.CycleTime.ToString(CultureInfo.InvariantCulture));
            sbTemp.AppendLine("MechanicInFrequencyResponseIncluded;"  + (this.MechanicInFrequencyResponseIncluded == true ? "True" : "False"));
            sbTemp.AppendLine("MechanicFrequencyResponseVeloTorqueGainCorrection;"  + this.MechanicFrequencyResponseVeloTorqueGainCorrection.ToString(CultureInfo.InvariantCulture));

            if (this.Filter != null && this.Filter.Length > 0)
            {
                for (int i = 0; i < this.Filter.Length; i++)
                {
                    // Empty slots are skipped, but the printed index stays the slot index.
                    if (Filter[i] != null)
                    {
                        sbTemp.AppendLine("Filter " + i.ToString() + " - Type ... "      + this.Filter[i].eType.ToString());
                        sbTemp.AppendLine("Filter " + i.ToString() + " - IsUserDefined ... "    + Filter[i].bIsUserDefined.ToString());
                        sbTemp.AppendLine("Filter " + i.ToString() + " - HighpassDamping ... "   + Filter[i].fHighpassDamping.ToString(CultureInfo.InvariantCulture));
                        sbTemp.AppendLine("Filter " + i.ToString() + " - HighpassFrequency ... " + Filter[i].fHighpassFrequency.ToString(CultureInfo.InvariantCulture));
                        sbTemp.AppendLine("Filter " + i.ToString() + " - LowpassDamping ... "    + Filter[i].fLowpassDamping.ToString(CultureInfo.InvariantCulture));
                        sbTemp.AppendLine("Filter " + i.ToString() + " - LowpassFrequency ... "  + Filter[i].fLowpassFrequency.ToString(CultureInfo.InvariantCulture));
                    }
                }
            }

            return sbTemp.ToString();
        }

        /// <summary>
        /// Shadow Clone method of this object
        /// </summary>
        /// <returns>New DMAutotuningInputWrapper object</returns>
        public object Clone()
        {
            var tmp = (DMAutotuningInputWrapper)this.MemberwiseClone();
            // The array is new, but the FilterParameters objects in it are shared with the
            // original, so editing a field through one shows in both.
            tmp.Filter = new FilterParameters[this.Filter.Length];

            for (int i = 0; i < this.Filter.Length; i++)
                tmp.Filter[i] = this.Filter[i];

            return tmp;
        }
    }
}
