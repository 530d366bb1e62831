using CalreTra.TcBaseData;
namespace Privalix.TwinCAT.Modules {
    using System.Xml.Serialization;


    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    public class PropertyItemType {
        
        private PropertyItemTypeName nameField;
        
        private PropertyItemTypeType typeField;
        
        private ArrayInfoType[] arrayInfoField;
        
        private LangTextType commentField;
        
        private long bitSizeField;
        
        private bool bitSizeFieldSpecified;
        
        private long getCodeOffsField;
        
        private bool getCodeOffsFieldSpecified;
        
        private long setCodeOffsField;
        
        private bool setCodeOffsFieldSpecified;
        
        private LangTextType unitField;
        
        private PropertyType[] propertiesField;
        
        private PropertyItemTypeXml xmlField;
        
        public PropertyItemTypeName Name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
        
        public PropertyItemTypeType Type {
            get {
                return this.typeField;
            }
            set {
                this.typeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("ArrayInfo")]
        public ArrayInfoType[] ArrayInfo {
            get {
                return this.arrayInfoField;
            }
            set {
                this.arrayInfoField = value;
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
        
        public long BitSize {
            get {
                return this.bitSizeField;
            }
            set {
                this.bitSizeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool BitSizeSpecified {
            get {
                return this.bitSizeFieldSpecified;
            }
            set {
                this.bitSizeFieldSpecified = value;
            }
        }
        
        public long GetCodeOffs {
            get {
                return this.getCodeOffsField;
            }
            set {
                this.getCodeOffsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool GetCodeOffsSpecified {
            get {
                return this.getCodeOffsFieldSpecified;
            }
            set {
                this.getCodeOffsFieldSpecified = value;
            }
        }
        
        public long SetCodeOffs {
            get {
                return this.setCodeOffsField;
            }
            set {
                this.setCodeOffsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool SetCodeOffsSpecified {
            get {
                return this.setCodeOffsFieldSpecified;
            }
            set {
                this.setCodeOffsFieldSpecified = value;
            }
        }
        
        public LangTextType Unit {
            get {
                return this.unitField;
            }
            set {
                this.unitField = value;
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
        
        public PropertyItemTypeXml Xml {
            get {
                return this.xmlField;
            }
            set {
                this.xmlField = value;
            }
        }
    }
}
