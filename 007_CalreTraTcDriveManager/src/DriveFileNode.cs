using CalreTra.TcDriveManagerLib;
using Microsoft.VisualStudio.Project;
using TwinCAT.DriveManager2.Automation;

namespace CalreTra.TcDriveManager
{
    /// <summary>A drive file (.tcdmdrv) of the project; its inverter channels are its children.</summary>
    public class DriveFileNode : FileNode, ITcDMDriveNode, ITcDMTreeItem3
    {
        private readonly TcDriveManagerProjectNode projectNode;

        /// <summary>
        /// Loads the drive from the file and binds it to the project's drive reference, creating a
        /// reference when the project has none for this file. When no drive is loaded, the node has
        /// no children.
        /// </summary>
        public DriveFileNode(TcDriveManagerProjectNode root, ProjectElement element)
            : base(root, element)
        {
            projectNode = root;
            Drive = root.DriveLogic.LoadTcDMDrive(Url);
            DrvRef = root.DriveLogic.LookupDriveRef(Url);
            // Order matters: a reference is added only for a loaded drive, so DrvRef is non-null
            // whenever Drive is.
            if (DrvRef == null && Drive != null) root.DriveLogic.DMProj.DriveRefs.Add(DrvRef = new DriveRefType { FileName = Url });
            // Data already on a reference is kept; only a reference without data is bound to this
            // drive.
            if (DrvRef != null && DrvRef.Data == null) DrvRef.Data = Drive;
            if (Drive?.Inverter?.Channels != null)
                foreach (DMInverterChannelType chn in Drive.Inverter.Channels)
                    AddChild(new InverterChannelNode(root, this, chn));
        }

        public TcDMDrive Drive { get; }

        public DriveLogic DrvLogic => projectNode.DriveLogic;

        public DriveRefType DrvRef { get; }

        public IDriveTree IDrvTree => Drive;

        /// <summary>
        /// Falls back to the file's own caption when no drive was loaded.
        /// </summary>
        public override string Caption => Drive?.Name ?? base.Caption;

        public override object GetAutomationObject() => new OADriveManagerFileItem(ProjectMgr.GetAutomationObject() as Microsoft.VisualStudio.Project.Automation.OAProject, this);

        /// <summary>
        /// A new DMTreeItem is built for each member call below.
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
