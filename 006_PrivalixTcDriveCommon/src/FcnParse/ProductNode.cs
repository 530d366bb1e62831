/*
 * Represents a product of any number of operands, kept in one list that also serves as its
 * children. It evaluates by multiplying the operands left to right, as doubles, number nodes or
 * matrices, and prints them joined by " * ". Flattening splices nested products into this list,
 * and simplifying folds all number operands into one. Because its argument count is not fixed,
 * cloning and XML reading rebuild the list with CreateNewChildrenList and AddChild rather than by
 * index.
 */
using Privalix.TcDriveCommon.Helper;
using Privalix.TcDriveCommon.LinAlg;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace Privalix.TcDriveCommon.FcnParse
{
    public class ProductNode : ParseNode
    {
        private List<ParseNode> operands;

        /// <summary>
        /// The list must exist at once, because Children returns it and AddChild appends to it.
        /// </summary>
        public ProductNode()
        {
            CreateNewChildrenList();
        }

        public override NodeTyp NodeType => NodeTyp.OPERATOR;

        internal override IList<ParseNode> Children => operands;

        /// <summary>
        /// The content is always empty, so WriteXml writes no Content element and CalcSimilarity
        /// finds any two products equal on content.
        /// </summary>
        internal override string Content { get => ""; set { } }

        public override double Evaluate(Dictionary<string, double> variableList = null)
        {
            // An empty product gives 1.0; operands 2, 3 and x with x = 4 give 24.
            double result = 1.0;
            foreach (ParseNode tn in operands) result *= tn.Evaluate(variableList);
            return result;
        }

        public override NumberNode EvaluateNumberNode(Dictionary<string, NumberNode> variableList = null)
        {
            NumberNode result = new NumberNode(1, 1);
            foreach (ParseNode tn in operands) result = NumberNode.Mult(result, tn.EvaluateNumberNode(variableList));
            return result;
        }

        public override Matrix EvaluateMatrix(Dictionary<string, double> variableList = null)
        {
            Matrix result = null;
            foreach (ParseNode tn in operands)
            {
                if (result == null)
                {
                    result = new Privalix.TcDriveCommon.LinAlg.Matrix(tn.EvaluateMatrix(variableList));
                }
                else
                {
                    result *= tn.EvaluateMatrix(variableList);
                }
            }
            // With no operands there is no matrix to start from, so an exception is thrown.
            if (result == null) throw new EvaluateException("+", "SumNode");
            return result;
        }

        private string ToStringGeneral(CultureInfo cult, bool putInBrackets, Func<ParseNode, CultureInfo, bool, string> toStringMethod)
        {
            StringBuilder result = new StringBuilder();
            if (putInBrackets)
                result.Append("(");
            foreach (ParseNode t in operands)
            {
                // Each operand is bracketed when ChildNeedsBracket says so for "*".
                result.Append(toStringMethod(t, cult, OperatorNode.ChildNeedsBracket(t, "*"))).Append(" * ");
            }
            // Strips the trailing separator, so "a * b * " becomes "a * b".
            result.Remove(result.Length - 3, 3);
            if (putInBrackets)
                result.Append(")");
            return result.ToString();
        }

        internal override string InternalToString(CultureInfo cult, bool putInBrackets)
        {
            return ToStringGeneral(
                cult,
                putInBrackets,
                (p, c, b) => p.InternalToString(c, b)
            );
        }

        internal override string InternalPrettyToString(CultureInfo cult, bool putInBrackets)
        {
            return ToStringGeneral(
                cult,
                putInBrackets,
                (p, c, b) => p.InternalPrettyToString(c, b)
            );
        }

        protected override void AddChild(ParseNode p)
        {
            operands.Add(p);
        }

        /// <summary>
        /// DeepClone calls this on a memberwise clone so the clone gets its own list and does not
        /// share the original's.
        /// </summary>
        protected override void CreateNewChildrenList()
        {
            operands = new List<ParseNode>();
        }

        /// <summary>
        /// False makes DeepClone and ReadXml append children through AddChild.
        /// </summary>
        public override bool HasFixedNrOfArgs => false;

        public IList<ParseNode> Operands => operands;

        protected override ParseNode InternalSimplify()
        {
            // Children are simplified first. Every later number operand is multiplied into the
            // first one found, and its index is saved. The indices pop in descending order, so
            // each removal leaves the pending ones in place. Example: [2, x, 3, 5] becomes [30,
            // x], and [2, 3] reduces to the single node 6.
            base.InternalSimplify();
            int found = -1;
            Stack<int> deleteList = new Stack<int>();
            for (int i = 0; i < Children.Count; i++)
            {
                if (Children[i] is NumberNode)
                {
                    NumberNode tc = Children[i] as NumberNode;
                    if (found != -1)
                    {
                        Children[found] = NumberNode.Mult(Children[found] as NumberNode, tc);
                        deleteList.Push(i);
                    }
                    else
                        found = i;
                }
            }
            while (deleteList.Count > 0)
            {
                Children.RemoveAt(deleteList.Pop());
            }
            if (Children.Count == 1) return Children[0];
            return this;
        }

        protected override ParseNode FlattenInternal(bool makeDeepClone)
        {
            // The base call has already flattened each child, so splicing one level of nested
            // products is enough. Indices are reversed so an insertion never shifts a position
            // still waiting. Example: [a, (b * c), d] becomes [a, b, c, d].
            ProductNode flatten = base.FlattenInternal(makeDeepClone) as ProductNode;
            List<int> removeLocs = new List<int>();
            int loc = 0;
            foreach (ParseNode pn in flatten.operands)
            {
                if (pn is ProductNode)
                {
                    removeLocs.Add(loc);
                }
                ++loc;
            }
            removeLocs.Reverse();
            foreach (int i in removeLocs)
            {
                ParseNode child = flatten.Children[i];
                flatten.Children.RemoveAt(i);
                flatten.operands.InsertRange(i, child.Children);
            }
            return flatten;
        }
    }
}
