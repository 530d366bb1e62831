/*
 * Reads and writes a scope target as a "TargetInfo" XML element holding a numeric id, four
 * optional text fields and a collection of context cycle times. The XElement and string
 * constructors both run Init to fill these values. WriteTo writes them back in a fixed order: the
 * id attribute, the subclass's main content, any sub content, the text elements, then the cycle
 * times. A TargetDefinitionContentSettings flag value chooses which parts are written and which
 * are compared. The == operator compares with the Default settings, while Equals uses All.
 */
using System;
using System.Xml.Linq;

namespace TwinCAT.Scope2.Communications.TargetDefinitions {
    public abstract class TargetDefinition_InputSource:TargetDefinition {
        public abstract SymbolInfo CreateSymbolInfo(XElement symbolElement);
        public abstract XElement WriteMainContent();
        /// <summary>
        /// Built before any constructor body runs, so Init can call Parse on it directly.
        /// </summary>
        public virtual ContextCycleTimeCollection ContextCycleTimes { get; } = new ContextCycleTimeCollection();
        public TargetDefinition_InputSource(XElement xTargetInfo):base() {
            Init(xTargetInfo);
        }
        public TargetDefinition_InputSource(string targetInfo):base() {
            // Any exception, from XML parsing or from Init, becomes the same FormatException, and
            // the original exception is not kept as its inner exception.
            try {
                var xTargetInfo = XElement.Parse(targetInfo);
                Init(xTargetInfo);
            } catch {
                throw new FormatException("The input source string could not be parsed to XML.");
            }
        }
        public TargetDefinition_InputSource():base() {}
        /// <summary>
        /// Called from the base constructors, so a subclass override runs before the subclass's own
        /// constructor body. A child element that is absent leaves its property null.
        /// </summary>
        protected virtual void Init(XElement xTargetInfo) {
            TargetId = ParseTargetId(xTargetInfo);
            ContextCycleTimes.Parse(xTargetInfo);
            Position = xTargetInfo.Element("Position")?.Value;
            SystemAlias = xTargetInfo.Element("SystemAlias")?.Value;
            Customer = xTargetInfo.Element("Customer")?.Value;
            Description = xTargetInfo.Element("Description")?.Value;
        }
        private int ParseTargetId(XElement element) {
            // A missing attribute falls back to "0". An unparsable value such as TargetId="abc"
            // also yields 0, so both cases read as target 0.
            if (int.TryParse(element.Attribute("TargetId")?.Value??"0", out int id)) {
                return id;
            }
            return 0;
        }
        public int TargetId { get; set; }
        public string Position { get; set; }
        public string Description { get; set; }
        public string Customer { get; set; }
        public string SystemAlias { get; set; }
        public static bool operator ==(TargetDefinition_InputSource td1, TargetDefinition_InputSource td2) {
            // Casting to object makes these null checks reference checks instead of recursive
            // calls into this operator.
            if ((object)td1 == null)
                return (object)td2 == null;
            if ((object)td2 == null)
                return false;
            return td1.Compare(td2, TargetDefinitionContentSettings.Default);
        }
        public static bool operator !=(TargetDefinition_InputSource td1, TargetDefinition_InputSource td2) {
            return !(td1 == td2);
        }
        public string ToString(TargetDefinitionContentSettings content) {
            return WriteXElement(content).ToString();
        }
        public override string ToString() {
            return ToString(TargetDefinitionContentSettings.All);
        }
        /// <summary>
        /// Uses All rather than Default, so the result can differ from == on the same pair.
        /// </summary>
        public override bool Equals(object obj) {
            var source = obj as TargetDefinition_InputSource;
            if (source == null)
                return false;
            return Compare(source, TargetDefinitionContentSettings.All);
        }
        /// <summary>
        /// A constant hash is consistent with Equals under any settings, but every instance falls
        /// into the same hash bucket.
        /// </summary>
        public override int GetHashCode() {
            return 0;
        }
        /// <summary>
        /// Each flag that is set enables one check, and the first mismatch returns false. Text is
        /// compared case-sensitively, and two nulls count as equal. Cycle times are compared unless
        /// IgnoreContexts is set.
        /// </summary>
        public virtual bool Compare(TargetDefinition_InputSource compSource, TargetDefinitionContentSettings settings = TargetDefinitionContentSettings.Default) {
            if (compSource == null)
                return false;
            if (((settings& TargetDefinitionContentSettings.IncludeTargetId)==TargetDefinitionContentSettings.IncludeTargetId)&& (TargetId!=compSource.TargetId))
                return false;
            if (((settings&TargetDefinitionContentSettings.IncludePosition)==TargetDefinitionContentSettings.IncludePosition)&& (string.Compare(Position, compSource.Position, false)!=0))
                return false;
            if (((settings&TargetDefinitionContentSettings.IncludeDescription)==TargetDefinitionContentSettings.IncludeDescription)&& (string.Compare(Description, compSource.Description, false)!=0))
                return false;
            if (((settings&TargetDefinitionContentSettings.IncludeCustomer)==TargetDefinitionContentSettings.IncludeCustomer)&& (string.Compare(Customer, compSource.Customer, false)!=0))
                return false;
            if (((settings&TargetDefinitionContentSettings.IncludeSystemAlias)==TargetDefinitionContentSettings.IncludeSystemAlias)&& (string.Compare(SystemAlias, compSource.SystemAlias, false)!=0))
                return false;
            if ((settings & TargetDefinitionContentSettings.IgnoreContexts)!= TargetDefinitionContentSettings.IgnoreContexts) {
                if (!ContextCycleTimes.Equals(compSource.ContextCycleTimes))
                    return false;
            }
            return true;
        }
        public XElement WriteXElement(TargetDefinitionContentSettings content = TargetDefinitionContentSettings.Default) {
            var xTargetInfo = new XElement("TargetInfo");
            WriteTo(xTargetInfo, content);
            return xTargetInfo;
        }
        /// <summary>
        /// Empty or null text fields are never written. So a Position of "" reads back as null,
        /// which string.Compare does not treat as equal to "".
        /// </summary>
        public virtual void WriteTo(XElement xTargetInfo, TargetDefinitionContentSettings content = TargetDefinitionContentSettings.Default) {
            if (xTargetInfo == null) {
                throw new ArgumentNullException("Given xElement 'xTargetInfo' can not be null");
            }
            if ((content& TargetDefinitionContentSettings.IncludeTargetId)==TargetDefinitionContentSettings.IncludeTargetId){
                xTargetInfo.SetAttributeValue("TargetId", TargetId);
            }
            // The main content is written before sub content and the optional elements, so
            // subclasses control what comes directly after the TargetId attribute.
            WriteMainContentTo(xTargetInfo);
            WriteSubContentTo(xTargetInfo, content);
            if (!string.IsNullOrEmpty(Position)&&
                ((content& TargetDefinitionContentSettings.IncludePosition)==TargetDefinitionContentSettings.IncludePosition)){
                xTargetInfo.Add(new XElement("Position", Position));
            }
            if (!string.IsNullOrEmpty(Description) &&
                ((content & TargetDefinitionContentSettings.IncludeDescription) == TargetDefinitionContentSettings.IncludeDescription)) {
                xTargetInfo.Add(new XElement("Description", Description));
            }
            if (!string.IsNullOrEmpty(Customer) &&
                ((content & TargetDefinitionContentSettings.IncludeCustomer) == TargetDefinitionContentSettings.IncludeCustomer)) {
                xTargetInfo.Add(new XElement("Customer", Customer));
            }
            if (!string.IsNullOrEmpty(SystemAlias) &&
                ((content & TargetDefinitionContentSettings.IncludeSystemAlias) == TargetDefinitionContentSettings.IncludeSystemAlias)) {
                xTargetInfo.Add(new XElement("SystemAlias", SystemAlias));
            }
            // IgnoreContexts works the opposite way from the other flags: setting it leaves the
            // cycle times out.
            if ((content & TargetDefinitionContentSettings.IgnoreContexts)!=TargetDefinitionContentSettings.IgnoreContexts) {
                ContextCycleTimes.WriteTo(xTargetInfo);
            }
        }
        protected virtual void WriteMainContentTo(XElement xTargetInfo) {
            // Adds whatever the abstract WriteMainContent returns as a child element. XElement.Add
            // ignores a null result.
            xTargetInfo.Add(WriteMainContent());
        }
        /// <summary>
        /// An empty hook that subclasses can override to add elements between the main content and
        /// Position.
        /// </summary>
        protected virtual void WriteSubContentTo(XElement xTargetInfo, TargetDefinitionContentSettings content = TargetDefinitionContentSettings.Default) {
        }
    }
}
