namespace Privalix.TwinCAT.Modules {
    using System.Xml.Serialization;


    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    public class DataTypeTypeMethodName {
        
        private string iecDeclarationField;
        
        private DataTypeTypeMethodNamePropertyType propertyTypeField;
        
        private bool propertyTypeFieldSpecified;
        
        private DataTypeTypeMethodNameRpcEnable rpcEnableField;
        
        private bool rpcEnableFieldSpecified;
        
        private bool rpcCallUnlockedField;
        
        private bool rpcCallUnlockedFieldSpecified;
        
        private int vTableIndexField;
        
        private bool vTableIndexFieldSpecified;
        
        private string valueField;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string IecDeclaration {
            get {
                return this.iecDeclarationField;
            }
            set {
                this.iecDeclarationField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public DataTypeTypeMethodNamePropertyType PropertyType {
            get {
                return this.propertyTypeField;
            }
            set {
                this.propertyTypeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PropertyTypeSpecified {
            get {
                return this.propertyTypeFieldSpecified;
            }
            set {
                this.propertyTypeFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public DataTypeTypeMethodNameRpcEnable RpcEnable {
            get {
                return this.rpcEnableField;
            }
            set {
                this.rpcEnableField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool RpcEnableSpecified {
            get {
                return this.rpcEnableFieldSpecified;
            }
            set {
                this.rpcEnableFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool RpcCallUnlocked {
            get {
                return this.rpcCallUnlockedField;
            }
            set {
                this.rpcCallUnlockedField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool RpcCallUnlockedSpecified {
            get {
                return this.rpcCallUnlockedFieldSpecified;
            }
            set {
                this.rpcCallUnlockedFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int VTableIndex {
            get {
                return this.vTableIndexField;
            }
            set {
                this.vTableIndexField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool VTableIndexSpecified {
            get {
                return this.vTableIndexFieldSpecified;
            }
            set {
                this.vTableIndexFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlTextAttribute()]
        public string Value {
            get {
                return this.valueField;
            }
            set {
                this.valueField = value;
            }
        }
    }
}
