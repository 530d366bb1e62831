/*
 * Builds and renders order codes for AMI81 drives from a general code whose 'x' placeholders stand
 * for feedback, safety, shaft, communication and brake choices. The static constructor fills the
 * shared option definitions and their text-to-character maps once. CreateParameterDefinition hands
 * those definitions to the base class in placeholder order, and the constructor records where each
 * placeholder sits in the general code. ToString writes the character of each selected option text
 * into those positions, and AdditionalDescriptionUnparsed lists the selected options as translated
 * text. StandardOrderCode renders a copy with every option set to index 1.
 */
using System.Collections.Generic;
using System.Linq;

using Privalix.TcDriveCommon.Collections;
using Privalix.TcDriveCommon.Culture;
using Privalix.TcDriveCommon.Helper;
using Privalix.TcDriveCommon.Systems;

namespace CalreTra.TcDriveBase.Models.OrderCode
{
    /// <summary>
    /// Order code with up to five option slots: the shaft slot becomes a parameter only when a
    /// shaft option list can be built, and the brake slot only when the brake option is not a flag.
    /// </summary>
    public class RotaryPmsmDriveIncludedAMIOrderCode : RotaryPmsmDriveIncludedOrderCode
    {
        #region Safety

        public const string SafetyOptionName = "Safety";

        /// <summary>
        /// Definition shared by all instances; it is added to every AMI parameter list right after
        /// feedback, matching the placeholder order.
        /// </summary>
        internal static readonly EnumParameterDefinition Safety;
        /// <summary>
        /// Maps each safety option text to the character written into the code and is looked up by
        /// the selected text in ToString; NotDefined maps to 'x', so an unset option leaves the
        /// placeholder as it was.
        /// </summary>
        internal static Dictionary2Way<string, char> SafetyChar;

        #endregion

        #region Feedback

        public const string FdbkOptionName = "Feedback";

        internal static readonly EnumParameterDefinition Fdbk;
        /// <summary>
        /// Feedback text to character: '3' for the single-turn option and '4' for the multi-turn
        /// option, with 'x' for NotDefined.
        /// </summary>
        internal static Dictionary2Way<string, char> FdbkChar;

        #endregion

        #region Communication

        public const string CommunicationOptionName = "CommunicationInterface";

        internal static readonly EnumParameterDefinition Communication;
        /// <summary>
        /// Communication text to character, used by ToString at the communication placeholder.
        /// </summary>
        internal static Dictionary2Way<string, char> CommunicationChar;

        #endregion

        /// <summary>
        /// Positions of the placeholders in the general order code, set in the constructor;
        /// ToString skips a position of 0, which is also what a missing brake placeholder gives.
        /// </summary>
        private int fdbkOptionIdx;
        private int safetyOptionIx;
        private int shaftOptionIdx;
        private int brakeOptionIdx;
        private int communicationOptionIdx;

        /// <summary>
        /// When this is a flag, the brake is fixed by the motor data: no brake parameter is
        /// created, and ToString writes the character for the flag's own text instead.
        /// </summary>
        private BrakeDefEnum brakeOption;

        private PrivalixMotorShaft possibleShaft = PrivalixMotorShaft.SmoothShaft;

        // - Constructor
        internal RotaryPmsmDriveIncludedAMIOrderCode(string orderCode, PrivalixMotorShaft possShaft, BrakeDefEnum brakeOption, RotaryPmsmDriveIncludedAddDataModel mod = null)
            : base(RotaryPmsmDriveIncludedAMIOrderCode.CreateParameterDefinition(orderCode, possShaft, brakeOption), orderCode, mod)
        {
            // Worked example for the general code "AMI81x-x-x-x-x": feedback 5, safety 7, shaft 9,
            // communication 11, brake 13, each found in the tail that follows the previous
            // placeholder.
            if (NrOfParameters != 0)
            {
                // Each placeholder is searched after the previous one, so the general code must
                // list the 'x' characters in this order. If a search finds nothing, IndexOf gives
                // -1 and the index falls back to the previous index, so two options would share
                // one position; a missing brake placeholder leaves index 0.
                this.fdbkOptionIdx = orderCode.IndexOf('x');
                this.safetyOptionIx = orderCode.Substring(this.fdbkOptionIdx + 1).IndexOf('x') + this.fdbkOptionIdx + 1;
                this.shaftOptionIdx = orderCode.Substring(this.safetyOptionIx + 1).IndexOf('x') + this.safetyOptionIx + 1;
                this.communicationOptionIdx = orderCode.Substring(this.shaftOptionIdx + 1).IndexOf('x') + this.shaftOptionIdx + 1;
                int brakeRelIdx = orderCode.Substring(this.communicationOptionIdx + 1).IndexOf('x');
                this.brakeOptionIdx = brakeRelIdx < 0 ? 0 : brakeRelIdx + this.communicationOptionIdx + 1;
            }
            // other motor options
            this.possibleShaft = possShaft;
            this.brakeOption = brakeOption;
        }

        /// <summary>
        /// Builds the code from the article data's general code, shaft options and brake options,
        /// and keeps the model so that the copy constructor can pass it on.
        /// </summary>
        internal RotaryPmsmDriveIncludedAMIOrderCode(RotaryPmsmDriveIncludedAddDataModel mod)
            : this(mod.GeneralOrderCode, mod.PossibleShaftOptions, mod.BrakeOptions, mod) { }

        /// <summary>
        /// Copy constructor used by StandardMotorOrderCode; it parses the general code again and
        /// takes the same shaft, brake and model, but passes on none of the selected parameter
        /// values itself.
        /// </summary>
        internal RotaryPmsmDriveIncludedAMIOrderCode(RotaryPmsmDriveIncludedAMIOrderCode code)
            : this(code.GeneralOrderCode, code.possibleShaft, code.brakeOption, code.MotorArticleModel) { }

        /// <summary>
        /// Runs once before first use. Each option dictionary supplies the texts for both its
        /// definition and its character map, so the texts a definition offers match the keys
        /// ToString looks up.
        /// </summary>
        static RotaryPmsmDriveIncludedAMIOrderCode()
        {
            // Safety //
            Dictionary<string, string> SafetytOptions = new Dictionary<string, string>
            {
                { "NotDefined", CultureHelperBasic.Inst.GetInvariantCulture("NotDefined") },
                { "NoSafetyOption", CultureHelperBasic.Inst.GetInvariantCulture("NoSafetyOption") },
                { "SafeMotion", CultureHelperBasic.Inst.GetInvariantCulture("TwinSafe_STO_IntegratedLogic") },
            };
            // Pairs the translated SafeMotion key with the SafeMotion entry's text; it is passed
            // to the safety definition as its last argument.
            var SafetyOptionsMap = new Dictionary<string, string> { { CultureHelperBasic.Inst.GetInvariantCulture("SafeMotion"), SafetytOptions["SafeMotion"] } };

            Safety = new EnumParameterDefinition(RotaryPmsmDriveIncludedAMIOrderCode.SafetyOptionName,
                                    CultureHelperBasic.Inst.GetInvariantCulture(RotaryPmsmDriveIncludedAMIOrderCode.SafetyOptionName),
                                    SafetytOptions.Values.ToList(), "", "", SafetyOptionsMap);
            SafetyChar = new Dictionary2Way<string, char>
            {
                { SafetytOptions["NotDefined"], 'x' },
                { SafetytOptions["NoSafetyOption"], '0' },
                { SafetytOptions["SafeMotion"], '1' }
            };
            // Feedback //
            var fdbkOptions = new Dictionary<string, string>
            {
                { "NotDefined", CultureHelperBasic.Inst.GetInvariantCulture("NotDefined") },
                { "SingleTurn17Bit", CultureHelperBasic.Inst.GetInvariantCulture("ST17") },
                { "MultiTurn17Bit", CultureHelperBasic.Inst.GetInvariantCulture("MT17") }
            };
            Fdbk = new EnumParameterDefinition(RotaryPmsmDriveIncludedAMIOrderCode.FdbkOptionName,
                                               CultureHelperBasic.Inst.GetInvariantCulture(RotaryPmsmDriveIncludedAMIOrderCode.FdbkOptionName), fdbkOptions.Values.ToList(), "", "");
            FdbkChar = new Dictionary2Way<string, char>
            {
                { fdbkOptions["NotDefined"], 'x' },
                { fdbkOptions["SingleTurn17Bit"], '3' },
                { fdbkOptions["MultiTurn17Bit"], '4' }
            };

            // Communication //
            Dictionary<string, string> BrakeOptions = new Dictionary<string, string>
            {
                { "NotDefined", CultureHelperBasic.Inst.GetInvariantCulture("NotDefined") },
                { "CommunicationMdpProfile", CultureHelperBasic.Inst.GetInvariantCulture("CommunicationMdpProfile") },
                { "CommunicationDs402Profile", CultureHelperBasic.Inst.GetInvariantCulture("CommunicationDs402Profile") },
            };
            Communication = new EnumParameterDefinition(RotaryPmsmDriveIncludedAMIOrderCode.CommunicationOptionName,
                                    CultureHelperBasic.Inst.GetInvariantCulture(RotaryPmsmDriveIncludedAMIOrderCode.CommunicationOptionName),
                                    BrakeOptions.Values.ToList(), "", "");
            // Communication texts map to '1' for the MDP profile and '2' for the DS402 profile,
            // and NotDefined keeps 'x'.
            CommunicationChar = new Dictionary2Way<string, char>
            {
                { BrakeOptions["NotDefined"], 'x' },
                { BrakeOptions["CommunicationMdpProfile"], '1' },
                { BrakeOptions["CommunicationDs402Profile"], '2' }
            };
        }

        /// <summary>
        /// Returns the definitions in the same order in which the constructor searches the
        /// placeholders: feedback, safety, optional shaft, communication, optional brake. A null
        /// result from CreateShaftOptions means no shaft parameter is added.
        /// </summary>
        private static ParameterDefinition[] CreateParameterDefinition(string orderCode,
                                        PrivalixMotorShaft possShaft, BrakeDefEnum brakeOption)
        {
            List<ParameterDefinition> PDefl = new List<ParameterDefinition>();
            PDefl.Add(Fdbk);
            PDefl.Add(Safety);
            if (RotaryPmsmOrderCode.CreateShaftOptions(possShaft, orderCode) != null)
                PDefl.Add((RotaryPmsmOrderCode.CreateShaftOptions(possShaft, orderCode)));
            PDefl.Add(Communication);


            // A flagged brake option is fixed, so no selectable brake parameter is added; ToString
            // then takes the brake character from the flag itself.
            if (!brakeOption.IsFlag)
                PDefl.Add(RotaryPmsmOrderCode.BrakeOptionConvection);

            return PDefl.ToArray();

        }

        /// <summary>
        /// Copies this code and sets each option it recognises to index 1. The cases match
        /// definition property names, so a definition with any other name keeps the value the copy
        /// starts with.
        /// </summary>
        private RotaryPmsmDriveIncludedAMIOrderCode StandardMotorOrderCode()
        {
            RotaryPmsmDriveIncludedAMIOrderCode ret = new RotaryPmsmDriveIncludedAMIOrderCode(this);
            for (uint ix = 0; ix < ret.NrOfParameters; ix++)
            {
                switch (ret.GetParameterDefinition(ix).propertyName)
                {
                    case FdbkOptionName:
                        {
                            ret.SetParameter(ix, 1);
                            break;
                        }
                    case SafetyOptionName:
                        {
                            ret.SetParameter(ix, 1);
                            break;
                        }
                    case ShaftOptionName:
                        {
                            ret.SetParameter(ix, 1);
                            break;
                        }
                    case CommunicationOptionName:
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
        /// Brake index 2 means with brake and 1 means without, the same values that BrakeIsSelected
        /// reads as true and false; without a brake parameter, withBrake has no effect.
        /// </summary>
        public override string StandardOrderCode(bool withBrake)
        {
            RotaryPmsmDriveIncludedAMIOrderCode oc = StandardMotorOrderCode();
            if (oc.HasParameter(BrakeOptionName))
                oc.SetIntParameter(BrakeOptionName, withBrake ? 2 : 1);
            return oc.ToString();
        }

        /// <summary>
        /// Starts from the general code and overwrites each placeholder in place, so the length is
        /// unchanged. Example: with feedback at position 5 and the single-turn option selected,
        /// position 5 becomes '3'. Because a position of 0 is skipped, a placeholder at the very
        /// start of the code would never be filled.
        /// </summary>
        public override string ToString()
        {
            System.Text.StringBuilder ret = new System.Text.StringBuilder(GeneralOrderCode);
            if (this.fdbkOptionIdx > 0)
                ret[this.fdbkOptionIdx] = FdbkChar[GetTextParameter(FdbkOptionName)];
            if (this.safetyOptionIx > 0)
                ret[this.safetyOptionIx] = SafetyChar[GetTextParameter(SafetyOptionName)];
            if (this.shaftOptionIdx > 0)
                ret[this.shaftOptionIdx] = RotaryPmsmOrderCode.ShaftOptionChar[GetTextParameter(ShaftOptionName)];
            if (this.communicationOptionIdx > 0)
                ret[this.communicationOptionIdx] = CommunicationChar[GetTextParameter(CommunicationOptionName)];
            if (brakeOptionIdx > 0)
            {
                // With a selectable brake the selected text is looked up; with a flagged brake the
                // lookup key is the invariant text of the flag's translation key.
                if (!brakeOption.IsFlag)
                    ret[this.brakeOptionIdx] = RotaryPmsmOrderCode.BrakeOptionConvectionChar[GetTextParameter(BrakeOptionName)];
                else
                    ret[this.brakeOptionIdx] = RotaryPmsmOrderCode.BrakeOptionConvectionChar[CultureHelperBasic.Inst.GetInvariantCulture(brakeOption.TranslationKey)];
            }
            return ret.ToString();
        }

        /// <summary>
        /// Collects the translated text of each selected option, each preceded by ", ". An option
        /// is left out when its placeholder position is 0 or its selected index is 0, and a flagged
        /// brake is never listed.
        /// </summary>
        protected override string AdditionalDescriptionUnparsed(System.Globalization.CultureInfo cult = null)
        {
            cult = CultureHelperBase.CheckCulture(cult);

            System.Text.StringBuilder ret = new System.Text.StringBuilder();
            if (this.fdbkOptionIdx != 0 && GetIntParameter(FdbkOptionName) != 0)
                ret.Append(", ").Append(CultureHelperBasic.Inst.GetInvariantStringInCulture(GetTextParameter(FdbkOptionName), cult));
            if (this.safetyOptionIx != 0 && GetIntParameter(SafetyOptionName) != 0)
                ret.Append(", ").Append(CultureHelperBasic.Inst.GetInvariantStringInCulture(GetTextParameter(SafetyOptionName), cult));
            if (this.shaftOptionIdx != 0 && GetIntParameter(ShaftOptionName) != 0)
                ret.Append(", ").Append(CultureHelperBasic.Inst.GetInvariantStringInCulture(GetTextParameter(ShaftOptionName), cult));
            if (this.communicationOptionIdx != 0 && GetIntParameter(CommunicationOptionName) != 0)
                ret.Append(", ").Append(CultureHelperBasic.Inst.GetInvariantStringInCulture(GetTextParameter(CommunicationOptionName), cult));
            if (this.brakeOptionIdx != 0 && !brakeOption.IsFlag && GetIntParameter(BrakeOptionName) != 0)
                ret.Append(", ").Append(CultureHelperBasic.Inst.GetInvariantStringInCulture(GetTextParameter(BrakeOptionName), cult));
            return ret.ToString();
        }

        /// <summary>
        /// Empty override: this class rejects no combination of option values here.
        /// </summary>
        protected override void checkParameter(uint idx)
        {
            // no parameterization
        }
    }
}
