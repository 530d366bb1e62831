// Stand-in for the type system of the user-mode TwinCAT runtime (Privalix.TwinCAT.TypeSystem):
// data types (primitives, strings, aliases, enumerations, arrays, structures), texts and properties.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace Privalix.TwinCAT.TypeSystem
{
    public enum TcTypeCategory { Primitive, String, Alias, Enum, Array, Struct, CombinedType }

    /// <summary>The platform whose sizes are asked for; this runtime knows its own only.</summary>
    public enum TcTarget { Native }

    public interface ITcText { string Text { get; } }

    public class TcText : ITcText
    {
        public TcText(string text) { Text = text ?? string.Empty; }
        public string Text { get; private set; }
        public override string ToString() { return Text; }
    }

    public interface ITcProperty { string Name { get; } string Value { get; } }

    public interface ITcModuleProperty { string Name { get; } string Value { get; set; } }

    public class TcProperty : ITcProperty, ITcModuleProperty
    {
        public TcProperty(string name, string value, string comment) { Name = name; Value = value; Comment = comment; }
        public string Name { get; private set; }
        public string Value { get; set; }
        public string Comment { get; private set; }
    }

    public interface ITcPropertyCollection : IEnumerable<TcProperty>
    {
        TcProperty LookupItemByName(string name, bool ignoreCase);
    }

    public interface ITcModulePropertyCollection : IEnumerable<TcProperty>
    {
        TcProperty CreateItem(string name, string value, string comment);
    }

    public class TcPropertyCollection : ITcPropertyCollection, ITcModulePropertyCollection
    {
        private readonly List<TcProperty> items = new List<TcProperty>();

        public TcProperty CreateItem(string name, string value, string comment)
        {
            var p = new TcProperty(name, value, comment);
            items.Add(p);
            return p;
        }

        public TcProperty LookupItemByName(string name, bool ignoreCase)
        {
            return items.FirstOrDefault(p => string.Equals(p.Name, name, ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal));
        }

        public int Count => items.Count;
        public IEnumerator<TcProperty> GetEnumerator() { return items.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return items.GetEnumerator(); }
    }

    public interface ITcTypeRef { string TypeName { get; } ITcType Type { get; } }

    public interface ITcEnumInfo { ITcText Text { get; } long Value { get; } }

    public interface ITcType
    {
        string Name { get; }
        Guid Guid { get; }
        TcTypeCategory TypeCategory { get; }
        ITcPropertyCollection Properties { get; }
        IEnumerable<ITcEnumInfo> EnumInfos { get; }
        /// <summary>The type an alias or enumeration stands on, the element type of an array.</summary>
        ITcTypeRef BaseTypeRef { get; }
        uint GetByteSize(TcTarget target = TcTarget.Native);
        ITcTypeRef CreateTypeRef();
    }

    public class TcTypeRef : ITcTypeRef
    {
        public TcTypeRef(TcDataType type) { DataType = type; }
        public TcDataType DataType { get; private set; }
        public ITcType Type => DataType;
        public string TypeName => DataType.Name;
    }

    public class TcEnumInfo : ITcEnumInfo
    {
        public TcEnumInfo(string text, long value) { Text = new TcText(text); Value = value; }
        public ITcText Text { get; private set; }
        public long Value { get; private set; }
    }

    public class TcArrayDim
    {
        public TcArrayDim(int lowerBound, int elements) { LowerBound = lowerBound; Elements = elements; }
        public int LowerBound { get; set; }
        public int Elements { get; set; }
    }

    public class TcArrayInfoCollection : IEnumerable<TcArrayDim>
    {
        private readonly List<TcArrayDim> dims = new List<TcArrayDim>();
        public TcArrayDim CreateItem(int lowerBound, int elements)
        {
            var d = new TcArrayDim(lowerBound, elements);
            dims.Add(d);
            return d;
        }
        public IEnumerator<TcArrayDim> GetEnumerator() { return dims.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return dims.GetEnumerator(); }
    }

    public class TcStructMember
    {
        public TcStructMember(string name, TcDataType type, uint offset) { Name = name; Type = type; Offset = offset; }
        public string Name { get; private set; }
        public TcDataType Type { get; private set; }
        public uint Offset { get; private set; }
    }

    /// <summary>A data type of the runtime.</summary>
    public class TcDataType : ITcType
    {
        private readonly uint size;

        public TcDataType(string name, Guid guid, TcTypeCategory category, uint size, TcDataType baseType = null)
        {
            Name = name;
            Guid = guid;
            TypeCategory = category;
            this.size = size;
            BaseType = baseType;
        }

        public string Name { get; private set; }
        public Guid Guid { get; private set; }
        public TcTypeCategory TypeCategory { get; private set; }
        public TcDataType BaseType { get; private set; }
        public List<TcArrayDim> Dimensions { get; } = new List<TcArrayDim>();
        public List<TcStructMember> Members { get; } = new List<TcStructMember>();
        public List<ITcEnumInfo> Enums { get; } = new List<ITcEnumInfo>();
        public TcPropertyCollection PropertyItems { get; } = new TcPropertyCollection();
        public ITcPropertyCollection Properties => PropertyItems;
        public IEnumerable<ITcEnumInfo> EnumInfos => Enums;
        public ITcTypeRef BaseTypeRef => BaseType == null ? null : BaseType.CreateTypeRef();

        public int ElementCount => Dimensions.Aggregate(1, (n, d) => n * d.Elements);

        public uint GetByteSize(TcTarget target = TcTarget.Native)
        {
            switch (TypeCategory)
            {
                case TcTypeCategory.Alias:
                case TcTypeCategory.Enum:
                    return BaseType.GetByteSize(target);
                case TcTypeCategory.Array:
                    return BaseType.GetByteSize(target) * (uint)ElementCount;
                case TcTypeCategory.Struct:
                    return Members.Count == 0 ? size : Members.Max(m => m.Offset + m.Type.GetByteSize(target));
                default:
                    return size;
            }
        }

        public ITcTypeRef CreateTypeRef() { return new TcTypeRef(this); }

        /// <summary>The bytes of a value given as text: numbers (invariant culture, "#x" for hex), TRUE/FALSE,
        /// enumeration texts, strings, and comma-separated elements of arrays and structures.</summary>
        public byte[] Encode(string text)
        {
            text = (text ?? string.Empty).Trim();
            var bytes = new byte[GetByteSize()];
            switch (TypeCategory)
            {
                case TcTypeCategory.Alias:
                    return BaseType.Encode(text);
                case TcTypeCategory.Enum:
                    var e = Enums.FirstOrDefault(x => string.Equals(x.Text.Text, text, StringComparison.OrdinalIgnoreCase));
                    return BaseType.Encode(e != null ? e.Value.ToString(CultureInfo.InvariantCulture) : text);
                case TcTypeCategory.String:
                    var s = Encoding.Default.GetBytes(text);
                    Array.Copy(s, bytes, Math.Min(s.Length, bytes.Length - 1));
                    return bytes;
                case TcTypeCategory.Array:
                case TcTypeCategory.Struct:
                    var parts = text.Trim('[', ']', '(', ')').Split(',');
                    var items = TypeCategory == TcTypeCategory.Array
                        ? Enumerable.Range(0, ElementCount).Select(i => Tuple.Create(BaseType, (uint)i * BaseType.GetByteSize()))
                        : Members.Select(m => Tuple.Create(m.Type, m.Offset));
                    int k = 0;
                    foreach (var item in items)
                    {
                        if (k < parts.Length && parts[k].Trim().Length > 0)
                            item.Item1.Encode(parts[k]).CopyTo(bytes, (int)item.Item2);
                        k++;
                    }
                    return bytes;
            }
            if (Name == "REAL")
                return BitConverter.GetBytes(float.Parse(text, CultureInfo.InvariantCulture));
            if (Name == "LREAL")
                return BitConverter.GetBytes(double.Parse(text, CultureInfo.InvariantCulture));
            if (Name == "BOOL")
                return new[] { (byte)(text.Equals("true", StringComparison.OrdinalIgnoreCase) || text == "1" ? 1 : 0) };
            // integers: two's complement, little endian, cut to the type's size
            long n = text.StartsWith("#x", StringComparison.OrdinalIgnoreCase)
                ? (long)ulong.Parse(text.Substring(2), NumberStyles.HexNumber)
                : text.StartsWith("-") ? long.Parse(text, CultureInfo.InvariantCulture) : (long)ulong.Parse(text, CultureInfo.InvariantCulture);
            Array.Copy(BitConverter.GetBytes(n), bytes, bytes.Length);
            return bytes;
        }

        public override string ToString() { return Name; }
    }

    public class TcTypeCollection
    {
        public TcTypeCollection(IEnumerable<ITcType> types) { values = types.Cast<object>().ToArray(); }
        public int Size => values.Length;
        public object[] values { get; private set; }
    }

    public class TcTypeFactory
    {
        private readonly TcTypeSystemAdapter typeSystem;
        internal TcTypeFactory(TcTypeSystemAdapter typeSystem) { this.typeSystem = typeSystem; }

        public ITcType CreateArrayType(ITcTypeRef elementType, TcArrayInfoCollection dims)
        {
            var elem = (TcDataType)elementType.Type;
            string name = string.Format("ARRAY [{0}] OF {1}", string.Join(",", dims.Select(d => d.LowerBound + ".." + (d.LowerBound + d.Elements - 1))), elem.Name);
            return typeSystem.LookupType(name);
        }
    }

    /// <summary>The data types known to one runtime: the primitives, STRING(n), ARRAY [..] OF T and the
    /// types that module class files declare.</summary>
    public class TcTypeSystemAdapter
    {
        private static readonly string[] primitives =
        {
            "BOOL:1", "BYTE:1", "WORD:2", "DWORD:4", "SINT:1", "USINT:1", "INT:2", "UINT:2", "DINT:4", "UDINT:4",
            "LINT:8", "ULINT:8", "REAL:4", "LREAL:8", "LWORD:8", "TIME:4", "LTIME:8", "OTCID:4", "PTCID:4"
        };

        private readonly List<TcDataType> types = new List<TcDataType>();

        public TcTypeSystemAdapter()
        {
            TypeFactory = new TcTypeFactory(this);
            for (int i = 0; i < primitives.Length; i++)
            {
                var p = primitives[i].Split(':');
                Register(new TcDataType(p[0], new Guid(string.Format("18071995-0000-0000-0000-{0:X12}", i + 1)), TcTypeCategory.Primitive, uint.Parse(p[1])));
            }
        }

        public TcTypeFactory TypeFactory { get; private set; }

        public void Register(TcDataType type)
        {
            if (!types.Contains(type))
                types.Add(type);
        }

        public TcTypeCollection LookupTypesByName(string name)
        {
            var t = LookupType(name);
            return new TcTypeCollection(t == null ? new ITcType[0] : new ITcType[] { t });
        }

        public ITcType LookupTypeByGuid(Guid guid)
        {
            return types.FirstOrDefault(t => t.Guid == guid);
        }

        /// <summary>The type of this name (case-insensitive); STRING(n) and ARRAY types are made on first use.</summary>
        public TcDataType LookupType(string name)
        {
            if (string.IsNullOrWhiteSpace(name))
                return null;
            name = Regex.Replace(name.Trim(), @"\s+", " ");
            var t = types.FirstOrDefault(x => string.Equals(x.Name, name, StringComparison.OrdinalIgnoreCase));
            if (t != null)
                return t;
            var m = Regex.Match(name, @"^STRING(?:\((\d+)\))?$", RegexOptions.IgnoreCase);
            if (m.Success)
            {
                uint n = m.Groups[1].Success ? uint.Parse(m.Groups[1].Value) : 80;
                t = new TcDataType(string.Format("STRING({0})", n), new Guid(string.Format("18071995-0000-0000-0000-0001{0:X8}", n)), TcTypeCategory.String, n + 1);
            }
            m = Regex.Match(name, @"^ARRAY ?\[(.+)\] OF (.+)$", RegexOptions.IgnoreCase);
            if (m.Success)
            {
                var elem = LookupType(m.Groups[2].Value);
                if (elem == null)
                    return null;
                t = new TcDataType(name, Guid.NewGuid(), TcTypeCategory.Array, 0, elem);
                foreach (var range in m.Groups[1].Value.Split(','))
                {
                    var b = range.Split(new[] { ".." }, StringSplitOptions.None);
                    int lower = int.Parse(b[0].Trim());
                    t.Dimensions.Add(new TcArrayDim(lower, int.Parse(b[1].Trim()) - lower + 1));
                }
            }
            if (t != null)
                Register(t);
            return t;
        }
    }
}
