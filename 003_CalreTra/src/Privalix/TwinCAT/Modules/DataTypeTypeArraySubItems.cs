namespace Privalix.TwinCAT.Modules
{
    /// <summary>
    /// Represents array sub items.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public partial class DataTypeTypeArraySubItems
    {
        /// <summary>
        /// Gets or sets the LBound element. This is the index of the first item within the array.
        /// </summary>
        /// <remarks/>
        public int LBound { get; set; }

        /// <summary>
        /// Gets or sets if the LBound is specified.
        /// </summary>
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool LBoundSpecified { get; set; }

        /// <summary>
        /// Gets or sets items that are not described.
        /// </summary>
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("ItemCategory", typeof(string))]
        [System.Xml.Serialization.XmlElementAttribute("ItemType", typeof(TypeType))]
        public object[] Items { get; set; }

        /// <summary>
        /// Gets or sets the sub items of the array.
        /// </summary>
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("SubItem")]
        public DataTypeTypeArraySubItemsSubItem[] SubItem { get; set; }

        /// <summary>
        /// Gets or sets the minimum value of the index.
        /// </summary>
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(DataType="integer")]
        public string Min { get; set; }

        /// <summary>
        /// Gets or sets the maximum value of the index.
        /// </summary>
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(DataType="integer")]
        public string Max { get; set; }

        /// <summary>
        /// Gets or sets if the Max is unbounded.
        /// </summary>
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool MaxUnbounded { get; set; }

        /// <summary>
        /// Gets or sets if the MaxUnbounded is specified.
        /// </summary>
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool MaxUnboundedSpecified { get; set; }
    }
}
