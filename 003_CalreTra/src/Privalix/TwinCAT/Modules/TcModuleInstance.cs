using CalreTra.TcBaseData;
using System;
using System.Xml.Serialization;
 
namespace Privalix.TwinCAT.Modules
{
#pragma warning disable 1591  //Disable warning of missing comments since all public parameters in this file are created by xsd
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "", IsNullable = false)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class TcModuleInstance : object
    {
        private TcModuleInstanceVendor vendorField;
        private DataTypesType dataTypesField;
        private TcModuleInstanceModule moduleField;
        private TcModuleInstanceLibrary libraryField;
 
        public TcModuleInstanceVendor Vendor
        {
            get => this.vendorField;
            set => this.vendorField = value;
        }
 
        public DataTypesType DataTypes
        {
            get => this.dataTypesField;
            set => this.dataTypesField = value;
        }
 
        public TcModuleInstanceModule Module
        {
            get => this.moduleField;
            set => this.moduleField = value;
        }
 
        public TcModuleInstanceLibrary Library
        {
            get => this.libraryField;
            set => this.libraryField = value;
        }
    }
 
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class TcModuleInstanceVendor : object
    {
 
        private LangTextType nameField;
 
        private byte[] imageDataField;
 
 
 
        /// <remarks/>
        public LangTextType Name
        {
            get => this.nameField;
            set => this.nameField = value;
        }
 
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(DataType = "hexBinary")]
        public byte[] ImageData
        {
            get => this.imageDataField;
            set => this.imageDataField = value;
        }
    }
 
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class LangTextType : object
    {
        private string txtIdField;
        private string valueField;
 
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string TxtId
        {
            get => this.txtIdField;
            set => this.txtIdField = value;
        }
 
        /// <remarks/>
        [System.Xml.Serialization.XmlTextAttribute()]
        public string Value
        {
            get => this.valueField;
            set => this.valueField = value;
        }
    }
 
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class LicenseType : object
    {
        private string licenseIdField;
 
        private LicenseTypeOemId oemIdField;
 
        private string orderNoField;
 
        private LangTextType displayNameField;
 
        private LangTextType commentField;
 
        private byte[] imageDataField;
 
        private LicenseTypeContainsLicense[] containsLicenseField;
 
        private LicenseTypeRequiresLicense[] requiresLicenseField;
 
        private LicenseTypeAlternativeLicense[] alternativeLicenseField;
 
        private int instancesField;
 
        private bool instancesFieldSpecified;
 
        private bool noSelfGenerationField;
 
        private bool noSelfGenerationFieldSpecified;
 
        private string sortOrderField;
 
        private string restrictionField;
 
        /// <remarks/>
        public string LicenseId
        {
            get => this.licenseIdField;
            set => this.licenseIdField = value;
        }
 
        /// <remarks/>
        public LicenseTypeOemId OemId
        {
            get => this.oemIdField;
            set => this.oemIdField = value;
        }
 
        /// <remarks/>
        public string OrderNo
        {
            get => this.orderNoField;
            set => this.orderNoField = value;
        }
 
        /// <remarks/>
        public LangTextType DisplayName
        {
            get => this.displayNameField;
            set => this.displayNameField = value;
        }
 
        /// <remarks/>
        public LangTextType Comment
        {
            get => this.commentField;
            set => this.commentField = value;
        }
 
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(DataType = "hexBinary")]
        public byte[] ImageData
        {
            get => this.imageDataField;
            set => this.imageDataField = value;
        }
 
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("ContainsLicense")]
        public LicenseTypeContainsLicense[] ContainsLicense
        {
            get => this.containsLicenseField;
            set => this.containsLicenseField = value;
        }
 
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("RequiresLicense")]
        public LicenseTypeRequiresLicense[] RequiresLicense
        {
            get => this.requiresLicenseField;
            set => this.requiresLicenseField = value;
        }
 
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("AlternativeLicense")]
        public LicenseTypeAlternativeLicense[] AlternativeLicense
        {
            get => this.alternativeLicenseField;
            set => this.alternativeLicenseField = value;
        }
 
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int Instances
        {
            get => this.instancesField;
            set => this.instancesField = value;
        }
 
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool InstancesSpecified
        {
            get => this.instancesFieldSpecified;
            set => this.instancesFieldSpecified = value;
        }
 
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool NoSelfGeneration
        {
            get => this.noSelfGenerationField;
            set => this.noSelfGenerationField = value;
        }
 
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool NoSelfGenerationSpecified
        {
            get => this.noSelfGenerationFieldSpecified;
            set => this.noSelfGenerationFieldSpecified = value;
        }
 
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string SortOrder
        {
            get => this.sortOrderField;
            set => this.sortOrderField = value;
        }
 
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Restriction
        {
            get => this.restrictionField;
            set => this.restrictionField = value;
        }
    }
 
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class LicenseTypeContainsLicense : object
    {
 
        private int instancesField;
 
        private bool instancesFieldSpecified;
 
        private string commentField;
 
        private string valueField;
 
 
 
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int Instances
        {
            get => this.instancesField;
            set => this.instancesField = value;
        }
 
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool InstancesSpecified
        {
            get => this.instancesFieldSpecified;
            set => this.instancesFieldSpecified = value;
        }
 
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Comment
        {
            get => this.commentField;
            set => this.commentField = value;
        }
 
        /// <remarks/>
        [System.Xml.Serialization.XmlTextAttribute()]
        public string Value
        {
            get => this.valueField;
            set => this.valueField = value;
        }
    }
 
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class LicenseTypeRequiresLicense : object
    {
 
        private int instancesField;
 
        private bool instancesFieldSpecified;
 
        private string commentField;
 
        private string valueField;
 
 
 
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int Instances
        {
            get => this.instancesField;
            set => this.instancesField = value;
        }
 
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool InstancesSpecified
        {
            get => this.instancesFieldSpecified;
            set => this.instancesFieldSpecified = value;
        }
 
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Comment
        {
            get => this.commentField;
            set => this.commentField = value;
        }
 
        /// <remarks/>
        [System.Xml.Serialization.XmlTextAttribute()]
        public string Value
        {
            get => this.valueField;
            set => this.valueField = value;
        }
    }
 
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class LicenseRestrictionType : object
    {
 
        private bool noOtherPCField;
 
        private bool noOtherPCFieldSpecified;
 
        private bool noPrivalixPCField;
 
        private bool noPrivalixPCFieldSpecified;
 
        private bool noTermDongleField;
 
        private bool noTermDongleFieldSpecified;
 
        private bool noUsbDongField;
 
        private bool noUsbDongFieldSpecified;
 
        private bool noVolumeIdField;
 
        private bool noVolumeIdFieldSpecified;
 
 
 
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool NoOtherPC
        {
            get => this.noOtherPCField;
            set => this.noOtherPCField = value;
        }
 
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool NoOtherPCSpecified
        {
            get => this.noOtherPCFieldSpecified;
            set => this.noOtherPCFieldSpecified = value;
        }
 
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool NoPrivalixPC
        {
            get => this.noPrivalixPCField;
            set => this.noPrivalixPCField = value;
        }
 
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool NoPrivalixPCSpecified
        {
            get => this.noPrivalixPCFieldSpecified;
            set => this.noPrivalixPCFieldSpecified = value;
        }
 
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool NoTermDongle
        {
            get => this.noTermDongleField;
            set => this.noTermDongleField = value;
        }
 
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool NoTermDongleSpecified
        {
            get => this.noTermDongleFieldSpecified;
            set => this.noTermDongleFieldSpecified = value;
        }
 
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool NoUsbDong
        {
            get => this.noUsbDongField;
            set => this.noUsbDongField = value;
        }
 
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool NoUsbDongSpecified
        {
            get => this.noUsbDongFieldSpecified;
            set => this.noUsbDongFieldSpecified = value;
        }
 
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool NoVolumeId
        {
            get => this.noVolumeIdField;
            set => this.noVolumeIdField = value;
        }
 
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool NoVolumeIdSpecified
        {
            get => this.noVolumeIdFieldSpecified;
            set => this.noVolumeIdFieldSpecified = value;
        }
    }
 
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class ParameterType : object
    {
        private ParameterTypeName nameField;
 
        private LangTextType unitField;
 
        private LangTextType commentField;
 
        private long bitSizeField;
 
        private bool bitSizeFieldSpecified;
 
        private object[] itemsField;
 
        private PropertyType[] propertiesField;
 
        private ParameterTypeXml xmlField;
 
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 0)]
        public ParameterTypeName Name
        {
            get => this.nameField;
            set => this.nameField = value;
        }
 
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 1)]
        public LangTextType Unit
        {
            get => this.unitField;
            set => this.unitField = value;
        }
 
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 2)]
        public LangTextType Comment
        {
            get => this.commentField;
            set => this.commentField = value;
        }
 
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 3)]
        public long BitSize
        {
            get => this.bitSizeField;
            set => this.bitSizeField = value;
        }
 
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool BitSizeSpecified
        {
            get => this.bitSizeFieldSpecified;
            set => this.bitSizeFieldSpecified = value;
        }
 
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("ArrayInfo", typeof(ArrayInfoType), Order = 4)]
        [System.Xml.Serialization.XmlElementAttribute("BaseType", typeof(ParameterTypeBaseType), Order = 4)]
        [System.Xml.Serialization.XmlElementAttribute("Default", typeof(DefaultType), Order = 4)]
        [System.Xml.Serialization.XmlElementAttribute("DefaultEnum", typeof(int), Order = 4)]
        [System.Xml.Serialization.XmlElementAttribute("EnumInfo", typeof(EnumInfoType), Order = 4)]
        [System.Xml.Serialization.XmlElementAttribute("EnumType", typeof(ParameterTypeEnumType), Order = 4)]
        [System.Xml.Serialization.XmlElementAttribute("SubItem", typeof(SubItemType), Order = 4)]
        [System.Xml.Serialization.XmlElementAttribute("Unit", typeof(LangTextType), Order = 4)]
        public object[] Items
        {
            get => this.itemsField;
            set => this.itemsField = value;
        }
 
        /// <remarks/>
        [System.Xml.Serialization.XmlArrayAttribute(Order = 5)]
        [System.Xml.Serialization.XmlArrayItemAttribute("Property", IsNullable = false)]
        public PropertyType[] Properties
        {
            get => this.propertiesField;
            set => this.propertiesField = value;
        }
 
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 6)]
        public ParameterTypeXml Xml
        {
            get => this.xmlField;
            set => this.xmlField = value;
        }
    }
 
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class ArrayInfoType : object
    {
        private ArrayInfoTypeLBound lBoundField;
 
        private ArrayInfoTypeElements elementsField;
 
        private string levelField;
 
        private int pointerToField;
 
        private bool pointerToFieldSpecified;
 
        private bool referenceToField;
 
        private bool referenceToFieldSpecified;
 
 
        /// <remarks/>
        public ArrayInfoTypeLBound LBound
        {
            get => this.lBoundField;
            set => this.lBoundField = value;
        }
 
        /// <remarks/>
        public ArrayInfoTypeElements Elements
        {
            get => this.elementsField;
            set => this.elementsField = value;
        }
 
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(DataType = "integer")]
        public string Level
        {
            get => this.levelField;
            set => this.levelField = value;
        }
 
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int PointerTo
        {
            get => this.pointerToField;
            set => this.pointerToField = value;
        }
 
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PointerToSpecified
        {
            get => this.pointerToFieldSpecified;
            set => this.pointerToFieldSpecified = value;
        }
 
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool ReferenceTo
        {
            get => this.referenceToField;
            set => this.referenceToField = value;
        }
 
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ReferenceToSpecified
        {
            get => this.referenceToFieldSpecified;
            set => this.referenceToFieldSpecified = value;
        }
    }
 
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class ArrayInfoTypeLBound : object
    {
 
        private string constantField;
 
        private string valueField;
 
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Constant
        {
            get => this.constantField;
            set => this.constantField = value;
        }
 
        /// <remarks/>
        [System.Xml.Serialization.XmlTextAttribute(DataType = "integer")]
        public string Value
        {
            get => this.valueField;
            set => this.valueField = value;
        }
    }
 
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class ArrayInfoTypeElements : object
    {
 
        private string minField;
 
        private string maxField;
 
        private bool maxUnboundedField;
 
        private bool maxUnboundedFieldSpecified;
 
        private string constantField;
 
        private string valueField;
 
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(DataType = "integer")]
        public string Min
        {
            get => this.minField;
            set => this.minField = value;
        }
 
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(DataType = "integer")]
        public string Max
        {
            get => this.maxField;
            set => this.maxField = value;
        }
 
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool MaxUnbounded
        {
            get => this.maxUnboundedField;
            set => this.maxUnboundedField = value;
        }
 
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool MaxUnboundedSpecified
        {
            get => this.maxUnboundedFieldSpecified;
            set => this.maxUnboundedFieldSpecified = value;
        }
 
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Constant
        {
            get => this.constantField;
            set => this.constantField = value;
        }
 
        /// <remarks/>
        [System.Xml.Serialization.XmlTextAttribute(DataType = "integer")]
        public string Value
        {
            get => this.valueField;
            set => this.valueField = value;
        }
    }
 
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class DefaultType : object
    {
        private string nameField;
        private object[] itemsField;
        private ItemsChoiceType1[] itemsElementNameField;
 
        /// <remarks/>
        public string Name
        {
            get => this.nameField;
            set => this.nameField = value;
        }
 
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Bool", typeof(bool))]
        [System.Xml.Serialization.XmlElementAttribute("Category", typeof(string))]
        [System.Xml.Serialization.XmlElementAttribute("Data", typeof(byte[]), DataType = "hexBinary")]
        [System.Xml.Serialization.XmlElementAttribute("DateTime", typeof(string))]
        [System.Xml.Serialization.XmlElementAttribute("EnumText", typeof(string))]
        [System.Xml.Serialization.XmlElementAttribute("GUID", typeof(string))]
        [System.Xml.Serialization.XmlElementAttribute("Max", typeof(string))]
        [System.Xml.Serialization.XmlElementAttribute("Min", typeof(string))]
        [System.Xml.Serialization.XmlElementAttribute("String", typeof(string))]
        [System.Xml.Serialization.XmlElementAttribute("SubItem", typeof(DefaulSubItemType))]
        [System.Xml.Serialization.XmlElementAttribute("Value", typeof(string))]
        [System.Xml.Serialization.XmlElementAttribute("WString", typeof(string))]
        [System.Xml.Serialization.XmlChoiceIdentifierAttribute("ItemsElementName")]
        public object[] Items
        {
            get => this.itemsField;
            set => this.itemsField = value;
        }
 
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("ItemsElementName")]
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public ItemsChoiceType1[] ItemsElementName
        {
            get => this.itemsElementNameField;
            set => this.itemsElementNameField = value;
        }
    }
#pragma warning restore
}
