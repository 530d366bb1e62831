/*
 * Collects the settings for a drive controller autotuning run, turns them into TcAutotuning inputs
 * and runs it. Calc first builds an AutotuningInput from AutotuningInputWrapper and the measured
 * frequency response. It then creates TcAutotuning from the mode, the filter and inertia switches,
 * the accuracy and the thresholds of the selected load category, passes the limits through
 * InitLimits, and calls Call only after Configure accepts the input. Missing input or a failed
 * Configure makes Calc return null. ToString writes the settings as name;value lines, and Clone
 * gives a copy whose stability table and both input wrappers are separate from the original's.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Tracing;
using System.Globalization;
using System.Linq;
using System.Text;


namespace CalreTra.TcDriveManagerLib
{
    /// <summary>
    /// Holds the tuning settings as plain auto-properties with no checks on assignment, so a value
    /// first reaches TcAutotuning when Calc runs.
    /// </summary>
    public class DMAutotuningWrapper : ICloneable
    {
        /// <summary>
        /// Calc casts this enum to AutotuningMode by numeric value (KpAndTn 0, KpOnly 1,
        /// FilterBased 2), so renumbering a member changes which AutotuningMode it becomes.
        /// </summary>
        public enum AutotuningTuningMode
        {
            [Description("Kp and Tn")]
            KpAndTn=0,
            [Description("Kp only")]
            KpOnly,
            [Description("Filter based")]
            FilterBased
        }
        /// <summary>
        /// Each member is a key of the stability table filled in its initializer, and it picks
        /// which threshold set Calc and ToString read.
        /// </summary>
        public enum AutotuningLoadCategory
        {
            Stiff = 0,
            Medium = 1,
            Soft = 2
        }
        /// <summary>
        /// Values start at 1, so 0, the default of the enum type, matches no member; the
        /// constructor sets FullValidation, so a new instance starts with a named member.
        /// </summary>
        public enum AutotuningValidationMode
        {
            [Description("Validation")]
            FullValidation = 1,
            [Description("Simulation")]
            Simulation = 2
        }
        /// <summary>
        /// One set of four stability thresholds; Calc passes all four of the selected entry to the
        /// TcAutotuning constructor. Because it is a struct, each read from the dictionary yields a
        /// copy, so changing a threshold means assigning a whole new value to
        /// StabilityConditions[category]; setting a property on the indexer result does not
        /// compile.
        /// </summary>
        public struct StabilityCondition
        {
            /// <summary>
            /// The table entries pass all four values positionally, in the order suspension gain,
            /// resonance gain, gain margin, phase margin.
            /// </summary>
            public StabilityCondition(
                double fMaxClosedLoopGainSuspension = 3.0,
                double fMaxClosedLoopGainResonance = 0.0,
                double fGainMarginThreshold = 10.0,
                double fPhaseMarginThreshold = 35.0)
            {
                MaxClosedLoopGainSuspension = fMaxClosedLoopGainSuspension;
                MaxClosedLoopGainResonance = fMaxClosedLoopGainResonance;
                GainMarginThreshold = fGainMarginThreshold;
                PhaseMarginThreshold = fPhaseMarginThreshold;
            }
            public double MaxClosedLoopGainSuspension { get; set; }
            public double MaxClosedLoopGainResonance { get; set; }
            public double GainMarginThreshold { get; set; }
            public double PhaseMarginThreshold { get; set; }
        }
        /// <summary>
        /// MaximumFilterCount and the two input wrappers are not set here, so the filter count
        /// starts at 0 and both wrappers at null until a caller assigns them.
        /// </summary>
        public DMAutotuningWrapper()
        {
            Accuracy = 1E-4;
            Mode = AutotuningTuningMode.KpAndTn; // => kp and tn
            EnableFilterCalculation = true; //enables automatic filter selection & design,
            EnableLoadInertiaMassCalculation = true; //calculates the load inertia mass
            // Picks the Stiff entry, so a fresh instance tunes with suspension gain 3.0, resonance
            // gain 0.0, gain margin 8.0 and phase margin 35.0.
            SelectedStabilityCondition = AutotuningLoadCategory.Stiff;

            ValidationMode = AutotuningValidationMode.FullValidation;
            // The optimization range defaults to 10 through 10000, and both ends go to InitLimits
            // unchanged.
            MinOptimizationFrequency = 10.0;
            MaxOptimizationFrequency = 10000.0;
            RelaxationMaximumClg = 0.01;   //compensation on the maximum closed-loop gain
            RelaxationGainMargin = 0.1;    //Increment in gain margin threshold
            RelaxationPhaseMargin = 0.1;    //Increment on phase margin threshold
            // Kp defaults to the range 1E-6 to 10000 and Tn to 0.001 to 1000; Calc passes all four
            // bounds to InitLimits.
            KpLowerBound = 1E-6;
            KpUpperBound = 10000.0;
            TnLowerBound = 0.001;
            TnUpperBound = 1000.0;
            ChangeLimit = 0.5;   //Maximum change in current value

            //Filter parameters FilterBandwidthTolerance,FilterCtrlTolerance,Filter1MinFrequency,Filter1KpTolerance,Filter1TnTolerance;
            FilterBandwidthTolerance = 0.02;   //Tolerance in crossover frequency
            FilterCtrlTolerance = 0.3;          // Tolerance in controller gain for crossover frequency
            Filter1MinFrequency = 30.0;     //Minimum frequency for Filter 1 design
            Filter1KpTolerance = 0.05;          // Kp increment by filter1 crossover frequency tolerance
            Filter1TnTolerance = 0.05;          // Tn increment by filter1 integral time constant tolerance

            //Filter 2 parameters
            Filter2MaximumClg = -6.0;
            Filter2RelaxationMaximumClg = 0.1;
            //Filter correction parameters
            PeakTolerance = 0.1;
            FrictionCompensationThreshold = 5.0;
            //Kt optimization parameters
            ClosedLoopGainDeviationAt1Hz = 1.0;    //compensation on 1Hz gain margin threshold

        }
        public AutotuningTuningMode Mode { get; set; }
        public bool EnableFilterCalculation { get; set; }
        public bool EnableLoadInertiaMassCalculation { get; set; }
        /// <summary>
        /// The value is a load category used as the key into StabilityConditions; a value cast from
        /// an int other than Stiff, Medium or Soft makes that lookup throw KeyNotFoundException.
        /// </summary>
        public AutotuningLoadCategory SelectedStabilityCondition { get; set; }

        /// <summary>
        /// One threshold set per load category: from Stiff to Soft the allowed suspension
        /// closed-loop gain falls (3.0, 2.0, 1.0) while the gain and phase margins rise (8/35,
        /// 10/45, 12/55); resonance gain is 0.0 in all three.
        /// </summary>
        Dictionary<AutotuningLoadCategory, StabilityCondition> stabilityConditions = new Dictionary<AutotuningLoadCategory, StabilityCondition>()
        {
            {AutotuningLoadCategory.Stiff, new StabilityCondition(3.0, 0.0, 8.0, 35.0)},
            {AutotuningLoadCategory.Medium, new StabilityCondition(2.0, 0.0, 10.0, 45.0)},
            {AutotuningLoadCategory.Soft, new StabilityCondition(1.0, 0.0, 12.0, 55.0)}
        };
        /// <summary>
        /// Returns the live dictionary, not a copy, so a replaced entry takes effect on the next
        /// Calc; there is no setter, and Clone gives each copy its own dictionary.
        /// </summary>
        public Dictionary<AutotuningLoadCategory, StabilityCondition> StabilityConditions { get { return stabilityConditions; } }
        public AutotuningValidationMode ValidationMode { get; set; }
        public double Accuracy { get; set; } //calculation precision,
        public double MinOptimizationFrequency { get; set; }
        public double MaxOptimizationFrequency { get; set; }

        //gain adjustment
        public double RelaxationMaximumClg { get; set; }   //compensation on the maximum closed-loop gain
        public double RelaxationGainMargin { get; set; }    //Increment in gain margin threshold
        public double RelaxationPhaseMargin { get; set; }    //Increment on phase margin threshold
        public double KpLowerBound { get; set; }
        public double KpUpperBound { get; set; }
        public double TnLowerBound { get; set; }
        public double TnUpperBound { get; set; }
        public double ChangeLimit { get; set; }    //Maximum change in current value

        //Filter parameters FilterBandwidthTolerance,FilterCtrlTolerance,Filter1MinFrequency,Filter1KpTolerance,Filter1TnTolerance;
        public double FilterBandwidthTolerance { get; set; } //Tolerance in crossover frequency
        public double FilterCtrlTolerance { get; set; } // Tolerance in controller gain for crossover frequency
        public double Filter1MinFrequency { get; set; } //Minimum frequency for Filter 1 design
        public double Filter1KpTolerance { get; set; } //Kp increment by crossover frequency tolerance
        public double Filter1TnTolerance { get; set; } // Tn increment by filter1 integral time constant tolerance

        //Filter 2 parameters
        public double Filter2MaximumClg { get; set; }
        public double Filter2RelaxationMaximumClg { get; set; }
        //Filter correction parameters
        public double PeakTolerance { get; set; }
        public double FrictionCompensationThreshold { get; set; }
        //Kt optimization parameters
        public double ClosedLoopGainDeviationAt1Hz { get; set; }    //compensation on 1Hz gain margin threshold

        public int MaximumFilterCount { get; set; }

        /// <summary>
        /// Measured frequency response; it needs at least three points, or GetAutotuningInput
        /// returns null and Calc gives no result.
        /// </summary>
        public DMAutotuningBodePlotFrequencyResponseWrapper AutotuningBodePlotFrequencyResponseWrapper { get; set; }
        public DMAutotuningInputWrapper AutotuningInputWrapper { get; set; }
        /// <summary>
        /// Builds the input Calc hands to Configure, or returns null when a source is missing. The
        /// null-conditional Count &gt; 2 is false for a null wrapper or list, so a response with 2
        /// points or none also yields null.
        /// </summary>
        private AutotuningInput GetAutotuningInput()
        {
            AutotuningInput ret = null;
            if (this.AutotuningInputWrapper != null)
            {
                if (this.AutotuningBodePlotFrequencyResponseWrapper?.FrequencyResponse?.Count > 2)
                {
                    double kv = this.AutotuningInputWrapper.Kv;
                    double kpn = this.AutotuningInputWrapper.Kpn;
                    double tnn = this.AutotuningInputWrapper.Tnn;
                    double kpi = this.AutotuningInputWrapper.Kpi;
                    double tni = this.AutotuningInputWrapper.Tni;
                    double td = this.AutotuningInputWrapper.Td;
                    double tdIsr = this.AutotuningInputWrapper.TdIsr;
                    double r_ph_ph = this.AutotuningInputWrapper.R_ph_ph;
                    double te = this.AutotuningInputWrapper.Te;
                    double kt = this.AutotuningInputWrapper.Kt;
                    double motorMomentInertia = this.AutotuningInputWrapper.MotorMomentInertia;
                    double loadMomentInertia = this.AutotuningInputWrapper.LoadMomentInertia;
                    bool veloCtrlObserverActive = AutotuningInputWrapper.VeloCtrlObserverActive;
                    double veloCtrlObserverBandwith = AutotuningInputWrapper.VeloCtrlObserverBandwith;
                    double veloCtrlObserverCorrectionFactor = AutotuningInputWrapper.VeloCtrlObserverCorrectionFactor;
                    double veloCtrlObserverDamping = AutotuningInputWrapper.VeloCtrlObserverDamping;
                    double veloCtrlObserverHighpassTimeConstant = AutotuningInputWrapper.VeloCtrlObserverHighpassTimeConstant;
                    double cycleTime = AutotuningInputWrapper.CycleTime;
                    bool mi_include = AutotuningInputWrapper.MechanicInFrequencyResponseIncluded;
                    double mi_velotorqe_correctionfactor = AutotuningInputWrapper.MechanicFrequencyResponseVeloTorqueGainCorrection;
                    // Stays null when the wrapper has no filter array or an empty one; otherwise
                    // it holds the non-null entries in order, so [a, null, b] becomes [a, b] and
                    // an all-null array becomes an empty array, not null.
                    FilterParameters[] filtersArray = null;
                    if (AutotuningInputWrapper.Filter?.Length > 0)
                    {
                        List<FilterParameters> filterList = new List<FilterParameters>();
                        for (int i = 0; i < AutotuningInputWrapper.Filter.Length; i++)
                        {
                            if (AutotuningInputWrapper.Filter[i] != null)
                            {
                                filterList.Add(AutotuningInputWrapper.Filter[i]);
                            }
                        }
                        filtersArray = filterList.ToArray();
                    }
                    ret = new AutotuningInput();
                    // The argument order here, not the order the locals were read above, decides
                    // which Init parameter gets each value; te comes before r_ph_ph here, for
                    // example. The frequency response is passed as an array made by ToArray.
                    ret.Init(kv, kpn, tnn, kpi, tni, td, tdIsr, te, r_ph_ph, kt,
                        motorMomentInertia,
                        loadMomentInertia,
                        veloCtrlObserverActive,
                        veloCtrlObserverCorrectionFactor,
                        veloCtrlObserverDamping,
                        veloCtrlObserverBandwith,
                        veloCtrlObserverHighpassTimeConstant,
                        cycleTime,
                        AutotuningBodePlotFrequencyResponseWrapper.FrequencyResponse.ToArray(),
                        mi_include,
                        mi_velotorqe_correctionfactor,
                        filtersArray);
                }
            }
            return ret;
        }


        /// <summary>
        /// Returns null when GetAutotuningInput gives null or Configure returns false, and
        /// otherwise wraps the result of Call. Settings are read at call time, so changes between
        /// two calls apply to the next one.
        /// </summary>
        public DMAutotuningOutputWrapper Calc()
        {
            DMAutotuningOutputWrapper output = null;
            AutotuningInput input = this.GetAutotuningInput();
            if (input != null)
            {
                // All four thresholds come from the selected category's entry; with the default
                // Stiff they are 3.0, 0.0, 8.0 and 35.0.
                TcAutotuning calc = new TcAutotuning(
                    (AutotuningMode)this.Mode,
                    this.EnableFilterCalculation,
                    this.MaximumFilterCount,
                    this.EnableLoadInertiaMassCalculation,
                    this.Accuracy,
                    this.StabilityConditions[this.SelectedStabilityCondition].MaxClosedLoopGainSuspension,
                    this.StabilityConditions[this.SelectedStabilityCondition].MaxClosedLoopGainResonance,
                    this.StabilityConditions[this.SelectedStabilityCondition].GainMarginThreshold,
                    this.StabilityConditions[this.SelectedStabilityCondition].PhaseMarginThreshold,
                    this.ClosedLoopGainDeviationAt1Hz);
                calc.InitLimits(
                    this.MinOptimizationFrequency,
                    this.MaxOptimizationFrequency,
                    this.RelaxationMaximumClg,
                    this.RelaxationGainMargin,
                    this.RelaxationPhaseMargin,
                    this.KpLowerBound,
                    this.KpUpperBound,
                    this.TnLowerBound,
                    this.TnUpperBound,
                    this.ChangeLimit,
                    this.FilterBandwidthTolerance,
                    this.FilterCtrlTolerance,
                    this.Filter1MinFrequency,
                    this.Filter1KpTolerance,
                    this.Filter1TnTolerance,
                    this.Filter2MaximumClg,
                    this.Filter2RelaxationMaximumClg,
                    this.PeakTolerance,
                    this.FrictionCompensationThreshold);

                // Call runs only when Configure accepts the input; a false result leaves output
                // null.
                if (calc.Configure(input))
                {
                    var result = calc.Call();
                    output = new DMAutotuningOutputWrapper(result);
                }
            }
            return output;
        }

        /// <summary>
        /// Writes the input wrapper's own text, then one setting per line as name;value.
        /// AutotuningInputWrapper must be set, because it is dereferenced without a null check.
        /// Booleans print as True or False, and most numbers use the invariant culture, so they
        /// print with a dot as decimal separator.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(this.AutotuningInputWrapper.ToString());
            sb.AppendLine("AutotuningMode;" + DMUtil.GetDescription(Mode));

            sb.AppendLine("EnableFilterCalculation;" + EnableFilterCalculation.ToString());
            sb.AppendLine("EnableLoadInertiaMassCalculation;" + EnableLoadInertiaMassCalculation.ToString());

            sb.AppendLine("MaximumFilterCount;" + MaximumFilterCount.ToString(CultureInfo.InvariantCulture));
            sb.AppendLine("StabilityCondition-LoadCategory;" + DMUtil.GetDescription(SelectedStabilityCondition));
            sb.AppendLine("StabilityCondition-MaxClosedLoopGainSuspension;" + StabilityConditions[SelectedStabilityCondition].MaxClosedLoopGainSuspension.ToString());
            sb.AppendLine("StabilityCondition-MaxClosedLoopGainResonance;" + StabilityConditions[SelectedStabilityCondition].MaxClosedLoopGainResonance.ToString());
            sb.AppendLine("StabilityCondition-GainMarginThreshold;" + StabilityConditions[SelectedStabilityCondition].GainMarginThreshold.ToString(CultureInfo.InvariantCulture));
            sb.AppendLine("StabilityCondition-PhaseMarginThreshold;" + StabilityConditions[SelectedStabilityCondition].PhaseMarginThreshold.ToString(CultureInfo.InvariantCulture));
            sb.AppendLine("ValidationMode;" + DMUtil.GetDescription(ValidationMode));
            sb.AppendLine("Accuracy;" + Accuracy.ToString(CultureInfo.InvariantCulture));
            sb.AppendLine("MinOptimizationFrequency;" + MinOptimizationFrequency.ToString(CultureInfo.InvariantCulture));
            sb.AppendLine("MaxOptimizationFrequency;" + MaxOptimizationFrequency.ToString(CultureInfo.InvariantCulture));
            sb.AppendLine("RelaxationMaximumClg;" + RelaxationMaximumClg.ToString(CultureInfo.InvariantCulture));
            sb.AppendLine("RelaxationGainMargin;" + RelaxationGainMargin.ToString(CultureInfo.InvariantCulture));
            sb.AppendLine("RelaxationPhaseMargin;" + RelaxationPhaseMargin.ToString(CultureInfo.InvariantCulture));
            sb.AppendLine("KpLowerBound;" + KpLowerBound.ToString(CultureInfo.InvariantCulture));
            sb.AppendLine("KpUpperBound;" + KpUpperBound.ToString(CultureInfo.InvariantCulture));
            sb.AppendLine("TnLowerBound;" + TnLowerBound.ToString(CultureInfo.InvariantCulture));
            sb.AppendLine("TnUpperBound;" + TnUpperBound.ToString(CultureInfo.InvariantCulture));
            sb.AppendLine("ChangeLimit;" + ChangeLimit.ToString(CultureInfo.InvariantCulture));
            sb.AppendLine("FilterBandwidthTolerance;" + FilterBandwidthTolerance.ToString(CultureInfo.InvariantCulture));
            sb.AppendLine("FilterCtrlTolerance;" + FilterCtrlTolerance.ToString(CultureInfo.InvariantCulture));
            sb.AppendLine("Filter1MinFrequency;" + Filter1MinFrequency.ToString(CultureInfo.InvariantCulture));
            sb.AppendLine("Filter1KpTolerance;" + Filter1KpTolerance.ToString(CultureInfo.InvariantCulture));
            sb.AppendLine("Filter1TnTolerance;" + Filter1TnTolerance.ToString(CultureInfo.InvariantCulture));
            sb.AppendLine("Filter2MaximumClg;" + Filter2MaximumClg.ToString(CultureInfo.InvariantCulture));
            sb.AppendLine("Filter2RelaxationMaximumClg;" + Filter2RelaxationMaximumClg.ToString(CultureInfo.InvariantCulture));
            sb.AppendLine("PeakTolerance;" + PeakTolerance.ToString(CultureInfo.InvariantCulture));
            sb.AppendLine("FrictionCompensationThreshold;" + FrictionCompensationThreshold.ToString(CultureInfo.InvariantCulture));
            sb.AppendLine("ClosedLoopGainDeviationAt1Hz;" + ClosedLoopGainDeviationAt1Hz.ToString(CultureInfo.InvariantCulture));
            return sb.ToString();
        }
        /// <summary>
        /// Starts from a shallow copy that at first shares the dictionary and both wrappers with
        /// the original. The dictionary is then replaced by a new one holding the three entries,
        /// copied by value because StabilityCondition is a struct, and each non-null wrapper is
        /// replaced by its own Clone, so edits to the copy leave the original alone; a null wrapper
        /// stays null.
        /// </summary>
        public object Clone()
        {
            DMAutotuningWrapper clone = (DMAutotuningWrapper)this.MemberwiseClone();
            // The field is assigned directly because StabilityConditions has no setter; the three
            // indexer writes below then go into this new dictionary.
            clone.stabilityConditions = new Dictionary<AutotuningLoadCategory, StabilityCondition>();
            clone.StabilityConditions[AutotuningLoadCategory.Stiff] = this.StabilityConditions[AutotuningLoadCategory.Stiff];
            clone.StabilityConditions[AutotuningLoadCategory.Soft] = this.StabilityConditions[AutotuningLoadCategory.Soft];
            clone.StabilityConditions[AutotuningLoadCategory.Medium] = this.StabilityConditions[AutotuningLoadCategory.Medium];
            if (this.AutotuningBodePlotFrequencyResponseWrapper != null)
            {
                clone.AutotuningBodePlotFrequencyResponseWrapper = (DMAutotuningBodePlotFrequencyResponseWrapper)this.AutotuningBodePlotFrequencyResponseWrapper.Clone();
            }
            if (this.AutotuningInputWrapper != null)
            {
                clone.AutotuningInputWrapper = (DMAutotuningInputWrapper)this.AutotuningInputWrapper.Clone();
            }
            return clone;
        }
    }
}
