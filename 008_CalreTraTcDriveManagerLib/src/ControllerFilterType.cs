/*
 * Controller filter kinds, each with a Description text for display; numbers differ from
 * FilterType (Notch is 5 here, 1 there), so convert between them by name, not by cast.
 */
namespace CalreTra.TcDriveManagerLib
{
    using System.ComponentModel;
    public enum ControllerFilterType
    {
        [Description("No filter")]
        NoFilter = 0,

        [Description("Low pass 1st order")]
        LowPass1stOrder = 1,

        [Description("Low pass 2nd order")]
        LowPass2ndOrder = 2,

        [Description("Phase correction 1st order")]
        PhaseCorrection1stOrder = 3,

        [Description("Phase correction 2nd order")]
        PhaseCorrection2ndOrder = 4,

        [Description("Notch")]
        Notch = 5
    }
}
