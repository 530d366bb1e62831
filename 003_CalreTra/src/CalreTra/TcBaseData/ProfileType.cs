using System.Xml.Serialization;

namespace CalreTra.TcBaseData
{
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class ProfileType {
        
        private int profileNoField;
        
        private bool profileNoFieldSpecified;
        
        private int addInfoField;
        
        private bool addInfoFieldSpecified;
        
        private object[] itemsField;
        
        private object itemField;

        private object[] items1Field;

        private VendorSpecificType vendorSpecificField;

        private ProfileTypeScalingEntry[] scalingTableField;
        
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
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ProfileNoSpecified
        {
            get
            {
                return this.profileNoFieldSpecified;
            }
            set
            {
                this.profileNoFieldSpecified = value;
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
        [System.Xml.Serialization.XmlElementAttribute("ChannelCount", typeof(int))]
        [System.Xml.Serialization.XmlElementAttribute("ChannelInfo", typeof(ProfileTypeChannelInfo))]
        public object[] ChannelItems
        {
            get
            {
                return this.itemsField;
            }
            set
            {
                this.itemsField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Dictionary", typeof(DictionaryType))]
        [System.Xml.Serialization.XmlElementAttribute("DictionaryFile", typeof(string))]
        public object DictionaryItem
        {
            get
            {
                return this.itemField;
            }
            set
            {
                this.itemField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElement("DiagFile", typeof(string))]
        [System.Xml.Serialization.XmlElement("DiagMessages", typeof(DiagnosticsType))]
        public object[] DiagItems
        {
            get
            {
                return this.items1Field;
            }
            set
            {
                this.items1Field = value;
            }
        }

        /// <remarks/>
        public VendorSpecificType VendorSpecific
        {
            get
            {
                return this.vendorSpecificField;
            }
            set
            {
                this.vendorSpecificField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute("ScalingEntry", IsNullable=false)]
        public ProfileTypeScalingEntry[] ScalingTable
        {
            get
            {
                return this.scalingTableField;
            }
            set
            {
                this.scalingTableField = value;
            }
        }
    }
}
