namespace Privalix.TwinCAT.Modules {
    using System.Xml.Serialization;


    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    public class DataTypeTypeFormat {
        
        private DataTypeTypeFormatPrintf printfField;
        
        private DataTypeTypeFormatParameter[] parameterField;
        
        private string nameField;
        
        private string previewField;
        
        public DataTypeTypeFormatPrintf Printf {
            get {
                return this.printfField;
            }
            set {
                this.printfField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("Parameter")]
        public DataTypeTypeFormatParameter[] Parameter {
            get {
                return this.parameterField;
            }
            set {
                this.parameterField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Preview {
            get {
                return this.previewField;
            }
            set {
                this.previewField = value;
            }
        }
    }
}
