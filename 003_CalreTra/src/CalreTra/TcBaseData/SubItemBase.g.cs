namespace CalreTra.TcBaseData {
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class SubItemBaseType {
                
        /// <remarks/>
        public string Name {
            get;
            set;
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("DisplayName")]
        public NameType[] DisplayName {
            get;
            set;
        }
        
        /// <remarks/>
        public string Type {
            get;
            set;
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Comment")]
        public NameType[] Comment {
            get;
            set;
        }
        
        /// <remarks/>
        public int BitSize {
            get;
            set;
        }
        
        /// <remarks/>
        public int BitOffs {
            get;
            set;
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Property")]
        public PropertyType[] Property {
            get;
            set;
        }

        /// <remarks/>
        public SubItemTypeXml Xml
        {
            get;
            set;
        }
    }
}
