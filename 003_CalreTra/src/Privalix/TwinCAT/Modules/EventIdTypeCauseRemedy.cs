namespace Privalix.TwinCAT.Modules
{
    /// <summary>
    /// Represents a cause remedy.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public partial class EventIdTypeCauseRemedy
    {
        /// <summary>
        /// Gets or sets the cause.
        /// </summary>
        /// <remarks/>
        public LangTextType Cause { get; set; }

        /// <summary>
        /// Gets or sets the remedy.
        /// </summary>
        /// <remarks/>
        public LangTextType Remedy { get; set; }

        /// <summary>
        /// Gets or sets the index.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Idx { get; set; }
    }
}
