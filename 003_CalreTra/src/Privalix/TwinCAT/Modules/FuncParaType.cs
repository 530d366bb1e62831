using CalreTra.TcBaseData;
namespace Privalix.TwinCAT.Modules
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class FuncParaType
    {
        /// <remarks/>
        public FuncParaTypeName Name { get; set; }

        /// <remarks/>
        public LangTextType Comment { get; set; }

        /// <remarks/>
        public FuncParaTypeType Type { get; set; }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("ArrayInfo")]
        public ArrayInfoType[] ArrayInfo { get; set; }

        /// <remarks/>
        public FuncParaTypeBitSize BitSize { get; set; }

        /// <remarks/>
        public DefaultType Default { get; set; }

        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute("Property", IsNullable=false)]
        public PropertyType[] Properties { get; set; }
    }
}
