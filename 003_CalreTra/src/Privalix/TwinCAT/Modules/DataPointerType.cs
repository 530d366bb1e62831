namespace Privalix.TwinCAT.Modules {
    using System.Xml.Serialization;


    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class DataPointerType {
        
        private string pTCIDField;
        
        private string nameField;
        
        private LangTextType commentField;
        
        private DataPointerTypeType typeField;
        
        private ArrayInfoType[] arrayInfoField;
        
        private string contextIdField;
        
        private DataPointerTypeDefault[] defaultField;
        
        private DataPointerTypeXml xmlField;
        
        /// <remarks/>
        public string PTCID {
            get {
                return this.pTCIDField;
            }
            set {
                this.pTCIDField = value;
            }
        }
        
        /// <remarks/>
        public string Name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
        
        /// <remarks/>
        public LangTextType Comment {
            get {
                return this.commentField;
            }
            set {
                this.commentField = value;
            }
        }
        
        /// <remarks/>
        public DataPointerTypeType Type {
            get {
                return this.typeField;
            }
            set {
                this.typeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("ArrayInfo")]
        public ArrayInfoType[] ArrayInfo {
            get {
                return this.arrayInfoField;
            }
            set {
                this.arrayInfoField = value;
            }
        }
        
        /// <remarks/>
        public string ContextId {
            get {
                return this.contextIdField;
            }
            set {
                this.contextIdField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Default")]
        public DataPointerTypeDefault[] Default {
            get {
                return this.defaultField;
            }
            set {
                this.defaultField = value;
            }
        }
        
        /// <remarks/>
        public DataPointerTypeXml Xml {
            get {
                return this.xmlField;
            }
            set {
                this.xmlField = value;
            }
        }
    }

    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class DataPointerTypeDefault {
        
        private string oTCIDField;
        
        private string areaNoField;
        
        private string byteOffsField;
        
        private string byteSizeField;
        
        private int arrayIndexField;
        
        private bool arrayIndexFieldSpecified;
        
        /// <remarks/>
        public string OTCID {
            get {
                return this.oTCIDField;
            }
            set {
                this.oTCIDField = value;
            }
        }
        
        /// <remarks/>
        public string AreaNo {
            get {
                return this.areaNoField;
            }
            set {
                this.areaNoField = value;
            }
        }
        
        /// <remarks/>
        public string ByteOffs {
            get {
                return this.byteOffsField;
            }
            set {
                this.byteOffsField = value;
            }
        }
        
        /// <remarks/>
        public string ByteSize {
            get {
                return this.byteSizeField;
            }
            set {
                this.byteSizeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int ArrayIndex {
            get {
                return this.arrayIndexField;
            }
            set {
                this.arrayIndexField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ArrayIndexSpecified {
            get {
                return this.arrayIndexFieldSpecified;
            }
            set {
                this.arrayIndexFieldSpecified = value;
            }
        }
    }

    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class DataPointerTypeXml {
        
        private System.Xml.XmlElement[] anyField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAnyElementAttribute()]
        public System.Xml.XmlElement[] Any {
            get {
                return this.anyField;
            }
            set {
                this.anyField = value;
            }
        }
    }
}
