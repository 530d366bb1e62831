using System;
using System.Linq;
using TwinCAT.Ads;
using TwinCAT.TargetBrowser.Definition;
using TwinCAT.TargetBrowser.Utilities;

namespace Examples.Scope
{
    /// <summary>
    /// Shows the symbols of a PLC (set up from a file, see PlcFile) as the target browser presents
    /// them: sub-symbols, data types with struct members, enum values and array dimensions, and
    /// the attributes.
    /// </summary>
    public class TargetBrowserSymbolsVerb : IVerb
    {
        public string Name => "tbsymbols";
        public string Usage => "<plc.txt>  (PLC symbols as target browser symbols)";

        public int Run(string[] args)
        {
            // The loaded PLC stays set up until the client is done reading symbols.
            using (PlcFile.Load(args[0]))
            using (var client = new TcAdsClient())
            {
                foreach (var symbol in PlcFile.ReadSymbols(client))
                    Print(new AdsSymbolAdaptor(symbol), "");
            }
            return 0;
        }

        private static string Attributes(System.Collections.ObjectModel.ReadOnlyCollection<IProperty> properties)
        {
            return string.Join(" ", properties.Select(p => "{" + p.Name + ": " + p.Value + "}"));
        }

        private static void Print(ISymbol symbol, string indent)
        {
            Console.WriteLine(indent + symbol.InstancePath + " : " + symbol.TypeName + " [" + symbol.Category + ", " + symbol.ByteSize + " bytes] "
                + Attributes(symbol.Properties));
            // Types can be null, in which case only sub-symbols are printed.
            IDataType type = symbol.DataType;
            if (type != null)
            {
                foreach (ISubItemInfo member in type.SubItemInfos)
                    Console.WriteLine(indent + "  member " + member.Name + " : " + member.TypeName + " @" + member.ByteOffset + " " + Attributes(member.Properties));
                foreach (IEnumInfo value in type.EnumInfos)
                    Console.WriteLine(indent + "  enum " + value.Name + " = " + value.Value);
                foreach (IArrayInfo dim in type.ArrayInfos)
                    Console.WriteLine(indent + "  dimension " + dim.LowerBound + ", " + dim.ElementCount + " elements");
                // The type line comes after its members, enum values and dimensions.
                Console.WriteLine(indent + "  type " + type.Name + (type.BaseType != null ? " of " + type.BaseTypeName : "") + " " + Attributes(type.Properties));
            }
            // Recurses through sub-symbols, adding two spaces of indent per level.
            foreach (ISymbol sub in symbol.SubSymbols)
                Print(sub, indent + "  ");
        }
    }
}
