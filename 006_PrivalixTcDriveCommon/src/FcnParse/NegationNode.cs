/*
 * Unary minus node, built on the fixed-argument function base under the name "neg". isNegation
 * lets the parser tell a leading minus from subtraction. Both string forms share one formatter and
 * differ only in which recursive printer they apply to the argument.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text;

namespace Privalix.TcDriveCommon.FcnParse
{
  public class NegationNode : FcnNodeConstArgs
  {
    public NegationNode()
      : base("neg")
    { }

    /// <summary>
    /// A '-' is unary only at the start or right after an opening parenthesis, a function or a
    /// semicolon. So "-3" at the start is a negation, while the '-' in "2-3" is not. x must be
    /// non-empty.
    /// </summary>
    public static bool isNegation(string x, IDuringParseNode lastElement)
    {
      return x[0] == '-' &&
              (lastElement == null ||
              lastElement.IsLeftParenthesis ||
              lastElement.IsFunction ||
              lastElement.IsSemicolon);
    }

    public override NodeTyp NodeType
    {
      get
      {
        return NodeTyp.NEGATION;
      }
    }

    private string ToStringGeneral(CultureInfo cult, bool putInBrackets, Func<ParseNode, CultureInfo, bool, string> toStringMethod)
    {
      if (this.Args != null && this.Args.Count == 1 && this.Args[0] != null)
      {
        StringBuilder sb = new StringBuilder();

        if (putInBrackets)
        {
          sb.Append("(");
        }
        // Non-number arguments are always bracketed, giving -(a+b) rather than -a+b.
        sb.Append("-")
          .Append(toStringMethod(this.Args[0], cult, !(this.Args[0] is NumberNode)));
        if (putInBrackets)
        {
          sb.Append(")");
        }

        return sb.ToString();
      }

      return "Femo.FcnParse.NegationNode without argument set";
    }

    internal override string InternalToString(CultureInfo cult, bool putInBrackets)
    {
      return ToStringGeneral(cult, putInBrackets, (p, c, b) => p.InternalToString(c, b));
    }

    internal override string InternalPrettyToString(CultureInfo cult, bool putInBrackets)
    {
      return ToStringGeneral(cult, putInBrackets, (p, c, b) => p.InternalPrettyToString(c, b));
    }
  }
}
