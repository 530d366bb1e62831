/*
 * Three autotuning modes with fixed values 0 to 2.
 */
namespace CalreTra.TcDriveManagerLib
{
    public enum AutotuningMode
    {
        KpAndTn = 0,

        KpOnly = 1,

        FilterBased = 2
    }
}
