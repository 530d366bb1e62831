using CalreTra.TcBaseData;
namespace Privalix.TwinCAT.Modules {
    using System.Xml.Serialization;


    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    public class DataTypeTypeMethod {
        
        private DataTypeTypeMethodName nameField;
        
        private LangTextType commentField;
        
        private DataTypeTypeMethodReturnType returnTypeField;
        
        private ArrayInfoType[] returnArrayInfoField;
        
        private DataTypeTypeMethodReturnBitSize returnBitSizeField;
        
        private FuncParaType[] parameterField;
        
        private FuncParaType[] localField;
        
        private PropertyType[] propertiesField;
        
        public DataTypeTypeMethodName Name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
        
        public LangTextType Comment {
            get {
                return this.commentField;
            }
            set {
                this.commentField = value;
            }
        }
        
        public DataTypeTypeMethodReturnType ReturnType {
            get {
                return this.returnTypeField;
            }
            set {
                this.returnTypeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("ReturnArrayInfo")]
        public ArrayInfoType[] ReturnArrayInfo {
            get {
                return this.returnArrayInfoField;
            }
            set {
                this.returnArrayInfoField = value;
            }
        }
        
        public DataTypeTypeMethodReturnBitSize ReturnBitSize {
            get {
                return this.returnBitSizeField;
            }
            set {
                this.returnBitSizeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("Parameter")]
        public FuncParaType[] Parameter {
            get {
                return this.parameterField;
            }
            set {
                this.parameterField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("Local")]
        public FuncParaType[] Local {
            get {
                return this.localField;
            }
            set {
                this.localField = value;
            }
        }
        
        [System.Xml.Serialization.XmlArrayItemAttribute("Property", IsNullable=false)]
        public PropertyType[] Properties {
            get {
                return this.propertiesField;
            }
            set {
                this.propertiesField = value;
            }
        }
    }
}
