using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Text;
using System.Xml.Serialization;
using System.Linq;
using System.Xml;
using Privalix.TcDriveCommon.Unit;
using System.Collections.Generic;
using Privalix.TcDriveCommon;

namespace CalreTra.TcDriveManagerLib
{
    /// <summary>
    /// Probe Unit Encoder Type Class
    /// </summary>
    [Serializable()]
    public class ProbeUnitTypeEncoderType
    {
        /// <summary>
        /// Encoder Source
        /// </summary>
        [XmlElement("Source", typeof(ProbeUnitTypeEncoderSourceType))]
        public ProbeUnitTypeEncoderSourceType Source { get; set; }

        /// <summary>
        /// To String
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return Source.ToString();
        }

        public void CopyTo(ProbeUnitTypeEncoderType conTpye)
        {
            if (conTpye != null)
            {
                conTpye.Source = this.Source;
            }
        }
    }

    public class ProbeUnitSignalType
    {
        public object Tag;
    }

    [Serializable()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class ProbeUnitTypeSignalSelectionHardware : ProbeUnitSignalType
    {
        /// <summary>
        /// Signal Source
        /// </summary>
        [XmlElement("DigitalInput", typeof(DigitalIoType))]
        [XmlElement("OtherConnector", typeof(ProbeUnitTypeOtherConnectorType))]
        [XmlElement("Encoder", typeof(ProbeUnitTypeEncoderType))]
        public object Trigger { get; set; }

        /// <summary>
        /// DigitalIO
        /// </summary>
        [System.Xml.Serialization.XmlIgnore()]
        public DigitalIoType DigitalIO
        {
            get
            {
                if (null != Trigger && Trigger is DigitalIoType)
                {
                    return (DigitalIoType)Trigger;
                }

                return null;
            }
        }

        /// <summary>
        /// Connector
        /// </summary>
        [System.Xml.Serialization.XmlIgnore()]
        public ProbeUnitTypeOtherConnectorType Connector
        {
            get
            {
                if (null != Trigger && Trigger is ProbeUnitTypeOtherConnectorType)
                {
                    return (ProbeUnitTypeOtherConnectorType)Trigger;
                }

                return null;
            }
        }

        /// <summary>
        /// Encoder
        /// </summary>
        [System.Xml.Serialization.XmlIgnore()]
        public ProbeUnitTypeEncoderType Encoder
        {
            get
            {
                if (null != Trigger && Trigger is ProbeUnitTypeEncoderType)
                {
                    return (ProbeUnitTypeEncoderType)Trigger;
                }

                return null;
            }
        }

        /// <summary>
        /// To String
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            if (Trigger != null)
            {
                return Trigger.ToString();
            }

            return base.ToString();
        }

        public void CopyTo(ProbeUnitTypeSignalSelectionHardware signal)
        {
            if (signal != null)
            {
                signal.Tag = Tag;

                ///////////////////////////////////////////////////////////////////////////////////////////
                // DigitalIO
                if (null != DigitalIO)
                {
                    if (null == signal.DigitalIO)
                    {
                        signal.Trigger = new DigitalIoType();
                    }
                    DigitalIO.CopyTo(signal.DigitalIO);
                }

                ///////////////////////////////////////////////////////////////////////////////////////////
                // Connector
                else if (null != Connector)
                {
                    if (null == signal.Connector)
                    {
                        signal.Trigger = new ProbeUnitTypeOtherConnectorType();
                    }
                    Connector.CopyTo(signal.Connector);
                }

                ///////////////////////////////////////////////////////////////////////////////////////////
                // Encoder
                else if (null != Encoder)
                {
                    if (null == signal.Encoder)
                    {
                        signal.Trigger = new ProbeUnitTypeEncoderType();
                    }
                    Encoder.CopyTo(signal.Encoder);
                }
            }
        }
    }


    /// <summary>
    /// Position Limit Switch Class
    /// </summary>
    [Serializable()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]

    public class PositionLimitSwitchType : IDigtalIOFunction
    {
        private PositionLimitSwitchTypeDirection directionField;

        private PositionLimitSwitchTypeConfiguration configurationField;

        private PositionLimitSwitchTypeReaction reactionField;

        private int inputNoField;

        /// <summary>
        /// Direction
        /// </summary>
        public PositionLimitSwitchTypeDirection Direction
        {
            get
            {
                return this.directionField;
            }
            set
            {
                this.directionField = value;
            }
        }

        /// <summary>
        /// Configuration
        /// </summary>
        public PositionLimitSwitchTypeConfiguration Configuration
        {
            get
            {
                return this.configurationField;
            }
            set
            {
                this.configurationField = value;
            }
        }

        /// <summary>
        /// Reaction
        /// </summary>
        public PositionLimitSwitchTypeReaction Reaction
        {
            get
            {
                return this.reactionField;
            }
            set
            {
                this.reactionField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnore()]
        public bool IsReactionConfigurable
        {
            get { return null != SupportedReactions && SupportedReactions.Count > 0; }
        }

        [System.Xml.Serialization.XmlIgnore()]
        public List<PositionLimitSwitchTypeReaction> SupportedReactions { get; set; }

        /// <summary>
        /// Input No
        /// </summary>
        public int InputNo
        {
            get
            {
                return this.inputNoField;
            }
            set
            {
                this.inputNoField = value;
            }
        }

        /// <summary>
        /// Digital IO Usage
        /// </summary>
        public virtual DigitalIOUsageType DigitalIOUsage
        {
            get
            {
                if (this.directionField == PositionLimitSwitchTypeDirection.Positive)
                {
                    return DigitalIOUsageType.PostiveLimitSwitch;
                }
                else if (this.directionField == PositionLimitSwitchTypeDirection.Negative)
                {
                    return DigitalIOUsageType.NegativeLimitSwitch;
                }

                return DigitalIOUsageType.LimitSwitch;
            }
        }

        /// <summary>
        /// Get Info
        /// </summary>
        /// <returns></returns>
        public string GetInfo()
        {
            if (this.configurationField != PositionLimitSwitchTypeConfiguration.NoLimitSwitch)
            {
                StringBuilder sb = new StringBuilder();

                if (this.directionField == PositionLimitSwitchTypeDirection.Positive)
                {
                    sb.Append("+LS");
                }
                else
                {
                    sb.Append("-LS");
                }

                if (this.configurationField == PositionLimitSwitchTypeConfiguration.NormallyClosed)
                {
                    sb.Append(" (NC)");
                }
                else
                {
                    sb.Append(" (NO)");
                }

                return sb.ToString();
            }

            return string.Empty;
        }

        /// <summary>
        /// Is Input Configured
        /// </summary>
        /// <returns></returns>
        public bool IsWithIOConfigured(int nId)
        {
            // Not Configured
            if (this.configurationField == PositionLimitSwitchTypeConfiguration.NoLimitSwitch)
            {
                return false;
            }

            return this.inputNoField == nId;
        }

    }

    /// <summary>
    /// ELJP70xx Hardware Enable Class
    /// </summary>
    public class ELJP70xx_HardwareEnableType : IDigtalIOFunction
    {
        private int inputNoField;

        public bool IsHardwareEnabled { get; set; }

        public bool IsInverse { get; set; }

        /// <summary>
        /// Input No
        /// </summary>
        public int InputNo
        {
            get
            {
                return this.inputNoField;
            }
            set
            {
                this.inputNoField = value;
            }
        }

        /// <summary>
        /// Digital IO Usage
        /// </summary>
        public DigitalIOUsageType DigitalIOUsage
        {
            get
            {
                return DigitalIOUsageType.ELJP70xx_HardwareEnable;
            }
        }

        /// <summary>
        /// Get Info
        /// </summary>
        /// <returns></returns>
        public string GetInfo()
        {
            if (this.IsHardwareEnabled)
            {
                return "HE";
            }

            return null;
        }

        /// <summary>
        /// Is Input Configured
        /// </summary>
        /// <returns></returns>
        public bool IsWithIOConfigured(int nId)
        {
            // Not Configured
            if (!this.IsHardwareEnabled)
            {
                return false;
            }

            return this.inputNoField == nId;
        }

    }


    /// <summary>
    /// Axis Diagnostic Output
    /// </summary>
    public class DiagnosticOutputType : IDigtalIOFunction
    {
        /// <summary>
        /// Configuration
        /// </summary>
        public DiagnosticOutputTypeConfigration Configuration { get; set; }

        /// <summary>
        /// Output Number
        /// </summary>
        public int? OutputNumber { get; set; }

        /// <summary>
        /// Set Output on Error
        /// </summary>
        public bool SetOutputOnError { get; set; }

        /// <summary>
        /// Set Output on Warning
        /// </summary>
        public bool SetOutputOnWarning { get; set; }

        /// <summary>
        /// Digital IO Usage
        /// </summary>
        public DigitalIOUsageType DigitalIOUsage
        {
            get
            {
                return DigitalIOUsageType.DiagnosticOutput;
            }
        }

        /// <summary>
        /// Get Info
        /// </summary>
        /// <returns></returns>
        public string GetInfo()
        {
            if (OutputNumber != null && this.Configuration != DiagnosticOutputTypeConfigration.NoOutput)
            {
                return "DIAG";
            }

            return null;
        }

        /// <summary>
        /// Is Input Configured
        /// </summary>
        /// <returns></returns>
        public bool IsWithIOConfigured(int nId)
        {
            // Not Configured
            if (OutputNumber == null || this.Configuration == DiagnosticOutputTypeConfigration.NoOutput)
            {
                return false;
            }

            return OutputNumber.Value == nId;
        }

    }


    /// <summary>
    /// RTO Class
    /// </summary>
    [Serializable()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class RTOType: IDigtalIOFunction
    {
        /// <summary>
        /// Ready To Operate Output
        /// </summary>
        private RTOTypeReadyToOperateOutput readyToOperateOutputField;

        /// <summary>
        /// Ready To Operate Input
        /// </summary>
        private RTOTypeReadyToOperateInput readyToOperateInputField;

        /// <summary>
        /// Ready To Operate Output
        /// </summary>
        public RTOTypeReadyToOperateOutput ReadyToOperateOutput
        {
            get
            {
                return this.readyToOperateOutputField;
            }
            set
            {
                this.readyToOperateOutputField = value;
            }
        }

        /// <summary>
        /// Ready To Operate Input
        /// </summary>
        public RTOTypeReadyToOperateInput ReadyToOperateInput
        {
            get
            {
                return this.readyToOperateInputField;
            }
            set
            {
                this.readyToOperateInputField = value;
            }
        }

        /// <summary>
        /// Digital IO Usage
        /// </summary>
        public DigitalIOUsageType DigitalIOUsage
        {
            get
            {
                return DigitalIOUsageType.ReadyToOperation;
            }
        }

        /// <summary>
        /// Not Valid
        /// </summary>
        /// <returns></returns>
        public string GetInfo()
        {
            return null;
        }

        /// <summary>
        /// Not Valid
        /// </summary>
        /// <returns></returns>
        public bool IsWithIOConfigured(int nId)
        {
            return false;
        }

    }


    /// <summary>
    /// Hardware Enable Class
    /// </summary>
    [Serializable()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class HardwareEnableType: IDigtalIOFunction
    {
        private HardwareEnableTypeConfiguration configurationField;

        private int inputNumberField;

        private HardwareEnableTypeDisableReaction disableReactionField;

        private HardwareEnableTypeDiagnostic diagnosticField;

        /// <summary>
        /// Configuration
        /// </summary>
        public HardwareEnableTypeConfiguration Configuration
        {
            get
            {
                return this.configurationField;
            }
            set
            {
                this.configurationField = value;
            }
        }

        /// <summary>
        /// Input Number
        /// </summary>
        public int InputNumber
        {
            get
            {
                return this.inputNumberField;
            }
            set
            {
                this.inputNumberField = value;
            }
        }

        /// <summary>
        /// Disable Reaction
        /// </summary>
        public HardwareEnableTypeDisableReaction DisableReaction
        {
            get
            {
                return this.disableReactionField;
            }
            set
            {
                this.disableReactionField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnore()]
        public List<HardwareEnableTypeDisableReaction> SupportedDisableReactions { get; set; }

        /// <summary>
        /// Diagnostic
        /// </summary>
        public HardwareEnableTypeDiagnostic Diagnostic
        {
            get
            {
                return this.diagnosticField;
            }
            set
            {
                this.diagnosticField = value;
            }
        }

        /// <summary>
        /// Digital IO Usage
        /// </summary>
        public DigitalIOUsageType DigitalIOUsage
        {
            get
            {
                return DigitalIOUsageType.HardwareEnable;
            }
        }

        /// <summary>
        /// Get Info
        /// </summary>
        /// <returns></returns>
        public string GetInfo()
        {
            if (this.configurationField != HardwareEnableTypeConfiguration.NoHardwareEnable)
            {
                return "HE";
            }

            return null;
        }

        /// <summary>
        /// Is Input Configured
        /// </summary>
        /// <returns></returns>
        public bool IsWithIOConfigured(int nId)
        {
            // Not Configured
            if (this.configurationField == HardwareEnableTypeConfiguration.NoHardwareEnable)
            {
                return false;
            }

            return this.InputNumber == nId;
        }

    }

    /// <summary>
    /// BiSS C Protocl Type Class
    /// </summary>
    [Serializable()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class BissCModeFbDataType
    {
        /// <summary>
        /// XML
        /// </summary>
        private object xMLField;

        /// <summary>
        /// Resolution Per Rotation
        /// </summary>
        private MDDouble resolutionPerRotationField;

        /// <summary>
        /// Length Per Signal Period
        /// </summary>
        private MDDouble lengthPerSignalPeriodField;

        /// <summary>
        /// Bit Resolution Single Pos
        /// </summary>
        private MDDouble bitResolutionSinglePosField;

        /// <summary>
        /// Bit Resolution Multi Pos
        /// </summary>
        private MDDouble bitResolutionMultiPosField;

        /// <summary>
        /// Number Of Clock Cycles For Single Pos
        /// </summary>
        private MDDouble numberOfClockCyclesForSinglePosField;

        /// <summary>
        /// Number Of Clock Cycles For Multi Pos
        /// </summary>
        private MDDouble numberOfClockCyclesForMultiPosField;

        /// <summary>
        /// Multi Slave Support
        /// </summary>
        private MDDouble multiSlaveSupportField;

        /// <summary>
        /// Sensor Mode
        /// </summary>
        private BissCModeFbDataTypeSensorMode sensorModeField;

        /// <summary>
        /// Register Mode
        /// </summary>
        private BissCModeFbDataTypeRegisterMode registerModeField;

        /// <summary>
        /// OEM
        /// </summary>
        private BissCModeFbDataTypeOEM oEMField;


        /// <summary>
        /// XML
        /// </summary>
        public object XML
        {
            get
            {
                return this.xMLField;
            }
            set
            {
                this.xMLField = value;
            }
        }

        /// <summary>
        /// Resolution Per Rotation
        /// </summary>
        public MDDouble ResolutionPerRotation
        {
            get
            {
                return this.resolutionPerRotationField;
            }
            set
            {
                this.resolutionPerRotationField = value;
            }
        }

        /// <summary>
        /// Length Per Signal Period
        /// </summary>
        public MDDouble LengthPerSignalPeriod
        {
            get
            {
                return this.lengthPerSignalPeriodField;
            }
            set
            {
                this.lengthPerSignalPeriodField = value;
            }
        }

        /// <summary>
        /// Bit Resolution Single Pos
        /// </summary>
        public MDDouble BitResolutionSinglePos
        {
            get
            {
                return this.bitResolutionSinglePosField;
            }
            set
            {
                this.bitResolutionSinglePosField = value;
            }
        }

        /// <summary>
        /// Bit Resolution Multi Pos
        /// </summary>
        public MDDouble BitResolutionMultiPos
        {
            get
            {
                return this.bitResolutionMultiPosField;
            }
            set
            {
                this.bitResolutionMultiPosField = value;
            }
        }

        /// <summary>
        /// Number Of Clock Cycles For Single Pos
        /// </summary>
        public MDDouble NumberOfClockCyclesForSinglePos
        {
            get
            {
                return this.numberOfClockCyclesForSinglePosField;
            }
            set
            {
                this.numberOfClockCyclesForSinglePosField = value;
            }
        }

        /// <summary>
        /// Number Of Clock Cycles For Multi Pos
        /// </summary>
        public MDDouble NumberOfClockCyclesForMultiPos
        {
            get
            {
                return this.numberOfClockCyclesForMultiPosField;
            }
            set
            {
                this.numberOfClockCyclesForMultiPosField = value;
            }
        }

        /// <summary>
        /// Multi Slave Support
        /// </summary>
        public MDDouble MultiSlaveSupport
        {
            get
            {
                return this.multiSlaveSupportField;
            }
            set
            {
                this.multiSlaveSupportField = value;
            }
        }

        /// <summary>
        /// Sensor Mode
        /// </summary>
        public BissCModeFbDataTypeSensorMode SensorMode
        {
            get
            {
                return this.sensorModeField;
            }
            set
            {
                this.sensorModeField = value;
            }
        }

        /// <summary>
        /// Register Mode
        /// </summary>
        public BissCModeFbDataTypeRegisterMode RegisterMode
        {
            get
            {
                return this.registerModeField;
            }
            set
            {
                this.registerModeField = value;
            }
        }

        /// <summary>
        /// OEM
        /// </summary>
        public BissCModeFbDataTypeOEM OEM
        {
            get
            {
                return this.oEMField;
            }
            set
            {
                this.oEMField = value;
            }
        }
    }

    /// <summary>
    /// BissCModeFbDataTypeSensorMode class
    /// </summary>
    [Serializable()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class BissCModeFbDataTypeSensorMode
    {
        /// <summary>
        /// Data Description
        /// </summary>
        private BissCModeFbDataTypeSensorModeDataDescription dataDescriptionField;

        /// <summary>
        /// Number Of Status Bits
        /// </summary>
        private MDDouble numberOfStatusBitsField;

        /// <summary>
        /// Number Of Additonal Data Bits
        /// </summary>
        private MDDouble numberOfAdditonalDataBitsField;

        /// <summary>
        /// Number Of CRC Bits
        /// </summary>
        private MDDouble numberOfCRCBitsField;

        /// <summary>
        /// CRC Polynomial
        /// </summary>
        private MDDouble crcPolynomialField;

        /// <summary>
        /// Inverted CRC
        /// </summary>
        private MDDouble invertedCrcField;

        /// <summary>
        /// Time Out Time
        /// </summary>
        private MDDouble timeOutTimeField;

        /// <summary>
        /// Min Clock Speed
        /// </summary>
        private MDDouble minClockSpeedField;

        /// <summary>
        /// Max Clock Speed
        /// </summary>
        private MDDouble maxClockSpeedField;

        /// <summary>
        /// Max Calculation Time
        /// </summary>
        private MDDouble maxCalculationTimeField;

        /// <summary>
        /// Data Description
        /// </summary>
        public BissCModeFbDataTypeSensorModeDataDescription DataDescription
        {
            get
            {
                return this.dataDescriptionField;
            }
            set
            {
                this.dataDescriptionField = value;
            }
        }

        /// <summary>
        /// Number Of Status Bits
        /// </summary>
        public MDDouble NumberOfStatusBits
        {
            get
            {
                return this.numberOfStatusBitsField;
            }
            set
            {
                this.numberOfStatusBitsField = value;
            }
        }

        /// <summary>
        /// Number Of Additonal Data Bits
        /// </summary>
        public MDDouble NumberOfAdditonalDataBits
        {
            get
            {
                return this.numberOfAdditonalDataBitsField;
            }
            set
            {
                this.numberOfAdditonalDataBitsField = value;
            }
        }

        /// <summary>
        /// Number Of CRC Bits
        /// </summary>
        public MDDouble NumberOfCRCBits
        {
            get
            {
                return this.numberOfCRCBitsField;
            }
            set
            {
                this.numberOfCRCBitsField = value;
            }
        }

        /// <summary>
        /// CRC Polynomial
        /// </summary>
        public MDDouble CrcPolynomial
        {
            get
            {
                return this.crcPolynomialField;
            }
            set
            {
                this.crcPolynomialField = value;
            }
        }

        /// <summary>
        /// Inverted CRC
        /// </summary>
        public MDDouble InvertedCrc
        {
            get
            {
                return this.invertedCrcField;
            }
            set
            {
                this.invertedCrcField = value;
            }
        }

        /// <summary>
        /// Time Out Time
        /// </summary>
        public MDDouble TimeOutTime
        {
            get
            {
                return this.timeOutTimeField;
            }
            set
            {
                this.timeOutTimeField = value;
            }
        }

        /// <summary>
        /// Min Clock Speed
        /// </summary>
        public MDDouble MinClockSpeed
        {
            get
            {
                return this.minClockSpeedField;
            }
            set
            {
                this.minClockSpeedField = value;
            }
        }

        /// <summary>
        /// Max Clock Speed
        /// </summary>
        public MDDouble MaxClockSpeed
        {
            get
            {
                return this.maxClockSpeedField;
            }
            set
            {
                this.maxClockSpeedField = value;
            }
        }

        /// <summary>
        /// Max Calculation Time
        /// </summary>
        public MDDouble MaxCalculationTime
        {
            get
            {
                return this.maxCalculationTimeField;
            }
            set
            {
                this.maxCalculationTimeField = value;
            }
        }
    }

    /// <summary>
    /// BissCModeFbDataTypeRegisterMode class
    /// </summary>
    [Serializable()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class BissCModeFbDataTypeRegisterMode
    {
        /// <summary>
        /// Time Out Time
        /// </summary>
        private MDDouble timeOutTimeField;

        /// <summary>
        /// Min Clock Speed
        /// </summary>
        private MDDouble minClockSpeedField;

        /// <summary>
        /// Max Clock Speed
        /// </summary>
        private MDDouble maxClockSpeedField;

        /// <summary>
        /// Max Write Time
        /// </summary>
        private MDDouble maxWriteTimeField;

        /// <summary>
        /// Time Out Time
        /// </summary>
        public MDDouble TimeOutTime
        {
            get
            {
                return this.timeOutTimeField;
            }
            set
            {
                this.timeOutTimeField = value;
            }
        }

        /// <summary>
        /// Min Clock Speed
        /// </summary>
        public MDDouble MinClockSpeed
        {
            get
            {
                return this.minClockSpeedField;
            }
            set
            {
                this.minClockSpeedField = value;
            }
        }

        /// <summary>
        /// Max Clock Speed
        /// </summary>
        public MDDouble MaxClockSpeed
        {
            get
            {
                return this.maxClockSpeedField;
            }
            set
            {
                this.maxClockSpeedField = value;
            }
        }

        /// <summary>
        /// Max Write Time
        /// </summary>
        public MDDouble MaxWriteTime
        {
            get
            {
                return this.maxWriteTimeField;
            }
            set
            {
                this.maxWriteTimeField = value;
            }
        }
    }

    /// <summary>
    /// BissBModeFbDataType Class
    /// </summary>
    [Serializable()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class BissBModeFbDataType
    {
        /// <summary>
        /// Resolution Per Rotation
        /// </summary>
        private MDDouble resolutionPerRotationField;

        /// <summary>
        /// Length Per Signal Period
        /// </summary>
        private MDDouble lengthPerSignalPeriodField;

        /// <summary>
        /// Bit Resolution Single Pos
        /// </summary>
        private MDDouble bitResolutionSinglePosField;

        /// <summary>
        /// Bit Resolution Multi Pos
        /// </summary>
        private MDDouble bitResolutionMultiPosField;

        /// <summary>
        /// Number Of Clock Cycles For Single Pos
        /// </summary>
        private MDDouble numberOfClockCyclesForSinglePosField;

        /// <summary>
        /// Number Of Clock Cycles For Multi Pos
        /// </summary>
        private MDDouble numberOfClockCyclesForMultiPosField;

        /// <summary>
        /// Multi Slave Support
        /// </summary>
        private MDDouble multiSlaveSupportField;

        /// <summary>
        /// Sensor Mode
        /// </summary>
        private BissBModeFbDataTypeSensorMode sensorModeField;

        /// <summary>
        /// MCD
        /// </summary>
        private BissBModeFbDataTypeMcd mcdField;

        /// <summary>
        /// Register Mode
        /// </summary>
        private BissBModeFbDataTypeRegisterMode registerModeField;

        /// <summary>
        /// OEM
        /// </summary>
        private BissBModeFbDataTypeOEM oEMField;

        /// <summary>
        /// Resolution Per Rotation
        /// </summary>
        public MDDouble ResolutionPerRotation
        {
            get
            {
                return this.resolutionPerRotationField;
            }
            set
            {
                this.resolutionPerRotationField = value;
            }
        }

        /// <summary>
        /// Length Per Signal Period
        /// </summary>
        public MDDouble LengthPerSignalPeriod
        {
            get
            {
                return this.lengthPerSignalPeriodField;
            }
            set
            {
                this.lengthPerSignalPeriodField = value;
            }
        }

        /// <summary>
        /// Bit Resolution Single Pos
        /// </summary>
        public MDDouble BitResolutionSinglePos
        {
            get
            {
                return this.bitResolutionSinglePosField;
            }
            set
            {
                this.bitResolutionSinglePosField = value;
            }
        }

        /// <summary>
        /// Bit Resolution Multi Pos
        /// </summary>
        public MDDouble BitResolutionMultiPos
        {
            get
            {
                return this.bitResolutionMultiPosField;
            }
            set
            {
                this.bitResolutionMultiPosField = value;
            }
        }

        /// <summary>
        /// Number Of Clock Cycles For Single Pos
        /// </summary>
        public MDDouble NumberOfClockCyclesForSinglePos
        {
            get
            {
                return this.numberOfClockCyclesForSinglePosField;
            }
            set
            {
                this.numberOfClockCyclesForSinglePosField = value;
            }
        }

        /// <summary>
        /// Number Of Clock Cycles For Multi Pos
        /// </summary>
        public MDDouble NumberOfClockCyclesForMultiPos
        {
            get
            {
                return this.numberOfClockCyclesForMultiPosField;
            }
            set
            {
                this.numberOfClockCyclesForMultiPosField = value;
            }
        }

        /// <summary>
        /// Multi Slave Support
        /// </summary>
        public MDDouble MultiSlaveSupport
        {
            get
            {
                return this.multiSlaveSupportField;
            }
            set
            {
                this.multiSlaveSupportField = value;
            }
        }

        /// <summary>
        /// Sensor Mode
        /// </summary>
        public BissBModeFbDataTypeSensorMode SensorMode
        {
            get
            {
                return this.sensorModeField;
            }
            set
            {
                this.sensorModeField = value;
            }
        }

        /// <summary>
        /// MCD
        /// </summary>
        public BissBModeFbDataTypeMcd Mcd
        {
            get
            {
                return this.mcdField;
            }
            set
            {
                this.mcdField = value;
            }
        }

        /// <summary>
        /// Register Mode
        /// </summary>
        public BissBModeFbDataTypeRegisterMode RegisterMode
        {
            get
            {
                return this.registerModeField;
            }
            set
            {
                this.registerModeField = value;
            }
        }

        /// <summary>
        /// OEM
        /// </summary>
        public BissBModeFbDataTypeOEM OEM
        {
            get
            {
                return this.oEMField;
            }
            set
            {
                this.oEMField = value;
            }
        }
    }

    /// <summary>
    /// BissBModeFbDataTypeSensorMode Class
    /// </summary>
    [Serializable()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class BissBModeFbDataTypeSensorMode
    {
        /// <summary>
        /// Data Description
        /// </summary>
        private BissBModeFbDataTypeSensorModeDataDescription dataDescriptionField;

        /// <summary>
        /// Number Of Status Bits
        /// </summary>
        private MDDouble numberOfStatusBitsField;

        /// <summary>
        /// Number Of Additonal Data Bits
        /// </summary>
        private MDDouble numberOfAdditonalDataBitsField;

        /// <summary>
        /// Number Of CRC Bits
        /// </summary>
        private MDDouble numberOfCRCBitsField;

        /// <summary>
        /// CRC Polynomial
        /// </summary>
        private MDDouble crcPolynomialField;

        /// <summary>
        /// Inverted CRC
        /// </summary>
        private MDDouble invertedCrcField;

        /// <summary>
        /// Time Out Time
        /// </summary>
        private MDDouble timeOutTimeField;

        /// <summary>
        /// Min Clock Speed
        /// </summary>
        private MDDouble minClockSpeedField;

        /// <summary>
        /// Max Clock Speed
        /// </summary>
        private MDDouble maxClockSpeedField;

        /// <summary>
        /// Max Calculation Time
        /// </summary>
        private MDDouble maxCalculationTimeField;

        /// <summary>
        /// Data Description
        /// </summary>
        public BissBModeFbDataTypeSensorModeDataDescription DataDescription
        {
            get
            {
                return this.dataDescriptionField;
            }
            set
            {
                this.dataDescriptionField = value;
            }
        }

        /// <summary>
        /// Number Of Status Bits
        /// </summary>
        public MDDouble NumberOfStatusBits
        {
            get
            {
                return this.numberOfStatusBitsField;
            }
            set
            {
                this.numberOfStatusBitsField = value;
            }
        }

        /// <summary>
        /// Number Of Additonal Data Bits
        /// </summary>
        public MDDouble NumberOfAdditonalDataBits
        {
            get
            {
                return this.numberOfAdditonalDataBitsField;
            }
            set
            {
                this.numberOfAdditonalDataBitsField = value;
            }
        }

        /// <summary>
        /// Number Of CRC Bits
        /// </summary>
        public MDDouble NumberOfCRCBits
        {
            get
            {
                return this.numberOfCRCBitsField;
            }
            set
            {
                this.numberOfCRCBitsField = value;
            }
        }

        /// <summary>
        /// CRC Polynomial
        /// </summary>
        public MDDouble CrcPolynomial
        {
            get
            {
                return this.crcPolynomialField;
            }
            set
            {
                this.crcPolynomialField = value;
            }
        }

        /// <summary>
        /// Inverted CRC
        /// </summary>
        public MDDouble InvertedCrc
        {
            get
            {
                return this.invertedCrcField;
            }
            set
            {
                this.invertedCrcField = value;
            }
        }

        /// <summary>
        /// Time Out Time
        /// </summary>
        public MDDouble TimeOutTime
        {
            get
            {
                return this.timeOutTimeField;
            }
            set
            {
                this.timeOutTimeField = value;
            }
        }

        /// <summary>
        /// Min Clock Speed
        /// </summary>
        public MDDouble MinClockSpeed
        {
            get
            {
                return this.minClockSpeedField;
            }
            set
            {
                this.minClockSpeedField = value;
            }
        }

        /// <summary>
        /// Max Clock Speed
        /// </summary>
        public MDDouble MaxClockSpeed
        {
            get
            {
                return this.maxClockSpeedField;
            }
            set
            {
                this.maxClockSpeedField = value;
            }
        }

        /// <summary>
        /// Max Calculation Time
        /// </summary>
        public MDDouble MaxCalculationTime
        {
            get
            {
                return this.maxCalculationTimeField;
            }
            set
            {
                this.maxCalculationTimeField = value;
            }
        }
    }

    /// <summary>
    /// BissBModeFbDataTypeMcd Class
    /// </summary>
    [Serializable()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class BissBModeFbDataTypeMcd
    {
        /// <summary>
        /// Type
        /// </summary>
        private BissBModeFbDataTypeMcdType typeField;

        /// <summary>
        /// Complete Number Of Data Bits
        /// </summary>
        private int completeNumberOfDataBitsField;

        /// <summary>
        /// Complete Number Of CRC Bits
        /// </summary>
        private int completeNumberOfCrcBitsField;

        /// <summary>
        /// CRC Polynomial
        /// </summary>
        private int crcPolynomialField;

        /// <summary>
        /// Inverted CRC
        /// </summary>
        private bool invertedCrcField;

        /// <summary>
        /// Type
        /// </summary>
        public BissBModeFbDataTypeMcdType Type
        {
            get
            {
                return this.typeField;
            }
            set
            {
                this.typeField = value;
            }
        }

        /// <summary>
        /// Complete Number Of Data Bits
        /// </summary>
        public int CompleteNumberOfDataBits
        {
            get
            {
                return this.completeNumberOfDataBitsField;
            }
            set
            {
                this.completeNumberOfDataBitsField = value;
            }
        }

        /// <summary>
        /// Complete Number Of CRC Bits
        /// </summary>
        public int CompleteNumberOfCrcBits
        {
            get
            {
                return this.completeNumberOfCrcBitsField;
            }
            set
            {
                this.completeNumberOfCrcBitsField = value;
            }
        }

        /// <summary>
        /// CRC Polynomial
        /// </summary>
        public int CrcPolynomial
        {
            get
            {
                return this.crcPolynomialField;
            }
            set
            {
                this.crcPolynomialField = value;
            }
        }

        /// <summary>
        /// Inverted CRC
        /// </summary>
        public bool InvertedCrc
        {
            get
            {
                return this.invertedCrcField;
            }
            set
            {
                this.invertedCrcField = value;
            }
        }
    }
}
