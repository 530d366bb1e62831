using CalreTra.TcDriveManagerLib;
using Microsoft.VisualStudio.Project;

namespace CalreTra.TcDriveManager
{
    /// <summary>A drive file (.tcdmdrv) of the project; its inverter channels are its children.</summary>
    public class DriveFileNode : FileNode, ITcDMDriveNode
    {
        private readonly TcDriveManagerProjectNode projectNode;

        public DriveFileNode(TcDriveManagerProjectNode root, ProjectElement element)
            : base(root, element)
        {
            projectNode = root;
            Drive = root.DriveLogic.LoadTcDMDrive(Url);
            DrvRef = root.DriveLogic.LookupDriveRef(Url);
            if (DrvRef != null && DrvRef.Data == null) DrvRef.Data = Drive;
            if (Drive?.Inverter?.Channels != null)
                foreach (DMInverterChannelType chn in Drive.Inverter.Channels)
                    AddChild(new InverterChannelNode(root, this, chn));
        }

        public TcDMDrive Drive { get; }

        public DriveLogic DrvLogic => projectNode.DriveLogic;

        public DriveRefType DrvRef { get; }

        public IDriveTree IDrvTree => Drive;

        public override string Caption => Drive?.Name ?? base.Caption;

        public override object GetAutomationObject() => new OADriveManagerFileItem(ProjectMgr.GetAutomationObject() as Microsoft.VisualStudio.Project.Automation.OAProject, this);
    }
}
