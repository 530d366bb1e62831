namespace CalreTra.TcBaseData {
    using System.Xml.Serialization;
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class UnitTypeType {
        
        private string notationIndexField;
        
        private string indexField;
        
        private string nameField;
        
        private string symbolField;
        
        /// <remarks/>
        public string NotationIndex {
            get {
                return this.notationIndexField;
            }
            set {
                this.notationIndexField = value;
            }
        }
        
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
        public string Symbol {
            get {
                return this.symbolField;
            }
            set {
                this.symbolField = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class DictionaryType {
        
        private UnitTypeType[] unitTypesField;
        
        private EtherCATDataTypeType[] dataTypesField;
        
        private ObjectType[] objectsField;

        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute("UnitType", IsNullable=false)]
        public UnitTypeType[] UnitTypes {
            get {
                return this.unitTypesField;
            }
            set {
                this.unitTypesField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute("DataType", IsNullable=false)]
        public EtherCATDataTypeType[] DataTypes {
            get {
                return this.dataTypesField;
            }
            set {
                this.dataTypesField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute("DetailedDataType", IsNullable=false)]
        public EtherCATDetailedDataTypeType[] DetailedDataTypes
        {
            get; 
            set;
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute("Object", IsNullable=false)]
        public ObjectType[] Objects {
            get {
                return this.objectsField;
            }
            set {
                this.objectsField = value;
            }
        }
    }
}
