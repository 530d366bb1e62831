using Privalix.TwinCAT.Modules;
namespace CalreTra.TcBaseData {
    using System.Xml.Serialization;
    
    /// <remarks/>
    [System.Serializable()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    public class ArrayInfoType {
        
        private string lBoundField;
        
        private string elementsField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(DataType="integer")]
        public string LBound {
            get {
                return this.lBoundField;
            }
            set {
                this.lBoundField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(DataType="integer")]
        public string Elements {
            get {
                return this.elementsField;
            }
            set {
                this.elementsField = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class EtherCATDataTypeType {
        
        private string indexField;
        
        private string nameField;
        
        private string baseTypeField;
        
        private NameType[] commentField;
        
        private int bitSizeField;
        
        private object[] itemsField;
        
        private PropertyType[] propertiesField;

        private DataTypeTypeXml xmlField;
        
        /// <remarks/>
        public string Index {
            get {
                return this.indexField;
            }
            set {
                this.indexField = value;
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
        public string BaseType {
            get {
                return this.baseTypeField;
            }
            set {
                this.baseTypeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Comment")]
        public NameType[] Comment {
            get {
                return this.commentField;
            }
            set {
                this.commentField = value;
            }
        }
        
        /// <remarks/>
        public int BitSize {
            get {
                return this.bitSizeField;
            }
            set {
                this.bitSizeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("ArrayInfo", typeof(ArrayInfoType))]
        [System.Xml.Serialization.XmlElementAttribute("EnumInfo", typeof(EnumInfoType))]
        [System.Xml.Serialization.XmlElementAttribute("SubItem", typeof(SubItemType))]
        public object[] Items {
            get {
                return this.itemsField;
            }
            set {
                this.itemsField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute("Property", IsNullable=false)]
        public PropertyType[] Properties {
            get {
                return this.propertiesField;
            }
            set {
                this.propertiesField = value;
            }
        }

        public string DetailedType { get; set; }

        /// <remarks/>
        public DataTypeTypeXml Xml {
            get { return this.xmlField; }
            set { this.xmlField = value; }
        }
    }
}
