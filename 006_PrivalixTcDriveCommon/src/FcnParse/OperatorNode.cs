/*
 * Represents one binary operator with a left and a right operand, backed by a static table that
 * maps each operator string to its arithmetic, precedence and associativity. The same node can be
 * evaluated three ways: as doubles, as exact NumberNode values when the operator has an exact
 * form, or as matrices. For output, the operator's own precedence and associativity are compared
 * with each child's to decide which child gets brackets. InternalSimplify folds two number
 * operands into one NumberNode. FlattenInternal rewrites "+" and "-" into SumNode, "*" into
 * ProductNode, and partly folds integer division.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Numerics;
using System.Globalization;
using Privalix.TcDriveCommon.LinAlg;

namespace Privalix.TcDriveCommon.FcnParse
{
    public class OperatorNode : ParseNode
    {
        /// <summary>
        /// Holds one operator's behaviour: a double function used by every evaluation path, an
        /// optional exact NumberNode function, and a matrix function that throws for operators that
        /// do not support matrices.
        /// </summary>
        private class OpDef
        {
            public enum Assoctype { ASSOCIATIVE = 0, LEFT = 1, RIGHT = 2 }
            public Func<double, double, double> CalcFcn;
            public Func<NumberNode, NumberNode, NumberNode> CalcNumberNodeFcn;
            public Func<Matrix, Matrix, Matrix> calcMatrixFcn;

            public readonly uint Preecedence;
            public readonly Assoctype Associativity;

            public OpDef(Func<double, double, double> calc, uint pree, Assoctype a, string op, Func<NumberNode, NumberNode, NumberNode> calcNumberNode = null)
            {
                CalcFcn = calc;
                CalcNumberNodeFcn = calcNumberNode;
                // This default makes the matrix path throw a ParseNodeException naming the
                // operator, unless the second constructor replaces it.
                calcMatrixFcn = (x, y) => { throw new ParseNodeException(string.Format("Cannot use operator '{0}' on matrices.", op)); };

                Preecedence = pree;
                Associativity = a;
            }

            /// <summary>
            /// Passing null for calcMatrix keeps the throwing default, so the matrix function is
            /// never null.
            /// </summary>
            public OpDef(Func<double, double, double> calc, uint pree, Assoctype a, string op, Func<Matrix, Matrix, Matrix> calcMatrix, Func<NumberNode, NumberNode, NumberNode> calcNumberNode = null)
                : this(calc, pree, a, op, calcNumberNode)
            {
                if (calcMatrix != null)
                    calcMatrixFcn = calcMatrix;
                else
                    calcMatrixFcn = (x, y) => { throw new ParseNodeException(string.Format("Cannot use operator '{0}' on matrices.", op)); };
            }
        }

        /// <summary>
        /// A higher precedence binds tighter, from "^" at 10 down to "&amp;&amp;" at 1. Shifts and
        /// bitwise operators truncate both operands to int. Comparisons and the logical operators
        /// return 1 or 0 and treat only 0 as false. Only "*", "+", "-" and "/" have exact
        /// NumberNode and matrix forms; matrix "/" accepts only a 1x1 divisor.
        /// </summary>
        private static Dictionary<string, OpDef> operations =
            new Dictionary<string, OpDef>()
            {
                {"^", new OpDef(Math.Pow, 10, OpDef.Assoctype.RIGHT, "^" )},
                {"*", new OpDef(((x,y)=>x*y), 9, OpDef.Assoctype.ASSOCIATIVE, "*", (x, y) => x.mult(y), (x,y)=> NumberNode.Mult(x,y))},
                {"/", new OpDef(((x,y)=>x/y), 9, OpDef.Assoctype.LEFT, "/", (x, y) => { if (y.NrCols == 1 && y.NrRows == 1) return x.div(y[0, 0]); else throw new ParseNodeException("Cannot use operator '/' on matrices."); }, (x, y) => NumberNode.Div(x, y))},
                {"+", new OpDef(((x,y)=>x+y), 8, OpDef.Assoctype.ASSOCIATIVE, "+", (x, y) => x.add(y), (x, y) => NumberNode.Add(x, y))},
                {"-", new OpDef(((x,y)=>x-y), 8, OpDef.Assoctype.LEFT, "-", (x, y) => x.sub(y), (x, y) => NumberNode.Sub(x, y))},
                {"<<", new OpDef(((x,y)=>(int) x<<(int) y), 7, OpDef.Assoctype.LEFT, "<<") },
                {">>", new OpDef(((x,y)=>(int) x>>(int) y), 6, OpDef.Assoctype.LEFT, ">>") },
                {"<", new OpDef(((x,y)=>x<y?1:0), 5, OpDef.Assoctype.LEFT, "<") },
                {">", new OpDef(((x,y)=>x>y?1:0), 5, OpDef.Assoctype.LEFT, ">") },
                {">=", new OpDef(((x,y)=>x>=y?1:0), 5, OpDef.Assoctype.LEFT, ">=") },
                {"<=", new OpDef(((x,y)=>x<=y?1:0), 5, OpDef.Assoctype.LEFT, "<=") },
                {"!=", new OpDef(((x,y)=>x!=y?1:0), 5, OpDef.Assoctype.LEFT, "!=") },
                {"==", new OpDef(((x,y)=>x==y?1:0), 5, OpDef.Assoctype.LEFT, "==") },
                {"|", new OpDef(((x,y)=>(int) x|(int) y), 4, OpDef.Assoctype.LEFT, "|") },
                {"&", new OpDef(((x,y)=>(int) x&(int) y), 3, OpDef.Assoctype.LEFT, "&") },
                {"||", new OpDef(((x,y)=>(x==0 && y==0)?0:1), 2, OpDef.Assoctype.LEFT, "||") },
                {"&&", new OpDef(((x,y)=>(x==0 || y==0)?0:1), 1, OpDef.Assoctype.LEFT, "&&") },
            };

        /// <summary>
        /// Fixed two-slot array: index 0 is Lhs and index 1 is Rhs. Both stay null until they are
        /// assigned.
        /// </summary>
        ParseNode[] operands;
        string opString;

        /// <summary>
        /// Yields an addition node with both operands empty.
        /// </summary>
        private OperatorNode() : this("+")
        { }

        public OperatorNode(string op)
        {
            CreateNewChildrenList();
            // Unknown operator strings throw ParseNodeException here, so a constructed node's
            // opString is always a table key.
            setOpString(op);
        }

        /// <summary>
        /// Returns the length of the longest operator that prefixes x, or 0 if there is none. It
        /// tries the longest prefix first, so for "&lt;=3" it tests "&lt;=3" and then "&lt;=",
        /// returns 2, and never falls back to "&lt;".
        /// </summary>
        public static int isOperator(string x)
        {
            for (int i = x.Length; i > 0; i--)
                if (operations.ContainsKey(x.Substring(0, i)))
                    return i;
            return 0;
        }

        public override NodeTyp NodeType { get { return NodeTyp.OPERATOR; } }

        public override double Evaluate(Dictionary<string, double> variableList=null)
        {
            // Both operands must be set; otherwise EvaluateException is thrown carrying the
            // operator string.
            if (Lhs == null || Rhs == null)
                throw new EvaluateException(opString);

            return operations[opString].CalcFcn(Lhs.Evaluate(variableList), Rhs.Evaluate(variableList));
        }

        public override NumberNode EvaluateNumberNode(Dictionary<string, NumberNode> variableList=null)
        {
            if (Lhs == null || Rhs == null)
                throw new EvaluateException(opString);

            OperatorNode.OpDef odef = operations[opString];

            // Operators without an exact form, such as "<" or "&&", fall back to the double
            // function on FloatValue and wrap the result, so exactness is lost for them.
            if (odef.CalcNumberNodeFcn != null)
                return odef.CalcNumberNodeFcn(Lhs.EvaluateNumberNode(variableList), Rhs.EvaluateNumberNode(variableList));
            else
                return new NumberNode(odef.CalcFcn(Lhs.EvaluateNumberNode(variableList).FloatValue, Rhs.EvaluateNumberNode(variableList).FloatValue));
        }

        public override Matrix EvaluateMatrix(Dictionary<string, double> variableList=null)
        {
            if (Lhs == null || Rhs == null)
                throw new EvaluateException(opString);

            Matrix xL = Lhs.EvaluateMatrix(variableList), xR = Rhs.EvaluateMatrix(variableList);
            // When both sides are 1x1, the double function is used, so comparisons and shifts
            // still work on scalar matrices; any other shape goes through the matrix function,
            // which may throw.
            if (xL.isScalar() && xR.isScalar())
                return new Matrix(1, 1, operations[opString].CalcFcn(xL[0, 0], xR[0,0]));

            return operations[opString].calcMatrixFcn(Lhs.EvaluateMatrix(variableList), Rhs.EvaluateMatrix(variableList));
        }

        /// <summary>
        /// These public overloads pass no side information, so a child with equal precedence under
        /// a non-associative operator is always bracketed.
        /// </summary>
        public static bool ChildNeedsBracket(ParseNode child, char ownOperator) { return ChildNeedsBracket(child, ownOperator.ToString()); }
        public static bool ChildNeedsBracket(ParseNode child, string ownOperator) { return ChildNeedsBracket(child, ownOperator, null); }
        
        private static bool ChildNeedsBracket(ParseNode child, string ownOperator, bool? IsLhs)
        {
            if (child.IsNumber) // negative numbers need brackets
                return (child is NumberNode) && ((child as NumberNode).FloatValue < 0);

            if (child.IsFunction) // function result never needs to be put in brackets
                return false;

            // SumNode and ProductNode count as "+" and "*", so n-ary sums and products are ranked
            // like the binary operators.
            string op = null;
            if (child is OperatorNode)
                op = (child as OperatorNode).Content;
            else if (child is SumNode)
                op = "+";
            else if (child is ProductNode)
                op = "*";

            if (!string.IsNullOrEmpty(op))
            {
                OpDef opChild = operations[op];
                // ownOperator must be a table key, otherwise the dictionary lookup throws
                // KeyNotFoundException.
                OpDef own = operations[ownOperator];

                if (opChild.Preecedence == operations[ownOperator].Preecedence)
                {
                    if (own.Associativity == OpDef.Assoctype.ASSOCIATIVE)
                        return false;
                    // At equal precedence the side decides. A right child of a right-associative
                    // operator needs no brackets, as in 2 ^ 3 ^ 4. A left child of a
                    // left-associative one needs none either, as in a - b - c. Other cases, such
                    // as a - (b - c), are bracketed.
                    if (IsLhs != null && (IsLhs == false) && (own.Associativity == OpDef.Assoctype.RIGHT))
                        return false;
                    if (IsLhs != null && IsLhs == true && (own.Associativity == OpDef.Assoctype.LEFT))
                        return false;

                    return true;
                }
                else
                    return opChild.Preecedence < own.Preecedence;
            }

            // Any child that is not a number, function, operator, sum or product is bracketed.
            return true;
        }

        /// <summary>
        /// Builds "lhs op rhs" with single spaces. Each child decides its own brackets from
        /// ChildNeedsBracket, and putInBrackets wraps the whole expression. If either operand is
        /// missing, a fixed message string is returned instead.
        /// </summary>
        private string ToStringGeneral(CultureInfo cult, bool putInBrackets, Func<ParseNode, CultureInfo, bool, string> toStringMethod)
        {
            if (Lhs != null && Rhs != null)
            {
                StringBuilder sb = new StringBuilder();
                if (putInBrackets)
                    sb.Append("(");

                sb.Append(toStringMethod(Lhs, cult, ChildNeedsBracket(Lhs, Content, true)))
                  .Append(" ")
                  .Append(opString)
                  .Append(" ")
                  .Append(toStringMethod(Rhs, cult, ChildNeedsBracket(Rhs, Content, false)));

                if (putInBrackets)
                    sb.Append(")");
                return sb.ToString();
            }
            return "Femo.FcnParse.OperatorNode without argument set";
        }

        internal override string InternalToString(CultureInfo cult, bool putInBrackets)
        {
            return this.ToStringGeneral(cult, putInBrackets, (p, c, b) => p.InternalToString(c, b));
        }

        internal override string InternalPrettyToString(CultureInfo cult, bool putInBrackets)
        {
            return this.ToStringGeneral(cult, putInBrackets, (p, c, b) => p.InternalPrettyToString(c, b));
        }

        /// <summary>
        /// Exposes the fixed array directly, so callers can replace operands but cannot add or
        /// remove any.
        /// </summary>
        internal override IList<ParseNode> Children { get { return operands; } }
        internal override string Content { get { return opString; } set { opString = value; } }

        protected override void CreateNewChildrenList()
        {
            operands = new ParseNode[2];
        }

        protected override ParseNode InternalSimplify()
        {
            base.InternalSimplify();

            // Folding happens only when both operands are already NumberNodes; anything else is
            // returned unchanged.
            if ((Lhs is NumberNode) && (Rhs is NumberNode))
            {
                NumberNode lhsNum = Lhs as NumberNode, rhsNum = Rhs as NumberNode;
                if (OpString == "*")
                    return NumberNode.Mult(lhsNum, rhsNum);

                if (OpString == "/")
                    return NumberNode.Div(lhsNum, rhsNum);

                if (OpString == "+")
                    return NumberNode.Add(lhsNum, rhsNum);
                if (OpString == "-")
                    return NumberNode.Sub(lhsNum, rhsNum);
                // Integer powers stay exact by raising numerator and denominator separately, e.g.
                // (2/3)^2 gives 4/9; a negative exponent raises the reciprocal instead.
                if ((OpString == "^") && (rhsNum.IsInteger) && (rhsNum.Numerator < 0))
                    return NumberNode.Div(new NumberNode((long)Math.Pow(lhsNum.Denominator, -rhsNum.Numerator), 1L), new NumberNode((long)Math.Pow(lhsNum.Numerator, -rhsNum.Numerator), 1L));
                if ((OpString == "^") && (rhsNum.IsInteger))
                    return new NumberNode((long)Math.Pow(lhsNum.Numerator, rhsNum.Numerator), (long)Math.Pow(lhsNum.Denominator, rhsNum.Numerator));

                // Integer operands of the remaining operators are computed as doubles and
                // truncated to int. For example, 6 >> 1 gives 3, 2 < 3 gives 1, and 5 | 2 gives 7.
                if (lhsNum.IsInteger && rhsNum.IsInteger)
                    return new NumberNode((long)(int)Evaluate(), 1L);
            }

            return this;
        }

        protected override ParseNode FlattenInternal(bool makeDeepClone)
        {
            // "*" and "+" become n-ary ProductNode and SumNode nodes holding both operands, which
            // are then flattened further.
            if (OpString == "*")
            {
                ParseNode p = new ProductNode();
                foreach (ParseNode i in operands)
                    p.Children.Add(i);
                return p.Flatten(makeDeepClone);
            }
            else if (OpString == "+")
            {
                ParseNode p = new SumNode();
                foreach (ParseNode i in operands)
                    p.Children.Add(i);
                return p.Flatten(makeDeepClone);
            }
            else if (OpString == "-")
            {
                // a - b becomes the sum of a and neg(b), so subtraction is folded into the same
                // SumNode form as addition.
                SumNode p = new SumNode()
                {
                    Children = { Lhs }
                };
                FcnNodeConstArgs neg = new FcnNodeConstArgs("neg");
                neg.Children[0] = Rhs;
                p.Children.Add(neg);
                return p.Flatten(makeDeepClone);
            }
            else if (OpString == "/")
            {
                // Both children are flattened first, so the checks below see their rewritten
                // forms.
                ParseNode leftChild = Lhs.Flatten(makeDeepClone), rightChild = Rhs.Flatten(makeDeepClone);
                if ((leftChild is NumberNode) && (rightChild is NumberNode))
                {
                    NumberNode leftNum = leftChild as NumberNode, rightNum = rightChild as NumberNode;
                    // Two integer numbers are replaced by their exact quotient, for example 6 / 4
                    // becomes NumberNode.Div(6, 4).
                    if (leftNum.IsInteger && rightNum.IsInteger)
                        return NumberNode.Div(leftNum, rightNum);
                }
                else if ((leftChild is ProductNode) && (rightChild is NumberNode) && 
                         (leftChild.Children.Last() is NumberNode))
                {
                    NumberNode lastLeft = leftChild.Children.Last() as NumberNode;
                    NumberNode rightNum = rightChild as NumberNode;
                    if (lastLeft.IsInteger && rightNum.IsInteger)
                    {
                        // A product whose last factor is an integer, divided by an integer, folds
                        // the division into that factor. For example, (x * 3) / 4 becomes x times
                        // 3/4, and the flattened left child is returned in place of this node.
                        leftChild.Children[leftChild.Children.Count-1] = NumberNode.Div(lastLeft, rightNum);
                        return leftChild;
                    }
                }

                // With a deep clone a new "/" node is built; otherwise this node's operands are
                // replaced with the flattened children.
                if (makeDeepClone)
                    return new OperatorNode("/") { Lhs = leftChild, Rhs = rightChild };
                else
                {
                    Lhs = leftChild;
                    Rhs = rightChild;
                    return this;
                }
            }

            // Every other operator, such as "^", "<<" or "==", is left to the base class.
            return base.FlattenInternal(makeDeepClone);
        }

        void setOpString(string op)
        {
            if (!operations.ContainsKey(op))
                throw new ParseNodeException(op);
            opString = op;
        }

        public ParseNode Rhs { get { return operands[1]; } set { operands[1] = value; } }

        public ParseNode Lhs { get { return operands[0]; } set { operands[0] = value; } }

        public string OpString { get { return opString; } }

        /// <summary>
        /// Operators marked ASSOCIATIVE also count as left-associative here, so in the current
        /// table only "^" returns false.
        /// </summary>
        public bool isLeftAssociative() { return operations[opString].Associativity == OpDef.Assoctype.LEFT || (operations[opString].Associativity == OpDef.Assoctype.ASSOCIATIVE); }

        public uint Preecedence { get { return operations[opString].Preecedence; } }
    }
}
