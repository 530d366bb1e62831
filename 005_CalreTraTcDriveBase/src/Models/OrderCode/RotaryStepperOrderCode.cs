/*
 * Models a rotary stepper order code with up to two options, shaft and encoder. Each option sits
 * at an 'x' placeholder in the general code. Static tables map each option's invariant text to the
 * character written at its placeholder, and back again. The constructor decides which options
 * exist and finds their positions. ToString fills in the placeholders from the current parameter
 * values. SetConfigurationFromOrderCode goes the other way, reading characters from a concrete
 * code and checking the result by rendering it again. StandardOrderCode renders a copy with
 * default choices.
 */
using Privalix.TcDriveCommon.Systems;
using Privalix.TcDriveCommon.Collections;
using Privalix.TcDriveCommon.Culture;
using Privalix.TcDriveCommon.Helper;
using Privalix.TcDriveCommon;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using System.Text;

namespace CalreTra.TcDriveBase.Models.OrderCode
{
    public class RotaryStepperOrderCode : OrderCode
    {
        public const string EncoderOptionName = "Encoder";       

        private readonly static EnumParameterDefinition EncoderOption;
        private static Dictionary2Way<string, char> EncoderOptionChar;


        private readonly static Dictionary<PrivalixMotorShaft, string> ShaftDict;
        private static Dictionary2Way<string, char> ShaftOptionChar;

        /// <summary>
        /// The encoder texts are listed as NotDefined, NoEncoder, WithEncoder, which is the index
        /// order that HasEncoder (2) and StandardOrderCode (1) rely on. The two-way maps link each
        /// invariant text to its order code character 'x', '0' or '1', in both directions.
        /// </summary>
        static RotaryStepperOrderCode()
        {            
            Dictionary<string, string> inv_EncoderOption = new Dictionary<string, string>()
            {
                { "NotDefined", CultureHelperBasic.Inst.GetInvariantCulture("NotDefined") },
                { "NoEncoder", CultureHelperBasic.Inst.GetInvariantCulture("EncoderNo") },                
                { "WithEncoder", CultureHelperBasic.Inst.GetInvariantCulture("Encoder24V1024incr") }                
            };
            EncoderOption = new EnumParameterDefinition(EncoderOptionName, CultureHelperBasic.Inst.GetInvariantCulture(EncoderOptionName),
                inv_EncoderOption.Values.ToList(), "", "",
                null, inv_EncoderOption);
            Dictionary2Way<string, char> inv_hsd_Out = new Dictionary2Way<string, char>();
            inv_hsd_Out.Add(inv_EncoderOption["NotDefined"], 'x');
            inv_hsd_Out.Add(inv_EncoderOption["NoEncoder"], '0');
            inv_hsd_Out.Add(inv_EncoderOption["WithEncoder"], '1');
            EncoderOptionChar = inv_hsd_Out;

            // Only shaft flags listed here can become options; other flags are ignored by
            // CreateParameterDefinition.
            ShaftDict = new Dictionary<PrivalixMotorShaft, string>()
            {
                { PrivalixMotorShaft.SmoothShaft, "SmoothShaft" },
                { PrivalixMotorShaft.FeatherKeyGroove, "FeatherKey" },
            };

            Dictionary2Way<string, char> tmpSft_hsd_Out = new Dictionary2Way<string, char>();
            tmpSft_hsd_Out.Add(CultureHelperBasic.Inst.GetInvariantCulture("NotDefined"), 'x');
            tmpSft_hsd_Out.Add(CultureHelperBasic.Inst.GetInvariantCulture("SmoothShaft"), '0');
            tmpSft_hsd_Out.Add(CultureHelperBasic.Inst.GetInvariantCulture("FeatherKey"), '1');
            ShaftOptionChar = tmpSft_hsd_Out;
        }

        /// <summary>
        /// mayHaveEncoder and possibleShaft are kept so the copy constructor can rebuild the same
        /// parameter layout.
        /// </summary>
        bool mayHaveEncoder;
        /// <summary>
        /// Positions of the placeholder characters in GeneralOrderCode. A value of -1 means the
        /// option is not in the code.
        /// </summary>
        int shaftOptionIdx = -1;
        int encoderOptionIdx = -1;
        PrivalixMotorShaft possibleShaft = PrivalixMotorShaft.SmoothShaft;
        internal RotaryStepperOrderCode(string orderCode, PrivalixMotorShaft possShaft, bool hasEncoderOption, RotaryStepperAddDataModel mod = null)
            : base(CreateParameterDefinition(possShaft, hasEncoderOption), orderCode, mod)
        {
            // A single shaft flag is a power of two and leaves nothing to choose. Only a combined
            // value gets a placeholder, which is the first 'x' in the code.
            if (!MathUtil.IsPowerOfTwo(possShaft.Value))
                shaftOptionIdx = orderCode.IndexOf('x');
            // The encoder 'x' is searched for after the shaft placeholder; with no shaft option
            // the search starts at -1 + 1 = 0. For example, "AB-x-x" with both options gives shaft
            // position 3 and encoder position 5.
            if (hasEncoderOption)
                encoderOptionIdx = orderCode.IndexOf('x', shaftOptionIdx + 1);
            mayHaveEncoder = hasEncoderOption;
            possibleShaft = possShaft;
        }
        /// <summary>
        /// The encoder option is always enabled for this path.
        /// </summary>
        internal RotaryStepperOrderCode(RotaryStepperAddDataModel mod)
            : this(mod.GeneralOrderCode, mod.PossibleShaftOptions, true, mod)
        { }
        private RotaryStepperOrderCode(RotaryStepperOrderCode code)
            : this(code.GeneralOrderCode, code.possibleShaft, code.mayHaveEncoder, code.StepperArticleModel)
        { }

        internal RotaryStepperAddDataModel StepperArticleModel
        {
            get
            {
                return ArticleModel as RotaryStepperAddDataModel;
            }

        }

        /// <summary>
        /// shaftDict starts with NotDefined, so Count &gt; 2 means at least two allowed shafts.
        /// With only one, no shaft parameter is created. When neither option exists the method
        /// returns null rather than an empty array.
        /// </summary>
        private static ParameterDefinition[] CreateParameterDefinition(PrivalixMotorShaft possShaft, bool hasEncoderOption)
        {
            List <ParameterDefinition> pList = new List<ParameterDefinition>();
            Dictionary<string, string> shaftDict = new Dictionary<string, string>()
            {
                { "NotDefined", CultureHelperBasic.Inst.GetInvariantCulture("NotDefined") },                
            };
            foreach (var sft in EnumerationFlag<PrivalixMotorShaft>.GetAllFlags())
            {
                string invSft;
                if(possShaft.HasFlag(sft) && ShaftDict.TryGetValue(sft, out invSft))
                {
                    shaftDict.Add(invSft, CultureHelperBasic.Inst.GetInvariantCulture(invSft));
                }
            }
            if (shaftDict.Count > 2)
            {
                pList.Add(new EnumParameterDefinition(ShaftOptionName, CultureHelperBasic.Inst.GetInvariantCulture(ShaftOptionName),
                shaftDict.Values.ToList(), "", "",
                null, shaftDict));
            }


            if (hasEncoderOption)
                pList.Add(EncoderOption);
            if (pList.Count == 0)
                return null;
            return pList.ToArray();
        }

        /// <summary>
        /// True only when there is an encoder placeholder and the parameter value is 2, the
        /// WithEncoder entry.
        /// </summary>
        public bool HasEncoder
        {
            get
            {
                return encoderOptionIdx != -1 && GetIntParameter(EncoderOptionName) == 2;
            }
        }

        /// <summary>
        /// Replaces each placeholder with the character for the current text. For example,
        /// FeatherKey and NoEncoder turn "AB-x-x" into "AB-1-0". Options still at NotDefined keep
        /// 'x'.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sbCopy = new StringBuilder(GeneralOrderCode);
            if (shaftOptionIdx > 0)
                sbCopy[shaftOptionIdx] = ShaftOptionChar[GetTextParameter(ShaftOptionName)];
            if(encoderOptionIdx > 0)
                sbCopy[encoderOptionIdx] = EncoderOptionChar[GetTextParameter(EncoderOptionName)];
            return sbCopy.ToString();
        }

        /// <summary>
        /// Appends ", " plus the localized text of each present option whose value is not 0
        /// (NotDefined). The result is therefore either empty or starts with a separator.
        /// </summary>
        protected override string AdditionalDescriptionUnparsed(CultureInfo cult = null)
        {
            cult = CultureHelperBase.CheckCulture(cult);
            StringBuilder sb = new StringBuilder();
            if(shaftOptionIdx != -1 && GetIntParameter(ShaftOptionName) != 0)
                sb.Append(", ").Append(CultureHelperBasic.Inst.GetInvariantStringInCulture(GetTextParameter(ShaftOptionName), cult));
           if(encoderOptionIdx != -1 && GetIntParameter(EncoderOptionName) != 0)
                sb.Append(", ").Append(CultureHelperBasic.Inst.GetInvariantStringInCulture(GetTextParameter(EncoderOptionName), cult));

            return sb.ToString();
        }
        /// <summary>
        /// This type performs no check per parameter.
        /// </summary>
        protected override void checkParameter(uint idx)
        {            
        }
        /// <summary>
        /// Parses by filling in the placeholders from orderCode, then rendering and comparing. The
        /// comparison also checks every fixed character, not just the option characters.
        /// </summary>
        public override bool SetConfigurationFromOrderCode(string orderCode)
        {
            if (base.SetConfigurationFromOrderCode(orderCode))
            //if there is no unset option, we are fine
                return true;
            //else some options are unset, check if we are compatible
            if(orderCode.Length == GeneralOrderCode.Length)
            {
                // shftIdx and encIdx save the current parameter values, not positions, so a failed
                // match can restore them. A value of -1 marks an absent option.
                int shftIdx = shaftOptionIdx > 0 ? GetIntParameter(ShaftOptionName) : -1,
                    encIdx = encoderOptionIdx > 0 ? GetIntParameter(EncoderOptionName) : -1;
                if(shftIdx != -1)
                {
                    char shftChar = orderCode[shaftOptionIdx];
                    string setParam;
                    // An unrecognised character leaves the parameter unchanged. Its rendered
                    // character then differs from the input, so the comparison below fails.
                    if (ShaftOptionChar.BackwardDict.TryGetValue(shftChar, out setParam))
                    {
                        SetTextParameter(ShaftOptionName, setParam);
                    }
                }
                if(encIdx != -1)
                {
                    char encChar = orderCode[encoderOptionIdx];
                    string setParam;
                    if (EncoderOptionChar.BackwardDict.TryGetValue(encChar, out setParam))
                    {
                        SetTextParameter(EncoderOptionName, setParam);
                    }
                }
                //Now code should be equal, otherwise the input order code is wrong
                if (orderCode == ToString())
                    return true;
                else
                {
                    // Restores the saved values, so a rejected code leaves the configuration as it
                    // was. For example, with general code "AB-x-x", the input "AC-1-0" fails on
                    // the fixed 'C' and both options revert.
                    if (shftIdx != -1)
                        SetIntParameter(ShaftOptionName, shftIdx);
                    if (encIdx != -1)
                        SetIntParameter(EncoderOptionName, encIdx);
                }
            }
            // Reached on a length mismatch or a failed comparison.
            return false;
        }

        /// <summary>
        /// Works on a fresh copy with default values, so this instance is not changed. Index 1
        /// selects NoEncoder and the first allowed shaft in GetAllFlags order. The result is the
        /// general code with those characters filled in.
        /// </summary>
        public string StandardOrderCode()
        {
            RotaryStepperOrderCode stdOrderCode = new RotaryStepperOrderCode(this);
            for (uint i = 0; i < stdOrderCode.NrOfParameters; i++)
            {
                switch (stdOrderCode.GetParameterDefinition(i).propertyName)
                {
                    case ShaftOptionName:
                        stdOrderCode.SetParameter(i, 1);
                        break;
                    case EncoderOptionName:
                        stdOrderCode.SetParameter(i, 1);
                        break;
                    default:
                        break;
                }                
            }
            return stdOrderCode.ToString();
        }

    }
}
