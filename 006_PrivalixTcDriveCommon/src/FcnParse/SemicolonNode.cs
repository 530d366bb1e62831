/*
 * Marks a ";" argument separator while parsing, which the stack helper counts against function
 * arguments.
 */
namespace Privalix.TcDriveCommon.FcnParse
{
    internal class SemicolonNode : DuringParseNode
    {
        public SemicolonNode()
        {
        }

        public override NodeTyp NodeType => NodeTyp.SEMICOLON;

        public static bool isSemicolon(string x)
        {
            return (x[0] == ';');
        }
    }
}
