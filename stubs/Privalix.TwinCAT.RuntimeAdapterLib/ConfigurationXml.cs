// Stand-in (Privalix.TwinCAT.RuntimeAdapterLib): reads the symbols of a &lt;Module&gt; description (class file or
// exported configuration) and writes the configuration of a runtime's objects in the same form:
// <TcRuntimeConfiguration><System><Modules><Module> ... </Module></Modules></System></TcRuntimeConfiguration>.
// Parameter values read from a class file are texts (<Default>, <Init>), those of an export the bytes in hex
// (<DefaultData>, <InitData>). A symbol keeps the type GUID it was declared with. The parameters come
// before the data areas; a dynamic data area carries its description as the element inside <Xml>.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml.Linq;
using Privalix.TwinCAT.TypeSystem;

namespace Privalix.TwinCAT.RuntimeAdapterLib
{
    internal static class TcConfigurationXml
    {
        internal static List<TcSymbol> CreateSymbols(XElement module, TcTypeSystemAdapter typeSystem)
        {
            var symbols = new List<TcSymbol>();
            foreach (var p in module.Elements("Parameters").Elements("Parameter"))
            {
                var type = TypeOf(p, typeSystem);
                var flags = ((bool?)p.Attribute("ReadOnly") == true ? TcParameterFlags.ReadOnly : 0)
                    | ((bool?)p.Attribute("NoCodeGeneration") == true ? TcParameterFlags.NoCodeGeneration : 0);
                TcValueAccessMode access;
                Enum.TryParse((string)p.Attribute("Access") ?? "ReadWrite", out access);
                var par = new TcParameter((string)p.Element("Name"), TcModuleClass.ParseId((string)p.Attribute("PTCID")), type,
                    (string)p.Element("DisplayName"), (string)p.Element("Comment"), Properties(p), flags, access);
                par.DeclaredTypeGuid = (string)p.Element("BaseType").Attribute("GUID");
                var def = p.Element("DefaultData") != null ? TcModuleClass.FromHex(p.Element("DefaultData").Value)
                    : p.Element("Default") != null ? type.Encode(p.Element("Default").Value) : new byte[type.GetByteSize()];
                var init = p.Element("InitData") != null ? TcModuleClass.FromHex(p.Element("InitData").Value)
                    : p.Element("Init") != null ? type.Encode(p.Element("Init").Value) : def;
                par.GetValue(tcVALUEINST.TCVALUEINST_DEFAULT).Data = def;
                par.GetValue(tcVALUEINST.TCVALUEINST_INIT).Data = init;
                par.GetValue(tcVALUEINST.TCVALUEINST_VALUE).Data = init;
                symbols.Add(par);
            }
            foreach (var da in module.Elements("DataAreas").Elements("DataArea"))
            {
                var flags = ((bool?)da.Attribute("ArrayOfByte") == true ? TcDataAreaFlags.TCDFL_ARRAY_OF_BYTE : 0)
                    | ((bool?)da.Attribute("NoCodeGeneration") == true ? TcDataAreaFlags.TCDFL_NO_CODEGEN : 0);
                var area = new TcDataArea((string)da.Element("Name"), (int?)da.Attribute("AreaNo") ?? 0,
                    (string)da.Attribute("Type") == "Output" ? TcDataAreaType.TCDW_OUT : TcDataAreaType.TCDW_IN,
                    (uint?)da.Attribute("ContextId") ?? 0, flags, da.Element("Xml")?.Elements().FirstOrDefault()?.ToString());
                foreach (var s in da.Elements("Symbol"))
                {
                    var sym = new TcSymbol((string)s.Element("Name"), TypeOf(s, typeSystem), area, 0, (string)s.Element("DisplayName"),
                        (string)s.Element("Comment"), Properties(s));
                    sym.DeclaredTypeGuid = (string)s.Element("BaseType").Attribute("GUID");
                    area.Symbols.Add(sym);
                }
                area.UpdateSymbolBitOffsets();
                area.UpdateDataType();
                symbols.Add(area);
            }
            return symbols;
        }

        /// <summary>The type by its GUID, else by its name.</summary>
        private static TcDataType TypeOf(XElement symbol, TcTypeSystemAdapter typeSystem)
        {
            var baseType = symbol.Element("BaseType");
            Guid guid;
            var t = Guid.TryParse((string)baseType.Attribute("GUID"), out guid) ? typeSystem.LookupTypeByGuid(guid) as TcDataType : null;
            t = t ?? typeSystem.LookupType(baseType.Value);
            if (t == null)
                throw new COMException("Unknown type '" + baseType.Value + "' of " + (string)symbol.Element("Name") + ".", unchecked((int)0x98110706));
            return t;
        }

        private static TcPropertyCollection Properties(XElement parent)
        {
            var c = new TcPropertyCollection();
            foreach (var p in TcModuleClass.PropertiesOf(parent))
                c.CreateItem(p.Name, p.Value, null);
            return c;
        }

        internal static XElement Export(IEnumerable<TcComObjectAdapter> objects)
        {
            // tasks first, links last: whoever reads the configuration finds what a link joins before the link
            var ordered = objects.OrderBy(o => o.ClassId == Guid.Parse(BuiltInClasses.TaskClsid) ? 0 : o.Class.Path != null ? 1 : 2);
            return new XElement("TcRuntimeConfiguration", new XElement("System", new XElement("Modules", ordered.Select(Describe))));
        }

        private static XElement Describe(TcComObjectAdapter obj)
        {
            return new XElement("Module",
                new XElement("InstanceName", obj.Name),
                new XElement("ObjectId", string.Format("#x{0:X8}", obj.ObjectId)),
                new XElement("Name", obj.Class.Name),
                new XElement("CLSID", new XAttribute("ClassFactory", obj.Class.ClassFactory), obj.ClassId.ToString("B")),
                PropertiesOf(obj.Configuration.Properties),
                new XElement("Parameters", obj.Configuration.Parameters.Select(p => new XElement("Parameter",
                    new XAttribute("PTCID", string.Format("#x{0:X8}", p.Ptcid)),
                    p.IsReadOnly ? new XAttribute("ReadOnly", true) : null,
                    (p.Flags & TcParameterFlags.NoCodeGeneration) != 0 ? new XAttribute("NoCodeGeneration", true) : null,
                    p.GetValue().AccessMode != TcValueAccessMode.ReadWrite ? new XAttribute("Access", p.GetValue().AccessMode) : null,
                    SymbolContent(p),
                    new XElement("DefaultData", TcModuleClass.ToHex(p.GetValue(tcVALUEINST.TCVALUEINST_DEFAULT).Data)),
                    new XElement("InitData", TcModuleClass.ToHex(p.GetValue(tcVALUEINST.TCVALUEINST_INIT).Data))))),
                new XElement("DataAreas", obj.DataAreas.Select(a => new XElement("DataArea",
                    new XAttribute("AreaNo", a.AreaNo),
                    new XAttribute("Type", a.AreaType == TcDataAreaType.TCDW_OUT ? "Output" : "Input"),
                    new XAttribute("ContextId", a.ContextId),
                    (a.Flags & TcDataAreaFlags.TCDFL_ARRAY_OF_BYTE) != 0 ? new XAttribute("ArrayOfByte", true) : null,
                    (a.Flags & TcDataAreaFlags.TCDFL_NO_CODEGEN) != 0 ? new XAttribute("NoCodeGeneration", true) : null,
                    new XElement("Name", a.ShortName),
                    a.Xml != null ? new XElement("Xml", XElement.Parse(a.Xml)) : null,
                    a.Symbols.Select(s => new XElement("Symbol", SymbolContent(s)))))));
        }

        /// <summary>Name, type, the declared display name and comment, and the properties of a symbol.</summary>
        private static IEnumerable<XElement> SymbolContent(TcSymbol s)
        {
            yield return new XElement("Name", s.DataType.TypeCategory == TcTypeCategory.String ? new XAttribute("StringType", true) : null, s.ShortName);
            yield return new XElement("BaseType", new XAttribute("GUID", s.DeclaredTypeGuid ?? s.DataType.Guid.ToString("B").ToUpperInvariant()), s.DataType.Name);
            if (s.DeclaredDisplayName != null)
                yield return new XElement("DisplayName", s.DeclaredDisplayName);
            if (s.Comment != null)
                yield return new XElement("Comment", s.Comment.Text);
            if (s.PropertyItems.Count > 0)
                yield return PropertiesOf(s.PropertyItems);
        }

        private static XElement PropertiesOf(TcPropertyCollection properties)
        {
            return new XElement("Properties", properties.Select(p => new XElement("Property", new XElement("Name", p.Name), new XElement("Value", p.Value))));
        }
    }
}
