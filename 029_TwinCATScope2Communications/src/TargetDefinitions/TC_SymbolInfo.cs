using System.Xml.Linq;

namespace TwinCAT.Scope2.Communications.TargetDefinitions
{
    /// <summary>
    /// Represents the symbol info.
    /// </summary>
    public class SymbolInfo
    {
        /// <summary>
        /// Creates the symbol info isntance.
        /// </summary>
        /// <param name="element">The xml structure to parse.</param>
        /// <param name="target">The link to source.</param>
        public SymbolInfo(XElement element, TargetDefinition_InputSource target)
        {
            this.Target = target;
            // Parsing is lenient. A missing Properties element gives an empty dictionary, and a
            // missing Name, Comment or BaseType gives "". Only a null element throws.
            this.Properties = new System.Collections.ObjectModel.ReadOnlyDictionary<string, string>(ParseProperties(element.Element("Properties")));
            this.Name = ParseString(element.Element("Name"));
            this.Comment = ParseString(element.Element("Comment"));
            this.ContextMask = ParseInt(element.Element("ContextMask"));
            this.BaseType = ParseString(element.Element("BaseType"));
        }

        #region parsing

        /// <summary>
        /// Entries that lack a Name or a Value are skipped. Names are matched case-sensitively, and
        /// a duplicate name keeps the last value.
        /// </summary>
        protected static System.Collections.Generic.Dictionary<string, string> ParseProperties(XElement propElement)
        {
            System.Collections.Generic.Dictionary<string, string> _properties = new System.Collections.Generic.Dictionary<string, string>();
            if (propElement != null)
            {
                foreach (XElement p in propElement.Elements("Property"))
                {
                    //<Property>
                    //  <Name>MachineDocumentLink</Name> 
                    //  <Value>{123BC99D-EE28-49B3-0CC5BC0C3FBD}</Value> 
                    //</Property>
                    XElement xnameElement = p.Element("Name");
                    XElement xvalueElement = p.Element("Value");
                    if (xnameElement != null
                        && xvalueElement != null)
                    {
                        _properties[xnameElement.Value] = xvalueElement.Value;
                    }
                }
            }
            return _properties;
        }

        protected static int ParseInt(XElement element)
        {
            if (element == null)
            {
                // A missing element and an unparsable value both give 0, which looks the same as
                // an explicit 0.
                return 0;
            }
            int i;
            if (int.TryParse(element.Value, out i))
            {
                return i;
            }
            return 0;
        }

        protected static string ParseString(XElement element)
        {
            // The result is never null. A missing element gives "".
            return element?.Value ?? string.Empty;
        }

        /// <summary>
        /// Special parse function for <see cref="uint"/>.
        /// </summary>
        /// <param name="element">The xml structure to parse.</param>
        /// <returns></returns>
        protected static uint ParseUint(XElement element)
        {
            if (element == null)
            {
                return 0;
            }
            uint ui;
            // Negative or oversized text fails TryParse and gives 0. For example, "-1" and
            // "4294967296" both become 0.
            if (uint.TryParse(element.Value, out ui))
            {
                return ui;
            }
            return 0;
        }
        #endregion

        /// <summary>
        /// The properties.
        /// </summary>
        public System.Collections.ObjectModel.ReadOnlyDictionary<string, string> Properties { get; }

        /// <summary>
        /// An alias name.
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// A comment to the symbol.
        /// </summary>
        public string Comment { get; }

        /// <summary>
        /// The iec context.
        /// </summary>
        public int ContextMask { get; }

        /// <summary>
        /// The base type name of the symbol.
        /// </summary>
        public string BaseType { get; }

        /// <summary>
        /// A link to the target.
        /// </summary>
        public TargetDefinition_InputSource Target { get; }
    }

    /// <summary>
    /// A input source providing historical values.
    /// </summary>
    public abstract class TargetDefinition_InputSourceHistorical : TargetDefinition_InputSource
    {
        #region Constructors

        /// <summary>
        /// Creates the TargetDefinition_InputSourceHistorical instance.
        /// </summary>
        /// <param name="xTargetInfo">The xml structur to parse.</param>
        public TargetDefinition_InputSourceHistorical(XElement xTargetInfo)
            : base(xTargetInfo)
        { }

        /// <summary>
        /// Creates the TargetDefinition_InputSourceHistorical instance.
        /// </summary>
        /// <param name="targetInfo">The xml structur to parse.</param>
        public TargetDefinition_InputSourceHistorical(string targetInfo)
            : base(targetInfo)
        { }

        /// <summary>
        /// Records starts as an empty container.
        /// </summary>
        public TargetDefinition_InputSourceHistorical()
            : base()
        { }
        #endregion

        #region Xml parsing
        protected override void Init(XElement xTargetInfo)
        {
            // The records come from the same element as the base content and are read after it.
            base.Init(xTargetInfo);
            this.Records.Parse(xTargetInfo);
        }
        #endregion

        /// <summary>
        /// A field initializer runs before the base constructor, so the container already exists if
        /// Init is called during construction.
        /// </summary>
        protected RecordsContainer _records = new RecordsContainer();

        /// <summary>
        /// The records.
        /// </summary>
        public RecordsContainer Records
        {
            get
            {
                return this._records;
            }
        }


        /// <summary>
        /// The container is replaced, not copied into, so the caller's instance becomes this
        /// source's records.
        /// </summary>
        public void UpdateRecords(RecordsContainer update)
        {
            if (this._records != update)
            {
                this._records = update;
            }
        }

        /// <summary>
        /// Compares with another target definition.
        /// </summary>
        /// <param name="compSource">The other target definition to compare.</param>
        /// <param name="settings">The settings which define which content is compared.</param>
        /// <returns></returns>
        public override bool Compare(TargetDefinition_InputSource compSource, TargetDefinitionContentSettings settings = TargetDefinitionContentSettings.Default)
        {
            TargetDefinition_InputSourceHistorical cHistSource = compSource as TargetDefinition_InputSourceHistorical;
            if (cHistSource == null)
            {
                return false;
            }
            if (!base.Compare(compSource, settings))
            {
                return false;
            }
            // The records count only when the IgnoreRecords flag is clear. The flag test also
            // works when the settings combine several flags.
            if ((settings & TargetDefinitionContentSettings.IgnoreRecords) != TargetDefinitionContentSettings.IgnoreRecords)
            {
                if (!this.Records.Compare(cHistSource.Records))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Writes the records to the xml structure.
        /// </summary>
        /// <param name="xTargetInfo"></param>
        /// <param name="content"></param>
        protected override void WriteSubContentTo(XElement xTargetInfo, TargetDefinitionContentSettings content = TargetDefinitionContentSettings.Default)
        {
            base.WriteSubContentTo(xTargetInfo, content);

            // The same flag decides whether the records are written.
            if ((content & TargetDefinitionContentSettings.IgnoreRecords) != TargetDefinitionContentSettings.IgnoreRecords)
            {
                this.Records.WriteTo(xTargetInfo);
            }
        }
    }
}
