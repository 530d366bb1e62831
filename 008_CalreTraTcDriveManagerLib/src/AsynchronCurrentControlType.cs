using System;
using System.Xml.Serialization;
using Privalix.TcDriveCommon.Unit;

namespace CalreTra.TcDriveManagerLib {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class AsynchronCurrentControlType {

        private MDDouble torquePolarityField;

        private MDDouble positiveTorqueLimitField;

        private MDDouble negativeTorqueLimitField;

        private MDDouble bipolarTorqueLimitField;

        private MDDouble iqCtrlPropotionalGainField;

        private MDDouble iqCtrlIntegralActionTimeField;

        private MDDouble idCtrlPropotionalGainField;

        private MDDouble idCtrlIntegralActionTimeField;

        public MDDouble TorquePolarity {
            get {
                return this.torquePolarityField;
            }
            set {
                this.torquePolarityField = value;
            }
        }

        public MDDouble PositiveTorqueLimit {
            get {
                return this.positiveTorqueLimitField;
            }
            set {
                this.positiveTorqueLimitField = value;
            }
        }

        public MDDouble NegativeTorqueLimit {
            get {
                return this.negativeTorqueLimitField;
            }
            set {
                this.negativeTorqueLimitField = value;
            }
        }

        public MDDouble BipolarTorqueLimit {
            get {
                return this.bipolarTorqueLimitField;
            }
            set {
                this.bipolarTorqueLimitField = value;
            }
        }

        public MDDouble IqCtrlPropotionalGain {
            get {
                return this.iqCtrlPropotionalGainField;
            }
            set {
                this.iqCtrlPropotionalGainField = value;
            }
        }

        public MDDouble IqCtrlIntegralActionTime {
            get {
                return this.iqCtrlIntegralActionTimeField;
            }
            set {
                this.iqCtrlIntegralActionTimeField = value;
            }
        }

        public MDDouble IdCtrlPropotionalGain {
            get {
                return this.idCtrlPropotionalGainField;
            }
            set {
                this.idCtrlPropotionalGainField = value;
            }
        }

        public MDDouble IdCtrlIntegralActionTime {
            get {
                return this.idCtrlIntegralActionTimeField;
            }
            set {
                this.idCtrlIntegralActionTimeField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class PIType {

        private MDDouble kpField;

        private MDDouble tnField;

        public MDDouble Kp {
            get {
                return this.kpField;
            }
            set {
                this.kpField = value;
            }
        }

        public MDDouble Tn {
            get {
                return this.tnField;
            }
            set {
                this.tnField = value;
            }
        }
    }
}
