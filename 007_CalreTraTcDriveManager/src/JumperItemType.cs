namespace CalreTra.TcDriveManager
{
    /// <summary>Kind of an item a "go to linked item" jump starts or ends at.</summary>
    public enum JumperItemType
    {
        NONE,
        Unknown,
        IO_Device,
        NC_AxisChnA,
        NC_AxisChnB,
        DM2_Device,
        DM2_ChnA,
        DM2_ChnB,
        DM2_CH0,
        DM2_CH1
    }
}
