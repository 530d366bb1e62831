/*
 * States 0 to 2 in order; the unknown state is 100.
 */
namespace CalreTra.TcDriveManagerLib
{
    public enum DISABLED_STATE
    {
        SMDS_NOT_DISABLED,
        SMDS_DISABLED,
        SMDS_PARENT_DISABLED,
        SMDS_DISABLED_STATE_UNKNOWN = 100
    }
}
