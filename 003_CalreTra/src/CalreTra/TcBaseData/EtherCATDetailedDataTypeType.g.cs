using Privalix.TwinCAT.Modules;
namespace CalreTra.TcBaseData {
    using System.Xml.Serialization;
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class EtherCATDetailedDataTypeType {
        
        /// <remarks/>
        public string Name {
            get;
            set;
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("DisplayName")]
        public NameType[] DisplayName {
            get;
            set;
        }
        
        /// <remarks/>
        public string BaseType {
            get;
            set;
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Comment")]
        public NameType[] Comment {
            get;
            set;
        }
        
        /// <remarks/>
        public int BitSize {
            get;
            set;
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("ArrayInfo", typeof(ArrayInfoType))]
        [System.Xml.Serialization.XmlElementAttribute("EnumInfo", typeof(EnumInfoType))]
        [System.Xml.Serialization.XmlElementAttribute("SubItem", typeof(SubItemBaseType))]
        public object[] Items {
            get;
            set;
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute("Property", IsNullable=false)]
        public PropertyType[] Properties {
            get;
            set;
        }

        /// <remarks/>
        public DataTypeTypeXml Xml
        {
            get;
            set;
        }
    }
}
