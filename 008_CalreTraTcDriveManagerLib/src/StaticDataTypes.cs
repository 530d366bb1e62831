/*
 * Plain data records passed between the wrappers and TcAutotuning. BodeResultValue holds one
 * frequency point, FilterParameters holds one filter, and AutotuningOutput holds the tuning result
 * together with its filter array and Bode list. AutotuningInput receives the input through Init.
 * All fields are public and mutable, so a clone of DMAutotuningInputWrapper and its original share
 * the same FilterParameters objects and see each other's changes.
 */
using System.Collections.Generic;

namespace CalreTra.TcDriveManagerLib
{
    public class BodeResultValue
    {
        public double fFrequency;
        public double fClosedLoopGain;
        public double fClosedLoopPhase;
        public double fOpenLoopGain;
        public double fOpenLoopPhase;
        public double fProcessGain;
        public double fProcessPhase;

        /// <summary>
        /// The values in the order of the fields (frequency, closed loop, open loop, process); fewer
        /// values leave the later fields 0.
        /// </summary>
        public BodeResultValue(params double[] _args)
        {
            // At returns 0 for any index past the supplied values. For example, new
            // BodeResultValue(10, 1, -90) gives fFrequency 10, fClosedLoopGain 1 and
            // fClosedLoopPhase -90, and leaves the other four fields at 0.
            double At(int i) => i < _args.Length ? _args[i] : 0;
            fFrequency = At(0); fClosedLoopGain = At(1); fClosedLoopPhase = At(2); fOpenLoopGain = At(3);
            fOpenLoopPhase = At(4); fProcessGain = At(5); fProcessPhase = At(6);
        }
    }

    public class FilterParameters
    {
        public double fLowpassDamping;
        public double fLowpassFrequency;
        public double fHighpassDamping;
        public double fHighpassFrequency;
        public double fBandwidth;
        public double fFrequency;
        public double fDepth;
        public bool bIsUserDefined;
        public FilterType eType;

        /// <summary>
        /// The arguments are not read, so every field keeps its default: 0, false, or the enum's
        /// zero value.
        /// </summary>
        public FilterParameters(params double[] _args)
        {
        }
    }

    public class AutotuningOutput
    {
        public bool bValid;
        public bool bSucceeded;
        /// <summary>
        /// DMAutotuningOutputWrapper.ReturnCode formats this as four hex digits, so 255 becomes
        /// "00FF".
        /// </summary>
        public int nReturnCode;
        public double fSuggestedKv;
        public double fSuggestedKp;
        /// <summary>
        /// This is cast to the wrapper's MechanicModel, where the values 0 to 4 name the unknown
        /// system through the multi mass system.
        /// </summary>
        public int eModel;
        public double fSuggestedTn;
        public double fLoadInertiaMass;
        public double fMotorMomentOfInertia;
        public double fGainMarginFrequency;
        public double fPhaseMarginFrequency;
        public double fBandwidth;

        /// <summary>
        /// The constructor leaves this null. DMAutotuningOutputWrapper.Filters reads at most eight
        /// entries and stops at the first null one.
        /// </summary>
        public FilterParameters[] aFilterParameters;
        /// <summary>
        /// The constructor leaves this null as well; CalculatedBodeResponse copies it into a new
        /// list.
        /// </summary>
        public List<BodeResultValue> aBodeResultValues;

        public AutotuningOutput(params double[] _args)
        {
        }
    }

    public class AutotuningInput
    {
        /// <summary>
        /// The body is empty, so none of the arguments is kept.
        /// </summary>
        public void Init(double fKv, double fKpn, double fTnn, double fKpi, double fTni, double fTd, double fTdIsr, double fL_ph_ph, double fR_ph_ph, double fKt, double fJm, double fJl, bool bVeloCtrlObserverActive, double fVeloCtrlObserverCorrectionFactor, double fVeloCtrlObserverDamping, double fVeloCtrlObserverHighpassTimeConstant, double fVeloCtrlObserverBandwith, double fCycleTime, BodeResultValue[] actualBodeResult, bool bMechanicInFrequencyResponseIncluded, double fMechanicFrequencyResponseVeloTorqueGainCorrection, FilterParameters[] astAutotuningInFilter)
        {
        }
    }
}
