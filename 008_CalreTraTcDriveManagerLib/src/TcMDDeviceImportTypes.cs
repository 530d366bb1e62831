using System;
using System.CodeDom.Compiler;
using System.Xml.Serialization;
using Privalix.TcDriveCommon;
using Privalix.TcDriveCommon.LinAlg;
using Privalix.TcDriveCommon.Unit;
using CalreTra.TcDriveBase;

namespace CalreTra.TcDriveManagerLib
{
    /// <summary>
    /// Represents the initial value of a CRC computation
    /// </summary>
    public enum InitialCrcValue
    {
        /// <summary>
        /// Zero start value
        /// </summary>
        Zeros = 0,
        /// <summary>
        /// Non-zero start value 0xFFFF
        /// </summary>
        NonZero1 = 0xffff,
        /// <summary>
        /// Non-zero start value 0x1D0F
        /// </summary>
        NonZero2 = 0x1d0f
    }

    /// <summary>
    /// Represents MDC file nameplate header type
    /// </summary>
    public enum NAMEPLATE_HEADER_FILE_ID
    {
        /// <summary>
        /// Electronic name plate
        /// </summary>
        ELECTRONIC_NAME_PLATE = 1,
        /// <summary>
        /// Ident string
        /// </summary>
        IDENT_STRING = 2,
        /// <summary>
        /// Position offset
        /// </summary>
        POSITON_OFFSET = 3,
        /// <summary>
        /// Commutation offset
        /// </summary>
        COMMUTATION_OFFSET = 4,
        /// <summary>
        /// Cogging compensation
        /// </summary>
        COGGING_COMPENSATION = 5
    }
    /// <summary>
    /// Represents MDC file nameplate information type
    /// </summary>
    public enum NAMEPLATE_ITEM_REQUIRED
    {
        /// <summary>
        /// exact list
        /// </summary>
        Mandatory = 0,
        /// <summary>
        /// the none exact.
        /// </summary>
        Optional = 1,
        /// <summary>
        /// The mandatory depend on
        /// </summary>
        MandatoryDependOn = 2
    }

    

    /// <summary>
    /// Represents the nameplate group type
    /// </summary>
    public enum NAMEPLATE_ITEM_GROUP
    {
        /// <summary>
        /// None group
        /// </summary>
        Basic = 0,
        /// <summary>
        /// Brake group
        /// </summary>
        Brake = 1,
        /// <summary>
        /// Temperature Sensor Group
        /// </summary>
        TemperatureSensor = 2
    }

    /// <summary>
    /// Represents TwinCAT Drive encoder reference system type
    /// </summary>
    public enum NcEncReferenceSystemEnum
    {
        /// <summary>
        /// INC
        /// </summary>
        [System.Xml.Serialization.XmlEnumAttribute("0:INCREMENTAL")]
        INC = 0,
        /// <summary>
        /// ABS
        /// </summary>
        [System.Xml.Serialization.XmlEnumAttribute("1:ABSOLUTE")]
        ABS = 1,
        /// <summary>
        /// ABS modulo
        /// </summary>
        [System.Xml.Serialization.XmlEnumAttribute("2:ABSOLUTE (modulo)")]
        ABS_MODULO = 2,
        /// <summary>
        /// Abs multiturn
        /// </summary>
        [System.Xml.Serialization.XmlEnumAttribute("3:ABSOLUTE MULTITURN RANGE (with single overflow)")]
        ABS_MULTITURN = 3,
        /// <summary>
        /// inc singleturn absolute
        /// </summary>
        [System.Xml.Serialization.XmlEnumAttribute("4:INCREMENTAL (singleturn absolute)")]
        INC_SINGLETURN_ABS = 4,
        /// <summary>
        /// Abs singleturn
        /// </summary>
        [System.Xml.Serialization.XmlEnumAttribute("5:ABSOLUTE SINGLETURN RANGE (with single overflow)")]
        ABS_SINGLETURN = 5,

        // Velocity-only reference systems of an encoder without a position.
        [System.Xml.Serialization.XmlEnumAttribute("6:TACHOMETER")]
        TACHOMETER = 6,

        [System.Xml.Serialization.XmlEnumAttribute("7:ANALOG")]
        ANALOG = 7

    }

    /// <summary>
    /// Represents the following error calculation mode of an NC drive
    /// </summary>
    public enum NcDriveFollowingErrorMode
    {
        /// <summary>
        /// Following error calculated internally
        /// </summary>
        Intern = 0,
        /// <summary>
        /// Following error calculated externally
        /// </summary>
        Extern = 1
    }

    /// <summary>
    /// Represents TwinCAT Drive forced motor brake control types
    /// </summary>
    public enum MotorBrakeForceControlEnum
    {
        /// <summary>
        /// Vendor dependent brake control automatic.
        /// </summary>
        Automatic = 0,
        /// <summary>
        /// Brake forced locked state.
        /// </summary>
        ForceLock,
        /// <summary>
        /// Brake forced unlocked state.
        /// </summary>
        ForceUnlock,
        // Names of the drive manager's pages that no member above stands for.
        ResetAndLockMotorBrake = 1000,
    }

    /// <summary>
    /// Represents the TwinCAT Drive forced motor brake status
    /// </summary>
    public enum MotorBrakeForceStatusEnum
    {
        /// <summary>
        /// Brake driver is in partial automatic mode. Brake never used yet since 
        /// power supply or firmware download
        /// </summary>
        Unknown = 0,
        /// <summary>
        /// Brake driver is in automatic mode (no partial locked or unlocked).
        /// </summary>
        AutomaticUnknown,
        /// <summary>
        /// Brake driver is only in Automatic Mode, the brake holds.
        /// </summary>
        AutomaticLocked,
        /// <summary>
        /// Brake driver is only in Automatic Mode and the brake is released.
        /// </summary>
        AutomaticUnlocked,
        /// <summary>
        /// Brake driver is in partial Locking forced mode. 
        /// </summary>
        ForceLocked,
        /// <summary>
        /// Brake driver is in partial Unlocking forced mode
        /// </summary>
        ForceUnlocked,
        // Names of the drive manager's pages that no member above stands for.
        ResetAndLockedForce = 1000,
    }


    /// <summary>
    /// Represents the DOI(Drive Onboard Inverter) communication interface type
    /// </summary>
    [XmlTypeAttribute(IncludeInSchema = false)]
    [GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [SerializableAttribute()]
    public enum ItemChoiceType
    {
        /// <summary>
        /// AnalogCommuation
        /// </summary>
        AnalogCommutation,
        /// <summary>
        /// BissB
        /// </summary>
        BissBMode,
        /// <summary>
        /// BissC
        /// </summary>
        BissCMode,
        /// <summary>
        /// EnDat21
        /// </summary>
        [XmlEnumAttribute("EnDat2.1")] EnDat21,
        /// <summary>
        /// Endat22
        /// </summary>
        [XmlEnumAttribute("EnDat2.2")] EnDat22,
        /// <summary>
        /// HTL
        /// </summary>
        HTL,
        /// <summary>
        /// Hiperface
        /// </summary>
        Hiperface,
        /// <summary>
        /// HiperfaceDSL
        /// </summary>
        HiperfaceDSL,
        /// <summary>
        /// MES
        /// </summary>
        MES,
        /// <summary>
        /// Resolver
        /// </summary>
        Resolver,
        /// <summary>
        /// SinCos
        /// </summary>
        SinCos,
        /// <summary>
        /// TTL
        /// </summary>
        TTL,
    }

    /// <summary>
    /// Represents TwinCAT Drive nameplate information type
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [System.SerializableAttribute()]
    public enum NamePlateEnum
    {
        [System.Xml.Serialization.XmlEnumAttribute("0: No digital name plate")]
        Item0Nodigitalnameplate = 0,

        [System.Xml.Serialization.XmlEnumAttribute("1: Privalix digital name plate")]
        Item1Privalixdigitalnameplate = 1,

        [System.Xml.Serialization.XmlEnumAttribute("2: Privalix electronic data sheet")]
        Item2Privalixelectronicdatasheet = 2,
    }

    public enum ReadCrashDumpAddress
    {
        Adresse1 = 0x8000,
        Adresse2 = 0x8c00
    }

    public enum ModifyProcessDataModedOnOperationmodeChanged
    {
        Flexible = 0,
        Compact = 1,
        // Names of the drive manager's pages that no member above stands for.
        No = 1001,
        Yes = 1002,
    }

    public enum NcCncMcAxisType
    {
        Unknown = 0,
        NC = 1,
        CNC = 2,
        MC = 3,
        // Names of the drive manager's pages that no member above stands for.
        SERV = 1003,
    }

    public enum ProbeUnitOperationOption
    {
        ExtendedNcProbeUnit = 0,
        RestrictedNcOrCncProbeUnit = 1,
        ManualOperation = 2,
        // Names of the drive manager's pages that no member above stands for.
        OnlyMonitor = 1002,
    }

    [XmlTypeAttribute(AnonymousType = true)]
    [GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [SerializableAttribute()]
    public enum ProbeUnitTypeMode
    {
        SingleMeasuring,
        ContinousMeasuring,
        // Names of the drive manager's pages that no member above stands for.
        Measurement,
    }

    [XmlTypeAttribute(AnonymousType = true)]
    [GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [SerializableAttribute()]
    public enum ProbeUnitTypeProbeValueSource
    {
        Feedback1Value,
        Feedback2Value,
    }

    [XmlTypeAttribute(AnonymousType = true)]
    [GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [SerializableAttribute()]
    public enum ProbeUnitTypeLogicLogicOperation
    {
        Mux1,
        Mux2,
        Mux1AndMux2,
        Mux1AndRisingEdgeMux2,
        Mux1OrMux2,
    }

    [XmlTypeAttribute(AnonymousType = true)]
    [GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [SerializableAttribute()]
    public enum ProbeUnitTypeAutoActivation
    {
        ActivationWithCommand,
        AutoActivationFromSafteOpToOP,
    }

    public enum ProbeUnitTypeEncoderSourceType
    {
        Hardware_zero_impulse_signal_of_position_encoder = 0,
        Software_zero_impulse_signal_of_position_encoder = 1,
    }

    public enum ProbeUnitTypeOtherConnectorSourceType
    {
        ReferenceSignalFeedback1 = 0,
        ReferenceSignalFeedback2 = 1
    }

    [XmlTypeAttribute(AnonymousType = true)]
    [GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [SerializableAttribute()]
    public enum RTOTypeReadyToOperateInputConfiguration
    {
        NoRTOinput,
        HighActive,
    }

    [XmlTypeAttribute(AnonymousType = true)]
    [GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [SerializableAttribute()]
    public enum RTOTypeReadyToOperateOutputConfiguration
    {
        NoRTOoutput,
        HighActive,
    }

    [XmlTypeAttribute(AnonymousType = true)]
    [GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [SerializableAttribute()]
    public enum PositionLimitSwitchTypeDirection
    {
        Positive,
        Negative,
    }

    [XmlTypeAttribute(AnonymousType = true)]
    [GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [SerializableAttribute()]
    public enum PositionLimitSwitchTypeConfiguration
    {
        NoLimitSwitch,
        NormallyClosed,
        NormallyOpen,
    }

    [XmlTypeAttribute(AnonymousType = true)]
    [GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [SerializableAttribute()]
    public enum PositionLimitSwitchTypeReaction
    {
        [XmlEnumAttribute("E-Stop with an error")] EStopwithanerror,
        [XmlEnumAttribute("E-Stop with a warning")] EStopwithawarning,
        [XmlEnumAttribute("Axis halt with a warning")] Axishaltwithawarning,
        // Names of the drive manager's pages that no member above stands for.
        Off,
    }

    public enum PositionOffsetMemorySource
    {
        None = 0,
        Encoder = 1,
        Drive = 2,
        Startuplist = 4,
        ManufacturerCalibration = 3,
        // Names of the drive manager's pages that no member above stands for.
        CoE_0x20F0_S1 = 1004,
    }

    public enum PrecesstingActionOption
    {
        NoChange = 0,
        Add = 1,
        Delete = 2,
        AddLink = 3,
        DeleteLink = 4,
        ChangeLink = 5,
        // Names of the drive manager's pages that no member above stands for.
        Modify = 1005,
        Replace = 1006,
    }
}
