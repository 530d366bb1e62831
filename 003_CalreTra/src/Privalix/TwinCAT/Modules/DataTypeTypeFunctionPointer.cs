namespace Privalix.TwinCAT.Modules
{
    /// <summary>
    /// Represents a function.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public partial class DataTypeTypeFunctionPointer
    {
        /// <summary>
        /// Gets or sets the return type.
        /// </summary>
        public TypeType ReturnType { get; set; }

        /// <summary>
        /// Gets or sets the parameters of the function.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("Parameter")]
        public FuncParaType[] Parameter { get; set; }
    }
}
