using System.Runtime.InteropServices;
using CalreTra.TcDriveManagerLib;

namespace CalreTra.TcDriveManager
{
    /// <summary>The document data of a drive editor: the drive logic, drive reference and drive part it edits.</summary>
    [ComVisible(true)]
    [Guid(GuidList.guidTcDriveDriveDocumentDataString)]
    public class DriveDocumentData
    {
        public DriveDocumentData(Microsoft.VisualStudio.Shell.Package package, DriveLogic drvLogic, DriveRefType drvRef, IDriveTree drvTree)
        {
            Package = package;
            DrvLogic = drvLogic;
            DrvRef = drvRef;
            IDrvTree = drvTree;
        }

        public Microsoft.VisualStudio.Shell.Package Package { get; }

        public DriveLogic DrvLogic { get; }

        public DriveRefType DrvRef { get; }

        public IDriveTree IDrvTree { get; }
    }
}
