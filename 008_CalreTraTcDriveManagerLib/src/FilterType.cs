/*
 * Filter kinds numbered 0 to 5, ordered differently from ControllerFilterType.
 */
namespace CalreTra.TcDriveManagerLib
{
    public enum FilterType
    {
        NoFilter = 0,
        Notch = 1,
        PhaseCorrection1stOrder = 2,
        PhaseCorrection2ndOrder = 3,
        LowPass1stOrder = 4,
        LowPass2ndOrder = 5
    }
}
