using System;
using System.Collections.Generic;
using System.Text;
using System.Globalization;
using System.ComponentModel;

namespace CalreTra.TcDriveManagerLib
{
    /// <summary>
    /// Autotuning output wrapper class
    /// </summary>
    public class DMAutotuningOutputWrapper
    {
        /// <summary>
        /// Init autotuning output object
        /// </summary>
        /// <param name="output">Autotuning output</param>
        public DMAutotuningOutputWrapper(AutotuningOutput output)
        {
            this.AutotuningOutput = output;
        }

        /// <summary>
        /// Autotuning Output
        /// </summary>
        public AutotuningOutput AutotuningOutput { get; private set; }

        /// <summary>
        /// Check if output is valid
        /// </summary>
        public bool IsOutputValid
        {
            // Only this property checks for null; the others throw when the output is null.
            get { return this.AutotuningOutput != null; }
        }

        /// <summary>
        /// Check if output succeeded
        /// </summary>
        public bool IsSucceeded
        {
            get { return this.AutotuningOutput.bSucceeded; }
        }

        /// <summary>
        /// Check if data is valid
        /// </summary>
        public bool IsValid
        {
            get { return this.AutotuningOutput.bValid; }
        }

        /// <summary>
        /// Get return code of process ( 16Bit hex code )
        /// </summary>
        public string ReturnCode
        {
            // Four upper case hex digits, for example 4660 gives "1234".
            get { return this.AutotuningOutput.nReturnCode.ToString("X4"); }
        }

        /// <summary>
        /// Get string of identified system
        /// </summary>
        public string IdentifiedSystem
        {
            // A value outside the MechanicModel range has no Description attribute.
            get { return DMUtil.GetDescription((MechanicModel)this.AutotuningOutput.eModel); }
        }

        /// <summary>
        /// Suggested velocity gain: Kv
        /// </summary>
        public double SuggestedKv
        {
            get { return this.AutotuningOutput.fSuggestedKv; }
        }

        /// <summary>
        /// Suggested velocity control proportional gain: Kpn
        /// </summary>
        public double SuggestedKpn
        {
            get { return this.AutotuningOutput.fSuggestedKp; }
        }

        /// <summary>
        /// Suggested velocity control time constant: Tnn
        /// </summary>
        public double SuggestedTnn
        {
            get { return this.AutotuningOutput.fSuggestedTn; }
        }

        /// <summary>
        /// Load inertia mass
        /// </summary>
        public double LoadInertiaMass
        {
            get { return this.AutotuningOutput.fLoadInertiaMass; }
        }

        /// <summary>
        /// Motor moment of inertia
        /// </summary>
        public double MotorMomentOfInertia
        {
            get { return this.AutotuningOutput.fMotorMomentOfInertia; }
        }

        /// <summary>
        /// Gain margin frequency at 0db
        /// </summary>
        public double GainMarginFrequency
        {
            get { return this.AutotuningOutput.fGainMarginFrequency; }
        }

        /// <summary>
        /// Phase margin frequency at 0db
        /// </summary>
        public double PhaseMarginFrequency
        {
            get { return this.AutotuningOutput.fPhaseMarginFrequency; }
        }

        /// <summary>
        /// Current control bandwith
        /// </summary>
        public double Bandwidth
        {
            get { return this.AutotuningOutput.fBandwidth; }
        }

        /// <summary>
        /// Suggested filter configuration
        /// </summary>
        public List<DMAutotuningFilterWrapper> Filters
        {
            get
            {
                // Null instead of an empty list when the first slot is null.
                List<DMAutotuningFilterWrapper> result = null;

                // Expects aFilterParameters to have at least eight entries unless a null entry
                // comes first; a null array throws.
                for (int i = 0; i < 8; i++)
                {
                    // get entry is the current filter is not null
                    if (this.AutotuningOutput.aFilterParameters[i] == null)
                        break;

                    if (result == null)
                        result = new List<DMAutotuningFilterWrapper>();

                    result.Add(new DMAutotuningFilterWrapper(this.AutotuningOutput.aFilterParameters[i]));
                }

                return result;
            }
        }

        /// <summary>
        /// Bode plot calculated response
        /// </summary>
        public DMAutotuningBodePlotFrequencyResponseWrapper CalculatedBodeResponse
        {
            get
            {
                var result = new DMAutotuningBodePlotFrequencyResponseWrapper();
                // Throws when aBodeResultValues is null; the list is a copy but the items are
                // shared.
                result.FrequencyResponse = new List<BodeResultValue>(this.AutotuningOutput.aBodeResultValues);

                return result;
            }
        }

        /// <summary>
        /// Get String representation of result
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            StringBuilder sbTemp = new StringBuilder();

            sbTemp.AppendLine("IsOutputValid;" + this.IsOutputValid.ToString(CultureInfo.InvariantCulture));
            // The other fields are printed only when the output is not null, since their getters
            // would throw.
            if (this.IsOutputValid == true)
            {
                sbTemp.AppendLine("IsSucceeded;"            + this.IsSucceeded.ToString(CultureInfo.InvariantCulture));
                sbTemp.AppendLine("IsValid;"                + this.IsValid.ToString(CultureInfo.InvariantCulture));
                sbTemp.AppendLine("ReturnCode;"             + this.ReturnCode.ToString(CultureInfo.InvariantCulture));
                sbTemp.AppendLine("IdentifiedSystem;"       + this.IdentifiedSystem.ToString(CultureInfo.InvariantCulture));
                sbTemp.AppendLine("SuggestedKv;"            + this.SuggestedKv.ToString(CultureInfo.InvariantCulture));
                sbTemp.AppendLine("SuggestedKpn;"           + this.SuggestedKpn.ToString(CultureInfo.InvariantCulture));
                sbTemp.AppendLine("SuggestedTnn;"           + this.SuggestedTnn.ToString(CultureInfo.InvariantCulture));
                sbTemp.AppendLine("LoadInertiaMass;"        + this.LoadInertiaMass.ToString(CultureInfo.InvariantCulture));
                sbTemp.AppendLine("MotorMomentOfInertia;"   + this.MotorMomentOfInertia.ToString(CultureInfo.InvariantCulture));
                sbTemp.AppendLine("GainMarginFrequency;"    + this.GainMarginFrequency.ToString(CultureInfo.InvariantCulture));
                sbTemp.AppendLine("PhaseMarginFrequency;"   + this.PhaseMarginFrequency.ToString(CultureInfo.InvariantCulture));
                sbTemp.AppendLine("Bandwidth;"              + this.Bandwidth.ToString(CultureInfo.InvariantCulture));

                // Each access to Filters builds a new list, so this loop builds it again for every
                // use.
                if (this.Filters?.Count > 0)
                {
                    for (int i = 0; i < this.Filters.Count; i++)
                    {
                        if (Filters[i] != null)
                        {
                            sbTemp.AppendLine("Filter " + i.ToString() + " - Type ... "      + Filters[i].Type.ToString());
                            sbTemp.AppendLine("Filter " + i.ToString() + " - IsUserDefined ... "    + Filters[i].IsUsedDefined.ToString());
                            sbTemp.AppendLine("Filter " + i.ToString() + " - HighpassDamping ... "   + Filters[i].HighpassDamping.ToString(CultureInfo.InvariantCulture));
                            sbTemp.AppendLine("Filter " + i.ToString() + " - HighpassFrequency ... " + Filters[i].HighpassFrequency.ToString(CultureInfo.InvariantCulture));
                            sbTemp.AppendLine("Filter " + i.ToString() + " - LowpassDamping ... "    + Filters[i].LowpassDamping.ToString(CultureInfo.InvariantCulture));
                            sbTemp.AppendLine("Filter " + i.ToString() + " - LowpassFrequency ... "  + Filters[i].LowpassFrequency.ToString(CultureInfo.InvariantCulture));
                        }
                    }
                }
            }

            return sbTemp.ToString();
        }

        #region HelperEnums

        /// <summary>
        /// Mechanic model
        /// </summary>
        private enum MechanicModel : int
        {
            /// <summary>
            /// Unknown system
            /// </summary>
            [Description("Unkown system")]
            UnknownSystem = 0,

            /// <summary>
            /// One mass system
            /// </summary>
            [Description("One mass system")]
            OneMassSystem = 1,

            /// <summary>
            /// Two mass system
            /// </summary>
            [Description("Two mass system")]
            TwoMassSystem = 2,

            /// <summary>
            /// Three mass system
            /// </summary>
            [Description("Three mass system")]
            ThreeMassSystem = 3,

            /// <summary>
            /// Multi mass system
            /// </summary>
            [Description("Multi mass system")]
            MultiMassSystem = 4
        }

        #endregion
    }
}
