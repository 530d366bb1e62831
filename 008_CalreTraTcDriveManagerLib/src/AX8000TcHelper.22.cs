using CalreTra.TcDriveBase;
using TwinCAT.Ads;
using Privalix.TcDriveCommon;
using Privalix.TcMbxGateway;
using CalreTra.TcBaseData;

namespace CalreTra.TcDriveManagerLib
{
    public partial class AX8000TcHelper : CoETcDriveHelperBase, ITcDriveHelper
    {
    }
}
