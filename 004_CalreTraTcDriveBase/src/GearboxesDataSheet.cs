using System;
using System.Xml.Serialization;

namespace CalreTra.TcDriveBase
{
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "", IsNullable = false)]
    public class MotorAddendaDataSheet {

        private string dataVersionField;

        private VendorType vendorField;

        private AddFileType additionalFilesField;

        private GroupType[] motorSizeGroupsField;

        private GroupType[] motorSeriesGroupsField;

        private MotorAddendumType[] motorAddendaField;

        private MotorAddendaDataSheetParametersets parametersetsField;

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
        [System.Xml.Serialization.XmlArrayItemAttribute("MotorSizeGroup", IsNullable = false)]
        public GroupType[] MotorSizeGroups {
            get {
                return this.motorSizeGroupsField;
            }
            set {
                this.motorSizeGroupsField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute("MotorSeriesGroup", IsNullable = false)]
        public GroupType[] MotorSeriesGroups {
            get {
                return this.motorSeriesGroupsField;
            }
            set {
                this.motorSeriesGroupsField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute("MotorAddendum", IsNullable = false)]
        public MotorAddendumType[] MotorAddenda {
            get {
                return this.motorAddendaField;
            }
            set {
                this.motorAddendaField = value;
            }
        }

        /// <remarks/>
        public MotorAddendaDataSheetParametersets Parametersets {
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

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public System.Version ActualSchemaVersion
        {
            get {
                return new Version("1.4.0");
            }
        }
    }


    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class MotorAddendumType : ElementBaseType
    {

        private string seriesTypeField;

        private string sizeTypeField;

        private NameType[] nameField;

        private string flangeTypeField;

        private string bearingATypeField;

        private string bearingBTypeField;

        private string shaftMaterialField;

        private string a_FlangeScrewingField;

        private string b_FlangeScrewingField;

        private MotorAddendumParameterType[] parameterField;

        /// <remarks/>
        public string SeriesType
        {
            get
            {
                return this.seriesTypeField;
            }
            set
            {
                this.seriesTypeField = value;
            }
        }

        /// <remarks/>
        public string SizeType
        {
            get
            {
                return this.sizeTypeField;
            }
            set
            {
                this.sizeTypeField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Name")]
        public NameType[] Name
        {
            get
            {
                return this.nameField;
            }
            set
            {
                this.nameField = value;
            }
        }

        /// <remarks/>
        public string FlangeType
        {
            get
            {
                return this.flangeTypeField;
            }
            set
            {
                this.flangeTypeField = value;
            }
        }

        /// <remarks/>
        public string BearingAType
        {
            get
            {
                return this.bearingATypeField;
            }
            set
            {
                this.bearingATypeField = value;
            }
        }

        /// <remarks/>
        public string BearingBType
        {
            get
            {
                return this.bearingBTypeField;
            }
            set
            {
                this.bearingBTypeField = value;
            }
        }

        /// <remarks/>
        public string ShaftMaterial
        {
            get
            {
                return this.shaftMaterialField;
            }
            set
            {
                this.shaftMaterialField = value;
            }
        }

        /// <remarks/>
        public string A_FlangeScrewing
        {
            get
            {
                return this.a_FlangeScrewingField;
            }
            set
            {
                this.a_FlangeScrewingField = value;
            }
        }

        /// <remarks/>
        public string B_FlangeScrewing
        {
            get
            {
                return this.b_FlangeScrewingField;
            }
            set
            {
                this.b_FlangeScrewingField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Parameter")]
        public MotorAddendumParameterType[] Parameter
        {
            get
            {
                return this.parameterField;
            }
            set
            {
                this.parameterField = value;
            }
        }
    }
}
