/*
 * Factory that builds a typed tree item adapter from a hierarchy node, an item type and a subtype.
 */
using Microsoft.VisualStudio.Project;
using TCatSysManagerLib;

namespace TwinCAT.XAE.Automation
{
    public interface ITcTreeItemAdapterFactory<A, H> where A : TcTreeItemAdapter
                                                          where H : HierarchyNode
    {
        A Create(H vsNode, TREEITEMTYPES type, int subType);
    }
}
