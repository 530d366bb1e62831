namespace CalreTra.TcDriveManagerLib
{
    using System.Xml.Serialization;

    /// <summary>
    /// How an external bleeder is used; Unknown (0) is the default.
    /// </summary>
    public enum ExternalBleederUsageMode
    {
        Unknown = 0,

        System = 1,

        Standalone = 2,
        // Names of the drive manager's pages that no member above stands for.
        FourWiresMode = 1002,
        TwoWiresMode = 1003,
    }
}
