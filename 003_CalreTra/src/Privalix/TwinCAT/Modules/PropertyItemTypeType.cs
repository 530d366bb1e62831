namespace Privalix.TwinCAT.Modules {
    using System.Xml.Serialization;


    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    public class PropertyItemTypeType : TypeType {
        
        private bool hideSubItemsField;
        
        private bool hideSubItemsFieldSpecified;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool HideSubItems {
            get {
                return this.hideSubItemsField;
            }
            set {
                this.hideSubItemsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool HideSubItemsSpecified {
            get {
                return this.hideSubItemsFieldSpecified;
            }
            set {
                this.hideSubItemsFieldSpecified = value;
            }
        }
    }
}
