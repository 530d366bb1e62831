using CalreTra.TcBaseData;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Privalix.TwinCAT.Modules
{
    /// <summary>
    /// Defines a data type.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(SymbolType))]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class DataTypeType
    {
        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <remarks/>
        public DataTypeTypeName Name { get; set; }

        /// <summary>
        /// Gets or sets the display name.
        /// </summary>
        /// <remarks/>
        public LangTextType DisplayName { get; set; }

        /// <summary>
        /// Gets or sets a comment.
        /// </summary>
        public LangTextType Comment { get; set; }

        /// <summary>
        /// Gets or sets the bit size.
        /// </summary>
        public DataTypeTypeBitSize BitSize { get; set; }

        /// <summary>
        /// Gets or sets unspecified data type items.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("Action", typeof(DataTypeTypeAction))]
        [System.Xml.Serialization.XmlElementAttribute("ArrayInfo", typeof(ArrayInfoType))]
        [System.Xml.Serialization.XmlElementAttribute("ArraySubItems", typeof(DataTypeTypeArraySubItems))]
        [System.Xml.Serialization.XmlElementAttribute("BaseType", typeof(TypeType))]
        [System.Xml.Serialization.XmlElementAttribute("EnumInfo", typeof(EnumInfoType))]
        [System.Xml.Serialization.XmlElementAttribute("EventId", typeof(EventIdType))]
        [System.Xml.Serialization.XmlElementAttribute("ExtendsType", typeof(DataTypeTypeExtendsType))]
        [System.Xml.Serialization.XmlElementAttribute("FunctionPointer", typeof(DataTypeTypeFunctionPointer))]
        [System.Xml.Serialization.XmlElementAttribute("Implements", typeof(DataTypeTypeImplements))]
        [System.Xml.Serialization.XmlElementAttribute("PropertyItem", typeof(PropertyItemType))]
        [System.Xml.Serialization.XmlElementAttribute("SubItem", typeof(SubItemType))]
        [System.Xml.Serialization.XmlElementAttribute("Unit", typeof(LangTextType))]
        public object[] Items { get; set; }

        /// <summary>
        /// Gets the type type from the items.
        /// </summary>
        /// <returns></returns>
        public TypeType GetParameterTypeBaseType()
        {
            return Items != null ? Items.FirstOrDefault(p => p is TypeType) as TypeType : null;
        }

        /// <summary>
        /// Gets the enum infos from the items.
        /// </summary>
        /// <returns></returns>
        public List<EnumInfoType> GetEnumInfos()
        {
            if (Items == null) return null;
            List<EnumInfoType> allEnumInfos = new List<EnumInfoType>();
            foreach (var item in Items)
            {
                if (item is EnumInfoType einfo)
                {
                    allEnumInfos.Add(einfo);
                }
            }
            return allEnumInfos;
        }

        /// <summary>
        /// Gets subitem types from the items.
        /// </summary>
        /// <returns></returns>
        public List<SubItemType> GetSubItemTypes()
        {
            if (Items == null) return null;
            List<SubItemType> items = new List<SubItemType>();
            foreach (var item in Items)
            {
                if (item is SubItemType itemType)
                {
                    items.Add(itemType);
                }
            }
            return items;
        }

        /// <summary>
        /// Gets the array info type from the items.
        /// </summary>
        /// <returns>An array info type.</returns>
        public ArrayInfoType GetArrayInfoType()
        {
            if (Items?.FirstOrDefault(p => p is ArrayInfoType) is ArrayInfoType info)
            {
                return info;
            }
            else
            {
                return null;
            }
            
        }

        /// <summary>
        /// Gets current method items.
        /// </summary>
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Method")]
        public DataTypeTypeMethod[] Method { get; set; }

        /// <summary>
        /// Gets the default value.
        /// </summary>
        /// <remarks/>
        public DefaultType Default { get; set; }

        /// <summary>
        /// Gets named constants.
        /// </summary>
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("NamedConstant")]
        public DataTypeTypeNamedConstant[] NamedConstant { get; set; }

        /// <summary>
        /// Gets formats such as Dec or Hex.
        /// </summary>
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Format")]
        public DataTypeTypeFormat[] Format { get; set; }

        /// <summary>
        /// Gets properties.
        /// </summary>
        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute("Property", IsNullable=false)]
        public PropertyType[] Properties { get; set; }

        /// <summary>
        /// Gets other xml elements.
        /// </summary>
        /// <remarks/>
        public DataTypeTypeXml Xml { get; set; }

        /// <summary>
        /// Gets translation texts.
        /// </summary>
        [System.Xml.Serialization.XmlArrayItemAttribute("Text", IsNullable=false)]
        public TranslationsTypeText[] Translations { get; set; }
    }
}
