namespace TwinCAT.Measurement.Scope.API
{
    public enum TriggerReleaseOptions
    {
        RisingEdge,
        FallingEdge,
    }


    public enum MarkerTable_ChooserType
    {
        Marker , Channel, 
    }
}
