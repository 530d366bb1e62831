/*
 * Turns a general order code, in which 'x' characters mark option positions, into a code that can
 * be set up option by option, and parses such codes back into option values. Construction builds
 * parameter definitions for shaft, feedback, brake and, for AM88/AM87 codes, connector and cable
 * length, and records where each 'x' sits. The static constructor fills shared two-way maps
 * between each option's invariant text and its order-code character. ToString writes the chosen
 * characters into a copy of the general code, and SetConfigurationFromOrderCode reads them back.
 * It then checks the result by re-encoding it.
 */
using Privalix.TcDriveCommon.Collections;
using Privalix.TcDriveCommon.Culture;
using Privalix.TcDriveCommon.Helper;
using Privalix.TcDriveCommon.Systems;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace CalreTra.TcDriveBase.Models.OrderCode
{
    /// <summary>
    /// One instance holds one motor's option choices; the character positions live per instance,
    /// while definitions and char maps are shared through static fields.
    /// </summary>
    public class RotaryPmsmOrderCode : OrderCode
    {
        /// <summary>
        /// Parameter definitions are built before the base constructor runs, so the set of options
        /// depends only on the arguments, not on instance state.
        /// </summary>
        internal RotaryPmsmOrderCode(string orderCode, PrivalixMotorShaft possShaft, FeedbackDict.FeedbackEnum possFdbk, Boolean mayHaveBrake, Boolean hasFan = false, RotaryMotorAddDataModel mod = null)
            : base(CreateParameterDefinition(orderCode, possShaft, possFdbk, mayHaveBrake, hasFan), orderCode, mod)
        {
            // With no parameters, every position index stays 0, so ToString and the parser leave
            // the general code untouched.
            if(NrOfParameters != 0)
            {
                shaftOptionIdx = orderCode.IndexOf('x');
                // Each later position is the next 'x' after the previous one; for "ABxCxDx" the
                // shaft index is 2, feedback is 3 + "CxDx".IndexOf('x') = 4, and brake is 6. If no
                // further 'x' exists, IndexOf gives -1 and the index falls back to the previous
                // one.
                fdbkOptionIdx = orderCode.Substring(shaftOptionIdx + 1).IndexOf('x') + shaftOptionIdx + 1;
                brakeOptionIdx = orderCode.Substring(fdbkOptionIdx + 1).IndexOf('x') + fdbkOptionIdx + 1;
                // Only AM88/AM87 codes carry a connector position and a cable-length field after
                // the brake position.
                if (orderCode.StartsWith("AM88") || orderCode.StartsWith("AM87"))
                {
                    connectorOptionIdx = orderCode.Substring(brakeOptionIdx + 1).IndexOf('x') + brakeOptionIdx + 1;
                    lengthStart = orderCode.Substring(connectorOptionIdx + 1).IndexOf('x') + connectorOptionIdx + 1;
                    // The length field runs from the 'x' after the connector up to the last 'x' in
                    // the code, so it may span several characters.
                    lengthEnd = orderCode.LastIndexOf('x');
                }
            }
            
            // Kept so the private copy constructor can rebuild an identical definition set and so
            // encoding can pick the right brake map.
            possibleShaft = possShaft;
            possibleFdbk = possFdbk;
            this.mayHaveBrake = mayHaveBrake;
            motorHasFan = hasFan;
        }

        /// <summary>
        /// Takes the general code and allowed options from the model; the model's forced-cooling
        /// flag becomes the fan flag that selects the IP20/IP65 brake variants.
        /// </summary>
        internal RotaryPmsmOrderCode(RotaryMotorAddDataModel mod) : this(mod.GeneralOrderCode, mod.PossibleShaftOptions, mod.PossibleFeedbacks,
            mod.BrakePossible, mod.IsForcedCooling, mod)
        {
        }


        /// <summary>
        /// Rebuilt from the general code and option flags of the source rather than from its
        /// current parameter values.
        /// </summary>
        private RotaryPmsmOrderCode(RotaryPmsmOrderCode code) : this(code.GeneralOrderCode, code.possibleShaft, code.possibleFdbk, code.mayHaveBrake, code.motorHasFan, (RotaryMotorAddDataModel)code.MotorArticleModel)
        {
        }

        /// <summary>
        /// The 'as' cast yields null when the article model is of another type.
        /// </summary>
        internal RotaryPmsmAddDataModel MotorArticleModel => ArticleModel as RotaryPmsmAddDataModel;

        /// <summary>
        /// Brake definitions for the three motor variants; CreateParameterDefinition picks one of
        /// them by code prefix and fan flag.
        /// </summary>
        internal static readonly EnumParameterDefinition BrakeOptionConvection;
        internal static readonly EnumParameterDefinition BrakeOptionForcedCooling;
        internal static readonly EnumParameterDefinition BrakeOptionAM88;

        /// <summary>
        /// Two-way maps between option text and code character; the forward indexer encodes in
        /// ToString, and BackwardDict decodes in SetConfigurationFromOrderCode.
        /// </summary>
        internal static Dictionary2Way<String, Char> BrakeOptionConvectionChar;
        internal static Dictionary2Way<String, Char> BrakeOptionForcedCoolingChar;
        internal static Dictionary2Way<String, Char> BrakeOptionAM88Char;

        internal static readonly EnumParameterDefinition ConnectorOptionAM88;
        internal static Dictionary2Way<String, Char> ConnectorOptionAM88Char;
        internal static Dictionary2Way<String, Char> ShaftOptionAM88Char;

        internal static Dictionary2Way<String, Char> ShaftOptionChar;


        /// <summary>
        /// Each char map is keyed by the same invariant strings that the matching enum definition
        /// lists, so a text read from a parameter can be looked up directly.
        /// </summary>
        static RotaryPmsmOrderCode()
        {
            Dictionary<string, string> conv = new Dictionary<string, string>(){
                {"NotDefined", CultureHelperBasic.Inst.GetInvariantCulture("NotDefined") },
                {"NoBrake", CultureHelperBasic.Inst.GetInvariantCulture("NoBrake") },
                {"HoldingBrake", CultureHelperBasic.Inst.GetInvariantCulture("HoldingBrake") }
            };
            Dictionary<string, string> fc = new Dictionary<string, string>(){
                {"NotDefined", CultureHelperBasic.Inst.GetInvariantCulture("NotDefined") },
                {"NoBrakeIP20", CultureHelperBasic.Inst.GetInvariantCulture("NoBrakeIP20Fan") },
                {"HoldingBrakeIP20", CultureHelperBasic.Inst.GetInvariantCulture("HoldingBrakeIP20Fan") },
                {"NoBrakeIP65", CultureHelperBasic.Inst.GetInvariantCulture("NoBrakeIP65Fan") },
                {"HoldingBrakeIP65", CultureHelperBasic.Inst.GetInvariantCulture("HoldingBrakeIP65Fan") }
            };
            // Starts as a copy of the convection options, so AM88 codes share NotDefined, NoBrake
            // and HoldingBrake and add the two sealing-air variants.
            Dictionary<string, string> am88 = new Dictionary<string, string>(conv)
            {
                {"NoBrakeSealingAir", CultureHelperBasic.Inst.GetInvariantCulture("NoBrakeSealingAir") },
                {"HoldingBrakeSealingAir", CultureHelperBasic.Inst.GetInvariantCulture("HoldingBrakeSealingAir") }
            };
            BrakeOptionConvection = new EnumParameterDefinition(BrakeOptionName, CultureHelperBasic.Inst.GetInvariantCulture(BrakeOptionName),
                conv.Values.ToList(), xmlDict: conv);
            // The extra dictionary pairs the plain "NoBrake" and "HoldingBrake" keys with the IP20
            // fan texts.
            BrakeOptionForcedCooling = new EnumParameterDefinition(BrakeOptionName, CultureHelperBasic.Inst.GetInvariantCulture(BrakeOptionName),
                fc.Values.ToList(), "", "", new Dictionary<string, string>() { { "NoBrake", fc["NoBrakeIP20"] }, { "HoldingBrake", fc["HoldingBrakeIP20"] } }, xmlDict: fc);
            BrakeOptionAM88 = new EnumParameterDefinition(BrakeOptionName, CultureHelperBasic.Inst.GetInvariantCulture(BrakeOptionName),
                am88.Values.ToList(), xmlDict: am88);
            
            // 'x' stands for NotDefined in every map, so an unselected option leaves the
            // placeholder unchanged in the encoded code.
            BrakeOptionAM88Char = new Dictionary2Way<String, Char>
            {
                { am88["NotDefined"], 'x' },
                { am88["NoBrake"], '0' },
                { am88["HoldingBrake"], '1' },
                { am88["NoBrakeSealingAir"], '2' },
                { am88["HoldingBrakeSealingAir"], '3' }
            };
            BrakeOptionConvectionChar = new Dictionary2Way<String, Char>
            {
                { conv["NotDefined"], 'x' },
                { conv["NoBrake"], '0' },
                { conv["HoldingBrake"], '1' }
            };
            // Forced-cooled motors encode brake and protection class together as letters A to D
            // instead of digits.
            BrakeOptionForcedCoolingChar = new Dictionary2Way<String, Char>
            {
                { fc["NotDefined"], 'x' },
                { fc["NoBrakeIP20"], 'A' },
                { fc["HoldingBrakeIP20"], 'B' },
                { fc["NoBrakeIP65"], 'C' },
                { fc["HoldingBrakeIP65"], 'D' }
            };

            Dictionary<string, string> con = new Dictionary<string, string>(){
                {"NotDefined", CultureHelperBasic.Inst.GetInvariantCulture("NotDefined") },
                {"M23Speedtec", CultureHelperBasic.Inst.GetInvariantCulture("M23Speedtec") },
                {"DirectConnectionAX5000", CultureHelperBasic.Inst.GetInvariantCulture("DirectConnectionAX5000") },
                {"DirectConnectionAX8000", CultureHelperBasic.Inst.GetInvariantCulture("DirectConnectionAX8000") }
            };
            ConnectorOptionAM88 = new EnumParameterDefinition(ConnectorOptionName, CultureHelperBasic.Inst.GetInvariantCulture(ConnectorOptionName),
                con.Values.ToList(), xmlDict: con);

            ConnectorOptionAM88Char = new Dictionary2Way<String, Char>
            {
                { con["NotDefined"], 'x' },
                { con["M23Speedtec"], '0' },
                { con["DirectConnectionAX5000"], '2' },
                { con["DirectConnectionAX8000"], '3' }
            };

            // AM88/AM87 codes use their own shaft texts, with digits 0 and 1 standing for IP69
            // variants.
            ShaftOptionAM88Char = new Dictionary2Way<String, Char>
            {
                { CultureHelperBasic.Inst.GetInvariantCulture("NotDefined"), 'x' },
                { CultureHelperBasic.Inst.GetInvariantCulture("SmoothShaftIP69"), '0' },
                { CultureHelperBasic.Inst.GetInvariantCulture("FeatherKeyIP69"), '1' }
            };


            // Shaft characters for all other codes; the digits 2 to 5 stand for sealing-ring and
            // sealing-air variants.
            ShaftOptionChar = new Dictionary2Way<String, Char>
            {
                { CultureHelperBasic.Inst.GetInvariantCulture("NotDefined"), 'x' },
                { CultureHelperBasic.Inst.GetInvariantCulture("SmoothShaft"), '0' },
                { CultureHelperBasic.Inst.GetInvariantCulture("FeatherKey"), '1' },
                { CultureHelperBasic.Inst.GetInvariantCulture("SmoothShaftIP65"), '2' },
                { CultureHelperBasic.Inst.GetInvariantCulture("FeatherKeyIP65"), '3' },
                { CultureHelperBasic.Inst.GetInvariantCulture("SmoothShaftIP65SealingAir"), '4' },
                { CultureHelperBasic.Inst.GetInvariantCulture("FeatherKeyIP65SealingAir"), '5' }
        };

        }

        /// <summary>
        /// Offers only the shaft variants allowed by the flags in shaft, plus NotDefined, and
        /// returns null when no real choice remains.
        /// </summary>
        internal static EnumParameterDefinition CreateShaftOptions(PrivalixMotorShaft shaft, string orderCode)
        {
            Dictionary<string, string> shaftOpt = new Dictionary<string, string>();
            Dictionary<string, string> shaftPropName = new Dictionary<string, string>();

            shaftOpt.Add("NotDefined", CultureHelperBasic.Inst.GetInvariantCulture("NotDefined"));

            // AM88/AM87 codes offer only the IP69 shaft texts; the other flags are ignored for
            // them.
            if (orderCode.StartsWith("AM88") || orderCode.StartsWith("AM87"))
            {
                shaftOpt.Add("SmoothShaftIP69", CultureHelperBasic.Inst.GetInvariantCulture("SmoothShaftIP69"));
                if (shaft.HasFlag(PrivalixMotorShaft.FeatherKeyGroove))
                {
                    shaftOpt.Add("FeatherKeyIP69", CultureHelperBasic.Inst.GetInvariantCulture("FeatherKeyIP69"));
                }
            }
            else
            {
                shaftOpt.Add("SmoothShaft", CultureHelperBasic.Inst.GetInvariantCulture("SmoothShaft"));
                if (shaft.HasFlag(PrivalixMotorShaft.FeatherKeyGroove))
                {
                    shaftOpt.Add("FeatherKey", CultureHelperBasic.Inst.GetInvariantCulture("FeatherKey"));
                }
                if (shaft.HasFlag(PrivalixMotorShaft.SealingRingSmoothShaft))
                {
                    String ip65 = CultureHelperBasic.Inst.GetInvariantCulture("SmoothShaftIP65");
                    shaftOpt.Add("SmoothShaftIP65", ip65);
                    // Maps the IP67 text onto the IP65 entry and is handed on as text
                    // substitutions for the definition.
                    shaftPropName.Add(CultureHelperBasic.Inst.GetInvariantCulture("SmoothShaftIP67"), ip65);
                }
                if (shaft.HasFlag(PrivalixMotorShaft.SealingRingFeatherKeyGroove))
                {
                    String ip65 = CultureHelperBasic.Inst.GetInvariantCulture("FeatherKeyIP65");
                    shaftOpt.Add("FeatherKeyIP65", ip65);
                    shaftPropName.Add(CultureHelperBasic.Inst.GetInvariantCulture("FeatherKeyIP67"), ip65);
                }
                if (shaft.HasFlag(PrivalixMotorShaft.SealingRingSmoothShaftSealingAir))
                {
                    shaftOpt.Add("SmoothShaftIP65SealingAir", CultureHelperBasic.Inst.GetInvariantCulture("SmoothShaftIP65SealingAir"));
                }
                if (shaft.HasFlag(PrivalixMotorShaft.SealingRingFeatherKeySealingAir))
                {
                    shaftOpt.Add("FeatherKeyIP65SealingAir", CultureHelperBasic.Inst.GetInvariantCulture("FeatherKeyIP65SealingAir"));
                }
            }
            // NotDefined plus a single option (Count 2) means the shaft is fixed, so no parameter
            // is created; for example, an AM88 code without FeatherKeyGroove gives only NotDefined
            // and SmoothShaftIP69.
            if(shaftOpt.Count > 2)
            {
                return new EnumParameterDefinition(ShaftOptionName, CultureHelperBasic.Inst.GetInvariantCulture(ShaftOptionName),
                    shaftOpt.Values.ToList(), xmlDict: shaftOpt, enumTextSubs: shaftPropName.Count>0? shaftPropName: null);
            }
            return null;
        }

        /// <summary>
        /// Builds one feedback option for each single allowed feedback flag and returns null when
        /// at most one is allowed, for the same reason as the shaft options.
        /// </summary>
        internal static EnumParameterDefinition CreateFeedbackOptions(FeedbackDict.FeedbackEnum possibleFeedbacks)
        {
            Dictionary<string, string> fdbck = new Dictionary<string, string>();
            fdbck.Add("NotDefined", CultureHelperBasic.Inst.GetInvariantCulture("NotDefined"));
            foreach (FeedbackDict.FeedbackEnum fb in Enum.GetValues(typeof(FeedbackDict.FeedbackEnum)))
            {
                // x & (x - 1) == 0 keeps only single-bit values, so combined members are skipped:
                // 4 & 3 = 0 is kept, while 6 & 5 = 4 is dropped.
                if (possibleFeedbacks.HasFlag(fb) && fb != FeedbackDict.FeedbackEnum.None && (((int)fb & ((int)fb - 1)) == 0))
                {
                    // The key is the feedback's order character, so two allowed feedbacks that
                    // share a character would make Add throw.
                    fdbck.Add(FeedbackDict.GetFeedbackOrderChar(fb).ToString(), (FeedbackDict.GetNameList(fb)).FirstOrDefault());
                }
            }
            if(fdbck.Count > 2)
            {
                return new EnumParameterDefinition(FeedbackOptionName, CultureHelperBasic.Inst.GetInvariantCulture(FeedbackOptionName),
                    fdbck.Values.ToList(), xmlDict: fdbck);
            }
            return null;
        }

        /// <summary>
        /// The order shaft, feedback, brake, connector, cable length sets the parameter indices
        /// that StandardMotorOrderCode walks through.
        /// </summary>
        private static ParameterDefinition[] CreateParameterDefinition(string orderCode, PrivalixMotorShaft possShaft,
            FeedbackDict.FeedbackEnum possFdbk, Boolean mayHaveBrake, Boolean isForcedCooling)
        {
            List<ParameterDefinition> pDefs = new List<ParameterDefinition>();

            // The factory is called again for the add, so the definition that is stored is a
            // second, equal instance.
            if (CreateShaftOptions(possShaft, orderCode) != null)
            {
                pDefs.Add(CreateShaftOptions(possShaft, orderCode));
            }

            if (CreateFeedbackOptions(possFdbk) != null)
            {
                pDefs.Add(CreateFeedbackOptions(possFdbk));
            }

            if (mayHaveBrake)
            {
                if (orderCode.StartsWith("AM88") || orderCode.StartsWith("AM87"))
                {
                    pDefs.Add(BrakeOptionAM88);
                }
                else if (!isForcedCooling)
                {
                    pDefs.Add(BrakeOptionConvection);
                }
                else
                {
                    pDefs.Add(BrakeOptionForcedCooling);
                }
            }

            if (orderCode.StartsWith("AM88") || orderCode.StartsWith("AM87"))
            {
                // The list order fixes the values: index 1 is M23Speedtec, which
                // StandardMotorOrderCode selects.
                pDefs.Add(new EnumParameterDefinition(ConnectorOptionName, CultureHelperBasic.Inst.GetInvariantCulture(ConnectorOptionName),
                    new List<string>() {
                        CultureHelperBasic.Inst.GetInvariantCulture("NotDefined"),
                        CultureHelperBasic.Inst.GetInvariantCulture("M23Speedtec"),
                        CultureHelperBasic.Inst.GetInvariantCulture("DirectConnectionAX5000"),
                        CultureHelperBasic.Inst.GetInvariantCulture("DirectConnectionAX8000")
                    }));

                // Cable length is a free scalar; checkParameter rejects negative values, and
                // ToString writes it times ten.
                pDefs.Add(new ParseValueParameterDefinition(CableLengthName, CultureHelperBasic.Inst.GetInvariantCulture(CableLengthName), UnitType.SCALAR));
            }

            return pDefs.ToArray();
        }

        /// <summary>
        /// Builds a fresh instance and sets each option to its first real choice, index 1 after
        /// NotDefined, with feedback picked by a fixed priority.
        /// </summary>
        private RotaryPmsmOrderCode StandardMotorOrderCode()
        {
            RotaryPmsmOrderCode orderCode = new RotaryPmsmOrderCode(this);
            for(uint i = 0; i < orderCode.NrOfParameters; i++)
            {
                switch(orderCode.GetParameterDefinition(i).propertyName)
                {
                    case ShaftOptionName:
                        orderCode.SetParameter(i, 1);
                        break;
                    case FeedbackOptionName:
                        // Priority is Oct18BitST, then Resolver, then HiperfaceSkmMT, then the
                        // 24-bit group; if none of these is allowed, the feedback keeps the value
                        // it got at construction.
                        if((orderCode.possibleFdbk & FeedbackDict.FeedbackEnum.Oct18BitST) != 0)
                        {
                            orderCode.SetTextParameter(i, FeedbackDict.GetName(FeedbackDict.FeedbackEnum.Oct18BitST));
                        }else if((orderCode.possibleFdbk & FeedbackDict.FeedbackEnum.Resolver) != 0)
                        {
                            orderCode.SetTextParameter(i, FeedbackDict.GetName(FeedbackDict.FeedbackEnum.Resolver));
                        }
                        else if ((orderCode.possibleFdbk & FeedbackDict.FeedbackEnum.HiperfaceSkmMT) != 0)
                        {
                            orderCode.SetTextParameter(i, FeedbackDict.GetName(FeedbackDict.FeedbackEnum.HiperfaceSkmMT));
                        }
                        else if((orderCode.possibleFdbk & FeedbackDict.FeedbackEnum.Oct24BitST_Safe) != 0)
                        {
                            // The test is on the Oct24BitST_Safe bit, but the text set is the name
                            // of AllOct24Bit.
                            orderCode.SetTextParameter(i, FeedbackDict.GetName(FeedbackDict.FeedbackEnum.AllOct24Bit));
                        }
                        break;
                    case BrakeOptionName:
                        orderCode.SetParameter(i, 1);
                        break;
                    case ConnectorOptionName:
                        orderCode.SetParameter(i, 1);
                        break;
                }
            }
            return orderCode;
        }

        /// <summary>
        /// Returns the standard code as a string, with an optional holding brake and an optional
        /// feedback that overrides the standard one.
        /// </summary>
        public String StandardOrderCode(Boolean withBrake = false, FeedbackDict.FeedbackEnum? fdbk = null)
        {
            RotaryPmsmOrderCode standardCode = StandardMotorOrderCode();
            if(standardCode.HasParameter(BrakeOptionName))
            {
                // In every brake definition index 1 is a no-brake entry and index 2 a
                // holding-brake entry (HoldingBrake or HoldingBrakeIP20).
                standardCode.SetIntParameter(BrakeOptionName, withBrake? 2 : 1);
            }
            // The requested feedback is applied only when it overlaps the allowed bitmask;
            // otherwise the priority choice stays.
            if (fdbk != null && (standardCode.possibleFdbk & (FeedbackDict.FeedbackEnum)fdbk) != 0)
            {
                // If setting the feedback text throws, the exception is swallowed and the priority
                // choice is kept.
                try
                {
                    standardCode.SetTextParameter(FeedbackOptionName, FeedbackDict.GetName((FeedbackDict.FeedbackEnum)fdbk));
                }
                catch (Exception)
                {

                }
            }
            return standardCode.ToString();
        }


        /// <summary>
        /// Copies the general code and overwrites each recorded 'x' position with the character for
        /// the current selection; positions without a parameter keep their 'x'.
        /// </summary>
        public override string ToString()
        {
            StringBuilder builder = new StringBuilder(GeneralOrderCode);

            // The prefix decides which shaft map applies, just as in CreateShaftOptions and the
            // parser.
            if (shaftOptionIdx > 0)
            {
                if (builder.ToString().StartsWith("AM88") || builder.ToString().StartsWith("AM87"))
                {
                    builder[shaftOptionIdx] = ShaftOptionAM88Char[GetTextParameter(ShaftOptionName)];
                }
                else
                {
                    builder[shaftOptionIdx] = ShaftOptionChar[GetTextParameter(ShaftOptionName)];
                }
            }

            // Feedback index 0 is NotDefined, which leaves the 'x' in place.
            if (fdbkOptionIdx > 0 && GetIntParameter(FeedbackOptionName) > 0)
            {
                FeedbackDict.FeedbackEnum fdbk = FeedbackDict.GetFeedbackFromName(GetTextParameter(FeedbackOptionName));
                builder[fdbkOptionIdx] = FeedbackDict.GetFeedbackOrderChar(fdbk);
            }

            if (brakeOptionIdx > 0)
            {
                if ((builder.ToString().StartsWith("AM88") || builder.ToString().StartsWith("AM87")) && mayHaveBrake)
                {
                    builder[brakeOptionIdx] = BrakeOptionAM88Char[GetTextParameter(BrakeOptionName)];
                }
                else
                {
                    // Without a brake parameter the position still gets a fixed no-brake
                    // character: 'A' (no brake, IP20) with a fan, '0' without.
                    if (motorHasFan && mayHaveBrake)
                    {
                        builder[brakeOptionIdx] = BrakeOptionForcedCoolingChar[GetTextParameter(BrakeOptionName)];
                    }
                    else if (!motorHasFan && mayHaveBrake)
                    {
                        builder[brakeOptionIdx] = BrakeOptionConvectionChar[GetTextParameter(BrakeOptionName)];
                    }
                    else if (motorHasFan)
                    {
                        builder[brakeOptionIdx] = 'A';
                    }
                    else
                    {
                        builder[brakeOptionIdx] = '0';
                    }
                }
            }

            if (connectorOptionIdx > 0)
            {
                builder[connectorOptionIdx] = ConnectorOptionAM88Char[GetTextParameter(ConnectorOptionName)];
            }

            // A length of 0 counts as unset and leaves the 'x' characters in the field.
            if (lengthStart != 0 && lengthEnd != 0 && GetIntParameter(CableLengthName) != 0)
            {
                int l = GetIntParameter(CableLengthName) * 10;
                // Stored in tenths and zero-padded to the field width; for a three-character
                // field, 5 becomes 50 and then "050".
                string lengthString = l.ToString("D" + (lengthEnd - lengthStart + 1).ToString());
              
                for (int i = lengthStart; i <= lengthEnd; i++)
                {
                    builder[i] = lengthString[i - lengthStart];
                }
            }


            return builder.ToString();
        }

        /// <summary>
        /// Builds a suffix such as ", &lt;shaft&gt;, &lt;feedback&gt;" from the selected options in
        /// the requested culture, skipping any option at index 0 or without a position.
        /// </summary>
        protected override string AdditionalDescriptionUnparsed(System.Globalization.CultureInfo cult)
        {
            cult = CultureHelperBase.CheckCulture(cult);
            StringBuilder s = new StringBuilder();
            // Non-breaking spaces keep "l = 5 m" together on one line.
            Char ns = '\u00A0';
            if(shaftOptionIdx > 0 && GetIntParameter(ShaftOptionName) != 0)
            {
                s.Append(", ").Append(CultureHelperBasic.Inst.GetInvariantStringInCulture(GetTextParameter(ShaftOptionName), cult));
            }
            if (fdbkOptionIdx > 0 && GetIntParameter(FeedbackOptionName) != 0)
            {
                s.Append(", ").Append(CultureHelperBasic.Inst.GetInvariantStringInCulture(GetTextParameter(FeedbackOptionName), cult));
            }
            // HasParameter is checked because motors without a brake option have a brake position
            // but no brake parameter.
            if (brakeOptionIdx > 0 && HasParameter(BrakeOptionName) && GetIntParameter(BrakeOptionName) != 0)
            {
                s.Append(", ").Append(CultureHelperBasic.Inst.GetInvariantStringInCulture(GetTextParameter(BrakeOptionName), cult));
            }
            if (connectorOptionIdx > 0 && GetIntParameter(ConnectorOptionName) != 0)
            {
                s.Append(", ").Append(CultureHelperBasic.Inst.GetInvariantStringInCulture(GetTextParameter(ConnectorOptionName), cult));
            }
            if (lengthStart > 0 && lengthEnd > 0 && GetIntParameter(CableLengthName) != 0)
            {
                s.Append(", ").Append(CultureHelperBasic.Inst.GetInvariantStringInCulture(CableLengthName, cult))
                    .Append(ns.ToString() + "l" + ns.ToString() + "=" + ns.ToString());
                s.Append((int)GetParameter(CableLengthName)).Append(ns.ToString() + "m");
            }
            
            return s.ToString();
        }

        /// <summary>
        /// Only the cable length is validated; a negative value throws with a lower bound of 0.
        /// </summary>
        protected override void checkParameter(uint idx)
        {
            if(GetParameterDefinition(idx).propertyName == CableLengthName && GetParameter(idx) < 0)
            {
                throw new ParametrizationLowBoundException(this, idx, 0, true, nameof(RotaryPmsmOrderCode));
            }
        }


        /// <summary>
        /// Tries the base parser first; if that fails, it decodes each option position, re-encodes,
        /// and either accepts the result or restores the earlier values.
        /// </summary>
        public override Boolean SetConfigurationFromOrderCode(String orderCode)
        {
            if (base.SetConfigurationFromOrderCode(orderCode))
            {
                return true;
            }

            // Snapshots the current values so they can be restored; -1 marks a field this code
            // does not have.
            Int32 shaftOption = (shaftOptionIdx > 0) ? GetIntParameter(ShaftOptionName) : -1;
            Int32 feedbackOption = (fdbkOptionIdx > 0) ? GetIntParameter(FeedbackOptionName) : -1;
            Int32 brakeOption = (brakeOptionIdx > 0 && HasParameter(BrakeOptionName)) ? GetIntParameter(BrakeOptionName) : -1;
            Int32 connectorOption = (connectorOptionIdx > 0) ? GetIntParameter(ConnectorOptionName) : -1;
            Int32 lengthOption = (lengthStart > 0 && lengthEnd > 0) ? GetIntParameter(CableLengthName) : -1;

            Char c;
            String s;
            if (shaftOption != -1)
            {
                c = orderCode[shaftOptionIdx];
                s = null;
                if (orderCode.StartsWith("AM88") || orderCode.StartsWith("AM87"))
                {
                    // An unknown character leaves s null, so the shaft parameter keeps its value.
                    ShaftOptionAM88Char.BackwardDict.TryGetValue(c, out s);
                }
                else
                {
                    ShaftOptionChar.BackwardDict.TryGetValue(c, out s);
                }
                if (s != null)
                {
                    SetTextParameter(ShaftOptionName, s);
                }
            }

            if (feedbackOption != -1)
            {
                c = orderCode[fdbkOptionIdx];
                // A feedback character that maps to None resets the feedback to NotDefined instead
                // of keeping the old value.
                FeedbackDict.FeedbackEnum fdbk = FeedbackDict.GetFeedbackFromOrderChar(c);
                if (fdbk != FeedbackDict.FeedbackEnum.None)
                {
                    SetTextParameter(FeedbackOptionName, FeedbackDict.GetNameList(fdbk)[0]);
                }
                else
                {
                    SetTextParameter(FeedbackOptionName, CultureHelperBasic.Inst.GetInvariantCulture("NotDefined"));
                }
            }

            if (brakeOption != -1)
            {
                c = orderCode[brakeOptionIdx];
                s = null;
                // Decoding picks the brake map the same way ToString does; without a brake
                // parameter, brakeOption is -1 and this block is skipped.
                if (orderCode.StartsWith("AM88") || orderCode.StartsWith("AM87"))
                {
                    if (mayHaveBrake)
                    {
                        BrakeOptionAM88Char.BackwardDict.TryGetValue(c, out s);
                    }
                }
                else
                {
                    if (motorHasFan && mayHaveBrake)
                    {
                        BrakeOptionForcedCoolingChar.BackwardDict.TryGetValue(c, out s);
                    }
                    else if (!motorHasFan && mayHaveBrake)
                    {
                        BrakeOptionConvectionChar.BackwardDict.TryGetValue(c, out s);
                    }
                }
                if (s != null)
                {
                    SetTextParameter(BrakeOptionName, s);
                }
            }

            if (connectorOption != -1)
            {
                c = orderCode[connectorOptionIdx];
                s = null;
                if (ConnectorOptionAM88Char.BackwardDict.TryGetValue(c, out s))
                {
                    SetTextParameter(ConnectorOptionName, s);
                }
            }

            if (lengthOption != -1)
            {
                int l = -1;
                String lS = orderCode.Substring(lengthStart, lengthEnd-lengthStart + 1);
                
                if(Int32.TryParse(lS, out l))
                {
                    // The field holds tenths, so "050" parses to 50 and stores 5.
                    SetIntParameter(CableLengthName, l/10);
                }
                // A field starting with 'x' means no length; TryParse fails on it, and the length
                // is set to 0.
                if (lS.StartsWith("x"))
                {
                    SetIntParameter(CableLengthName, 0);
                }
            }

            // Accepting only an exact round trip also rejects codes whose fixed characters differ
            // from this instance's general code.
            if (orderCode == ToString())
            {
                return true;
            }

            // On failure every decoded field is restored from the snapshot, so a rejected code
            // leaves the configuration as it was.
            if (shaftOption != -1)
            {
                SetIntParameter(ShaftOptionName, shaftOption);
            }

            if (feedbackOption != -1)
            {
                SetIntParameter(FeedbackOptionName, feedbackOption);
            }

            if (brakeOption != -1)
            {
                SetIntParameter(BrakeOptionName, brakeOption);
            }

            if (connectorOption != -1)
            {
                SetIntParameter(ConnectorOptionName, connectorOption);
            }

            if (lengthOption != -1)
            {
                SetIntParameter(CableLengthName, lengthOption);
            }

            return false;
        }


        /// <summary>
        /// Index 0 means "no such position"; every check uses &gt; 0, so a placeholder at position
        /// 0 would be ignored.
        /// </summary>
        private int shaftOptionIdx = 0;
        private int fdbkOptionIdx = 0;
        private int brakeOptionIdx = 0;
        private int connectorOptionIdx = 0;
        private int lengthStart = 0;
        private int lengthEnd = 0;
        private Boolean motorHasFan = false;
        private PrivalixMotorShaft possibleShaft = PrivalixMotorShaft.SmoothShaft;
        /// <summary>
        /// Bitmask of allowed feedbacks, tested with &amp; in StandardMotorOrderCode and
        /// StandardOrderCode.
        /// </summary>
        private FeedbackDict.FeedbackEnum possibleFdbk = FeedbackDict.FeedbackEnum.All;
        private Boolean mayHaveBrake = true;


        /// <summary>
        /// True whenever the motor allows a brake, regardless of which brake option is selected.
        /// </summary>
        public Boolean HasBrakeProperty => mayHaveBrake;

        /// <summary>
        /// Reads the brake index: null when NotDefined, true for the holding-brake entries, false
        /// for no-brake entries or when the motor has no brake option.
        /// </summary>
        public Boolean? BrakeIsSelected
        {
            get
            {
                if (HasBrakeProperty)
                {
                    switch (GetIntParameter(BrakeOptionName))
                    {
                        case 0:
                            return null;
                        case 1:
                        // Index 3 is NoBrakeIP65 or NoBrakeSealingAir, both without a brake.
                        case 3:
                            return false;
                        case 2:
                        // Index 4 is HoldingBrakeIP65 or HoldingBrakeSealingAir, both with a
                        // brake.
                        case 4:
                            return true;
                        default:
                            break;
                    }
                }
                return false;
            }
        }
    }
}
