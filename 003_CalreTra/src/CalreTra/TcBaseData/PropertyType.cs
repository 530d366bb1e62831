using System.Xml.Serialization;

namespace CalreTra.TcBaseData
{
    /// <summary>A named property of an object, data type or module: name, value and description.</summary>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class PropertyType
    {
        /// <remarks/>
        public string Name { get; set; }

        /// <remarks/>
        public string Value { get; set; }

        /// <remarks/>
        public string Desc { get; set; }

        /// <remarks/>
        public PropertyType Clone()
        {
            return (PropertyType)MemberwiseClone();
        }
    }

    /// <summary>A sub item of a data type: the base sub item with its sub index and flags.</summary>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class SubItemType : SubItemBaseType
    {
        /// <remarks/>
        public string SubIdx { get; set; }

        /// <remarks/>
        public SubItemTypeFlags Flags { get; set; }
    }

    /// <summary>Elements of a sub item that the model does not name.</summary>
    [System.SerializableAttribute()]
    [XmlType(AnonymousType = true)]
    public class SubItemTypeXml
    {
        /// <remarks/>
        [XmlAnyElement()]
        public System.Xml.XmlElement[] Any { get; set; }
    }
}
