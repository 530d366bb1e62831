using System;
using System.Xml.Serialization;
using Privalix.TcDriveCommon.Unit;
using Privalix.TcDriveCommon.Systems;

namespace CalreTra.TcDriveManagerLib {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class CurrentCommandValueFilterType {

        private bool activeField;

        private object filterTypeField;

        private object lowPassfrequencyField;

        private object lowPassDampingField;

        private object highPassfrequencyField;

        private object highPassDampingField;

        public bool Active {
            get {
                return this.activeField;
            }
            set {
                this.activeField = value;
            }
        }

        public object FilterType {
            get {
                return this.filterTypeField;
            }
            set {
                this.filterTypeField = value;
            }
        }

        public object LowPassfrequency {
            get {
                return this.lowPassfrequencyField;
            }
            set {
                this.lowPassfrequencyField = value;
            }
        }

        public object LowPassDamping {
            get {
                return this.lowPassDampingField;
            }
            set {
                this.lowPassDampingField = value;
            }
        }

        public object HighPassfrequency {
            get {
                return this.highPassfrequencyField;
            }
            set {
                this.highPassfrequencyField = value;
            }
        }

        public object HighPassDamping {
            get {
                return this.highPassDampingField;
            }
            set {
                this.highPassDampingField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class VelocityControlType {

        private MDDouble positiveAccelerationLimitField;

        private MDDouble negativeAccelerationLimitField;

        private MDDouble emergencyStopDecelerationField;

        private MDDouble emergencyStopJerkField;

        private MDDouble haltAccelerationBipolarField;

        private MDDouble haltJerkBipolarField;

        private MDDouble bipolarVeloLimitField;

        private MDDouble standstillWindowField;

        private MDDouble veloMixFactorField;

        private VelocityControlTypeVelocityFilter1 velocityFilter1Field;

        private VelocityControlTypeVelocityFilter2 velocityFilter2Field;

        private VelocityControlTypeVelocityOberserver velocityOberserverField;

        private MDDouble veloLoopProportionalGainField;

        private MDDouble veloLoopIntegralActionTimeField;

        private CurrentCommandValueFilterType[] currentCommandValueFilterField;

        public MDDouble PositiveAccelerationLimit {
            get {
                return this.positiveAccelerationLimitField;
            }
            set {
                this.positiveAccelerationLimitField = value;
            }
        }

        public MDDouble NegativeAccelerationLimit {
            get {
                return this.negativeAccelerationLimitField;
            }
            set {
                this.negativeAccelerationLimitField = value;
            }
        }

        public MDDouble EmergencyStopDeceleration {
            get {
                return this.emergencyStopDecelerationField;
            }
            set {
                this.emergencyStopDecelerationField = value;
            }
        }

        public MDDouble EmergencyStopJerk {
            get {
                return this.emergencyStopJerkField;
            }
            set {
                this.emergencyStopJerkField = value;
            }
        }

        public MDDouble HaltAccelerationBipolar {
            get {
                return this.haltAccelerationBipolarField;
            }
            set {
                this.haltAccelerationBipolarField = value;
            }
        }

        public MDDouble HaltJerkBipolar {
            get {
                return this.haltJerkBipolarField;
            }
            set {
                this.haltJerkBipolarField = value;
            }
        }

        public MDDouble BipolarVeloLimit {
            get {
                return this.bipolarVeloLimitField;
            }
            set {
                this.bipolarVeloLimitField = value;
            }
        }

        public MDDouble StandstillWindow {
            get {
                return this.standstillWindowField;
            }
            set {
                this.standstillWindowField = value;
            }
        }

        public MDDouble VeloMixFactor {
            get {
                return this.veloMixFactorField;
            }
            set {
                this.veloMixFactorField = value;
            }
        }

        public VelocityControlTypeVelocityFilter1 VelocityFilter1 {
            get {
                return this.velocityFilter1Field;
            }
            set {
                this.velocityFilter1Field = value;
            }
        }

        public VelocityControlTypeVelocityFilter2 VelocityFilter2 {
            get {
                return this.velocityFilter2Field;
            }
            set {
                this.velocityFilter2Field = value;
            }
        }

        public VelocityControlTypeVelocityOberserver VelocityOberserver {
            get {
                return this.velocityOberserverField;
            }
            set {
                this.velocityOberserverField = value;
            }
        }

        public MDDouble VeloLoopProportionalGain {
            get {
                return this.veloLoopProportionalGainField;
            }
            set {
                this.veloLoopProportionalGainField = value;
            }
        }

        public MDDouble VeloLoopIntegralActionTime {
            get {
                return this.veloLoopIntegralActionTimeField;
            }
            set {
                this.veloLoopIntegralActionTimeField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("CurrentCommandValueFilter")]
        public CurrentCommandValueFilterType[] CurrentCommandValueFilter {
            get {
                return this.currentCommandValueFilterField;
            }
            set {
                this.currentCommandValueFilterField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public partial class VelocityControlTypeVelocityFilter1 {

        private MDDouble lowPassTimeConstantField;

        private MDDouble lowPassDampingField;

        public MDDouble LowPassTimeConstant {
            get {
                return this.lowPassTimeConstantField;
            }
            set {
                this.lowPassTimeConstantField = value;
            }
        }

        public MDDouble LowPassDamping {
            get {
                return this.lowPassDampingField;
            }
            set {
                this.lowPassDampingField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public partial class VelocityControlTypeVelocityFilter2 {

        private MDDouble lowPassTimeConstantField;

        private MDDouble lowPassDampingField;

        public MDDouble LowPassTimeConstant {
            get {
                return this.lowPassTimeConstantField;
            }
            set {
                this.lowPassTimeConstantField = value;
            }
        }

        public MDDouble LowPassDamping {
            get {
                return this.lowPassDampingField;
            }
            set {
                this.lowPassDampingField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class VelocityControlTypeVelocityOberserver : ParameterBlock {
        public VelocityControlTypeVelocityOberserver()
            : base(VelocityControlTypeVelocityOberserver.parameterDefinition) {
        }

        public Int32 Mode {
            get { return base.GetIntParameter("VelocityControl_ObserverMode"); }
            set { this.SetIntParameter("VelocityControl_ObserverMode", value); }
        }

        public Double Bandwidth {
            get {
                return this.GetParameter("VelocityControl_ObserverBandwidth");
            }
            set {
                this.SetParameter("VelocityControl_ObserverBandwidth", value);
            }
        }

        public Double CorrectionFactorIqToAcc {
            get {
                return this.GetParameter("VelocityControl_ObserverCorrectionFactorTorqueToAccel");
            }
            set {
                this.SetParameter("VelocityControl_ObserverCorrectionFactorTorqueToAccel", value);
            }
        }

        public Double Damping {
            get {
                return this.GetParameter("VelocityControl_ObserverDamping");
            }
            set {
                this.SetParameter("VelocityControl_ObserverDamping", value);
            }
        }

        protected override string BaseTagName {
            get { return nameof(VelocityControlTypeVelocityOberserver); }
        }

        protected override void checkParameter(uint idx) {
            /* nop */
        }

        static readonly ParameterDefinition[] parameterDefinition = new ParameterDefinition[]{
            new IntParameterDefinition("VelocityControl_ObserverMode", "Observer mode", UnitType.SCALAR, "", ""),
            new DoubleParameterDefinition("VelocityControl_ObserverBandwidth", "Band width", UnitType.FREQUENCY, "", ""),
            new DoubleParameterDefinition("VelocityControl_ObserverCorrectionFactorTorqueToAccel", "Correction factor torque acceleration", UnitType.SCALAR, "", ""),
            new DoubleParameterDefinition("VelocityControl_ObserverDamping", "High pass damping", UnitType.SCALAR, "", "")
        };
    }
}
