using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Xml.Linq;
using CalreTra.TcBaseData;

namespace CalreTra.TcDriveManagerLib
{
    #region External types from Schema

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class SynchronousMotorTypeBase {
        
        private Privalix.TcDriveCommon.Unit.MDDouble i0rmsField;
        
        private Privalix.TcDriveCommon.Unit.MDDouble inrmsField;
        
        private Privalix.TcDriveCommon.Unit.MDDouble iprmsField;
        
        private Privalix.TcDriveCommon.Unit.MDDouble unrmsField;
        
        private Privalix.TcDriveCommon.Unit.MDDouble umaxrmsField;
        
        private Privalix.TcDriveCommon.Unit.MDDouble dudtMaxField;
        
        private Privalix.TcDriveCommon.Unit.MDDouble rField;
        
        private Privalix.TcDriveCommon.Unit.MDDouble ldField;
        
        private Privalix.TcDriveCommon.Unit.MDDouble lqField;
        
        private SynchronousMotorTypeBaseDataTable[] lqiField;
        
        private Privalix.TcDriveCommon.Unit.MDDouble nmaxField;
        
        private Privalix.TcDriveCommon.Unit.MDDouble tmaxField;
        
        private Privalix.TcDriveCommon.Unit.MDDouble mechComOffsField;
        
        private Privalix.TcDriveCommon.Unit.MDDouble tMotorWarnField;
        
        private Privalix.TcDriveCommon.Unit.MDDouble tMotorLimitField;
        
        private Privalix.TcDriveCommon.Unit.MDDouble ti2tField;
        
        private Privalix.TcDriveCommon.Unit.MDDouble mtcField;
        
        private object itemField;
        
        public Privalix.TcDriveCommon.Unit.MDDouble I0rms {
            get {
                return this.i0rmsField;
            }
            set {
                this.i0rmsField = value;
            }
        }
        
        public Privalix.TcDriveCommon.Unit.MDDouble Inrms {
            get {
                return this.inrmsField;
            }
            set {
                this.inrmsField = value;
            }
        }
        
        public Privalix.TcDriveCommon.Unit.MDDouble Iprms {
            get {
                return this.iprmsField;
            }
            set {
                this.iprmsField = value;
            }
        }
        
        public Privalix.TcDriveCommon.Unit.MDDouble Unrms {
            get {
                return this.unrmsField;
            }
            set {
                this.unrmsField = value;
            }
        }
        
        public Privalix.TcDriveCommon.Unit.MDDouble Umaxrms {
            get {
                return this.umaxrmsField;
            }
            set {
                this.umaxrmsField = value;
            }
        }
        
        public Privalix.TcDriveCommon.Unit.MDDouble dudtMax {
            get {
                return this.dudtMaxField;
            }
            set {
                this.dudtMaxField = value;
            }
        }
        
        public Privalix.TcDriveCommon.Unit.MDDouble R {
            get {
                return this.rField;
            }
            set {
                this.rField = value;
            }
        }
        
        public Privalix.TcDriveCommon.Unit.MDDouble Ld {
            get {
                return this.ldField;
            }
            set {
                this.ldField = value;
            }
        }
        
        public Privalix.TcDriveCommon.Unit.MDDouble Lq {
            get {
                return this.lqField;
            }
            set {
                this.lqField = value;
            }
        }
        
        [System.Xml.Serialization.XmlArrayItemAttribute("DataTable", IsNullable=false)]
        public SynchronousMotorTypeBaseDataTable[] Lqi {
            get {
                return this.lqiField;
            }
            set {
                this.lqiField = value;
            }
        }
        
        public Privalix.TcDriveCommon.Unit.MDDouble Nmax {
            get {
                return this.nmaxField;
            }
            set {
                this.nmaxField = value;
            }
        }
        
        public Privalix.TcDriveCommon.Unit.MDDouble Tmax {
            get {
                return this.tmaxField;
            }
            set {
                this.tmaxField = value;
            }
        }
        
        public Privalix.TcDriveCommon.Unit.MDDouble MechComOffs {
            get {
                return this.mechComOffsField;
            }
            set {
                this.mechComOffsField = value;
            }
        }
        
        public Privalix.TcDriveCommon.Unit.MDDouble TMotorWarn {
            get {
                return this.tMotorWarnField;
            }
            set {
                this.tMotorWarnField = value;
            }
        }
        
        public Privalix.TcDriveCommon.Unit.MDDouble TMotorLimit {
            get {
                return this.tMotorLimitField;
            }
            set {
                this.tMotorLimitField = value;
            }
        }
        
        public Privalix.TcDriveCommon.Unit.MDDouble Ti2t {
            get {
                return this.ti2tField;
            }
            set {
                this.ti2tField = value;
            }
        }
        
        public Privalix.TcDriveCommon.Unit.MDDouble Mtc {
            get {
                return this.mtcField;
            }
            set {
                this.mtcField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("Linear", typeof(SynchronousMotorTypeBaseLinear))]
        [System.Xml.Serialization.XmlElementAttribute("Rotary", typeof(SynchronousMotorTypeBaseRotary))]
        public object Item {
            get {
                return this.itemField;
            }
            set {
                this.itemField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class SynchronousMotorTypeBaseLinear {
        
        private Privalix.TcDriveCommon.Unit.MDDouble polePairLengthField;
        
        private Privalix.TcDriveCommon.Unit.MDDouble coilMassField;
        
        private Privalix.TcDriveCommon.Unit.MDDouble fpeakField;
        
        private Privalix.TcDriveCommon.Unit.MDDouble kfField;
        
        private Privalix.TcDriveCommon.Unit.MDDouble kmField;
        
        private SynchronousMotorTypeBaseLinearDataTable[] fiField;
        
        private Privalix.TcDriveCommon.Unit.MDDouble faField;
        
        public Privalix.TcDriveCommon.Unit.MDDouble PolePairLength {
            get {
                return this.polePairLengthField;
            }
            set {
                this.polePairLengthField = value;
            }
        }
        
        public Privalix.TcDriveCommon.Unit.MDDouble CoilMass {
            get {
                return this.coilMassField;
            }
            set {
                this.coilMassField = value;
            }
        }
        
        public Privalix.TcDriveCommon.Unit.MDDouble Fpeak {
            get {
                return this.fpeakField;
            }
            set {
                this.fpeakField = value;
            }
        }
        
        public Privalix.TcDriveCommon.Unit.MDDouble Kf {
            get {
                return this.kfField;
            }
            set {
                this.kfField = value;
            }
        }
        
        public Privalix.TcDriveCommon.Unit.MDDouble Km {
            get {
                return this.kmField;
            }
            set {
                this.kmField = value;
            }
        }
        
        [System.Xml.Serialization.XmlArrayItemAttribute("DataTable", IsNullable=false)]
        public SynchronousMotorTypeBaseLinearDataTable[] Fi {
            get {
                return this.fiField;
            }
            set {
                this.fiField = value;
            }
        }
        
        public Privalix.TcDriveCommon.Unit.MDDouble Fa {
            get {
                return this.faField;
            }
            set {
                this.faField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class SynchronousMotorTypeBaseRotary {
        
        private int polePairsField;
        
        private Privalix.TcDriveCommon.Unit.MDDouble jField;
        
        private Privalix.TcDriveCommon.Unit.MDDouble mpeakField;
        
        private Privalix.TcDriveCommon.Unit.MDDouble ktField;
        
        private Privalix.TcDriveCommon.Unit.MDDouble kErmsField;
        
        private SynchronousMotorTypeBaseRotaryDataTable[] miField;
        
        public int PolePairs {
            get {
                return this.polePairsField;
            }
            set {
                this.polePairsField = value;
            }
        }
        
        public Privalix.TcDriveCommon.Unit.MDDouble J {
            get {
                return this.jField;
            }
            set {
                this.jField = value;
            }
        }
        
        public Privalix.TcDriveCommon.Unit.MDDouble Mpeak {
            get {
                return this.mpeakField;
            }
            set {
                this.mpeakField = value;
            }
        }
        
        public Privalix.TcDriveCommon.Unit.MDDouble kT {
            get {
                return this.ktField;
            }
            set {
                this.ktField = value;
            }
        }
        
        public Privalix.TcDriveCommon.Unit.MDDouble kErms {
            get {
                return this.kErmsField;
            }
            set {
                this.kErmsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlArrayItemAttribute("DataTable", IsNullable=false)]
        public SynchronousMotorTypeBaseRotaryDataTable[] Mi {
            get {
                return this.miField;
            }
            set {
                this.miField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class SynchronousMotorTypeBrake {
        
        private BrakeTypeEnum brakeTypeField;
        
        private Privalix.TcDriveCommon.Unit.MDDouble jBrakeField;
        
        private Privalix.TcDriveCommon.Unit.MDDouble uBrakeMinField;
        
        private Privalix.TcDriveCommon.Unit.MDDouble uBrakeMaxField;
        
        private Privalix.TcDriveCommon.Unit.MDDouble iBrakeMinField;
        
        private Privalix.TcDriveCommon.Unit.MDDouble mBrakeField;
        
        private Privalix.TcDriveCommon.Unit.MDDouble tBrakeOnField;
        
        private Privalix.TcDriveCommon.Unit.MDDouble tBrakeOffField;
        
        private Privalix.TcDriveCommon.Unit.MDDouble uBrakeRedField;
        
        private Privalix.TcDriveCommon.Unit.MDDouble tBrakeRedField;
        
        public BrakeTypeEnum BrakeType {
            get {
                return this.brakeTypeField;
            }
            set {
                this.brakeTypeField = value;
            }
        }
        
        public Privalix.TcDriveCommon.Unit.MDDouble JBrake {
            get {
                return this.jBrakeField;
            }
            set {
                this.jBrakeField = value;
            }
        }
        
        public Privalix.TcDriveCommon.Unit.MDDouble UBrakeMin {
            get {
                return this.uBrakeMinField;
            }
            set {
                this.uBrakeMinField = value;
            }
        }
        
        public Privalix.TcDriveCommon.Unit.MDDouble UBrakeMax {
            get {
                return this.uBrakeMaxField;
            }
            set {
                this.uBrakeMaxField = value;
            }
        }
        
        public Privalix.TcDriveCommon.Unit.MDDouble IBrakeMin {
            get {
                return this.iBrakeMinField;
            }
            set {
                this.iBrakeMinField = value;
            }
        }
        
        public Privalix.TcDriveCommon.Unit.MDDouble MBrake {
            get {
                return this.mBrakeField;
            }
            set {
                this.mBrakeField = value;
            }
        }
        
        public Privalix.TcDriveCommon.Unit.MDDouble TBrakeOn {
            get {
                return this.tBrakeOnField;
            }
            set {
                this.tBrakeOnField = value;
            }
        }
        
        public Privalix.TcDriveCommon.Unit.MDDouble TBrakeOff {
            get {
                return this.tBrakeOffField;
            }
            set {
                this.tBrakeOffField = value;
            }
        }
        
        public Privalix.TcDriveCommon.Unit.MDDouble UBrakeRed {
            get {
                return this.uBrakeRedField;
            }
            set {
                this.uBrakeRedField = value;
            }
        }
        
        public Privalix.TcDriveCommon.Unit.MDDouble TBrakeRed {
            get {
                return this.tBrakeRedField;
            }
            set {
                this.tBrakeRedField = value;
            }
        }
    }
    #endregion

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class SynchronousMotorTypeAssembly {
        
        private string motorfeedbackTypeField;
        
        private SynchronousMotorTypeAssemblyDataTable[] tmepSensorR_TField;
        
        private TempSensorTypeEnum tempSensorTypeField;
        
        private TempSensorConEnum tempSensorConField;
        
        private FeedbackConEnum fbConField;
        
        private FbCommutationModeEnum fbCommutationModeField;
        
        private NamePlateEnum namePlateField;
        
        public string MotorfeedbackType {
            get {
                return this.motorfeedbackTypeField;
            }
            set {
                this.motorfeedbackTypeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlArrayItemAttribute("DataTable", IsNullable=false)]
        public SynchronousMotorTypeAssemblyDataTable[] TmepSensorR_T {
            get {
                return this.tmepSensorR_TField;
            }
            set {
                this.tmepSensorR_TField = value;
            }
        }
        
        public TempSensorTypeEnum TempSensorType {
            get {
                return this.tempSensorTypeField;
            }
            set {
                this.tempSensorTypeField = value;
            }
        }
        
        public TempSensorConEnum TempSensorCon {
            get {
                return this.tempSensorConField;
            }
            set {
                this.tempSensorConField = value;
            }
        }
        
        public FeedbackConEnum FbCon {
            get {
                return this.fbConField;
            }
            set {
                this.fbConField = value;
            }
        }
        
        public FbCommutationModeEnum FbCommutationMode {
            get {
                return this.fbCommutationModeField;
            }
            set {
                this.fbCommutationModeField = value;
            }
        }
        
        public NamePlateEnum NamePlate {
            get {
                return this.namePlateField;
            }
            set {
                this.namePlateField = value;
            }
        }
    }

    [System.Serializable]
    public class DMCalcCoE
    {
        [System.Xml.Serialization.XmlArrayItemAttribute("InitCmd", IsNullable=false)]
        public List<EthernCATSlaveMailboxCoEInitCmd> InitCmds;

        public DMCalcCoE()
        {
            this.InitCmds = new List<EthernCATSlaveMailboxCoEInitCmd>();
        }
        internal XElement GetXElement(string xname = "CoE")
        {
            var xeleInitCmds = new XElement(xname);
            if (this.InitCmds != null)
            {
                foreach (var c in this.InitCmds)
                {
                    xeleInitCmds.Add(((DeviceTypeMailboxCoEInitCmd)c).GetXElement("InitCmd"));
                }
            }
            return xeleInitCmds;
        }
        internal void ReadXml(XElement xeleThis)
        {
            if (xeleThis != null)
            {
                var initCmds = xeleThis.Elements("InitCmd");
                if(initCmds != null)
                {
                    this.InitCmds.Clear();
                    foreach (var c in initCmds)
                    {
                        EthernCATSlaveMailboxCoEInitCmd t = new EthernCATSlaveMailboxCoEInitCmd();
                        BaseTypeSerializer.ReadXml(t, c);

                        this.InitCmds.Add(t);
                    }
                }
            }
        }

        internal DMCalcCoE Clone()
        {
            DMCalcCoE cd = new DMCalcCoE();
            foreach (var item in this.InitCmds)
            {
                cd.InitCmds.Add(item.Clone());
            }
            return cd;
        }
    }

    public class DMEtherCATSlaveMailboxSoEInitCmd : EthernCATSlaveMailboxSoEInitCmd
    {
        public DMEtherCATSlaveMailboxSoEInitCmd()
        {
            SubItemPathList = new List<string>();
        }
        public List<string> SubItemPathList { get; private set; }

        public new DMEtherCATSlaveMailboxSoEInitCmd Clone()
        {
            DMEtherCATSlaveMailboxSoEInitCmd cd = new DMEtherCATSlaveMailboxSoEInitCmd();
            base.CopyTo(cd);
            if (this.SubItemPathList != null && this.SubItemPathList.Count > 0)
            {
                cd.SubItemPathList.AddRange(this.SubItemPathList);
            }
            return cd;
        }
    }

    [System.Serializable]    
    public class DMCalcSoE
    {
        [System.Xml.Serialization.XmlArrayItemAttribute("InitCmd", IsNullable=false)]
        public List<DMEtherCATSlaveMailboxSoEInitCmd> InitCmds;

        public DMCalcSoE()
        {
            this.InitCmds = new List<DMEtherCATSlaveMailboxSoEInitCmd>();
        }
        internal XElement GetXElement(string xname = "SoE")
        {
            var xeleInitCmds = new XElement(xname);
            if (this.InitCmds != null)
            {
                foreach (var c in this.InitCmds)
                {
                    var ccc = c.GetXElement("InitCmd");
                    if (c.SubItemPathList != null && c.SubItemPathList.Count > 0)
                    {
                        foreach (var path in c.SubItemPathList)
                        {
                            ccc.Add(new XElement("SubItemPath", path));
                        }
                    }
                    xeleInitCmds.Add(ccc);
                }
            }
            return xeleInitCmds;
        }
        internal void ReadXml(XElement xeleThis)
        {
            if (xeleThis != null)
            {
                var initCmds = xeleThis.Elements("InitCmd");
                if(initCmds != null)
                {
                    this.InitCmds.Clear();
                    foreach (var c in initCmds)
                    {
                        DMEtherCATSlaveMailboxSoEInitCmd t = new DMEtherCATSlaveMailboxSoEInitCmd();
                        BaseTypeSerializer.ReadXml((EthernCATSlaveMailboxSoEInitCmd)t, c);

                        var cc = c.Elements("SubItemPath");
                        if (cc != null)
                        {                            
                            foreach (var item in cc)
                            {
                                t.SubItemPathList.Add(item.Value);
                            }                           
                        }

                        this.InitCmds.Add(t);
                    }
                }
            }
        }

        internal DMCalcSoE Clone()
        {
            DMCalcSoE cd = new DMCalcSoE();
            foreach (var item in this.InitCmds)
            {
                cd.InitCmds.Add(item.Clone());
            }
            return cd;
        }
    }
    [System.Serializable]
    public class DMCalc
    {
        public DMCalc()
        {
        }

        public DMCalcCoE CoE { get; set; }

        public DMCalcSoE SoE { get; set; }

        internal XElement GetXElement(string xname = "Calc")
        {
            var xeleCalc = new XElement(xname);

            if (this.CoE != null)
            {
                xeleCalc.Add(this.CoE.GetXElement("CoE"));
            }
            if (this.SoE != null)
            {
                xeleCalc.Add(this.SoE.GetXElement("SoE"));
            }

            return xeleCalc;
        }
        internal void ReadXml(XElement xeleThis)
        {
            if (xeleThis != null)
            {
                var xeleCoE = xeleThis.Element("CoE");
                if (xeleCoE != null)
                {
                    this.CoE = new DMCalcCoE();
                    this.CoE.ReadXml(xeleCoE);
                }
                var xeleSoE = xeleThis.Element("SoE");
                if (xeleSoE != null)
                {
                    this.SoE = new DMCalcSoE();
                    this.SoE.ReadXml(xeleSoE);
                }
            }
        }

        public DMCalc Clone()
        {
            DMCalc cd = new DMCalc();
            if (this.CoE != null)
            {
                cd.CoE = this.CoE.Clone();
            }
            if (this.SoE != null)
            {
                cd.SoE = this.SoE.Clone();
            }
            return cd;
        }
    }
}
