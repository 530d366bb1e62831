namespace CalreTra.TcBaseData 
{
    [System.Serializable()]
    [System.Diagnostics.DebuggerStepThrough]
    [System.ComponentModel.DesignerCategory("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    public class DeviceTypeSciCreatedBy
    {

        private string companyField;

        private string vendorIdField;

        private DeviceTypeSciCreatedByTool toolField;

        public string Company
        {
            get
            {
                return this.companyField;
            }
            set
            {
                this.companyField = value;
            }
        }

        public string VendorId
        {
            get
            {
                return this.vendorIdField;
            }
            set
            {
                this.vendorIdField = value;
            }
        }

        public DeviceTypeSciCreatedByTool Tool
        {
            get
            {
                return this.toolField;
            }
            set
            {
                this.toolField = value;
            }
        }
    }

    [System.Serializable()]
    [System.Diagnostics.DebuggerStepThrough()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    public class DeviceTypeSciTargetSpecific
    {

        private DeviceTypeSciTargetSpecificAoeNetId aoeNetIdField;

        private DeviceTypeSciTargetSpecificEoeMacIp eoeMacIpField;

        private DeviceTypeSciTargetSpecificDcCycleTime dcCycleTimeField;

        private DeviceTypeSciTargetSpecificModuleIdent[] moduleIdentsField;

        public DeviceTypeSciTargetSpecificAoeNetId AoeNetId
        {
            get
            {
                return this.aoeNetIdField;
            }
            set
            {
                this.aoeNetIdField = value;
            }
        }

        public DeviceTypeSciTargetSpecificEoeMacIp EoeMacIp
        {
            get
            {
                return this.eoeMacIpField;
            }
            set
            {
                this.eoeMacIpField = value;
            }
        }

        public DeviceTypeSciTargetSpecificDcCycleTime DcCycleTime
        {
            get
            {
                return this.dcCycleTimeField;
            }
            set
            {
                this.dcCycleTimeField = value;
            }
        }

        [System.Xml.Serialization.XmlArrayItemAttribute("ModuleIdent", IsNullable = false)]
        public DeviceTypeSciTargetSpecificModuleIdent[] ModuleIdents
        {
            get
            {
                return this.moduleIdentsField;
            }
            set
            {
                this.moduleIdentsField = value;
            }
        }
    }

    [System.Serializable()]
    [System.Diagnostics.DebuggerStepThrough()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    public class DeviceTypeSciTargetSpecificModuleIdent
    {

        private int slotNoField;

        private string esiField;

        private string sciField;

        public int SlotNo
        {
            get
            {
                return this.slotNoField;
            }
            set
            {
                this.slotNoField = value;
            }
        }

        public string Esi
        {
            get
            {
                return this.esiField;
            }
            set
            {
                this.esiField = value;
            }
        }

        public string Sci
        {
            get
            {
                return this.sciField;
            }
            set
            {
                this.sciField = value;
            }
        }
    }

    [System.Serializable()]
    [System.Diagnostics.DebuggerStepThrough()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    public class DeviceTypeType
    {

        private string productCodeField;

        private string revisionNoField;

        private string serialNoField;

        private DeviceTypeTypeCheckProductCode checkProductCodeField;

        private bool checkProductCodeFieldSpecified;

        private DeviceTypeTypeCheckRevisionNo checkRevisionNoField;

        private bool checkRevisionNoFieldSpecified;

        private DeviceTypeTypeCheckSerialNo checkSerialNoField;

        private bool checkSerialNoFieldSpecified;

        private string tcSmClassField;

        private bool tcCfgModeSafeOpField;

        private bool tcCfgModeSafeOpFieldSpecified;

        private bool useLrdLwrField;

        private bool useLrdLwrFieldSpecified;

        private int modulePdoGroupField;

        private bool modulePdoGroupFieldSpecified;

        private bool downloadModuleListField;

        private bool downloadModuleListFieldSpecified;

        private string valueField;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ProductCode
        {
            get
            {
                return this.productCodeField;
            }
            set
            {
                this.productCodeField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string RevisionNo
        {
            get
            {
                return this.revisionNoField;
            }
            set
            {
                this.revisionNoField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string SerialNo
        {
            get
            {
                return this.serialNoField;
            }
            set
            {
                this.serialNoField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public DeviceTypeTypeCheckProductCode CheckProductCode
        {
            get
            {
                return this.checkProductCodeField;
            }
            set
            {
                this.checkProductCodeField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool CheckProductCodeSpecified
        {
            get
            {
                return this.checkProductCodeFieldSpecified;
            }
            set
            {
                this.checkProductCodeFieldSpecified = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public DeviceTypeTypeCheckRevisionNo CheckRevisionNo
        {
            get
            {
                return this.checkRevisionNoField;
            }
            set
            {
                this.checkRevisionNoField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool CheckRevisionNoSpecified
        {
            get
            {
                return this.checkRevisionNoFieldSpecified;
            }
            set
            {
                this.checkRevisionNoFieldSpecified = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public DeviceTypeTypeCheckSerialNo CheckSerialNo
        {
            get
            {
                return this.checkSerialNoField;
            }
            set
            {
                this.checkSerialNoField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool CheckSerialNoSpecified
        {
            get
            {
                return this.checkSerialNoFieldSpecified;
            }
            set
            {
                this.checkSerialNoFieldSpecified = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string TcSmClass
        {
            get
            {
                return this.tcSmClassField;
            }
            set
            {
                this.tcSmClassField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool TcCfgModeSafeOp
        {
            get
            {
                return this.tcCfgModeSafeOpField;
            }
            set
            {
                this.tcCfgModeSafeOpField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool TcCfgModeSafeOpSpecified
        {
            get
            {
                return this.tcCfgModeSafeOpFieldSpecified;
            }
            set
            {
                this.tcCfgModeSafeOpFieldSpecified = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool UseLrdLwr
        {
            get
            {
                return this.useLrdLwrField;
            }
            set
            {
                this.useLrdLwrField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool UseLrdLwrSpecified
        {
            get
            {
                return this.useLrdLwrFieldSpecified;
            }
            set
            {
                this.useLrdLwrFieldSpecified = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int ModulePdoGroup
        {
            get
            {
                return this.modulePdoGroupField;
            }
            set
            {
                this.modulePdoGroupField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ModulePdoGroupSpecified
        {
            get
            {
                return this.modulePdoGroupFieldSpecified;
            }
            set
            {
                this.modulePdoGroupFieldSpecified = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool DownloadModuleList
        {
            get
            {
                return this.downloadModuleListField;
            }
            set
            {
                this.downloadModuleListField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool DownloadModuleListSpecified
        {
            get
            {
                return this.downloadModuleListFieldSpecified;
            }
            set
            {
                this.downloadModuleListFieldSpecified = value;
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

        public DeviceTypeType Clone()
        {
            return (DeviceTypeType)MemberwiseClone();
        }
    }

    [System.Serializable()]
    [System.Diagnostics.DebuggerStepThrough()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    public class DeviceTypeSubDevice
    {

        private string productCodeField;

        private string revisionNoField;

        private int previousDeviceField;

        private bool previousDeviceFieldSpecified;

        private int previousPortNoField;

        private bool previousPortNoFieldSpecified;

        private string valueField;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ProductCode
        {
            get
            {
                return this.productCodeField;
            }
            set
            {
                this.productCodeField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string RevisionNo
        {
            get
            {
                return this.revisionNoField;
            }
            set
            {
                this.revisionNoField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int PreviousDevice
        {
            get
            {
                return this.previousDeviceField;
            }
            set
            {
                this.previousDeviceField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PreviousDeviceSpecified
        {
            get
            {
                return this.previousDeviceFieldSpecified;
            }
            set
            {
                this.previousDeviceFieldSpecified = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int PreviousPortNo
        {
            get
            {
                return this.previousPortNoField;
            }
            set
            {
                this.previousPortNoField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PreviousPortNoSpecified
        {
            get
            {
                return this.previousPortNoFieldSpecified;
            }
            set
            {
                this.previousPortNoFieldSpecified = value;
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

        public DeviceTypeSubDevice Clone()
        {
            return (DeviceTypeSubDevice)MemberwiseClone();
        }
    }

    [System.Serializable()]
    [System.Diagnostics.DebuggerStepThrough()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    public class DeviceTypeFmmu
    {

        private bool opOnlyField;

        private bool opOnlyFieldSpecified;

        private int smField;

        private bool smFieldSpecified;

        private int suField;

        private bool suFieldSpecified;

        private string valueField;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool OpOnly
        {
            get
            {
                return this.opOnlyField;
            }
            set
            {
                this.opOnlyField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool OpOnlySpecified
        {
            get
            {
                return this.opOnlyFieldSpecified;
            }
            set
            {
                this.opOnlyFieldSpecified = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int Sm
        {
            get
            {
                return this.smField;
            }
            set
            {
                this.smField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool SmSpecified
        {
            get
            {
                return this.smFieldSpecified;
            }
            set
            {
                this.smFieldSpecified = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int Su
        {
            get
            {
                return this.suField;
            }
            set
            {
                this.suField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool SuSpecified
        {
            get
            {
                return this.suFieldSpecified;
            }
            set
            {
                this.suFieldSpecified = value;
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
    }



    [System.Serializable()]
    [System.Diagnostics.DebuggerStepThrough()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    public class DeviceTypeSM
    {

        private string minSizeField;

        private string maxSizeField;

        private string defaultSizeField;

        private string startAddressField;

        private string controlByteField;

        private string enableField;

        private bool oneByteModeField;

        private bool oneByteModeFieldSpecified;

        private bool virtualField;

        private bool virtualFieldSpecified;

        private bool watchdogField;

        private bool watchdogFieldSpecified;

        private bool opOnlyField;

        private bool opOnlyFieldSpecified;

        private bool fixedAssignmentField;

        private bool fixedAssignmentFieldSpecified;

        private string extendedControlField;

        private string valueField;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string MinSize
        {
            get
            {
                return this.minSizeField;
            }
            set
            {
                this.minSizeField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string MaxSize
        {
            get
            {
                return this.maxSizeField;
            }
            set
            {
                this.maxSizeField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string DefaultSize
        {
            get
            {
                return this.defaultSizeField;
            }
            set
            {
                this.defaultSizeField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string StartAddress
        {
            get
            {
                return this.startAddressField;
            }
            set
            {
                this.startAddressField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ControlByte
        {
            get
            {
                return this.controlByteField;
            }
            set
            {
                this.controlByteField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Enable
        {
            get
            {
                return this.enableField;
            }
            set
            {
                this.enableField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool OneByteMode
        {
            get
            {
                return this.oneByteModeField;
            }
            set
            {
                this.oneByteModeField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool OneByteModeSpecified
        {
            get
            {
                return this.oneByteModeFieldSpecified;
            }
            set
            {
                this.oneByteModeFieldSpecified = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool Virtual
        {
            get
            {
                return this.virtualField;
            }
            set
            {
                this.virtualField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool VirtualSpecified
        {
            get
            {
                return this.virtualFieldSpecified;
            }
            set
            {
                this.virtualFieldSpecified = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool Watchdog
        {
            get
            {
                return this.watchdogField;
            }
            set
            {
                this.watchdogField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool WatchdogSpecified
        {
            get
            {
                return this.watchdogFieldSpecified;
            }
            set
            {
                this.watchdogFieldSpecified = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool OpOnly
        {
            get
            {
                return this.opOnlyField;
            }
            set
            {
                this.opOnlyField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool OpOnlySpecified
        {
            get
            {
                return this.opOnlyFieldSpecified;
            }
            set
            {
                this.opOnlyFieldSpecified = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool FixedAssignment
        {
            get
            {
                return this.fixedAssignmentField;
            }
            set
            {
                this.fixedAssignmentField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool FixedAssignmentSpecified
        {
            get
            {
                return this.fixedAssignmentFieldSpecified;
            }
            set
            {
                this.fixedAssignmentFieldSpecified = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ExtendedControl
        {
            get
            {
                return this.extendedControlField;
            }
            set
            {
                this.extendedControlField = value;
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
    }

    [System.Serializable()]
    [System.Diagnostics.DebuggerStepThrough()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    public class DeviceTypeSU
    {

        private bool separateSuField;

        private bool separateSuFieldSpecified;

        private bool separateFrameField;

        private bool separateFrameFieldSpecified;

        private bool dependOnInputStateField;

        private bool dependOnInputStateFieldSpecified;

        private bool frameRepeatSupportField;

        private bool frameRepeatSupportFieldSpecified;

        private string valueField;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool SeparateSu
        {
            get
            {
                return this.separateSuField;
            }
            set
            {
                this.separateSuField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool SeparateSuSpecified
        {
            get
            {
                return this.separateSuFieldSpecified;
            }
            set
            {
                this.separateSuFieldSpecified = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool SeparateFrame
        {
            get
            {
                return this.separateFrameField;
            }
            set
            {
                this.separateFrameField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool SeparateFrameSpecified
        {
            get
            {
                return this.separateFrameFieldSpecified;
            }
            set
            {
                this.separateFrameFieldSpecified = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool DependOnInputState
        {
            get
            {
                return this.dependOnInputStateField;
            }
            set
            {
                this.dependOnInputStateField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool DependOnInputStateSpecified
        {
            get
            {
                return this.dependOnInputStateFieldSpecified;
            }
            set
            {
                this.dependOnInputStateFieldSpecified = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool FrameRepeatSupport
        {
            get
            {
                return this.frameRepeatSupportField;
            }
            set
            {
                this.frameRepeatSupportField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool FrameRepeatSupportSpecified
        {
            get
            {
                return this.frameRepeatSupportFieldSpecified;
            }
            set
            {
                this.frameRepeatSupportFieldSpecified = value;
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
    }

    [System.Serializable()]
    [System.Diagnostics.DebuggerStepThrough()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    public class DeviceTypeMailbox
    {

        private DeviceTypeMailboxAoE aoEField;

        private DeviceTypeMailboxEoE eoEField;

        private DeviceTypeMailboxCoE coEField;

        private DeviceTypeMailboxFoE foEField;

        private DeviceTypeMailboxSoE soEField;

        private DeviceTypeMailboxVoE voEField;

        private VendorSpecificType vendorSpecificField;

        private bool dataLinkLayerField;

        private bool realTimeModeField;

        public DeviceTypeMailbox()
        {
            this.dataLinkLayerField = false;
            this.realTimeModeField = false;
        }

        public DeviceTypeMailboxAoE AoE
        {
            get
            {
                return this.aoEField;
            }
            set
            {
                this.aoEField = value;
            }
        }

        public DeviceTypeMailboxEoE EoE
        {
            get
            {
                return this.eoEField;
            }
            set
            {
                this.eoEField = value;
            }
        }

        public DeviceTypeMailboxCoE CoE
        {
            get
            {
                return this.coEField;
            }
            set
            {
                this.coEField = value;
            }
        }

        public DeviceTypeMailboxFoE FoE
        {
            get
            {
                return this.foEField;
            }
            set
            {
                this.foEField = value;
            }
        }

        public DeviceTypeMailboxSoE SoE
        {
            get
            {
                return this.soEField;
            }
            set
            {
                this.soEField = value;
            }
        }

        public DeviceTypeMailboxVoE VoE
        {
            get
            {
                return this.voEField;
            }
            set
            {
                this.voEField = value;
            }
        }

        public VendorSpecificType VendorSpecific
        {
            get
            {
                return this.vendorSpecificField;
            }
            set
            {
                this.vendorSpecificField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool DataLinkLayer
        {
            get
            {
                return this.dataLinkLayerField;
            }
            set
            {
                this.dataLinkLayerField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool RealTimeMode
        {
            get
            {
                return this.realTimeModeField;
            }
            set
            {
                this.realTimeModeField = value;
            }
        }
    }

    [System.Serializable()]
    [System.Diagnostics.DebuggerStepThrough()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    public class DeviceTypeMailboxAoE
    {

        private DeviceTypeMailboxAoEInitCmd[] initCmdField;

        private bool adsRouterField;

        private bool adsRouterFieldSpecified;

        private bool generateOwnNetIdField;

        private bool generateOwnNetIdFieldSpecified;

        private bool initializeOwnNetIdField;

        private bool initializeOwnNetIdFieldSpecified;

        [System.Xml.Serialization.XmlElementAttribute("InitCmd")]
        public DeviceTypeMailboxAoEInitCmd[] InitCmd
        {
            get
            {
                return this.initCmdField;
            }
            set
            {
                this.initCmdField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool AdsRouter
        {
            get
            {
                return this.adsRouterField;
            }
            set
            {
                this.adsRouterField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool AdsRouterSpecified
        {
            get
            {
                return this.adsRouterFieldSpecified;
            }
            set
            {
                this.adsRouterFieldSpecified = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool GenerateOwnNetId
        {
            get
            {
                return this.generateOwnNetIdField;
            }
            set
            {
                this.generateOwnNetIdField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool GenerateOwnNetIdSpecified
        {
            get
            {
                return this.generateOwnNetIdFieldSpecified;
            }
            set
            {
                this.generateOwnNetIdFieldSpecified = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool InitializeOwnNetId
        {
            get
            {
                return this.initializeOwnNetIdField;
            }
            set
            {
                this.initializeOwnNetIdField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool InitializeOwnNetIdSpecified
        {
            get
            {
                return this.initializeOwnNetIdFieldSpecified;
            }
            set
            {
                this.initializeOwnNetIdFieldSpecified = value;
            }
        }
    }

    [System.Serializable()]
    [System.Diagnostics.DebuggerStepThrough()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    public class DeviceTypeMailboxAoEInitCmd
    {

        private DeviceTypeMailboxAoEInitCmdTransition[] transitionField;

        private byte[] dataField;

        private string commentField;

        [System.Xml.Serialization.XmlElementAttribute("Transition")]
        public DeviceTypeMailboxAoEInitCmdTransition[] Transition
        {
            get
            {
                return this.transitionField;
            }
            set
            {
                this.transitionField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(DataType = "hexBinary")]
        public byte[] Data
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

        public string Comment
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
    }

    [System.Serializable()]
    [System.Diagnostics.DebuggerStepThrough()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    public class DeviceTypeMailboxEoE
    {

        private DeviceTypeMailboxEoEInitCmd[] initCmdField;

        private bool ipField;

        private bool mACField;

        private bool timeStampField;

        public DeviceTypeMailboxEoE()
        {
            this.ipField = false;
            this.mACField = false;
            this.timeStampField = false;
        }

        [System.Xml.Serialization.XmlElementAttribute("InitCmd")]
        public DeviceTypeMailboxEoEInitCmd[] InitCmd
        {
            get
            {
                return this.initCmdField;
            }
            set
            {
                this.initCmdField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool IP
        {
            get
            {
                return this.ipField;
            }
            set
            {
                this.ipField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool MAC
        {
            get
            {
                return this.mACField;
            }
            set
            {
                this.mACField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool TimeStamp
        {
            get
            {
                return this.timeStampField;
            }
            set
            {
                this.timeStampField = value;
            }
        }
    }

}
