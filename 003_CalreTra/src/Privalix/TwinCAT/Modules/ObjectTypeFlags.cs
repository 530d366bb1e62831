using CalreTra.TcBaseData;
namespace Privalix.TwinCAT.Modules
{
    /// <summary>
    /// Represents an object type flag that consists of attributes and flags.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public partial class ObjectTypeFlags
    {
        /// <summary>
        /// Gets or sets the access.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(DataType="NMTOKEN")]
        public string Access { get; set; }

        /// <summary>
        /// Gets or sets the category.
        /// </summary>
        /// <remarks/>
        public ObjectTypeFlagsCategory Category { get; set; }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool CategorySpecified { get; set; }

        /// <summary>
        /// Gets or sets the PDO mapping.
        /// </summary>
        /// <remarks/>
        public ObjectTypeFlagsPdoMapping PdoMapping { get; set; }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PdoMappingSpecified { get; set; }

        /// <summary>
        /// Gets or sets the safety mapping.
        /// </summary>
        /// <remarks/>
        public ObjectTypeFlagsSafetyMapping SafetyMapping { get; set; }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool SafetyMappingSpecified { get; set; }

        /// <summary>
        /// Gets or sets the attribute.
        /// </summary>
        /// <remarks/>
        public string Attribute { get; set; }

        /// <summary>
        /// Gets or sets the transition.
        /// </summary>
        /// <remarks/>
        public ObjectTypeFlagsTransition Transition { get; set; }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool TransitionSpecified { get; set; }

        /// <summary>
        /// Gets or sets the SDO access flags.
        /// </summary>
        /// <remarks/>
        public ObjectTypeFlagsSdoAccess SdoAccess { get; set; }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool SdoAccessSpecified { get; set; }
    }
}
