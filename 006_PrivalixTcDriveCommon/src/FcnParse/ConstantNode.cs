/*
 * Wraps one named mathematical constant (pi, tau or e) as a leaf node of a parsed expression. A
 * static table maps each name to its display symbol, its double value and a fraction held as a
 * NumberNode. The node stores only the name, and every evaluation or printing looks that name up
 * in the table. isConstant lets a parser find how many leading characters of its input name a
 * constant.
 */
using Privalix.TcDriveCommon.LinAlg;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Privalix.TcDriveCommon.FcnParse
{
    public class ConstantNode : ParseNode
    {



        /// <summary>
        /// One table entry: the name, the printable symbol, the double value and the same value as
        /// a num over denom NumberNode.
        /// </summary>
        internal class ConstantNodeDef
        {
            internal ConstantNodeDef(string n, string s, double v, int num, int denom)
            {
                Name = n;
                Symbol = s;
                Value = v;
                NumberNodeValue = new NumberNode(num, denom);
            }
            internal string Name { get; set; }
            internal string Symbol { get; set; }
            internal double Value { get; set; } // numerical value
            internal NumberNode NumberNodeValue { get; set; } // number node value
        }

        /// <summary>
        /// Keyed by the name as typed. The fraction for tau is the pi fraction with its numerator
        /// doubled, 710/113.
        /// </summary>
        static Dictionary<string, ConstantNodeDef> constants = new Dictionary<string,ConstantNodeDef>
        {
            // greek symbols for pi and tau
            { "pi", new ConstantNodeDef("pi", "π", Math.PI, 355, 113 ) },
            { "tau", new ConstantNodeDef("tau", "τ", Math.PI * 2, 355*2, 113 ) },
            { "e", new ConstantNodeDef("e", "e", Math.E, 1457, 536 ) }
        };


        private string constant;

        /// <summary>
        /// Parameterless construction yields a pi node.
        /// </summary>
        private ConstantNode() : this("pi") { }

        public ConstantNode(string cons)
        {
            setConstant(cons);
        }

        /// <summary>
        /// Returns the length of the longest table name that is a prefix of x, trying longer
        /// prefixes first, or 0 when none matches. For example, "pix" gives 2, "tau" gives 3, "exp"
        /// gives 1 because "e" matches, and "" gives 0.
        /// </summary>
        public static int isConstant(string x)
        {
            for (int i = x.Length; i>0; i--)
            {
                if (constants.ContainsKey(x.Substring(0, i)))
                {
                    return i;
                }
            }
            return 0;
        }

        /// <summary>
        /// Reported as NUMBER, so callers that test the node type treat a constant like a literal
        /// number.
        /// </summary>
        public override NodeTyp NodeType
        {
            get { return NodeTyp.NUMBER; }
        }

        public override double Evaluate(Dictionary<string, double> variableList = null)
        {
            // returns the defined constant.
            return constants[constant].Value;
        }

        public override NumberNode EvaluateNumberNode(Dictionary<string, NumberNode> variableList = null)
        {
           // returns the defined constant.
            return constants[constant].NumberNodeValue;
        }

        /// <summary>
        /// The variables are ignored, and the value comes back as a 1 by 1 matrix.
        /// </summary>
        public override Matrix EvaluateMatrix(Dictionary<string, double> variableList = null)
        {
            return new Matrix(1, 1, constants[constant].Value);
        }

        /// <summary>
        /// The plain form is the table key, e.g. "pi", which setConstant accepts again, while the
        /// pretty form below gives the symbol "π".
        /// </summary>
        internal override string InternalToString(CultureInfo cult, bool putInBrackets)
        {
            return constant;
        }
        internal override string InternalPrettyToString(CultureInfo cult, bool putInBrackets)
        {
            return constants[constant].Symbol;
        }

        /// <summary>
        /// A constant is a leaf, so it reports null rather than an empty list.
        /// </summary>
        internal override IList<ParseNode> Children
        {
            get { return null; }
        }

        internal override string Content
        {
            get
            {
                return constant;
            }
            set
            {
                setConstant(value);
            }
        }

        /// <summary>
        /// Rejects any name not in the table with ParseNodeException and keeps the previous name.
        /// Both the constructor and the Content setter go through here, so constant always holds a
        /// valid key.
        /// </summary>
        private void setConstant(string cons)
        {
            if (!constants.ContainsKey(cons))
                throw new ParseNodeException(cons, "ConstantNode");
            constant = cons;
        }
    }
}
