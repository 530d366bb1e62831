namespace TwinCAT.Measurement.Scope.API
{
    /// <summary>
    /// Values start at 1, so 0 is not a defined alignment.
    /// </summary>
    public enum CursorAlignment
    {
        Vertical = 1,
        Horizontal = 2,
    }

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
