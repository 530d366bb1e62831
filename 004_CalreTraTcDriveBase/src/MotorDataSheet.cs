namespace CalreTra.TcDriveBase
{
    using System;
    using System.Xml.Serialization;

    /// <summary>
    /// Datenblatt 
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class MotorDataSheet
    {
        /// <summary>
        /// Datenstand
        /// </summary>
        private string dataVersionField;

        /// <summary>
        /// Vendor Element.
        /// </summary>
        private DSVendorType vendorField;

        /// <summary>
        /// MotorGroup Element.
        /// </summary>
        private DSMotorGroupType[] motorGroupsField;

        /// <summary>
        /// Motoren
        /// </summary>
        private DSMotorType[] motorsField;

        /// <summary>
        /// Motoren und Bremseparameter
        /// </summary>
        private MotorDataSheetParametersets parametersetsField;

        /// <summary>
        /// Datum
        /// </summary>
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
        public DSVendorType Vendor {
            get {
                return this.vendorField;
            }
            set {
                this.vendorField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute("MotorGroup", IsNullable=false)]
        public DSMotorGroupType[] MotorGroups {
            get {
                return this.motorGroupsField;
            }
            set {
                this.motorGroupsField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute("Motor", IsNullable=false)]
        public DSMotorType[] Motors {
            get {
                return this.motorsField;
            }
            set {
                this.motorsField = value;
            }
        }
        
        /// <remarks/>
        public MotorDataSheetParametersets Parametersets {
            get {
                return this.parametersetsField;
            }
            set {
                this.parametersetsField = value;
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
    public class DSVendorType {
        
        /// <remarks/>
        private string nameField;

        /// <remarks/>
        private NameType[] displayNameField;

        /// <remarks/>
        public string Name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("DisplayName")]
        public NameType[] DisplayName {
            get {
                return this.displayNameField;
            }
            set {
                this.displayNameField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class DSMotorGroupType {
        
        /// <remarks/>
        private MotorGroupTypeType typeField;

        /// <remarks/>
        private NameType[] displayNameField;

        /// <remarks/>
        private NameType[] commentField;

        /// <remarks/>
        public MotorGroupTypeType Type {
            get {
                return this.typeField;
            }
            set {
                this.typeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("DisplayName")]
        public NameType[] DisplayName {
            get {
                return this.displayNameField;
            }
            set {
                this.displayNameField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Comment")]
        public NameType[] Comment {
            get {
                return this.commentField;
            }
            set {
                this.commentField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class MotorGroupTypeType {
        
        /// <remarks/>
        private string sortOrderField;

        /// <remarks/>
        private string valueField;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string SortOrder {
            get {
                return this.sortOrderField;
            }
            set {
                this.sortOrderField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlTextAttribute()]
        public string Value {
            get {
                return this.valueField;
            }
            set {
                this.valueField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class DSMotorType {
        
        /// <remarks/>
        private string orderCodeField;

        /// <remarks/>
        private string groupTypeField;

        /// <remarks/>
        private string electricMotorTypeField;

        /// <remarks/>
        private string motorfeedbackTypeField;

        /// <remarks/>
        private string motorbrakeTypeField;

        /// <remarks/>
        private string integratedServoDriveField;

        /// <remarks/>
        private string assemblyTypeField;

        /// <remarks/>
        private NameType[] commentField;

        /// <remarks/>
        private DSParameterType[] parameterField;

        /// <remarks/>
        public string OrderCode {
            get {
                return this.orderCodeField;
            }
            set {
                this.orderCodeField = value;
            }
        }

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
        public string ElectricMotorType {
            get {
                return this.electricMotorTypeField;
            }
            set {
                this.electricMotorTypeField = value;
            }
        }

        /// <remarks/>
        public string MotorfeedbackType {
            get {
                return this.motorfeedbackTypeField;
            }
            set {
                this.motorfeedbackTypeField = value;
            }
        }

        /// <remarks/>
        public string MotorbrakeType {
            get {
                return this.motorbrakeTypeField;
            }
            set {
                this.motorbrakeTypeField = value;
            }
        }

        /// <remarks/>
        public string IntegratedServoDrive {
            get {
                return this.integratedServoDriveField;
            }
            set {
                this.integratedServoDriveField = value;
            }
        }

        /// <remarks/>
        public string AssemblyType {
            get {
                return this.assemblyTypeField;
            }
            set {
                this.assemblyTypeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Comment")]
        public NameType[] Comment {
            get {
                return this.commentField;
            }
            set {
                this.commentField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Parameter")]
        public DSParameterType[] Parameter {
            get {
                return this.parameterField;
            }
            set {
                this.parameterField = value;
            }
        }

        /// <summary>
        /// Expliziter Datenstand
        /// </summary>
        public string SchemaVersion { get; set; }

        /// <summary>
        /// Expliziter Datenstand
        /// </summary>
        public string DataVersion { get; set; }

        /// <summary>
        /// Vendorname
        /// </summary>
        public string VendorName { get; set; }

        /// <summary>
        /// Von Wechselstrommotor kommend?
        /// </summary>
        public bool IsAc { get; set; }

        /// <summary>
        /// Konstruktionstyp
        /// </summary>
        public ConstrTypeType ConstructType { get; set; }

        /// <summary>
        /// Ist der Motor rotativ?
        /// </summary>
        public bool IsRotary
        {
            get
            {
                return (this.ConstructType == ConstrTypeType.SyncRot
                    || this.ConstructType == ConstrTypeType.SyncLinActuator
                    || this.ConstructType == ConstrTypeType.AsyncRot
                    || this.ConstructType == ConstrTypeType.BLDCRot
                    || this.ConstructType == ConstrTypeType.StepperRot);
            }
        }
        /// <summary>
        /// Ist eine Motorbremse angegeben
        /// </summary>
        [XmlIgnore]
        public bool HasBrake
        {
            get { return !string.IsNullOrEmpty(MotorbrakeType); }
        }
        /// <summary>
        /// Ist eine Privalix Wellenart angegeben
        /// </summary>
        public bool IsPrivalixMotorShaftSpeicified { get; set; }

        /// <summary>
        /// Wellenart
        /// </summary>
        public PrivalixMotorShaft ShaftType { get; set; }
        /// <summary>
        /// Sind Parameter gefüllt ? oder liegen Sie in den Setelementen im Wrapper
        /// </summary>
        [XmlIgnore]
        public bool IsOwnParametersFilled { get; set; }
    }

    /// <summary>
    /// Parameter und Wert 
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class DSParameterType {
        
        /// <remarks/>
        private NameType commentField;

        /// <remarks/>
        private DataNameType nameField;

        /// <remarks/>
        public NameType Comment {
            get {
                return this.commentField;
            }
            set {
                this.commentField = value;
            }
        }
        
        /// <remarks/>
        public DataNameType Name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }

        /// <summary>
        /// Default constructor
        /// </summary>
        public DSParameterType()
        {
        }

        /// <summary>
        /// Copy constructor
        /// </summary>
        /// <param name="otherPara"></param>
        public DSParameterType(DSParameterType otherPara)
        {
            this.Comment = otherPara.Comment != null ? otherPara.Comment.Clone() : null;
            this.Name = otherPara.Name;
            if (otherPara.Data != null)
            {
                this.Data = new ParameterTypeData(otherPara.Data);
            }
            if (otherPara.DataTable != null)
            {
                int n = otherPara.DataTable.Length;
                if (n > 0)
                {
                    this.DataTable = new ParameterTypeDataTable[n];
                    for (int i = 0; i < n; i++)
                    {
                        var dTable = otherPara.DataTable[i];
                        this.DataTable[i] = new ParameterTypeDataTable(dTable);
                    }
                }
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Data", typeof(ParameterTypeData))]
        public ParameterTypeData Data{
            get {
                return this.dataField;
            }
            set {
                this.dataField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("DataTable", typeof(ParameterTypeDataTable))]
        public ParameterTypeDataTable[] DataTable {
            get {
                return this.dataTableField;
            }
            set {
                this.dataTableField = value;
            }
        }

        /// <remarks/>
        private ParameterTypeData dataField;

        /// <remarks/>
        private ParameterTypeDataTable[] dataTableField;
    }

    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class ParameterTypeData {
        
        /// <remarks/>
        private DataTypeType typeField;
        
        /// <remarks/>
        private int unitPrefixField;
        
        /// <remarks/>
        private bool unitPrefixFieldSpecified;
        
        /// <remarks/>
        private DataSheetDataUnitType unitSiNumeratorField;
        
        /// <remarks/>
        private bool unitSiNumeratorFieldSpecified;
        
        /// <remarks/>
        private DataSheetDataUnitType unitSiDenominatorField;
        
        /// <remarks/>
        private bool unitSiDenominatorFieldSpecified;
        
        /// <remarks/>
        private string valueField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public DataTypeType type {
            get {
                return this.typeField;
            }
            set {
                this.typeField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int unitPrefix {
            get {
                return this.unitPrefixField;
            }
            set {
                this.unitPrefixField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool unitPrefixSpecified {
            get {
                return this.unitPrefixFieldSpecified;
            }
            set {
                this.unitPrefixFieldSpecified = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public DataSheetDataUnitType unitSiNumerator {
            get {
                return this.unitSiNumeratorField;
            }
            set {
                this.unitSiNumeratorField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool unitSiNumeratorSpecified {
            get {
                return this.unitSiNumeratorFieldSpecified;
            }
            set {
                this.unitSiNumeratorFieldSpecified = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public DataSheetDataUnitType unitSiDenominator {
            get {
                return this.unitSiDenominatorField;
            }
            set {
                this.unitSiDenominatorField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool unitSiDenominatorSpecified {
            get {
                return this.unitSiDenominatorFieldSpecified;
            }
            set {
                this.unitSiDenominatorFieldSpecified = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlTextAttribute()]
        public string Value {
            get {
                return this.valueField;
            }
            set {
                this.valueField = value;
            }
        }

        /// <summary>
        /// Default constructor
        /// </summary>
        public ParameterTypeData()
        {
        }

        /// <summary>
        /// Copy constructor
        /// </summary>
        /// <param name="otherData"></param>
        public ParameterTypeData(ParameterTypeData otherData)
        {
            this.type = otherData.type;
            this.unitPrefix = otherData.unitPrefix;
            this.unitPrefixSpecified = otherData.unitPrefixSpecified;
            this.unitSiNumerator = otherData.unitSiNumerator;
            this.unitSiNumeratorSpecified = otherData.unitSiNumeratorSpecified;
            this.unitSiDenominator = otherData.unitSiDenominator;
            this.unitSiDenominatorSpecified = otherData.unitSiDenominatorSpecified;
            this.Value = otherData.Value;
        }

        /// <summary>
        /// Ermittle den Anzeigeeinheitenstring, 
        /// Zähler + "/" + Nenner , falls der Zähler vorhanden ist
        /// sonst 1 + "/" + Nenner falls der Nenner vorhanden ist
        /// sonst ""
        /// </summary>
        /// <returns></returns>
        public string GetDisplayUnit()
        {
            string displUnit = "";

            if (this.unitSiNumerator != 0)
            {
                displUnit = this.unitSiNumerator.ToString();
                if (this.unitSiDenominator != 0)
                {
                    displUnit = displUnit + "/" + this.unitSiDenominator.ToString();
                }
            }
            else
            {
                if (this.unitSiDenominator != 0)
                {
                    displUnit = "1/" + this.unitSiDenominator.ToString();
                }
            }
            return displUnit;
        }

    }

    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class ParameterTypeDataTable {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("item")]
        public double[] item {
            get {
                return this.itemField;
            }
            set {
                this.itemField = value;
            }
        }
        
        /// <remarks/>
        private double[] itemField;
        
        /// <remarks/>
        private DataTypeType typeField;
        
        /// <remarks/>
        private int unitPrefixField;
        
        /// <remarks/>
        private bool unitPrefixFieldSpecified;
        
        /// <remarks/>
        private DataSheetDataUnitType unitSiNumeratorField;
        
        /// <remarks/>
        private bool unitSiNumeratorFieldSpecified;
        
        /// <remarks/>
        private DataSheetDataUnitType unitSiDenominatorField;
        
        /// <remarks/>
        private bool unitSiDenominatorFieldSpecified;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public DataTypeType type {
            get {
                return this.typeField;
            }
            set {
                this.typeField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int unitPrefix {
            get {
                return this.unitPrefixField;
            }
            set {
                this.unitPrefixField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool unitPrefixSpecified {
            get {
                return this.unitPrefixFieldSpecified;
            }
            set {
                this.unitPrefixFieldSpecified = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public DataSheetDataUnitType unitSiNumerator {
            get {
                return this.unitSiNumeratorField;
            }
            set {
                this.unitSiNumeratorField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool unitSiNumeratorSpecified {
            get {
                return this.unitSiNumeratorFieldSpecified;
            }
            set {
                this.unitSiNumeratorFieldSpecified = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public DataSheetDataUnitType unitSiDenominator {
            get {
                return this.unitSiDenominatorField;
            }
            set {
                this.unitSiDenominatorField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool unitSiDenominatorSpecified {
            get {
                return this.unitSiDenominatorFieldSpecified;
            }
            set {
                this.unitSiDenominatorFieldSpecified = value;
            }
        }
        /// <summary>
        /// Default constructor
        /// </summary>
        public ParameterTypeDataTable()
        {
        }

        /// <summary>
        /// Copy constructor
        /// </summary>
        /// <param name="otherTable"></param>
        public ParameterTypeDataTable(ParameterTypeDataTable otherTable)
        {
            this.type = otherTable.type;
            this.unitPrefix = otherTable.unitPrefix;
            this.unitPrefixSpecified = otherTable.unitPrefixSpecified;
            this.unitSiNumerator = otherTable.unitSiNumerator;
            this.unitSiNumeratorSpecified = otherTable.unitSiNumeratorSpecified;
            this.unitSiDenominator = otherTable.unitSiDenominator;
            this.unitSiDenominatorSpecified = otherTable.unitSiDenominatorSpecified;

            if (otherTable.item != null)
            {
                int n = otherTable.item.Length;
                if (n > 0)
                {
                    this.item = new double[n];
                    for (int i = 0; i < n; i++)
                    {
                        this.item[i] = otherTable.item[i];
                    }
                }
            }
        }
        /// <summary>
        /// Ermittle den Anzeigeeinheitenstring, 
        /// Zähler + "/" + Nenner , falls der Zähler vorhanden ist
        /// sonst 1 + "/" + Nenner falls der Nenner vorhanden ist
        /// sonst ""
        /// </summary>
        /// <returns></returns>
        public string GetDisplayUnit()
        {
            string displUnit = "";

            if (this.unitSiNumerator != 0)
            {
                displUnit = this.unitSiNumerator.ToString();
                if (this.unitSiDenominator != 0)
                {
                    displUnit = displUnit + "/" + this.unitSiDenominator.ToString();
                }
            }
            else
            {
                if (this.unitSiDenominator != 0)
                {
                    displUnit = "1/" + this.unitSiDenominator.ToString();
                }
            }
            return displUnit;
        }

    }
    /// <summary>
    /// Motoren und Bremsenparameter
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlType(AnonymousType = true)]
    public class MotorDataSheetParametersets {
        
        /// <remarks/>
        private DSParametersetType[] electricMotorParametersetField;

        /// <remarks/>
        private MotorDataSheetParametersetsMotorbrakeParameterset[] motorbrakeParametersetField;

        /// <remarks/>
        private MotorDataSheetParametersetsAssemblyParameterset[] assemblyParametersetField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("ElectricMotorParameterset")]
        public DSParametersetType[] ElectricMotorParameterset {
            get {
                return this.electricMotorParametersetField;
            }
            set {
                this.electricMotorParametersetField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("MotorbrakeParameterset")]
        public MotorDataSheetParametersetsMotorbrakeParameterset[] MotorbrakeParameterset {
            get {
                return this.motorbrakeParametersetField;
            }
            set {
                this.motorbrakeParametersetField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("AssemblyParameterset")]
        public MotorDataSheetParametersetsAssemblyParameterset[] AssemblyParameterset {
            get {
                return this.assemblyParametersetField;
            }
            set {
                this.assemblyParametersetField = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlType(AnonymousType = true)]
    public class MotorDataSheetParametersetsMotorbrakeParameterset {
        
        /// <remarks/>
        private string motorbrakeTypeField;

        /// <remarks/>
        private DSParameterType[] parameterField;

        /// <remarks/>
        public string MotorbrakeType {
            get {
                return this.motorbrakeTypeField;
            }
            set {
                this.motorbrakeTypeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Parameter")]
        public DSParameterType[] Parameter {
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
    [System.Xml.Serialization.XmlType(AnonymousType = true)]
    public class MotorDataSheetParametersetsAssemblyParameterset {
        
        /// <remarks/>
        private string assemblyTypeField;

        /// <remarks/>
        private DSParameterType[] parameterField;

        /// <remarks/>
        public string AssemblyType {
            get {
                return this.assemblyTypeField;
            }
            set {
                this.assemblyTypeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Parameter")]
        public DSParameterType[] Parameter {
            get {
                return this.parameterField;
            }
            set {
                this.parameterField = value;
            }
        }
    }
    /// <summary>
    /// Definition von Motoren und Bremsenparameter
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class DSParametersetType
    {

        /// <remarks/>
        private string electricMotorTypeField;

        /// <remarks/>
        private NameType[] commentField;

        /// <remarks/>
        private DSParameterType[] parameterField;

        /// <remarks/>
        public string ElectricMotorType
        {
            get
            {
                return this.electricMotorTypeField;
            }
            set
            {
                this.electricMotorTypeField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Comment")]
        public NameType[] Comment
        {
            get
            {
                return this.commentField;
            }
            set
            {
                this.commentField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Parameter")]
        public DSParameterType[] Parameter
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
        /// <summary>
        /// Suche im Parametersatz nach dem angegebenen Parameter
        /// </summary>
        /// <param name="dataName"></param>
        /// <returns></returns>
        public DSParameterType Find(DataNameType dataName)
        {
            if (this.Parameter != null)
            {
                foreach (var para in this.Parameter)
                {
                    if (para.Name == dataName)
                    {
                        return para;
                    }
                }
            }
            return null;
        }
    }
}
