using System.Runtime.InteropServices;

using Microsoft.VisualStudio.Project;
using TCatSysManagerLib;

namespace TwinCAT.XAE.Automation
{
    /// <summary>
    /// Not COM visible, unlike its base. IsSysManTreeItemCreated tells whether SysManTreeItem has
    /// been set.
    /// </summary>
    [ComVisible(false)]
    public interface ITcHierarchyNode2 : ITcHierarchyNode
    {
        /// <summary>
        /// tells if the hierarchy has been init with a SysManTreeItem object
        /// </summary>
        bool IsSysManTreeItemCreated { get; }
    }
}
