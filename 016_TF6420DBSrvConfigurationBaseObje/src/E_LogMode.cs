/*
 * Lists two log modes with explicit values 3 and 4, so 0 is not a member.
 */
namespace TF6420DBSrv.Configuration.BaseObjects
{
    public enum E_LogMode
    {
        cyclic = 3,
        onChange = 4
    }
}
