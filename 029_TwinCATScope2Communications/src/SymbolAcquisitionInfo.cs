using System.Collections.ObjectModel;
using System.Linq;
using TwinCAT.Ads;
using TwinCAT.TypeSystem;

namespace TwinCAT.Scope2.Communications
{
    /// <summary>
    /// An ADS symbol as a channel acquires it: where it lies, its type and size.
    /// </summary>
    public class SymbolAcquisitionInfo
    {
        public SymbolAcquisitionInfo()
        {
        }

        /// <summary>
        /// The symbol of a device at the NetId and port: an array gives its element type and
        /// element count; the attributes of the symbol and of its data type are kept.
        /// </summary>
        public SymbolAcquisitionInfo(ISymbol symbol, AmsNetId netId, int port)
        {
            Name = symbol.InstancePath;
            Comment = symbol.Comment ?? string.Empty;
            Type = symbol.TypeName;
            Size = symbol.Size;
            NetId = netId.ToString();
            Port = port;
            var adsSymbol = symbol as TwinCAT.Ads.TypeSystem.Symbol;
            if (adsSymbol != null)
            {
                IndexGroup = adsSymbol.IndexGroup;
                IndexOffset = adsSymbol.IndexOffset;
                ContextMask = adsSymbol.ContextMask;
            }
            IDataType type = Resolve(symbol.DataType);
            var array = type as IArrayType;
            IsArray = array != null;
            ArrayLength = IsArray ? array.Dimensions.Aggregate(1, (n, d) => n * d.ElementCount) : 0;
            var primitive = Resolve(IsArray ? array.ElementType : type) as TwinCAT.Ads.TypeSystem.PrimitiveType;
            Datatype = primitive != null ? primitive.DataTypeId : AdsDatatypeId.ADST_BIGTYPE;
            Scope2Datatype = DataTypeConverter.AdsToScope2Datatype(Datatype);
            Attributes = new SymbolAttributeCollection(symbol.Attributes);
            DataTypeAttributes = symbol.DataType == null ? null : new SymbolAttributeCollection(symbol.DataType.Attributes);
        }

        private static IDataType Resolve(IDataType type)
        {
            while (type is IAliasType)
                type = ((IAliasType)type).BaseType;
            return type;
        }

        public string Name { get; set; }
        public string Comment { get; set; }
        public string Type { get; set; }

        /// <summary>The NetId of the target that holds the symbol.</summary>
        public string NetId { get; set; }

        /// <summary>The ADS port of the runtime that holds the symbol.</summary>
        public int Port { get; set; }

        /// <summary>Whether the symbol is read by its name rather than by its address.</summary>
        public bool IsSymbolBased { get; set; } = true;

        /// <summary>How the symbol is read: as the target's default, by name or by address.</summary>
        public ConnectionType ConnectType { get; set; }

        public uint IndexGroup { get; set; }
        public uint IndexOffset { get; set; }
        public int Size { get; set; }
        public AdsDatatypeId Datatype { get; set; }
        public Scope2DataType Scope2Datatype { get; set; }
        public bool IsArray { get; set; }
        public int ArrayLength { get; set; }
        public int ContextMask { get; set; }
        public SymbolAttributeCollection Attributes { get; set; }
        public SymbolAttributeCollection DataTypeAttributes { get; set; }
    }

    /// <summary>How a symbol is connected.</summary>
    public enum ConnectionType
    {
        Default,
        ST,
        Offsets
    }

    /// <summary>A name/value attribute of a symbol or its data type.</summary>
    public class SymbolAttribute
    {
        public SymbolAttribute()
        {
        }

        public SymbolAttribute(string name, string value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; set; }
        public string Value { get; set; }
    }

    public class SymbolAttributeCollection : Collection<SymbolAttribute>
    {
        public SymbolAttributeCollection(System.Collections.Generic.IEnumerable<ITypeAttribute> attributes)
        {
            foreach (var attribute in attributes)
                Add(new SymbolAttribute(attribute.Name, attribute.Value));
        }
    }
}
