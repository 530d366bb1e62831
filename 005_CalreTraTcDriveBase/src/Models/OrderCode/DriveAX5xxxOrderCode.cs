/*
 * Handles order codes that start with "AX5" and carry two adjacent one-character option slots,
 * dual use and then firmware, marked by 'x' in the general order code. The static constructor
 * builds both enum parameter definitions and two-way maps between each option text and its order
 * code character. The constructor finds the slots, ToString writes the chosen characters into the
 * general code, and SetConfigurationFromOrderCode reads them back. A parse is kept only if
 * rebuilding the string reproduces the input exactly; otherwise the previous values are restored.
 */
using Privalix.TcDriveCommon.Collections;
using Privalix.TcDriveCommon.Culture;
using Privalix.TcDriveCommon.Systems;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace CalreTra.TcDriveBase.Models.OrderCode {
    /// <summary>
    /// This ordercode type handles optional dual use and over motion speed options for some AX5xxx drives.
    /// It is created for models that starts with "AX5********x**"
    /// </summary>
    public class DriveAX5xxxOrderCode : DriveOrderCode {
        /// <summary>
        /// Defines the name of firmware options parameter.
        /// This is a unique identifier. Two parameters are equal if the names are equal.
        /// </summary>
        public const string FirmwareOptionName="FirmwareOption";

        private static readonly EnumParameterDefinition FirmwareAX5xxxOption;

        /// <summary>
        /// Links each firmware option text to its order code character and back; the not-defined
        /// text maps to 'x', so an unset option prints the placeholder unchanged.
        /// </summary>
        private static Dictionary2Way<String,Char> FirmwareAX5xxxOptionChar;

        /// <summary>
        /// Defines the name of dual use options parameter.
        /// This is a unique identifier. Two parameters are equal if the names are equal.
        /// </summary>
        public const string DualUseOptionName="DualUseOption";

        private static readonly EnumParameterDefinition DualUseAX5xxxOption;

        private static Dictionary2Way<String,Char> DualUseAX5xxxOptionChar;


        /// <summary>
        /// Zero means the slot is unused, which is the default when the constructor's condition
        /// fails; every reader tests for a value above zero.
        /// </summary>
        private int fwOptionIdx,dualUseOptionIdx;


        /// <summary>
        /// The values of fwDict and duDict serve both as the enum texts and as the keys of the
        /// character maps, so one text ties a parameter value to its character. The keys are passed
        /// on as xmlDict.
        /// </summary>
        static DriveAX5xxxOrderCode() {
            var fwDict = new Dictionary<String, String>(){
                    {"NotDefined",CultureHelperBasic.Inst.GetInvariantCulture("NotDefined")}, 
                    {"FW206",CultureHelperBasic.Inst.GetInvariantCulture("Firmware206")}, 
                    {"FW21x",CultureHelperBasic.Inst.GetInvariantCulture("Firmware210")}};
            var fwOldDict = new Dictionary<String, String>(){
                    {"Firmware 2.10",CultureHelperBasic.Inst.GetInvariantCulture("Firmware210")}};
            FirmwareAX5xxxOption =
                new EnumParameterDefinition(FirmwareOptionName,
                    CultureHelperBasic.Inst.GetInvariantCulture(FirmwareOptionName),
                    fwDict.Values.ToList(),
                    enumTextSubs: fwOldDict,
                    xmlDict: fwDict);
            FirmwareAX5xxxOptionChar = new Dictionary2Way<string, char>(){
                    {fwDict["NotDefined"], 'x' }, 
                    {fwDict["FW206"],'0'}, 
                    {fwDict["FW21x"],'2'}
            };

            var duDict = new Dictionary<String, String>() {
                    {"NotDefined",CultureHelperBasic.Inst.GetInvariantCulture("NotDefined")}, 
                    {"Limited",CultureHelperBasic.Inst.GetInvariantCulture("DualUseLimited")}, 
                    {"Unlimited",CultureHelperBasic.Inst.GetInvariantCulture("DualUseUnlimited")}};
            DualUseAX5xxxOption = 
                new EnumParameterDefinition(DualUseOptionName,
                    CultureHelperBasic.Inst.GetInvariantCulture(DualUseOptionName),
                    duDict.Values.ToList(),
                    xmlDict: duDict);
            DualUseAX5xxxOptionChar = new Dictionary2Way<string, char>(){
                    {duDict["NotDefined"], 'x' }, 
                    {duDict["Limited"],'0'}, 
                    {duDict["Unlimited"],'1'}
            };
        }

        /// <summary>
        /// Create a AX5xxx drive ordercode  object
        /// </summary>
        /// <param name="mod">The parent ArticleModel for this ordercode object</param>
        internal DriveAX5xxxOrderCode(DriveModuleModel mod)
            : base(createParameterDefinition(mod.GeneralOrderCode), mod) {
            string c = mod.GeneralOrderCode;
            if ((c.StartsWith("AX5")) && (NrOfParameters == 2)) {
                // For example, if the first 'x' is at index 10, the dual use character goes at 10
                // and the firmware character at 11.
                dualUseOptionIdx = c.IndexOf('x');        
                fwOptionIdx = dualUseOptionIdx + 1;
            }
        }

        private static ParameterDefinition[] createParameterDefinition(string orderCode) {
            // The order of this array fixes the parameter indices: dual use is 0 and firmware is
            // 1.
            if (orderCode.Contains('x')) {
                return new ParameterDefinition[] { 
                    DualUseAX5xxxOption,
                    FirmwareAX5xxxOption
                };
            }else return new ParameterDefinition[0];
        }

        public override string ToString(){
            StringBuilder ret = new StringBuilder(this.GeneralOrderCode);
            // Index 0 can never be a slot here, because the code starts with "AX5", so the test
            // for a value above zero only excludes the unset case.
            if (dualUseOptionIdx > 0)
                ret[dualUseOptionIdx] = DualUseAX5xxxOptionChar[GetTextParameter(DualUseOptionName)];
            if (fwOptionIdx > 0)
                ret[fwOptionIdx] = FirmwareAX5xxxOptionChar[GetTextParameter(FirmwareOptionName)];
            return ret.ToString();
        }

        protected override string AdditionalDescriptionUnparsed(CultureInfo cult = null) {
            StringBuilder ret = new StringBuilder();
            // The index test leaves out an option whose integer value is 0, the first listed
            // value, so only set options add a comma-separated localized text.
            if ((dualUseOptionIdx>0)&& (GetIntParameter(DualUseOptionName)!=0))
                    ret.Append(", ")
                     .Append(CultureHelperBasic.Inst.GetInvariantStringInCulture(GetTextParameter(DualUseOptionName), cult));
            if ((fwOptionIdx > 0) && (GetIntParameter(FirmwareOptionName)!=0))
                                ret.Append(", ")
                                   .Append(CultureHelperBasic.Inst.GetInvariantStringInCulture(GetTextParameter(FirmwareOptionName), cult));
                return ret.ToString();
        }

        public override bool SetConfigurationFromOrderCode(String orderCode){
            // Parsing by the base class wins; the option slots are tried only when it fails.
            if (base.SetConfigurationFromOrderCode(orderCode)) return true;
            if ((fwOptionIdx > 0) && (dualUseOptionIdx > 0) && (orderCode.Length > fwOptionIdx)) {
                int rememberedFw = this.GetIntParameter(FirmwareOptionName);
                int rememberedDU = this.GetIntParameter(DualUseOptionName);
                // These lookups rely on the length check above. A string too short to hold both
                // option characters is rejected.
                var fws = orderCode[fwOptionIdx];
                var du=orderCode[dualUseOptionIdx];
                string s;
                // An unknown character leaves that parameter unchanged. The round-trip comparison
                // below then usually fails and restores both values.
                if (FirmwareAX5xxxOptionChar.BackwardDict.TryGetValue(fws, out s))
                    this.SetTextParameter(FirmwareOptionName, s);
                if (DualUseAX5xxxOptionChar.BackwardDict.TryGetValue(du, out s))
                    this.SetTextParameter(DualUseOptionName, s);
                // For example, '1' in the dual use slot and '2' in the firmware slot select the
                // DualUseUnlimited and Firmware210 texts. The string matches only if every other
                // character also equals the general order code.
                if (orderCode == this.ToString()) return true;
                // Both remembered values are restored, so a failed parse leaves this object
                // unchanged.
                this.SetIntParameter(FirmwareOptionName, rememberedFw);
                this.SetIntParameter(DualUseOptionName, rememberedDU);
            }
            return false;
        }
    }
}
