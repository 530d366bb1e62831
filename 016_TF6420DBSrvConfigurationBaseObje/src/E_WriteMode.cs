/*
 * Lists the write modes an auto-log group can hold, with fixed numbers 0 to 3.
 */
namespace TF6420DBSrv.Configuration.BaseObjects
{
    public enum E_WriteMode
    {
        UPDATE = 0, 
        APPEND = 1, 
        RINGBUFFER_TIME = 2,
        RINGBUFFER_COUNT = 3
    }
}
