/*
 * Base class for function-call nodes in a parsed expression tree. A subclass supplies the function
 * name, its argument nodes and a FcnDef found by that name, and this class evaluates and prints
 * the call from them. Each evaluation first evaluates every argument node, left to right, with the
 * same variable map, then passes the results to the FcnDef's scalar or matrix delegate. Setting
 * Content goes through setFcnString, so the subclass decides whether renaming resets the
 * arguments. Set the name first, then fill each argument with setArgument, then evaluate or print;
 * printing with any argument still null gives fixed placeholder text.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Numerics;
using System.Text;
using Privalix.TcDriveCommon.LinAlg;

namespace Privalix.TcDriveCommon.FcnParse
{
    public abstract class FcnNode : ParseNode
    {
        /// <summary>
        /// Defines internal class, containing function pointers
        /// scalar evaluation function and nr of intputs.
        /// To be modified when adding or removing functions
        /// </summary>
        protected class FcnDef
        {
            /// <summary>
            /// Scalar form of the function; it receives the evaluated argument values in argument
            /// order.
            /// </summary>
            public Func<List<double>, double> func;
            /// <summary>
            /// Expected argument count; a negative value marks a variable count, as read by
            /// VariableNrOfArgs and HasFixedNrOfArgs.
            /// </summary>
            public int nrOfInputs;
            /// <summary>
            /// Matrix form; only the four-parameter constructor sets it.
            /// </summary>
            public Func<List<Matrix>, Matrix> funcMatrix;
            public FcnDef(Func<List<double>, double> func, int nrOfIn, string funcName)
            {
                this.func = func;
                this.nrOfInputs = nrOfIn;
            }
            public FcnDef(Func<List<double>, double> func, int nrOfIn, string funcName, Func<List<Matrix>, Matrix> funcMat)
                :this(func, nrOfIn, funcName)
            {
                this.func = func;
                this.nrOfInputs = nrOfIn;
                if(funcMat != null)
                {
                    this.funcMatrix = funcMat;
                }
                else
                {
                    // When no matrix delegate is given, the stored delegate throws a
                    // ParseNodeException naming the function, so the error appears only when
                    // EvaluateMatrix takes the matrix path.
                    this.funcMatrix = (List<Matrix> x) => 
                    { throw new ParseNodeException("Cannot use function '" + funcName + "' on matrices.", "FcnNode", "TcDriveCommon"); };
                }
            }
        }

        /// <summary>
        /// the function name of the node
        /// </summary>
        protected string fcnString;

        protected abstract void setFcnString(string fcn);

        protected abstract FcnDef ActFunction
        {
            get;
        }

        public abstract void setArgument(ParseNode node, int idx);

        protected abstract IList<ParseNode> Args
        {
            get;
        }

        protected FcnNode()
        {

        }

        public override NodeTyp NodeType
        {
            get
            {
                return NodeTyp.FUNCTION;
            }
        }

        public override double Evaluate(Dictionary<string, double> variableList = null)
        {
            // The list is pre-sized so each argument's value lands at its own index.
            List<double> args = new List<double>(new double[Args.Count]);
            for (int i = 0; i < Args.Count; i++)
            {
                args[i] = Args[i].Evaluate(variableList);
            }
            return ActFunction.func(args);
        }

        public override NumberNode EvaluateNumberNode(Dictionary<string, NumberNode> variableList = null)
        {
            List<double> args = new List<double>(new double[Args.Count]);
            for (int i = 0; i < Args.Count; i++)
            {
                // The result is built from the double FloatValue of each argument.
                args[i] = Args[i].EvaluateNumberNode(variableList).FloatValue;
            }
            return new NumberNode(ActFunction.func(args));
        }

        public override Matrix EvaluateMatrix(Dictionary<string, double> variableList = null)
        {
            List<Matrix> args = new List<Matrix>(new Matrix[Args.Count]);
            List<double> asDouble = new List<double>(new double[Args.Count]);
            bool allScalar = true;
            for (int i = 0; i < Args.Count; i++)
            {
                args[i] = Args[i].EvaluateMatrix(variableList);
                // After the first non-scalar argument, later scalars are no longer copied into
                // asDouble, but every argument is still evaluated for the matrix path.
                if(allScalar && args[i].isScalar())
                {
                    asDouble[i] = args[i][0, 0];
                }
                else
                {
                    allScalar = false;
                }
            }
            // try to execute functions on the double list if possible
            if(allScalar)
            {
                // Example: pow with 1x1 arguments [2] and [3] gives Math.Pow(2, 3), returned as a
                // 1x1 matrix holding 8.
                return new Matrix(1, 1, ActFunction.func(asDouble));
            }
            // execute function on the full matrix list
            else
            {
                // Reached when at least one argument is not scalar; the whole list, including
                // scalars, goes to the matrix delegate.
                return ActFunction.funcMatrix(args);
            }
        }

        /// <summary>
        /// Shared by both string forms; toStringMethod chooses which child printer is used, and
        /// each child is printed with putInBrackets false.
        /// </summary>
        private string ToStringGeneral(CultureInfo cult, bool putInBrackets, Func<ParseNode, CultureInfo, bool, string> toStringMethod)
        {
            string ret = "Femo.FcnParse.FcnNode without argument set";
            if (Args != null && Args.Count > 0)
            {
                // Example: name atan2 with children y and x produces atan2(y; x), with arguments
                // separated by a semicolon and a space.
                StringBuilder sb = new StringBuilder(fcnString + "(");
                for (int i = 0; i < Args.Count - 1; i++)
                {
                    if (Args[i] == null)
                    {
                        // Any unset argument makes the whole result the placeholder text instead
                        // of a partial string.
                        return ret;
                    }
                    sb.Append(toStringMethod(Args[i], cult, false)).Append("; ");
                }
                if (Args[Args.Count - 1] == null)
                {
                    return ret;
                }
                sb.Append(toStringMethod(Args[Args.Count - 1], cult, false)).Append(")");

                return sb.ToString();
            }
            else
            {
                return ret;
            }
        }

        internal override string InternalToString(CultureInfo cult, bool putInBrackets)
        {
            return ToStringGeneral(cult, putInBrackets, (ParseNode p, CultureInfo c, bool b) => { return p.InternalToString(c, b); });
        }

        internal override string InternalPrettyToString(CultureInfo cult, bool putInBrackets)
        {
            return ToStringGeneral(cult, putInBrackets, (ParseNode p, CultureInfo c, bool b) => { return p.InternalPrettyToString(c, b); });
        }

        internal override IList<ParseNode> Children
        {
            get
            {
                // Same object as Args, so arguments set later with setArgument show through
                // Children.
                return Args;
            }
        }

        internal override string Content
        {
            get
            {
                return fcnString;
            }
            set
            {
                // Renaming goes through the subclass hook, which may rebuild the argument list.
                setFcnString(value);
            }
        }

        public string FcnString
        {
            get
            {
                return fcnString;
            }
        }

        public int NrOfInputs
        {
            get
            {
                // Read from the current FcnDef, so it follows the current function name.
                return ActFunction.nrOfInputs;
            }
        }

        public bool VariableNrOfArgs
        {
            get
            {
                return NrOfInputs < 0;
            }
        }

        public override bool HasFixedNrOfArgs
        {
            get
            {
                return (NrOfInputs >= 0);
            }
        }
    }
}
