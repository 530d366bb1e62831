using System.Collections;
using System.Linq;
using CalreTra.TcDriveManagerLib;
using Microsoft.VisualStudio.Project;
using TwinCAT.DriveManager2.Automation;

namespace CalreTra.TcDriveManager
{
    /// <summary>The scripting side of a drive or channel node: the drive logic's automation helper on the node's drive part, its children as tree items.</summary>
    internal class DMTreeItem
    {
        private readonly HierarchyNode node;
        private readonly ITcDMDriveNode drive;

        public DMTreeItem(HierarchyNode node, ITcDMDriveNode drive)
        {
            this.node = node;
            this.drive = drive;
        }

        public TcDM2ItemAutomationInterfaceHelper Helper => new TcDM2ItemAutomationInterfaceHelper(drive.DrvLogic, drive.DrvRef, drive.IDrvTree);

        /// <summary>A channel first; an axis module that is a power supply too or needs DC-link settings is combined.</summary>
        public TcDMTreeItemType ItemType
        {
            get
            {
                if (drive.IDrvTree is DMInverterChannelType) return TcDMTreeItemType.TCDMTITDRIVEINVERTCHANNEL;
                TcDMDrive root = drive.IDrvTree?.GetRootDMDrive();
                if (root == null) return TcDMTreeItemType.TCDMTITUNKNOWN;
                if (root.IsAxisModule) return root.IsPowerSupply || root.NeedDCLinkSettings ? TcDMTreeItemType.TCDMTITCOMBINEDAXISDRIVE : TcDMTreeItemType.TCDMTITAXISDRIVE;
                if (root.IsPowerSupply) return TcDMTreeItemType.TCDMTITPOWERSUPPLY;
                return root.IsCouplingModule ? TcDMTreeItemType.TCDMTITCOUPLINGMODULE : TcDMTreeItemType.TCDMTITUNKNOWN;
            }
        }

        public IEnumerator Children()
        {
            var items = new System.Collections.Generic.List<ITcDMTreeItem>();
            for (HierarchyNode c = node.FirstChild; c != null; c = c.NextSibling)
                if (c is ITcDMTreeItem item) items.Add(item);
            return items.GetEnumerator();
        }
    }
}
