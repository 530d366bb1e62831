using CalreTra.TcDriveManagerLib;
using Microsoft.VisualStudio.Project;
using TwinCAT.DriveManager2.Automation;

namespace CalreTra.TcDriveManager
{
    /// <summary>An inverter channel of a drive, below its drive file node.</summary>
    public class InverterChannelNode : HierarchyNode, ITcDMDriveNode, ITcDMTreeItem3
    {
        private readonly DriveFileNode driveNode;

        /// <summary>
        /// The channel has no project element of its own; it is created with the drive node's
        /// element.
        /// </summary>
        public InverterChannelNode(TcDriveManagerProjectNode root, DriveFileNode driveNode, DMInverterChannelType channel)
            : base(root, driveNode.ItemNode)
        {
            this.driveNode = driveNode;
            Channel = channel;
        }

        public DMInverterChannelType Channel { get; }

        /// <summary>
        /// Logic and drive reference always come from the parent drive node.
        /// </summary>
        public DriveLogic DrvLogic => driveNode.DrvLogic;

        public DriveRefType DrvRef => driveNode.DrvRef;

        public IDriveTree IDrvTree => Channel;

        /// <summary>
        /// ChnId 0 gives "Channel A" and 1 gives "Channel B".
        /// </summary>
        public override string Caption => "Channel " + (char)('A' + Channel.ChnId);

        /// <summary>
        /// Example: drive Url X.tcdmdrv and ChnId 1 give X.tcdmdrv#1, so the channels of one drive
        /// differ only after the "#".
        /// </summary>
        public override string Url => driveNode.Url + "#" + Channel.ChnId;

        public override object GetAutomationObject() => new OADriveManagerInvterChannelItem(ProjectMgr.GetAutomationObject() as Microsoft.VisualStudio.Project.Automation.OAProject, this);

        /// <summary>
        /// As in DriveFileNode, a new DMTreeItem is built for each member call below.
        /// </summary>
        private DMTreeItem TreeItem => new DMTreeItem(this, this);

        public TcDMTreeItemType GetTcDMTreeItemType() => TreeItem.ItemType;

        public string GetPathName() => TreeItem.Helper.GetPathName();

        public string GetErrorMessage(long nErr) => TreeItem.Helper.GetErrorMessage(nErr);

        public long SetPowerSettings(double mainsvoltageInV, int mainstype, object utolerancePostiveInPercent = null, object utoleranceNegtiveInPercent = null) =>
            TreeItem.Helper.SetPowerSettings(mainsvoltageInV, mainstype, utolerancePostiveInPercent, utoleranceNegtiveInPercent);

        public long AdjustStartuplist(string startupXml) => TreeItem.Helper.AdjustStartuplist(startupXml);

        public long AddPdoEntries(string pdoEntriesXml) => TreeItem.Helper.AddPdoEntries(pdoEntriesXml);

        public long EnableInternalBrakeResistor(bool enable) => TreeItem.Helper.EnableInternalBrakeResistor(enable);

        public long SetExternalBrakeResistorInUse(bool enable, int usagemode) => TreeItem.Helper.SetExternalBrakeResistorInUse(enable, usagemode);

        public long LoadAndEnableExternalBrakeResistor(string type, int usagemode) => TreeItem.Helper.LoadAndEnableExternalBrakeResistor(type, usagemode);

        public long ResetExternalBrakeResistor() => TreeItem.Helper.ResetExternalBrakeResistor();

        public System.Collections.IEnumerator GetEnumerator() => TreeItem.Children();
    }
}
