using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using TwinCAT.TargetBrowser.Utilities.Units;

namespace TwinCAT.Scope2.Communications
{
    /// <summary>
    /// The units known to the scope: source units (base units and terminal presentations),
    /// transformations and user units, each grouped by base unit. It starts with the default
    /// units; the user's own entries are saved to and loaded from an XML file.
    /// </summary>
    public sealed class UnitDictionary
    {
        /// <summary>
        /// The one shared dictionary set, created when the type is first used.
        /// </summary>
        private static readonly UnitDictionary instance = new UnitDictionary();

        private UnitDictionary()
        {
            SourceDict = new Dictionary<Unit>(SourceDictDefaults);
            TransDict = new Dictionary<UnitTransformation>(TransDictDefaults);
            UserDict = new Dictionary<DerivedUnit>(UserDictDefaults);
        }

        public static UnitDictionary Instance => instance;

        public Dictionary<Unit> SourceDict { get; }
        public Dictionary<UnitTransformation> TransDict { get; }
        public Dictionary<DerivedUnit> UserDict { get; }

        /// <summary>The default entries, which the editors do not delete.</summary>
        public List<Unit> SourceDictDefaults { get; } = Unit.DefaultCollection().ToList();
        public List<UnitTransformation> TransDictDefaults { get; } = UnitTransformation.DefaultCollection().ToList();
        public List<DerivedUnit> UserDictDefaults { get; } = DerivedUnit.DefaultCollection().ToList();

        /// <summary>
        /// Writes the entries that are not defaults.
        /// </summary>
        public void Serialize(TextWriter writer)
        {
            // Defaults are left out through Contains, so the file holds only the user's entries.
            // Deserialize adds the defaults back itself.
            var root = new XElement("UnitDictionary",
                new XElement("SourceUnits", SourceDict.Where(u => !SourceDictDefaults.Contains(u)).Select(u => new XElement("Unit",
                    new XAttribute("BaseUnit", u.BaseUnit), new XAttribute("Prefix", u.Prefix), Number("ScaleFactor", u.ScaleFactor),
                    Number("Offset", u.Offset), new XAttribute("NameExtension", u.NameExtension ?? "")))),
                new XElement("Transformations", TransDict.Where(t => !TransDictDefaults.Contains(t)).Select(t => new XElement("Transformation",
                    new XAttribute("SourceUnit", t.BaseUnit), new XAttribute("TargetUnit", t.TargetUnit), Number("ScaleFactor", t.ScaleFactor),
                    new XAttribute("Name", t.Name ?? "")))),
                new XElement("UserUnits", UserDict.Where(d => !UserDictDefaults.Contains(d)).Select(d => new XElement("UserUnit",
                    new XAttribute("BaseUnit", d.BaseUnit), new XAttribute("Prefix", d.Prefix), Number("ScaleFactor", d.ScaleFactor),
                    Number("Offset", d.Offset), new XAttribute("Name", d.Name ?? ""), new XAttribute("Symbol", d.Symbol ?? "")))));
            writer.Write(root.ToString());
        }

        /// <summary>
        /// Replaces the dictionaries with the defaults and the entries read.
        /// </summary>
        public void Deserialize(TextReader reader)
        {
            // The XML is loaded before any dictionary is cleared, so a file that is not
            // well-formed leaves the current entries as they are.
            XElement root = XElement.Load(reader);
            SourceDict.Clear();
            // Each dictionary is refilled with its defaults first, and the entries read are added
            // after them.
            SourceDict.Init(SourceDictDefaults);
            foreach (XElement e in root.Elements("SourceUnits").Elements("Unit"))
                SourceDict.Add(new Unit(Base(e, "BaseUnit"), Prefix(e), Double(e, "ScaleFactor"), Double(e, "Offset"),
                    string.IsNullOrEmpty((string)e.Attribute("NameExtension")) ? null : (string)e.Attribute("NameExtension")));
            TransDict.Clear();
            TransDict.Init(TransDictDefaults);
            foreach (XElement e in root.Elements("Transformations").Elements("Transformation"))
                TransDict.Add(new UnitTransformation(Base(e, "SourceUnit"), Base(e, "TargetUnit"), Double(e, "ScaleFactor"), (string)e.Attribute("Name")));
            UserDict.Clear();
            UserDict.Init(UserDictDefaults);
            foreach (XElement e in root.Elements("UserUnits").Elements("UserUnit"))
                UserDict.Add(new DerivedUnit(Base(e, "BaseUnit"), Prefix(e), Double(e, "ScaleFactor"), Double(e, "Offset"), (string)e.Attribute("Name"), (string)e.Attribute("Symbol")));
        }

        /// <summary>
        /// The "R" format with the invariant culture writes a value that parses back to the same
        /// double under any locale, for example "0.1" and never "0,1".
        /// </summary>
        private static XAttribute Number(string name, double value) => new XAttribute(name, value.ToString("R", CultureInfo.InvariantCulture));

        /// <summary>
        /// A missing attribute gives a null string, which double.Parse rejects with an exception.
        /// </summary>
        private static double Double(XElement e, string name) => double.Parse((string)e.Attribute(name), CultureInfo.InvariantCulture);

        /// <summary>
        /// The enum values were written by name, and Enum.Parse here matches those names
        /// case-sensitively.
        /// </summary>
        private static eUnitBase Base(XElement e, string name) => (eUnitBase)Enum.Parse(typeof(eUnitBase), (string)e.Attribute(name));

        private static eUnitPrefix Prefix(XElement e) => (eUnitPrefix)Enum.Parse(typeof(eUnitPrefix), (string)e.Attribute("Prefix"));
    }
}
