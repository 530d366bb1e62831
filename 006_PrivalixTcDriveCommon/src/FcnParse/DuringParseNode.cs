/*
 * Base for tokens produced while parsing a function string. Each Is... property compares the
 * abstract NodeType against one NodeTyp value, so a subclass only has to report its type and the
 * parser can test tokens without casting. GetParseNode throws NotSupportedException unless a
 * subclass overrides it.
 */
using System;
using Privalix.TcDriveCommon.Exceptions;
using Privalix.TcDriveCommon.LinAlg;

namespace Privalix.TcDriveCommon.FcnParse
{
  public abstract class DuringParseNode : IDuringParseNode
  {
    public bool IsNumber
    {
      get
      {
        return NodeType == NodeTyp.NUMBER;
      }
    }

    public bool IsMatrix
    {
      get
      {
        return NodeType == NodeTyp.MATRIX;
      }
    }

    public bool IsOperator
    {
      get
      {
        return NodeType == NodeTyp.OPERATOR;
      }
    }

    public bool IsFunction
    {
      get
      {
        return NodeType == NodeTyp.FUNCTION;
      }
    }

    public bool IsLeftParenthesis
    {
      get
      {
        return NodeType == NodeTyp.LEFT_PARENTHESIS;
      }
    }

    public bool IsRightParenthesis
    {
      get
      {
        return NodeType == NodeTyp.RIGHT_PARENTHESIS;
      }
    }

    public bool IsLeftSquareBracket
    {
      get
      {
        return NodeType == NodeTyp.LEFT_SQUARE_BRACKET;
      }
    }

    public bool IsRightSquareBracket
    {
      get
      {
        return NodeType == NodeTyp.RIGHT_SQUARE_BRACKET;
      }
    }

    public bool IsSemicolon
    {
      get
      {
        return NodeType == NodeTyp.SEMICOLON;
      }
    }

    public bool IsPipe
    {
      get
      {
        return NodeType == NodeTyp.PIPE;
      }
    }

    public bool IsNegation
    {
      get
      {
        return NodeType == NodeTyp.NEGATION;
      }
    }

    /// <summary>
    /// Only tokens that stand for a finished tree node should override this; on any other token the
    /// call fails with NotSupportedException.
    /// </summary>
    public virtual ParseNode GetParseNode
    {
      get
      {
        throw new NotSupportedException();
      }
    }

    /// <summary>
    /// Every Is... property above reads this value, so at most one of them is true for a given
    /// token.
    /// </summary>
    public abstract NodeTyp NodeType { get; }
  }
}
