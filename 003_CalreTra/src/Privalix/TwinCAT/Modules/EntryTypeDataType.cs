namespace Privalix.TwinCAT.Modules {
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class EntryTypeDataType {
        
        private EntryTypeDataTypeDScale dScaleField;
        
        private bool dScaleFieldSpecified;
        
        private bool swapDataField;
        
        private bool swapDataFieldSpecified;
        
        private string valueField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public EntryTypeDataTypeDScale DScale {
            get {
                return this.dScaleField;
            }
            set {
                this.dScaleField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool DScaleSpecified {
            get {
                return this.dScaleFieldSpecified;
            }
            set {
                this.dScaleFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool SwapData {
            get {
                return this.swapDataField;
            }
            set {
                this.swapDataField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool SwapDataSpecified {
            get {
                return this.swapDataFieldSpecified;
            }
            set {
                this.swapDataFieldSpecified = value;
            }
        }
        
        /// <remarks/>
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
