/*
 * An orientation choice; Horizontal is the zero default.
 */
namespace Privalix.TcDriveCommon.LinAlg
{
    public enum MatrixDirection
    {
        Horizontal = 0,
        Vertical
    }

}
