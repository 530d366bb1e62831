using System.Runtime.InteropServices;

namespace TwinCAT.DriveManager2.Automation
{
    /// <summary>The kind of a drive manager tree item, as GetTcDMTreeItemType reports it.</summary>
    [ComVisible(true)]
    public enum TcDMTreeItemType
    {
        TCDMTITUNKNOWN = 0,
        TCDMTITPOWERSUPPLY = 1,
        TCDMTITAXISDRIVE = 2,
        TCDMTITCOMBINEDAXISDRIVE = 3,
        TCDMTITCOUPLINGMODULE = 4,
        TCDMTITDRIVEINVERTCHANNEL = 5,
    }
}
