using CalreTra.TcBaseData;
namespace Privalix.TwinCAT.Modules
{
    /// <summary>
    /// Represents a dictionary type.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class DictionaryType
    {
        /// <summary>
        /// Gets or sets the data types within the dictionary.
        /// </summary>
        [System.Xml.Serialization.XmlArrayItemAttribute("DataType", IsNullable=false)]
        public DataTypeType[] DataTypes { get; set; }

        /// <summary>
        /// Gets or sets the objects within the dictionary.
        /// </summary>
        [System.Xml.Serialization.XmlArrayItemAttribute("Object", IsNullable=false)]
        public ObjectType[] Objects { get; set; }
    }
}
