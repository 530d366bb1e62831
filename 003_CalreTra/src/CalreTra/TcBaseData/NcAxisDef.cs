namespace CalreTra.TcBaseData {
    using System.Xml.Serialization;

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class NcAxisDefTypeAxisParamVelo {

        private double refSearchField;

        private bool refSearchFieldSpecified;

        private double refSyncField;

        private bool refSyncFieldSpecified;

        private double slowManualField;

        private bool slowManualFieldSpecified;

        private double fastManualField;

        private bool fastManualFieldSpecified;

        private double fastField;

        private bool fastFieldSpecified;

        private double maximumField;

        private bool maximumFieldSpecified;
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public double RefSearch {
            get {
                return this.refSearchField;
            }
            set {
                this.refSearchField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("RefSearch")]
        public string RefSearchText
        {
            get { return this.RefSearch.ToString(System.Globalization.CultureInfo.InvariantCulture); }
            set {
                string cloneValue = value.Replace(',', '.');
                this.RefSearch = System.Double.Parse(cloneValue, System.Globalization.NumberStyles.Float, System.Globalization.NumberFormatInfo.InvariantInfo);}
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool RefSearchTextSpecified
        {
            get { return this.RefSearchSpecified; }
            set { this.RefSearchSpecified = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool RefSearchSpecified {
            get {
                return this.refSearchFieldSpecified;
            }
            set {
                this.refSearchFieldSpecified = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public double RefSync {
            get {
                return this.refSyncField;
            }
            set {
                this.refSyncField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("RefSync")]
        public string RefSyncText
        {
            get { return this.RefSync.ToString(System.Globalization.CultureInfo.InvariantCulture); }
            set {
                string cloneValue = value.Replace(',', '.');
                this.RefSync = System.Double.Parse(cloneValue, System.Globalization.NumberStyles.Float, System.Globalization.NumberFormatInfo.InvariantInfo);}
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool RefSyncTextSpecified
        {
            get { return this.RefSyncSpecified; }
            set { this.RefSyncSpecified = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool RefSyncSpecified {
            get {
                return this.refSyncFieldSpecified;
            }
            set {
                this.refSyncFieldSpecified = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public double SlowManual {
            get {
                return this.slowManualField;
            }
            set {
                this.slowManualField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("SlowManual")]
        public string SlowManualText
        {
            get { return this.SlowManual.ToString(System.Globalization.CultureInfo.InvariantCulture); }
            set {
                string cloneValue = value.Replace(',', '.');
                this.SlowManual = System.Double.Parse(cloneValue, System.Globalization.NumberStyles.Float, System.Globalization.NumberFormatInfo.InvariantInfo);}
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool SlowManualTextSpecified
        {
            get { return this.SlowManualSpecified; }
            set { this.SlowManualSpecified = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool SlowManualSpecified {
            get {
                return this.slowManualFieldSpecified;
            }
            set {
                this.slowManualFieldSpecified = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public double FastManual {
            get {
                return this.fastManualField;
            }
            set {
                this.fastManualField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("FastManual")]
        public string FastManualText
        {
            get { return this.FastManual.ToString(System.Globalization.CultureInfo.InvariantCulture); }
            set {
                string cloneValue = value.Replace(',', '.');
                this.FastManual = System.Double.Parse(cloneValue, System.Globalization.NumberStyles.Float, System.Globalization.NumberFormatInfo.InvariantInfo);}
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool FastManualTextSpecified
        {
            get { return this.FastManualSpecified; }
            set { this.FastManualSpecified = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool FastManualSpecified {
            get {
                return this.fastManualFieldSpecified;
            }
            set {
                this.fastManualFieldSpecified = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public double Fast {
            get {
                return this.fastField;
            }
            set {
                this.fastField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Fast")]
        public string FastText
        {
            get { return this.Fast.ToString(System.Globalization.CultureInfo.InvariantCulture); }
            set {
                string cloneValue = value.Replace(',', '.');
                this.Fast = System.Double.Parse(cloneValue, System.Globalization.NumberStyles.Float, System.Globalization.NumberFormatInfo.InvariantInfo);}
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool FastTextSpecified
        {
            get { return this.FastSpecified; }
            set { this.FastSpecified = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool FastSpecified {
            get {
                return this.fastFieldSpecified;
            }
            set {
                this.fastFieldSpecified = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public double Maximum {
            get {
                return this.maximumField;
            }
            set {
                this.maximumField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Maximum")]
        public string MaximumText
        {
            get { return this.Maximum.ToString(System.Globalization.CultureInfo.InvariantCulture); }
            set {
                string cloneValue = value.Replace(',', '.');
                this.Maximum = System.Double.Parse(cloneValue, System.Globalization.NumberStyles.Float, System.Globalization.NumberFormatInfo.InvariantInfo);}
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool MaximumTextSpecified
        {
            get { return this.MaximumSpecified; }
            set { this.MaximumSpecified = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool MaximumSpecified {
            get {
                return this.maximumFieldSpecified;
            }
            set {
                this.maximumFieldSpecified = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class NcAxisDefTypeAxisParamPositionAreaControl {
        private bool enableField;

        private double rangeField;

        /// <remarks/>
        public bool Enable {
            get {
                return this.enableField;
            }
            set {
                this.enableField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public double Range {
            get {
                return this.rangeField;
            }
            set {
                this.rangeField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Range")]
        public string RangeText
        {
            get { return this.Range.ToString(System.Globalization.CultureInfo.InvariantCulture); }
            set {
                string cloneValue = value.Replace(',', '.');
                this.Range = System.Double.Parse(cloneValue, System.Globalization.NumberStyles.Float, System.Globalization.NumberFormatInfo.InvariantInfo);}
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class NcAxisDefTypeAxisParamMotionControl {
        private bool enableField;

        private double rangeField;

        private double timeField;

        /// <remarks/>
        public bool Enable {
            get {
                return this.enableField;
            }
            set {
                this.enableField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public double Range {
            get {
                return this.rangeField;
            }
            set {
                this.rangeField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Range")]
        public string RangeText
        {
            get { return this.Range.ToString(System.Globalization.CultureInfo.InvariantCulture); }
            set {
                string cloneValue = value.Replace(',', '.');
                this.Range = System.Double.Parse(cloneValue, System.Globalization.NumberStyles.Float, System.Globalization.NumberFormatInfo.InvariantInfo);}
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public double Time {
            get {
                return this.timeField;
            }
            set {
                this.timeField = value;
            }
        }
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Time")]
        public string TimeText
        {
            get { return this.Time.ToString(System.Globalization.CultureInfo.InvariantCulture); }
            set {
                string cloneValue = value.Replace(',', '.');
                this.Time = System.Double.Parse(cloneValue, System.Globalization.NumberStyles.Float, System.Globalization.NumberFormatInfo.InvariantInfo);}
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class NcAxisDefTypeAxisParamLoop {
        private bool enableField;

        private double rangeField;

        /// <remarks/>
        public bool Enable {
            get {
                return this.enableField;
            }
            set {
                this.enableField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public double Range {
            get {
                return this.rangeField;
            }
            set {
                this.rangeField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Range")]
        public string RangeText
        {
            get { return this.Range.ToString(System.Globalization.CultureInfo.InvariantCulture); }
            set {
                string cloneValue = value.Replace(',', '.');
                this.Range = System.Double.Parse(cloneValue, System.Globalization.NumberStyles.Float, System.Globalization.NumberFormatInfo.InvariantInfo);}
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class NcAxisDefTypeAxisParamTargetPosControl {
        private bool enableField;

        private double rangeField;

        private double timeField;

        /// <remarks/>
        public bool Enable {
            get {
                return this.enableField;
            }
            set {
                this.enableField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public double Range {
            get {
                return this.rangeField;
            }
            set {
                this.rangeField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Range")]
        public string RangeText
        {
            get { return this.Range.ToString(System.Globalization.CultureInfo.InvariantCulture); }
            set {
                string cloneValue = value.Replace(',', '.');
                this.Range = System.Double.Parse(cloneValue, System.Globalization.NumberStyles.Float, System.Globalization.NumberFormatInfo.InvariantInfo);}
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public double Time {
            get {
                return this.timeField;
            }
            set {
                this.timeField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Time")]
        public string TimeText
        {
            get { return this.Time.ToString(System.Globalization.CultureInfo.InvariantCulture); }
            set {
                string cloneValue = value.Replace(',', '.');
                this.Time = System.Double.Parse(cloneValue, System.Globalization.NumberStyles.Float, System.Globalization.NumberFormatInfo.InvariantInfo);}
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class NcAxisDefTypeAxisParamPEHControl {
        private bool enableField;

        private double timeField;

        /// <remarks/>
        public bool Enable {
            get {
                return this.enableField;
            }
            set {
                this.enableField = value;
            }
        }
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public double Time {
            get {
                return this.timeField;
            }
            set {
                this.timeField = value;
            }
        }
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Time")]
        public string TimeText
        {
            get { return this.Time.ToString(System.Globalization.CultureInfo.InvariantCulture); }
            set {
                string cloneValue = value.Replace(',', '.');
                this.Time = System.Double.Parse(cloneValue, System.Globalization.NumberStyles.Float, System.Globalization.NumberFormatInfo.InvariantInfo);}
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class NcAxisDefTypeAxisParamBacklashCompensation {
        private bool enableField;

        private double rangeField;

        /// <remarks/>
        public bool Enable {
            get {
                return this.enableField;
            }
            set {
                this.enableField = value;
            }
        }
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public double Range {
            get {
                return this.rangeField;
            }
            set {
                this.rangeField = value;
            }
        }
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Range")]
        public string RangeText
        {
            get { return this.Range.ToString(System.Globalization.CultureInfo.InvariantCulture); }
            set {
                string cloneValue = value.Replace(',', '.');
                this.Range = System.Double.Parse(cloneValue, System.Globalization.NumberStyles.Float, System.Globalization.NumberFormatInfo.InvariantInfo);}
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class NcAxisDefTypeAxisParamDiscrete {
        private double pulseTimePosField;

        private bool pulseTimePosFieldSpecified;

        private double pulseTimeNegField;

        private bool pulseTimeNegFieldSpecified;

        private double creepDistancePosField;

        private bool creepDistancePosFieldSpecified;

        private double creepDistanceNegField;

        private bool creepDistanceNegFieldSpecified;

        private double breakDistancePosField;

        private bool breakDistancePosFieldSpecified;

        private double breakDistanceNegField;

        private bool breakDistanceNegFieldSpecified;

        private double breakDelayPosField;

        private bool breakDelayPosFieldSpecified;

        private double breakDelayNegField;

        private bool breakDelayNegFieldSpecified;

        private double delayFastToSlowField;

        private bool delayFastToSlowFieldSpecified;

        private double creepDistanceStopField;

        private bool creepDistanceStopFieldSpecified;

        private double delayBreakReleaseField;

        private bool delayBreakReleaseFieldSpecified;
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public double PulseTimePos {
            get {
                return this.pulseTimePosField;
            }
            set {
                this.pulseTimePosField = value;
            }
        }
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("PulseTimePos")]
        public string PulseTimePosText
        {
            get { return this.PulseTimePos.ToString(System.Globalization.CultureInfo.InvariantCulture); }
            set {
                string cloneValue = value.Replace(',', '.');
                this.PulseTimePos = System.Double.Parse(cloneValue, System.Globalization.NumberStyles.Float, System.Globalization.NumberFormatInfo.InvariantInfo);}
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PulseTimePosTextSpecified
        {
            get { return this.PulseTimePosSpecified; }
            set { this.PulseTimePosSpecified = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PulseTimePosSpecified {
            get {
                return this.pulseTimePosFieldSpecified;
            }
            set {
                this.pulseTimePosFieldSpecified = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public double PulseTimeNeg {
            get {
                return this.pulseTimeNegField;
            }
            set {
                this.pulseTimeNegField = value;
            }
        }
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("PulseTimeNeg")]
        public string PulseTimeNegText
        {
            get { return this.PulseTimeNeg.ToString(System.Globalization.CultureInfo.InvariantCulture); }
            set {
                string cloneValue = value.Replace(',', '.');
                this.PulseTimeNeg = System.Double.Parse(cloneValue, System.Globalization.NumberStyles.Float, System.Globalization.NumberFormatInfo.InvariantInfo);}
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PulseTimeNegTextSpecified
        {
            get { return this.PulseTimeNegSpecified; }
            set { this.PulseTimeNegSpecified = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PulseTimeNegSpecified {
            get {
                return this.pulseTimeNegFieldSpecified;
            }
            set {
                this.pulseTimeNegFieldSpecified = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public double CreepDistancePos {
            get {
                return this.creepDistancePosField;
            }
            set {
                this.creepDistancePosField = value;
            }
        }
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("CreepDistancePos")]
        public string CreepDistancePosText
        {
            get { return this.CreepDistancePos.ToString(System.Globalization.CultureInfo.InvariantCulture); }
            set {
                string cloneValue = value.Replace(',', '.');
                this.CreepDistancePos = System.Double.Parse(cloneValue, System.Globalization.NumberStyles.Float, System.Globalization.NumberFormatInfo.InvariantInfo);}
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool CreepDistancePosTextSpecified
        {
            get { return this.CreepDistancePosSpecified; }
            set { this.CreepDistancePosSpecified = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool CreepDistancePosSpecified {
            get {
                return this.creepDistancePosFieldSpecified;
            }
            set {
                this.creepDistancePosFieldSpecified = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public double CreepDistanceNeg {
            get {
                return this.creepDistanceNegField;
            }
            set {
                this.creepDistanceNegField = value;
            }
        }
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("CreepDistanceNeg")]
        public string CreepDistanceNegText
        {
            get { return this.CreepDistanceNeg.ToString(System.Globalization.CultureInfo.InvariantCulture); }
            set {
                string cloneValue = value.Replace(',', '.');
                this.CreepDistanceNeg = System.Double.Parse(cloneValue, System.Globalization.NumberStyles.Float, System.Globalization.NumberFormatInfo.InvariantInfo);}
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool CreepDistanceNegTextSpecified
        {
            get { return this.CreepDistanceNegSpecified; }
            set { this.CreepDistanceNegSpecified = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool CreepDistanceNegSpecified {
            get {
                return this.creepDistanceNegFieldSpecified;
            }
            set {
                this.creepDistanceNegFieldSpecified = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public double BreakDistancePos {
            get {
                return this.breakDistancePosField;
            }
            set {
                this.breakDistancePosField = value;
            }
        }
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("BreakDistancePos")]
        public string BreakDistancePosText
        {
            get { return this.BreakDistancePos.ToString(System.Globalization.CultureInfo.InvariantCulture); }
            set {
                string cloneValue = value.Replace(',', '.');
                this.BreakDistancePos = System.Double.Parse(cloneValue, System.Globalization.NumberStyles.Float, System.Globalization.NumberFormatInfo.InvariantInfo);}
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool BreakDistancePosTextSpecified
        {
            get { return this.BreakDistancePosSpecified; }
            set { this.BreakDistancePosSpecified = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool BreakDistancePosSpecified {
            get {
                return this.breakDistancePosFieldSpecified;
            }
            set {
                this.breakDistancePosFieldSpecified = value;
            }
        }
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public double BreakDistanceNeg {
            get {
                return this.breakDistanceNegField;
            }
            set {
                this.breakDistanceNegField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("BreakDistanceNeg")]
        public string BreakDistanceNegText
        {
            get { return this.BreakDistanceNeg.ToString(System.Globalization.CultureInfo.InvariantCulture); }
            set {
                string cloneValue = value.Replace(',', '.');
                this.BreakDistanceNeg = System.Double.Parse(cloneValue, System.Globalization.NumberStyles.Float, System.Globalization.NumberFormatInfo.InvariantInfo);}
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool BreakDistanceNegTextSpecified
        {
            get { return this.BreakDistanceNegSpecified; }
            set { this.BreakDistanceNegSpecified = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool BreakDistanceNegSpecified {
            get {
                return this.breakDistanceNegFieldSpecified;
            }
            set {
                this.breakDistanceNegFieldSpecified = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public double BreakDelayPos {
            get {
                return this.breakDelayPosField;
            }
            set {
                this.breakDelayPosField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("BreakDelayPos")]
        public string BreakDelayPosText
        {
            get { return this.BreakDelayPos.ToString(System.Globalization.CultureInfo.InvariantCulture); }
            set {
                string cloneValue = value.Replace(',', '.');
                this.BreakDelayPos = System.Double.Parse(cloneValue, System.Globalization.NumberStyles.Float, System.Globalization.NumberFormatInfo.InvariantInfo);}
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool BreakDelayPosTextSpecified
        {
            get { return this.BreakDelayPosSpecified; }
            set { this.BreakDelayPosSpecified = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool BreakDelayPosSpecified {
            get {
                return this.breakDelayPosFieldSpecified;
            }
            set {
                this.breakDelayPosFieldSpecified = value;
            }
        }
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public double BreakDelayNeg {
            get {
                return this.breakDelayNegField;
            }
            set {
                this.breakDelayNegField = value;
            }
        }
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("BreakDelayNeg")]
        public string BreakDelayNegText
        {
            get { return this.BreakDelayNeg.ToString(System.Globalization.CultureInfo.InvariantCulture); }
            set {
                string cloneValue = value.Replace(',', '.');
                this.BreakDelayNeg = System.Double.Parse(cloneValue, System.Globalization.NumberStyles.Float, System.Globalization.NumberFormatInfo.InvariantInfo);}
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool BreakDelayNegTextSpecified
        {
            get { return this.BreakDelayNegSpecified; }
            set { this.BreakDelayNegSpecified = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool BreakDelayNegSpecified {
            get {
                return this.breakDelayNegFieldSpecified;
            }
            set {
                this.breakDelayNegFieldSpecified = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public double DelayFastToSlow {
            get {
                return this.delayFastToSlowField;
            }
            set {
                this.delayFastToSlowField = value;
            }
        }
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("DelayFastToSlow")]
        public string DelayFastToSlowText
        {
            get { return this.DelayFastToSlow.ToString(System.Globalization.CultureInfo.InvariantCulture); }
            set {
                string cloneValue = value.Replace(',', '.');
                this.DelayFastToSlow = System.Double.Parse(cloneValue, System.Globalization.NumberStyles.Float, System.Globalization.NumberFormatInfo.InvariantInfo);}
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool DelayFastToSlowTextSpecified
        {
            get { return this.DelayFastToSlowSpecified; }
            set { this.DelayFastToSlowSpecified = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool DelayFastToSlowSpecified {
            get {
                return this.delayFastToSlowFieldSpecified;
            }
            set {
                this.delayFastToSlowFieldSpecified = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public double CreepDistanceStop {
            get {
                return this.creepDistanceStopField;
            }
            set {
                this.creepDistanceStopField = value;
            }
        }
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("CreepDistanceStop")]
        public string CreepDistanceStopText
        {
            get { return this.CreepDistanceStop.ToString(System.Globalization.CultureInfo.InvariantCulture); }
            set {
                string cloneValue = value.Replace(',', '.');
                this.CreepDistanceStop = System.Double.Parse(cloneValue, System.Globalization.NumberStyles.Float, System.Globalization.NumberFormatInfo.InvariantInfo);}
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool CreepDistanceStopTextSpecified
        {
            get { return this.CreepDistanceStopSpecified; }
            set { this.CreepDistanceStopSpecified = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool CreepDistanceStopSpecified {
            get {
                return this.creepDistanceStopFieldSpecified;
            }
            set {
                this.creepDistanceStopFieldSpecified = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public double DelayBreakRelease {
            get {
                return this.delayBreakReleaseField;
            }
            set {
                this.delayBreakReleaseField = value;
            }
        }
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("DelayBreakRelease")]
        public string DelayBreakReleaseText
        {
            get { return this.DelayBreakRelease.ToString(System.Globalization.CultureInfo.InvariantCulture); }
            set {
                string cloneValue = value.Replace(',', '.');
                this.DelayBreakRelease = System.Double.Parse(cloneValue, System.Globalization.NumberStyles.Float, System.Globalization.NumberFormatInfo.InvariantInfo);}
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool DelayBreakReleaseTextSpecified
        {
            get { return this.DelayBreakReleaseSpecified; }
            set { this.DelayBreakReleaseSpecified = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool DelayBreakReleaseSpecified {
            get {
                return this.delayBreakReleaseFieldSpecified;
            }
            set {
                this.delayBreakReleaseFieldSpecified = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class NcAxisDefTypeAxisParamStepper {
        private int stepperModeField;

        private bool stepperModeFieldSpecified;

        private double distancePerStepField;

        private bool distancePerStepFieldSpecified;

        private double veloMinimumField;

        private bool veloMinimumFieldSpecified;

        private int stepsPerLevelField;

        private bool stepsPerLevelFieldSpecified;

        /// <remarks/>
        public int StepperMode {
            get {
                return this.stepperModeField;
            }
            set {
                this.stepperModeField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool StepperModeSpecified {
            get {
                return this.stepperModeFieldSpecified;
            }
            set {
                this.stepperModeFieldSpecified = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public double DistancePerStep {
            get {
                return this.distancePerStepField;
            }
            set {
                this.distancePerStepField = value;
            }
        }
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("DistancePerStep")]
        public string DistancePerStepText
        {
            get { return this.DistancePerStep.ToString(System.Globalization.CultureInfo.InvariantCulture); }
            set {
                string cloneValue = value.Replace(',', '.');
                this.DistancePerStep = System.Double.Parse(cloneValue, System.Globalization.NumberStyles.Float, System.Globalization.NumberFormatInfo.InvariantInfo);}
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool DistancePerStepTextSpecified
        {
            get { return this.DistancePerStepSpecified; }
            set { this.DistancePerStepSpecified = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool DistancePerStepSpecified {
            get {
                return this.distancePerStepFieldSpecified;
            }
            set {
                this.distancePerStepFieldSpecified = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public double VeloMinimum {
            get {
                return this.veloMinimumField;
            }
            set {
                this.veloMinimumField = value;
            }
        }
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("VeloMinimum")]
        public string VeloMinimumText
        {
            get { return this.VeloMinimum.ToString(System.Globalization.CultureInfo.InvariantCulture); }
            set {
                string cloneValue = value.Replace(',', '.');
                this.VeloMinimum = System.Double.Parse(cloneValue, System.Globalization.NumberStyles.Float, System.Globalization.NumberFormatInfo.InvariantInfo);}
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool VeloMinimumTextSpecified
        {
            get { return this.VeloMinimumSpecified; }
            set { this.VeloMinimumSpecified = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool VeloMinimumSpecified {
            get {
                return this.veloMinimumFieldSpecified;
            }
            set {
                this.veloMinimumFieldSpecified = value;
            }
        }

        /// <remarks/>
        public int StepsPerLevel {
            get {
                return this.stepsPerLevelField;
            }
            set {
                this.stepsPerLevelField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool StepsPerLevelSpecified {
            get {
                return this.stepsPerLevelFieldSpecified;
            }
            set {
                this.stepsPerLevelFieldSpecified = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class NcAxisDefTypeEncoder {
        private uint encTypeField;

        private bool encTypeFieldSpecified;

        private IOItemType ioItemField;

        private NcAxisDefTypeEncoderEncParam encParamField;

        /// <remarks/>
        public uint EncType {
            get {
                return this.encTypeField;
            }
            set {
                this.encTypeField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool EncTypeSpecified {
            get {
                return this.encTypeFieldSpecified;
            }
            set {
                this.encTypeFieldSpecified = value;
            }
        }

        /// <remarks/>
        public IOItemType IoItem {
            get {
                return this.ioItemField;
            }
            set {
                this.ioItemField = value;
            }
        }

        /// <remarks/>
        public NcAxisDefTypeEncoderEncParam EncParam {
            get {
                return this.encParamField;
            }
            set {
                this.encParamField = value;
            }
        }
    }
}
