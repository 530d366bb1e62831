// Stand-in for the symbol layout of the IoT communication library's analytics files
// (TwinCAT.IoT.Communication.Stream: TcIoTSymbolStream, TcIoTSymbol; .PayLoad: TcJsonValue,
// TcIoTStream_Symbols). A symbol stream holds data types (the IEC base types, structs, arrays,
// STRING/WSTRING) and top-level symbols at byte offsets of one sample; every struct member and
// array element is a sub-symbol found by its path ("Axis.fPos", "aTemp[2]"). The layout is saved
// beside the data files as XML of this stand-in's own (see TcIoTFileWriter) and read back by TcIoTFile.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using TwinCAT.IoT.Communication.PayLoad;

namespace TwinCAT.IoT.Communication.PayLoad
{
    /// <summary>A member of a structured type: name, data type, comment; with FixedOffset its
    /// Offset (bytes) is taken, otherwise the member follows the one before.</summary>
    public class TcJsonValue
    {
        public TcJsonValue(string name, long offset, string dataType, string comment, bool fixedOffset)
        {
            Name = name;
            Offset = offset;
            DataType = dataType;
            Comment = comment;
            FixedOffset = fixedOffset;
        }

        public string Name { get; }
        public long Offset { get; }
        public string DataType { get; }
        public string Comment { get; }
        public bool FixedOffset { get; }
    }

    /// <summary>The symbol information of a stream: the symbol stream and its sample size.</summary>
    public class TcIoTStream_Symbols
    {
        public TcIoTStream_Symbols(TwinCAT.IoT.Communication.Stream.TcIoTSymbolStream symbolStream)
        {
            SymbolStream = symbolStream;
        }

        public TwinCAT.IoT.Communication.Stream.TcIoTSymbolStream SymbolStream { get; }

        public TwinCAT.IoT.Communication.Stream.TcIoTSymbolStream SymbolInfo => SymbolStream;

        public TwinCAT.IoT.Communication.Stream.TcIoTSymbolCollection Symbols => SymbolStream.Symbols;

        public long DataSize => SymbolStream.DataSize;
    }
}

namespace TwinCAT.IoT.Communication.Stream
{
    /// <summary>One dimension of an array type: its nesting level (0 outermost), length and lower bound.</summary>
    public class TcIoTArrayInfo
    {
        public TcIoTArrayInfo(uint level, uint length, int lowerBound)
        {
            Level = level;
            Length = length;
            LowerBound = lowerBound;
        }

        public uint Level { get; }
        public uint Length { get; }
        public int LowerBound { get; }
    }

    /// <summary>Dimensions of an array symbol; no array has 0 elements.</summary>
    public class ArrayDimensions
    {
        public ArrayDimensions() { }

        public ArrayDimensions(int lowerBound, long elementCount)
        {
            LowerBound = lowerBound;
            TotalElementCount = elementCount;
        }

        public int LowerBound { get; }
        public long TotalElementCount { get; }
    }

    public class TcIoTSymbolStreamHeader
    {
        /// <summary>Hash of the layout (types and symbols); data files carry it.</summary>
        public uint Hash { get; internal set; }
    }

    /// <summary>A data type of the layout.</summary>
    internal class TcIoTDataType
    {
        public enum Kinds { Base, Struct, Array, String, WString }

        public string Name;
        public Kinds Kind;
        public int Size;
        public TypeCode TypeCode;
        public List<TcJsonValue> Members = new List<TcJsonValue>();
        public string ElementType;
        public int LowerBound;
        public int Length;

        /// <summary>Alignment of the type when the layout is not packed: its largest base member, at most 8.</summary>
        public int Alignment(TcIoTSymbolStream stream)
        {
            switch (Kind)
            {
                case Kinds.Base: return Math.Max(1, Math.Min(Size, 8));
                case Kinds.String: return 1;
                case Kinds.WString: return 2;
                case Kinds.Array: return stream.GetDataType(ElementType).Alignment(stream);
                default: return Members.Select(m => stream.GetDataType(m.DataType).Alignment(stream)).DefaultIfEmpty(1).Max();
            }
        }
    }

    public class TcIoTSymbolCollection : IEnumerable<TcIoTSymbol>
    {
        private readonly List<TcIoTSymbol> list = new List<TcIoTSymbol>();
        private readonly Dictionary<string, TcIoTSymbol> byPath;

        internal TcIoTSymbolCollection(Dictionary<string, TcIoTSymbol> byPath)
        {
            this.byPath = byPath;
        }

        internal void Add(TcIoTSymbol symbol) => list.Add(symbol);

        public int Count => list.Count;

        public TcIoTSymbol this[int index] => list[index];

        /// <summary>The symbol or sub-symbol at the path ("Axis.aPos[1]"); null when there is none.</summary>
        public TcIoTSymbol FindSymbol(string path, bool ignoreCase)
        {
            if (path == null)
                return null;
            if (byPath.TryGetValue(path, out var symbol))
                return symbol;
            return ignoreCase ? byPath.Values.FirstOrDefault(s => string.Equals(s.Name, path, StringComparison.OrdinalIgnoreCase)) : null;
        }

        public IEnumerator<TcIoTSymbol> GetEnumerator() => list.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>A symbol of the layout: Name is its full path, ShortName its own name.</summary>
    public class TcIoTSymbol
    {
        private readonly TcIoTSymbolStream stream;

        internal TcIoTSymbol(TcIoTSymbolStream stream, string path, string shortName, string dataType, uint offset, Dictionary<string, TcIoTSymbol> byPath)
        {
            this.stream = stream;
            Name = path;
            ShortName = shortName;
            DataType = dataType;
            Offset = offset;
            SubSymbols = new TcIoTSymbolCollection(byPath);
        }

        public string Name { get; }
        public string ShortName { get; }
        public string DataType { get; }
        /// <summary>Byte offset in the sample.</summary>
        public uint Offset { get; }
        public uint Size => (uint)stream.GetTypeByteSize(DataType);
        public string Comment { get; internal set; } = string.Empty;
        public string Unit { get; internal set; } = string.Empty;
        public uint Flags { get; internal set; }
        public List<KeyValuePair<string, string>> Properties { get; internal set; } = new List<KeyValuePair<string, string>>();
        public TcIoTSymbolCollection SubSymbols { get; }
        public bool HasSubSymbols => SubSymbols.Count > 0;

        /// <summary>Whether the symbol (an element of it, for an array) is of a base type; isArray tells
        /// whether it is an array.</summary>
        public bool IsDotNetBaseType(out bool isArray)
        {
            var type = stream.GetDataType(DataType);
            isArray = type.Kind == TcIoTDataType.Kinds.Array;
            if (isArray)
                type = stream.GetDataType(type.ElementType);
            return type.Kind == TcIoTDataType.Kinds.Base;
        }

        /// <summary>The type of the symbol: array dimensions (no elements for a scalar), the byte
        /// length of an element (of a string without its terminator), whether the element is a
        /// struct, a STRING or a WSTRING, and the type code of a base element.</summary>
        public void GetTypeInformation(out ArrayDimensions dims, out long length, out bool isStruct, out bool isString, out bool isWString, out TypeCode elementTypeCode)
        {
            var type = stream.GetDataType(DataType);
            dims = new ArrayDimensions();
            if (type.Kind == TcIoTDataType.Kinds.Array)
            {
                dims = new ArrayDimensions(type.LowerBound, type.Length);
                type = stream.GetDataType(type.ElementType);
            }
            isStruct = type.Kind == TcIoTDataType.Kinds.Struct;
            isString = type.Kind == TcIoTDataType.Kinds.String;
            isWString = type.Kind == TcIoTDataType.Kinds.WString;
            length = isString ? type.Size - 1 : isWString ? type.Size - 2 : type.Size;
            elementTypeCode = isStruct ? TypeCode.Object : type.TypeCode;
        }

        public override string ToString() => Name + " : " + DataType;
    }

    /// <summary>The layout of one sample: data types and symbols at byte offsets.</summary>
    public class TcIoTSymbolStream : IDisposable
    {
        private static readonly Regex ArrayName = new Regex(@"^ARRAY\s*\[\s*(-?\d+)\s*\.\.\s*(-?\d+)\s*\]\s*OF\s+(.+)$", RegexOptions.IgnoreCase);
        private static readonly Regex StringName = new Regex(@"^(W?STRING)\s*\(\s*(\d+)\s*\)$", RegexOptions.IgnoreCase);

        private readonly Dictionary<string, TcIoTDataType> types = new Dictionary<string, TcIoTDataType>(StringComparer.OrdinalIgnoreCase);
        /// <summary>Types created by the user, in the order of creation (saved with the layout).</summary>
        private readonly List<TcIoTDataType> created = new List<TcIoTDataType>();
        private readonly Dictionary<string, TcIoTSymbol> byPath = new Dictionary<string, TcIoTSymbol>();
        private bool layoutCreated;

        public TcIoTSymbolStream() : this(false) { }

        /// <summary>Packed: struct members and symbols without an offset follow each other
        /// without gaps; otherwise each is aligned to its largest base type (at most 8 bytes).</summary>
        public TcIoTSymbolStream(bool packed)
        {
            Packed = packed;
            Symbols = new TcIoTSymbolCollection(byPath);
            foreach (var (names, size, code) in new[]
            {
                ("BOOL", 1, TypeCode.Boolean), ("BYTE USINT", 1, TypeCode.Byte), ("SINT", 1, TypeCode.SByte),
                ("INT", 2, TypeCode.Int16), ("UINT WORD", 2, TypeCode.UInt16), ("DINT", 4, TypeCode.Int32),
                ("UDINT DWORD", 4, TypeCode.UInt32), ("LINT", 8, TypeCode.Int64), ("ULINT LWORD", 8, TypeCode.UInt64),
                ("REAL", 4, TypeCode.Single), ("LREAL", 8, TypeCode.Double), ("VOID", 0, TypeCode.Empty)
            })
            {
                foreach (var name in names.Split(' '))
                    types[name] = new TcIoTDataType { Name = name, Kind = TcIoTDataType.Kinds.Base, Size = size, TypeCode = code };
            }
        }

        public bool Packed { get; }

        /// <summary>Holds no resources here.</summary>
        public void Dispose() { }

        public TcIoTSymbolStreamHeader Header { get; } = new TcIoTSymbolStreamHeader();

        /// <summary>The top-level symbols; FindSymbol also finds their sub-symbols.</summary>
        public TcIoTSymbolCollection Symbols { get; }

        /// <summary>Bytes of one sample: the end of the last symbol.</summary>
        public long DataSize => Symbols.Select(s => (long)s.Offset + s.Size).DefaultIfEmpty(0).Max();

        public bool TypeExists(string name) => name != null && types.ContainsKey(name);

        public int GetTypeByteSize(string name) => GetDataType(name).Size;

        internal TcIoTDataType GetDataType(string name)
        {
            if (name != null && types.TryGetValue(name.Trim(), out var type))
                return type;
            var a = name == null ? null : ArrayName.Match(name.Trim());
            if (a != null && a.Success)
                return AddArray(a.Groups[3].Value.Trim(), int.Parse(a.Groups[1].Value, CultureInfo.InvariantCulture), int.Parse(a.Groups[2].Value, CultureInfo.InvariantCulture));
            var s = name == null ? null : StringName.Match(name.Trim());
            if (s != null && s.Success)
            {
                int chars = int.Parse(s.Groups[2].Value, CultureInfo.InvariantCulture) + 1;
                return s.Groups[1].Value.Length == 7 ? AddString(TcIoTDataType.Kinds.WString, chars * 2) : AddString(TcIoTDataType.Kinds.String, chars);
            }
            throw new ArgumentException(string.Format("Unknown data type '{0}'.", name));
        }

        private TcIoTDataType Register(TcIoTDataType type)
        {
            types[type.Name] = type;
            created.RemoveAll(t => string.Equals(t.Name, type.Name, StringComparison.OrdinalIgnoreCase));
            created.Add(type);
            return type;
        }

        /// <summary>A STRING of the byte length (terminator included): length 81 is STRING(80).</summary>
        public void CreateStringType(int length) => AddString(TcIoTDataType.Kinds.String, length);

        /// <summary>A WSTRING of the byte length (two bytes a character, terminator included).</summary>
        public void CreateWStringType(int byteLength) => AddString(TcIoTDataType.Kinds.WString, byteLength);

        private TcIoTDataType AddString(TcIoTDataType.Kinds kind, int size) => Register(new TcIoTDataType
        {
            Name = kind == TcIoTDataType.Kinds.String ? string.Format("STRING({0})", size - 1) : string.Format("WSTRING({0})", size / 2 - 1),
            Kind = kind, Size = size, TypeCode = TypeCode.String
        });

        /// <summary>"ARRAY [0..length-1] OF elementType".</summary>
        public void CreateArray(string elementType, uint length) => AddArray(elementType, 0, (int)length - 1);

        /// <summary>The array type's name; the last argument (the library's alignment) is taken and not needed.</summary>
        public string CreateArray(string elementType, uint length, int alignment) => AddArray(elementType, 0, (int)length - 1).Name;

        /// <summary>An array of arrays, one dimension an info, the first the outermost.</summary>
        public string CreateArray(string elementType, List<TcIoTArrayInfo> dimensions, int alignment)
        {
            foreach (var d in dimensions.OrderByDescending(x => x.Level))
                elementType = AddArray(elementType, d.LowerBound, d.LowerBound + (int)d.Length - 1).Name;
            return elementType;
        }

        private TcIoTDataType AddArray(string elementType, int lower, int upper)
        {
            var element = GetDataType(elementType);
            return Register(new TcIoTDataType
            {
                Name = string.Format("ARRAY [{0}..{1}] OF {2}", lower, upper, element.Name),
                Kind = TcIoTDataType.Kinds.Array, ElementType = element.Name, LowerBound = lower,
                Length = upper - lower + 1, Size = element.Size * (upper - lower + 1), TypeCode = element.TypeCode
            });
        }

        /// <summary>A struct of the members, laid out in order (packed or aligned).</summary>
        public void CreateStructuredType(string name, List<TcJsonValue> members)
        {
            var type = new TcIoTDataType { Name = name, Kind = TcIoTDataType.Kinds.Struct, TypeCode = TypeCode.Object };
            long offset = 0;
            foreach (var m in members)
            {
                var mt = GetDataType(m.DataType);
                offset = m.FixedOffset ? m.Offset : Align(offset, mt.Alignment(this));
                type.Members.Add(new TcJsonValue(m.Name, offset, mt.Name, m.Comment, true));
                offset += mt.Size;
            }
            type.Size = (int)Align(type.Members.Select(m => m.Offset + GetTypeByteSize(m.DataType)).DefaultIfEmpty(0).Max(), type.Alignment(this));
            Register(type);
        }

        private long Align(long offset, int alignment) => Packed || alignment <= 1 ? offset : (offset + alignment - 1) / alignment * alignment;

        /// <summary>Adds a top-level symbol of a known type at the byte offset (a negative offset:
        /// after the last symbol), with its sub-symbols.</summary>
        public TcIoTSymbol AddNewSymbol(string name, string comment, string dataType, uint flags = 0, long offset = -1, string unit = "", List<KeyValuePair<string, string>> properties = null)
        {
            var type = GetDataType(dataType);
            if (offset < 0)
                offset = Align(DataSize, type.Alignment(this));
            var symbol = Expand(name, name, type, (uint)offset);
            symbol.Comment = comment ?? string.Empty;
            symbol.Unit = unit ?? string.Empty;
            symbol.Flags = flags;
            symbol.Properties = properties ?? new List<KeyValuePair<string, string>>();
            Symbols.Add(symbol);
            layoutCreated = false;
            return symbol;
        }

        private TcIoTSymbol Expand(string path, string shortName, TcIoTDataType type, uint offset)
        {
            var symbol = new TcIoTSymbol(this, path, shortName, type.Name, offset, byPath);
            byPath[path] = symbol;
            if (type.Kind == TcIoTDataType.Kinds.Struct)
            {
                foreach (var m in type.Members)
                    symbol.SubSymbols.Add(Expand(path + "." + m.Name, m.Name, GetDataType(m.DataType), offset + (uint)m.Offset));
            }
            else if (type.Kind == TcIoTDataType.Kinds.Array)
            {
                var element = GetDataType(type.ElementType);
                for (int i = 0; i < type.Length; i++)
                {
                    string index = "[" + (type.LowerBound + i) + "]";
                    symbol.SubSymbols.Add(Expand(path + index, index, element, offset + (uint)(i * element.Size)));
                }
            }
            return symbol;
        }

        /// <summary>Fixes the layout and its hash; without overwrite a layout made before is kept.</summary>
        public void CreateLayout(bool overwrite = true)
        {
            if (layoutCreated && !overwrite)
                return;
            var xml = ToXml(0).ToString(SaveOptions.DisableFormatting);
            uint hash = 2166136261;
            foreach (char c in xml)
                hash = (hash ^ c) * 16777619;
            Header.Hash = hash;
            layoutCreated = true;
        }

        /// <summary>The layout as the XML that is saved beside the data files.</summary>
        internal XElement ToXml(uint hash)
        {
            return new XElement("Layout",
                new XAttribute("Hash", hash), new XAttribute("Packed", Packed),
                created.Select(t => new XElement("Type",
                    new XAttribute("Name", t.Name), new XAttribute("Kind", t.Kind), new XAttribute("Size", t.Size),
                    t.Kind == TcIoTDataType.Kinds.Array ? new XAttribute("Of", t.ElementType) : null,
                    t.Kind == TcIoTDataType.Kinds.Array ? new XAttribute("Lower", t.LowerBound) : null,
                    t.Kind == TcIoTDataType.Kinds.Array ? new XAttribute("Length", t.Length) : null,
                    t.Members.Select(m => new XElement("Member", new XAttribute("Name", m.Name), new XAttribute("Type", m.DataType),
                        new XAttribute("Offset", m.Offset), new XAttribute("Comment", m.Comment ?? string.Empty))))),
                Symbols.Select(s => new XElement("Symbol",
                    new XAttribute("Name", s.Name), new XAttribute("Type", s.DataType), new XAttribute("Offset", s.Offset),
                    new XAttribute("Comment", s.Comment), new XAttribute("Unit", s.Unit), new XAttribute("Flags", s.Flags),
                    s.Properties.Select(p => new XElement("Property", new XAttribute("Name", p.Key), new XAttribute("Value", p.Value ?? string.Empty))))));
        }

        /// <summary>Reads a layout saved by ToXml.</summary>
        internal static TcIoTSymbolStream FromXml(XElement layout)
        {
            var stream = new TcIoTSymbolStream((bool)layout.Attribute("Packed"));
            foreach (var t in layout.Elements("Type"))
            {
                var kind = (TcIoTDataType.Kinds)Enum.Parse(typeof(TcIoTDataType.Kinds), (string)t.Attribute("Kind"));
                int size = (int)t.Attribute("Size");
                switch (kind)
                {
                    case TcIoTDataType.Kinds.String:
                    case TcIoTDataType.Kinds.WString: stream.AddString(kind, size); break;
                    case TcIoTDataType.Kinds.Array:
                        int lower = (int)t.Attribute("Lower");
                        stream.AddArray((string)t.Attribute("Of"), lower, lower + (int)t.Attribute("Length") - 1);
                        break;
                    default:
                        stream.CreateStructuredType((string)t.Attribute("Name"), t.Elements("Member").Select(m =>
                            new TcJsonValue((string)m.Attribute("Name"), (long)m.Attribute("Offset"), (string)m.Attribute("Type"), (string)m.Attribute("Comment"), true)).ToList());
                        break;
                }
            }
            foreach (var s in layout.Elements("Symbol"))
            {
                stream.AddNewSymbol((string)s.Attribute("Name"), (string)s.Attribute("Comment"), (string)s.Attribute("Type"),
                    (uint)s.Attribute("Flags"), (long)s.Attribute("Offset"), (string)s.Attribute("Unit"),
                    s.Elements("Property").Select(p => new KeyValuePair<string, string>((string)p.Attribute("Name"), (string)p.Attribute("Value"))).ToList());
            }
            stream.Header.Hash = (uint)layout.Attribute("Hash");
            stream.layoutCreated = true;
            return stream;
        }
    }
}
