namespace CalreTra.TcBaseData
{
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public partial class RoutePrjTypeStaticRoutes : RouteCollectionType {
        
        private accessAttr accessField;
        
        private bool accessFieldSpecified;

        public RoutePrjTypeStaticRoutes() {
            this.accessField =
                accessAttr.read;
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public accessAttr access {
            get {
                return this.accessField;
            }
            set {
                this.accessField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool accessSpecified {
            get {
                return this.accessFieldSpecified;
            }
            set {
                this.accessFieldSpecified = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public partial class RoutePrjTypeProjectRoutes : RouteCollectionType {
        
        private accessAttr accessField;
        
        private bool accessFieldSpecified;
        
        public RoutePrjTypeProjectRoutes() {
            this.accessField = accessAttr.read;
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public accessAttr access {
            get {
                return this.accessField;
            }
            set {
                this.accessField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool accessSpecified {
            get {
                return this.accessFieldSpecified;
            }
            set {
                this.accessFieldSpecified = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public partial class RoutePrjTypeAddRoute {
        
        private string remoteNameField;
        
        private amsnetid remoteNetIdField;
        
        private ipaddress remoteIpAddrField;
        
        private string remoteHostNameField;
        
        private string userNameField;
        
        private string passwordField;
        
        private bool noEncryptionField;
        
        private bool noEncryptionFieldSpecified;
        
        private string localNameField;
        
        private accessAttr accessField;
        
        private bool accessFieldSpecified;

        public RoutePrjTypeAddRoute() {
            this.accessField =
                accessAttr.write;
        }
        
        public string RemoteName {
            get {
                return this.remoteNameField;
            }
            set {
                this.remoteNameField = value;
            }
        }
        
        public amsnetid RemoteNetId {
            get {
                return this.remoteNetIdField;
            }
            set {
                this.remoteNetIdField = value;
            }
        }
        
        public ipaddress RemoteIpAddr {
            get {
                return this.remoteIpAddrField;
            }
            set {
                this.remoteIpAddrField = value;
            }
        }
        
        public string RemoteHostName {
            get {
                return this.remoteHostNameField;
            }
            set {
                this.remoteHostNameField = value;
            }
        }
        
        public string UserName {
            get {
                return this.userNameField;
            }
            set {
                this.userNameField = value;
            }
        }
        
        public string Password {
            get {
                return this.passwordField;
            }
            set {
                this.passwordField = value;
            }
        }
        
        public bool NoEncryption {
            get {
                return this.noEncryptionField;
            }
            set {
                this.noEncryptionField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool NoEncryptionSpecified {
            get {
                return this.noEncryptionFieldSpecified;
            }
            set {
                this.noEncryptionFieldSpecified = value;
            }
        }
        
        public string LocalName {
            get {
                return this.localNameField;
            }
            set {
                this.localNameField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public accessAttr access {
            get {
                return this.accessField;
            }
            set {
                this.accessField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool accessSpecified {
            get {
                return this.accessFieldSpecified;
            }
            set {
                this.accessFieldSpecified = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public partial class RoutePrjTypeAddProjectRoute {
        
        private string nameField;
        
        private amsnetid netIdField;
        
        private string hostNameField;
        
        private ipaddress ipAddrField;
        
        private accessAttr accessField;
        
        private bool accessFieldSpecified;

        public RoutePrjTypeAddProjectRoute() {
            this.accessField =
                accessAttr.write;
        }
        
        public string Name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
        
        public amsnetid NetId {
            get {
                return this.netIdField;
            }
            set {
                this.netIdField = value;
            }
        }
        
        public string HostName {
            get {
                return this.hostNameField;
            }
            set {
                this.hostNameField = value;
            }
        }
        
        public ipaddress IpAddr {
            get {
                return this.ipAddrField;
            }
            set {
                this.ipAddrField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public accessAttr access {
            get {
                return this.accessField;
            }
            set {
                this.accessField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool accessSpecified {
            get {
                return this.accessFieldSpecified;
            }
            set {
                this.accessFieldSpecified = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class VarDefType 
    {
        private string varTypeField;
        
        private int varBitSizeField;
        
        private bool varBitSizeFieldSpecified;
        
        private int varBitAddrField;
        
        private bool varBitAddrFieldSpecified;
        
        private int varInOutField;
        
        private bool varInOutFieldSpecified;
        
        private string[] autoLinkedVariableField;
        
        private string onlineValueField;
        
        private string forceValueField;
        
        private VarDefTypeAdsInfo adsInfoField;
        
        private VarDefTypeLinkedWith[] linkedWithField;

        public string VarType {
            get {
                return this.varTypeField;
            }
            set {
                this.varTypeField = value;
            }
        }

        public string VarTypeIEC { get; set; }
        
        public int VarBitSize {
            get {
                return this.varBitSizeField;
            }
            set {
                this.varBitSizeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool VarBitSizeSpecified {
            get {
                return this.varBitSizeFieldSpecified;
            }
            set {
                this.varBitSizeFieldSpecified = value;
            }
        }
        
        public int VarBitAddr {
            get {
                return this.varBitAddrField;
            }
            set {
                this.varBitAddrField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool VarBitAddrSpecified {
            get {
                return this.varBitAddrFieldSpecified;
            }
            set {
                this.varBitAddrFieldSpecified = value;
            }
        }
        
        public int VarInOut {
            get {
                return this.varInOutField;
            }
            set {
                this.varInOutField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool VarInOutSpecified {
            get {
                return this.varInOutFieldSpecified;
            }
            set {
                this.varInOutFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("AutoLinkedVariable")]
        public string[] AutoLinkedVariable {
            get {
                return this.autoLinkedVariableField;
            }
            set {
                this.autoLinkedVariableField = value;
            }
        }
        
        public string OnlineValue {
            get {
                return this.onlineValueField;
            }
            set {
                this.onlineValueField = value;
            }
        }
        
        public string ForceValue {
            get {
                return this.forceValueField;
            }
            set {
                this.forceValueField = value;
            }
        }
        
        public VarDefTypeAdsInfo AdsInfo {
            get {
                return this.adsInfoField;
            }
            set {
                this.adsInfoField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("LinkedWith")]
        public VarDefTypeLinkedWith[] LinkedWith {
            get {
                return this.linkedWithField;
            }
            set {
                this.linkedWithField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public partial class VarDefTypeAdsInfo
    {
        private AmsAddressType amsAddressField;
        
        private int indexGroupField;
        
        private int indexOffsetField;
        
        private int lengthField;

        public AmsAddressType AmsAddress {
            get {
                return this.amsAddressField;
            }
            set {
                this.amsAddressField = value;
            }
        }
        
        public int IndexGroup {
            get {
                return this.indexGroupField;
            }
            set {
                this.indexGroupField = value;
            }
        }
        
        public int IndexOffset {
            get {
                return this.indexOffsetField;
            }
            set {
                this.indexOffsetField = value;
            }
        }
        
        public int Length {
            get {
                return this.lengthField;
            }
            set {
                this.lengthField = value;
            }
        }

        internal VarDefTypeAdsInfo Clone()
        {
            VarDefTypeAdsInfo c = new VarDefTypeAdsInfo();
            if (this.AmsAddress != null)
            {
                c.AmsAddress = this.AmsAddress.Clone();
            }
            c.IndexGroup = this.IndexGroup;
            c.IndexOffset = this.IndexOffset;
            c.Length = this.Length;
            return c;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public  partial class AmsAddressType
    {
        private string amsNetIdField;
        
        private int amsPortField;
        
        private int amsPortTimeoutField;
        
        private bool amsPortTimeoutFieldSpecified;

        public string AmsNetId {
            get {
                return this.amsNetIdField;
            }
            set {
                this.amsNetIdField = value;
            }
        }
        
        public int AmsPort {
            get {
                return this.amsPortField;
            }
            set {
                this.amsPortField = value;
            }
        }
        
        public int AmsPortTimeout {
            get {
                return this.amsPortTimeoutField;
            }
            set {
                this.amsPortTimeoutField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool AmsPortTimeoutSpecified {
            get {
                return this.amsPortTimeoutFieldSpecified;
            }
            set {
                this.amsPortTimeoutFieldSpecified = value;
            }
        }

        public AmsAddressType Clone()
        {
            return (AmsAddressType) this.MemberwiseClone();
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public partial class VarDefTypeLinkedWith
    {
        
        private int offsAField;
        
        private bool offsAFieldSpecified;
        
        private int offsBField;
        
        private bool offsBFieldSpecified;
        
        private int sizeField;
        
        private bool sizeFieldSpecified;
        
        private string valueField;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int offsA {
            get {
                return this.offsAField;
            }
            set {
                this.offsAField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool offsASpecified {
            get {
                return this.offsAFieldSpecified;
            }
            set {
                this.offsAFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int offsB {
            get {
                return this.offsBField;
            }
            set {
                this.offsBField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool offsBSpecified {
            get {
                return this.offsBFieldSpecified;
            }
            set {
                this.offsBFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int size {
            get {
                return this.sizeField;
            }
            set {
                this.sizeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool sizeSpecified {
            get {
                return this.sizeFieldSpecified;
            }
            set {
                this.sizeFieldSpecified = value;
            }
        }
        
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
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class PlcDefType
    {
        
        private int rtsNoField;
        
        private bool rtsNoFieldSpecified;
        
        private AmsAddressType amsAddressField;
        
        private ProjectPathType projectPathField;
        
        private bool reScanField;
        
        private bool reScanFieldSpecified;
        
        private bool cycleTimeInTicksField;
        
        private bool cycleTimeInTicksFieldSpecified;
        
        private string scanLogField;
        
        private PlcDefTypeMoveToTask moveToTaskField;

        public int RtsNo {
            get {
                return this.rtsNoField;
            }
            set {
                this.rtsNoField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool RtsNoSpecified {
            get {
                return this.rtsNoFieldSpecified;
            }
            set {
                this.rtsNoFieldSpecified = value;
            }
        }
        
        public AmsAddressType AmsAddress {
            get {
                return this.amsAddressField;
            }
            set {
                this.amsAddressField = value;
            }
        }
        
        public ProjectPathType ProjectPath {
            get {
                return this.projectPathField;
            }
            set {
                this.projectPathField = value;
            }
        }
        
        public bool ReScan {
            get {
                return this.reScanField;
            }
            set {
                this.reScanField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ReScanSpecified {
            get {
                return this.reScanFieldSpecified;
            }
            set {
                this.reScanFieldSpecified = value;
            }
        }
        
        public bool CycleTimeInTicks {
            get {
                return this.cycleTimeInTicksField;
            }
            set {
                this.cycleTimeInTicksField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool CycleTimeInTicksSpecified {
            get {
                return this.cycleTimeInTicksFieldSpecified;
            }
            set {
                this.cycleTimeInTicksFieldSpecified = value;
            }
        }
        
        public string ScanLog {
            get {
                return this.scanLogField;
            }
            set {
                this.scanLogField = value;
            }
        }
        
        public PlcDefTypeMoveToTask MoveToTask {
            get {
                return this.moveToTaskField;
            }
            set {
                this.moveToTaskField = value;
            }
        }
    }

    [System.SerializableAttribute()]
    public partial class ProjectPathType
    {
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool RelativePath;
        
        [System.Xml.Serialization.XmlTextAttribute()]
        public string Value;
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public partial class PlcDefTypeMoveToTask
    {
        
        private string taskField;
        
        private string[] variableField;

        public string Task {
            get {
                return this.taskField;
            }
            set {
                this.taskField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("Variable")]
        public string[] Variable {
            get {
                return this.variableField;
            }
            set {
                this.variableField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class IOItemType
    {
        private bool linkToField;
        
        private bool linkToFieldSpecified;
        
        private string pathNameField;
        
        private int channelField;
        
        private bool channelFieldSpecified;
        
        private AmsAddressType amsAddressField;

        public bool LinkTo {
            get {
                return this.linkToField;
            }
            set {
                this.linkToField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool LinkToSpecified {
            get {
                return this.linkToFieldSpecified;
            }
            set {
                this.linkToFieldSpecified = value;
            }
        }
        
        public string PathName {
            get {
                return this.pathNameField;
            }
            set {
                this.pathNameField = value;
            }
        }
        
        public int Channel {
            get {
                return this.channelField;
            }
            set {
                this.channelField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ChannelSpecified {
            get {
                return this.channelFieldSpecified;
            }
            set {
                this.channelFieldSpecified = value;
            }
        }
        
        public AmsAddressType AmsAddress {
            get {
                return this.amsAddressField;
            }
            set {
                this.amsAddressField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class NcAxisDefType 
    {
        
        private int axisTypeField;
        
        private bool axisTypeFieldSpecified;
        
        private string axisIoTypeField;
        
        private IOItemType ioItemField;
        
        private NcAxisDefTypeAxisParam axisParamField;
        
        private NcAxisDefTypeEncoder[] encoderField;
        
        private NcAxisDefTypeDrive[] driveField;
        
        private NcAxisDefTypeController[] controllerField;

        public int AxisType {
            get {
                return this.axisTypeField;
            }
            set {
                this.axisTypeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool AxisTypeSpecified {
            get {
                return this.axisTypeFieldSpecified;
            }
            set {
                this.axisTypeFieldSpecified = value;
            }
        }
        
        public string AxisIoType {
            get {
                return this.axisIoTypeField;
            }
            set {
                this.axisIoTypeField = value;
            }
        }
        
        public IOItemType IoItem {
            get {
                return this.ioItemField;
            }
            set {
                this.ioItemField = value;
            }
        }
        
        public NcAxisDefTypeAxisParam AxisParam {
            get {
                return this.axisParamField;
            }
            set {
                this.axisParamField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("Encoder")]
        public NcAxisDefTypeEncoder[] Encoder {
            get {
                return this.encoderField;
            }
            set {
                this.encoderField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("Drive")]
        public NcAxisDefTypeDrive[] Drive {
            get {
                return this.driveField;
            }
            set {
                this.driveField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("Controller")]
        public NcAxisDefTypeController[] Controller {
            get {
                return this.controllerField;
            }
            set {
                this.controllerField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public partial class NcAxisDefTypeAxisParam 
    {
        private string unitField;
        
        private NcAxisDefTypeAxisParamDynamic dynamicField;
        
        private NcAxisDefTypeAxisParamVelo veloField;
        
        private NcAxisDefTypeAxisParamPositionAreaControl positionAreaControlField;
        
        private NcAxisDefTypeAxisParamMotionControl motionControlField;
        
        private NcAxisDefTypeAxisParamLoop loopField;
        
        private NcAxisDefTypeAxisParamTargetPosControl targetPosControlField;
        
        private NcAxisDefTypeAxisParamPEHControl pEHControlField;
        
        private NcAxisDefTypeAxisParamBacklashCompensation backlashCompensationField;
        
        private bool dataPersistenceField;
        
        private bool dataPersistenceFieldSpecified;
        
        private double pulseDistancePosField;
        
        private bool pulseDistancePosFieldSpecified;
        
        private double pulseDistanceNegField;
        
        private bool pulseDistanceNegFieldSpecified;
        
        private NcAxisDefTypeAxisParamDiscrete discreteField;
        
        private NcAxisDefTypeAxisParamStepper stepperField;

        public string Unit {
            get {
                return this.unitField;
            }
            set {
                this.unitField = value;
            }
        }
        
        public NcAxisDefTypeAxisParamDynamic Dynamic {
            get {
                return this.dynamicField;
            }
            set {
                this.dynamicField = value;
            }
        }
        
        public NcAxisDefTypeAxisParamVelo Velo {
            get {
                return this.veloField;
            }
            set {
                this.veloField = value;
            }
        }
        
        public NcAxisDefTypeAxisParamPositionAreaControl PositionAreaControl {
            get {
                return this.positionAreaControlField;
            }
            set {
                this.positionAreaControlField = value;
            }
        }
        
        public NcAxisDefTypeAxisParamMotionControl MotionControl {
            get {
                return this.motionControlField;
            }
            set {
                this.motionControlField = value;
            }
        }
        
        public NcAxisDefTypeAxisParamLoop Loop {
            get {
                return this.loopField;
            }
            set {
                this.loopField = value;
            }
        }
        
        public NcAxisDefTypeAxisParamTargetPosControl TargetPosControl {
            get {
                return this.targetPosControlField;
            }
            set {
                this.targetPosControlField = value;
            }
        }
        
        public NcAxisDefTypeAxisParamPEHControl PEHControl {
            get {
                return this.pEHControlField;
            }
            set {
                this.pEHControlField = value;
            }
        }
        
        public NcAxisDefTypeAxisParamBacklashCompensation BacklashCompensation {
            get {
                return this.backlashCompensationField;
            }
            set {
                this.backlashCompensationField = value;
            }
        }
        
        public bool DataPersistence {
            get {
                return this.dataPersistenceField;
            }
            set {
                this.dataPersistenceField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool DataPersistenceSpecified {
            get {
                return this.dataPersistenceFieldSpecified;
            }
            set {
                this.dataPersistenceFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public double PulseDistancePos {
            get {
                return this.pulseDistancePosField;
            }
            set {
                this.pulseDistancePosField = value;
            }
        }

        [System.Xml.Serialization.XmlElement("PulseDistancePos")]
        public string PulseDistancePosText {
            get
            {
                return this.PulseDistancePosSpecified ? this.PulseDistancePos.ToString(System.Globalization.CultureInfo.InvariantCulture) : null;
            }
            set
            {
                value = value.Replace(',', '.');
                this.PulseDistancePos = double.Parse(value, System.Globalization.CultureInfo.InvariantCulture);
                this.PulseDistancePosSpecified = true;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PulseDistancePosSpecified {
            get {
                return this.pulseDistancePosFieldSpecified;
            }
            set {
                this.pulseDistancePosFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public double PulseDistanceNeg {
            get {
                return this.pulseDistanceNegField;
            }
            set {
                this.pulseDistanceNegField = value;
            }
        }

        [System.Xml.Serialization.XmlElement("PulseDistanceNeg")]
        public string PulseDistanceNegText
        {
            get
            {
                return this.PulseDistanceNegSpecified ? this.PulseDistanceNeg.ToString(System.Globalization.CultureInfo.InvariantCulture) : null;
            }
            set
            {
                value = value.Replace(',', '.');
                this.PulseDistanceNeg = double.Parse(value, System.Globalization.CultureInfo.InvariantCulture);
                this.PulseDistanceNegSpecified = true;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PulseDistanceNegSpecified {
            get {
                return this.pulseDistanceNegFieldSpecified;
            }
            set {
                this.pulseDistanceNegFieldSpecified = value;
            }
        }
        
        public NcAxisDefTypeAxisParamDiscrete Discrete {
            get {
                return this.discreteField;
            }
            set {
                this.discreteField = value;
            }
        }
        
        public NcAxisDefTypeAxisParamStepper Stepper {
            get {
                return this.stepperField;
            }
            set {
                this.stepperField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public partial class NcAxisDefTypeAxisParamDynamic 
    {
        private double accelerationField;
        
        private bool accelerationFieldSpecified;
        
        private double decelerationField;
        
        private bool decelerationFieldSpecified;
        
        private double jerkField;
        
        private bool jerkFieldSpecified;
        
        private double delayTimeField;
        
        private bool delayTimeFieldSpecified;
        
        private int overrideTypeField;
        
        private bool overrideTypeFieldSpecified;
        
        private double veloJumpFactorField;
        
        private bool veloJumpFactorFieldSpecified;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public double Acceleration {
            get {
                return this.accelerationField;
            }
            set {
                this.accelerationField = value;
            }
        }

        [System.Xml.Serialization.XmlElement("Acceleration")]
        public string AccelerationText
        {
            get
            {
                return this.AccelerationSpecified ? this.Acceleration.ToString(System.Globalization.CultureInfo.InvariantCulture) : null;
            }
            set
            {
                value = value.Replace(',', '.');
                this.Acceleration = double.Parse(value, System.Globalization.CultureInfo.InvariantCulture);
                this.AccelerationSpecified = true;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool AccelerationSpecified {
            get {
                return this.accelerationFieldSpecified;
            }
            set {
                this.accelerationFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public double Deceleration {
            get {
                return this.decelerationField;
            }
            set {
                this.decelerationField = value;
            }
        }

        [System.Xml.Serialization.XmlElement("Deceleration")]
        public string DecelerationText
        {
            get
            {
                return this.DecelerationSpecified ? this.Deceleration.ToString(System.Globalization.CultureInfo.InvariantCulture) : null;
            }
            set
            {
                value = value.Replace(',', '.');
                this.Deceleration = double.Parse(value, System.Globalization.CultureInfo.InvariantCulture);
                this.DecelerationSpecified = true;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool DecelerationSpecified {
            get {
                return this.decelerationFieldSpecified;
            }
            set {
                this.decelerationFieldSpecified = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public double AccelerationMaximum { get; set; }

        [System.Xml.Serialization.XmlElement("AccelerationMaximum")]
        public string AccelerationMaximumText
        {
            get
            {
                return this.AccelerationMaximum.ToString(System.Globalization.CultureInfo.InvariantCulture);
            }
            set
            {
                value = value.Replace(',', '.');
                this.AccelerationMaximum = double.Parse(value, System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public double DecelerationMaximum { get; set; }

        [System.Xml.Serialization.XmlElement("DecelerationMaximum")]
        public string DecelerationMaximumText
        {
            get
            {
                return this.DecelerationMaximum.ToString(System.Globalization.CultureInfo.InvariantCulture);
            }
            set
            {
                value = value.Replace(',', '.');
                this.DecelerationMaximum = double.Parse(value, System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public double Jerk {
            get {
                return this.jerkField;
            }
            set {
                this.jerkField = value;
            }
        }

        [System.Xml.Serialization.XmlElement("Jerk")]
        public string JerkText
        {
            get
            {
                return this.JerkSpecified ? this.Jerk.ToString(System.Globalization.CultureInfo.InvariantCulture) : null;
            }
            set
            {
                value = value.Replace(',', '.');
                this.Jerk = double.Parse(value, System.Globalization.CultureInfo.InvariantCulture);
                this.JerkSpecified = true;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool JerkSpecified {
            get {
                return this.jerkFieldSpecified;
            }
            set {
                this.jerkFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public double DelayTime {
            get {
                return this.delayTimeField;
            }
            set {
                this.delayTimeField = value;
            }
        }

        [System.Xml.Serialization.XmlElement("DelayTime")]
        public string DelayTimeText
        {
            get
            {
                return this.DelayTimeSpecified ? this.DelayTime.ToString(System.Globalization.CultureInfo.InvariantCulture) : null;
            }
            set
            {
                value = value.Replace(',', '.');
                this.DelayTime = double.Parse(value, System.Globalization.CultureInfo.InvariantCulture);
                this.DelayTimeSpecified = true;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool DelayTimeSpecified {
            get {
                return this.delayTimeFieldSpecified;
            }
            set {
                this.delayTimeFieldSpecified = value;
            }
        }
        
        public int OverrideType {
            get {
                return this.overrideTypeField;
            }
            set {
                this.overrideTypeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool OverrideTypeSpecified {
            get {
                return this.overrideTypeFieldSpecified;
            }
            set {
                this.overrideTypeFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public double VeloJumpFactor {
            get {
                return this.veloJumpFactorField;
            }
            set {
                this.veloJumpFactorField = value;
            }
        }

        [System.Xml.Serialization.XmlElement("VeloJumpFactor")]
        public string VeloJumpFactorText
        {
            get
            {
                return this.VeloJumpFactorSpecified ? this.VeloJumpFactor.ToString(System.Globalization.CultureInfo.InvariantCulture) : null;
            }
            set
            {
                value = value.Replace(',', '.');
                this.VeloJumpFactor = double.Parse(value, System.Globalization.CultureInfo.InvariantCulture);
                this.VeloJumpFactorSpecified = true;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool VeloJumpFactorSpecified {
            get {
                return this.veloJumpFactorFieldSpecified;
            }
            set {
                this.veloJumpFactorFieldSpecified = value;
            }
        }
    }
}
