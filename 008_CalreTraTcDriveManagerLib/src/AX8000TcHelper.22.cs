using CalreTra.TcDriveBase;
using TwinCAT.Ads;
using CalreTra.TcDriveCommon;
using CalreTra.TcMbxGateway;
using CalreTra.TcBaseData;
using CalreTra.DriveTest;
using CalreTra.CoeTerminalDefinition;

namespace CalreTra.TcDriveManagerLib
{
    public partial class AX8000TcHelper : CoETcDriveHelperBase, ITcDriveHelper
    {
    }
}
