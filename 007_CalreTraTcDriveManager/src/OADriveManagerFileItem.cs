/*
 * Wraps a project file node for the automation model. Clients reach the node's children through
 * the drive-manager item collection, and they reach the node itself when it is a drive-manager
 * tree item. Every other case falls back to the base file item.
 */
using System;
using Microsoft.VisualStudio.Project.Automation;
using TwinCAT.DriveManager2.Automation;
using EnvDTE;
using Microsoft.VisualStudio.Shell.Interop;

namespace CalreTra.TcDriveManager
{
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Interoperability", "CA1405:ComVisibleTypeBaseTypesShouldBeComVisible")]
    [System.CLSCompliant(false)]
    [System.Runtime.InteropServices.ComVisible(true)]
    public class OADriveManagerFileItem : OAFileItem
    {
        public OADriveManagerFileItem(OAProject project, Microsoft.VisualStudio.Project.FileNode node)
            : base(project, node)
        {
        }

        /// <summary>
        /// When file nodes may have children, a new collection object wrapping the same node is
        /// built on every access.
        /// </summary>
        public override ProjectItems ProjectItems
        {
            get
            {
                // If the file node can have child nodes return a ProjectItems that contains all the children, 
                // else pass it up to the base class.
                if (this.Project.Project.CanFileNodesHaveChilds)
                    return new OADriveManagerProjectItems(Project, Node);

                return base.ProjectItems;
            }
        }

        public override object Object
        {
            get
            {
                // The check and cast give clients the hierarchy node itself, typed as
                // ITcDMTreeItem2, so they can use its tree-item members. Nodes that do not
                // implement it get whatever the base file item exposes.
                if (this.Node is ITcDMTreeItem2) return (ITcDMTreeItem2)this.Node;
                else return base.Object;
            }
        }
    }
}
