/*
 * COM-visible interface through which a client hands over a system manager and gets back the
 * drive-manager project.
 */
using System.Runtime.InteropServices;

namespace TwinCAT.DriveManager2.Automation
{
    [ComVisible(true)]
    [Guid("4F1A8A10-2457-47B8-AE49-12E5C68B44EB")]
    public interface ITcDriveManagerStandalone
    {
        void SetSystemManager(TCatSysManagerLib.ITcSysManager tcSystemManager);
        ITcDriveManagerProj2 DriveManagerProject { get;}
    }
}
