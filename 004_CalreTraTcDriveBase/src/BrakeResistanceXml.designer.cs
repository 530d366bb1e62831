namespace CalreTra.TcDriveBase {
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute("BrakeResistancesDataSheet", Namespace="", IsNullable=false)]
    public class BrakeResistancesDataSheet {
        private string dataVersionField;
        
        private VendorType vendorField;
        
        private AddFileType additionalFilesField;
        
        private GroupType[] brakeResistanceGroupsField;
        
        private BrakeResistanceType[] brakeResistancesField;
        
        private SignatureType signatureField;
        
        private string schemaVersionField;
        
        public string DataVersion {
            get {
                return this.dataVersionField;
            }
            set {
                this.dataVersionField = value;
            }
        }
        
        public VendorType Vendor {
            get {
                return this.vendorField;
            }
            set {
                this.vendorField = value;
            }
        }
        
        public AddFileType AdditionalFiles {
            get {
                return this.additionalFilesField;
            }
            set {
                this.additionalFilesField = value;
            }
        }
        
        [System.Xml.Serialization.XmlArrayItemAttribute("BrakeResistanceGroup", IsNullable=false)]
        public GroupType[] BrakeResistanceGroups {
            get {
                return this.brakeResistanceGroupsField;
            }
            set {
                this.brakeResistanceGroupsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlArrayItemAttribute("BrakeResistance", IsNullable=false)]
        public BrakeResistanceType[] BrakeResistances {
            get {
                return this.brakeResistancesField;
            }
            set {
                this.brakeResistancesField = value;
            }
        }
        
        public SignatureType Signature {
            get {
                return this.signatureField;
            }
            set {
                this.signatureField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string SchemaVersion {
            get {
                return this.schemaVersionField;
            }
            set {
                this.schemaVersionField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public System.Version  ActualSchemaVersion {
            get { return new System.Version("1.1.2"); }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class VendorType {
        private string nameField;

        private NameType displayNameField;

        private NameType streetField;

        private NameType houseNumberField;

        private NameType postalCodeField;

        private NameType cityField;

        private NameType countryField;

        private NameType homepageField;

        private NameType telephoneField;

        private NameType infoEmailField;

        public string Name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }

        public NameType DisplayName
        {
            get
            {
                return this.displayNameField;
            }
            set
            {
                this.displayNameField = value;
            }
        }

        public NameType Street
        {
            get
            {
                return this.streetField;
            }
            set
            {
                this.streetField = value;
            }
        }

        public NameType HouseNumber
        {
            get
            {
                return this.houseNumberField;
            }
            set
            {
                this.houseNumberField = value;
            }
        }

        public NameType PostalCode
        {
            get
            {
                return this.postalCodeField;
            }
            set
            {
                this.postalCodeField = value;
            }
        }

        public NameType City
        {
            get
            {
                return this.cityField;
            }
            set
            {
                this.cityField = value;
            }
        }

        public NameType Country
        {
            get
            {
                return this.countryField;
            }
            set
            {
                this.countryField = value;
            }
        }

        public NameType Homepage
        {
            get
            {
                return this.homepageField;
            }
            set
            {
                this.homepageField = value;
            }
        }

        public NameType Telephone
        {
            get
            {
                return this.telephoneField;
            }
            set
            {
                this.telephoneField = value;
            }
        }

        public NameType InfoEmail
        {
            get
            {
                return this.infoEmailField;
            }
            set
            {
                this.infoEmailField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class AddFileType {
        
        private AddFileTypeTargetFile[] targetFileField;
        
        private string orderCodeSubstitutionField;
        
        [System.Xml.Serialization.XmlElementAttribute("TargetFile")]
        public AddFileTypeTargetFile[] TargetFile {
            get {
                return this.targetFileField;
            }
            set {
                this.targetFileField = value;
            }
        }
        
        public string OrderCodeSubstitution {
            get {
                return this.orderCodeSubstitutionField;
            }
            set {
                this.orderCodeSubstitutionField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class AddFileTypeTargetFile {
        
        private string nameField;
        
        private AddFileTypeTargetFileFile[] fileField;
        
        public string Name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("File")]
        public AddFileTypeTargetFileFile[] File {
            get {
                return this.fileField;
            }
            set {
                this.fileField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class AddFileTypeTargetFileFile {
        
        private string idField;
        
        private NameType[] titleField;
        
        private string sourceFileField;
        
        public string ID {
            get {
                return this.idField;
            }
            set {
                this.idField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("Title")]
        public NameType[] Title {
            get {
                return this.titleField;
            }
            set {
                this.titleField = value;
            }
        }

        public string SourceFile {
            get {
                return this.sourceFileField;
            }
            set {
                this.sourceFileField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class GroupType {
        
        private GroupTypeType typeField;
        
        private NameType displayNameField;
        
        private NameType commentField;
        
        public GroupTypeType Type {
            get {
                return this.typeField;
            }
            set {
                this.typeField = value;
            }
        }
        
        public NameType DisplayName {
            get {
                return this.displayNameField;
            }
            set {
                this.displayNameField = value;
            }
        }
        
        public NameType Comment {
            get {
                return this.commentField;
            }
            set {
                this.commentField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class BrakeResistanceType : ElementBaseType {
        
        private string groupTypeField;
        
        private NameType[] nameField;
        
        private BrakeResistanceParameterType[] parameterField;
        
        public string GroupType {
            get {
                return this.groupTypeField;
            }
            set {
                this.groupTypeField = value;
            }
        }
        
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
        
        [System.Xml.Serialization.XmlElementAttribute("Parameter")]
        public BrakeResistanceParameterType[] Parameter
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
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class BrakeResistanceParameterType : ParameterBaseType {
        
        private BrakeResistanceDataNameType nameField;
        
        private DataType dataField;
        
        private DataTableType[] dataTableField;
        
        public BrakeResistanceDataNameType Name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
        
        public DataType Data
        {
            get
            {
                return this.dataField;
            }
            set
            {
                this.dataField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("DataTable")]
        public DataTableType[] DataTable
        {
            get
            {
                return this.dataTableField;
            }
            set
            {
                this.dataTableField = value;
            }
        }

        public static System.Collections.Generic.Dictionary<BrakeResistanceDataNameType, DatasheetParameterDefinition> ParameterDefinition => new System.Collections.Generic.Dictionary<BrakeResistanceDataNameType, DatasheetParameterDefinition>() {
                { BrakeResistanceDataNameType.Documentation,
                  new DatasheetParameterDefinition("Documentation", "Documentation hyperlink", "Link to the documentation\n1st col: the lcid En-US = 1033, DE-DE = 1031, invariant = 127\n2nd col: the url hyperlink of the documentation\n3rd col: the id of the documentation\n",
                     new MultiDataTableType(new System.Collections.Generic.List<DataTableType>() {
                         new DataTableType(DataTypeType.int321, false, 0, false, DataSheetDataUnitType.none, false, DataSheetDataUnitType.none)  // lcid
                         ,new DataTableType(DataTypeType.visibleString1, false, 0, false, DataSheetDataUnitType.none, false, DataSheetDataUnitType.none) // url
                         , new DataTableType(DataTypeType.visibleString1, false, 0, false, DataSheetDataUnitType.none, false, DataSheetDataUnitType.none) // id
                     })
                  )
                },
                { BrakeResistanceDataNameType.ImageID,
                  new DatasheetParameterDefinition("ImageID", "id of the image", "image file id", new DataType(DataTypeType.visibleString, false, 0,false, DataSheetDataUnitType.none, false, DataSheetDataUnitType.none))
                },
                { BrakeResistanceDataNameType.DrawingID,
                  new DatasheetParameterDefinition("DrawingID", "id of the drawing", "Drawing file id", new DataType(DataTypeType.visibleString, false, 0,false, DataSheetDataUnitType.none, false, DataSheetDataUnitType.none))
                },
                { BrakeResistanceDataNameType.StepFile,
                  new DatasheetParameterDefinition("StepFile", "hyperlink to step file", "link to the stepfile", new DataType(DataTypeType.visibleString, false, 0,false, DataSheetDataUnitType.none, false, DataSheetDataUnitType.none))
                },
                { BrakeResistanceDataNameType.StepFileId,
                  new DatasheetParameterDefinition("StepFileId", "id of the step file", "id of the step file", new DataType(DataTypeType.visibleString, false, 0,false, DataSheetDataUnitType.none, false, DataSheetDataUnitType.none))
                },
                { BrakeResistanceDataNameType.IPclass,
                  new DatasheetParameterDefinition("IPclass", "Internal protection clas", "cf. IPClassEnumType. The number is mainly used directly (IP65 -> 65) For special stuff like IP69K cf. the enum definition", new DataType(DataTypeType.int16, false, 0,false, DataSheetDataUnitType.none, false, DataSheetDataUnitType.none))
                },
                { BrakeResistanceDataNameType.Usage,
                  new DatasheetParameterDefinition("Usage", "Usage", "usage if internally or externally used braking resistance. cf. ArticleUsageEnum \n0: External (0)\n1: Internal (1)\n", new DataType(DataTypeType.int8, false, 0,false, DataSheetDataUnitType.none, false, DataSheetDataUnitType.none))
                },
                { BrakeResistanceDataNameType.Weight,
                  new DatasheetParameterDefinition("Weight", "Weight", "over all weight of the brake resistance", new DataType(DataTypeType.real64, false, 0,false, DataSheetDataUnitType.none, true, DataSheetDataUnitType.kilogram))
                },
                { BrakeResistanceDataNameType.CompatibleDrive,
                  new DatasheetParameterDefinition("CompatibleDrive", "Compatible Drive", "Possible drives connected to the braking resistance. This is a regular expression", new DataType(DataTypeType.visibleString, false, 0,false, DataSheetDataUnitType.none, false, DataSheetDataUnitType.none))
                },
                { BrakeResistanceDataNameType.Resistance,
                  new DatasheetParameterDefinition("Resistance", "Resistance", "Resistance of the braking resistance", new DataType(DataTypeType.real64, false, 0,false, DataSheetDataUnitType.none, true, DataSheetDataUnitType.ohm))
                },
                { BrakeResistanceDataNameType.MaxDCLinkVoltage, new DatasheetParameterDefinition("MaxDCLinkVoltage", "maximal allowed dc link voltage", "maximal allowed dc link voltage (DC)", new DataType(DataTypeType.real64, false, 0,false, DataSheetDataUnitType.none, true, DataSheetDataUnitType.volt)) },
                { BrakeResistanceDataNameType.NominalPower, new DatasheetParameterDefinition("NominalPower", "Nominal allowed Power", "Nominal power of the braking resistance", new DataType(DataTypeType.real64, false, 0,false, DataSheetDataUnitType.none, true, DataSheetDataUnitType.watt)) },
                { BrakeResistanceDataNameType.OverloadFactor, 
                    new DatasheetParameterDefinition("OverloadFactor", "Overload Factor", 
                        "Overload factor for duty cycles < 100% First table duty cycle Second table overload factor", 
                        new MultiDataTableType(new System.Collections.Generic.List<DataTableType>() { new DataTableType(DataTypeType.real641, false, 0,false, DataSheetDataUnitType.none, false, DataSheetDataUnitType.none), new DataTableType(DataTypeType.real641, false, 0,false, DataSheetDataUnitType.none, false, DataSheetDataUnitType.none) }
                        )
                    )
                },
                { BrakeResistanceDataNameType.OverloadBaseTime, new DatasheetParameterDefinition("OverloadBaseTime","Overload base time", "Base time that is used for the overload factor table", new DataType(DataTypeType.real64, false, 0,false, DataSheetDataUnitType.none, true, DataSheetDataUnitType.second)) },
                { BrakeResistanceDataNameType.CableLength, new DatasheetParameterDefinition("CableLength", "CableLength", "If zero or not set the resistance has no cable on its own", new DataType(DataTypeType.real64, false, 0,false, DataSheetDataUnitType.none, true, DataSheetDataUnitType.metre)) },
                { BrakeResistanceDataNameType.OrderCode, new DatasheetParameterDefinition("OrderCode", "Order code", "order code of a brake resistor typed in by hand", new DataType(DataTypeType.visibleString, false, 0,false, DataSheetDataUnitType.none, false, DataSheetDataUnitType.none)) },
                
        };
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class DataType : IDataType
    {
        
        private DataTypeType typeField;
        
        private int unitPrefixField;
        
        private bool unitPrefixFieldSpecified;
        
        private DataSheetDataUnitType unitSiNumeratorField;
        
        private bool unitSiNumeratorFieldSpecified;
        
        private DataSheetDataUnitType unitSiDenominatorField;
        
        private bool unitSiDenominatorFieldSpecified;
        
        private string valueField;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public DataTypeType type {
            get {
                return this.typeField;
            }
            set {
                this.typeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int unitPrefix {
            get {
                return this.unitPrefixField;
            }
            set {
                this.unitPrefixField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool unitPrefixSpecified
        {
            get
            {
                return this.unitPrefixFieldSpecified;
            }
            set
            {
                this.unitPrefixFieldSpecified = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public DataSheetDataUnitType unitSiNumerator {
            get {
                return this.unitSiNumeratorField;
            }
            set {
                this.unitSiNumeratorField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool unitSiNumeratorSpecified
        {
            get
            {
                return this.unitSiNumeratorFieldSpecified;
            }
            set
            {
                this.unitSiNumeratorFieldSpecified = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public DataSheetDataUnitType unitSiDenominator {
            get {
                return this.unitSiDenominatorField;
            }
            set {
                this.unitSiDenominatorField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool unitSiDenominatorSpecified
        {
            get
            {
                return this.unitSiDenominatorFieldSpecified;
            }
            set
            {
                this.unitSiDenominatorFieldSpecified = value;
            }
        }

        [System.Xml.Serialization.XmlTextAttribute()]
        public string Value
        {
            get
            {
                return this.valueField;
            }
            set
            {
                this.valueField = value;
            }
        }

        public DataType() { }

        public DataType(DataTypeType type, bool unitPrefixIsSet = false, int unitPrefix = 0, bool unitDenomIsSet = false, DataSheetDataUnitType denom = DataSheetDataUnitType.none, bool unitNumIsSet = false, DataSheetDataUnitType num = DataSheetDataUnitType.none)
        {
            this.type = type;
            this.unitPrefixSpecified = unitPrefixIsSet;
            if (unitPrefixIsSet)
            {
                this.unitPrefix = unitPrefix;
            }
            this.unitSiDenominatorSpecified = unitDenomIsSet;
            if (unitDenomIsSet)
            {
                this.unitSiDenominator = denom;
            }
            this.unitSiNumeratorSpecified = unitNumIsSet;
            if (unitNumIsSet)
            {
                this.unitSiNumerator = num;
            }
            this.Value = "";
        }

        public DataType(DataType type)
        {
            this.type = type.type;
            this.unitPrefix = type.unitPrefix;
            this.unitPrefixSpecified = type.unitPrefixFieldSpecified;
            this.unitSiDenominator = type.unitSiDenominator;
            this.unitSiDenominatorSpecified = type.unitSiDenominatorSpecified;
            this.unitSiNumerator = type.unitSiNumerator;
            this.unitSiNumeratorSpecified = type.unitSiNumeratorSpecified;
            this.Value = type.Value;
        }

        [System.Xml.Serialization.XmlIgnore]
        public bool HasNoData => string.IsNullOrEmpty(this.Value);

        public IDataType DeepClone() => new DataType(this);

        [XmlIgnore]
        public System.Collections.Generic.List<DataSheetDataUnitType> UnitSiDenominator => new System.Collections.Generic.List<DataSheetDataUnitType>() {this.unitSiDenominator};

        public DataSheetDataUnitType GetUnitSiDenominator(int idx) => this.unitSiDenominator;

        public bool IsUnitSiDenominatorSpecified(int idx) => this.unitSiDenominatorSpecified;

        [XmlIgnore]
        public System.Collections.Generic.List<DataSheetDataUnitType> UnitSiNumerator => new System.Collections.Generic.List<DataSheetDataUnitType>() { this.unitSiNumerator };

        public DataSheetDataUnitType GetUnitSiNumerator(int idx) => this.unitSiNumerator;

        public bool IsUnitSiNumeratorSpecified(int idx) => this.unitSiNumeratorSpecified;

        public string GetUnitString()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            if (this.unitSiNumeratorSpecified)
            {
                sb.Append(this.unitSiNumerator.ToString());
            }
            else if (this.unitSiDenominatorSpecified)
            {
                sb.Append("1");
            }
            if (this.unitSiDenominatorSpecified)
            {
                sb.Append("/").Append(this.unitSiDenominator.ToString());
            }
            return sb.ToString();
        }

        public override string ToString()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            if (this.Value != null)
            {
                sb.Append(this.Value);
            }
            if (this.unitSiDenominatorSpecified || this.unitSiNumeratorSpecified)
            {
                sb.Append(" ");
            }
            if (this.unitSiNumeratorSpecified)
            {
                sb.Append(this.unitSiNumerator.ToString());
            }
            else if (this.unitSiDenominatorSpecified)
            {
                sb.Append("1");  // in case denominator was given but no numerator
            }

            if (this.unitSiDenominatorSpecified)
            {
                sb.Append("/").Append(this.unitSiDenominator.ToString());
            }
            return sb.ToString();
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class DataTableType : IDataType {
        
        private string[] itemField;
        
        private DataTypeType typeField;
        
        private int unitPrefixField;
        
        private bool unitPrefixFieldSpecified;
        
        private DataSheetDataUnitType unitSiNumeratorField;
        
        private bool unitSiNumeratorFieldSpecified;
        
        private DataSheetDataUnitType unitSiDenominatorField;
        
        private bool unitSiDenominatorFieldSpecified;
        
        [System.Xml.Serialization.XmlElementAttribute("item")]
        public string[] item {
            get {
                return this.itemField;
            }
            set {
                this.itemField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public DataTypeType type {
            get {
                return this.typeField;
            }
            set {
                this.typeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int unitPrefix {
            get {
                return this.unitPrefixField;
            }
            set {
                this.unitPrefixField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool unitPrefixSpecified
        {
            get
            {
                return this.unitPrefixFieldSpecified;
            }
            set
            {
                this.unitPrefixFieldSpecified = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public DataSheetDataUnitType unitSiNumerator {
            get {
                return this.unitSiNumeratorField;
            }
            set {
                this.unitSiNumeratorField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool unitSiNumeratorSpecified
        {
            get
            {
                return this.unitSiNumeratorFieldSpecified;
            }
            set
            {
                this.unitSiNumeratorFieldSpecified = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public DataSheetDataUnitType unitSiDenominator {
            get {
                return this.unitSiDenominatorField;
            }
            set {
                this.unitSiDenominatorField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool unitSiDenominatorSpecified
        {
            get
            {
                return this.unitSiDenominatorFieldSpecified;
            }
            set
            {
                this.unitSiDenominatorFieldSpecified = value;
            }
        }

        public DataTableType()
        {
        }

        public DataTableType(DataTypeType type, bool unitPrefixIsSet = false, int unitPrefix = 0, bool unitDenomIsSet = false, DataSheetDataUnitType denom = DataSheetDataUnitType.none, bool unitNumIsSet = false, DataSheetDataUnitType num = DataSheetDataUnitType.none)
        {
            this.type = type;
            this.unitPrefixSpecified = unitPrefixIsSet;
            if (unitPrefixIsSet)
            {
                this.unitPrefix = unitPrefix;
            }
            this.unitSiDenominatorSpecified = unitDenomIsSet;
            if (unitDenomIsSet)
            {
                this.unitSiDenominator = denom;
            }
            this.unitSiNumeratorSpecified = unitNumIsSet;
            if (unitNumIsSet)
            {
                this.unitSiNumerator = num;
            }
        }

        public double[] itemAsDouble { 
            get {
                double[] ret = new double[this.item.Length];
                for (int i = 0; i < this.item.Length; i++) {
                    ret[i] = double.Parse(this.item[i], System.Globalization.CultureInfo.InvariantCulture);
                }
                return ret;
            }
        }

        public int[] itemAsInt {
            get {
                int[] ret = new int[this.item.Length];
                for (int i = 0; i < this.item.Length; i++) {
                    ret[i] = int.Parse(this.item[i], System.Globalization.CultureInfo.InvariantCulture);
                }
                return ret;
            }
        }
        
        [System.Xml.Serialization.XmlIgnore]
        public string Value
        {
            get
            {
                if (this.item == null)
                {
                    return "[]";
                }
                System.Text.StringBuilder builder = new System.Text.StringBuilder("[");
                foreach (string str in this.item)
                {
                    builder.Append("'")
                        .Append(str)
                        .Append("'; ");
                }
                if (builder.Length > 2)
                {
                    builder.Remove(builder.Length - 2, 2);
                }
                builder.Append(']');
                return builder.ToString();
            }
            set {
                // Value looks like this:
                // [... list of values ...]
                // where values is a list of strings representing string values
                int b = value.IndexOf('[');
                int e = value.IndexOf(']');
                string[] vals = value.Substring(b + 1, e - b - 1).Split(';');
                if (vals.Length == 1 && vals[0].Trim() == "")
                {
                    this.item = new string[0];
                    return;
                }
                this.item = new string[vals.Length];
                int idx = 0;
                foreach (string v in vals)
                {
                    if (v != "") {
                        int b1 = v.IndexOf('\'');
                        int e1 = v.LastIndexOf('\'');
                        if (b1 != -1 && b1 != -1 && e1 > b1)
                        {
                            this.item[idx++] = v.Substring(b1 + 1, e1 - b1 - 1);
                        }
                        else
                        {
                            this.item[idx++] = v;
                        }
                    }
                }
                System.Array.Resize(ref this.itemField, idx);
            }
        }
        [System.Xml.Serialization.XmlIgnore]
        public bool HasNoData => (this.item == null || this.item.Length == 0);

        [XmlIgnore]
        public System.Collections.Generic.List<DataSheetDataUnitType> UnitSiDenominator => new System.Collections.Generic.List<DataSheetDataUnitType>() { this.unitSiDenominator };

        public DataSheetDataUnitType GetUnitSiDenominator(int idx) => this.unitSiDenominator;

        public bool IsUnitSiDenominatorSpecified(int idx) => this.unitSiDenominatorSpecified;

        [XmlIgnore]
        public System.Collections.Generic.List<DataSheetDataUnitType> UnitSiNumerator => new System.Collections.Generic.List<DataSheetDataUnitType>() { this.unitSiNumerator };

        public DataSheetDataUnitType GetUnitSiNumerator(int idx) => this.unitSiNumerator;

        public bool IsUnitSiNumeratorSpecified(int idx) => this.unitSiNumeratorSpecified;

        public IDataType DeepClone()
        {
            DataTableType clone = new DataTableType();
            clone.type = this.type;
            clone.unitPrefix = this.unitPrefix;
            clone.unitPrefixSpecified = this.unitPrefixSpecified;
            clone.unitSiDenominator = this.unitSiDenominator;
            clone.unitSiDenominatorSpecified = this.unitSiDenominatorSpecified;
            clone.unitSiNumerator = this.unitSiNumerator;
            clone.unitSiNumeratorSpecified = this.unitSiNumeratorSpecified;
            clone.item = this.item == null ? null : (string[])this.item.Clone();
            return clone;
        }

        public string GetUnitString()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            if (this.unitSiNumeratorSpecified)
            {
                sb.Append(this.unitSiNumerator.ToString());
            }
            else if (this.unitSiDenominatorSpecified)
            {
                sb.Append("1");
            }
            if (this.unitSiDenominatorSpecified)
            {
                sb.Append("/").Append(this.unitSiDenominator.ToString());
            }
            return sb.ToString();
        }

        public override string ToString()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            if (this.Value != null)
            {
                sb.Append(this.Value);
            }
            if (this.unitSiDenominatorSpecified || this.unitSiNumeratorSpecified)
            {
                sb.Append(" ");
            }
            if (this.unitSiNumeratorSpecified)
            {
                sb.Append(this.unitSiNumerator.ToString());
            }
            else if (this.unitSiDenominatorSpecified)
            {
                sb.Append("1");  // in case denominator was given but no numerator
            }

            if (this.unitSiDenominatorSpecified)
            {
                sb.Append("/").Append(this.unitSiDenominator.ToString());
            }
            return sb.ToString();
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(BrakeResistanceParameterType))]
    public class ParameterBaseType {
        
        private NameType commentField;
        
        public NameType Comment {
            get {
                return this.commentField;
            }
            set {
                this.commentField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(BrakeResistanceType))]
    public class ElementBaseType {
        
        private string orderCodeField;
        
        private NameType[] commentField;
        
        private ReleaseType[] releaseDefinitionField;

        public string OrderCode {
            get {
                return this.orderCodeField;
            }
            set {
                this.orderCodeField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("Comment")]
        public NameType[] Comment {
            get {
                return this.commentField;
            }
            set {
                this.commentField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("ReleaseDefinition")]
        public ReleaseType[] ReleaseDefinition {
            get {
                return this.releaseDefinitionField;
            }
            set {
                this.releaseDefinitionField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class ReleaseType {
        
        private ProgramEnumType programField;
        
        private ReleaseEnumType releaseStateField;

        public ProgramEnumType Program {
            get {
                return this.programField;
            }
            set {
                this.programField = value;
            }
        }
        
        public ReleaseEnumType ReleaseState {
            get {
                return this.releaseStateField;
            }
            set {
                this.releaseStateField = value;
            }
        }
    }
}
