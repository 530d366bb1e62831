using System.Xml.Serialization;

namespace Privalix.TwinCAT.Modules
{
    // Types of the module class description (TMC) that the TcModuleInstance model names.

    /// <summary>A reference to a data type: its name, with GUID and namespace.</summary>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class TypeType
    {
        /// <remarks/>
        [XmlAttribute()]
        public string GUID { get; set; }

        /// <remarks/>
        [XmlAttribute()]
        public string Namespace { get; set; }

        /// <remarks/>
        [XmlText()]
        public string Value { get; set; }
    }

    public partial class ObjectTypeXml
    {
        /// <summary>A copy of the elements.</summary>
        public ObjectTypeXml Clone()
        {
            ObjectTypeXml target = new ObjectTypeXml();
            if (this.Any != null)
            {
                target.Any = new System.Xml.XmlElement[this.Any.Length];
                for (int i = 0; i < this.Any.Length; i++)
                {
                    target.Any[i] = (System.Xml.XmlElement)this.Any[i].Clone();
                }
            }
            return target;
        }
    }

    /// <summary>The data types of a module description.</summary>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class DataTypesType
    {
        /// <remarks/>
        [XmlElement("DataType")]
        public DataTypeType[] DataType { get; set; }
    }

    /// <summary>The module of a module instance: its class, parameters, data areas, deployment and parameter values.</summary>
    [System.SerializableAttribute()]
    [XmlType(AnonymousType = true)]
    public class TcModuleInstanceModule
    {
        /// <remarks/>
        [XmlAttribute()]
        public string GUID { get; set; }

        /// <remarks/>
        public string Name { get; set; }

        /// <remarks/>
        public CLSIDType CLSID { get; set; }

        /// <remarks/>
        public TcModuleInstanceModuleParameters Parameters { get; set; }

        /// <remarks/>
        [XmlArrayItem("DataArea", IsNullable = false)]
        public DataAreaType[] DataAreas { get; set; }

        /// <remarks/>
        public DeploymentType Deployment { get; set; }

        /// <remarks/>
        [XmlArrayItem("Value", IsNullable = false)]
        public ParameterValueType[] ParameterValues { get; set; }
    }

    /// <summary>The parameters of a module, each with its id (PTCID) and type.</summary>
    [System.SerializableAttribute()]
    [XmlType(AnonymousType = true)]
    public class TcModuleInstanceModuleParameters
    {
        /// <remarks/>
        [XmlElement("Parameter")]
        public SymbolType[] Parameter { get; set; }
    }

    /// <summary>The value of a parameter, or of one of its sub items, named by its path.</summary>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class ParameterValueType
    {
        /// <remarks/>
        public string Name { get; set; }

        /// <remarks/>
        [XmlElement("Data", typeof(byte[]), DataType = "hexBinary")]
        [XmlElement("EnumText", typeof(string))]
        [XmlElement("String", typeof(string))]
        [XmlElement("TimeStamp", typeof(string))]
        [XmlElement("Value", typeof(string))]
        [XmlElement("WString", typeof(string))]
        [XmlChoiceIdentifier("ItemsElementName")]
        public object[] Items { get; set; }

        /// <remarks/>
        [XmlElement("ItemsElementName")]
        [XmlIgnore()]
        public ItemsChoiceType[] ItemsElementName { get; set; }

        /// <summary>
        /// The text of the first item of the given kind, or null when there is none; a Data item
        /// is binary and is not returned.
        /// </summary>
        public string GetNoneDataItem(ItemsChoiceType itemKind)
        {
            if (this.Items != null && this.ItemsElementName != null)
            {
                for (int i = 0; i < this.Items.Length && i < this.ItemsElementName.Length; i++)
                {
                    if (this.ItemsElementName[i] == itemKind && this.Items[i] is string text)
                    {
                        return text;
                    }
                }
            }
            return null;
        }
    }

    /// <summary>Kinds of the items of a parameter value.</summary>
    [XmlType(IncludeInSchema = false)]
    public enum ItemsChoiceType { Data, EnumText, String, TimeStamp, Value, WString }

    /// <summary>A library that a module instance belongs to.</summary>
    [System.SerializableAttribute()]
    [XmlType(AnonymousType = true)]
    public class TcModuleInstanceLibrary
    {
        /// <summary>The library's elements, kept as they are.</summary>
        [XmlAnyElement()]
        public System.Xml.XmlElement[] Any { get; set; }
    }

    /// <summary>A sub item of a data type of a module description.</summary>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class SubItemType
    {
        /// <remarks/>
        public SubItemTypeName Name { get; set; }

        /// <remarks/>
        public TypeType Type { get; set; }

        /// <remarks/>
        public LangTextType Comment { get; set; }

        /// <remarks/>
        public DataTypeTypeBitSize BitSize { get; set; }

        /// <remarks/>
        public SymbolTypeBitOffs BitOffs { get; set; }

        /// <remarks/>
        [XmlArrayItem("Property", IsNullable = false)]
        public CalreTra.TcBaseData.PropertyType[] Properties { get; set; }
    }

    /// <summary>The name of a sub item.</summary>
    [System.SerializableAttribute()]
    [XmlType(AnonymousType = true)]
    public class SubItemTypeName
    {
        /// <remarks/>
        [XmlText()]
        public string Value { get; set; }
    }

    /// <summary>A value of an enumeration data type: its text and number.</summary>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class EnumInfoType
    {
        /// <remarks/>
        public LangTextType Text { get; set; }

        /// <remarks/>
        public string Enum { get; set; }

        /// <remarks/>
        public LangTextType Comment { get; set; }
    }

    /// <summary>The size of a data area in bytes.</summary>
    [System.SerializableAttribute()]
    [XmlType(AnonymousType = true)]
    public class DataAreaTypeByteSize
    {
        /// <remarks/>
        [XmlText()]
        public long Value { get; set; }
    }

    /// <summary>Elements of a data area that the model does not name.</summary>
    [System.SerializableAttribute()]
    [XmlType(AnonymousType = true)]
    public class DataAreaTypeXml
    {
        /// <remarks/>
        [XmlAnyElement()]
        public System.Xml.XmlElement[] Any { get; set; }
    }

    /// <summary>A relation of a data area to another one.</summary>
    [System.SerializableAttribute()]
    [XmlType(AnonymousType = true)]
    public class RelationsTypeRelation
    {
        /// <remarks/>
        [XmlAnyElement()]
        public System.Xml.XmlElement[] Any { get; set; }
    }

    /// <summary>The type a data pointer points to.</summary>
    [System.SerializableAttribute()]
    [XmlType(AnonymousType = true)]
    public class DataPointerTypeType : TypeType
    {
    }

    /// <summary>The type of an interface pointer.</summary>
    [System.SerializableAttribute()]
    [XmlType(AnonymousType = true)]
    public class InterfacePointerTypeType : TypeType
    {
    }

    /// <summary>The default object an interface pointer points to.</summary>
    [System.SerializableAttribute()]
    [XmlType(AnonymousType = true)]
    public class InterfacePointerTypeDefault
    {
        /// <remarks/>
        public string OTCID { get; set; }
    }

    /// <summary>The printf format of a data type format.</summary>
    [System.SerializableAttribute()]
    [XmlType(AnonymousType = true)]
    public class DataTypeTypeFormatPrintf
    {
        /// <remarks/>
        [XmlText()]
        public string Value { get; set; }
    }

    /// <summary>A parameter of a data type format.</summary>
    [System.SerializableAttribute()]
    [XmlType(AnonymousType = true)]
    public class DataTypeTypeFormatParameter
    {
        /// <remarks/>
        [XmlText()]
        public string Value { get; set; }
    }

    /// <summary>An interface that a data type implements.</summary>
    [System.SerializableAttribute()]
    [XmlType(AnonymousType = true)]
    public class DataTypeTypeImplements : TypeType
    {
    }

    /// <summary>A named constant of a data type.</summary>
    [System.SerializableAttribute()]
    [XmlType(AnonymousType = true)]
    public class DataTypeTypeNamedConstant
    {
        /// <remarks/>
        public string Name { get; set; }

        /// <remarks/>
        public string Value { get; set; }
    }

    /// <summary>The default of a sub item, within a default value.</summary>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class DefaulSubItemType
    {
        /// <remarks/>
        public string Name { get; set; }

        /// <remarks/>
        public string Value { get; set; }
    }

    /// <summary>The name of a function parameter.</summary>
    [System.SerializableAttribute()]
    [XmlType(AnonymousType = true)]
    public class FuncParaTypeName
    {
        /// <remarks/>
        [XmlText()]
        public string Value { get; set; }
    }

    /// <summary>A program a deployment file entry runs.</summary>
    [System.SerializableAttribute()]
    [XmlType(AnonymousType = true)]
    public class DeploymentTypeFileEntryExecute
    {
        /// <remarks/>
        [XmlText()]
        public string Value { get; set; }
    }

    /// <summary>The OEM id of a licence.</summary>
    [System.SerializableAttribute()]
    [XmlType(AnonymousType = true)]
    public class LicenseTypeOemId
    {
        /// <remarks/>
        [XmlText()]
        public string Value { get; set; }
    }

    /// <summary>A licence that can stand in for a licence.</summary>
    [System.SerializableAttribute()]
    [XmlType(AnonymousType = true)]
    public class LicenseTypeAlternativeLicense
    {
        /// <remarks/>
        [XmlText()]
        public string Value { get; set; }
    }

    /// <summary>The name of a parameter.</summary>
    [System.SerializableAttribute()]
    [XmlType(AnonymousType = true)]
    public class ParameterTypeName
    {
        /// <remarks/>
        [XmlText()]
        public string Value { get; set; }
    }

    /// <summary>The base type of a parameter.</summary>
    [System.SerializableAttribute()]
    [XmlType(AnonymousType = true)]
    public class ParameterTypeBaseType : TypeType
    {
    }

    /// <summary>The enumeration type of a parameter.</summary>
    [System.SerializableAttribute()]
    [XmlType(AnonymousType = true)]
    public class ParameterTypeEnumType : TypeType
    {
    }

    /// <summary>Elements of a parameter that the model does not name.</summary>
    [System.SerializableAttribute()]
    [XmlType(AnonymousType = true)]
    public class ParameterTypeXml
    {
        /// <remarks/>
        [XmlAnyElement()]
        public System.Xml.XmlElement[] Any { get; set; }
    }

    /// <summary>A translated text.</summary>
    [System.SerializableAttribute()]
    [XmlType(AnonymousType = true)]
    public class TranslationsTypeTextText
    {
        /// <remarks/>
        [XmlAttribute()]
        public string LcId { get; set; }

        /// <remarks/>
        [XmlText()]
        public string Value { get; set; }
    }

    /// <summary>Kind of a data area.</summary>
    public enum DataAreaTypeAreaNoAreaType { InputSrc, InputDst, OutputSrc, OutputDst, Internal, Retain, MArea }

    /// <summary>Whether a property method is the getter or the setter.</summary>
    public enum DataTypeTypeMethodNamePropertyType { get, set }

    /// <summary>Whether a method can be called remotely.</summary>
    public enum DataTypeTypeMethodNameRpcEnable { @false, @true, plc, rpc }

    /// <summary>Direction of a method's return value in a remote call.</summary>
    public enum DataTypeTypeMethodReturnTypeRpcDirection { @in, @out, inout, ignore }

    /// <summary>Direction of a function parameter.</summary>
    public enum FuncParaTypeTypeDirection { @in, @out, inout }

    /// <summary>Direction of a function parameter in a remote call.</summary>
    public enum FuncParaTypeTypeRpcDirection { @in, @out, inout, ignore }

    /// <summary>Whether the source of a deployment file entry has to exist.</summary>
    public enum DeploymentTypeFileEntryCheckSource { Exists, Optional }

    /// <summary>Whether a deployment file entry is encrypted.</summary>
    public enum DeploymentTypeFileEntryEncryptionBehavior { None, Encrypt }

    /// <summary>Choice between the interface id and the type id of an interface pointer.</summary>
    [XmlType(IncludeInSchema = false)]
    public enum ItemChoiceType1 { IID, ITCID }

    /// <summary>Kinds of the items of a default value.</summary>
    [XmlType(IncludeInSchema = false)]
    public enum ItemsChoiceType1 { Bool, Category, Data, DateTime, EnumText, GUID, Max, Min, String, SubItem, Value, WString }

    /// <summary>Kinds of the items of a deployment file entry.</summary>
    [XmlType(IncludeInSchema = false)]
    public enum ItemsChoiceType3 { DestinationFile, Execute, ProjectFile, SourceFile }

    /// <summary>Object category: mandatory, optional or conditional.</summary>
    public enum ObjectTypeFlagsCategory { m, o, c }

    /// <summary>PDO mapping of an object (see <see cref="CalreTra.TcBaseData.FlagsPdoMapping"/>).</summary>
    public enum ObjectTypeFlagsPdoMapping { T, R, TR, RT, t, r, tr, rt }

    /// <summary>Safety mapping of an object.</summary>
    public enum ObjectTypeFlagsSafetyMapping { si, so, sio, sp }

    /// <summary>Severity of an event.</summary>
    public enum SeverityType { Verbose, Info, Warning, Error, Critical }

    /// <summary>Analog measuring range of a PDO entry's data.</summary>
    public enum EntryTypeDataTypeDScale
    {
        [XmlEnum("+/-10")] Item10,
        [XmlEnum("0-10")] Item010,
        [XmlEnum("0-20")] Item020,
        [XmlEnum("4-20")] Item420,
        [XmlEnum("0.1°")] Item01,
        [XmlEnum("0-10(16)")] Item01016,
        [XmlEnum("0-20(16)")] Item02016,
        [XmlEnum("4-20(16)")] Item42016,
        [XmlEnum("0.01°")] Item001,
        [XmlEnum("0-5")] Item05,
        [XmlEnum("0-30")] Item030,
        [XmlEnum("0-50")] Item050,
        [XmlEnum("+/-5")] Item5,
        [XmlEnum("+/-2.5")] Item25,
        [XmlEnum("+/-100")] Item100,
        [XmlEnum("0-5(16)")] Item0516,
        [XmlEnum("0-30(16)")] Item03016,
        [XmlEnum("0-50(16)")] Item05016,
        [XmlEnum("+/-75mV")] Item75mV,
    }
}
