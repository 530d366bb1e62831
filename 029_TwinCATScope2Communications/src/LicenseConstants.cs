/*
 * Keeps two demo limits as int enum members: at most 5 ADS input channels and 1 image acquisition.
 */
namespace TwinCAT.Scope2.Communications
{
    public enum LicenseConstants : int
    {
        MAX_NO_ADS_DEMO_INPUT_CHANNELS = 5,
        MAX_IMAGES_DEMO_ACQUISITIONS = 1
    }
}
