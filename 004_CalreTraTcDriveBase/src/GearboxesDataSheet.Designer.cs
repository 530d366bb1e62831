namespace CalreTra.TcDriveBase {
    using System.Xml.Serialization;

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public class GearboxesDataSheet {
        
        private string dataVersionField;

        private VendorType vendorField;

        private AddFileType additionalFilesField;

        private GroupType[] gearboxSizeGroupsField;

        private GroupType[] gearboxSeriesGroupsField;

        private GearboxType[] gearboxesField;

        private GearboxesDataSheetParametersets parametersetsField;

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
        [System.Xml.Serialization.XmlArrayItemAttribute("GearboxSizeGroup", IsNullable=false)]
        public GroupType[] GearboxSizeGroups {
            get {
                return this.gearboxSizeGroupsField;
            }
            set {
                this.gearboxSizeGroupsField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute("GearboxSeriesGroup", IsNullable=false)]
        public GroupType[] GearboxSeriesGroups {
            get {
                return this.gearboxSeriesGroupsField;
            }
            set {
                this.gearboxSeriesGroupsField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute("Gearbox", IsNullable=false)]
        public GearboxType[] Gearboxes {
            get {
                return this.gearboxesField;
            }
            set {
                this.gearboxesField = value;
            }
        }

        /// <remarks/>
        public GearboxesDataSheetParametersets Parametersets {
            get {
                return this.parametersetsField;
            }
            set {
                this.parametersetsField = value;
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

        /// <summary>
        /// actual schema version of the source code
        /// </summary>
        [XmlIgnore]
        public System.Version ActualSchemaVersion { get { return new System.Version("1.1.2"); } }
    }
}
