/*
 * Lists the start modes, numbered 0 to 2. Manual is the default value.
 */
namespace TF6420DBSrv.Configuration.BaseObjects
{
    public enum E_StartMode
    {
        Manual = 0,
        AutoStart = 1,
        Invalid = 2
    }
}
