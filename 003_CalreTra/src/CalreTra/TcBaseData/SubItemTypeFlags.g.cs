namespace CalreTra.TcBaseData {
    using System.Xml.Serialization;
    
    /// <remarks/>
    [System.Serializable()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    public class SubItemTypeFlags {
        
        private AccessType accessField;
        
        private FlagsCategory categoryField;
        
        private bool categoryFieldSpecified;
        
        private FlagsPdoMapping pdoMappingField;
        
        private bool pdoMappingFieldSpecified;
        
        private FlagsSafetyMapping safetyMappingField;
        
        private bool safetyMappingFieldSpecified;
        
        private string attributeField;
        
        private int backupField;
        
        private bool backupFieldSpecified;
        
        private int settingField;
        
        private bool settingFieldSpecified;
        /// <remarks/>
        public AccessType Access {
            get {
                return this.accessField;
            }
            set {
                this.accessField = value;
            }
        }
        
        /// <remarks/>
        public FlagsCategory Category {
            get {
                return this.categoryField;
            }
            set {
                this.categoryField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool CategorySpecified {
            get {
                return this.categoryFieldSpecified;
            }
            set {
                this.categoryFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        public FlagsPdoMapping PdoMapping {
            get {
                return this.pdoMappingField;
            }
            set {
                this.pdoMappingField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PdoMappingSpecified {
            get {
                return this.pdoMappingFieldSpecified;
            }
            set {
                this.pdoMappingFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        public FlagsSafetyMapping SafetyMapping {
            get {
                return this.safetyMappingField;
            }
            set {
                this.safetyMappingField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool SafetyMappingSpecified {
            get {
                return this.safetyMappingFieldSpecified;
            }
            set {
                this.safetyMappingFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        public string Attribute {
            get {
                return this.attributeField;
            }
            set {
                this.attributeField = value;
            }
        }
        
        /// <remarks/>
        public int Backup {
            get {
                return this.backupField;
            }
            set {
                this.backupField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool BackupSpecified {
            get {
                return this.backupFieldSpecified;
            }
            set {
                this.backupFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        public int Setting {
            get {
                return this.settingField;
            }
            set {
                this.settingField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool SettingSpecified {
            get {
                return this.settingFieldSpecified;
            }
            set {
                this.settingFieldSpecified = value;
            }
        }

        public virtual SubItemTypeFlags Clone()
        {
            return (SubItemTypeFlags)MemberwiseClone();
        }
    }
}
