// Stand-in for the ADS library's type system implementation (TwinCAT.Ads.TypeSystem): data types,
// symbols and the symbol loader. A program or test builds a device's symbols from these classes
// and adds them to an AdsDevice; the loader hands the device's symbols to its client.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Threading;
using TwinCAT.TypeSystem;

namespace TwinCAT.Ads.TypeSystem
{
    public class TypeAttribute : ITypeAttribute
    {
        public TypeAttribute(string name, string value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; }

        public string Value { get; }
    }

    public class DataType : IDataType
    {
        private static int lastId;
        private readonly List<ITypeAttribute> attributes = new List<ITypeAttribute>();

        public DataType(string name, DataTypeCategory category, int size)
        {
            Id = Interlocked.Increment(ref lastId);
            Name = name;
            Category = category;
            Size = size;
        }

        public int Id { get; }

        public string Name { get; }

        /// <summary>The part of the name before its last dot ("" for none, and for names with
        /// spaces such as "ARRAY [1..3] OF REAL").</summary>
        public string Namespace => Name.LastIndexOf('.') > 0 && Name.IndexOf(' ') < 0 ? Name.Substring(0, Name.LastIndexOf('.')) : string.Empty;

        public string FullName => Name;

        public string Comment { get; set; }

        public DataTypeCategory Category { get; }

        public int Size { get; }

        public virtual bool IsBitType => false;

        public int BitSize => IsBitType ? 1 : Size * 8;

        public int ByteSize => Size;

        public bool IsByteAligned => !IsBitType;

        public bool IsContainer => Category == DataTypeCategory.Struct || Category == DataTypeCategory.Array;

        public bool IsPointer => Category == DataTypeCategory.Pointer;

        public bool IsPrimitive => Category == DataTypeCategory.Primitive;

        public bool IsReference => Category == DataTypeCategory.Reference;

        public ReadOnlyCollection<ITypeAttribute> Attributes => attributes.AsReadOnly();

        public void AddAttribute(string name, string value) => attributes.Add(new TypeAttribute(name, value));

        public override string ToString() => Name;
    }

    /// <summary>A primitive PLC type (BOOL, INT, LREAL, ...) of the given ADS data type id.</summary>
    public class PrimitiveType : DataType, IPrimitiveType
    {
        public PrimitiveType(string name, AdsDatatypeId dataTypeId) : base(name, DataTypeCategory.Primitive, SizeOf(dataTypeId))
        {
            DataTypeId = dataTypeId;
        }

        public AdsDatatypeId DataTypeId { get; }

        public override bool IsBitType => string.Equals(Name, "BIT", StringComparison.OrdinalIgnoreCase);

        public PrimitiveTypeFlags PrimitiveFlags
        {
            get
            {
                switch (DataTypeId)
                {
                    case AdsDatatypeId.ADST_INT8: case AdsDatatypeId.ADST_INT16: case AdsDatatypeId.ADST_INT32: case AdsDatatypeId.ADST_INT64:
                        return PrimitiveTypeFlags.Signed;
                    case AdsDatatypeId.ADST_UINT8: case AdsDatatypeId.ADST_UINT16: case AdsDatatypeId.ADST_UINT32: case AdsDatatypeId.ADST_UINT64:
                        return PrimitiveTypeFlags.Unsigned;
                    case AdsDatatypeId.ADST_REAL32: case AdsDatatypeId.ADST_REAL64: case AdsDatatypeId.ADST_REAL80:
                        return PrimitiveTypeFlags.Float;
                    case AdsDatatypeId.ADST_BIT:
                        return PrimitiveTypeFlags.Bool;
                    default:
                        return PrimitiveTypeFlags.None;
                }
            }
        }

        internal static int SizeOf(AdsDatatypeId id)
        {
            switch (id)
            {
                case AdsDatatypeId.ADST_BIT: case AdsDatatypeId.ADST_INT8: case AdsDatatypeId.ADST_UINT8: return 1;
                case AdsDatatypeId.ADST_INT16: case AdsDatatypeId.ADST_UINT16: return 2;
                case AdsDatatypeId.ADST_INT32: case AdsDatatypeId.ADST_UINT32: case AdsDatatypeId.ADST_REAL32: return 4;
                case AdsDatatypeId.ADST_INT64: case AdsDatatypeId.ADST_UINT64: case AdsDatatypeId.ADST_REAL64: return 8;
                case AdsDatatypeId.ADST_REAL80: return 10;
                default: throw new ArgumentException("Not a primitive ADS data type: " + id);
            }
        }
    }

    /// <summary>STRING(n) (one byte a character) or WSTRING(n) (two bytes), with the closing zero.</summary>
    public class StringType : DataType, IStringType
    {
        public StringType(int length, bool unicode = false)
            : base((unicode ? "WSTRING(" : "STRING(") + length + ")", DataTypeCategory.String, (length + 1) * (unicode ? 2 : 1))
        {
            Encoding = unicode ? Encoding.Unicode : AdsBinaryReader.Ansi;
        }

        public Encoding Encoding { get; }
    }

    public class AliasType : DataType, IAliasType
    {
        public AliasType(string name, IDataType baseType) : base(name, DataTypeCategory.Alias, baseType.Size)
        {
            BaseType = baseType;
        }

        public IDataType BaseType { get; }
    }

    public class EnumType : DataType, IEnumType
    {
        private readonly string[] names;
        private readonly long[] values;

        public EnumType(string name, IDataType baseType, string[] names, long[] values) : base(name, DataTypeCategory.Enum, baseType.Size)
        {
            if (names.Length != values.Length) throw new ArgumentException("One value for each name.");
            BaseType = baseType;
            this.names = names;
            this.values = values;
        }

        public IDataType BaseType { get; }

        public string[] GetNames() => (string[])names.Clone();

        public object[] GetValues() => values.Cast<object>().ToArray();
    }

    public class Dimension : IDimension
    {
        public Dimension(int lowerBound, int elementCount)
        {
            LowerBound = lowerBound;
            ElementCount = elementCount;
        }

        public int LowerBound { get; }

        public int ElementCount { get; }
    }

    /// <summary>ARRAY [lb..ub, ...] OF element type; elements lie one after the other, the last
    /// dimension running fastest.</summary>
    public class ArrayType : DataType, IArrayType
    {
        public ArrayType(IDataType elementType, params Dimension[] dimensions)
            : base("ARRAY [" + string.Join(",", dimensions.Select(d => d.LowerBound + ".." + (d.LowerBound + d.ElementCount - 1))) + "] OF " + elementType.Name,
                   DataTypeCategory.Array, elementType.Size * dimensions.Aggregate(1, (n, d) => n * d.ElementCount))
        {
            ElementType = elementType;
            Dimensions = new ReadOnlyCollection<IDimension>(dimensions);
        }

        public IDataType ElementType { get; }

        public ReadOnlyCollection<IDimension> Dimensions { get; }
    }

    public class Member : IMember
    {
        private readonly List<ITypeAttribute> attributes = new List<ITypeAttribute>();

        /// <param name="offset">Byte offset of the member in its struct.</param>
        public Member(string name, IDataType dataType, int offset, string comment = null)
        {
            InstanceName = name;
            DataType = dataType;
            Offset = offset;
            Comment = comment;
        }

        public string InstanceName { get; }

        public string TypeName => DataType.Name;

        public IDataType DataType { get; }

        public string Comment { get; }

        public int Offset { get; }

        public int ByteOffset => Offset;

        public int BitOffset => Offset * 8;

        public int Size => DataType.Size;

        public int BitSize => DataType.BitSize;

        public int ByteSize => DataType.ByteSize;

        public bool IsPointer => DataType.IsPointer;

        public bool IsReference => DataType.IsReference;

        public ReadOnlyCollection<ITypeAttribute> Attributes => attributes.AsReadOnly();

        public void AddAttribute(string name, string value) => attributes.Add(new TypeAttribute(name, value));
    }

    public class RpcMethodParameter : IRpcMethodParameter
    {
        public RpcMethodParameter(string name, string typeName)
        {
            Name = name;
            TypeName = typeName;
        }

        public string Name { get; }

        public string TypeName { get; }

        public string Comment { get; set; }

        /// <summary>Size of the parameter's type in bytes.</summary>
        public int Size { get; set; }
    }

    public class RpcMethod : IRpcMethod
    {
        public RpcMethod(string name, string returnType, string comment, params RpcMethodParameter[] parameters)
        {
            Name = name;
            ReturnType = returnType;
            Comment = comment;
            Parameters = new ReadOnlyCollection<IRpcMethodParameter>(parameters);
        }

        public string Name { get; }

        public string Comment { get; }

        public string ReturnType { get; }

        /// <summary>Size of the return type in bytes.</summary>
        public int ReturnTypeSize { get; set; }

        public ReadOnlyCollection<IRpcMethodParameter> Parameters { get; }
    }

    /// <summary>A STRUCT or function block: members at byte offsets, optionally derived from a base
    /// type and offering RPC methods.</summary>
    public class StructType : DataType, IStructType, IRpcCallableType
    {
        /// <summary>
        /// The size here is the end of the furthest member, or the base type's size if that is
        /// larger. It is not the size that a device reports for the type.
        /// </summary>
        public StructType(string name, IEnumerable<Member> members, IDataType baseType = null, IEnumerable<RpcMethod> rpcMethods = null)
            : base(name, DataTypeCategory.Struct, SizeOf(members, baseType))
        {
            Members = new ReadOnlyCollection<IMember>(members.Cast<IMember>().ToList());
            BaseType = baseType;
            RpcMethods = new ReadOnlyCollection<IRpcMethod>((rpcMethods ?? Enumerable.Empty<RpcMethod>()).Cast<IRpcMethod>().ToList());
        }

        public IDataType BaseType { get; }

        public ReadOnlyCollection<IMember> Members { get; }

        public ReadOnlyCollection<IRpcMethod> RpcMethods { get; }

        private static int SizeOf(IEnumerable<Member> members, IDataType baseType)
        {
            int end = members.Select(m => m.Offset + m.Size).DefaultIfEmpty(0).Max();
            return baseType == null ? end : Math.Max(end, baseType.Size);
        }
    }

    public class PointerType : DataType, IPointerType
    {
        /// <summary>
        /// A pointer is always 8 bytes in this stub, even for 32-bit targets, where the ADS library
        /// reports the device's pointer size of 4.
        /// </summary>
        public PointerType(IDataType referencedType) : base("POINTER TO " + referencedType.Name, DataTypeCategory.Pointer, 8)
        {
            ReferencedType = referencedType;
        }

        public IDataType ReferencedType { get; }
    }

    public class ReferenceType : DataType, IReferenceType
    {
        /// <summary>
        /// A reference is always 8 bytes in this stub, whatever the target's pointer size.
        /// </summary>
        public ReferenceType(IDataType referencedType) : base("REFERENCE TO " + referencedType.Name, DataTypeCategory.Reference, 8)
        {
            ReferencedType = referencedType;
        }

        public IDataType ReferencedType { get; }
    }

    /// <summary>A symbol of a device: a name for the bytes of a data type at an index group and
    /// offset. Members of structs and elements of arrays are its sub-symbols.</summary>
    public class Symbol : IValueSymbol
    {
        private readonly List<ITypeAttribute> attributes = new List<ITypeAttribute>();
        private ReadOnlySymbolCollection subSymbols;

        public Symbol(string instancePath, IDataType dataType, uint indexGroup, uint indexOffset, string comment = null)
            : this(null, instancePath, LastName(instancePath), dataType, indexGroup, indexOffset, comment) { }

        private Symbol(Symbol parent, string instancePath, string instanceName, IDataType dataType, uint indexGroup, uint indexOffset, string comment)
        {
            Parent = parent;
            InstancePath = instancePath;
            InstanceName = instanceName;
            DataType = dataType;
            IndexGroup = indexGroup;
            IndexOffset = indexOffset;
            Comment = comment;
        }

        public string InstanceName { get; }

        public string InstancePath { get; }

        public uint IndexGroup { get; }

        public uint IndexOffset { get; }

        public IDataType DataType { get; }

        public string TypeName => DataType.Name;

        public DataTypeCategory Category => DataType.Category;

        public string Comment { get; }

        public ISymbol Parent { get; }

        public ReadOnlyCollection<ITypeAttribute> Attributes => attributes.AsReadOnly();

        public void AddAttribute(string name, string value) => attributes.Add(new TypeAttribute(name, value));

        public int Size => DataType.Size;

        public int BitSize => DataType.BitSize;

        public int ByteSize => DataType.ByteSize;

        public bool IsBitType => DataType.IsBitType;

        public bool IsByteAligned => DataType.IsByteAligned;

        public bool IsContainerType => DataType.IsContainer;

        public bool IsPrimitiveType => DataType.IsPrimitive;

        public bool IsPointer => DataType.IsPointer;

        public bool IsReference => DataType.IsReference;

        public bool IsPersistent { get; set; }

        public bool IsReadOnly { get; set; }

        /// <summary>The task contexts whose cycle updates the symbol (bit mask).</summary>
        public int ContextMask { get; set; }

        /// <summary>True when a parent symbol has the same data type.</summary>
        public bool IsRecursive
        {
            get
            {
                for (var p = Parent; p != null; p = p.Parent)
                    if (p.DataType == DataType) return true;
                return false;
            }
        }

        public ReadOnlySymbolCollection SubSymbols => subSymbols ?? (subSymbols = new ReadOnlySymbolCollection(CreateSubSymbols()));

        private List<ISymbol> CreateSubSymbols()
        {
            var list = new List<ISymbol>();
            IDataType type = DataType;
            while (type is IAliasType alias) type = alias.BaseType;
            if (type is IStructType)
            {
                foreach (var m in AllMembers(type))
                {
                    var sub = new Symbol(this, InstancePath + "." + m.InstanceName, m.InstanceName, m.DataType, IndexGroup, IndexOffset + (uint)m.Offset, m.Comment);
                    sub.attributes.AddRange(m.Attributes);
                    list.Add(sub);
                }
            }
            else if (type is IArrayType array)
            {
                var dims = array.Dimensions;
                int count = dims.Aggregate(1, (n, d) => n * d.ElementCount);
                for (int k = 0; k < count; k++)
                {
                    var idx = new int[dims.Count];
                    for (int d = dims.Count - 1, rest = k; d >= 0; d--)
                    {
                        idx[d] = dims[d].LowerBound + rest % dims[d].ElementCount;
                        rest /= dims[d].ElementCount;
                    }
                    string index = "[" + string.Join(",", idx) + "]";
                    list.Add(new Symbol(this, InstancePath + index, InstanceName + index, array.ElementType, IndexGroup, IndexOffset + (uint)(k * array.ElementType.Size), null));
                }
            }
            return list;
        }

        private static IEnumerable<IMember> AllMembers(IDataType type)
        {
            while (type is IAliasType alias) type = alias.BaseType;
            var st = type as IStructType;
            if (st == null) return Enumerable.Empty<IMember>();
            return AllMembers(st.BaseType).Concat(st.Members);
        }

        private static string LastName(string path)
        {
            int i = path.LastIndexOf('.');
            return i < 0 ? path : path.Substring(i + 1);
        }

        public override string ToString() => InstancePath;
    }

    public class SymbolLoaderSettings
    {
        public SymbolLoaderSettings(SymbolsLoadMode mode)
        {
            Mode = mode;
        }

        public SymbolsLoadMode Mode { get; }
    }

    public static class SymbolLoaderFactory
    {
        /// <summary>A loader of the symbols of the device that the client is connected to.</summary>
        public static ISymbolLoader Create(TcAdsClient client, SymbolLoaderSettings settings) => new SymbolLoader(client);

        private class SymbolLoader : ISymbolLoader
        {
            private readonly TcAdsClient client;
            private ReadOnlySymbolCollection symbols;

            public SymbolLoader(TcAdsClient client)
            {
                this.client = client;
            }

            /// <summary>Read from the device on first use.</summary>
            public ReadOnlySymbolCollection Symbols => symbols ?? (symbols = client.Device.Symbols);
        }
    }
}
