/*
 * Numbers for the kinds of TDMS node a property can be attached to.
 */
namespace TwinCAT.Scope2.Export.Diadem
{
    public enum TDMS_NodeType
    {
        TDMS_BaseNode = 0,
        TDMS_FileNode,
        TDMS_GroupNode,
        TDMS_ChannelNode
    }
}
