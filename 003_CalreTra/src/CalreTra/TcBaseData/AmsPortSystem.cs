namespace CalreTra.TcBaseData
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class NcAxisDefTypeDriveDrvParamAnalog {
        
        private double veloReferenzField;
        
        private bool veloReferenzFieldSpecified;
        
        private double outputReferenzField;
        
        private bool outputReferenzFieldSpecified;
        
        private double veloOffsetField;
        
        private bool veloOffsetFieldSpecified;
        
        private double veloScaleField;
        
        private bool veloScaleFieldSpecified;
        
        private double quadrantCompensationField;
        
        private bool quadrantCompensationFieldSpecified;
        
        private double veloBendPointField;
        
        private bool veloBendPointFieldSpecified;
        
        private double outputBendPointField;
        
        private bool outputBendPointFieldSpecified;
        
        private int profiDrivePosKpcField;
        
        private bool profiDrivePosKpcFieldSpecified;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public double VeloReferenz
        {
            get
            {
                return this.veloReferenzField;
            }
            set
            {
                this.veloReferenzField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("VeloReferenz")]
        public string VeloReferenzText
        {
            get
            {
                return this.VeloReferenz.ToString(System.Globalization.CultureInfo.InvariantCulture);
            }
            set
            {
                string data = value.Replace(",", ".");
                this.VeloReferenz = double.Parse(data, System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool VeloReferenzSpecified
        {
            get
            {
                return this.veloReferenzFieldSpecified;
            }
            set
            {
                this.veloReferenzFieldSpecified = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public double OutputReferenz
        {
            get
            {
                return this.outputReferenzField;
            }
            set
            {
                this.outputReferenzField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("OutputReferenz")]
        public string OutputReferenzText
        {
            get
            {
                return this.OutputReferenz.ToString(System.Globalization.CultureInfo.InvariantCulture);
            }
            set
            {
                string data = value.Replace(",", ".");
                this.OutputReferenz = double.Parse(data, System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool OutputReferenzSpecified
        {
            get
            {
                return this.outputReferenzFieldSpecified;
            }
            set
            {
                this.outputReferenzFieldSpecified = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public double VeloOffset
        {
            get
            {
                return this.veloOffsetField;
            }
            set
            {
                this.veloOffsetField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("VeloOffset")]
        public string VeloOffsetText
        {
            get
            {
                return this.VeloOffset.ToString(System.Globalization.CultureInfo.InvariantCulture);
            }
            set
            {
                string data = value.Replace(",", ".");
                this.VeloOffset = double.Parse(data, System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool VeloOffsetSpecified
        {
            get
            {
                return this.veloOffsetFieldSpecified;
            }
            set
            {
                this.veloOffsetFieldSpecified = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public double VeloScale
        {
            get
            {
                return this.veloScaleField;
            }
            set
            {
                this.veloScaleField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("VeloScale")]
        public string VeloScaleText
        {
            get
            {
                return this.VeloScale.ToString(System.Globalization.CultureInfo.InvariantCulture);
            }
            set
            {
                string data = value.Replace(",", ".");
                this.VeloScale = double.Parse(data, System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool VeloScaleSpecified
        {
            get
            {
                return this.veloScaleFieldSpecified;
            }
            set
            {
                this.veloScaleFieldSpecified = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public double QuadrantCompensation
        {
            get
            {
                return this.quadrantCompensationField;
            }
            set
            {
                this.quadrantCompensationField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("QuadrantCompensation")]
        public string QuadrantCompensationText
        {
            get
            {
                return this.QuadrantCompensation.ToString(System.Globalization.CultureInfo.InvariantCulture);
            }
            set
            {
                string data = value.Replace(",", ".");
                this.QuadrantCompensation = double.Parse(data, System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool QuadrantCompensationSpecified
        {
            get
            {
                return this.quadrantCompensationFieldSpecified;
            }
            set
            {
                this.quadrantCompensationFieldSpecified = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public double VeloBendPoint
        {
            get
            {
                return this.veloBendPointField;
            }
            set
            {
                this.veloBendPointField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("VeloBendPoint")]
        public string VeloBendPointText
        {
            get
            {
                return this.VeloBendPoint.ToString(System.Globalization.CultureInfo.InvariantCulture);
            }
            set
            {
                string data = value.Replace(",", ".");
                this.VeloBendPoint = double.Parse(data, System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool VeloBendPointSpecified
        {
            get
            {
                return this.veloBendPointFieldSpecified;
            }
            set
            {
                this.veloBendPointFieldSpecified = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public double OutputBendPoint
        {
            get
            {
                return this.outputBendPointField;
            }
            set
            {
                this.outputBendPointField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("OutputBendPoint")]
        public string OutputBendPointText
        {
            get
            {
                return this.OutputBendPoint.ToString(System.Globalization.CultureInfo.InvariantCulture);
            }
            set
            {
                string data = value.Replace(",", ".");
                this.OutputBendPoint = double.Parse(data, System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool OutputBendPointSpecified
        {
            get
            {
                return this.outputBendPointFieldSpecified;
            }
            set
            {
                this.outputBendPointFieldSpecified = value;
            }
        }

        public int ProfiDrivePosKpc
        {
            get
            {
                return this.profiDrivePosKpcField;
            }
            set
            {
                this.profiDrivePosKpcField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ProfiDrivePosKpcSpecified
        {
            get
            {
                return this.profiDrivePosKpcFieldSpecified;
            }
            set
            {
                this.profiDrivePosKpcFieldSpecified = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class NcAxisDefTypeController {
        
        private int ctrTypeField;

        private bool ctrTypeFieldSpecified;
        
        private NcAxisDefTypeControllerCtrParam ctrParamField;

        public int CtrType {
            get {
                return this.ctrTypeField;
            }
            set {
                this.ctrTypeField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool CtrTypeSpecified {
            get {
                return this.ctrTypeFieldSpecified;
            }
            set {
                this.ctrTypeFieldSpecified = value;
            }
        }

        public NcAxisDefTypeControllerCtrParam CtrParam {
            get {
                return this.ctrParamField;
            }
            set {
                this.ctrParamField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class NcAxisDefTypeControllerCtrParam {
        
        private int ctrModeField;

        private bool ctrModeFieldSpecified;
        
        private double priorControlFactorField;
        
        private bool priorControlFactorFieldSpecified;
        
        private NcAxisDefTypeControllerCtrParamPosDiffControl posDiffControlField;
        
        private NcAxisDefTypeControllerCtrParamVeloDiffControl veloDiffControlField;
        
        private NcAxisDefTypeControllerCtrParamPID pIDField;

        public int CtrMode {
            get {
                return this.ctrModeField;
            }
            set {
                this.ctrModeField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool CtrModeSpecified {
            get {
                return this.ctrModeFieldSpecified;
            }
            set {
                this.ctrModeFieldSpecified = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public double PriorControlFactor {
            get {
                return this.priorControlFactorField;
            }
            set {
                this.priorControlFactorField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("PriorControlFactor")]
        public string PriorControlFactorText {
            get {
                return this.PriorControlFactor.ToString(System.Globalization.CultureInfo.InvariantCulture);
            }
            set {
                string data = value.Replace(",", ".");
                this.PriorControlFactor = double.Parse(data, System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PriorControlFactorSpecified {
            get {
                return this.priorControlFactorFieldSpecified;
            }
            set {
                this.priorControlFactorFieldSpecified = value;
            }
        }

        public NcAxisDefTypeControllerCtrParamPosDiffControl PosDiffControl {
            get {
                return this.posDiffControlField;
            }
            set {
                this.posDiffControlField = value;
            }
        }
        
        public NcAxisDefTypeControllerCtrParamVeloDiffControl VeloDiffControl {
            get {
                return this.veloDiffControlField;
            }
            set {
                this.veloDiffControlField = value;
            }
        }
        
        public NcAxisDefTypeControllerCtrParamPID PID {
            get {
                return this.pIDField;
            }
            set {
                this.pIDField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class NcAxisDefTypeControllerCtrParamPosDiffControl {
        
        private bool enableField;
        
        private double rangeField;
        
        private double timeField;

        private bool timeFieldSpecified;

        public bool Enable {
            get {
                return this.enableField;
            }
            set {
                this.enableField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public double Range {
            get {
                return this.rangeField;
            }
            set {
                this.rangeField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("Range")]
        public string RangeText {
            get {
                return this.Range.ToString(System.Globalization.CultureInfo.InvariantCulture);
            }
            set {
                string data = value.Replace(",", ".");
                this.Range = double.Parse(data, System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public double Time {
            get {
                return this.timeField;
            }
            set {
                this.timeField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("Time")]
        public string TimeText {
            get {
                return this.Time.ToString(System.Globalization.CultureInfo.InvariantCulture);
            }
            set {
                string data = value.Replace(",", ".");
                this.Time = double.Parse(data, System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool TimeSpecified {
            get {
                return this.timeFieldSpecified;
            }
            set {
                this.timeFieldSpecified = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class NcAxisDefTypeControllerCtrParamVeloDiffControl {
        
        private bool enableField;
        
        private double rangeField;
        
        private double timeField;

        private bool timeFieldSpecified;

        public bool Enable {
            get {
                return this.enableField;
            }
            set {
                this.enableField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public double Range {
            get {
                return this.rangeField;
            }
            set {
                this.rangeField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("Range")]
        public string RangeText {
            get {
                return this.Range.ToString(System.Globalization.CultureInfo.InvariantCulture);
            }
            set {
                string data = value.Replace(",", ".");
                this.Range = double.Parse(data, System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public double Time {
            get {
                return this.timeField;
            }
            set {
                this.timeField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("Time")]
        public string TimeText {
            get {
                return this.Time.ToString(System.Globalization.CultureInfo.InvariantCulture);
            }
            set {
                string data = value.Replace(",", ".");
                this.Time = double.Parse(data, System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool TimeSpecified {
            get {
                return this.timeFieldSpecified;
            }
            set {
                this.timeFieldSpecified = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class NcAxisDefTypeControllerCtrParamPID {
        
        private double posKpField;
        
        private bool posKpFieldSpecified;
        
        private double posTnField;

        private bool posTnFieldSpecified;
        
        private double posTvField;

        private bool posTvFieldSpecified;
        
        private double posTdField;

        private bool posTdFieldSpecified;
        
        private double posIOutputLimitField;

        private bool posIOutputLimitFieldSpecified;
        
        private double posDOutputLimitField;

        private bool posDOutputLimitFieldSpecified;
        
        private bool posIDisableWhenMovingField;

        private bool posIDisableWhenMovingFieldSpecified;
        
        private double posExtKpField;

        private bool posExtKpFieldSpecified;
        
        private double posExtVeloField;

        private bool posExtVeloFieldSpecified;
        
        private double veloKpField;

        private bool veloKpFieldSpecified;
        
        private double veloTnField;

        private bool veloTnFieldSpecified;
        
        private double veloTvField;

        private bool veloTvFieldSpecified;
        
        private double veloTdField;

        private bool veloTdFieldSpecified;
        
        private double veloIOutputLimitField;

        private bool veloIOutputLimitFieldSpecified;
        
        private double veloDOutputLimitField;

        private bool veloDOutputLimitFieldSpecified;
        
        private double accKaField;

        private bool accKaFieldSpecified;
        
        private NcAxisDefTypeControllerCtrParamPIDAutoOffset autoOffsetField;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public double PosKp {
            get {
                return this.posKpField;
            }
            set {
                this.posKpField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("PosKp")]
        public string PosKpText {
            get {
                return this.PosKp.ToString(System.Globalization.CultureInfo.InvariantCulture);
            }
            set {
                string data = value.Replace(",", ".");
                this.PosKp = double.Parse(data, System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PosKpSpecified {
            get {
                return this.posKpFieldSpecified;
            }
            set {
                this.posKpFieldSpecified = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public double PosTn {
            get {
                return this.posTnField;
            }
            set {
                this.posTnField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("PosTn")]
        public string PosTnText {
            get {
                return this.PosTn.ToString(System.Globalization.CultureInfo.InvariantCulture);
            }
            set {
                string data = value.Replace(",", ".");
                this.PosTn = double.Parse(data, System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PosTnSpecified {
            get {
                return this.posTnFieldSpecified;
            }
            set {
                this.posTnFieldSpecified = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public double PosTv {
            get {
                return this.posTvField;
            }
            set {
                this.posTvField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("PosTv")]
        public string PosTvText {
            get {
                return this.PosTv.ToString(System.Globalization.CultureInfo.InvariantCulture);
            }
            set {
                string data = value.Replace(",", ".");
                this.PosTv = double.Parse(data, System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PosTvSpecified {
            get {
                return this.posTvFieldSpecified;
            }
            set {
                this.posTvFieldSpecified = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public double PosTd {
            get {
                return this.posTdField;
            }
            set {
                this.posTdField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("PosTd")]
        public string PosTdText {
            get {
                return this.PosTd.ToString(System.Globalization.CultureInfo.InvariantCulture);
            }
            set {
                string data = value.Replace(",", ".");
                this.PosTd = double.Parse(data, System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PosTdSpecified {
            get {
                return this.posTdFieldSpecified;
            }
            set {
                this.posTdFieldSpecified = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public double PosIOutputLimit {
            get {
                return this.posIOutputLimitField;
            }
            set {
                this.posIOutputLimitField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("PosIOutputLimit")]
        public string PosIOutputLimitText {
            get {
                return this.PosIOutputLimit.ToString(System.Globalization.CultureInfo.InvariantCulture);
            }
            set {
                string data = value.Replace(",", ".");
                this.PosIOutputLimit = double.Parse(data, System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PosIOutputLimitSpecified {
            get {
                return this.posIOutputLimitFieldSpecified;
            }
            set {
                this.posIOutputLimitFieldSpecified = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public double PosDOutputLimit {
            get {
                return this.posDOutputLimitField;
            }
            set {
                this.posDOutputLimitField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("PosDOutputLimit")]
        public string PosDOutputLimitText {
            get {
                return this.PosDOutputLimit.ToString(System.Globalization.CultureInfo.InvariantCulture);
            }
            set {
                string data = value.Replace(",", ".");
                this.PosDOutputLimit = double.Parse(data, System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PosDOutputLimitSpecified {
            get {
                return this.posDOutputLimitFieldSpecified;
            }
            set {
                this.posDOutputLimitFieldSpecified = value;
            }
        }

        public bool PosIDisableWhenMoving {
            get {
                return this.posIDisableWhenMovingField;
            }
            set {
                this.posIDisableWhenMovingField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PosIDisableWhenMovingSpecified {
            get {
                return this.posIDisableWhenMovingFieldSpecified;
            }
            set {
                this.posIDisableWhenMovingFieldSpecified = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public double PosExtKp {
            get {
                return this.posExtKpField;
            }
            set {
                this.posExtKpField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("PosExtKp")]
        public string PosExtKpText {
            get {
                return this.PosExtKp.ToString(System.Globalization.CultureInfo.InvariantCulture);
            }
            set {
                string data = value.Replace(",", ".");
                this.PosExtKp = double.Parse(data, System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PosExtKpSpecified {
            get {
                return this.posExtKpFieldSpecified;
            }
            set {
                this.posExtKpFieldSpecified = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public double PosExtVelo {
            get {
                return this.posExtVeloField;
            }
            set {
                this.posExtVeloField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("PosExtVelo")]
        public string PosExtVeloText {
            get {
                return this.PosExtVelo.ToString(System.Globalization.CultureInfo.InvariantCulture);
            }
            set {
                string data = value.Replace(",", ".");
                this.PosExtVelo = double.Parse(data, System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PosExtVeloSpecified {
            get {
                return this.posExtVeloFieldSpecified;
            }
            set {
                this.posExtVeloFieldSpecified = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public double VeloKp {
            get {
                return this.veloKpField;
            }
            set {
                this.veloKpField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("VeloKp")]
        public string VeloKpText {
            get {
                return this.VeloKp.ToString(System.Globalization.CultureInfo.InvariantCulture);
            }
            set {
                string data = value.Replace(",", ".");
                this.VeloKp = double.Parse(data, System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool VeloKpSpecified {
            get {
                return this.veloKpFieldSpecified;
            }
            set {
                this.veloKpFieldSpecified = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public double VeloTn {
            get {
                return this.veloTnField;
            }
            set {
                this.veloTnField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("VeloTn")]
        public string VeloTnText {
            get {
                return this.VeloTn.ToString(System.Globalization.CultureInfo.InvariantCulture);
            }
            set {
                string data = value.Replace(",", ".");
                this.VeloTn = double.Parse(data, System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool VeloTnSpecified {
            get {
                return this.veloTnFieldSpecified;
            }
            set {
                this.veloTnFieldSpecified = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public double VeloTv {
            get {
                return this.veloTvField;
            }
            set {
                this.veloTvField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("VeloTv")]
        public string VeloTvText {
            get {
                return this.VeloTv.ToString(System.Globalization.CultureInfo.InvariantCulture);
            }
            set {
                string data = value.Replace(",", ".");
                this.VeloTv = double.Parse(data, System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool VeloTvSpecified {
            get {
                return this.veloTvFieldSpecified;
            }
            set {
                this.veloTvFieldSpecified = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public double VeloTd {
            get {
                return this.veloTdField;
            }
            set {
                this.veloTdField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("VeloTd")]
        public string VeloTdText {
            get {
                return this.VeloTd.ToString(System.Globalization.CultureInfo.InvariantCulture);
            }
            set {
                string data = value.Replace(",", ".");
                this.VeloTd = double.Parse(data, System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool VeloTdSpecified {
            get {
                return this.veloTdFieldSpecified;
            }
            set {
                this.veloTdFieldSpecified = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public double VeloIOutputLimit {
            get {
                return this.veloIOutputLimitField;
            }
            set {
                this.veloIOutputLimitField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("VeloIOutputLimit")]
        public string VeloIOutputLimitText {
            get {
                return this.VeloIOutputLimit.ToString(System.Globalization.CultureInfo.InvariantCulture);
            }
            set {
                string data = value.Replace(",", ".");
                this.VeloIOutputLimit = double.Parse(data, System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool VeloIOutputLimitSpecified {
            get {
                return this.veloIOutputLimitFieldSpecified;
            }
            set {
                this.veloIOutputLimitFieldSpecified = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public double VeloDOutputLimit {
            get {
                return this.veloDOutputLimitField;
            }
            set {
                this.veloDOutputLimitField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("VeloDOutputLimit")]
        public string VeloDOutputLimitText {
            get {
                return this.VeloDOutputLimit.ToString(System.Globalization.CultureInfo.InvariantCulture);
            }
            set {
                string data = value.Replace(",", ".");
                this.VeloDOutputLimit = double.Parse(data, System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool VeloDOutputLimitSpecified {
            get {
                return this.veloDOutputLimitFieldSpecified;
            }
            set {
                this.veloDOutputLimitFieldSpecified = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public double AccKa {
            get {
                return this.accKaField;
            }
            set {
                this.accKaField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("AccKa")]
        public string AccKaText {
            get {
                return this.AccKa.ToString(System.Globalization.CultureInfo.InvariantCulture);
            }
            set {
                string data = value.Replace(",", ".");
                this.AccKa = double.Parse(data, System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool AccKaSpecified {
            get {
                return this.accKaFieldSpecified;
            }
            set {
                this.accKaFieldSpecified = value;
            }
        }

        public NcAxisDefTypeControllerCtrParamPIDAutoOffset AutoOffset {
            get {
                return this.autoOffsetField;
            }
            set {
                this.autoOffsetField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class NcAxisDefTypeControllerCtrParamPIDAutoOffset {
        
        private bool enableField;
        
        private double rangeField;
        
        private double timeField;

        public bool Enable {
            get {
                return this.enableField;
            }
            set {
                this.enableField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public double Range {
            get {
                return this.rangeField;
            }
            set {
                this.rangeField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("Range")]
        public string RangeText {
            get {
                return this.Range.ToString(System.Globalization.CultureInfo.InvariantCulture);
            }
            set {
                string data = value.Replace(",", ".");
                this.Range = double.Parse(data, System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public double Time {
            get {
                return this.timeField;
            }
            set {
                this.timeField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("Time")]
        public string TimeText {
            get {
                return this.Time.ToString(System.Globalization.CultureInfo.InvariantCulture);
            }
            set {
                string data = value.Replace(",", ".");
                this.Time = double.Parse(data, System.Globalization.CultureInfo.InvariantCulture);
            }
        }
    }
}
