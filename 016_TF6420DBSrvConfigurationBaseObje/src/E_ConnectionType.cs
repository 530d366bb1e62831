/*
 * Lists the ADS connection types, numbered 1 and 2, so the default value 0 names no member.
 */
namespace TF6420DBSrv.Configuration.BaseObjects
{
    public enum E_ConnectionType
    {
        bySymbolName = 1,
        byIGroupIOffset = 2
    }
}
