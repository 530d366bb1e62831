using Privalix.TcDriveCommon.Collections;
using Privalix.TcDriveCommon.Culture;
using Privalix.TcDriveCommon.Exceptions;
using Privalix.TcDriveCommon.Systems;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace CalreTra.TcDriveBase.Models.OrderCode {
    /// <summary>
    /// This cable order code type has two parameters for cable type and locking.
    /// For compatibility with  drives TcDriveBasic 1.10 the base class has
    /// additionally one old parameter not represented in the new code but still supported for existing projects.
    /// It encapsulates regular cables
    /// </summary>
    /// <remarks>
    /// Cables have the same ordercode structure as drives but they have no unique generic names for two parameters.
    /// All parameters with the same name must have the same allowed values amongst all articles
    /// </remarks>
    public class CableOrderCode : OrderCode {
        /// <summary>
        /// Length start index in the ordercode
        /// </summary>
        protected int LengthStart { get; private set; }

        /// <summary>
        /// Length end index in the ordercode
        /// </summary>
        protected int LengthEnd { get; private set; }

        /// <summary>
        /// The old parameter set holds only the length parameter. It is used to load projects saved
        /// in the older format.
        /// </summary>
        protected override IList<ParameterCollection> OldParameterSets {
            get {
                List<ParameterCollection> ret = new List<ParameterCollection>();
                ret.Add(new ParameterCollection(new ParameterDefinition[] {
                    CableLengthOrderCode.CableLengthParamDef
                }));
                return ret;
            }
        }

        /// <summary>
        /// The old value is truncated to int when it is stored.
        /// </summary>
        protected override void loadOldParameterSet(ParameterCollection parameter) {
            CableLengthFromOldParameter = (int)parameter.GetParameter(0);
        }

        /// <summary>
        /// Length to which has been set the polynomial length. Default = -1.
        /// </summary>
        /// <remarks>
        /// This is the backward compatibility for TcDriveBasic 1.10
        /// </remarks>
        public int CableLengthFromOldParameter { get; private set; }

        /// <summary>
        /// Length in meter for hardware cable items, or a value <= 0
        /// </summary>
        public virtual Double CableLength {
            get {
                return -1.0;
            }
        }


        /// <summary>
        /// Length in dezimeter for hardware cable items, or a value <= 0
        /// </summary>
        public int CableLengthInDM {
            // The value is rounded up to the next whole decimetre unless it is within 0.001 of
            // one. For example, 7.9999999 stays 7 after the cast but becomes 8 through Ceiling,
            // and 1.23 m gives 12.3 and then 13.
            get {
                var v = CableLength;
                if (v <= 0.0) return 0;
                v = v * 10;
                //Due to imprecision we may 7.9999999999 instead of 8
                var ret = (int)v;
                if ((v - Math.Floor(v)) >= 0.001) ret = (int)Math.Ceiling(v);
                return ret;
            }
        }

        /// <summary>
        /// The decimetre length replaces the "x" span, zero-padded to the span width. A span of 3
        /// with length 25 gives "025". With no length, the placeholders are kept.
        /// </summary>
        public override string ToString(){
            StringBuilder ret = new StringBuilder(this.GeneralOrderCode);
            int l = this.CableLengthInDM;
            if ((LengthStart>0) && (LengthEnd>0) && (l>0)){
                // A length with more digits than the span would cause an index exception in the
                // copy loop below.
                string s = l.ToString("D" + (1 + LengthEnd - LengthStart).ToString());
                for (int i = LengthStart; i <= LengthEnd; i++) {
                    ret[i] = s[i-LengthStart];
                }
            }
            return ret.ToString();
        }

        /// <summary>
        /// Gives an empty string for a length of 0 or below. Non-breaking spaces keep "l = 1.5 m"
        /// on one line.
        /// </summary>
        protected override string AdditionalDescriptionUnparsed(CultureInfo cult = null) {
            cult = CultureHelperBase.CheckCulture(cult);
            double len = CableLength;
            if (len <= 0.0) return "";
            StringBuilder p = new StringBuilder();
            var NBSP=(char)160;
            if (this.GetIntParameter(0)!=0)
                p.Append(", ")
                    .Append(CultureHelperBasic.Inst.GetTranslation(CableLengthName, cult))
                    .Append(NBSP.ToString()+"l"+NBSP.ToString()+"="+NBSP.ToString())
                    .Append(CultureHelperBase.FormatDouble(len))
                    .Append(NBSP.ToString()+"m");
            return p.ToString();
        }

        #region Contructor
        /// <summary>
        /// Create a cable type object
        /// </summary>
        /// <param name="paramDef">The articles parameter definitions to parse the code. <see cref="ParameterDefinition"/></param>
        /// <param name="abstractOrderCode">Model/Article ordercode as pattern to derive concrete code</param>
        /// <param name="art">The parent ArticleModel for this ordercode object</param>
        protected CableOrderCode(ParameterDefinition[] paramDef, String abstractOrderCode, IArticleModel art)
            : base(paramDef, abstractOrderCode, art) {
            // The length span is set only when there is exactly one parameter and the code has an
            // "xx" placeholder. Otherwise both indices are -1, and ToString and the length parsing
            // skip the length.
            if ((NrOfParameters==1)&&(abstractOrderCode.Contains("xx"))){
                this.LengthStart = abstractOrderCode.IndexOf('x');
                this.LengthEnd = abstractOrderCode.LastIndexOf('x');
            }else{
                this.LengthStart = -1;
                this.LengthEnd = -1;
            }
        }

        #endregion Contructor

        #region Customization
        /// <summary>
        /// Return if this order code type is defined by article model CableModel
        /// </summary>
        internal CableModel CableArticleModel {
            get {
                return this.ArticleModel as CableModel;
            }
        }

        /// <summary>
        /// Codes with "xx" get a free length when the model lists no possible lengths, and a
        /// predefined length when it does. Codes without "xx" get a plain cable code with no
        /// parameters.
        /// </summary>
        internal static CableOrderCode CreateCableOrderCode(CableModel mod){
            if (mod.GeneralOrderCode.Contains("xx")) {
                if ((mod.PossibleCableLengths==null)||(mod.PossibleCableLengths.Count==0))
                    return new CableLengthOrderCode(mod);
                else return new CablePredefinedLengthsOrderCode(mod);
            }else{
              return new CableOrderCode(null, mod.GeneralOrderCode, mod);
            }
        }
        #endregion Customization

        protected override void checkParameter(uint idx) {
            //Do nothing - cable length parameter in CableLengthOrderCode
        }

        public override Boolean SetConfigurationFromOrderCode(String orderCode){
            if (base.SetConfigurationFromOrderCode(orderCode)) return true;
            return false;
        }

    }
}
