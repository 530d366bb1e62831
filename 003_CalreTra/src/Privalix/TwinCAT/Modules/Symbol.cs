namespace Privalix.TwinCAT.Modules {
    using System.Xml.Serialization;


    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    public class SymbolType : DataTypeType {
        
        private string pTCIDField;
        
        private SymbolTypeBitOffs bitOffsField;
        
        private bool createSymbolField;
        
        private bool createSymbolFieldSpecified;
        
        private bool dublicatedSymbolField;
        
        private bool dublicatedSymbolFieldSpecified;
        
        private bool fixedSymbolField;
        
        private bool fixedSymbolFieldSpecified;
        
        private bool disabledField;
        
        private bool disabledFieldSpecified;
        
        private string tcContextMaskField;
        
        public string PTCID {
            get {
                return this.pTCIDField;
            }
            set {
                this.pTCIDField = value;
            }
        }
        
        public SymbolTypeBitOffs BitOffs {
            get {
                return this.bitOffsField;
            }
            set {
                this.bitOffsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool CreateSymbol {
            get {
                return this.createSymbolField;
            }
            set {
                this.createSymbolField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool CreateSymbolSpecified {
            get {
                return this.createSymbolFieldSpecified;
            }
            set {
                this.createSymbolFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool DublicatedSymbol {
            get {
                return this.dublicatedSymbolField;
            }
            set {
                this.dublicatedSymbolField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool DublicatedSymbolSpecified {
            get {
                return this.dublicatedSymbolFieldSpecified;
            }
            set {
                this.dublicatedSymbolFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool FixedSymbol {
            get {
                return this.fixedSymbolField;
            }
            set {
                this.fixedSymbolField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool FixedSymbolSpecified {
            get {
                return this.fixedSymbolFieldSpecified;
            }
            set {
                this.fixedSymbolFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool Disabled {
            get {
                return this.disabledField;
            }
            set {
                this.disabledField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool DisabledSpecified {
            get {
                return this.disabledFieldSpecified;
            }
            set {
                this.disabledFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string TcContextMask {
            get {
                return this.tcContextMaskField;
            }
            set {
                this.tcContextMaskField = value;
            }
        }
    }
    
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    public class SymbolTypeBitOffs {
        
        private long x64Field;
        
        private bool x64FieldSpecified;
        
        private long valueField;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public long X64 {
            get {
                return this.x64Field;
            }
            set {
                this.x64Field = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool X64Specified {
            get {
                return this.x64FieldSpecified;
            }
            set {
                this.x64FieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlTextAttribute()]
        public long Value {
            get {
                return this.valueField;
            }
            set {
                this.valueField = value;
            }
        }
    }
}
