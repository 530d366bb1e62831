/*
 * Exception types for the expression parser, all derived from BaseException, each building its own
 * message in OwnMessage. ParseException covers errors found while reading text: it carries a
 * category, the expression text and a character position, and its message prints the expression
 * with a caret under that position. ParseNodeException, VariableNameException and
 * EvaluateException report, in turn, a text that could not become a given node type, a rejected
 * variable name, and a node that could not be evaluated. Every constructor takes the calling file,
 * member and line through caller-info attributes, so callers normally leave those parameters out.
 */
using Privalix.TcDriveCommon.Exceptions;
using System;
using System.Linq;
using System.Text;

namespace Privalix.TcDriveCommon.FcnParse
{
    public class ParseException : BaseException
    {
        /// <summary>
        /// Category chosen by the thrower; InheritInner takes the message from the inner exception
        /// instead of fixed text.
        /// </summary>
        public enum ParseExceptionType
        {
            InheritInner,
            UnknownNode,
            ArgNrMismatch,
            ParenthesisMismatch,
            ExpressionEnding,
            OperandOperatorNumber
        }

        private ParseExceptionType exceptionType = ParseExceptionType.InheritInner;
        /// <summary>
        /// Pos and ParseExpression are set after construction through their properties; until then
        /// the caret sits in the first column under an empty line.
        /// </summary>
        private int pos = 0;
        private string parseExpression = "";

        /// <summary>
        /// Source is passed to the base; file, member and line are filled in from the call site
        /// unless given.
        /// </summary>
        public ParseException(ParseExceptionType exceptionType, string source, [System.Runtime.CompilerServices.CallerFilePath] string file = "", [System.Runtime.CompilerServices.CallerMemberName] string callerMember = "", [System.Runtime.CompilerServices.CallerLineNumber] int line = 0)
        : base(source, line, file, callerMember)
            {
            this.exceptionType = exceptionType;
        }

        /// <summary>
        /// Takes the line first, so a call with only a category still gets its caller details; the
        /// source is left null.
        /// </summary>
        public ParseException(ParseExceptionType exceptionType, [System.Runtime.CompilerServices.CallerLineNumber] int line = 0, [System.Runtime.CompilerServices.CallerFilePath] string file = "", [System.Runtime.CompilerServices.CallerMemberName] string callerMember = "") : this(exceptionType, null, file, callerMember, line)
        {
        }

        /// <summary>
        /// The base gets an empty message and the category is forced to InheritInner, so OwnMessage
        /// shows the inner exception's message.
        /// </summary>
        public ParseException(Exception inner, string source, [System.Runtime.CompilerServices.CallerFilePath] string file = "", [System.Runtime.CompilerServices.CallerMemberName] string callerMember = "", [System.Runtime.CompilerServices.CallerLineNumber] int line = 0) : base("", inner, source, file, callerMember, line)
        {
            exceptionType = ParseExceptionType.InheritInner;
        }

        public ParseException(Exception inner, [System.Runtime.CompilerServices.CallerLineNumber] int line = 0, [System.Runtime.CompilerServices.CallerFilePath] string file = "", [System.Runtime.CompilerServices.CallerMemberName] string callerMember = "") : this(inner, null, file, callerMember, line)
        {
        }

        public ParseExceptionType ExceptionType
        {
            get
            {
                return exceptionType;
            }
        }

        public string ParseExpression
        {
            get
            {
                return parseExpression;
            }
            set
            {
                parseExpression = value;
            }
        }

        public int Pos
        {
            get
            {
                return pos;
            }

            set
            {
                pos = value;
            }
        }

        public override string OwnMessage
        {
            get
            {
                // The message is built fresh on each read, so setting Pos or ParseExpression after
                // construction still changes it.
                StringBuilder sb = new StringBuilder();
                switch (exceptionType)
                {
                    case ParseExceptionType.InheritInner:
                        // With InheritInner and no inner exception, only the expression and caret
                        // lines appear.
                        if (InnerException != null)
                        {
                            sb.Append(InnerException.Message);
                        }
                        break;
                    case ParseExceptionType.UnknownNode:
                        sb.Append("Unknown node");
                        break;
                    case ParseExceptionType.ArgNrMismatch:
                        sb.Append("Argument mismatch");
                        break;
                    case ParseExceptionType.ParenthesisMismatch:
                        sb.Append("Parenthesis mismatch");
                        break;
                    case ParseExceptionType.ExpressionEnding:
                        sb.Append("Wrong ending of expression");
                        break;
                    case ParseExceptionType.OperandOperatorNumber:
                        sb.Append("Operand/operator numbers do not match");
                        break;
                }
                // Example: with expression 'sin(x' and Pos 5, the last line is five spaces then ^,
                // one column past the x; a negative Pos makes StringBuilder throw
                // ArgumentOutOfRangeException.
                sb.Append("\n").Append(parseExpression).Append("\n").Append(' ', this.pos).Append('^');
                return sb.ToString();
            }
        }
    }

    public class ParseNodeException : BaseException
    {
        /// <summary>
        /// The text that failed and the intended node type, both placed into the message.
        /// </summary>
        public readonly string expr;
        public readonly string nodeType;

        public ParseNodeException(string expr, string nodeType, string source, [System.Runtime.CompilerServices.CallerFilePath] string file = "", [System.Runtime.CompilerServices.CallerMemberName] string callerMember = "", [System.Runtime.CompilerServices.CallerLineNumber] int line = 0) : this(expr, nodeType, null, source, file, callerMember, line)
        {
        }

        /// <summary>
        /// This overload takes the line before the file and passes null for both the inner
        /// exception and the source.
        /// </summary>
        public ParseNodeException(string expr, string nodeType = null, [System.Runtime.CompilerServices.CallerLineNumber] int line = 0, [System.Runtime.CompilerServices.CallerFilePath] string file = "", [System.Runtime.CompilerServices.CallerMemberName] string callerMember = "") : this(expr, nodeType, null, null, file, callerMember, line)
        {
        }

        /// <summary>
        /// The base gets an empty message; the descriptive text is built by OwnMessage.
        /// </summary>
        public ParseNodeException(string expr, string nodeType, Exception inner, string source, [System.Runtime.CompilerServices.CallerFilePath] string file = "", [System.Runtime.CompilerServices.CallerMemberName] string callerMember = "", [System.Runtime.CompilerServices.CallerLineNumber] int line = 0) : base("", inner, source, file, callerMember, line)
        {
            this.expr = expr;
            this.nodeType = nodeType;
        }

        public override string OwnMessage
        {
            get
            {
                // Example: expr '2x' with nodeType NumberNode reads: Cannot parse '2x' to be of
                // type 'NumberNode'.
                return "Cannot parse '" + expr + "' to be of type '" + nodeType + "'. ";
            }
        }
    }

    public class VariableNameException : BaseException
    {
        /// <summary>
        /// The value name marks a naming-convention failure; any other value names what the
        /// rejected string already is.
        /// </summary>
        public readonly string type;
        public readonly string str;

        public VariableNameException(string type, string str, string source, [System.Runtime.CompilerServices.CallerFilePath] string file = "", [System.Runtime.CompilerServices.CallerMemberName] string callerMember = "", [System.Runtime.CompilerServices.CallerLineNumber] int line = 0) : this(type, str, null, source, file, callerMember, line)
        {
        }

        public VariableNameException(string type, string str, Exception inner, string source, [System.Runtime.CompilerServices.CallerFilePath] string file = "", [System.Runtime.CompilerServices.CallerMemberName] string callerMember = "", [System.Runtime.CompilerServices.CallerLineNumber] int line = 0) : base("", inner, source, file, callerMember, line)
        {
            this.type = type;
            this.str = str;
        }

        public override string OwnMessage
        {
            get
            {
                string ret = "Cannot parse '" + str + "' to be a variable name. ";
                // Any other type is quoted as a category: type function with str sin ends with
                // 'sin' is a function.
                if (type == "name")
                {
                    ret += "It is not conform to the naming convention.";
                }
                else
                {
                    ret += "'" + str + "' is a " + type + ".";
                }
                return ret;
            }
        }
    }

    public class EvaluateException : BaseException
    {
        public readonly string expr;
        /// <summary>
        /// Holds the node type name passed in as nodeType.
        /// </summary>
        public readonly string node;

        public EvaluateException(string expr, string nodeType, string source, [System.Runtime.CompilerServices.CallerFilePath] string file = "", [System.Runtime.CompilerServices.CallerMemberName] string callerMember = "", [System.Runtime.CompilerServices.CallerLineNumber] int line = 0) : this(expr, nodeType, null, source, file, callerMember, line)
        {
        }

        public EvaluateException(string expr, string nodeType = null, [System.Runtime.CompilerServices.CallerLineNumber] int line = 0, [System.Runtime.CompilerServices.CallerFilePath] string file = "", [System.Runtime.CompilerServices.CallerMemberName] string callerMember = "") : this(expr, nodeType, null, null, file, callerMember, line)
        {
        }

        public EvaluateException(string expr, string nodeType, Exception inner, string source, [System.Runtime.CompilerServices.CallerFilePath] string file = "", [System.Runtime.CompilerServices.CallerMemberName] string callerMember = "", [System.Runtime.CompilerServices.CallerLineNumber] int line = 0) : base("", inner, source, file, callerMember, line)
        {
            this.node = nodeType;
            this.expr = expr;
        }

        public override string OwnMessage
        {
            get
            {
                string ret = "Cannot evaluate '" + node + "' which is '" + expr + "'. ";
                // Only the exact text VariableNode selects the missing-variable hint; every other
                // node type gets the unset-children hint.
                if (node == "VariableNode")
                {
                    ret += "Variable is not passed in the variable map.";
                }
                else
                {
                    ret += "Not all child elements are set.";
                }
                return ret;
            }
        }
    }
}
