using System.Collections;
using System.Runtime.InteropServices;

namespace TwinCAT.DriveManager2.Automation
{
    /// <summary>
    /// COM contract of a drive manager project for scripts: searches the drives of the TwinCAT
    /// project and looks up the drive tree items by their path names.
    /// </summary>
    [ComVisible(true)]
    [Guid("9D0C4E51-3B7A-4C8E-8F2A-6E1B5D7C3A10")]
    public interface ITcDriveManagerProj
    {
        ITcDMTreeItem LookupDMTreeItem(string pathname);
        long SearchDrives(int selEtherCATId = 0);
    }

    /// <summary>
    /// Adds the error texts of the returned codes and the enumeration of the top-level drive items.
    /// </summary>
    [ComVisible(true)]
    [Guid("9D0C4E51-3B7A-4C8E-8F2A-6E1B5D7C3A11")]
    public interface ITcDriveManagerProj2 : ITcDriveManagerProj, IEnumerable
    {
        string GetErrorMessage(long nErr);
    }
}
