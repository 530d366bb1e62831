/*
 * Defines the trigger release modes and the marker table chooser categories as enums.
 */
namespace TwinCAT.Measurement.Scope.API
{
    public enum TriggerReleaseOptions
    {
        RisingEdge,
        FallingEdge,
        OneShot,
        OneShotIfExist,
    }


    public enum MarkerTable_ChooserType
    {
        Marker , Channel,
        Used,
    }
}
