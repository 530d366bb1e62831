/*
 * Lists the column modes for Column.Mode, numbered 0 to 5. UNMAPPED, as 0, is the default.
 */
namespace TF6420DBSrv.Configuration.BaseObjects
{
    public enum E_ColumnMode
    {
        UNMAPPED = 0,
        MAPPED = 1,
        TIMESTAMP = 2,
        AUTOID = 3,
        SYMNAME = 4,
        SYMVALUE = 5
    }
}
