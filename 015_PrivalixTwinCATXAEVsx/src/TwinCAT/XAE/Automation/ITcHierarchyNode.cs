/*
 * COM-visible node tied to a system manager tree item; it exposes the item's type and creates a
 * child item from a name, a type, a previous sibling and extra info.
 */
using Microsoft.VisualStudio.Project;
using System.Runtime.InteropServices;
using TCatSysManagerLib;

namespace TwinCAT.XAE.Automation
{
    [ComVisible(true)]
    public interface ITcHierarchyNode
    {
        ITcSmTreeItem6 SysManTreeItem { get; }
        ITcSmTreeItem6 OnCreateChild(string childName, TREEITEMTYPES itemType, HierarchyNode previousSibling, object vInfo);
        TREEITEMTYPES TcItemType { get; }
    }
}
