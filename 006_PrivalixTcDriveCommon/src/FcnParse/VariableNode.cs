/*
 * Represents a leaf that refers to a variable by name and takes its value from the dictionary
 * passed to evaluation. Static helpers check where a known variable name starts in the input text
 * and validate a list of names. Names must match a letter-and-underscore pattern and must not
 * equal a whole constant or function name.
 */
using Privalix.TcDriveCommon.Exceptions;
using Privalix.TcDriveCommon.LinAlg;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Privalix.TcDriveCommon.FcnParse
{
    public class VariableNode : ParseNode
    {
        /// <summary>
        /// The variable's name; Content reads and replaces it.
        /// </summary>
        string variable;

        /// <summary>
        /// Private, chaining to the name constructor with "TMP"; the name can be changed later
        /// through Content.
        /// </summary>
        VariableNode() : this("TMP")
        {
        }

        public VariableNode(string x)
        {
            variable = x;
        }

        /// <summary>
        /// Returns the length of the longest prefix of x found in variableList, or 0 if none, or if
        /// the list is null or empty. Prefixes shorter than the longest constant or function match
        /// at the start of x are never tried. With names [ab, abc] and x "abcd", "abcd" fails and
        /// "abc" matches, giving 3. But if a three-letter function name also started x, "ab" alone
        /// would not be accepted.
        /// </summary>
        public static int isVariable(string x, List<string> variableList)
        {
            if (variableList == null || variableList.Count == 0)
            {
                return 0;
            }

            var nrConstChar = ConstantNode.isConstant(x);
            var nrFuncChar = FcnNodeConstArgs.isFunctionWithConstArgs(x);
            var nrFuncCharV = FcnNodeVarArgs.isFunctionWithVarArgs(x);
            int maxEvalPos = 1;

            if (nrConstChar > 0 || nrFuncChar > 0 || nrFuncCharV > 0)
            {
                maxEvalPos = Math.Max(nrConstChar, Math.Max(nrFuncChar, nrFuncCharV));
            }

            for (int i = x.Length; i >= maxEvalPos; i--)
            {
                if (variableList.Contains(x.Substring(0, i)))
                {
                    return i;
                }
            }

            return 0;
        }

        public static void checkVariableList(List<string> variableList)
        {
            if (variableList == null) { return; }

            // Names must start with a letter; underscores are single, each followed by a letter or
            // digit except one optional trailing underscore. So "x_1" and "x_" pass, while "x__1",
            // "_x" and "1x" fail.
            Regex reg = new Regex("^[A-Za-z](_?[A-Za-z0-9])*_?$");

            foreach (var v in variableList)
            {
                if (!reg.Match(v).Success)
                {
                    throw new VariableNameException("name", v, "TcDriveCommon");
                }

                // A name is rejected only when the constant or function match covers it entirely,
                // so a name that merely starts with one is allowed.
                if (ConstantNode.isConstant(v) == v.Length)
                {
                    throw new VariableNameException("constant", v, "TcDriveCommon");
                }

                if (FcnNodeConstArgs.isFunctionWithConstArgs(v) == v.Length)
                {
                    throw new VariableNameException("function", v, "TcDriveCommon");
                }

                if (FcnNodeVarArgs.isFunctionWithVarArgs(v) == v.Length)
                {
                    throw new VariableNameException("function", v, "TcDriveCommon");
                }
            }
        }

        public override NodeTyp NodeType => NodeTyp.NUMBER;

        public override double Evaluate(Dictionary<string, double> variableList = null)
        {
            // A null dictionary or a missing name throws EvaluateException carrying the variable
            // name.
            if (variableList == null || !variableList.ContainsKey(variable))
            {
                throw new EvaluateException(variable, "VariableNode", "TcDriveCommon");
            }
            return variableList[variable];
        }

        public override NumberNode EvaluateNumberNode(Dictionary<string, NumberNode> variableList = null)
        {
            if (variableList == null || !variableList.ContainsKey(variable))
            {
                throw new EvaluateException(variable, "VariableNode", "TcDriveCommon");
            }

            return variableList[variable];
        }

        public override Matrix EvaluateMatrix(Dictionary<string, double> variableList = null)
        {
            // Wraps the scalar value in a 1x1 matrix, so it adds to other 1x1 results in a matrix
            // sum.
            return new Matrix(1, 1, Evaluate(variableList));
        }

        internal override string InternalToString(System.Globalization.CultureInfo cult, bool putInBrackets = false)
        {
            // Prints just the name; the bracket flag has no effect on a single name.
            return variable;
        }

        internal override string InternalPrettyToString(System.Globalization.CultureInfo cult, bool putInBrackets = false)
        {
            return InternalToString(cult, putInBrackets);
        }

        /// <summary>
        /// A leaf: it has no child list.
        /// </summary>
        internal override IList<ParseNode> Children => null;

        internal override string Content { get => variable; set => variable = value; }
    }
}
