/*
 * Marks an opening parenthesis token during parsing; isLeftParenthesis looks only at the first
 * character of a token, which must not be empty.
 */
namespace Privalix.TcDriveCommon.FcnParse
{
    internal class LeftParenthesisNode : DuringParseNode
    {
        public LeftParenthesisNode()
        {}

        public override NodeTyp NodeType { get { return NodeTyp.LEFT_PARENTHESIS; } }

        public static bool isLeftParenthesis(string x) { return (x[0] == '('); }
    }
}
