/*
 * Holds, as one value type, the text, selection state, IIR structure kind, number, array names and
 * per-array details of a single token; the constructor sets each field straight from its argument.
 */
using System;
using System.Collections.Generic;

namespace TwinCAT.Measurement.FilterDesigner
{
    public struct STFilterTokens
    {
        #region Member
        public String sToken;
        public String sOldText;
        public Boolean bChecked;
        public String sAffectedSnippet;
        public EStructType stIIRType;
        public Int32 nTokenNmb;
        public String arrayNameA;
        public String arrayNameB;
        public String arrayNameSos;
        /// <summary>
        /// Copying the struct copies only this list reference, so all copies share one list.
        /// </summary>
        public List<StTokenInfoArray> tokenArrayList;
        #endregion

        public STFilterTokens(String Token, String OldText, Boolean Checked,
							  String AffectedSnippet, EStructType stIIRType, Int32 nTokenNmb,
                              String ArrayNameA, String ArrayNameB, String ArrayNameSos,
							  List<StTokenInfoArray> TokenArrayList)
        {
            sToken = Token;
            sOldText = OldText;
            bChecked = Checked;
            sAffectedSnippet = AffectedSnippet;
            this.stIIRType = stIIRType;
            this.nTokenNmb = nTokenNmb;
            this.arrayNameA = ArrayNameA;
            this.arrayNameB = ArrayNameB;
            this.arrayNameSos = ArrayNameSos;
            this.tokenArrayList = TokenArrayList;
        }   
    };
}
