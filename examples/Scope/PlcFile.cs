using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TwinCAT.Ads;
using TwinCAT.Ads.TypeSystem;
using TwinCAT.TypeSystem;

namespace Examples.Scope
{
    /// <summary>
    /// Sets up a PLC (an in-process ADS device) from a text file, one declaration a line:
    ///   enum E_State INT Idle=0 Run=1
    ///   alias T_Temp LREAL
    ///   struct ST_Axis fPos:LREAL nState:E_State aTemp:REAL[1..3] sName:STRING(20)
    ///   symbol MAIN.stAxis ST_Axis
    ///   attr &lt;symbol path | type | type.member&gt; &lt;name&gt; &lt;value, the rest of the line&gt;
    /// Types are primitives (BOOL, INT, DINT, UDINT, REAL, LREAL, ...), STRING(n), WSTRING(n),
    /// declared names and arrays "type[lower..upper,...]".
    /// </summary>
    public static class PlcFile
    {
        /// <summary>
        /// Load creates the device at this fixed address, and ReadSymbols connects to it.
        /// </summary>
        public const string NetId = "10.1.2.3.1.1";
        public const int Port = 851;

        /// <summary>Creates the device at NetId:Port with the file's symbols.</summary>
        public static AdsDevice Load(string path)
        {
            // Type names match case-insensitively. A later declaration with the same name replaces
            // the earlier one.
            var types = new Dictionary<string, IDataType>(StringComparer.OrdinalIgnoreCase);
            var symbols = new List<Symbol>();
            uint offset = 0;
            // A type must be declared before a line uses it. Type sees only what is already in the
            // dictionary and falls back to the primitive table, which throws on an unknown name.
            foreach (string line in File.ReadAllLines(path).Select(l => l.Trim()).Where(l => l.Length > 0 && !l.StartsWith("#")))
            {
                string[] w = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                switch (w[0])
                {
                    case "enum":
                        // The items after the base type are name=value pairs. An item without '='
                        // throws.
                        var items = w.Skip(3).Select(i => i.Split('=')).ToArray();
                        types[w[1]] = new EnumType(w[1], Type(types, w[2]), items.Select(i => i[0]).ToArray(), items.Select(i => long.Parse(i[1])).ToArray());
                        break;
                    case "alias":
                        types[w[1]] = new AliasType(w[1], Type(types, w[2]));
                        break;
                    case "struct":
                        // Members are packed back to back with no alignment. For example,
                        // fPos:LREAL then nState:E_State puts nState at offset 8.
                        int memberOffset = 0;
                        var members = new List<Member>();
                        foreach (string[] m in w.Skip(2).Select(m => m.Split(':')))
                        {
                            members.Add(new Member(m[0], Type(types, m[1]), memberOffset));
                            memberOffset += members.Last().Size;
                        }
                        types[w[1]] = new StructType(w[1], members);
                        break;
                    case "symbol":
                        // Symbols are laid out contiguously from offset 0 in file order. An 8-byte
                        // symbol places the next one at offset 8.
                        symbols.Add(new Symbol(w[1], Type(types, w[2]), 0x4020, offset));
                        offset += (uint)symbols.Last().Size;
                        break;
                    case "attr":
                        // Because empty entries are removed, runs of spaces inside the value
                        // collapse to one.
                        string value = string.Join(" ", w.Skip(3));
                        // Lookup order is symbol path, then type name, then type.member. Anything
                        // else reaches the member branch, which throws when the type or member is
                        // not found.
                        Symbol symbol = symbols.FirstOrDefault(s => s.InstancePath == w[1]);
                        string[] typeMember = w[1].Split('.');
                        if (symbol != null)
                            symbol.AddAttribute(w[2], value);
                        else if (types.ContainsKey(w[1]))
                            ((DataType)types[w[1]]).AddAttribute(w[2], value);
                        else
                            ((Member)((IStructType)types[typeMember[0]]).Members.First(m => m.InstanceName == typeMember[1])).AddAttribute(w[2], value);
                        break;
                }
            }
            var device = new AdsDevice(new AmsAddress(NetId, Port), "PLC");
            foreach (Symbol s in symbols)
                device.AddSymbol(s);
            return device;
        }

        /// <summary>The device's symbols as a client reads them through the symbol loader.</summary>
        public static ReadOnlySymbolCollection ReadSymbols(TcAdsClient client)
        {
            client.Connect(NetId, Port);
            return SymbolLoaderFactory.Create(client, new SymbolLoaderSettings(SymbolsLoadMode.Flat)).Symbols;
        }

        private static IDataType Type(Dictionary<string, IDataType> types, string name)
        {
            // A name starting with '[' is not an array. "1..3" gives a dimension with lower bound
            // 1 and 3 elements, and commas separate dimensions.
            int bracket = name.IndexOf('[');
            if (bracket > 0)
            {
                var dims = name.Substring(bracket + 1).TrimEnd(']').Split(',').Select(d => d.Split(new[] { ".." }, StringSplitOptions.None))
                    .Select(d => new Dimension(int.Parse(d[0]), int.Parse(d[1]) - int.Parse(d[0]) + 1)).ToArray();
                return new ArrayType(Type(types, name.Substring(0, bracket)), dims);
            }
            // The prefixes are case-sensitive. STRING(20) gives length 20, and a leading 'W' marks
            // a wide string.
            if (name.StartsWith("STRING(") || name.StartsWith("WSTRING("))
                return new StringType(int.Parse(name.Substring(name.IndexOf('(') + 1).TrimEnd(')')), name[0] == 'W');
            // Declared names take precedence over primitives of the same name.
            if (types.ContainsKey(name))
                return types[name];
            // Primitive names match in any case.
            return new PrimitiveType(name.ToUpperInvariant(), Primitives[name.ToUpperInvariant()]);
        }

        /// <summary>
        /// BYTE, WORD, DWORD and LWORD share the ids of USINT, UINT, UDINT and ULINT.
        /// </summary>
        private static readonly Dictionary<string, AdsDatatypeId> Primitives = new Dictionary<string, AdsDatatypeId>
        {
            { "BOOL", AdsDatatypeId.ADST_BIT }, { "SINT", AdsDatatypeId.ADST_INT8 }, { "USINT", AdsDatatypeId.ADST_UINT8 },
            { "BYTE", AdsDatatypeId.ADST_UINT8 }, { "INT", AdsDatatypeId.ADST_INT16 }, { "UINT", AdsDatatypeId.ADST_UINT16 },
            { "WORD", AdsDatatypeId.ADST_UINT16 }, { "DINT", AdsDatatypeId.ADST_INT32 }, { "UDINT", AdsDatatypeId.ADST_UINT32 },
            { "DWORD", AdsDatatypeId.ADST_UINT32 }, { "LINT", AdsDatatypeId.ADST_INT64 }, { "ULINT", AdsDatatypeId.ADST_UINT64 },
            { "LWORD", AdsDatatypeId.ADST_UINT64 }, { "REAL", AdsDatatypeId.ADST_REAL32 }, { "LREAL", AdsDatatypeId.ADST_REAL64 },
        };
    }
}
