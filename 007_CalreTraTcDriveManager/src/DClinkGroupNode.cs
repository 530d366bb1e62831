/*
 * Hierarchy node whose constructor only stores the owning project node, a project element assigned
 * to ItemNode, a DriveLogic and a DriveManagerPrjDCLinkGroup; it declares no members that use
 * them.
 */
using CalreTra.TcDriveManagerLib;
using Microsoft.VisualStudio.Project;

namespace CalreTra.TcDriveManager
{
    public class DClinkGroupNode : HierarchyNode
    {
        private TcDriveManagerProjectNode tcDriveManagerProjectNode;
        DriveLogic driveLogic;
        DriveManagerPrjDCLinkGroup dclinkgroup;

        public  DClinkGroupNode(TcDriveManagerProjectNode tcDriveManagerProjectNode, ProjectElement ItemNode, DriveLogic driveLogic, DriveManagerPrjDCLinkGroup dclinkgroup)
        {
            this.tcDriveManagerProjectNode = tcDriveManagerProjectNode;
            this.ItemNode = ItemNode;
            this.driveLogic = driveLogic;
            this.dclinkgroup = dclinkgroup;

        }
    }
}
