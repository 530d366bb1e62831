/*
 * Function node for names with a fixed argument count, backed by a static table that maps each
 * name to its scalar delegate and argument count, and for one-argument functions to an
 * element-wise matrix delegate as well. Setting the name looks it up and allocates a new, empty
 * argument array of the table's size, and setArgument then fills that array by index.
 * isFunctionWithConstArgs lets a tokenizer find the longest known name at the start of a string.
 * InternalSimplify removes a function applied directly to its listed inverse, and FlattenInternal
 * folds a negated number into a number node.
 */
using System;
using System.Collections.Generic;
using System.Numerics;
using Privalix.TcDriveCommon.LinAlg;

namespace Privalix.TcDriveCommon.FcnParse
{
    public class FcnNodeConstArgs : FcnNode
    {
        /// <summary>
        /// contains setable argument nodes
        /// </summary>
        private ParseNode[] argsList;

        /// <summary>
        /// The parameterless constructor starts as neg with one empty argument slot.
        /// </summary>
        private FcnNodeConstArgs() : this("neg")
        {
        }

        /// <summary>
        /// A name missing from the table makes the dictionary lookup in CreateNewChildrenList throw
        /// KeyNotFoundException.
        /// </summary>
        public FcnNodeConstArgs(string fcn)
        {
            setFcnString(fcn);
        }

        /// <summary>
        /// Every entry has a non-negative input count, so every node of this class has a fixed
        /// number of arguments. asinh, acosh and atanh are computed from their logarithm formulas.
        /// Only the one-argument entries have matrix delegates. mod uses the C# remainder, so the
        /// sign follows the first argument: mod(-7; 3) is -1. if returns the second argument when
        /// the first is nonzero and the third otherwise, but Evaluate has already evaluated all
        /// three.
        /// </summary>
        static Dictionary<string, FcnDef> functions = new Dictionary<string, FcnDef>
        {
            { "neg", new FcnDef( x => -x[0],        1, "neg", x => { return x[0].neg(); }) },
            { "sin", new FcnDef( x => Math.Sin(x[0]),   1, "sin", x => { return x[0].sin(); }) }, 
            { "cos", new FcnDef( x => Math.Cos(x[0]),   1, "cos", x => { return x[0].cos(); }) },
            { "tan", new FcnDef( x => Math.Tan(x[0]),   1, "tan", x => { return x[0].tan(); }) },
            { "asin", new FcnDef( x => Math.Asin(x[0]), 1, "asin", x => { return x[0].asin(); } )},
            { "acos", new FcnDef( x => Math.Acos(x[0]), 1, "acos", x => { return x[0].acos(); } )},
            { "atan", new FcnDef( x => Math.Atan(x[0]), 1, "atan", x => { return x[0].atan(); } )},
            { "sinh", new FcnDef( x => Math.Sinh(x[0]),   1, "sinh", x => { return x[0].sinh(); } )}, 
            { "cosh", new FcnDef( x => Math.Cosh(x[0]),   1, "cosh", x => { return x[0].cosh(); }) },
            { "tanh", new FcnDef( x => Math.Tanh(x[0]),   1, "tanh", x => { return x[0].tanh(); }) },
            { "asinh", new FcnDef( x => Math.Log(x[0] + Math.Sqrt(x[0] * x[0] + 1)),   1, "asinh", x => { return x[0].asinh(); })},
            { "acosh", new FcnDef( x => Math.Log(x[0] + Math.Sqrt(x[0] * x[0] - 1)),   1, "acosh", x => { return x[0].acosh(); })},
            { "atanh", new FcnDef( x => 0.5 * Math.Log((1 + x[0]) / (1 - x[0])),   1, "atanh", x => { return x[0].atanh(); }
            ) },
            { "exp", new FcnDef( x => Math.Exp(x[0]),   1, "exp", x => { return x[0].exp(); }) },
            { "log", new FcnDef( x => Math.Log(x[0]),   1, "log", x => { return x[0].log(); }) },
            { "sqrt", new FcnDef( x => Math.Sqrt(x[0]), 1, "sqrt", x => { return x[0].sqrt(); } )},
            { "ceil", new FcnDef( x => Math.Ceiling(x[0]),    1, "ceil", x => { return x[0].ceil(); }) },
            { "floor", new FcnDef( x => Math.Floor(x[0]), 1, "floor", x => { return x[0].floor(); }) },
            { "abs", new FcnDef( x => Math.Abs(x[0]), 1, "abs", x => { return x[0].abs(); }) },
            { "sign", new FcnDef( x => Math.Sign(x[0]), 1, "sign", x => { return x[0].sign(); }) },
            { "atan2", new FcnDef( x => Math.Atan2(x[0], x[1]), 2, "atan2" ) },
            { "pow", new FcnDef( x => Math.Pow(x[0], x[1]), 2, "pow" )},
            { "logX", new FcnDef( x => Math.Log(x[0], x[1]), 2, "logX") },
             { "mod", new FcnDef( x => x[0] % x[1], 2, "mod") },
            { "if", new FcnDef( x => x[0] != 0 ? x[1] : x[2], 3, "if") },
        };

        /// <summary>
        /// returns the length of the longest leading part of x that is a known function name
        /// </summary>
        public static int isFunctionWithConstArgs(string x)
        {
            // return 0 if the node is not functine - node
            for (int i = x.Length; i > 0; i--)
            {
                // The longest prefix is tried first, so 'sinh(x)' returns 4 for sinh rather than 3
                // for sin; an empty string or no match returns 0.
                if (functions.ContainsKey(x.Substring(0, i)))
                {
                    return i;
                }
            }
            return 0;
        }

        protected override void setFcnString(string fcn)
        {
            fcnString = fcn;
            // Changing the name discards any arguments already set, because a new empty array is
            // created.
            CreateNewChildrenList();
        }

        protected override FcnDef ActFunction
        {
            get
            {
                // Throws KeyNotFoundException if fcnString is not a table key.
                return functions[fcnString];
            }
        }

        public override void setArgument(ParseNode node, int idx)
        {
            // idx must be below the function's input count, otherwise the array access throws
            // IndexOutOfRangeException.
            argsList[idx] = node;
        }

        protected override IList<ParseNode> Args
        {
            get
            {
                // The array itself is returned, so Args and Children see and write the same slots.
                return argsList;
            }
        }

        protected override void CreateNewChildrenList()
        {
            argsList = new ParseNode[functions[fcnString].nrOfInputs];
        }

        protected override ParseNode InternalSimplify()
        {
            // Calls the base step first; its return value is not used, and the patterns below look
            // at this node's current children.
            base.InternalSimplify();

            switch (Content)
            {
                case "sin":
                case "cos":
                case "tan":
                case "sinh":
                case "cosh":
                case "tanh":

                    // The inverse name is built by prefixing a, so sin(asin(x)) and tanh(atanh(x))
                    // both reduce to x.
                    if(Children[0] is FcnNodeConstArgs && Children[0].Content == "a" + this.Content)
                    {
                        return Children[0].Children[0];
                    }
                    break;

                case "asin":
                case "acos":
                case "atan":
                case "asinh":
                case "acosh":
                case "atanh":

                    // Dropping the leading a gives the forward name, so acosh(cosh(x)) reduces to
                    // x.
                    if (Children[0] is FcnNodeConstArgs && Children[0].Content == this.Content.Substring(1))
                    {
                        return Children[0].Children[0];
                    }
                    break;

                case "neg":

                    // Double negation in either form, neg(neg(x)) or neg applied to a
                    // NegationNode, returns x.
                    if (Children[0] is FcnNodeConstArgs && Children[0].Content == "neg")
                    {
                        return Children[0].Children[0];
                    }
                    else if (Children[0] is NegationNode)
                    {
                        return Children[0].Children[0];
                    }
                    break;

                case "log":

                    if(Children[0] is FcnNodeConstArgs && Children[0].Content == "exp")
                    {
                        return Children[0].Children[0];
                    }
                    break;

                case "exp":

                    if (Children[0] is FcnNodeConstArgs && Children[0].Content == "log")
                    {
                        return Children[0].Children[0];
                    }
                    break;

                case "pow":

                    // pow(b; logX(y; b)) becomes y: logX takes the value first and the base
                    // second, and that base must Equal the power's base.
                    if(Children[1] is FcnNodeConstArgs && Children[1].Content == "logX" && Children[1].Children[1].Equals(Children[0]))
                    {
                        return Children[1].Children[0];
                    }
                    break;

                case "logX":

                    // logX(pow(b; e); b) becomes e when the base of pow Equals the logarithm's
                    // base.
                    if (Children[0] is FcnNodeConstArgs && Children[0].Content == "pow" && Children[0].Children[0].Equals(Children[1]))
                    {
                        return Children[0].Children[1];
                    }
                    break;
            }

            // No pattern matched, so this node is kept unchanged.
            return this;
        }

        protected override ParseNode FlattenInternal(bool makeDeepClone)
        {
            if(Content == "neg")
            {
                ParseNode child = Children[0].Flatten(makeDeepClone);
                if(child is NumberNode)
                {
                    NumberNode num = child as NumberNode;
                    // Example: neg of the number 3/4 becomes the number -3/4 with the same
                    // denominator.
                    return new NumberNode(-num.Numerator, num.Denominator);
                }
            }
            // For a non-number child, and for every other function, the base flattening is used.
            return base.FlattenInternal(makeDeepClone);
        }
        
    }
}
