namespace Privalix.TwinCAT.Modules {
    using System.Xml.Serialization;

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class InterfacePointerType {
        
        private string pTCIDField;
        
        private string nameField;
        
        private LangTextType commentField;
        
        private string itemField;

        private ItemChoiceType1 itemElementNameField;
        
        private InterfacePointerTypeType typeField;
        
        private ArrayInfoType[] arrayInfoField;
        
        private string contextIdField;
        
        private InterfacePointerTypeDefault defaultField;
        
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
        [System.Xml.Serialization.XmlElementAttribute("IID", typeof(string))]
        [System.Xml.Serialization.XmlElementAttribute("ITCID", typeof(string))]
        [System.Xml.Serialization.XmlChoiceIdentifierAttribute("ItemElementName")]
        public string Item {
            get {
                return this.itemField;
            }
            set {
                this.itemField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public ItemChoiceType1 ItemElementName {
            get {
                return this.itemElementNameField;
            }
            set {
                this.itemElementNameField = value;
            }
        }

        /// <remarks/>
        public InterfacePointerTypeType Type {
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
        public InterfacePointerTypeDefault Default {
            get {
                return this.defaultField;
            }
            set {
                this.defaultField = value;
            }
        }
    }
}
