namespace TwinCAT.Scope2.Communications
{
    /// <summary>
    /// An ADS symbol as a channel acquires it: where it lies, its type and size.
    /// </summary>
    public class SymbolAcquisitionInfo
    {
        public string Name { get; set; }
        public string Comment { get; set; }
        public uint IndexGroup { get; set; }
        public uint IndexOffset { get; set; }
        public int Size { get; set; }
        public Scope2DataType Scope2Datatype { get; set; }
        public bool IsArray { get; set; }
        public int ArrayLength { get; set; }
        public int ContextMask { get; set; }
    }
}
