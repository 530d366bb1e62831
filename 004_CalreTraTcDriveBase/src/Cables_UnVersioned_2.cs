namespace CalreTra.TcDriveBase
{
    using System.Linq;
    using System.Xml.Serialization;

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public partial class CablesDataSheet
    {
        
        private string dataVersionField;
        
        private VendorType vendorField;

        private AddFileType additionalFilesField;
        
        private GroupType[] cableGroupsField;
        
        private CableType[] cablesField;

        private SignatureType signatureField;
        
        private string schemaVersionField;
        
        /// <remarks/>
        public string DataVersion {
            get {
                return this.dataVersionField;
            }
            set {
                this.dataVersionField = value;
            }
        }
        
        /// <remarks/>
        public VendorType Vendor {
            get {
                return this.vendorField;
            }
            set {
                this.vendorField = value;
            }
        }
        
        /// <remarks/>
        public AddFileType AdditionalFiles {
            get {
                return this.additionalFilesField;
            }
            set {
                this.additionalFilesField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute("CableGroup", IsNullable=false)]
        public GroupType[] CableGroups
        {
            get {
                return this.cableGroupsField;
            }
            set {
                this.cableGroupsField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute("Cable", IsNullable=false)]
        public CableType[] Cables {
            get {
                return this.cablesField;
            }
            set {
                this.cablesField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public System.Version ActualSchemaVersion
        {
            get
            {
                return new System.Version("1.1.0");
            }
        }

        /// <remarks/>
        public SignatureType Signature
        {
            get
            {
                return this.signatureField;
            }
            set
            {
                this.signatureField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string SchemaVersion {
            get {
                return this.schemaVersionField;
            }
            set {
                this.schemaVersionField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class CableType : ElementBaseType
    {
        
        private string groupTypeField;

        private NameType[] nameField;
        
        private CableParameterType[] parameterField;
        
        /// <remarks/>
        public string GroupType {
            get {
                return this.groupTypeField;
            }
            set {
                this.groupTypeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Name")]
        public NameType[] Name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Parameter")]
        public CableParameterType[] Parameter {
            get {
                return this.parameterField;
            }
            set {
                this.parameterField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class CableParameterType : ParameterBaseType
    {
        private CableDataNameType nameField;
        
        private DataType dataField;
        
        private DataTableType[] dataTableField;

        /// <remarks/>
        public CableDataNameType Name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }

        /// <remarks/>
        public DataType Data {
            get {
                return this.dataField;
            }
            set {
                this.dataField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("DataTable")]
        public DataTableType[] DataTable {
            get {
                return this.dataTableField;
            }
            set {
                this.dataTableField = value;
            }
        }

        public static System.Collections.Generic.Dictionary<CableDataNameType, DatasheetParameterDefinition> ParameterDefinition
        {
            get
            {
                return new System.Collections.Generic.Dictionary<CableDataNameType, DatasheetParameterDefinition>()
                {
                    { CableDataNameType.AdditonalDescriptionNote, new DatasheetParameterDefinition(
                        "AdditonalDescriptionNote",
                        "Additional description",
                        "Additional description first column is the lcid En-US = 1033, DE-DE = 1031, invariant = 127 second column is the id of the documentation",
                        new MultiDataTableType(new System.Collections.Generic.List<DataTableType>{ 
                            new DataTableType(DataTypeType.int321, false, 0, false, DataSheetDataUnitType.none),
                            new DataTableType(DataTypeType.visibleString1, false, 0, false, DataSheetDataUnitType.none)
                        }))
                    },
                    { CableDataNameType.Documentation, new DatasheetParameterDefinition(
                        "Documentation",
                        "Documentation hyperlink",
                        "Link to the documentation\n1st col: the lcid En-US = 1033, DE-DE = 1031, invariant = 127\n2nd col: the url hyperlink of the documentation\n3rd col: the id of the documentation\n",
                        new MultiDataTableType(new System.Collections.Generic.List<DataTableType>{ 
                            new DataTableType(DataTypeType.int321, false, 0, false, DataSheetDataUnitType.none),
                            new DataTableType(DataTypeType.visibleString1, false, 0, false, DataSheetDataUnitType.none),
                            new DataTableType(DataTypeType.visibleString1, false, 0, false, DataSheetDataUnitType.none)
                        }))
                    },
                    { CableDataNameType.ImageID, new DatasheetParameterDefinition(
                        "ImageID",
                        "id of the image",
                        "image file id",
                        new DataType(DataTypeType.visibleString, false, 0, false, DataSheetDataUnitType.none)
                        )
                    },
                    { CableDataNameType.CableType, new DatasheetParameterDefinition(
                        "CableType",
                        "type of the cable",
                        "type of the cable cf. CableDSTypeEnum",
                        new DataType(DataTypeType.uint32, false, 0, false, DataSheetDataUnitType.none)
                        )
                    },
                    { CableDataNameType.CompatibleEndA, new DatasheetParameterDefinition(
                        "CompatibleEndA",
                        "Compatible end A",
                        "Possible device connected to the first side. This is a regular expression",
                        new DataType(DataTypeType.visibleString, false, 0, false, DataSheetDataUnitType.none)
                        )
                    },
                    { CableDataNameType.CompatibleEndB, new DatasheetParameterDefinition(
                        "CompatibleEndB",
                        "Compatible end B",
                        "Possible device connected to the second side. THis is a regular expression",
                        new DataType(DataTypeType.visibleString, false, 0, false, DataSheetDataUnitType.none)
                        )
                    },
                    { CableDataNameType.CableLength, new DatasheetParameterDefinition(
                        "CableLength",
                        "Cable length",
                        "Length of the cable if not set the length is configurable",
                        new DataType(DataTypeType.real64, false, 0, false, DataSheetDataUnitType.none, true, DataSheetDataUnitType.metre)
                        )
                    },
                    { CableDataNameType.PossibleCableLengths, new DatasheetParameterDefinition(
                        "PossibleCableLengths",
                        "configurable cable length",
                        "Array with possible calbe lengths if not set the length \nis fixed (cf. CableLength) or free configurable\n",
                        new MultiDataTableType(new System.Collections.Generic.List<DataTableType>{ 
                            new DataTableType(DataTypeType.real641, false, 0, false, DataSheetDataUnitType.none, true, DataSheetDataUnitType.metre) }))
                    },
                    { CableDataNameType.MaxCableLength, new DatasheetParameterDefinition(
                        "MaxCableLength",
                        "maximal cable length",
                        "maximal length of the cable if not set there is no maximum",
                        new DataType(DataTypeType.real64, false, 0, false, DataSheetDataUnitType.none, true, DataSheetDataUnitType.metre)
                        )
                    }
                };
            }
        }
    }

    public class DatasheetParameterDefinition
    {
        public DatasheetParameterDefinition(string enumName, string visName, string comment, IDataType dataTyp)
        {
            VisualName = visName;
            EnumName = enumName;
            Comment = comment;
            DataTyp = dataTyp;
        }
        public DatasheetParameterDefinition(DatasheetParameterDefinition toBeCloned)
        {
            VisualName = toBeCloned.VisualName;
            EnumName = toBeCloned.EnumName;
            Comment = toBeCloned.Comment;
            DataTyp = toBeCloned.DataTyp.DeepClone();
        }

        public string VisualName { get; private set; }
        public string EnumName { get; private set; }
        public string Comment { get; private set; }
        public IDataType DataTyp { get; private set; }
        public string Value
        {
            get
            {
                return DataTyp.Value;
            }
            set
            {
                DataTyp.Value = ParseCultureIndependentNumber(value, DataTyp);
            }
        }
        public string UnitString
        {
            get
            {
                return DataTyp.GetUnitString();
            }
        }

        private static string ParseCultureIndependentNumber(string value, IDataType t)
        {
            if (t.GetType() != typeof(DataType))
                return value;
            DataType dt = (DataType)t;

            if (dt.type == DataTypeType.real32 || dt.type == DataTypeType.real64)
            {
                int dot = value.Count(f => f == '.');
                if (value.Count(f => f == ',') == 1 && dot == 0)
                {
                    return double.Parse(value, System.Globalization.CultureInfo.GetCultureInfo("de-DE")).ToString(System.Globalization.CultureInfo.InvariantCulture);
                }
            }
            return value;
        }
    }
}
