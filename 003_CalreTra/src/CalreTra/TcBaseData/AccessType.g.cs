namespace CalreTra.TcBaseData {
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class AccessType {
        
        private AccessTypeReadRestrictions readRestrictionsField;

        private bool readRestrictionsFieldSpecified;

        private AccessTypeWriteRestrictions writeRestrictionsField;

        private bool writeRestrictionsFieldSpecified;

        private string valueField;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public AccessTypeReadRestrictions ReadRestrictions {
            get {
                return this.readRestrictionsField;
            }
            set {
                this.readRestrictionsField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ReadRestrictionsSpecified {
            get {
                return this.readRestrictionsFieldSpecified;
            }
            set {
                this.readRestrictionsFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public AccessTypeWriteRestrictions WriteRestrictions {
            get {
                return this.writeRestrictionsField;
            }
            set {
                this.writeRestrictionsField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool WriteRestrictionsSpecified {
            get {
                return this.writeRestrictionsFieldSpecified;
            }
            set {
                this.writeRestrictionsFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlTextAttribute(DataType="NMTOKEN")]
        public string Value {
            get {
                return this.valueField;
            }
            set {
                this.valueField = value;
            }
        }

        public AccessType Clone()
        {
            return (AccessType)MemberwiseClone();
        }
    }
}
