namespace CalreTra.TcDriveBase
{
    using System.Xml.Serialization;

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public partial class DrivesDataSheet
    {
        
        private string dataVersionField;
        
        private VendorType vendorField;

        private AddFileType additionalFilesField;
        
        private GroupType[] driveGroupsField;
        
        private DriveType[] drivesField;
        
        private DrivesDataSheetParametersets parametersetsField;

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
        [System.Xml.Serialization.XmlArrayItemAttribute("DriveGroup", IsNullable=false)]
        public GroupType[] DriveGroups {
            get {
                return this.driveGroupsField;
            }
            set {
                this.driveGroupsField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute("Drive", IsNullable=false)]
        public DriveType[] Drives {
            get {
                return this.drivesField;
            }
            set {
                this.drivesField = value;
            }
        }
        
        /// <remarks/>
        public DrivesDataSheetParametersets Parametersets {
            get {
                return this.parametersetsField;
            }
            set {
                this.parametersetsField = value;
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

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public System.Version ActualSchemaVersion
        {
            get
            {
                return new System.Version("1.3.3");
            }
        }
    }
}
