namespace Privalix.TwinCAT.Modules
{
    /// <summary>
    /// Represents an extended type.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public partial class DataTypeTypeExtendsType
    {
        /// <summary>
        /// Gets or sets the GUID.
        /// </summary>
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string GUID { get; set; }

        /// <summary>
        /// Gets or sets the namespace.
        /// </summary>
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Namespace { get; set; }

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        [System.Xml.Serialization.XmlTextAttribute()]
        public string Value { get; set; }
    }
}
