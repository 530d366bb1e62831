// Stand-in for the module class catalogue of the user-mode TwinCAT runtime
// (Privalix.TwinCAT.RuntimeAdapterLib). A module class is described in XML (a "*.tmc" file of the work
// folder holds one or more <Module> elements and the <DataType>s they use); the same form describes an
// object in an exported configuration. The runtime's own classes (task, mapping, external source and
// sink adapters) are described in BuiltInClasses.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using Privalix.TwinCAT.TypeSystem;

namespace Privalix.TwinCAT.RuntimeAdapterLib
{
    public interface ITcModuleClassManager
    {
        TcModuleInfoCollection ModuleInfos { get; }
    }

    public class TcModuleClassManager : ITcModuleClassManager
    {
        public TcModuleClassManager() { ModuleInfos = new TcModuleInfoCollection(); }
        public TcModuleInfoCollection ModuleInfos { get; private set; }
    }

    public class TcModuleInfoCollection : IEnumerable<ITcModuleInfo>
    {
        private readonly List<TcModuleClass> items = new List<TcModuleClass>();

        public void Add(TcModuleClass item)
        {
            items.RemoveAll(c => c.Clsid == item.Clsid);
            items.Add(item);
        }

        public ITcModuleInfo LookupItemByClassId(Guid clsid) { return items.FirstOrDefault(c => c.Clsid == clsid); }

        public IEnumerator<ITcModuleInfo> GetEnumerator() { return items.Cast<ITcModuleInfo>().GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class TcGroupInfo : ITcGroupInfo
    {
        public TcGroupInfo(string name) { Name = name ?? string.Empty; }
        public string Name { get; private set; }
        public string DisplayName => Name;
    }

    /// <summary>A module class: read from its &lt;Module&gt; element.</summary>
    public class TcModuleClass : ITcModuleInfo
    {
        public TcModuleClass(XElement module, XElement file, string path)
        {
            Description = module;
            File = file;
            Path = path;
            Name = (string)module.Element("Name");
            var clsid = module.Element("CLSID");
            Clsid = Guid.Parse(clsid.Value);
            ClassFactory = (string)clsid.Attribute("ClassFactory") ?? string.Empty;
            ConfigId = Guid.NewGuid();
            GroupInfo = new TcGroupInfo((string)module.Element("Group"));
            IsHidden = (bool?)module.Element("Hidden") ?? false;
            foreach (var p in PropertiesOf(module))
                Properties.CreateItem(p.Name, p.Value, null);
        }

        public XElement Description { get; private set; }
        /// <summary>The file element the class comes from (its data types).</summary>
        public XElement File { get; private set; }
        public string Name { get; private set; }
        public ITcText DisplayName => new TcText((string)Description.Element("DisplayName") ?? Name);
        public Guid Clsid { get; private set; }
        public Guid Guid => Clsid;
        public Guid ConfigId { get; private set; }
        public string ClassFactory { get; private set; }
        public ITcGroupInfo GroupInfo { get; private set; }
        public bool IsHidden { get; private set; }
        public string Path { get; private set; }
        public string TcSmClass => "TwinCAT Module Class";
        public TcPropertyCollection Properties { get; } = new TcPropertyCollection();

        public Array GetImageData(bool large)
        {
            var hex = (string)Description.Element(large ? "LargeImage" : "Image");
            return string.IsNullOrEmpty(hex) ? null : FromHex(hex);
        }

        internal static IEnumerable<TcProperty> PropertiesOf(XElement parent)
        {
            return parent.Elements("Properties").Elements("Property").Select(p => new TcProperty((string)p.Element("Name"), (string)p.Element("Value") ?? string.Empty, null));
        }

        internal static byte[] FromHex(string hex)
        {
            return Enumerable.Range(0, hex.Length / 2).Select(i => Convert.ToByte(hex.Substring(i * 2, 2), 16)).ToArray();
        }

        internal static string ToHex(byte[] data) { return string.Concat(data.Select(b => b.ToString("X2"))); }

        internal static uint ParseId(string text)
        {
            text = text.Trim();
            return text.StartsWith("#x", StringComparison.OrdinalIgnoreCase) ? uint.Parse(text.Substring(2), NumberStyles.HexNumber) : uint.Parse(text, CultureInfo.InvariantCulture);
        }

        /// <summary>Registers the data types that a class file declares: aliases (a base type),
        /// enumerations (a base type and &lt;Enum Value="n"&gt;text&lt;/Enum&gt;) and structures (&lt;SubItem&gt;s).</summary>
        internal static void RegisterDataTypes(XElement file, TcTypeSystemAdapter typeSystem)
        {
            foreach (var dt in file.Elements("DataType"))
            {
                string name = (string)dt.Element("Name");
                if (typeSystem.LookupType(name) != null)
                    continue;
                var guid = dt.Element("Name").Attribute("GUID") != null ? Guid.Parse((string)dt.Element("Name").Attribute("GUID")) : Guid.NewGuid();
                var baseType = typeSystem.LookupType((string)dt.Element("BaseType"));
                TcDataType t;
                if (dt.Elements("SubItem").Any())
                {
                    t = new TcDataType(name, guid, TcTypeCategory.Struct, 0);
                    uint offset = 0;
                    foreach (var sub in dt.Elements("SubItem"))
                    {
                        var st = typeSystem.LookupType((string)sub.Element("BaseType"));
                        t.Members.Add(new TcStructMember((string)sub.Element("Name"), st, offset));
                        offset += st.GetByteSize();
                    }
                }
                else if (dt.Elements("Enum").Any())
                {
                    t = new TcDataType(name, guid, TcTypeCategory.Enum, 0, baseType);
                    foreach (var e in dt.Elements("Enum"))
                        t.Enums.Add(new TcEnumInfo(e.Value, (long)e.Attribute("Value")));
                }
                else
                    t = new TcDataType(name, guid, TcTypeCategory.Alias, 0, baseType);
                foreach (var p in PropertiesOf(dt))
                    t.PropertyItems.CreateItem(p.Name, p.Value, null);
                typeSystem.Register(t);
            }
        }
    }
}
