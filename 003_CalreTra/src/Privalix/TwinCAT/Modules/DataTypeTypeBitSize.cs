namespace Privalix.TwinCAT.Modules
{
    /// <summary>
    /// Represents a type container for the BitSize element.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public partial class DataTypeTypeBitSize
    {
        /// <summary>
        /// Gets or sets the X64 BitSize attribute.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public long X64 { get; set; }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool X64Specified { get; set; }

        /// <summary>
        /// Gets or sets the value of the BitSize element.
        /// </summary>
        [System.Xml.Serialization.XmlTextAttribute()]
        public long Value { get; set; }
    }
}
