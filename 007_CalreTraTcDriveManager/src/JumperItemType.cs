namespace CalreTra.TcDriveManager
{
    /// <summary>Kind of an item a "go to linked item" jump starts or ends at. The drive manager's channel 0 and 1
    /// are its channels A and B (the controller names them by number, the package's commands by letter).</summary>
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
        DM2_CH0 = DM2_ChnA,
        DM2_CH1 = DM2_ChnB
    }
}
