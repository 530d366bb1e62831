/*
 * Represents an n-ary addition in a parse tree, with the operands held in one list that also
 * serves as Children. It evaluates to a double, a NumberNode or a Matrix by adding the operands'
 * results in order. When printed, operands that are negations appear as subtractions.
 * Simplification folds all number operands into one, and flattening splices the operands of nested
 * sums into this one.
 */
using Privalix.TcDriveCommon.Culture;
using Privalix.TcDriveCommon.Exceptions;
using Privalix.TcDriveCommon.LinAlg;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Globalization;

namespace Privalix.TcDriveCommon.FcnParse
{
    public class SumNode : ParseNode
    {
        /// <summary>
        /// The live operand list; Children, Operands and AddChild all use this same list, and
        /// CreateNewChildrenList replaces it.
        /// </summary>
        List<ParseNode> operands;

        /// <summary>
        /// Starts with an empty list, so a fresh node evaluates to 0.
        /// </summary>
        public SumNode() => CreateNewChildrenList();

        public override NodeTyp NodeType => NodeTyp.OPERATOR;

        internal override IList<ParseNode> Children => operands;

        /// <summary>
        /// A sum has no content of its own: the getter is always empty and assignments are ignored.
        /// </summary>
        internal override string Content { get => ""; set {; } }

        /// <summary>
        /// Adds the children's values in order, passing the same variable dictionary down; with no
        /// operands the result is 0.
        /// </summary>
        public override double Evaluate(Dictionary<string, double> variableList = null)
        {
            double retVal = 0;

            foreach (ParseNode pn in operands)
            {
                retVal += pn.Evaluate(variableList);
            }

            return retVal;
        }

        public override NumberNode EvaluateNumberNode(Dictionary<string, NumberNode> variableList = null)
        {
            // Accumulates through NumberNode.Add starting from NumberNode(0, 1), which is also the
            // result when there are no operands.
            NumberNode retVal = new NumberNode(0, 1);

            foreach (ParseNode pn in operands)
            {
                retVal = NumberNode.Add(retVal, pn.EvaluateNumberNode(variableList));
            }

            return retVal;
        }

        public override Matrix EvaluateMatrix(Dictionary<string, double> variableList = null)
        {
            // The first operand's matrix seeds the result through the Matrix constructor and the
            // rest are added with +=, so the operands' matrices must be compatible for addition.
            Matrix ret = null;

            foreach (ParseNode pn in operands)
            {
                if (ret == null)
                {
                    ret = new Matrix(pn.EvaluateMatrix(variableList));
                }
                else
                {
                    ret += pn.EvaluateMatrix(variableList);
                }
            }

            // Unlike the scalar forms, an empty sum has no matrix value and throws
            // EvaluateException.
            if (ret == null)
            {
                throw new EvaluateException("+", "SumNode", "TcDriveCommon");
            }

            return ret;
        }

        /// <summary>
        /// Shared by the plain and the pretty printer; toStringMethod chooses which one renders
        /// each child. Operands [a, negation of b, 3] print as "a - b + 3", and a negated first
        /// operand prints as "- b + ...".
        /// </summary>
        private string ToStringGeneral(CultureInfo cult, bool putInBrackets, Func<ParseNode, CultureInfo, bool, string> toStringMethod)
        {
            var retVal = new StringBuilder();
            if (putInBrackets) retVal.Append("(");
            bool IsFirstChild = true;

            ParseNode childNode = null;

            char sign = '+';

            NegationNode negNode = null;
            FcnNodeConstArgs fctNode = null;

            foreach (var child in operands)
            {
                negNode = child as NegationNode;
                fctNode = child as FcnNodeConstArgs;

                // A negation is recognised either as a NegationNode with one child or as a "neg"
                // function with one argument; the inner node is printed after a minus sign.
                if (negNode != null && negNode.Children.Count == 1)
                {
                    sign = '-';
                    childNode = negNode.Children[0];
                }
                else if (fctNode != null && fctNode.Content == "neg" && fctNode.Children.Count == 1)
                {
                    sign = '-';
                    childNode = fctNode.Children[0];
                }
                else
                {
                    sign = '+';
                    childNode = child;
                }

                // Later operands get " + " or " - "; the first gets only a leading "- " when
                // negated and nothing otherwise.
                if (!IsFirstChild)
                    retVal.Append(' ').Append(sign).Append(' ');
                else if (sign == '-')
                    retVal.Append("- ");

                // Whether a child is bracketed is decided by OperatorNode.ChildNeedsBracket from
                // the child and the sign in front of it.
                retVal.Append(toStringMethod(childNode, cult, OperatorNode.ChildNeedsBracket(childNode, sign)));

                IsFirstChild = false;
            }

            if (putInBrackets) retVal.Append(")");

            return retVal.ToString();
        }

        internal override string InternalToString(CultureInfo cult, bool putInBrackets)
        {
            return ToStringGeneral(cult, putInBrackets, (p, c, b) => { return p.InternalToString(c, b); });
        }

        internal override string InternalPrettyToString(CultureInfo cult, bool putInBrackets)
        {
            return ToStringGeneral(cult, putInBrackets, (p, c, b) => { return p.InternalPrettyToString(c, b); });
        }

        protected override void AddChild(ParseNode p) => operands.Add(p);

        protected override void CreateNewChildrenList() => operands = new List<ParseNode>();

        /// <summary>
        /// A sum accepts any number of operands.
        /// </summary>
        public override bool HasFixedNrOfArgs => false;

        /// <summary>
        /// Returns the live list, so changes through it alter this node.
        /// </summary>
        public IList<ParseNode> Operands => operands;

        /// <summary>
        /// Runs the base simplification first, then adds every NumberNode child into the first
        /// one's slot. With [2, x, 3, 4] the first slot becomes 5 and then 9, and indices 2 and 3
        /// are queued for removal, which leaves [9, x].
        /// </summary>
        protected override ParseNode InternalSimplify()
        {
            base.InternalSimplify();

            // Sum childs all numbers
            int firstNumIndex = -1;
            // A stack yields the highest index first, so each RemoveAt leaves the queued lower
            // indices pointing at the right children.
            Stack<int> children2Delete = new Stack<int>();

            for (int i = 0; i < Children.Count; i++)
            {
                if (Children[i] is NumberNode)
                {
                    NumberNode nl = Children[i] as NumberNode;
                    if (firstNumIndex != -1)
                    {
                        Children[firstNumIndex] = NumberNode.Add(Children[firstNumIndex] as NumberNode, nl);
                        children2Delete.Push(i);
                    }
                    else
                    {
                        firstNumIndex = i;
                    }
                }
            }

            while (children2Delete.Count > 0)
            {
                Children.RemoveAt(children2Delete.Pop());
            }

            // A single remaining child replaces the sum, so [2, 3] simplifies to one number node;
            // zero or several children keep this node.
            if (Children.Count == 1)
            {
                return Children[0];
            }
            else
            {
                return this;
            }
        }

        /// <summary>
        /// Takes the node from the base flattening, cast to SumNode, and replaces each direct
        /// SumNode child with that child's operands in place, so [a, sum(b, c), d] becomes [a, b,
        /// c, d].
        /// </summary>
        protected override ParseNode FlattenInternal(bool makeDeepClone)
        {
            SumNode deepClone = base.FlattenInternal(makeDeepClone) as SumNode;

            var childList = new List<int>();
            var i = 0;

            foreach (var child in deepClone.operands)
            {
                if (child as SumNode != null)
                {
                    childList.Add(i);
                }
                i++;
            }

            // The indices are handled from last to first, so inserting several operands never
            // shifts a position that is still to be processed.
            childList.Reverse();
            foreach (var it in childList)
            {
                var currentNode = deepClone.Children[it];
                deepClone.Children.RemoveAt(it);
                deepClone.operands.InsertRange(it, currentNode.Children);
            }

            return deepClone;
        }
    }
}
