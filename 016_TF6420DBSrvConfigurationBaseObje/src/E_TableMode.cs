/*
 * Lists the table modes. STANDARD is 0 and so is the default for a new Table.
 */
namespace TF6420DBSrv.Configuration.BaseObjects
{
    public enum E_TableMode
    {
        STANDARD,
        CUSTOM
    }
}
