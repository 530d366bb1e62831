using System;
using System.Linq;
using System.Xml.Linq;
using TwinCAT.Analytics.Engine;

namespace Examples.Analytics
{
    /// <summary>
    /// Saves a network's configuration and loads it into a new engine. Without an input file the
    /// network of 'network' is built, its value input of type T_Temperature (an alias of LREAL,
    /// which sets the module's data type parameter) and the module's Gain set online to 7; with one,
    /// that configuration (e.g. of an older runtime) is loaded first. Prints the string and array
    /// symbols of the saved file as the engine completed them.
    /// </summary>
    public class ConfigVerb : IVerb
    {
        public string Name => "config";
        public string Usage => "<workdir> <out.xml> [config to load]";

        public int Run(string[] args)
        {
            using (var engine = new Engine(args[0]))
            {
                engine.ProjectMessage += (s, e) => Console.WriteLine("  message: " + e.Message);
                if (args.Length > 2)
                    engine.LoadConfig(args[2]);
                else
                {
                    var function = NetworkVerb.Build(engine, "PassThrough", 1000000, "T_Temperature");
                    function.SubMember.OfType<ModuleParameter>().First(p => p.SymbolShortName == "Gain").WriteValue("7");
                }
                engine.SaveConfig(args[1]);
                Print(engine, "saved");
            }
            foreach (var symbol in XElement.Load(args[1]).Descendants("Symbol").Where(s => s.Descendants("Property")
                .Any(p => (string)p.Element("Name") == "WBC_Category" && ((string)p.Element("Value") == "String" || (string)p.Element("Value") == "Array"))))
                Console.WriteLine("  symbol {0}: {1} {2}, display name '{3}', {4}", (string)symbol.Element("Name"), (string)symbol.Element("BaseType"),
                    (string)symbol.Element("BaseType").Attribute("GUID"), (string)symbol.Element("DisplayName"),
                    string.Join(", ", symbol.Descendants("Property").Select(p => (string)p.Element("Name") + "=" + (string)p.Element("Value"))));
            using (var engine = new Engine(args[0]))
            {
                engine.ProjectMessage += (s, e) => Console.WriteLine("  message: " + e.Message);
                engine.LoadConfig(args[1]);
                Print(engine, "loaded");
            }
            return 0;
        }

        private static void Print(Engine engine, string when)
        {
            Console.WriteLine("{0}: {1}", when, string.Join(", ", engine.SubMember.Select(m => m.Title)));
            foreach (var p in engine.Functions.SelectMany(f => f.SubMember.OfType<ModuleParameter>()))
                Console.WriteLine("  {0} init {1}", p.SymbolName, p.ReadInitValue());
        }
    }
}
