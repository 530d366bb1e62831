using System;

namespace CalreTra.TcBaseData
{
    [System.Serializable()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class DeviceTypeMailboxEoEInitCmd {
        
        private DeviceTypeMailboxEoEInitCmdTransition[] transitionField;
        
        private int typeField;
        
        private byte[] dataField;
        
        private string commentField;
        
        [System.Xml.Serialization.XmlElementAttribute("Transition")]
        public DeviceTypeMailboxEoEInitCmdTransition[] Transition {
            get {
                return this.transitionField;
            }
            set {
                this.transitionField = value;
            }
        }
        
        public int Type {
            get {
                return this.typeField;
            }
            set {
                this.typeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="hexBinary")]
        public byte[] Data {
            get {
                return this.dataField;
            }
            set {
                this.dataField = value;
            }
        }
        
        public string Comment {
            get {
                return this.commentField;
            }
            set {
                this.commentField = value;
            }
        }
    }

    [System.Serializable()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class DeviceTypeMailboxCoE {
        
        private DeviceTypeMailboxCoEObject[] objectField;
        
        private DeviceTypeMailboxCoEInitCmd[] initCmdField;
        
        private bool sdoInfoField;
        
        private bool sdoInfoFieldSpecified;
        
        private bool pdoAssignField;
        
        private bool pdoAssignFieldSpecified;
        
        private bool pdoConfigField;
        
        private bool pdoConfigFieldSpecified;
        
        private bool pdoUploadField;
        
        private bool pdoUploadFieldSpecified;
        
        private bool completeAccessField;
        
        private bool completeAccessFieldSpecified;
        
        private string edsFileField;
        
        private int dS402ChannelsField;
        
        private bool dS402ChannelsFieldSpecified;
        
        private bool segmentedSdoField;
        
        private bool segmentedSdoFieldSpecified;
        
        private bool diagHistoryField;
        
        private bool diagHistoryFieldSpecified;
        
        [System.Xml.Serialization.XmlElementAttribute("Object")]
        public DeviceTypeMailboxCoEObject[] Object {
            get {
                return this.objectField;
            }
            set {
                this.objectField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("InitCmd")]
        public DeviceTypeMailboxCoEInitCmd[] InitCmd {
            get {
                return this.initCmdField;
            }
            set {
                this.initCmdField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool SdoInfo {
            get {
                return this.sdoInfoField;
            }
            set {
                this.sdoInfoField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool SdoInfoSpecified {
            get {
                return this.sdoInfoFieldSpecified;
            }
            set {
                this.sdoInfoFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool PdoAssign {
            get {
                return this.pdoAssignField;
            }
            set {
                this.pdoAssignField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PdoAssignSpecified {
            get {
                return this.pdoAssignFieldSpecified;
            }
            set {
                this.pdoAssignFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool PdoConfig {
            get {
                return this.pdoConfigField;
            }
            set {
                this.pdoConfigField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PdoConfigSpecified {
            get {
                return this.pdoConfigFieldSpecified;
            }
            set {
                this.pdoConfigFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool PdoUpload {
            get {
                return this.pdoUploadField;
            }
            set {
                this.pdoUploadField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PdoUploadSpecified {
            get {
                return this.pdoUploadFieldSpecified;
            }
            set {
                this.pdoUploadFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool CompleteAccess {
            get {
                return this.completeAccessField;
            }
            set {
                this.completeAccessField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool CompleteAccessSpecified {
            get {
                return this.completeAccessFieldSpecified;
            }
            set {
                this.completeAccessFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string EdsFile {
            get {
                return this.edsFileField;
            }
            set {
                this.edsFileField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int DS402Channels {
            get {
                return this.dS402ChannelsField;
            }
            set {
                this.dS402ChannelsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool DS402ChannelsSpecified {
            get {
                return this.dS402ChannelsFieldSpecified;
            }
            set {
                this.dS402ChannelsFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool SegmentedSdo {
            get {
                return this.segmentedSdoField;
            }
            set {
                this.segmentedSdoField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool SegmentedSdoSpecified {
            get {
                return this.segmentedSdoFieldSpecified;
            }
            set {
                this.segmentedSdoFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool DiagHistory {
            get {
                return this.diagHistoryField;
            }
            set {
                this.diagHistoryField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool DiagHistorySpecified {
            get {
                return this.diagHistoryFieldSpecified;
            }
            set {
                this.diagHistoryFieldSpecified = value;
            }
        }
    }

    [System.Serializable()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class DeviceTypeMailboxCoEObject {
        
        private int indexField;
        
        private int subIndexField;
        
        private byte[] dataField;
        
        private string commentField;
        
        public int Index {
            get {
                return this.indexField;
            }
            set {
                this.indexField = value;
            }
        }
        
        public int SubIndex {
            get {
                return this.subIndexField;
            }
            set {
                this.subIndexField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="hexBinary")]
        public byte[] Data {
            get {
                return this.dataField;
            }
            set {
                this.dataField = value;
            }
        }
        
        public string Comment {
            get {
                return this.commentField;
            }
            set {
                this.commentField = value;
            }
        }
    }

    [System.Serializable()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class DeviceTypeMailboxCoEInitCmd {
        
        private DeviceTypeMailboxCoEInitCmdTransition[] transitionField;
        
        private string indexField;
        
        private string subIndexField;
        
        private DeviceTypeMailboxCoEInitCmdData dataField;
        
        private string commentField;
        
        private bool fixedField;
        
        private bool fixedFieldSpecified;
        
        private bool completeAccessField;
        
        private bool completeAccessFieldSpecified;
        
        private bool overwrittenByModuleField;
        
        private bool overwrittenByModuleFieldSpecified;
        
        [System.Xml.Serialization.XmlElementAttribute("Transition")]
        public DeviceTypeMailboxCoEInitCmdTransition[] Transition {
            get {
                return this.transitionField;
            }
            set {
                this.transitionField = value;
            }
        }
        
        public string Index {
            get {
                return this.indexField;
            }
            set {
                this.indexField = value;
            }
        }
        
        public string SubIndex {
            get {
                return this.subIndexField;
            }
            set {
                this.subIndexField = value;
            }
        }
        
        public DeviceTypeMailboxCoEInitCmdData Data {
            get {
                return this.dataField;
            }
            set {
                this.dataField = value;
            }
        }
        
        public string Comment {
            get {
                return this.commentField;
            }
            set {
                this.commentField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool Fixed {
            get {
                return this.fixedField;
            }
            set {
                this.fixedField = value;
                this.fixedFieldSpecified = true;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool FixedSpecified {
            get {
                return this.fixedFieldSpecified;
            }
            set {
                this.fixedFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool CompleteAccess {
            get {
                return this.completeAccessField;
            }
            set {
                this.completeAccessField = value;
                this.CompleteAccessSpecified = true;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool CompleteAccessSpecified {
            get {
                return this.completeAccessFieldSpecified;
            }
            set {
                this.completeAccessFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool OverwrittenByModule {
            get {
                return this.overwrittenByModuleField;
            }
            set {
                this.overwrittenByModuleField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool OverwrittenByModuleSpecified {
            get {
                return this.overwrittenByModuleFieldSpecified;
            }
            set {
                this.overwrittenByModuleFieldSpecified = value;
            }
        }
        
        public virtual System.Xml.Linq.XElement GetXElement(string eleName = "InitCmd")
        {
            var ret = new System.Xml.Linq.XElement(eleName);
            if (this.Fixed)
                ret.Add(new System.Xml.Linq.XAttribute("Fixed", this.Fixed));
            if (this.CompleteAccess)
                ret.Add(new System.Xml.Linq.XAttribute("CompleteAccess", this.CompleteAccess));
            if (this.Transition != null)
            {
                foreach (var tr in this.Transition)
                {
                    if (tr == DeviceTypeMailboxCoEInitCmdTransition.Item)
                        continue;
                    ret.Add(new System.Xml.Linq.XElement("Transition", tr.ToString()));
                }
            }
            if (!string.IsNullOrEmpty(this.Index))
                ret.Add(new System.Xml.Linq.XElement("Index", this.Index));
            if (!string.IsNullOrEmpty(this.SubIndex))
                ret.Add(new System.Xml.Linq.XElement("SubIndex", this.SubIndex));
            if (this.Data != null)
                ret.Add(this.Data.GetXElement("Data"));
            if (!string.IsNullOrEmpty(this.Comment))
                ret.Add(new System.Xml.Linq.XElement("Comment", this.Comment));

            return ret;
        }
    }

    [System.Serializable()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class DeviceTypeMailboxCoEInitCmdData
    {
        
        private bool adaptAutomaticallyField;
        
        private bool adaptAutomaticallyFieldSpecified;
        
        private byte[] valueField;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool AdaptAutomatically {
            get {
                return this.adaptAutomaticallyField;
            }
            set {
                this.adaptAutomaticallyField = value;
                this.adaptAutomaticallyFieldSpecified = true;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool AdaptAutomaticallySpecified {
            get {
                return this.adaptAutomaticallyFieldSpecified;
            }
            set {
                this.adaptAutomaticallyFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlTextAttribute(DataType="hexBinary")]
        public byte[] Value {
            get {
                return this.valueField;
            }
            set {
                this.valueField = value;
            }
        }

        internal System.Xml.Linq.XElement GetXElement(string eleName = "Data")
        {
            string data = this.Value != null ? BitConverter.ToString(this.Value) : String.Empty;

            data = data.Replace("-", String.Empty);

            var elem = new System.Xml.Linq.XElement(eleName, data);

            if (this.AdaptAutomatically)
                elem.Add(new System.Xml.Linq.XAttribute("AdaptAutomatically", this.AdaptAutomatically));

            return elem;
        }

        public DeviceTypeMailboxCoEInitCmdData Clone()
        {
            DeviceTypeMailboxCoEInitCmdData copy = new DeviceTypeMailboxCoEInitCmdData();

            if (this.Value != null)
            {
                copy.Value = new byte[this.Value.Length];
                Array.Copy(this.Value, copy.Value, this.Value.Length);
            }

            copy.AdaptAutomatically = this.AdaptAutomatically;
            copy.AdaptAutomaticallySpecified = this.AdaptAutomaticallySpecified;

            return copy;
        }
    }

    [System.Serializable()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class DeviceTypeMailboxSoE {
        
        private DeviceTypeMailboxSoEInitCmd[] initCmdField;
        
        private int channelCountField;
        
        private bool channelCountFieldSpecified;
        
        private bool driveFollowsBit3SupportField;
        
        private bool driveFollowsBit3SupportFieldSpecified;
        
        [System.Xml.Serialization.XmlElementAttribute("InitCmd")]
        public DeviceTypeMailboxSoEInitCmd[] InitCmd {
            get {
                return this.initCmdField;
            }
            set {
                this.initCmdField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int ChannelCount {
            get {
                return this.channelCountField;
            }
            set {
                this.channelCountField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ChannelCountSpecified {
            get {
                return this.channelCountFieldSpecified;
            }
            set {
                this.channelCountFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool DriveFollowsBit3Support {
            get {
                return this.driveFollowsBit3SupportField;
            }
            set {
                this.driveFollowsBit3SupportField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool DriveFollowsBit3SupportSpecified {
            get {
                return this.driveFollowsBit3SupportFieldSpecified;
            }
            set {
                this.driveFollowsBit3SupportFieldSpecified = value;
            }
        }
    }

    [System.Serializable()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class DeviceTypeMailboxSoEInitCmd {
        
        private DeviceTypeMailboxSoEInitCmdTransition[] transitionField;
        
        private int iDNField;
        
        private byte[] dataField;
        
        private string commentField;
        
        private int chnField;
        
        public DeviceTypeMailboxSoEInitCmd() {
            this.chnField = 0;
        }
        
        [System.Xml.Serialization.XmlElementAttribute("Transition")]
        public DeviceTypeMailboxSoEInitCmdTransition[] Transition {
            get {
                return this.transitionField;
            }
            set {
                this.transitionField = value;
            }
        }
        
        public int IDN {
            get {
                return this.iDNField;
            }
            set {
                this.iDNField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="hexBinary")]
        public byte[] Data {
            get {
                return this.dataField;
            }
            set {
                this.dataField = value;
            }
        }
        
        public string Comment {
            get {
                return this.commentField;
            }
            set {
                this.commentField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(0)]
        public int Chn {
            get {
                return this.chnField;
            }
            set {
                this.chnField = value;
            }
        }
    }

    [System.Serializable()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class DeviceTypeDC {
        
        private DeviceTypeDCOpMode[] opModeField;
        
        private VendorSpecificType vendorSpecificField;
        
        private bool unknownFRMWField;
        
        private bool unknownFRMWFieldSpecified;
        
        private bool unknown64BitField;
        
        private bool unknown64BitFieldSpecified;
        
        private bool externalRefClockField;
        
        private bool externalRefClockFieldSpecified;
        
        private bool potentialReferenceClockField;
        
        private bool potentialReferenceClockFieldSpecified;
        
        private bool timeLoopControlOnlyField;
        
        private bool timeLoopControlOnlyFieldSpecified;
        
        [System.Xml.Serialization.XmlElementAttribute("OpMode")]
        public DeviceTypeDCOpMode[] OpMode {
            get {
                return this.opModeField;
            }
            set {
                this.opModeField = value;
            }
        }
        
        public VendorSpecificType VendorSpecific {
            get {
                return this.vendorSpecificField;
            }
            set {
                this.vendorSpecificField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool UnknownFRMW {
            get {
                return this.unknownFRMWField;
            }
            set {
                this.unknownFRMWField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool UnknownFRMWSpecified {
            get {
                return this.unknownFRMWFieldSpecified;
            }
            set {
                this.unknownFRMWFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool Unknown64Bit {
            get {
                return this.unknown64BitField;
            }
            set {
                this.unknown64BitField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool Unknown64BitSpecified {
            get {
                return this.unknown64BitFieldSpecified;
            }
            set {
                this.unknown64BitFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool ExternalRefClock {
            get {
                return this.externalRefClockField;
            }
            set {
                this.externalRefClockField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ExternalRefClockSpecified {
            get {
                return this.externalRefClockFieldSpecified;
            }
            set {
                this.externalRefClockFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool PotentialReferenceClock {
            get {
                return this.potentialReferenceClockField;
            }
            set {
                this.potentialReferenceClockField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PotentialReferenceClockSpecified {
            get {
                return this.potentialReferenceClockFieldSpecified;
            }
            set {
                this.potentialReferenceClockFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool TimeLoopControlOnly {
            get {
                return this.timeLoopControlOnlyField;
            }
            set {
                this.timeLoopControlOnlyField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool TimeLoopControlOnlySpecified {
            get {
                return this.timeLoopControlOnlyFieldSpecified;
            }
            set {
                this.timeLoopControlOnlyFieldSpecified = value;
            }
        }
    }

    [System.Serializable()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class DeviceTypeDCOpMode {
        
        private string nameField;
        
        private string descField;
        
        private string assignActivateField;
        
        private DeviceTypeDCOpModeCycleTimeSync0 cycleTimeSync0Field;
        
        private DeviceTypeDCOpModeShiftTimeSync0 shiftTimeSync0Field;
        
        private DeviceTypeDCOpModeCycleTimeSync1 cycleTimeSync1Field;
        
        private DeviceTypeDCOpModeShiftTimeSync1 shiftTimeSync1Field;
        
        private DeviceTypeDCOpModeSM[] smField;
        
        private VendorSpecificType vendorSpecificField;
        
        public string Name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
        
        public string Desc {
            get {
                return this.descField;
            }
            set {
                this.descField = value;
            }
        }
        
        public string AssignActivate {
            get {
                return this.assignActivateField;
            }
            set {
                this.assignActivateField = value;
            }
        }
        
        public DeviceTypeDCOpModeCycleTimeSync0 CycleTimeSync0 {
            get {
                return this.cycleTimeSync0Field;
            }
            set {
                this.cycleTimeSync0Field = value;
            }
        }
        
        public DeviceTypeDCOpModeShiftTimeSync0 ShiftTimeSync0 {
            get {
                return this.shiftTimeSync0Field;
            }
            set {
                this.shiftTimeSync0Field = value;
            }
        }
        
        public DeviceTypeDCOpModeCycleTimeSync1 CycleTimeSync1 {
            get {
                return this.cycleTimeSync1Field;
            }
            set {
                this.cycleTimeSync1Field = value;
            }
        }
        
        public DeviceTypeDCOpModeShiftTimeSync1 ShiftTimeSync1 {
            get {
                return this.shiftTimeSync1Field;
            }
            set {
                this.shiftTimeSync1Field = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("Sm")]
        public DeviceTypeDCOpModeSM[] Sm {
            get {
                return this.smField;
            }
            set {
                this.smField = value;
            }
        }
        
        public VendorSpecificType VendorSpecific {
            get {
                return this.vendorSpecificField;
            }
            set {
                this.vendorSpecificField = value;
            }
        }
    }

    [System.Serializable()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class DeviceTypeDCOpModeShiftTimeSync0 {
        
        private int factorField;
        
        private bool factorFieldSpecified;
        
        private bool inputField;
        
        private bool inputFieldSpecified;
        
        private int outputDelayTimeField;
        
        private bool outputDelayTimeFieldSpecified;
        
        private int inputDelayTimeField;
        
        private bool inputDelayTimeFieldSpecified;
        
        private int valueField;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int Factor {
            get {
                return this.factorField;
            }
            set {
                this.factorField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool FactorSpecified {
            get {
                return this.factorFieldSpecified;
            }
            set {
                this.factorFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool Input {
            get {
                return this.inputField;
            }
            set {
                this.inputField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool InputSpecified {
            get {
                return this.inputFieldSpecified;
            }
            set {
                this.inputFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int OutputDelayTime {
            get {
                return this.outputDelayTimeField;
            }
            set {
                this.outputDelayTimeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool OutputDelayTimeSpecified {
            get {
                return this.outputDelayTimeFieldSpecified;
            }
            set {
                this.outputDelayTimeFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int InputDelayTime {
            get {
                return this.inputDelayTimeField;
            }
            set {
                this.inputDelayTimeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool InputDelayTimeSpecified {
            get {
                return this.inputDelayTimeFieldSpecified;
            }
            set {
                this.inputDelayTimeFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlTextAttribute()]
        public int Value {
            get {
                return this.valueField;
            }
            set {
                this.valueField = value;
            }
        }
    }

    [System.Serializable()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class DeviceTypeDCOpModeShiftTimeSync1 {
        
        private int factorField;
        
        private bool factorFieldSpecified;
        
        private bool inputField;
        
        private bool inputFieldSpecified;
        
        private int outputDelayTimeField;
        
        private bool outputDelayTimeFieldSpecified;
        
        private int inputDelayTimeField;
        
        private bool inputDelayTimeFieldSpecified;
        
        private int valueField;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int Factor {
            get {
                return this.factorField;
            }
            set {
                this.factorField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool FactorSpecified {
            get {
                return this.factorFieldSpecified;
            }
            set {
                this.factorFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool Input {
            get {
                return this.inputField;
            }
            set {
                this.inputField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool InputSpecified {
            get {
                return this.inputFieldSpecified;
            }
            set {
                this.inputFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int OutputDelayTime {
            get {
                return this.outputDelayTimeField;
            }
            set {
                this.outputDelayTimeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool OutputDelayTimeSpecified {
            get {
                return this.outputDelayTimeFieldSpecified;
            }
            set {
                this.outputDelayTimeFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int InputDelayTime {
            get {
                return this.inputDelayTimeField;
            }
            set {
                this.inputDelayTimeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool InputDelayTimeSpecified {
            get {
                return this.inputDelayTimeFieldSpecified;
            }
            set {
                this.inputDelayTimeFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlTextAttribute()]
        public int Value {
            get {
                return this.valueField;
            }
            set {
                this.valueField = value;
            }
        }
    }
}
