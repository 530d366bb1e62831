namespace CalreTra.TcDriveManagerLib {
    using System.Xml.Serialization;
    using System.Collections.Generic;
    using System;
    using System.Linq;
    using System.Text;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class DriveRefType : IDriveRefTypeContainer {
        
        private System.Collections.Generic.List<DriveRefType> itemField = new System.Collections.Generic.List<DriveRefType>();
        
        private int idField;
        
        private bool idFieldSpecified;
        
        private string fileNameField;
        
        [System.Xml.Serialization.XmlElementAttribute("Item")]
        public System.Collections.Generic.List<DriveRefType> Items {
            get {
                return this.itemField;
            }

            private set
            {
                this.itemField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int Id {
            get {
                return this.idField;
            }
            set {
                this.idField = value;
                this.IdSpecified = true;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IdSpecified {
            get {
                return this.idFieldSpecified;
            }
            set {
                this.idFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string FileName {
            get {
                return this.fileNameField;
            }
            set {
                this.fileNameField = value;
            }
        }

        [XmlIgnore]
        public TcDMDrive Data { get; set; }

        [XmlIgnore]
        public DriveRefType Parent { get; set; }

        public List<IDriveRefTypeContainer> ContainerItems {
            get
            {
                if (Items == null)
                    return null;
                return Items.ConvertAll(o => (IDriveRefTypeContainer)o);
            }
        }

        public void AddItem(DriveRefType child)
        {
            Items.Add(child);
            child.Parent = this;
        }

        public override string ToString()
        {
            if (Data != null)
                return Data.Name;
            return String.Empty;
        }

        public DriveRefType Clone()
        {
            DriveRefType clone = new DriveRefType();
            clone.FileName = FileName;
            clone.Data = Data;
            clone.Id = Id;
            foreach (var item in Items)
            {
                clone.AddItem(item.Clone());
            }
            return clone;
        }
    }

    public class RegenDCLinkConnetionType
    {
        public DriveRefType RegenDriveRef { get; set; }

        public List<IDriveRefTypeContainer> ConnectedDCLinkDriveRefContainer { get; set; }
    }

    public class RegenEnergyManagementType : Privalix.TcDriveCommon.Systems.ParameterBlock
    {
        private static readonly Privalix.TcDriveCommon.Systems.ParameterDefinition[] parameterDefinition = new Privalix.TcDriveCommon.Systems.ParameterDefinition[]
        {
            new Privalix.TcDriveCommon.Systems.DoubleParameterDefinition("UmainsPeakVoltage", 
                "Max. rectified mains voltage", Privalix.TcDriveCommon.Systems.UnitType.VOLTAGE, "U"),
            new Privalix.TcDriveCommon.Systems.DoubleParameterDefinition("PowerSupply_DcLinkVoltage_Online", 
                "Actual DC Link voltage", Privalix.TcDriveCommon.Systems.UnitType.VOLTAGE, "U"),
            new Privalix.TcDriveCommon.Systems.DoubleParameterDefinition("PowerSupplyRegeneratorSwitchOnVoltageThreshold", 
                "Switch-On voltage threshold", Privalix.TcDriveCommon.Systems.UnitType.VOLTAGE, "U"),
            new Privalix.TcDriveCommon.Systems.DoubleParameterDefinition("PowerSupplyRegeneratorSwitchOffVoltageThreshold", 
                "Voltage threshold max. power", Privalix.TcDriveCommon.Systems.UnitType.VOLTAGE, "U"),
            new Privalix.TcDriveCommon.Systems.DoubleParameterDefinition("EnergyStoredInDcLink", 
                "DCLink energy", Privalix.TcDriveCommon.Systems.UnitType.ENERGY, "Wh"),
            new Privalix.TcDriveCommon.Systems.DoubleParameterDefinition("EnergyFeedbackToMains", 
                "Recovery energy", Privalix.TcDriveCommon.Systems.UnitType.ENERGY, "Wh")
        };

        public RegenEnergyManagementType() 
            : base(parameterDefinition)
        {
        }

        public TcDriveBase.Models.DriveInfeedModuleModel DatabaseModel { get; set; }
       
        public double UmainsPeakVoltage
        {
            get
            {
                return GetParameter("UmainsPeakVoltage");
            }
            set
            {
                SetParameter("UmainsPeakVoltage", value);
            }
        }

        public double ActualDcLinkVoltage
        {
            get
            {
                return GetParameter("PowerSupply_DcLinkVoltage_Online");
            }
            set
            {
                SetParameter("PowerSupply_DcLinkVoltage_Online", value);
            }
        }

        public double SwitchOnVoltageThreshold
        {
            get
            {
                return GetParameter("PowerSupplyRegeneratorSwitchOnVoltageThreshold");
            }
            set
            {
                SetParameter("PowerSupplyRegeneratorSwitchOnVoltageThreshold", value);
            }
        }

        public double VoltageThresholdMaxPower
        {
            get
            {
                return GetParameter("PowerSupplyRegeneratorSwitchOffVoltageThreshold");
            }
            set
            {
                SetParameter("PowerSupplyRegeneratorSwitchOffVoltageThreshold", value);
            }
        }

        public double EnergyStoredInDcLink
        {
            get
            {
                return GetParameter("EnergyStoredInDcLink");
            }
            set
            {
                SetParameter("EnergyStoredInDcLink", value);
            }
        }

        public double EnergyFeedbackToMains
        {
            get
            {
                return GetParameter("EnergyFeedbackToMains");
            }
            set
            {
                SetParameter("EnergyFeedbackToMains", value);
            }
        }

        protected override string BaseTagName
        {
            get
            {
                return "Energy management of a regenerative module, e.g AX8820";
            }
        }

        protected override void checkParameter(uint idx)
        {
        }

        internal void CopyTo(RegenEnergyManagementType target) 
        {
            if(target != null) 
	        {
                target.UmainsPeakVoltage = UmainsPeakVoltage;
                target.ActualDcLinkVoltage = ActualDcLinkVoltage;
                target.SwitchOnVoltageThreshold = SwitchOnVoltageThreshold;
                target.VoltageThresholdMaxPower = VoltageThresholdMaxPower;
                target.EnergyStoredInDcLink = EnergyStoredInDcLink;
                target.EnergyFeedbackToMains = EnergyFeedbackToMains;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class DriveManagerPrjDCLinkGroup {
        
        private DriveRefType[] driveRefField;
        
        private int idField;
        
        private bool idFieldSpecified;
        
        private string nameField;
        
        [System.Xml.Serialization.XmlElementAttribute("DriveRef")]
        public DriveRefType[] DriveRef {
            get {
                return this.driveRefField;
            }
            set {
                this.driveRefField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int Id {
            get {
                return this.idField;
            }
            set {
                this.idField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IdSpecified {
            get {
                return this.idFieldSpecified;
            }
            set {
                this.idFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class InfeedType : IDriveTree {
        
        private InfeedTypePowerSupplyMains powerMains;
        
        private InfeedTypeDCLink dCLinkField;
        
        private ConnectedRegenType connectedRegenField;
        
        private InfeedTypeConnectedBleeder connectedBleederField;

        private object safetyField;

        private IDriveTree parent;

        public InfeedType(IDriveTree parent)
	    {
            this.parent = parent;
            // init power supply, mandatory parameter
            var drive = this.GetRootDMDrive();
		    if (drive.DataBaseType != null)
		    {
                var model = drive.DataBaseModel;
			    if ((model != null) && (model.InfeedModule != null))
			    {
                    powerMains = new InfeedTypePowerSupplyMains();
                    powerMains.DatabaseModel = model.InfeedModule;
			    }
            }
	    }
        
        public InfeedTypePowerSupplyMains PowerSupplyMains {
            get {
                return this.powerMains;
            }
            set {
                this.powerMains = value;
            }
        }
        
        public InfeedTypeDCLink DCLink {
            get {
                return this.dCLinkField;
            }
            set {
                this.dCLinkField = value;
            }
        }
        
        public ConnectedRegenType ConnectedRegen {
            get {
                return this.connectedRegenField;
            }
            set {
                this.connectedRegenField = value;
            }
        }
        
        public InfeedTypeConnectedBleeder ConnectedBleeder {
            get {
                return this.connectedBleederField;
            }
            set {
                this.connectedBleederField = value;
            }
        }
        
        public object Safety {
            get {
                return this.safetyField;
            }
            set {
                this.safetyField = value;
            }
        }

        internal void WriteXml(System.Xml.XmlWriter writer)
        {
            if (writer != null)
            {
                writer.WriteStartElement("Infeed");

                if (PowerSupplyMains != null)
                {
                    writer.WriteStartElement("PowerSupplyMains");
                    PowerSupplyMains.WriteXml(writer);
                    writer.WriteEndElement();
                }

                if (ConnectedRegen != null)
                {
                    writer.WriteStartElement("ConnectedRegen");
                    ConnectedRegen.WriteXml(writer);
                    writer.WriteEndElement();
                }

                writer.WriteEndElement();
            }
        }

        internal void ReadXml(System.Xml.Linq.XElement xeleThis)
        {
            var xelePowerSupplyMains = xeleThis.Element("PowerSupplyMains");
            if (xelePowerSupplyMains != null)
            {
                this.PowerSupplyMains = new InfeedTypePowerSupplyMains();
                string xmlContent = 
                    xelePowerSupplyMains.ToString();
                PowerSupplyMains.ReadXml(System.Xml.XmlReader.Create(new System.IO.StringReader(xmlContent)));
            }

            var xeleConnectedRegen = xeleThis.Element("ConnectedRegen");
            if (xeleConnectedRegen != null)
            {
                ConnectedRegen = new ConnectedRegenType();
                ConnectedRegen.ReadXml(xeleConnectedRegen);
            }

        }
    

        #region IDriveTree Members

        public IDriveTree Parent
        {
            get
            {
                return parent;
            }
            set
            {
                parent = value;
            }
        }

        #endregion

        internal void CopyTo(InfeedType target)
        {
            if (target != null)
            {
                if (this.PowerSupplyMains != null)
                {
                    if (target.PowerSupplyMains == null)
                        target.PowerSupplyMains = new InfeedTypePowerSupplyMains();
                    PowerSupplyMains.CopyTo(target.PowerSupplyMains);
                }
                else
                    target.PowerSupplyMains = null;

                if (this.ConnectedRegen != null)
                    target.ConnectedRegen = ConnectedRegen.Clone();

            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class KineticModuleType {
        

        private TcLinkType tcLinkField;

        public TcLinkType TcLink {
            get {
                return this.tcLinkField;
            }
            set {
                this.tcLinkField = value;
            }
        }

        public string OrderCode { get; set; }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.ComponentModel.TypeConverterAttribute(typeof(System.ComponentModel.ExpandableObjectConverter))]
    public class TcLinkType {
        
        private string tcPrjPathField;

        [System.ComponentModel.ReadOnly(true)]
        public CalreTra.TcBaseData.EtherCATSlaveInfoType Info;


        [System.ComponentModel.ReadOnly(true)]
        public string TcPrjPath
        {
            get {
                return this.tcPrjPathField;
            }
            set {
                this.tcPrjPathField = value;
            }
        }

        [System.ComponentModel.ReadOnly(true)]
        public string IoItemPathName { get; set; }

        [System.ComponentModel.ReadOnly(true)]
        public TcLinkTypeNcItem NcItemPathName { get; set; }

        [System.ComponentModel.ReadOnly(true)]
        public int? ItemId { get; set; }

        [System.ComponentModel.ReadOnly(true)]
        public string ObjectId { get; set; }

        [System.ComponentModel.ReadOnly(true)]
        public CalreTra.TcBaseData.EtherCATSlavePreviousPort SelectedPreviousPort { get; set; }


        public TcLinkType Clone()
        {
            TcLinkType tcLink = new TcLinkType();
            if (this.Info != null)
                tcLink.Info = this.Info.Clone();
            if (!String.IsNullOrEmpty(this.IoItemPathName))
                tcLink.IoItemPathName = String.Copy(this.IoItemPathName);
            if (this.NcItemPathName != null)
                tcLink.NcItemPathName = this.NcItemPathName.Clone();
            tcLink.ItemId = this.ItemId;
            if (!String.IsNullOrEmpty(this.ObjectId))
                tcLink.ObjectId = String.Copy(this.ObjectId);
            if (!String.IsNullOrEmpty(this.TcPrjPath))
                tcLink.TcPrjPath = String.Copy(this.TcPrjPath);
            if (this.SelectedPreviousPort != null)
                tcLink.SelectedPreviousPort = this.SelectedPreviousPort.Clone();
            return tcLink;
        }

        internal void WriteXml(System.Xml.XmlWriter writer, bool isSaveInSM)
        {
            if (writer != null)
            {
                writer.WriteStartElement("TcLink");

                if (!string.IsNullOrEmpty(TcPrjPath))
                    writer.WriteElementString("TcPrjPath", TcPrjPath);
                if (!string.IsNullOrEmpty(IoItemPathName))
                    writer.WriteElementString("IoItemPathName", IoItemPathName);
                if (NcItemPathName != null)
                    NcItemPathName.WriteXml(writer, "NcItemPathName");
                if (ItemId.HasValue)
                    writer.WriteElementString("ItemId", ItemId.ToString());
                if (!String.IsNullOrEmpty(ObjectId))
                    writer.WriteElementString("ObjectId", ObjectId);
                if (Info != null && !isSaveInSM)
                    Info.WriteXml(writer, "Info");
                if (SelectedPreviousPort != null && !isSaveInSM)
                    SelectedPreviousPort.WriteXml(writer, "SelectedPreviousPort");

                writer.WriteEndElement();
            }
        }

        internal void ReadXml(System.Xml.Linq.XElement xeleThis)
        {
            if (xeleThis != null)
            {
                var xelePrj = xeleThis.Element("TcPrjPath");
                if (xelePrj != null)
                    TcPrjPath = xelePrj.Value;

                var xeleIoItemPathName = xeleThis.Element("IoItemPathName");
                if (xeleIoItemPathName != null)
                    IoItemPathName = xeleIoItemPathName.Value;

                var xeleNcItemPathName = xeleThis.Element("NcItemPathName");
                if (xeleNcItemPathName != null)
                {
                    NcItemPathName = new TcLinkTypeNcItem();
                    NcItemPathName.ReadXml(xeleNcItemPathName);
                }

                var xeleItemId = xeleThis.Element("ItemId");
                if (xeleItemId != null)
                    ItemId = System.Xml.XmlConvert.ToInt32(xeleItemId.Value);

                var xeleObjectId = xeleThis.Element("ObjectId");
                if (xeleObjectId != null)
                    ObjectId = xeleObjectId.Value;

                var xeleInfo = xeleThis.Element("Info");
                if (xeleInfo != null)
                {
                    Info = new CalreTra.TcBaseData.EtherCATSlaveInfoType();
                    Info.ReadXml(xeleInfo);
                }

                var xeleSelectedPreviousPort = xeleThis.Element("SelectedPreviousPort");
                if (xeleSelectedPreviousPort != null)
                {
                    SelectedPreviousPort = new CalreTra.TcBaseData.EtherCATSlavePreviousPort();
                    SelectedPreviousPort.ReadXml(xeleSelectedPreviousPort);
                }
            }
        }

        public override string ToString()
        {
            if (!String.IsNullOrEmpty(IoItemPathName) ||
                !String.IsNullOrEmpty(NcItemPathName?.Value))
                return "Has linked TwinCAT item...";
            return "No linked TwinCAT item...";
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class TcLinkTypeIoItem {
        
        private string pathNameField;
        
        public string PathName {
            get {
                return this.pathNameField;
            }
            set {
                this.pathNameField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class TcLinkTypeNcItem {
        [XmlAttribute]
        public NcCncMcAxisType AxisType { get; set; }

        [XmlAttribute]
        public string MCProject { get; set; }

        [System.Xml.Serialization.XmlTextAttribute()]
        public string Value { get; set; }

        internal void WriteXml(System.Xml.XmlWriter writer, string eleName)
        {
            if (writer != null)
            {
                writer.WriteStartElement(eleName);

                if (AxisType != NcCncMcAxisType.Unknown)
                    writer.WriteAttributeString("AxisType", ((int)AxisType).ToString());
                if (AxisType == NcCncMcAxisType.MC && !String.IsNullOrEmpty(MCProject))
                    writer.WriteAttributeString("MCProject", MCProject);
                writer.WriteValue(Value);

                writer.WriteEndElement();
            }
        }

        internal void ReadXml(System.Xml.Linq.XElement xeleThis)
        {
            if (xeleThis != null)
            {
                this.Value = xeleThis.Value;

                var xalAxisType = xeleThis.Attribute("AxisType");
                if (xalAxisType != null)
                    AxisType = (NcCncMcAxisType)int.Parse(xalAxisType.Value);

                var xalMCProject = xeleThis.Attribute("MCProject");
                if (xalMCProject != null)
                    MCProject = xalMCProject.Value;
            }
        }

        public TcLinkTypeNcItem Clone()
        {
            return
                new TcLinkTypeNcItem()
                {
                    AxisType = AxisType,
                    MCProject = (this.MCProject != null) ? String.Copy(this.MCProject) : null,
                    Value = (this.Value != null) ? String.Copy(this.Value) : null,
                };
        }

        public override string ToString()
        {
            return Value;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class FeedbackDataType {
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class ConnectorType {
        
        private string labelField;
        
        private ConnectorTypePurpose purposeField;
        
        public string Label {
            get {
                return this.labelField;
            }
            set {
                this.labelField = value;
            }
        }
        
        public ConnectorTypePurpose Purpose {
            get {
                return this.purposeField;
            }
            set {
                this.purposeField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class DigitalIoType {
        
        private int numberField;
        
        private DigitalIoTypeType typeField;
        
        private string nameField;
        
        public int Number {
            get {
                return this.numberField;
            }
            set {
                this.numberField = value;
            }
        }
        
        public DigitalIoTypeType Type {
            get {
                return this.typeField;
            }
            set {
                this.typeField = value;
            }
        }
        
        public string Name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }

        public override string ToString()
        {
            return nameField;
        }

        public void CopyTo(DigitalIoType digitalIo)
        {
            if (digitalIo != null)
	        {
                digitalIo.Name = Name;
                digitalIo.Number = Number;
                digitalIo.Type = Type;
	        }
        }

    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class ProbeUnitType : IDigtalIOFunction {
        
        private System.Collections.Generic.List<ProbeUnitTypeMux> muxField;
        
        private ProbeUnitTypeLogic logicField;
        
        private ProbeUnitTypeProbeControl probeControlField;
        
        private ProbeUnitTypeAutoActivation autoActivationField;
        
        private bool probeEnableField;
        
        private ProbeUnitTypeProbeValueSource probeValueSourceField;

        private ProbeUnitOperationOption operationOption;

        public int ID { get; set; }

        public bool IsConfigured { get; set; }
        
        public ProbeUnitOperationOption OperationOption {
            get {
                return this.operationOption;
            }
            set {
                this.operationOption = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("Mux")]
        public System.Collections.Generic.List<ProbeUnitTypeMux> Mux {
            get {
                return this.muxField;
            }
            set {
                this.muxField = value;
            }
        }
        
        public ProbeUnitTypeLogic Logic {
            get {
                return this.logicField;
            }
            set {
                this.logicField = value;
            }
        }
        
        public ProbeUnitTypeProbeControl ProbeControl {
            get {
                return this.probeControlField;
            }
            set {
                this.probeControlField = value;
            }
        }
        
        public ProbeUnitTypeMode Mode { get; set; }

        [XmlIgnore]
        public List<ProbeUnitTypeMode> SupportedModes { get; set; }

        public ProbeUnitTypeAutoActivation AutoActivation {
            get {
                return this.autoActivationField;
            }
            set {
                this.autoActivationField = value;
            }
        }

        [XmlIgnore]
        public List<ProbeUnitTypeAutoActivation> SupportedAutoActivation { get; set; }

        public bool ProbeEnable {
            get {
                return this.probeEnableField;
            }
            set {
                this.probeEnableField = value;
            }
        }
        
        public ProbeUnitTypeProbeValueSource ProbeValueSource {
            get {
                return this.probeValueSourceField;
            }
            set {
                this.probeValueSourceField = value;
            }
        }

        [XmlIgnore]
        public List<ProbeUnitTypeProbeValueSource> SupportedProbeValueSources { get; set; }

        public DigitalIOUsageType DigitalIOUsage 
	    { 
            get 
            {
                if (ID == 0)
                {
                    return DigitalIOUsageType.ProbeUnit1;
                }
                else
                {
                    if (ID == 1)
                    {
                        return DigitalIOUsageType.ProbeUnit2;
                    }
                    else
                    {
                        return DigitalIOUsageType.ProbeUnit;
                    }
                }
            }
        }

        public string GetInfo()
        {
            if (this.IsConfigured)
            {
                if ((this.ProbeControl != null) && (this.Mux != null))
                {
                    if (this.Mux.FirstOrDefault(m => m.CheckAndGetDigtalInputNo() != null) != null)
                    {
                        StringBuilder sB = new StringBuilder();
                        sB.AppendFormat("PU{0}", ID + 1);
                        if (this.ProbeControl.ActivePositiveEdge) sB.Append("+Edge");
                        if (this.ProbeControl.ActiveNegativeEdge) sB.Append("-Edge");
                        return sB.ToString();
                    }
                }
            }
            return null;
        }

        public bool IsWithIOConfigured(int nId)
        {
            if (this.IsConfigured)
            {
                if ((this.ProbeControl != null) && (this.Mux != null))
                {
                    foreach (var item in this.Mux)
                    {
                        int? nNr = item.CheckAndGetDigtalInputNo();
                        if ((nNr != null) && (nNr.HasValue == true) && (nNr.Value == nId))
                            return true;
                    }
                }
            }
            return false;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class ProbeUnitTypeMux {

        private bool outputNegationField;

        private bool outputNegationFieldSpecified;

        private int idField;

        private bool idFieldSpecified;

        private List<ProbeUnitSignalType> supportedSignals;

        [System.Xml.Serialization.XmlElementAttribute("SoftwareTrigger", typeof(ProbeUnitTypeSignalSelectionSoftware))]
        [System.Xml.Serialization.XmlElementAttribute("HardwareTrigger", typeof(ProbeUnitTypeSignalSelectionHardware))]
        public ProbeUnitSignalType SignalSelection { get; set; }

        [System.Xml.Serialization.XmlIgnore]
        public ProbeUnitTypeSignalSelectionHardware HardwareSignal
        {
            get
            {
                if (this.SignalSelection != null && (this.SignalSelection is ProbeUnitTypeSignalSelectionHardware))
                    return (ProbeUnitTypeSignalSelectionHardware)this.SignalSelection;
                return null;
            }
        }

        [System.Xml.Serialization.XmlIgnore]
        public ProbeUnitTypeSignalSelectionSoftware SoftwareSignal
        {
            get
            {
                if (this.SignalSelection != null && (this.SignalSelection is ProbeUnitTypeSignalSelectionSoftware))
                    return (ProbeUnitTypeSignalSelectionSoftware)this.SignalSelection;
                return null;
            }
        }

        [System.Xml.Serialization.XmlIgnore]
        public List<ProbeUnitSignalType> SupportedSignals
        {
            get
            {
                if (this.supportedSignals == null)
                    this.supportedSignals = new List<ProbeUnitSignalType>();
                return this.supportedSignals;
            }
        }

        public bool HighActive {
            get {
                return this.outputNegationField;
            }
            set {
                this.outputNegationField = value;
            }
    }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool HighActiveSpecified {
            get {
                return this.outputNegationFieldSpecified;
            }
            set {
                this.outputNegationFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int Id {
            get {
                return this.idField;
            }
            set {
                this.idField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IdSpecified {
            get {
                return this.idFieldSpecified;
            }
            set {
                this.idFieldSpecified = value;
            }
        }

        public int? CheckAndGetDigtalInputNo()
        {
            var sS = this.SignalSelection;
            if ((sS != null) && (sS is ProbeUnitTypeSignalSelectionHardware))
            {
                ProbeUnitTypeSignalSelectionHardware hw = sS as ProbeUnitTypeSignalSelectionHardware;
                if (hw.Trigger is DigitalIoType)
                    return ((DigitalIoType)hw.Trigger).Number;
            }
            return null;
        }

        public void SetDigitalInputAsSource(string name, int nNr)
        {
            var supS = this.SupportedSignals.FirstOrDefault(s => (s is ProbeUnitTypeSignalSelectionHardware) &&
                (((ProbeUnitTypeSignalSelectionHardware)s).DigitalIO != null) && (((ProbeUnitTypeSignalSelectionHardware)s).DigitalIO.Number == nNr));
            if (supS != null)
                SignalSelection = supS;
            else
            {
                if ((this.SignalSelection == null) || !(this.SignalSelection is ProbeUnitTypeSignalSelectionHardware))
                    this.SignalSelection = new ProbeUnitTypeSignalSelectionHardware();
                var sS = (this.SignalSelection as ProbeUnitTypeSignalSelectionHardware);
                if (!(sS.Trigger is DigitalIoType))
                    sS.Trigger = new DigitalIoType();
                DigitalIoType ioT = (DigitalIoType)sS.Trigger;
                ioT.Type = DigitalIoTypeType.Input;
                ioT.Number = nNr;
                ioT.Name = name;
            }
        }
    }

    [Serializable]
    public class ProbeUnitTypeOtherConnectorType
    {
        public string Label { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Source", typeof(ProbeUnitTypeOtherConnectorSourceType))]
        public ProbeUnitTypeOtherConnectorSourceType Source { get; set; }

        public override string ToString()
        {
            if (!string.IsNullOrEmpty(this.Label))
                return string.Format("{0} ({1})", Source, Label);
            return base.ToString();
        }

        public void CopyTo(ProbeUnitTypeOtherConnectorType conTpye)
        {
            if(conTpye != null)
	        {
                conTpye.Label = Label;
                conTpye.Source = Source;
	        }
        }

    }
}
