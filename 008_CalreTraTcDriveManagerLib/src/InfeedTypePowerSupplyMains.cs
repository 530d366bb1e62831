using System;
using System.Collections.Generic;
using CalreTra.TcDriveBase;
using Privalix.TcDriveCommon.Systems;
using Privalix.TcDriveCommon.Unit;
using CalreTra.TcDriveBase.Models;

#pragma warning disable 1591

namespace CalreTra.TcDriveManagerLib {




    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class InfeedTypePowerSupplyMains : ParameterBlock {

        public InfeedTypePowerSupplyMains() : base(parameterDefinition) {
        }

        private static readonly global::Privalix.TcDriveCommon.Systems.ParameterDefinition[] parameterDefinition = {
            new global::Privalix.TcDriveCommon.Systems.IntParameterDefinition("PowerSupplyType", "Power supply type", global::Privalix.TcDriveCommon.Systems.UnitType.SCALAR),
            new global::Privalix.TcDriveCommon.Systems.DoubleParameterDefinition("MainVoltage", "Main voltage", global::Privalix.TcDriveCommon.Systems.UnitType.VOLTAGE, "U"),
            new global::Privalix.TcDriveCommon.Systems.DoubleParameterDefinition("UTolerancePositive", "Main voltage tolerance positive", global::Privalix.TcDriveCommon.Systems.UnitType.SCALAR),
            new global::Privalix.TcDriveCommon.Systems.DoubleParameterDefinition("UToleranceNegative", "Main voltage tolerance negative", global::Privalix.TcDriveCommon.Systems.UnitType.SCALAR),
            new global::Privalix.TcDriveCommon.Systems.DoubleParameterDefinition("MinDcLinkVoltage", "Min DcLink voltage", global::Privalix.TcDriveCommon.Systems.UnitType.VOLTAGE, "U"),
            new global::Privalix.TcDriveCommon.Systems.DoubleParameterDefinition("MaxDcLinkVoltage", "Max DcLink voltage", global::Privalix.TcDriveCommon.Systems.UnitType.VOLTAGE, "U"),
            new global::Privalix.TcDriveCommon.Systems.IntParameterDefinition("UmainsPhaseErrDetection", "Umains phase error detection", global::Privalix.TcDriveCommon.Systems.UnitType.SCALAR),
            new global::Privalix.TcDriveCommon.Systems.IntParameterDefinition("LongFilterForUmainsPhaseErrDetection", "Long filter time for Umains phase error detection", global::Privalix.TcDriveCommon.Systems.UnitType.SCALAR)
        };

        public DriveInfeedModuleModel DatabaseModel { get; set; }

        public MainSupplyType PowerSupplyType { get => (MainSupplyType)GetIntParameter("PowerSupplyType"); set => SetIntParameter("PowerSupplyType", (int)value); }
        public double MainVoltage { get => GetParameter("MainVoltage"); set => SetParameter("MainVoltage", value); }
        public double UTolerancePositive { get => GetParameter("UTolerancePositive"); set => SetParameter("UTolerancePositive", value); }
        public double UToleranceNegative { get => GetParameter("UToleranceNegative"); set => SetParameter("UToleranceNegative", value); }
        public double MinDcLinkVoltage { get => GetParameter("MinDcLinkVoltage"); set => SetParameter("MinDcLinkVoltage", value); }
        public double MaxDcLinkVoltage { get => GetParameter("MaxDcLinkVoltage"); set => SetParameter("MaxDcLinkVoltage", value); }
        public int UmainsPhaseErrDetection { get => GetIntParameter("UmainsPhaseErrDetection"); set => SetIntParameter("UmainsPhaseErrDetection", value); }
        public int LongFilterForUmainsPhaseErrDetection { get => GetIntParameter("LongFilterForUmainsPhaseErrDetection"); set => SetIntParameter("LongFilterForUmainsPhaseErrDetection", value); }



        protected override string BaseTagName { get { return "InfeedTypePowerSupplyMains"; } }

        protected override void checkParameter(uint idx) {
            if (this.DatabaseModel != null) {
                if (idx == 1) {
                    MDDouble maxUMains = this.DatabaseModel.getAllowedMaxSupplyVoltage(PowerSupplyType);
                    MDDouble minUMains = this.DatabaseModel.getAllowedMinSupplyVoltage(PowerSupplyType);
                    if ((minUMains != null) && (maxUMains != null) && ((MainVoltage < minUMains.ValueInSI) || (MainVoltage > maxUMains.ValueInSI))) {
                        throw new Privalix.TcDriveCommon.Systems.ParametrizationRangeException(this, idx, minUMains.ValueInSI, true, maxUMains.ValueInSI, true);
                    }
                }
                if (idx == 2) {
                    if ((this.UTolerancePositive < 0) || (this.UTolerancePositive > 100)) {
                        throw new Privalix.TcDriveCommon.Systems.ParametrizationRangeException(this, idx, 0, true, 100, true);
                    }
                }
                if (idx == 3) {
                    if ((this.UToleranceNegative < 0) || (this.UToleranceNegative > 100)) {
                        throw new Privalix.TcDriveCommon.Systems.ParametrizationRangeException(this, idx, 0, true, 100, true);
                    }
                }
            }
        }

        internal void CopyTo(InfeedTypePowerSupplyMains target) {
            if (target != null) {
                if (this.DatabaseModel != null) {
                    target.DatabaseModel = this.DatabaseModel;
                }
                target.PowerSupplyType = this.PowerSupplyType;
                target.MainVoltage = this.MainVoltage;
                target.UTolerancePositive = this.UTolerancePositive;
                target.UToleranceNegative = this.UToleranceNegative;
                target.MaxDcLinkVoltage = this.MaxDcLinkVoltage;
                target.MinDcLinkVoltage = this.MinDcLinkVoltage;
                target.UmainsPhaseErrDetection = this.UmainsPhaseErrDetection;
                target.LongFilterForUmainsPhaseErrDetection = this.LongFilterForUmainsPhaseErrDetection;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class InfeedTypeDCLink {

        private Privalix.TcDriveCommon.Unit.MDDouble outputPeakCurrentField;

        private Privalix.TcDriveCommon.Unit.MDDouble outputRmsCurrentField;

        private Privalix.TcDriveCommon.Unit.MDDouble maxOutputRmsDCVoltageField;


        public Privalix.TcDriveCommon.Unit.MDDouble OutputPeakCurrent {
            get {
                return this.outputPeakCurrentField;
            }
            set {
                this.outputPeakCurrentField = value;
            }
        }

        public Privalix.TcDriveCommon.Unit.MDDouble OutputRmsCurrent {
            get {
                return this.outputRmsCurrentField;
            }
            set {
                this.outputRmsCurrentField = value;
            }
        }

        public Privalix.TcDriveCommon.Unit.MDDouble MaxOutputRmsDCVoltage {
            get {
                return this.maxOutputRmsDCVoltageField;
            }
            set {
                this.maxOutputRmsDCVoltageField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class RegenTypePowerSupplyMains : ParameterBlock {

        public RegenTypePowerSupplyMains() : base(parameterDefinition) {
        }

        private static readonly global::Privalix.TcDriveCommon.Systems.ParameterDefinition[] parameterDefinition = {
            new global::Privalix.TcDriveCommon.Systems.IntParameterDefinition("PowerSupplyRegeneratorPowerSupplyType", "Power supply type", global::Privalix.TcDriveCommon.Systems.UnitType.SCALAR),
            new global::Privalix.TcDriveCommon.Systems.DoubleParameterDefinition("PowerSupplyRegeneratorMainVoltage", "Main voltage", global::Privalix.TcDriveCommon.Systems.UnitType.VOLTAGE, "U"),
            new global::Privalix.TcDriveCommon.Systems.DoubleParameterDefinition("PowerSupplyRegeneratorUTolerancePositive", "Main voltage tolerance positive", global::Privalix.TcDriveCommon.Systems.UnitType.SCALAR),
            new global::Privalix.TcDriveCommon.Systems.DoubleParameterDefinition("PowerSupplyRegeneratorUToleranceNegative", "Main voltage tolerance negative", global::Privalix.TcDriveCommon.Systems.UnitType.SCALAR),
            new global::Privalix.TcDriveCommon.Systems.DoubleParameterDefinition("PowerSupplyRegeneratorSwitchOnVoltageThreshold", "Switch-On voltage threshold", global::Privalix.TcDriveCommon.Systems.UnitType.VOLTAGE),
            new global::Privalix.TcDriveCommon.Systems.DoubleParameterDefinition("PowerSupplyRegeneratorSwitchOffVoltageThreshold", "Voltage threshold max power", global::Privalix.TcDriveCommon.Systems.UnitType.VOLTAGE),
            new global::Privalix.TcDriveCommon.Systems.IntParameterDefinition("UmainsPhaseErrDetection", "Umains phase error detection", global::Privalix.TcDriveCommon.Systems.UnitType.SCALAR)
        };

        public DriveRegeneratorModuleModel DatabaseModel { get; set; }

        public MainSupplyType PowerSupplyType { get => (MainSupplyType)GetIntParameter("PowerSupplyRegeneratorPowerSupplyType"); set => SetIntParameter("PowerSupplyRegeneratorPowerSupplyType", (int)value); }
        public double MainVoltage { get => GetParameter("PowerSupplyRegeneratorMainVoltage"); set => SetParameter("PowerSupplyRegeneratorMainVoltage", value); }
        public double UTolerancePositive { get => GetParameter("PowerSupplyRegeneratorUTolerancePositive"); set => SetParameter("PowerSupplyRegeneratorUTolerancePositive", value); }
        public double UToleranceNegative { get => GetParameter("PowerSupplyRegeneratorUToleranceNegative"); set => SetParameter("PowerSupplyRegeneratorUToleranceNegative", value); }
        public double SwitchOnVoltageThreshold { get => GetParameter("PowerSupplyRegeneratorSwitchOnVoltageThreshold"); set => SetParameter("PowerSupplyRegeneratorSwitchOnVoltageThreshold", value); }
        public double VoltageThresholdMaxPower { get => GetParameter("PowerSupplyRegeneratorSwitchOffVoltageThreshold"); set => SetParameter("PowerSupplyRegeneratorSwitchOffVoltageThreshold", value); }
        public int UmainsPhaseErrDetection { get => GetIntParameter("UmainsPhaseErrDetection"); set => SetIntParameter("UmainsPhaseErrDetection", value); }


        protected override string BaseTagName { get { return "RegenTypePowerSupplyMains"; } }

        protected override void checkParameter(uint idx) {
            if (idx == 2) {
                if ((this.UTolerancePositive < 0) || (this.UTolerancePositive > 100)) {
                    throw new Privalix.TcDriveCommon.Systems.ParametrizationRangeException(this, idx, 0, true, 100, true);
                }
            }
            if (idx == 3) {
                if ((this.UToleranceNegative < 0) || (this.UToleranceNegative > 100)) {
                    throw new Privalix.TcDriveCommon.Systems.ParametrizationRangeException(this, idx, 0, true, 100, true);
                }
            }
        }

        internal void CopyTo(RegenTypePowerSupplyMains target) {
            if (target != null) {
                target.PowerSupplyType = this.PowerSupplyType;
                target.MainVoltage = this.MainVoltage;
                target.UTolerancePositive = this.UTolerancePositive;
                target.UToleranceNegative = this.UToleranceNegative;
                target.SwitchOnVoltageThreshold = this.SwitchOnVoltageThreshold;
                target.VoltageThresholdMaxPower = this.VoltageThresholdMaxPower;
                target.UmainsPhaseErrDetection = this.UmainsPhaseErrDetection;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class ExternalBrakeResistorType : DMCalContainer {

        private List<BrakeResistanceParameterType> databaseParameters = new List<BrakeResistanceParameterType>();

        private CalreTra.TcDriveBase.BrakeResistanceType brakeResistanceType;
        private BrakeResistanceModel brakeResistanceModel;

        public bool IsManualInput { get; set; }

        public string VendorName { get; set; }


        public BrakeResistanceType DatabaseType {
            get { return this.brakeResistanceType; }
            set {
                if (this.brakeResistanceType != value) {
                    this.brakeResistanceType = value;
                    this.brakeResistanceModel = null;
                }
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("Parameter")]
        public List<BrakeResistanceParameterType> DatabaseParameters {
            get {
                return this.databaseParameters;
            }
            set {
                if (this.databaseParameters != value) {
                    this.databaseParameters = value;
                    this.brakeResistanceModel = null;
                }
            }
        }

        [System.Xml.Serialization.XmlIgnore()]
        public BrakeResistanceModel BrakeResistanceModel {
            get {
                if ((this.brakeResistanceModel == null) && (this.databaseParameters != null) && (this.databaseParameters.Count > 0)) {
                    try {
                        this.brakeResistanceModel = BrakeResistanceModel.CreateBrakeResistanceModelFromParameters(this.databaseParameters.ToArray(), false);
                    } catch (System.Exception) {

                    }
                }
                return this.brakeResistanceModel;
            }
        }

        public System.Xml.Linq.XElement GetXElement(string xname = "ExternalBrakeResistor") {
            var xe = new System.Xml.Linq.XElement(xname);
            xe.Add(new System.Xml.Linq.XAttribute("IsManualInput", this.IsManualInput));
            if (this.DatabaseType != null) {
                xe.Add(BaseTypeSerializer.GetXElement(this.DatabaseType, "DatabaseType"));
            }
            if (!String.IsNullOrEmpty(this.VendorName)) {
                xe.Add(new System.Xml.Linq.XElement("VendorName", this.VendorName));
            }
            var xeParams = new System.Xml.Linq.XElement("DatabaseParameters");
            xe.Add(xeParams);
            foreach (var p in this.DatabaseParameters) {
                xeParams.Add(BaseTypeSerializer.GetXElement(p, "Parameter"));
            }
            if (this.Calc != null) {
                xe.Add(this.Calc.GetXElement("Calc"));
            }
            return xe;
        }

        public void ReadXml(System.Xml.Linq.XElement xeleThis) {
            if (xeleThis != null) {
                var xaIM = xeleThis.Attribute("IsManualInput");
                if (xaIM != null) {
                    this.IsManualInput = System.Xml.XmlConvert.ToBoolean(xaIM.Value);
                }
                var xeleVendor = xeleThis.Element("VendorName");
                if (xeleVendor != null) {
                    this.VendorName = xeleVendor.Value;
                }
                var xeleVendorType = xeleThis.Element("DatabaseType");
                if (xeleVendorType != null) {
                    this.DatabaseType = new BrakeResistanceType();
                    BaseTypeSerializer.ReadXml(this.DatabaseType, xeleVendorType);
                }
                this.DatabaseParameters = new List<BrakeResistanceParameterType>();
                var xeleVendorTypeParams = xeleThis.Element("DatabaseParameters");
                if (xeleVendorTypeParams != null) {
                    var pEles = xeleVendorTypeParams.Elements("Parameter");
                    if (pEles != null) {
                        foreach (var pEle in pEles) {
                            var p = new BrakeResistanceParameterType();
                            BaseTypeSerializer.ReadXml(p, pEle);
                            this.DatabaseParameters.Add(p);
                        }
                    }
                }
                var xeleCalc = xeleThis.Element("Calc");
                if (xeleCalc != null) {
                    this.Calc = new DMCalc();
                    this.Calc.ReadXml(xeleCalc);
                }
            }
        }

        public void CopyTo(ExternalBrakeResistorType target) {
            if (target == null) {
                return;
            }
            target.Calc = (this.Calc != null) ? this.Calc.Clone() : null;
            target.IsManualInput = this.IsManualInput;
            target.VendorName = this.VendorName;
            target.DatabaseType = (this.DatabaseType != null) ? BaseTypeSerializer.Clone(this.DatabaseType) : null;
            target.DatabaseParameters = new List<BrakeResistanceParameterType>();
            if (this.DatabaseParameters != null) {
                foreach (var p in this.DatabaseParameters) {
                    target.DatabaseParameters.Add(BaseTypeSerializer.Clone(p));
                }
            }
        }

        public ExternalBrakeResistorType Clone() {
            var clone = new ExternalBrakeResistorType();
            this.CopyTo(clone);
            return clone;
        }

        public override bool Equals(object obj) {
            if (obj == null) {
                return false;
            }
            if (!(obj is ExternalBrakeResistorType)) {
                return false;
            }
            var other = (ExternalBrakeResistorType)obj;
            if (this.VendorName != other.VendorName) {
                return false;
            }
            if (this.IsManualInput != other.IsManualInput) {
                return false;
            }
            if ((this.DatabaseParameters == null && other.DatabaseParameters != null) ||
                 (this.DatabaseParameters != null && other.DatabaseParameters == null)) {
                return false;
            }
            if (this.DatabaseParameters.Count != other.DatabaseParameters.Count) {
                return false;
            }
            if ((this.Calc == null && other.Calc != null) ||
                 (this.Calc != null && other.Calc == null)) {
                return false;
            }
            if ((this.DatabaseType == null && other.DatabaseType != null) ||
                 (this.DatabaseType != null && other.DatabaseType == null)) {
                return false;
            }
            if (this.DatabaseType != null && this.DatabaseType.OrderCode != other.DatabaseType.OrderCode) {
                return false;
            }

            return true;
        }

        public override int GetHashCode() {
            return (new { VendorName, IsManualInput, DatabaseParameters }).GetHashCode();
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]

    public class ConnectedRegenType {

        public string ConnectedPath { get; set; }
        [System.Xml.Serialization.XmlIgnore()]
        public DriveRefType RegenDriveRef { get; set; }



        internal void WriteXml(System.Xml.XmlWriter writer) {
            if (writer != null  && !String.IsNullOrEmpty(this.ConnectedPath)) {
                writer.WriteElementString("ConnectedPath", this.ConnectedPath);
            }
        }

        internal void ReadXml(System.Xml.Linq.XElement xeleThis) {
            var xeleConPath = xeleThis.Element("ConnectedPath");
            if (xeleConPath != null) {
                this.ConnectedPath = xeleConPath.Value;
            }
        }

        public ConnectedRegenType Clone() {
            return new ConnectedRegenType() {
                ConnectedPath = this.ConnectedPath
            };
        }
    }


    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class DriveManagerPrjGroup {

        private string nameField;

        private CalreTra.TcDriveBase.NameType[] commentField;

        private int[] infeedRefField;

        private DriveManagerPrjGroupDriveRef[] driveRefField;

        private int idField;

        public string Name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("Comment")]
        public CalreTra.TcDriveBase.NameType[] Comment {
            get {
                return this.commentField;
            }
            set {
                this.commentField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("InfeedRef")]
        public int[] InfeedRef {
            get {
                return this.infeedRefField;
            }
            set {
                this.infeedRefField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("DriveRef")]
        public DriveManagerPrjGroupDriveRef[] DriveRef {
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
    }

    public class DSLAccess : DSLAccessBase {

        public static readonly UInt32 RID_TYPECO = 8585216;
        public static readonly UInt32 RID_SERIALNO = 8650752;
        public static readonly UInt32 RID_LIFETIME = 13303808;
        public static readonly UInt32 RID_ERRORLOG = 13369344;
        public static readonly UInt32 RID_SUPVOLT = 12910592;
        public static readonly UInt32 RID_sHUB_OFFSET = 33554432;

        public DSLAccess() : base() {

        }

        public DSLAccessBase DSLsHub { get; internal set; }

        internal void Clear() {
            if (this.EncoderErrs != null) {
                this.EncoderErrs.Clear();
            }
            if (this.DSLsHub != null) {
                this.DSLsHub.EncoderErrs.Clear();
                this.DSLsHub = null;
            }
        }
    }

    public class DSLAccessBase {

        public DSLAccessBase() {
            EncoderErrs = new List<DSLErr>();
        }

        public string EncoderTypeCode { get; internal set; }
        public TimeSpan EncoderOperatingTime { get; internal set; }
        public string EncoderSerialNummer { get; internal set; }
        public int EncoderErrCount { get; internal set; }

        public List<DSLErr> EncoderErrs { get; private set; }

        public bool IsReady {
            get {
                return this.EncoderOperatingTime != TimeSpan.Zero;
            }
        }

    }
}
