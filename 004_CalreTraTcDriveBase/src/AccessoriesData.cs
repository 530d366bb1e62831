namespace CalreTra.TcDriveBase {
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public class AccessoriesDataSheet {
        
        private string dataVersionField;
        
        private VendorType vendorField;
        
        private AddFileType additionalFilesField;
        
        private GroupType[] accessoryGroupsField;
        
        private AccessoryType[] accessoriesField;
        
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
        [System.Xml.Serialization.XmlArrayItemAttribute("AccessoryGroup", IsNullable=false)]
        public GroupType[] AccessoryGroups {
            get {
                return this.accessoryGroupsField;
            }
            set {
                this.accessoryGroupsField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute("Accessory", IsNullable=false)]
        public AccessoryType[] Accessories {
            get {
                return this.accessoriesField;
            }
            set {
                this.accessoriesField = value;
            }
        }
        
        /// <remarks/>
        public SignatureType Signature {
            get {
                return this.signatureField;
            }
            set {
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

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public System.Version ActualSchemaVersion
        {
            get
            {
                return new System.Version("1.0.6");
            }
        }
        
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class AccessoryType : ElementBaseType {
        
        private string groupTypeField;
        
        private NameType[] nameField;
        
        private AccessoryParameterType[] parameterField;
        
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
        public AccessoryParameterType[] Parameter {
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
    public class AccessoryParameterType : ParameterBaseType {
        
        private AccessoryDataNameType nameField;
        
        private DataType dataField;
        
        private DataTableType[] dataTableField;
        
        /// <remarks/>
        public AccessoryDataNameType Name {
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

        /// <summary>
        /// static property to retrieve all predefined parameters from the schema.
        /// </summary>
        public static System.Collections.Generic.Dictionary<AccessoryDataNameType, DatasheetParameterDefinition> ParameterDefinition
        {
            get
            {
                return new System.Collections.Generic.Dictionary<AccessoryDataNameType, DatasheetParameterDefinition>
                 {
                  {   
                    AccessoryDataNameType.AdditonalDescriptionNote,
                        new DatasheetParameterDefinition
                        ("AdditonalDescriptionNote",
                         "Additional description",
                         "Additional description " +
                         "first column is the lcid " +
                         "En-US = 1033, " +
                         "DE-DE = 1031, " +
                         "invariant = 127 " +
                         "second column is the id of the documentation",
                         new MultiDataTableType(new System.Collections.Generic.List<DataTableType>() 
                            {  new DataTableType(DataTypeType.int321, false, 0,false, DataSheetDataUnitType.none, false, DataSheetDataUnitType.none),
                                new DataTableType(DataTypeType.visibleString1, false, 0,false, DataSheetDataUnitType.none, false, DataSheetDataUnitType.none)
                           }
                           )
                        )                    
                  },
                  {
                    AccessoryDataNameType.Documentation,
                        new DatasheetParameterDefinition
                        ("Documentation",
                         "Documentation hyperlink",
                         "Link to the documentation\n" +
                         "1st col: is the lcid " +
                         "En-US = 1033, " +
                         "DE-DE = 1031, " +
                         "invariant = 127\n" +
                         "2nd col: the url hyperlink of the documentation\n" +
                         "2nd col: is the id of the documentation\n",
                         new MultiDataTableType(new System.Collections.Generic.List<DataTableType>() 
                            {  new DataTableType(DataTypeType.int321, false, 0,false, DataSheetDataUnitType.none, false, DataSheetDataUnitType.none),
                                new DataTableType(DataTypeType.visibleString1, false, 0,false, DataSheetDataUnitType.none, false, DataSheetDataUnitType.none),
                                new DataTableType(DataTypeType.visibleString1, false, 0,false, DataSheetDataUnitType.none, false, DataSheetDataUnitType.none)
                           }
                           )
                        )                    
                  },
                  {
                    AccessoryDataNameType.ImageID,
                        new DatasheetParameterDefinition
                        ("ImageID",
                         "id of the image",
                         "image file id",
                          new DataType(DataTypeType.visibleString, false, 0,false, DataSheetDataUnitType.none, false, DataSheetDataUnitType.none)
                        )                    
                  },
                  {
                   AccessoryDataNameType.StepFile,
                        new DatasheetParameterDefinition
                        ("StepFile",
                         "hyperlink to step file",
                         "link to the stepfile",
                          new DataType(DataTypeType.visibleString, false, 0,false, DataSheetDataUnitType.none, false, DataSheetDataUnitType.none)
                        )                    
                  },
                  {
                   AccessoryDataNameType.StepFileId,
                        new DatasheetParameterDefinition
                        ("StepFileId",
                         "id of the step file",
                         "id of the step file",
                          new DataType(DataTypeType.visibleString, false, 0,false, DataSheetDataUnitType.none, false, DataSheetDataUnitType.none)
                        )                    
                  },
                  {
                   AccessoryDataNameType.MeasurementSheet,
                        new DatasheetParameterDefinition
                        ("MeasurementSheet",
                         "measurement sheet",
                         "index of the measuremenet sheet",
                          new DataType(DataTypeType.visibleString, false, 0,false, DataSheetDataUnitType.none, false, DataSheetDataUnitType.none)
                        )                    
                  },
                  {
                   AccessoryDataNameType.CompatibleDrive,
                        new DatasheetParameterDefinition
                        ("CompatibleDrive",
                         "Compatible Drive",
                         "Possible drives connected to the accessories. This is a regular expression.",
                          new DataType(DataTypeType.visibleString, false, 0,false, DataSheetDataUnitType.none, false, DataSheetDataUnitType.none)
                        )                    
                  },
                  {
                   AccessoryDataNameType.CompatibleProductGroup,
                        new DatasheetParameterDefinition
                        ("CompatibleProductGroup",
                         "Compatible Product Group",
                         "Possible product group used together with the the accessories. This is a regular expression.",
                          new DataType(DataTypeType.visibleString, false, 0,false, DataSheetDataUnitType.none, false, DataSheetDataUnitType.none)
                        )                    
                  },
                  {
                   AccessoryDataNameType.CompatibleCable,
                        new DatasheetParameterDefinition
                        ("CompatibleCable",
                         "Compatible cable",
                         "Accessory can be applied to this compatible cables. This is a regular expression",
                          new DataType(DataTypeType.visibleString, false, 0,false, DataSheetDataUnitType.none, false, DataSheetDataUnitType.none)
                        )                    
                  },
                  {
                   AccessoryDataNameType.CompatibleMotor,
                        new DatasheetParameterDefinition
                        ("CompatibleMotor",
                         "Compatible motor",
                         "Accessory can be applied to this compatible motors. This is a regular expression",
                          new DataType(DataTypeType.visibleString, false, 0,false, DataSheetDataUnitType.none, false, DataSheetDataUnitType.none)
                        )                    
                  },
                  {
                    AccessoryDataNameType.CompatibleBrakeResistance,
                        new DatasheetParameterDefinition
                        ("CompatibleBrakeResistance",
                         "Compatible brake resistance",
                         "Accessory can be applied to this compatible brake resistance " +
                         "This is a regular expression",
                          new DataType(DataTypeType.visibleString, false, 0,false, DataSheetDataUnitType.none, false, DataSheetDataUnitType.none)
                        )                    
                  },
                  {
                   AccessoryDataNameType.Length,
                        new DatasheetParameterDefinition
                        ("Length",
                         "length",
                         "Length of the accessory",
                          new DataType(DataTypeType.real64, false, 0,false, DataSheetDataUnitType.none, true,  DataSheetDataUnitType.metre)
                        )                    
                  },
                  {
                    AccessoryDataNameType.Mass,
                        new DatasheetParameterDefinition
                        ("Mass",
                         "mass",
                         "Mass of the accessory",
                          new DataType(DataTypeType.real64, false, 0,false, DataSheetDataUnitType.none,true, DataSheetDataUnitType.kilogram)
                        )                    
                  }, 
                  {
                   AccessoryDataNameType.SupplyType,
                        new DatasheetParameterDefinition
                        ("SupplyType",
                         "supply type",
                         "Supply Type ( (1) DC (2) 1-phase AC (4) 3-phase AC )",
                          new DataType(DataTypeType.int8, false, 0,false, DataSheetDataUnitType.none, false,  DataSheetDataUnitType.none)
                        )                    
                  }
              };
            }
        }
    }
}
