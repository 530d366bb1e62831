/*
 * Token kinds used by the function parser, and a read-only view of a token during parsing. The
 * view gives the token's kind, one Is-flag per kind and the ParseNode behind it.
 */
using System.Xml.Serialization;

namespace Privalix.TcDriveCommon.FcnParse
{
    public enum NodeTyp { NUMBER = 0,
        MATRIX = 1,
        OPERATOR,
        FUNCTION,
        LEFT_PARENTHESIS,
        RIGHT_PARENTHESIS,
        SEMICOLON,
        NEGATION,
        PIPE,
        LEFT_SQUARE_BRACKET,
        /// <summary>
        /// The explicit 10 equals the implicit position, so the values run from 0 to 10 without
        /// gaps.
        /// </summary>
        RIGHT_SQUARE_BRACKET=10
    };

    public interface IDuringParseNode
    {
        NodeTyp NodeType { get; }

        bool IsNumber { get; }

        bool IsMatrix { get; }

        bool IsOperator { get; }

        bool IsFunction { get; }

        bool IsLeftParenthesis { get; }

        bool IsRightParenthesis { get; }

        bool IsLeftSquareBracket { get; }

        bool IsRightSquareBracket { get; }

        bool IsSemicolon { get; }

        bool IsPipe { get; }

        bool IsNegation { get; }
        ParseNode GetParseNode { get; }
    }
}
