using CalreTra.TcDriveManagerLib;
using Microsoft.VisualStudio.Project;

namespace CalreTra.TcDriveManager
{
    /// <summary>An inverter channel of a drive, below its drive file node.</summary>
    public class InverterChannelNode : HierarchyNode, ITcDMDriveNode
    {
        private readonly DriveFileNode driveNode;

        public InverterChannelNode(TcDriveManagerProjectNode root, DriveFileNode driveNode, DMInverterChannelType channel)
            : base(root, driveNode.ItemNode)
        {
            this.driveNode = driveNode;
            Channel = channel;
        }

        public DMInverterChannelType Channel { get; }

        public DriveLogic DrvLogic => driveNode.DrvLogic;

        public DriveRefType DrvRef => driveNode.DrvRef;

        public IDriveTree IDrvTree => Channel;

        public override string Caption => "Channel " + (char)('A' + Channel.ChnId);

        public override string Url => driveNode.Url + "#" + Channel.ChnId;

        public override object GetAutomationObject() => new OADriveManagerInvterChannelItem(ProjectMgr.GetAutomationObject() as Microsoft.VisualStudio.Project.Automation.OAProject, this);
    }
}
