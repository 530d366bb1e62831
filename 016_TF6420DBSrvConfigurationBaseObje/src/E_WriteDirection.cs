/*
 * Lists the two write directions of an auto-log group, numbered 0 and 1.
 */
namespace TF6420DBSrv.Configuration.BaseObjects
{
    public enum E_WriteDirection
    {
        DeviceAsSource = 0,
        DeviceAsTarget = 1
    }
}
