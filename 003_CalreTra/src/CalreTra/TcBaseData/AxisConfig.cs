namespace CalreTra.TcBaseData {
    using System.Xml.Serialization;


    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class NcAxisDefTypeEncoderEncParam {
        
        private double scaleFactorField;
        
        private bool scaleFactorFieldSpecified;
        
        private double offsetField;
        
        private bool offsetFieldSpecified;
        
        private double moduloFactorField;
        
        private bool moduloFactorFieldSpecified;
        
        private bool inverseField;
        
        private bool inverseFieldSpecified;
        
        private int encModeField;
        
        private bool encModeFieldSpecified;
        
        private int maxCountField;
        
        private bool maxCountFieldSpecified;
        
        private NcAxisDefTypeEncoderEncParamFilterTime filterTimeField;
        
        private NcAxisDefTypeEncoderEncParamSoftEndMinControl softEndMinControlField;
        
        private NcAxisDefTypeEncoderEncParamSoftEndMaxControl softEndMaxControlField;
        
        private NcAxisDefTypeEncoderEncParamActPosCorrection actPosCorrectionField;
        
        private int rejectionFilterMaskField;
        
        private bool rejectionFilterMaskFieldSpecified;
        
        private NcAxisDefTypeEncoderEncParamInc incField;
        
        private NcAxisDefTypeEncoderEncParamSim simField;
        
        [XmlIgnore]
        public double ScaleFactor {
            get {
                return this.scaleFactorField;
            }
            set {
                this.scaleFactorField = value;
                this.ScaleFactorSpecified = true;
            }
        }

        [XmlElement("ScaleFactor")]
        public string ScaleFactorText {
            get => ScaleFactor.ToString(System.Globalization.CultureInfo.InvariantCulture);
            set {
                string dot = value.Replace(',', '.');
                ScaleFactor = double.Parse(dot, System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        [XmlIgnore]
        public double ScaleFactorNumerator { get; set; }

        [XmlElement("ScaleFactorNumerator")]
        public string ScaleFactorNumeratorText {
            get => ScaleFactorNumerator.ToString(System.Globalization.CultureInfo.InvariantCulture);
            set {
                string dot = value.Replace(',', '.');
                ScaleFactorNumerator = double.Parse(dot, System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        [XmlIgnore]
        public double ScaleFactorDenominator { get; set; }

        [XmlElement("ScaleFactorDenominator")]
        public string ScaleFactorDenominatorText {
            get => ScaleFactorDenominator.ToString(System.Globalization.CultureInfo.InvariantCulture);
            set {
                string dot = value.Replace(',', '.');
                ScaleFactorDenominator = double.Parse(dot, System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        [XmlIgnore]
        public bool ScaleFactorSpecified {
            get {
                return this.scaleFactorFieldSpecified;
            }
            set {
                this.scaleFactorFieldSpecified = value;
            }
        }
        
        [XmlIgnore]
        public double Offset {
            get {
                return this.offsetField;
            }
            set {
                this.offsetField = value;
            }
        }

        [XmlElement("Offset")]
        public string OffsetText {
            get => Offset.ToString(System.Globalization.CultureInfo.InvariantCulture);
            set {
                string dot = value.Replace(',', '.');
                Offset = double.Parse(dot, System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        [XmlIgnore]
        public bool OffsetSpecified {
            get {
                return this.offsetFieldSpecified;
            }
            set {
                this.offsetFieldSpecified = value;
            }
        }
        
        [XmlIgnore]
        public double ModuloFactor {
            get {
                return this.moduloFactorField;
            }
            set {
                this.moduloFactorField = value;
            }
        }

        [XmlElement("ModuloFactor")]
        public string ModuloFactorText {
            get => ModuloFactor.ToString(System.Globalization.CultureInfo.InvariantCulture);
            set {
                string dot = value.Replace(',', '.');
                ModuloFactor = double.Parse(dot, System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        [XmlIgnore]
        public bool ModuloFactorSpecified {
            get {
                return this.moduloFactorFieldSpecified;
            }
            set {
                this.moduloFactorFieldSpecified = value;
            }
        }
        
        public bool Inverse {
            get {
                return this.inverseField;
            }
            set {
                this.inverseField = value;
            }
        }
        
        [XmlIgnore]
        public bool InverseSpecified {
            get {
                return this.inverseFieldSpecified;
            }
            set {
                this.inverseFieldSpecified = value;
            }
        }
        
        public int EncMode {
            get {
                return this.encModeField;
            }
            set {
                this.encModeField = value;
            }
        }
        
        [XmlIgnore]
        public bool EncModeSpecified {
            get {
                return this.encModeFieldSpecified;
            }
            set {
                this.encModeFieldSpecified = value;
            }
        }
        
        [XmlIgnore]
        public int MaxCount {
            get {
                return this.maxCountField;
            }
            set {
                this.maxCountField = value;
            }
        }

        [XmlElement("MaxCount")]
        public string MaxCountText {
            get => string.Format("#x{0:x8}", MaxCount);
            set => MaxCount = Extra.ParseHexDecStringToInt(value);
        }

        [XmlIgnore]
        public bool MaxCountSpecified {
            get {
                return this.maxCountFieldSpecified;
            }
            set {
                this.maxCountFieldSpecified = value;
            }
        }
        
        public NcAxisDefTypeEncoderEncParamFilterTime FilterTime {
            get {
                return this.filterTimeField;
            }
            set {
                this.filterTimeField = value;
            }
        }
        
        public NcAxisDefTypeEncoderEncParamSoftEndMinControl SoftEndMinControl {
            get {
                return this.softEndMinControlField;
            }
            set {
                this.softEndMinControlField = value;
            }
        }
        
        public NcAxisDefTypeEncoderEncParamSoftEndMaxControl SoftEndMaxControl {
            get {
                return this.softEndMaxControlField;
            }
            set {
                this.softEndMaxControlField = value;
            }
        }
        
        public NcAxisDefTypeEncoderEncParamActPosCorrection ActPosCorrection {
            get {
                return this.actPosCorrectionField;
            }
            set {
                this.actPosCorrectionField = value;
            }
        }
        
        [XmlIgnore]
        public int RejectionFilterMask {
            get {
                return this.rejectionFilterMaskField;
            }
            set {
                this.rejectionFilterMaskField = value;
            }
        }

        [XmlElement("RejectionFilterMask")]
        public string RejectionFilterMaskText {
            get => string.Format("#x{0:x8}", RejectionFilterMask);
            set => RejectionFilterMask = Extra.ParseHexDecStringToInt(value);
        }

        [XmlIgnore]
        public bool RejectionFilterMaskSpecified {
            get {
                return this.rejectionFilterMaskFieldSpecified;
            }
            set {
                this.rejectionFilterMaskFieldSpecified = value;
            }
        }
        
        public uint ReferenceSystem { get; set; }
        
        public NcAxisDefTypeEncoderEncParamInc Inc {
            get {
                return this.incField;
            }
            set {
                this.incField = value;
            }
        }
        
        public NcAxisDefTypeEncoderEncParamSim Sim {
            get {
                return this.simField;
            }
            set {
                this.simField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class NcAxisDefTypeEncoderEncParamFilterTime {
        
        private double tPosField;
        
        private bool tPosFieldSpecified;
        
        private double tVeloField;
        
        private bool tVeloFieldSpecified;
        
        private double tAccField;
        
        private bool tAccFieldSpecified;
        
        [XmlIgnore]
        public double TPos {
            get {
                return this.tPosField;
            }
            set {
                this.tPosField = value;
            }
        }

        [XmlElement("TPos")]
        public string TPosText {
            get => TPos.ToString(System.Globalization.CultureInfo.InvariantCulture);
            set {
                string dot = value.Replace(',', '.');
                TPos = double.Parse(dot, System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        [XmlIgnore]
        public bool TPosSpecified {
            get {
                return this.tPosFieldSpecified;
            }
            set {
                this.tPosFieldSpecified = value;
            }
        }
        
        [XmlIgnore]
        public double TVelo {
            get {
                return this.tVeloField;
            }
            set {
                this.tVeloField = value;
            }
        }

        [XmlElement("TVelo")]
        public string TVeloText {
            get => TVelo.ToString(System.Globalization.CultureInfo.InvariantCulture);
            set {
                string dot = value.Replace(',', '.');
                TVelo = double.Parse(dot, System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        [XmlIgnore]
        public bool TVeloSpecified {
            get {
                return this.tVeloFieldSpecified;
            }
            set {
                this.tVeloFieldSpecified = value;
            }
        }
        
        [XmlIgnore]
        public double TAcc {
            get {
                return this.tAccField;
            }
            set {
                this.tAccField = value;
            }
        }

        [XmlElement("TAcc")]
        public string TAccText {
            get => TAcc.ToString(System.Globalization.CultureInfo.InvariantCulture);
            set {
                string dot = value.Replace(',', '.');
                TAcc = double.Parse(dot, System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        [XmlIgnore]
        public bool TAccSpecified {
            get {
                return this.tAccFieldSpecified;
            }
            set {
                this.tAccFieldSpecified = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class NcAxisDefTypeEncoderEncParamSoftEndMinControl {
        
        private bool enableField;
        
        private double rangeField;
        
        public bool Enable {
            get {
                return this.enableField;
            }
            set {
                this.enableField = value;
            }
        }
        
        [XmlIgnore]
        public double Range {
            get {
                return this.rangeField;
            }
            set {
                this.rangeField = value;
            }
        }

        [XmlElement("Range")]
        public string RangeText {
            get => Range.ToString(System.Globalization.CultureInfo.InvariantCulture);
            set {
                string dot = value.Replace(',', '.');
                Range = double.Parse(dot, System.Globalization.CultureInfo.InvariantCulture);
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class NcAxisDefTypeEncoderEncParamSoftEndMaxControl {
        
        private bool enableField;
        
        private double rangeField;
        
        public bool Enable {
            get {
                return this.enableField;
            }
            set {
                this.enableField = value;
            }
        }
        
        [XmlIgnore]
        public double Range {
            get {
                return this.rangeField;
            }
            set {
                this.rangeField = value;
            }
        }

        [XmlElement("Range")]
        public string RangeText {
            get => Range.ToString(System.Globalization.CultureInfo.InvariantCulture);
            set {
                string dot = value.Replace(',', '.');
                Range = double.Parse(dot, System.Globalization.CultureInfo.InvariantCulture);
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class NcAxisDefTypeEncoderEncParamActPosCorrection {
        
        private bool enableField;
        
        private double timeField;
        
        public bool Enable {
            get {
                return this.enableField;
            }
            set {
                this.enableField = value;
            }
        }
        
        [XmlIgnore]
        public double Time {
            get {
                return this.timeField;
            }
            set {
                this.timeField = value;
            }
        }

        [XmlElement("Time")]
        public string TimeText {
            get => Time.ToString(System.Globalization.CultureInfo.InvariantCulture);
            set {
                string dot = value.Replace(',', '.');
                Time = double.Parse(dot, System.Globalization.CultureInfo.InvariantCulture);
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class NcAxisDefTypeEncoderEncParamInc {
        
        private bool refSearchInverseField;
        
        private bool refSearchInverseFieldSpecified;
        
        private bool refSyncInverseField;
        
        private bool refSyncInverseFieldSpecified;
        
        private double refPositionField;
        
        private bool refPositionFieldSpecified;
        
        private bool refDistSearchToSyncEnabledField;
        
        private bool refDistSearchToSyncEnabledFieldSpecified;
        
        private int refDistanceSearchToSyncField;
        
        private bool refDistanceSearchToSyncFieldSpecified;
        
        private bool refExternSyncField;
        
        private bool refExternSyncFieldSpecified;
        
        private int refModeField;
        
        private bool refModeFieldSpecified;
        
        public bool RefSearchInverse {
            get {
                return this.refSearchInverseField;
            }
            set {
                this.refSearchInverseField = value;
            }
        }
        
        [XmlIgnore]
        public bool RefSearchInverseSpecified {
            get {
                return this.refSearchInverseFieldSpecified;
            }
            set {
                this.refSearchInverseFieldSpecified = value;
            }
        }
        
        public bool RefSyncInverse {
            get {
                return this.refSyncInverseField;
            }
            set {
                this.refSyncInverseField = value;
            }
        }
        
        [XmlIgnore]
        public bool RefSyncInverseSpecified {
            get {
                return this.refSyncInverseFieldSpecified;
            }
            set {
                this.refSyncInverseFieldSpecified = value;
            }
        }
        
        [XmlIgnore]
        public double RefPosition {
            get {
                return this.refPositionField;
            }
            set {
                this.refPositionField = value;
                this.refPositionFieldSpecified = true;
            }
        }

        [XmlElement("RefPosition")]
        public string RefPositionText {
            get => RefPosition.ToString(System.Globalization.CultureInfo.InvariantCulture);
            set {
                string dot = value.Replace(',', '.');
                RefPosition = double.Parse(dot, System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        [XmlIgnore]
        public bool RefPositionSpecified {
            get {
                return this.refPositionFieldSpecified;
            }
            set {
                this.refPositionFieldSpecified = value;
            }
        }
        
        public bool RefDistSearchToSyncEnabled {
            get {
                return this.refDistSearchToSyncEnabledField;
            }
            set {
                this.refDistSearchToSyncEnabledField = value;
            }
        }
        
        [XmlIgnore]
        public bool RefDistSearchToSyncEnabledSpecified {
            get {
                return this.refDistSearchToSyncEnabledFieldSpecified;
            }
            set {
                this.refDistSearchToSyncEnabledFieldSpecified = value;
            }
        }
        
        public int RefDistanceSearchToSync {
            get {
                return this.refDistanceSearchToSyncField;
            }
            set {
                this.refDistanceSearchToSyncField = value;
            }
        }
        
        [XmlIgnore]
        public bool RefDistanceSearchToSyncSpecified {
            get {
                return this.refDistanceSearchToSyncFieldSpecified;
            }
            set {
                this.refDistanceSearchToSyncFieldSpecified = value;
            }
        }
        
        public bool RefExternSync {
            get {
                return this.refExternSyncField;
            }
            set {
                this.refExternSyncField = value;
            }
        }
        
        [XmlIgnore]
        public bool RefExternSyncSpecified {
            get {
                return this.refExternSyncFieldSpecified;
            }
            set {
                this.refExternSyncFieldSpecified = value;
            }
        }
        
        public int RefMode {
            get {
                return this.refModeField;
            }
            set {
                this.refModeField = value;
            }
        }
        
        [XmlIgnore]
        public bool RefModeSpecified {
            get {
                return this.refModeFieldSpecified;
            }
            set {
                this.refModeFieldSpecified = value;
            }
        }
        
        [XmlIgnore]
        public int RefSoftSyncMask { get; set; }

        [XmlElement("RefSoftSyncMask")]
        public string RefSoftSyncMaskText {
            get => string.Format("#x{0:x8}", RefSoftSyncMask);
            set => RefSoftSyncMask = Extra.ParseHexDecStringToInt(value);
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class NcAxisDefTypeEncoderEncParamSim {
        
        private double randScaleField;
        
        private bool randScaleFieldSpecified;
        
        [XmlIgnore]
        public double RandScale {
            get {
                return this.randScaleField;
            }
            set {
                this.randScaleField = value;
            }
        }

        [XmlElement("RandScale")]
        public string RandScaleText {
            get => RandScale.ToString(System.Globalization.CultureInfo.InvariantCulture);
            set {
                string dot = value.Replace(',', '.');
                RandScale = double.Parse(dot, System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        [XmlIgnore]
        public bool RandScaleSpecified {
            get {
                return this.randScaleFieldSpecified;
            }
            set {
                this.randScaleFieldSpecified = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class NcAxisDefTypeDrive {
        
        private int drvTypeField;
        
        private bool drvTypeFieldSpecified;
        
        private IOItemType ioItemField;
        
        private NcAxisDefTypeDriveDrvParam drvParamField;
        
        public int DrvType {
            get {
                return this.drvTypeField;
            }
            set {
                this.drvTypeField = value;
            }
        }
        
        [XmlIgnore]
        public bool DrvTypeSpecified {
            get {
                return this.drvTypeFieldSpecified;
            }
            set {
                this.drvTypeFieldSpecified = value;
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
        
        public NcAxisDefTypeDriveDrvParam DrvParam {
            get {
                return this.drvParamField;
            }
            set {
                this.drvParamField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class NcAxisDefTypeDriveDrvParam {
        
        private bool inverseField;
        
        private bool inverseFieldSpecified;
        
        private int drvModeField;
        
        private bool drvModeFieldSpecified;
        
        private double minOutputLimitField;
        
        private bool minOutputLimitFieldSpecified;
        
        private double maxOutputLimitField;
        
        private bool maxOutputLimitFieldSpecified;
        
        private int maxCountField;
        
        private bool maxCountFieldSpecified;
        
        private NcAxisDefTypeDriveDrvParamAnalog analogField;
        
        public bool Inverse {
            get {
                return this.inverseField;
            }
            set {
                this.inverseField = value;
            }
        }
        
        [XmlIgnore]
        public bool InverseSpecified {
            get {
                return this.inverseFieldSpecified;
            }
            set {
                this.inverseFieldSpecified = value;
            }
        }
        
        public int DrvMode {
            get {
                return this.drvModeField;
            }
            set {
                this.drvModeField = value;
            }
        }
        
        [XmlIgnore]
        public bool DrvModeSpecified {
            get {
                return this.drvModeFieldSpecified;
            }
            set {
                this.drvModeFieldSpecified = value;
            }
        }
        
        [XmlIgnore]
        public double MinOutputLimit {
            get {
                return this.minOutputLimitField;
            }
            set {
                this.minOutputLimitField = value;
            }
        }

        [XmlElement("MinOutputLimit")]
        public string MinOutputLimitText {
            get => MinOutputLimit.ToString(System.Globalization.CultureInfo.InvariantCulture);
            set {
                string dot = value.Replace(',', '.');
                MinOutputLimit = double.Parse(dot, System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        [XmlIgnore]
        public bool MinOutputLimitSpecified {
            get {
                return this.minOutputLimitFieldSpecified;
            }
            set {
                this.minOutputLimitFieldSpecified = value;
            }
        }
        
        [XmlIgnore]
        public double MaxOutputLimit {
            get {
                return this.maxOutputLimitField;
            }
            set {
                this.maxOutputLimitField = value;
            }
        }

        [XmlElement("MaxOutputLimit")]
        public string MaxOutputLimitText {
            get => MaxOutputLimit.ToString(System.Globalization.CultureInfo.InvariantCulture);
            set {
                string dot = value.Replace(',', '.');
                MaxOutputLimit = double.Parse(dot, System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        [XmlIgnore]
        public double InputScalingFactorActTorque { get; set; }

        [XmlElement("InputScalingFactorActTorque")]
        public string InputScalingFactorActTorqueText {
            get => InputScalingFactorActTorque.ToString(System.Globalization.CultureInfo.InvariantCulture);
            set {
                string dot = value.Replace(',', '.');
                InputScalingFactorActTorque = double.Parse(dot, System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        [XmlIgnore]
        public bool MaxOutputLimitSpecified {
            get {
                return this.maxOutputLimitFieldSpecified;
            }
            set {
                this.maxOutputLimitFieldSpecified = value;
            }
        }
        
        [XmlIgnore]
        public int MaxCount {
            get {
                return this.maxCountField;
            }
            set {
                this.maxCountField = value;
            }
        }

        [XmlElement("MaxCount")]
        public string MaxCountText {
            get => string.Format("#x{0:x8}", MaxCount);
            set => MaxCount = Extra.ParseHexDecStringToInt(value);
        }

        [XmlIgnore]
        public bool MaxCountSpecified {
            get {
                return this.maxCountFieldSpecified;
            }
            set {
                this.maxCountFieldSpecified = value;
            }
        }
        
        public string DriveControlDWord { get; set; }
        
        public NcAxisDefTypeDriveDrvParamAnalog Analog {
            get {
                return this.analogField;
            }
            set {
                this.analogField = value;
            }
        }
    }
}
