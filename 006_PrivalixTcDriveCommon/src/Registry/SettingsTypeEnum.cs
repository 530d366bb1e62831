/*
 * Value kinds of a stored setting, numbered from 1.
 */
namespace Privalix.TcDriveCommon.Registry
{
    public enum SettingsTypeEnum
    {
        String = 1,
        DWord = 2,
        QWord = 3,
    }
}
