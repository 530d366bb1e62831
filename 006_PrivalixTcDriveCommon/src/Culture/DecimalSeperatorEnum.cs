/*
 * Where the decimal separator comes from: a setting source, or a fixed comma or point.
 */
namespace Privalix.TcDriveCommon.Culture
{
    public enum DecimalSeperatorEnum
    {
        UseVSsetting = 0,
        UseOsSetting,
        Comma,
        Point,
    }
}
