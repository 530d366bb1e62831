using Privalix.TcDriveCommon.Collections;
using Privalix.TcDriveCommon.Culture;
using Privalix.TcDriveCommon.Exceptions;
using Privalix.TcDriveCommon.Systems;
using System;
using System.Collections.Generic;

namespace CalreTra.TcDriveBase.Models.OrderCode {
    /// <summary>
    /// This cable order code type has one parameter for the variable cable length,
    ///  and 2 standard parameters for cable type and locking.
    /// It encapsulates regular cables with flexible lengths
    /// </summary>
    /// <remarks>
    /// Cables have the same ordercode structure as drives but they have no unique generic names.
    /// All parameters with the same name must have the same allowed values amongst all articles
    /// </remarks>
    public class CablePredefinedLengthsOrderCode : CableOrderCode {
        /// <summary>
        /// Create a cable length code type object
        /// </summary>
        /// <param name="mod">The parent ArticleModel for this ordercode object</param>
        internal CablePredefinedLengthsOrderCode(CableModel mod)
            : base(CreateParameterDefinition(mod), mod.GeneralOrderCode, mod) {
                // These indices copy the base span but are not read by this class.
                var s=mod.GeneralOrderCode;
                lengthStart = s.IndexOf('x');
                lengthEnd = s.LastIndexOf('x');
            }

        private int lengthStart,lengthEnd;

        /// <summary>
        /// Index 0 is "NotDefined", so the possible length at position i is option i+1.
        /// </summary>
        private static ParameterDefinition[] CreateParameterDefinition(CableModel mod) {
            List<String> vals = new List<String>();
            vals.Add("NotDefined");
            foreach (var l in mod.PossibleCableLengths) {
                vals.Add(l.ToString() + " m");
            }
            EnumParameterDefinition lenDef = new EnumParameterDefinition(CableLengthName,
                CultureHelperBasic.Inst.GetInvariantCulture(CableLengthName), vals);
            return new ParameterDefinition[]{ 
                lenDef 
            };
        }


        /// <summary>
        /// Maps the option index back to metres. Option 0, NotDefined, gives 0.
        /// </summary>
        public override Double CableLength  {
            get {
                int idx = this.GetIntParameter(0);
                if (idx > 0) return CableArticleModel.PossibleCableLengths[idx - 1];
                return 0.0;
            }
        }

        /// <summary>
        /// The digits are converted to metres and matched against the possible lengths within
        /// 0.001. The parse is accepted only if rebuilding the code gives back the input string.
        /// </summary>
        public override Boolean SetConfigurationFromOrderCode(String orderCode){
            if (base.SetConfigurationFromOrderCode(orderCode)) return true;
            if (orderCode.Length <= LengthEnd) return false;
            int rememberedIdx = this.GetIntParameter(0);
            int code;
            string strSeg=orderCode.Substring(LengthStart,LengthEnd-LengthStart+1);
            if (int.TryParse(strSeg, out code)) {
                //TwinCAT uses 0.1 m
                double l = code / 10.0;
                int idx = -1;
                for (int i = 0; i < CableArticleModel.PossibleCableLengths.Count; ++i) {
                    if (Math.Abs(l - CableArticleModel.PossibleCableLengths[i]) < 0.001)
                        idx = i;
                }
                // When no length matches, the parameter stays unchanged, and the round-trip check
                // then decides the result.
                if (idx >= 0) this.SetIntParameter(CableLengthName, idx + 1);
                if (orderCode == this.ToString()) return true;
            }
            if (strSeg.StartsWith("x")) {
                this.SetIntParameter(CableLengthName, 0);
                if (orderCode == this.ToString()) return true;
            }
            // The previous option index is restored so a failed parse leaves the object unchanged.
            this.SetIntParameter(CableLengthName, rememberedIdx);
            return false;
        }

    }
}
