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

        /// <summary>The NetId of the target that holds the symbol.</summary>
        public string NetId { get; set; }

        /// <summary>The ADS port of the runtime that holds the symbol.</summary>
        public int Port { get; set; }

        /// <summary>Whether the symbol is read by its name rather than by its address.</summary>
        public bool IsSymbolBased { get; set; } = true;

        /// <summary>The ADS type of the symbol, its type name and its attributes.</summary>
        public TwinCAT.Ads.AdsDatatypeId Datatype { get; set; }
        public string Type { get; set; }
        public System.Collections.ObjectModel.ReadOnlyCollection<TwinCAT.TypeSystem.ITypeAttribute> Attributes { get; set; }

        /// <summary>How the symbol is read: as the target's default, by name or by address.</summary>
        public ConnectionType ConnectType { get; set; }

        public SymbolAcquisitionInfo()
        {
        }

        /// <summary>
        /// The information of a symbol of the target's symbol table.
        /// </summary>
        public SymbolAcquisitionInfo(TwinCAT.TypeSystem.ISymbol symbol, TwinCAT.Ads.AmsNetId netId, int port)
        {
            Name = symbol.InstancePath;
            Comment = symbol.Comment;
            Size = symbol.ByteSize;
            if (symbol is TwinCAT.Ads.TypeSystem.Symbol adsSymbol)
            {
                IndexGroup = adsSymbol.IndexGroup;
                IndexOffset = adsSymbol.IndexOffset;
            }
            IsArray = symbol.Category == TwinCAT.TypeSystem.DataTypeCategory.Array;
            Scope2Datatype = DataTypeConverter.FromString(symbol.TypeName);
            ArrayLength = IsArray && Scope2Datatype != Scope2DataType.VOID && Scope2Datatype.Size() > 0 ? Size / Scope2Datatype.Size() : 0;
            Type = symbol.TypeName;
            Datatype = symbol.DataType is TwinCAT.Ads.TypeSystem.PrimitiveType primitive ? primitive.DataTypeId : TwinCAT.Ads.AdsDatatypeId.ADST_BIGTYPE;
            Attributes = symbol.Attributes;
            NetId = netId.ToString();
            Port = port;
        }
    }

    /// <summary>How a symbol is connected.</summary>
    public enum ConnectionType
    {
        Default,
        ST,
        Offsets
    }
}
