namespace CalreTra.TcDriveBase.Models
{
    /// <summary>
    /// Output shaft of a gearbox as its order code configures it (the shaft option's value): no
    /// shaft defined (hollow shaft), a smooth shaft, a shaft with a feather key.
    /// </summary>
    public enum ProductShaftType
    {
        HollowShaft = 0,
        ShaftStandard = 1,
        ShaftWithFeatherKey = 2,
    }
}
