/*
 * Two current settings, In as 0 and Ipeak as 1.
 */
namespace CalreTra.TcDriveManagerLib
{
    public enum CurrentSettingType
    {
        In = 0,
        Ipeak = 1,
    }
}
