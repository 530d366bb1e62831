using System;
using System.Globalization;
using System.IO;
using System.Linq;
using TwinCAT.Scope2.Communications;
using TwinCAT.Scope2.Tools.Dialogs.UnitDictionaryEditor;
using TwinCAT.TargetBrowser.Utilities.Units;

namespace Examples.Scope
{
    /// <summary>
    /// The unit dictionary editor: loads the user's unit dictionary file when there is one, adds
    /// and removes source units (terminal types, with "[...]" their configurations),
    /// transformations and user units, prints what the editor's three tabs list, saves the file
    /// and loads it again. The tabs' add and delete buttons answer with WPF message boxes
    /// (Windows only), so the verb makes the dictionary calls that the buttons make.
    /// </summary>
    public class ToolsUnitDictionaryVerb : IVerb
    {
        public string Name => "unitdict";
        public string Usage => "<settings.xml> <step>...  (source:<base>:<prefix>:<factor>:<offset>:<name>, trans:<source>:<target>:<factor>:<name>, "
            + "user:<base>:<prefix>:<factor>:<offset>:<name>:<symbol>, -source:<name>, -trans:<name>, -user:<name>)";

        public int Run(string[] args)
        {
            // The one dictionary that is changed, saved and reloaded here. If the file does not
            // exist yet, it is created at save.
            UnitDictionary dictionary = UnitDictionary.Instance;
            if (File.Exists(args[0]))
                using (var reader = new StreamReader(args[0]))
                    dictionary.Deserialize(reader);
            foreach (string step in args.Skip(1))
            {
                // Fields are split on ':', so names and values cannot contain it. Too few fields
                // throw IndexOutOfRangeException.
                string[] f = step.Split(':');
                // An unknown step kind is skipped without notice.
                switch (f[0])
                {
                    case "source":
                        dictionary.SourceDict.Add(new Unit(Base(f[1]), Prefix(f[2]), Number(f[3]), Number(f[4]), f[5]));
                        break;
                    case "trans":
                        dictionary.TransDict.Add(new UnitTransformation(Base(f[1]), Base(f[2]), Number(f[3]), f[4]));
                        break;
                    case "user":
                        dictionary.UserDict.Add(new DerivedUnit(Base(f[1]), Prefix(f[2]), Number(f[3]), Number(f[4]), f[5], f[6]));
                        break;
                    case "-source":
                        // ToList first, because removing from the collection while enumerating it
                        // would throw. Source units match on NameExtension, the others on Name.
                        dictionary.SourceDict.Where(u => u.NameExtension == f[1]).ToList().ForEach(u => dictionary.SourceDict.Remove(u));
                        break;
                    case "-trans":
                        dictionary.TransDict.Where(t => t.Name == f[1]).ToList().ForEach(t => dictionary.TransDict.Remove(t));
                        break;
                    case "-user":
                        dictionary.UserDict.Where(d => d.Name == f[1]).ToList().ForEach(d => dictionary.UserDict.Remove(d));
                        break;
                }
            }
            // The listing is taken before saving and compared with the listing after reloading, to
            // check that the file round-trips.
            string shown = Print();
            using (var writer = new StreamWriter(args[0]))
                dictionary.Serialize(writer);
            using (var reader = new StreamReader(args[0]))
                dictionary.Deserialize(reader);
            // Print(false) only builds the text, so the listing is not printed twice.
            Console.WriteLine("saved to " + args[0] + " and loaded again: the tabs list " + (Print(false) == shown ? "the same" : "OTHER ENTRIES"));
            return 0;
        }

        /// <summary>What the source unit, transformation and user unit tabs list.</summary>
        private static string Print(bool write = true)
        {
            // Fresh view models on each call, so nothing carries over from an earlier listing.
            var source = new SourceUnitsEditorViewModel();
            var transformations = new TransformationEditorViewModel();
            var userUnits = new UserUnitEditorViewModel();
            string text = "source units (terminal types):\n" + string.Concat(source.TerminalList.Select(t => "  " + t.TerminalType.NameExtension + ": " + t.TerminalType.ReturnText
                    + string.Concat(t.TerminalPresentations.Select(p => "\n    " + p.NameExtension + ": " + p.ReturnText)) + "\n"))
                + "transformations: " + string.Join(", ", transformations.TransformationListEnum.Select(t => t.ValueTransformationString)) + "\n"
                + "user units: " + string.Join(", ", userUnits.UserUnitListEnum.Select(u => u.ValueUserUnitString)) + "\n";
            if (write)
                Console.Write(text);
            return text;
        }

        /// <summary>
        /// Enum.Parse is case-sensitive and also accepts a numeric value.
        /// </summary>
        private static eUnitBase Base(string name) => (eUnitBase)Enum.Parse(typeof(eUnitBase), name);

        private static eUnitPrefix Prefix(string name) => (eUnitPrefix)Enum.Parse(typeof(eUnitPrefix), name);

        /// <summary>
        /// Numbers use '.' as the decimal mark, whatever the machine's culture.
        /// </summary>
        private static double Number(string text) => double.Parse(text, CultureInfo.InvariantCulture);
    }
}
