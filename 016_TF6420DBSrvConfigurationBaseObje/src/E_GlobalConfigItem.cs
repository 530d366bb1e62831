/*
 * Names the global server settings, implicitly numbered from LogMode as 0 to WSTRINGSupportActive
 * as 10.
 */
namespace TF6420DBSrv.Configuration.BaseObjects
{
    public enum E_GlobalConfigItem
    {
        LogMode,
        LogPath,
        MaxLogFileSize,
        Impersonate,
        DBNULLAllowed,
        DBConnectionTimeout,
        DBCommandTimeout,
        MaxByteArrayLength,
        MaxStringLength,
        PwdInfos,
        WSTRINGSupportActive
    }
}
