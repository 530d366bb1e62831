/*
 * Builds and renders order codes for drives whose general code does not start with "AMI81". Their
 * placeholders stand for shaft, a combined feedback-and-safety choice and brake. The static
 * constructor fills the shared feedback-safety definition and its character map.
 * CreateParameterDefinition picks which definitions apply from the shaft, feedback and brake
 * options, and the constructor records where each placeholder sits. ToString fills the
 * placeholders from the selected texts, AdditionalDescriptionUnparsed lists them as translated
 * text, and StandardOrderCode renders a copy with each option at index 1.
 */
using System.Collections.Generic;
using System.Linq;

using Privalix.TcDriveCommon.Collections;
using Privalix.TcDriveCommon.Culture;
using Privalix.TcDriveCommon.Systems;
using Privalix.TcDriveCommon.Helper;

namespace CalreTra.TcDriveBase.Models.OrderCode
{
    /// <summary>
    /// Unlike the AMI code, feedback and safety share one slot here, and every definition is
    /// optional, so the parameter list can be empty.
    /// </summary>
    public class RotaryPmsmDriveIncludedAMPOrderCode : RotaryPmsmDriveIncludedOrderCode
    {
        #region FdbkSafetyOption

        public const string FdbkSafetyOptionName = "SafetyFeedback";

        /// <summary>
        /// Shared by all instances; it is added only when feedback options can be built for the
        /// given feedback choice.
        /// </summary>
        internal static readonly EnumParameterDefinition FdbkSafety;
        /// <summary>
        /// Writes '1' and '2' for the single-turn and multi-turn STO options, '3' and '4' for the
        /// two SafeMotion options, and 'x' for NotDefined.
        /// </summary>
        internal static Dictionary2Way<string, char> FdbkSafetyChar;

        #endregion

        /// <summary>
        /// Placeholder positions in the general code; ToString leaves a slot whose position is 0
        /// untouched.
        /// </summary>
        private int shaftOptionIdx;
        private int fdbkSafetyOptionIdx;
        private int brakeOptionIdx;

        private BrakeDefEnum brakeOption;

        private PrivalixMotorShaft possibleShaft = PrivalixMotorShaft.SmoothShaft;
        /// <summary>
        /// Used only by the copy constructor to rebuild the same parameter list; the main
        /// constructor always overwrites this default.
        /// </summary>
        private FeedbackDict.FeedbackEnum possibleFdbk = FeedbackDict.FeedbackEnum.All;

        internal RotaryPmsmDriveIncludedAMPOrderCode(string orderCode, PrivalixMotorShaft possShaft, FeedbackDict.FeedbackEnum possFdbk, BrakeDefEnum brakeOption, RotaryPmsmDriveIncludedAddDataModel mod = null)
            : base(RotaryPmsmDriveIncludedAMPOrderCode.CreateParameterDefinition(orderCode, possShaft, possFdbk, brakeOption), orderCode, mod)
        {
            // Worked example for "AMP8xx-x": shaft 4, feedback-safety 5 (found at offset 0 in the
            // tail "x-x"), brake 7.
            if (NrOfParameters != 0)
            {
                // The 'x' characters are searched in sequence, so the general code must keep this
                // order. A missing shaft or feedback placeholder makes IndexOf return -1, so the
                // index repeats the previous one; a missing brake placeholder leaves index 0.
                this.shaftOptionIdx = orderCode.IndexOf('x');
                this.fdbkSafetyOptionIdx = orderCode.Substring(this.shaftOptionIdx + 1).IndexOf('x') + this.shaftOptionIdx + 1;
                int brakeRelIdx = orderCode.Substring(this.fdbkSafetyOptionIdx + 1).IndexOf('x');
                this.brakeOptionIdx = brakeRelIdx < 0 ? 0 : brakeRelIdx + this.fdbkSafetyOptionIdx + 1;
            }
            // other motor options
            this.possibleShaft = possShaft;
            this.possibleFdbk = possFdbk;
            this.brakeOption = brakeOption;
        }

        /// <summary>
        /// Takes shaft, feedback and brake options from the article data and keeps the model for
        /// later copies.
        /// </summary>
        internal RotaryPmsmDriveIncludedAMPOrderCode(RotaryPmsmDriveIncludedAddDataModel mod)
            : this(mod.GeneralOrderCode, mod.PossibleShaftOptions, mod.PossibleFeedbacks, mod.BrakeOptions, mod) { }

        /// <summary>
        /// Copy constructor used by StandardMotorOrderCode; it rebuilds the parameter list from the
        /// same inputs but passes on no selected values itself.
        /// </summary>
        internal RotaryPmsmDriveIncludedAMPOrderCode(RotaryPmsmDriveIncludedAMPOrderCode code)
            : this(code.GeneralOrderCode, code.possibleShaft, code.possibleFdbk, code.brakeOption, code.MotorArticleModel) { }

        /// <summary>
        /// Runs once; the definition and the character map take their texts from the same
        /// dictionary, so the texts the definition offers match the keys ToString looks up.
        /// </summary>
        static RotaryPmsmDriveIncludedAMPOrderCode()
        {
            // FdbkSafety //
            Dictionary<string, string> FdbkSafetytOptions = new Dictionary<string, string>
            {
                { "NotDefined", CultureHelperBasic.Inst.GetInvariantCulture("NotDefined") },
                { "STO_Singleturn", CultureHelperBasic.Inst.GetInvariantCulture("STO_Singleturn") },
                { "STO_Multiturn", CultureHelperBasic.Inst.GetInvariantCulture("STO_Multiturn") },
                { "SafeMotion_Singleturn", CultureHelperBasic.Inst.GetInvariantCulture("SafeMotion_Singleturn") },
                { "SafeMotion_Multiturn", CultureHelperBasic.Inst.GetInvariantCulture("SafeMotion_Multiturn") },
            };
            // Pairs the slash-written STO texts with the STO entries and is passed to the
            // definition as its last argument; the SafeMotion entries get no such pairing.
            Dictionary<string, string> FdbkSafetyOptionsMap = new Dictionary<string, string>
            {
                { "STO/Singleturn", FdbkSafetytOptions["STO_Singleturn"] },
                { "STO/Multiturn", FdbkSafetytOptions["STO_Multiturn"] }
            };

            FdbkSafety = new EnumParameterDefinition(RotaryPmsmDriveIncludedAMPOrderCode.FdbkSafetyOptionName,
                                    CultureHelperBasic.Inst.GetInvariantCulture(RotaryPmsmDriveIncludedAMPOrderCode.FdbkSafetyOptionName),
                                    FdbkSafetytOptions.Values.ToList(), "", "", FdbkSafetyOptionsMap);
            FdbkSafetyChar = new Dictionary2Way<string, char>
            {
                { FdbkSafetytOptions["NotDefined"], 'x' },
                { FdbkSafetytOptions["STO_Singleturn"], '1' },
                { FdbkSafetytOptions["STO_Multiturn"], '2' },
                { FdbkSafetytOptions["SafeMotion_Singleturn"], '3' },
                { FdbkSafetytOptions["SafeMotion_Multiturn"], '4' }
            };
        }

        /// <summary>
        /// Unlike the AMI version, each definition here is optional. The feedback options built
        /// from possFdbk serve only as a test: when they exist, the fixed FdbkSafety definition is
        /// added in their place. An empty list returns null rather than an empty array.
        /// </summary>
        private static ParameterDefinition[] CreateParameterDefinition(string orderCode,
            PrivalixMotorShaft possShaft, FeedbackDict.FeedbackEnum possFdbk,
            BrakeDefEnum brakeOption)
        {
            List<ParameterDefinition> PDefl = new List<ParameterDefinition>();
            if (RotaryPmsmOrderCode.CreateShaftOptions(possShaft, orderCode) != null)
                PDefl.Add((RotaryPmsmOrderCode.CreateShaftOptions(possShaft, orderCode)));
            if (RotaryPmsmOrderCode.CreateFeedbackOptions(possFdbk) != null)
                PDefl.Add(FdbkSafety);

            if (!brakeOption.IsFlag)
                PDefl.Add(RotaryPmsmOrderCode.BrakeOptionConvection);

            if (PDefl.Count == 0)
                return null;
            return PDefl.ToArray();
        }

        /// <summary>
        /// Copies this code and sets shaft, feedback-safety and brake to index 1 wherever those
        /// definitions exist.
        /// </summary>
        private RotaryPmsmDriveIncludedAMPOrderCode StandardMotorOrderCode()
        {
            RotaryPmsmDriveIncludedAMPOrderCode ret = new RotaryPmsmDriveIncludedAMPOrderCode(this);
            for (uint ix = 0; ix < ret.NrOfParameters; ix++)
            {
                switch (ret.GetParameterDefinition(ix).propertyName)
                {
                    case ShaftOptionName:
                        {
                            ret.SetParameter(ix, 1);
                            break;
                        }
                    case FdbkSafetyOptionName:
                        {
                            ret.SetParameter(ix, 1);
                            break;
                        }
                    case BrakeOptionName:
                        {
                            ret.SetParameter(ix, 1);
                            break;
                        }
                }
            }
            return ret;
        }

        /// <summary>
        /// The default of false applies only to calls made through this type; a call through
        /// RotaryPmsmDriveIncludedOrderCode must pass the argument. Brake index 2 means with brake
        /// and 1 means without.
        /// </summary>
        public override string StandardOrderCode(bool withBrake = false)
        {
            RotaryPmsmDriveIncludedAMPOrderCode oc = StandardMotorOrderCode();
            if (oc.HasParameter(BrakeOptionName))
                oc.SetIntParameter(BrakeOptionName, withBrake ? 2 : 1);
            return oc.ToString();
        }

        /// <summary>
        /// Example: for "AMP8xx-x" with the STO multiturn option selected, position 5 becomes '2'.
        /// Position 7 gets the character of the selected brake, or the flag's character when the
        /// brake option is a flag.
        /// </summary>
        public override string ToString()
        {
            System.Text.StringBuilder ret = new System.Text.StringBuilder(GeneralOrderCode);
            if (this.shaftOptionIdx > 0)
                ret[this.shaftOptionIdx] = RotaryPmsmOrderCode.ShaftOptionChar[GetTextParameter(ShaftOptionName)];
            if (this.fdbkSafetyOptionIdx > 0)
                ret[this.fdbkSafetyOptionIdx] = FdbkSafetyChar[GetTextParameter(FdbkSafetyOptionName)];
            if (brakeOptionIdx > 0)
            {
                if (!brakeOption.IsFlag)
                    ret[this.brakeOptionIdx] = RotaryPmsmOrderCode.BrakeOptionConvectionChar[GetTextParameter(BrakeOptionName)];
                else
                    ret[this.brakeOptionIdx] = RotaryPmsmOrderCode.BrakeOptionConvectionChar[CultureHelperBasic.Inst.GetInvariantCulture(brakeOption.TranslationKey)];
            }
            return ret.ToString();
        }

        /// <summary>
        /// An option with a nonzero position and a nonzero selected index adds ", " and its text in
        /// the given culture; a flagged brake is never listed.
        /// </summary>
        protected override string AdditionalDescriptionUnparsed(System.Globalization.CultureInfo cult = null)
        {
            cult = CultureHelperBase.CheckCulture(cult);

            System.Text.StringBuilder ret = new System.Text.StringBuilder();
            if (this.shaftOptionIdx != 0 && GetIntParameter(ShaftOptionName) != 0)
                ret.Append(", ").Append(CultureHelperBasic.Inst.GetInvariantStringInCulture(GetTextParameter(ShaftOptionName), cult));
            if (this.fdbkSafetyOptionIdx != 0 && GetIntParameter(FdbkSafetyOptionName) != 0)
                ret.Append(", ").Append(CultureHelperBasic.Inst.GetInvariantStringInCulture(GetTextParameter(FdbkSafetyOptionName), cult));
            if (this.brakeOptionIdx != 0 && !brakeOption.IsFlag && GetIntParameter(BrakeOptionName) != 0)
                ret.Append(", ").Append(CultureHelperBasic.Inst.GetInvariantStringInCulture(GetTextParameter(BrakeOptionName), cult));
            return ret.ToString();
        }

        /// <summary>
        /// Empty override: this class does not validate any parameter value.
        /// </summary>
        protected override void checkParameter(uint idx)
        {
            // no parameterization
        }
    }

}
