using Privalix.TcDriveCommon.Helper;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Privalix.TcDriveCommon.FcnParse
{
    /// <summary>
    /// Helper class for the parsing process
    /// </summary>
    /// <seealso cref="ParseNode"/>
    internal class StackHelper
    {
        /// <summary>
        /// This is a shunting-yard parser. Finished subtrees wait on the operand stack, and pending
        /// operators, functions, negations, parentheses and separators wait on the operator stack.
        /// Each entry keeps its position in the expression for error messages.
        /// </summary>
        private Stack<System.Tuple<IDuringParseNode, int>> operandStack;

        private Stack<System.Tuple<IDuringParseNode, int>> operatorStack;
        /// <summary>
        /// The parser uses this to tell a unary minus from a binary one.
        /// </summary>
        private Tuple<IDuringParseNode, int> lastPushed;


        public StackHelper()
        {
            operandStack = new Stack<Tuple<IDuringParseNode, int>>();
            operatorStack = new Stack<Tuple<IDuringParseNode, int>>();
        }


        /// <summary>
        /// push node to specific stack
        /// </summary>
        /// <param name="node">the node to be pushed</param>
        /// <param name="exprPos">position in whole expression</param>
        public void push(IDuringParseNode node, int exprPos)
        {
            Tuple<IDuringParseNode, int> tuple = new Tuple<IDuringParseNode, int>(node, exprPos);
            switch (node.NodeType)
            {
                // Only NUMBER and MATRIX kinds go to the operand stack, and this relies on
                // variables and constants reporting one of those kinds. Every other kind is sent
                // to the operator handling.
                case NodeTyp.NUMBER:
                case NodeTyp.MATRIX:
                    pushOperand(tuple);
                    break;
                default:
                    pushOperator(tuple);
                    break;
            }
            lastPushed = tuple;
        }

        /// <summary>
        /// Concludes the parsing process.
        /// </summary>
        /// <exception cref="ParseException">when operator stack not empty -> ParenthesisMismatch
        /// or unknown node in operator stack -> ExpressionEnding
        /// or operand stack has more than one node -> OperandOperatorNumber
        /// </exception>
        public void finish()
        {
            // Pending operators and negations are applied in stack order. Any "(" left over means
            // a ")" is missing, and any other kind left over, such as a function or a separator,
            // means the input ended too soon.
            while (operatorStack.Count > 0)
            {
                Tuple<IDuringParseNode, int> tuple = operatorStack.Pop();
                switch (tuple.Item1.NodeType)
                {
                    case NodeTyp.OPERATOR:
                        moveOperatorNodeToOperandStack(tuple);
                        break;
                    case NodeTyp.NEGATION:
                        moveNegationNodeToOperandStack(tuple);
                        break;
                    case NodeTyp.LEFT_PARENTHESIS:
                        throw new ParseException(ParseException.ParseExceptionType.ParenthesisMismatch)
                        {
                            Pos = tuple.Item2
                        };
                    default:
                        throw new ParseException(ParseException.ParseExceptionType.ExpressionEnding)
                        {
                            Pos = tuple.Item2
                        };
                }
            }
            // After reducing there should be at most one operand. The second one from the top
            // gives the position reported in the error.
            if (operandStack.Count > 1)
                throw new ParseException(ParseException.ParseExceptionType.OperandOperatorNumber)
                {
                    Pos = operandStack.ElementAt(1).Item2
                };
        }

        /// <summary>
        /// Gets the top node from operand stack.
        /// </summary>
        /// <returns>the top node</returns>
        /// <remarks>The end of the parsing process has to be called to get the top node properly.
        /// </remarks>
        public IDuringParseNode getOperandTop()
        {
            if (operandStack.Count > 0)
                return operandStack.Peek().Item1;
            else
                return null;
        }

        public IDuringParseNode getLastPush()
        {
            if (lastPushed == null)
                return null;
            else
                return lastPushed.Item1;
        }


        /// <summary>
        /// pushes NUMBER or MATRIX nodes to operand stack.
        /// </summary>
        /// <param name="nodeTuple">Node and expression position</param>
        private void pushOperand(Tuple<IDuringParseNode, int> nodeTuple)
        {
            IDuringParseNode node = nodeTuple.Item1;
            if ((node.IsNumber) || (node.IsMatrix))
            {
                // A pending negation takes the new operand at once, so -x is bound tighter than
                // any binary operator.
                if ((operatorStack.Count > 0) && (operatorStack.Peek().Item1.IsNegation))
                {
                   var toWorkOn = operatorStack.Pop();

                    ((NegationNode)toWorkOn.Item1).setArgument(node.GetParseNode, 0);
                    // The negation node now stands as the operand, and it keeps its own position.
                    operandStack.Push(toWorkOn);
                }
                else
                {
                    operandStack.Push(nodeTuple);
                }
            }
        }


        /// <summary>
        /// pushes OPERATOR, NEGATION, FUNCTION, SEMICOLON and LEFT_PARENTHESIS nodes to operator stack. May call <c>moveOperatorNodeToOperandStack()</c>
        /// </summary>
        /// <param name="nodeTuple">Node and expression position</param>
        /// <exception cref="ParseException">number of function arguments and commas not matching</exception>
        private void pushOperator(Tuple<IDuringParseNode, int> nodeTuple)
        {
            IDuringParseNode node = nodeTuple.Item1;
            switch (node.NodeType)
            {
                case NodeTyp.FUNCTION:
                case NodeTyp.NEGATION:
                case NodeTyp.LEFT_PARENTHESIS:
                    operatorStack.Push(nodeTuple);
                    break;
                case NodeTyp.OPERATOR:
                    OperatorNode on = (OperatorNode)node;
                    while ((operatorStack.Count > 0) && (operatorStack.Peek().Item1.IsOperator))
                    {
                        Tuple<IDuringParseNode, int> olderOP = operatorStack.Peek();
                        OperatorNode olderON = (OperatorNode)olderOP.Item1;
                        // Older operators that bind at least as tightly are reduced first. For
                        // right-associative operators only strictly tighter ones are reduced, so
                        // a^b^c groups as a^(b^c).
                        if ((on.isLeftAssociative()) && (on.Preecedence <= olderON.Preecedence) ||
                             (!on.isLeftAssociative()) && (on.Preecedence < olderON.Preecedence))
                        {
                            moveOperatorNodeToOperandStack(olderOP);
                            operatorStack.Pop();
                        }
                        else
                        {
                            break;
                        }
                    }
                    operatorStack.Push(nodeTuple);
                    break;
                case NodeTyp.RIGHT_PARENTHESIS:
                    int nrOfCommas = 0;
                    // Everything down to the matching "(" or function is reduced, and the
                    // separators passed on the way are counted. Counting only separators means f()
                    // is seen as having one argument.
                    while ((operatorStack.Count > 0) &&
                            ((!operatorStack.Peek().Item1.IsLeftParenthesis) &&
                              (!operatorStack.Peek().Item1.IsFunction)))
                    {
                        if (operatorStack.Peek().Item1.IsSemicolon)
                            nrOfCommas++;
                        else
                        {
                            Tuple<IDuringParseNode, int> curNode = operatorStack.Peek();
                            if (curNode.Item1.NodeType == NodeTyp.OPERATOR)
                            {
                                moveOperatorNodeToOperandStack(curNode);
                            }
                            else
                            if (curNode.Item1.NodeType == NodeTyp.NEGATION)
                            {
                                moveNegationNodeToOperandStack(curNode);
                            }
                        }
                        operatorStack.Pop();
                    }
                    // A ")" with nothing to match it is a mismatch error.
                    if (operatorStack.Count == 0) throw new ParseException(ParseException.ParseExceptionType.ParenthesisMismatch)
                    {
                        Pos = nodeTuple.Item2
                    };
                    if (operatorStack.Peek().Item1.IsLeftParenthesis)
                    {
                        operatorStack.Pop();
                        // When a negation comes before a parenthesised group, the negation is
                        // finished here through the function path. Since the negation is cast to
                        // FcnNode there, it must also be an FcnNode.
                        if ((operatorStack.Count > 0) && (operatorStack.Peek().Item1.IsNegation))
                        {
                            // if we are inside a negation -> move to operand stack
                            moveFunctionNodeToOperandStack(operatorStack.Pop(), nrOfCommas);
                        }
                    }
                    else
                    if (operatorStack.Peek().Item1.IsFunction)
                    {
                        moveFunctionNodeToOperandStack(operatorStack.Pop(), nrOfCommas);
                        if ((operatorStack.Count > 0) && (operatorStack.Peek().Item1.IsNegation))
                            moveNegationNodeToOperandStack(operatorStack.Pop());
                    }
                    break;
                case NodeTyp.SEMICOLON:
                    // A separator reduces pending operators only down to the previous separator,
                    // the function or a "(", so each argument is finished on its own. Negations
                    // met here are finished as negations.
                    while (operatorStack.Count > 0 && (!operatorStack.Peek().Item1.IsSemicolon && !operatorStack.Peek().Item1.IsFunction && !operatorStack.Peek().Item1.IsLeftParenthesis))
                    {
                        if (operatorStack.Peek().Item1.IsNegation)
                            moveNegationNodeToOperandStack(operatorStack.Peek());
                        else
                            moveOperatorNodeToOperandStack(operatorStack.Peek());
                        operatorStack.Pop();
                    }
                    operatorStack.Push(nodeTuple);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Moves FUNCTION node to operand stack.
        /// Moves needed arguments from operand stack to FUNCTION node's arguments. Calls <c>FcnNode.setArgument</c> at the function,
        /// so all function dependend checks are done there.
        /// </summary>
        /// <param name="node">FUNCTION node and expression position</param>
        /// <param name="nrOfCommas">number of commas - 1 == number of arguments - 1</param>
        /// <exception cref="ParseException">operand stack has not enough function's needed arguments.</exception>
        private void moveFunctionNodeToOperandStack(Tuple<IDuringParseNode, int> node, int nrOfCommas)
        {
            FcnNode fn = (FcnNode)node.Item1;
            // Fixed-arity functions must get exactly the number of separators plus one arguments.
            // Functions with a variable count accept any number.
            if (!fn.VariableNrOfArgs && (fn.NrOfInputs != (nrOfCommas + 1)))
                throw new ParseException(ParseException.ParseExceptionType.ArgNrMismatch)
                {
                    Pos = node.Item2
                };
            // The arguments come off the stack in reverse, so the last one is filled first.
            if (operandStack.Count < nrOfCommas + 1)
                throw new ParseException(ParseException.ParseExceptionType.ArgNrMismatch)
                {
                    Pos = node.Item2
                };
            for (int i = nrOfCommas; i >= 0; i--)
                fn.setArgument(operandStack.Pop().Item1.GetParseNode, i);
            operandStack.Push(node);
        }

        /// <summary>
        /// Move OPERATOR node to operand stack.
        /// Moves needed arguments from operand stack to OPERATOR node's lhs and rhs.
        /// </summary>
        /// <param name="node">OPERATOR node and expression position</param>
        /// <exception cref="ParseException">operand stack has not enough operator's needed lhs and rhs.</exception>
        private void moveOperatorNodeToOperandStack(Tuple<IDuringParseNode, int> node)
        {
            OperatorNode ofn = (OperatorNode)node.Item1;
            if (operandStack.Count < 2)
                throw new ParseException(ParseException.ParseExceptionType.ArgNrMismatch)
                {
                    Pos = node.Item2
                };
            // The right operand is on top of the stack, so it is popped before the left one.
            ofn.Rhs = operandStack.Pop().Item1.GetParseNode;
            ofn.Lhs = operandStack.Pop().Item1.GetParseNode;
            operandStack.Push(node);
        }

        /// <summary>
        /// Move NEGATION node to operand stack.
        /// Moves the needed argument from operand stack to the NEGATION node's first child.
        /// </summary>
        /// <param name="node">NEGATION node and expression position</param>
        /// <exception cref="ParseException">operand stack has not enough negation's needed lhs.</exception>
        private void moveNegationNodeToOperandStack(Tuple<IDuringParseNode, int> node)
        {
            NegationNode nn = (NegationNode)node.Item1;
            if (operandStack.Count < 1)
                throw new ParseException(ParseException.ParseExceptionType.ArgNrMismatch)
                {
                    Pos = node.Item2
                };
            nn.Children[0] = operandStack.Pop().Item1.GetParseNode;
            operandStack.Push(node);
        }
    }
}
