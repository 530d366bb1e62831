namespace Privalix.TwinCAT.Modules {
    using System.Xml.Serialization;


    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    public class DataTypeTypeMethodReturnBitSize {
        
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
