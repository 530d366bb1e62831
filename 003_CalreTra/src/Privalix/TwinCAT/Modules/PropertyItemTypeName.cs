namespace Privalix.TwinCAT.Modules {
    using System.Xml.Serialization;


    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    public class PropertyItemTypeName {
        
        private string subIdxField;
        
        private bool noGetterField;
        
        private bool noGetterFieldSpecified;
        
        private bool noSetterField;
        
        private bool noSetterFieldSpecified;
        
        private string valueField;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string SubIdx {
            get {
                return this.subIdxField;
            }
            set {
                this.subIdxField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool NoGetter {
            get {
                return this.noGetterField;
            }
            set {
                this.noGetterField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool NoGetterSpecified {
            get {
                return this.noGetterFieldSpecified;
            }
            set {
                this.noGetterFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool NoSetter {
            get {
                return this.noSetterField;
            }
            set {
                this.noSetterField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool NoSetterSpecified {
            get {
                return this.noSetterFieldSpecified;
            }
            set {
                this.noSetterFieldSpecified = value;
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
