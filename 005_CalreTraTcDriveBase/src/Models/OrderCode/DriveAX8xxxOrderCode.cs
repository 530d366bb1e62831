/*
 * Builds the order code of AX8- and MD8-prefixed drive modules, whose general code may hold an 'x'
 * wildcard for the safety option. A static constructor sets up two enum definitions of that option
 * and one two-way map, shared by both, between option texts and code characters.
 * createParameterDefinition picks a definition from the shape of the code. The constructor stores
 * the wildcard position. ToString writes the selected option's character there, and
 * SetConfigurationFromOrderCode reads a character back, keeping the new option only if the rebuilt
 * code equals the input.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Privalix.TcDriveCommon.Culture;
using Privalix.TcDriveCommon.Collections;
using Privalix.TcDriveCommon.Systems;



namespace CalreTra.TcDriveBase.Models.OrderCode
{
    /// <summary>
    /// A class defines a specific ax8xxx order code.
    /// </summary>
    public class DriveAX8xxxOrderCode : DriveOrderCode
    {
        public const string SafetyOptionName = "SafetyOption";
        private static readonly EnumParameterDefinition SafetyAX8xxxOption;

        /// <summary>
        /// Same name as the full variant but without NoSafety; chosen for codes whose first 'x' is
        /// followed by '1' and for the AX8128, AX85 and MD8 prefixes.
        /// </summary>
        private static readonly EnumParameterDefinition SafetyAX8xxxMultiFdbkOption;

        /// <summary>
        /// Maps each option's invariant text to its code character and back, for example STO to
        /// '1'; the NotDefined entry maps to 'x', so an unset option reproduces the wildcard
        /// unchanged.
        /// </summary>
        private static Dictionary2Way<string, char> SafetyAX8xxxOptionChar;

        /// <summary>
        /// Both 0 and -1 mean no wildcard, since every use tests for &gt; 0.
        /// </summary>
        private int safetyOptionIdx;

        internal DriveAX8xxxOrderCode(DriveModuleModel mod)
            : base(createParameterDefinition(mod.GeneralOrderCode), mod)
        {
            var fullOrderCode = mod.GeneralOrderCode;
            // MD8 codes get a position only with exactly one parameter, that is when
            // createParameterDefinition found an 'x'; for an AX8 code without 'x', IndexOf gives
            // -1.
            if ((fullOrderCode.StartsWith("AX8") || (fullOrderCode.StartsWith("MD8") && NrOfParameters == 1)))
            {
                safetyOptionIdx = fullOrderCode.IndexOf('x');
            }
        }

        static DriveAX8xxxOrderCode()
        {
            var safetyValues = new Dictionary<string, string>()
            {
               {"NotDefined", CultureHelperBasic.Inst.GetInvariantCulture("NotDefined")},
               {"NoSafety",   CultureHelperBasic.Inst.GetInvariantCulture("NoSafetyOption")},
               {"STO",        CultureHelperBasic.Inst.GetInvariantCulture("STO")},
               {"SafeMotion", CultureHelperBasic.Inst.GetInvariantCulture("SafeMotion")},
            };
            SafetyAX8xxxOption = new EnumParameterDefinition(SafetyOptionName, CultureHelperBasic.Inst.GetInvariantCulture(SafetyOptionName), safetyValues.Values.ToList(), "", "", null, safetyValues);

            SafetyAX8xxxOptionChar =
                new Dictionary2Way<string, char>()
               {
                   {safetyValues["NotDefined"], 'x'},
                   {safetyValues["NoSafety"], '0'},
                   {safetyValues["STO"], '1'},
                   {safetyValues["SafeMotion"], '2'},
               };

            var multiFdbkValues = new Dictionary<string, string>()
            {
               {"NotDefined", CultureHelperBasic.Inst.GetInvariantCulture("NotDefined")},
               {"STO",        CultureHelperBasic.Inst.GetInvariantCulture("STO")},
               {"SafeMotion", CultureHelperBasic.Inst.GetInvariantCulture("SafeMotion")},
            };
            SafetyAX8xxxMultiFdbkOption = new EnumParameterDefinition(SafetyOptionName, CultureHelperBasic.Inst.GetInvariantCulture(SafetyOptionName), multiFdbkValues.Values.ToList(), "", "", null, multiFdbkValues);
        }


        /// <summary>
        /// Runs inside the base constructor call, before any instance field is set, so it can only
        /// look at the code string. Example: if the first 'x' is followed by '1', the
        /// multi-feedback variant is returned; with any other following character and none of the
        /// listed prefixes, the full variant is returned.
        /// </summary>
        private static ParameterDefinition[] createParameterDefinition(string orderCode)
        {
            if (!orderCode.Contains('x'))
            {
                return new ParameterDefinition[0];
            }

            int idx = orderCode.IndexOf('x');
            if ((orderCode.Length > idx + 1 && orderCode[idx + 1] == '1') || orderCode.StartsWith("AX8128") || orderCode.StartsWith("AX85") || orderCode.StartsWith("MD8"))
            {
                return new ParameterDefinition[] { SafetyAX8xxxMultiFdbkOption };
            }

            return new ParameterDefinition[] { SafetyAX8xxxOption };
        }


        public override string ToString()
        {
            var sb = new StringBuilder(this.GeneralOrderCode);
            if (safetyOptionIdx > 0)
            {
                // The current option text is looked up in the two-way map, so the character
                // written is the one for that option.
                sb[safetyOptionIdx] = SafetyAX8xxxOptionChar[GetTextParameter(SafetyOptionName)];
            }

            return sb.ToString();
        }

        protected override string AdditionalDescriptionUnparsed(System.Globalization.CultureInfo cult = null)
        {
            var sb = new StringBuilder();
            // Only a nonzero option value adds a suffix: ", " followed by the option text
            // translated into cult.
            if (safetyOptionIdx > 0 && GetIntParameter(SafetyOptionName) != 0)
            {
                sb.Append(", ").Append(CultureHelperBasic.Inst.GetInvariantStringInCulture(GetTextParameter(SafetyOptionName), cult));
            }

            return sb.ToString();
        }

        public override bool SetConfigurationFromOrderCode(string orderCode)
        {
            // Base matching is tried first; the wildcard path below runs only when it fails.
            if (base.SetConfigurationFromOrderCode(orderCode))
            {
                return true;
            }
            // special ax-settings
            else if (safetyOptionIdx > 0 && orderCode.Length > safetyOptionIdx)
            {
                // Kept as an integer so it can be put back if the test below fails.
                var oldIntVal = GetIntParameter(SafetyOptionName);
                // The length check above keeps a string shorter than the wildcard position from
                // indexing past its end; such a string returns false.
                char safetyChar = orderCode[safetyOptionIdx];
                string resultValue;
                // A character missing from the map, such as '9', skips straight to the restore.
                if (SafetyAX8xxxOptionChar.BackwardDict.TryGetValue(safetyChar, out resultValue))
                {
                    // The option must be set before the check because ToString reads it; every
                    // other character of orderCode must then equal the general code for the
                    // comparison to pass.
                    SetTextParameter(SafetyOptionName, resultValue);
                    //fix if tested combination worked..
                    if (orderCode == this.ToString())
                    {
                        return true;
                    }
                }
                // restore old and fail...
                SetIntParameter(SafetyOptionName, oldIntVal);
            }

            // Also reached when there is no wildcard or orderCode is too short.
            return false;
        }
    }
}
