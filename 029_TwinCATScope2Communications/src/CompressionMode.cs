namespace TwinCAT.Scope2.Communications
{
    /// <summary>
    /// Compression of an external save file; one byte on the wire.
    /// </summary>
    public enum CompressionMode : byte
    {
        NoCompression = 0,
        Png = 1
    }
}
