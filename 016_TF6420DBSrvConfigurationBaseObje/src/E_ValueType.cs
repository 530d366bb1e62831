/*
 * Lists the value types. NONE is 0 and the default, Alphanumeric is 1 and ByteStream is 2.
 */
namespace TF6420DBSrv.Configuration.BaseObjects
{
    public enum E_ValueType
    {
        NONE = 0,
        Alphanumeric = 1,
        ByteStream = 2
    }
}
