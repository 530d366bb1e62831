using CalreTra.TcBaseData;
namespace Privalix.TwinCAT.Modules
{
    /// <summary>
    /// Represents a event id.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class EventIdType
    {
        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        public EventIdTypeName Name { get; set; }

        /// <summary>
        /// Gets or sets the display name.
        /// </summary>
        public LangTextType DisplayName { get; set; }

        /// <summary>
        /// Gets or sets a description text.
        /// </summary>
        public LangTextType DescriptionText { get; set; }

        /// <summary>
        /// Gets or sets the description URL.
        /// </summary>
        public LangTextType DescriptionUrl { get; set; }

        /// <summary>
        /// Gets or sets the severity of the event.
        /// </summary>
        public SeverityType Severity { get; set; }

        /// <summary>
        /// Gets or sets if the severity is specified.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool SeveritySpecified { get; set; }

        /// <summary>
        /// Gets or sets a cause remedy.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("CauseRemedy")]
        public EventIdTypeCauseRemedy[] CauseRemedy { get; set; }

        /// <summary>
        /// Gets or sets a comment.
        /// </summary>
        public LangTextType Comment { get; set; }

        /// <summary>
        /// Gets or sets properties.
        /// </summary>
        [System.Xml.Serialization.XmlArrayItemAttribute("Property", IsNullable=false)]
        public PropertyType[] Properties { get; set; }

        /// <summary>
        /// Gets or sets other XML elements.
        /// </summary>
        public EventIdTypeXml Xml { get; set; }
    }
}
