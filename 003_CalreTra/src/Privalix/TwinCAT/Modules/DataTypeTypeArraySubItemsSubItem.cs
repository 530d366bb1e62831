namespace Privalix.TwinCAT.Modules
{
    /// <summary>
    /// Represents an sub item of an array.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public partial class DataTypeTypeArraySubItemsSubItem : TypeType
    {
        /// <summary>
        /// Gets or sets if the item is fixed.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool FixedItem { get; set; }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool FixedItemSpecified { get; set; }
    }
}
