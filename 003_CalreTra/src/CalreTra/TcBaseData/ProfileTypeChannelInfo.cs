using System.Xml.Serialization;

namespace CalreTra.TcBaseData
{
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class ProfileTypeChannelInfo {
        
        private int profileNoField;
        
        private int addInfoField;
        
        private bool addInfoFieldSpecified;
        
        private NameType[] displayNameField;
        
        private bool overwrittenByModuleField;
        
        private bool overwrittenByModuleFieldSpecified;
        
        /// <remarks/>
        public int ProfileNo
        {
            get
            {
                return this.profileNoField;
            }
            set
            {
                this.profileNoField = value;
            }
        }
        
        /// <remarks/>
        public int AddInfo
        {
            get
            {
                return this.addInfoField;
            }
            set
            {
                this.addInfoField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool AddInfoSpecified
        {
            get
            {
                return this.addInfoFieldSpecified;
            }
            set
            {
                this.addInfoFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("DisplayName")]
        public NameType[] DisplayName
        {
            get
            {
                return this.displayNameField;
            }
            set
            {
                this.displayNameField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool OverwrittenByModule
        {
            get
            {
                return this.overwrittenByModuleField;
            }
            set
            {
                this.overwrittenByModuleField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool OverwrittenByModuleSpecified
        {
            get
            {
                return this.overwrittenByModuleFieldSpecified;
            }
            set
            {
                this.overwrittenByModuleFieldSpecified = value;
            }
        }

        /// <remarks/>
        [XmlAttribute()]
        public int ChannelGroup { get; set; }

        /// <remarks/>
        [XmlIgnore()]
        public bool ChannelGroupSpecified { get; set; }
    }
}
