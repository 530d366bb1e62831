/*
 * Builds gearbox order codes whose general code may hold an 'x' wildcard for the output shaft
 * design. A static constructor defines one enum parameter and a two-way map from option texts to
 * code characters. Shaft and hollow-shaft geometries get that parameter. ToString writes the
 * selected option's character at the wildcard. SetConfigurationFromOrderCode reads a character
 * back from a code of the same length and keeps it only if the rebuilt code matches.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

using Privalix.TcDriveCommon.Culture;
using Privalix.TcDriveCommon.Collections;
using Privalix.TcDriveCommon.Systems;

namespace CalreTra.TcDriveBase.Models.OrderCode
{
    public class GearboxOrderCode : OrderCode
    {
        private static readonly EnumParameterDefinition ShaftOption;
        /// <summary>
        /// Maps each shaft option's invariant text to its code character and back; NotDefined maps
        /// to 'x', so an unset option reproduces the wildcard.
        /// </summary>
        private static Dictionary2Way<string, char> ShaftOptionChar;

        private int shaftConfPos = -1;

        internal GearboxOrderCode(GearboxModel mod) : base(createParameterDefinition(mod.OutputGeometry), mod.GeneralOrderCode, mod)
        {
            // Every non-flange geometry takes the first 'x' as the wildcard position; IndexOf
            // gives -1 when there is none, and every use tests for > 0.
            if (mod.OutputGeometry != GearboxOutputGeometry.Flange)
            {
                shaftConfPos = mod.GeneralOrderCode.IndexOf('x');
            }
            else
            {
                shaftConfPos = -1;
            }
        }

        static GearboxOrderCode()
        {
            var shaftValues = new Dictionary<string, string>()
            {
                   {"NotDefined",    CultureHelperBasic.Inst.GetInvariantCulture("NotDefined")},
                   {"SmoothShaft",   CultureHelperBasic.Inst.GetInvariantCulture("SmoothShaft")},
                   {"FeatherKey",    CultureHelperBasic.Inst.GetInvariantCulture("FeatherKey")},
            };
            ShaftOption = new EnumParameterDefinition(ShaftOptionName,
                CultureHelperBasic.Inst.GetInvariantCulture(ShaftOptionName), shaftValues.Values.ToList(), "", "", null, shaftValues);
            ShaftOptionChar =
            new Dictionary2Way<string, char>()
            {
                {shaftValues["NotDefined"], 'x'},
                {shaftValues["SmoothShaft"], '0'},
                {shaftValues["FeatherKey"], '1'},
            };
        }

        /// <summary>
        /// Called within the base constructor call, so it can only use the geometry; flange and any
        /// other geometry get no parameters.
        /// </summary>
        private static ParameterDefinition[] createParameterDefinition(GearboxOutputGeometry outputGeometry)
        {
            if (outputGeometry == GearboxOutputGeometry.Shaft || outputGeometry == GearboxOutputGeometry.HollowShaft)
            {
                return new ParameterDefinition[] { ShaftOption };
            }
            return new ParameterDefinition[0];
        }


        public override string ToString()
        {
            StringBuilder sb = new StringBuilder(this.GeneralOrderCode);
            if (shaftConfPos > 0)
            {
                // Parameter 0 is read by index, which is ShaftOption because it is the only
                // definition. Example: FeatherKey writes '1' at the wildcard.
                sb[shaftConfPos] = ShaftOptionChar[GetTextParameter(0)];
            }

            return sb.ToString();
        }

        protected override string AdditionalDescriptionUnparsed(CultureInfo cult = null)
        {
            // cult is passed through CheckCulture before it is used for the translation below.
            cult = CultureHelperBase.CheckCulture(cult);
            StringBuilder sb = new StringBuilder();
            if (shaftConfPos > 0 && GetIntParameter(0) != 0)
            {
                sb.Append(", ").Append(CultureHelperBasic.Inst.GetInvariantStringInCulture(GetTextParameter(ShaftOptionName), cult));
            }

            return sb.ToString();
        }

        protected override void checkParameter(uint idx)
        {
        }

        public override bool SetConfigurationFromOrderCode(string orderCode)
        {
            if (base.SetConfigurationFromOrderCode(orderCode))
            {
                return true;
            }
            // special gbox-settings
            else if (orderCode.Length == GeneralOrderCode.Length && shaftConfPos > 0)
            {
                // Saved as an integer so a failed test can restore it.
                var oldIntVal = GetIntParameter(ShaftOptionName);
                char outputChar = orderCode[shaftConfPos];
                string resultValue;
                if (ShaftOptionChar.BackwardDict.TryGetValue(outputChar, out resultValue))
                {
                    this.SetTextParameter(ShaftOptionName, resultValue);

                    //fix if tested combination worked..
                    if (orderCode == this.ToString())
                    {
                        return true;
                    }
                }
                // restore old and fail...
                SetIntParameter(ShaftOptionName, oldIntVal);
            }
            // Also the result when no wildcard is known or the lengths differ.
            return false;
        }
    }
}
