using Privalix.TcDriveCommon.Collections;
using Privalix.TcDriveCommon.Culture;
using Privalix.TcDriveCommon.Exceptions;
using Privalix.TcDriveCommon.Systems;
using System;
using System.Linq;

namespace CalreTra.TcDriveBase.Models.OrderCode {
    /// <summary>
    /// This cable order code type has one parameter for the variable cable length,
    ///  and 2 standard parameters for cable type and locking.
    /// It encapsulates regular cables with flexible lengths
    /// </summary>
    /// <remarks>
    /// Cables have the same ordercode structure as drives but they have no unique generic names
    /// All parameters with the same name must have the same allowed values amongst all articles
    /// </remarks>
    public class CableLengthOrderCode : CableOrderCode {
        /// <summary>
        /// Defines the name of cable length parameter.
        /// This is a unique identifier. Two parameters are equal if the names are equal.
        /// </summary>
        internal static readonly ParameterDefinition CableLengthParamDef = new ParseValueParameterDefinition("CableLength",
                      CultureHelperBasic.Inst.GetInvariantCulture("CableLength"), 
                      UnitType.SCALAR, "", "");

        /// <summary>
        /// Create a cable length code type object
        /// </summary>
        /// <param name="mod">The parent ArticleModel for this ordercode object</param>
        internal CableLengthOrderCode(CableModel mod)
            : base(CreateParameterDefinition(mod.GeneralOrderCode), mod.GeneralOrderCode, mod) { }

        /// <summary>
        /// The length parameter only exists when the general code has an "xx" placeholder. Without
        /// one the code has no parameters.
        /// </summary>
        private static ParameterDefinition[] CreateParameterDefinition(String orderCode) {
            if (orderCode.Contains("xx"))
                return new ParameterDefinition[]{ 
                    CableLengthParamDef
                };
            return new ParameterDefinition[0];
        }


        public override Double CableLength {
            get {
                return GetParameter(CableLengthName);
            }
        }

        /// <summary>
        /// Only parameter 0, the length, is checked. The lower bound of 0 is inclusive. The upper
        /// bound is inclusive and applies only when the cable model defines a maximal length.
        /// </summary>
        protected override void checkParameter(uint idx) {
            if (idx == 0) {
                //Cable length can not be negative
                bool hasMaxVal = false;
                double maxVal = -1;
                if (CableArticleModel != null) {
                    hasMaxVal = CableArticleModel.HasMaximalLength;
                    if (hasMaxVal)
                        maxVal = CableArticleModel.MaximalLength.ValueInSI;
                }

                if (hasMaxVal) {
                    if ((GetIntParameter(0) < 0) || (GetIntParameter(0) > maxVal))
                        throw new ParametrizationRangeException(this, 0,
                                0,
                                true,
                                maxVal,
                                false);
                } else
                    if (GetIntParameter(0) < 0)
                        throw new ParametrizationLowBoundException(this, 0,
                            0,
                            true, nameof(CableLengthOrderCode));
            }
        }

        /// <summary>
        /// The base parse is tried first. After that, the length digits are read from the
        /// placeholder span. The parse is accepted only if rebuilding the code gives back the same
        /// string.
        /// </summary>
        public override Boolean SetConfigurationFromOrderCode(String orderCode){
            if (base.SetConfigurationFromOrderCode(orderCode)) return true;
            // The order code must reach LengthEnd so that the Substring call stays in range.
            if (orderCode.Length <= LengthEnd) return false;
            // The previous length is saved so a failed parse leaves the object unchanged.
            double rememberedLength = CableLength;
            int code;
            string strSeg=orderCode.Substring(LengthStart,LengthEnd-LengthStart+1);
            if (int.TryParse(strSeg, out code)) {
                //TwinCAT uses 0.1 m
                this.SetParameter(CableLengthName, code / 10.0);
                if (orderCode == this.ToString()) return true;
            }
            // A segment still holding the placeholder means no length has been chosen. Zero is
            // stored, and ToString then keeps the "x" characters.
            if (strSeg.StartsWith("x")) {
                this.SetIntParameter(CableLengthName, 0);
                if (orderCode == this.ToString()) return true;
            }
            this.SetParameter(CableLengthName, rememberedLength);
            return false;
        }

    }
}
