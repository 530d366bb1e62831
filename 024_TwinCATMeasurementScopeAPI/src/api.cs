/*
 * Models the symbols of a target-browser XML export. SymbolInfo binds a name to a type and a
 * target definition, works out a cycle time, and builds its sub-symbols lazily: struct members
 * become "Name.member" and array elements become "Name[index]". The children inherit the target,
 * context and cycle time. SymbolInfoCollection wraps a list and searches it depth-first,
 * optionally into sub-symbols, by exact name, dotted suffix or raw suffix. TargetBrowserExportInfo
 * parses the whole XML into targets, then data types, then symbols. The targets must come first
 * because symbol parsing looks them up.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using TwinCAT.Measurement.Scope.API.Model;
using TwinCAT.Scope2.Communications.TargetDefinitions;
using TwinCAT.Scope2.Tools;

namespace TwinCAT.Measurement.Scope.API
{
    public class SymbolInfo
    {
        private readonly TypeInfoCollection types;
        private SymbolInfoCollection _SubSymbols;

        /// <summary>
        /// This constructor leaves Context and CycleTime at 0.
        /// </summary>
        public SymbolInfo(string Name, TypeInfo TypeInfo, TargetDefinition_InputSource TargetDefinition, TypeInfoCollection types)
        {
            this.Name = Name;
            this.TypeInfo = TypeInfo;
            this.TargetDefinition = TargetDefinition;
            this.types = types;
        }

        /// <summary>
        /// Used for child symbols: the cycle time is passed in instead of being looked up again.
        /// </summary>
        public SymbolInfo(string Name, TypeInfo TypeInfo, TargetDefinition_InputSource TargetDefinition, TypeInfoCollection types, int context, long cycleTime)
        {
            this.Name = Name;
            this.TypeInfo = TypeInfo;
            this.TargetDefinition = TargetDefinition;
            this.types = types;
            this.Context = context;
            CycleTime = cycleTime;
        }

        public SymbolInfo(XElement symbol, TargetDefinitionCollection targets, TypeInfoCollection types)
        {
            // A missing or non-numeric TargetId falls back to target 0, and a missing or
            // non-numeric Context leaves Context at 0.
            var targetId = symbol.Attribute("TargetId");
            var targetIdPrase = 0;
            if (targetId != null && int.TryParse(targetId.Value, out int result))
            {
                targetIdPrase = result;
            }
            var baseType = symbol.Element("BaseType")?.Value ?? "";
            Name = symbol.Element("Name")?.Value ?? "";
            TypeInfo = types[baseType];
            TargetDefinition = targets[targetIdPrase];
            this.types = types;
            var contextPrase = symbol.Element("Context");
            if(contextPrase != null && int.TryParse(contextPrase.Value, out int result2))
            {
                Context = result2;
            }
            // This must run last because it reads TargetDefinition and Context, which are assigned
            // above.
            FindCycleTime();
        }

        public string Name { get; }
        public TypeInfo TypeInfo { get; }
        public TargetDefinition_InputSource TargetDefinition { get; }
        public int Context { get; }

        public long CycleTime { get; private set; }

        public SymbolInfoCollection SubSymbols
        {
            get
            {
                // The list is built on first access and cached, so each level is expanded only
                // when asked for and only once.
                if (_SubSymbols == null)
                {
                    _SubSymbols = new SymbolInfoCollection(CreateSubSymbolList());
                }
                return _SubSymbols;
            }
        }

        private List<SymbolInfo> CreateSubSymbolList()
        {
            if (TypeInfo.Category == TwinCAT.TargetBrowser.Definition.DataTypeCategory.Struct)
            {
                // For example, struct symbol "Main.st" with member "a" gets a child "Main.st.a"
                // whose type is looked up by the member's Type.
                return TypeInfo.SubTypes.Select(subtype => new SymbolInfo(Name + "." + subtype.Name, types[subtype.Type], TargetDefinition, types, Context, CycleTime)).ToList();
            }
            else if (TypeInfo.Category == TwinCAT.TargetBrowser.Definition.DataTypeCategory.Array)
            {
                // Every array element gets the array's BaseType and the parent's name with the
                // index text in brackets. Categories other than struct and array have no children.
                return TypeInfo.MultiDimensionalArrayIndicees.Select(index => new SymbolInfo(Name + "[" + index + "]", types[TypeInfo.BaseType], TargetDefinition, types, Context, CycleTime)).ToList();
            }
            return new List<SymbolInfo>();
        }

        private void FindCycleTime()
        {
            // The IoT file, MQTT and database sources carry their own CycleTime. Any other target
            // uses the ContextCycleTimes entry whose Context matches; if there is none, for
            // example Context 2 with entries only for 0 and 1, it uses the first entry.
            switch (TargetDefinition)
            {
                case TargetDefinition_IotFileInputSource simpleIotTargetDefinition:
                    CycleTime = (long)simpleIotTargetDefinition.CycleTime;
                    break;

                case TargetDefinition_MqttInputSource mqttIotTargetDefinition:
                    CycleTime = (long)mqttIotTargetDefinition.CycleTime;
                    break;

                case TargetDefinition_DbInputSource dbInputSource:
                    CycleTime = (long)dbInputSource.CycleTime;
                    break;

                default:
                    CycleTime = (long)(TargetDefinition.ContextCycleTimes.FirstOrDefault(x => x.Context == Context)?.CycleTime ?? TargetDefinition.ContextCycleTimes.First().CycleTime);
                    break;
            }
        }

        public string ShortName() => StringWorker.TrimToPattern(Name, ".", 1);
    }

    public class SymbolInfoCollection : System.Collections.Generic.IEnumerable<SymbolInfo>
    {
        private List<SymbolInfo> _SymbolInfos;

        public SymbolInfoCollection(List<SymbolInfo> SymbolInfos)
        {
            _SymbolInfos = SymbolInfos;
        }

        public SymbolInfoCollection(XElement symbols, TargetDefinitionCollection targets, TypeInfoCollection types)
        {
            _SymbolInfos = new List<SymbolInfo>();

            foreach (XElement symbol in symbols.Elements("Symbol"))
            {
                _SymbolInfos.Add(new SymbolInfo(symbol, targets, types));
            }
        }

        public SymbolInfo this[int index]
        {
            get
            {
                return _SymbolInfos[index];
            }
        }

        public int Count
        {
            get
            {
                return _SymbolInfos.Count;
            }
        }

        public System.Collections.Generic.IEnumerator<SymbolInfo> GetEnumerator()
        {
            return _SymbolInfos.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Each item is tested before its sub-symbols, so a parent match wins over a child match.
        /// Recursion forces SubSymbols to be built. A null predicate returns the first top-level
        /// item without descending.
        /// </summary>
        public SymbolInfo FirstOrDefault(Func<SymbolInfo, bool> Func = null, bool Recursive = false)
        {
            if (Func == null) return _SymbolInfos.FirstOrDefault();
            foreach (var item in _SymbolInfos)
            {
                if (Func(item))
                {
                    return item;
                }
                if (Recursive)
                {
                    var value = item.SubSymbols.FirstOrDefault(Func, true);
                    if (value != null) return value;
                }
            }
            return null;
        }

        public SymbolInfo FindMatchingSymbolEnd(string Ending, bool Recursive = true, Func<SymbolInfo, bool> AdditionalCondition = null)
        {
           // Matching uses a plain suffix test, so "Speed" also matches "Main.MaxSpeed". Recursion
           // is on by default here, unlike in FirstOrDefault.
           return FirstOrDefault(x => MatchEnding(x, Ending, AdditionalCondition), Recursive);
        }

        private bool MatchEnding(SymbolInfo info, string Ending, Func<SymbolInfo, bool> AdditionalCondition = null)
        {
            // The extra condition is checked first, and a failure rejects the symbol before any
            // name test.
            if (AdditionalCondition != null && !AdditionalCondition(info)) return false;
            return info.Name.EndsWith(Ending);
        }

        public SymbolInfo FindMatchingSymbolName(string SymbolName, bool Recursive = true, Func<SymbolInfo, bool> AdditionalCondition = null)
        {
            return FirstOrDefault(x => MatchSymbolName(x, SymbolName, AdditionalCondition), Recursive);
        }

        private bool MatchSymbolName(SymbolInfo info, string Ending, Func<SymbolInfo, bool> AdditionalCondition = null)
        {
            if (AdditionalCondition != null && !AdditionalCondition(info)) return false;
            // Matches the whole name, or a suffix that starts at a dot boundary. So "Speed"
            // matches "Main.Speed" but not "Main.MaxSpeed".
            if (info.Name == Ending)
            {
                return true;
            }
            return info.Name.EndsWith("." + Ending);
        }
    }

    public class TargetBrowserExportInfo
    {
        public TargetBrowserExportInfo(string xmlString)
        {
            // XDocument.Parse throws on malformed XML, so no partial object is produced.
            var element = XDocument.Parse(xmlString).Root;

            TargetInfos = new TargetDefinitionCollection(element);
            DataTypes = new TypeInfoCollection(element.Element("DataTypes"));
            // A missing Symbols element gives an empty list, which is exposed as a read-only
            // wrapper.
            SymbolInfos = ParseSymbolInfos(element.Element("Symbols")).AsReadOnly();
        }

        /// <summary>
        /// These are the SymbolInfo type from the Scope2 target definitions and are created by each
        /// target definition, not by the SymbolInfo class above.
        /// </summary>
        private List<TwinCAT.Scope2.Communications.TargetDefinitions.SymbolInfo> ParseSymbolInfos(XElement Symbols)
        {
            List<TwinCAT.Scope2.Communications.TargetDefinitions.SymbolInfo> result = new List<TwinCAT.Scope2.Communications.TargetDefinitions.SymbolInfo>();
            if (Symbols != null)
            {
                foreach (var symbol in Symbols.Elements("Symbol"))
                {
                    var targetId = symbol.Attribute("TargetId");
                    // A symbol without a numeric TargetId, or with an id not in TargetInfos, is
                    // skipped. This differs from the SymbolInfo constructor, which falls back to
                    // target 0.
                    if(targetId != null && int.TryParse(targetId.Value, out int intTargetId))
                    {
                        if (TargetInfos.TryGetValue(intTargetId, out TargetDefinition_InputSource targetDefinition))
                        {
                            result.Add(targetDefinition.CreateSymbolInfo(symbol));
                        }
                    }
                }
            }
            return result;
        }

        public TargetDefinitionCollection TargetInfos { get; }
        public TypeInfoCollection DataTypes { get; }

        public System.Collections.Generic.IReadOnlyCollection<TwinCAT.Scope2.Communications.TargetDefinitions.SymbolInfo> SymbolInfos { get; }
    }
}
