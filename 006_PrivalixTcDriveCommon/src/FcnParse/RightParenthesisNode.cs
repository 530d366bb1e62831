/*
 * Marks a closing parenthesis token during parsing; isRightParenthesis looks only at the first
 * character of a token, which must not be empty.
 */
namespace Privalix.TcDriveCommon.FcnParse
{
    internal class RightParenthesisNode : DuringParseNode
    {
        public RightParenthesisNode()
        {}

        public override NodeTyp NodeType { get { return NodeTyp.RIGHT_PARENTHESIS; } }

        public static bool isRightParenthesis(string x) { return (x[0] == ')'); }
    }
}
