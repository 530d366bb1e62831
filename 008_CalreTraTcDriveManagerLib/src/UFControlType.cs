using System;
using System.Xml.Serialization;
using Privalix.TcDriveCommon.Unit;

namespace CalreTra.TcDriveManagerLib {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class UFControlType {

        private MDDouble positiveAccelerationLimitField;

        private MDDouble negativeAccelerationLimitField;

        private MDDouble emergencyStopDecelerationField;

        private MDDouble emergencyStopJerkField;

        private MDDouble haltAccelerationBipolarField;

        private MDDouble haltJerkBipolarField;

        private MDDouble bipolarVeloLimitField;

        private UFControlTypeStallProtectionControlLoop stallProtectionControlLoopField;

        private UFControlTypeAccelerationControlLoop accelerationControlLoopField;

        private MDDouble slipCompensationFactorField;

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

        public UFControlTypeStallProtectionControlLoop StallProtectionControlLoop {
            get {
                return this.stallProtectionControlLoopField;
            }
            set {
                this.stallProtectionControlLoopField = value;
            }
        }

        public UFControlTypeAccelerationControlLoop AccelerationControlLoop {
            get {
                return this.accelerationControlLoopField;
            }
            set {
                this.accelerationControlLoopField = value;
            }
        }

        public MDDouble SlipCompensationFactor {
            get {
                return this.slipCompensationFactorField;
            }
            set {
                this.slipCompensationFactorField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public partial class UFControlTypeStallProtectionControlLoop : PIType {

        private MDDouble torqueLimitField;

        public MDDouble TorqueLimit {
            get {
                return this.torqueLimitField;
            }
            set {
                this.torqueLimitField = value;
            }
        }
    }

}
