/*
 * Gathers the string keys used to name drive parameters, grouped by subsystem: device identity,
 * power supply and regenerator, brake resistors, motor and mechanics, axis scaling, position,
 * velocity and torque control, filters, feedback, safety, error reaction, modulo, position offset,
 * probe, I/O, BLDC, ASM, fan and stepper. Code refers to a key through its field, but only the
 * string value is ever compared, so the value is what counts. Most values spell their field name
 * exactly, while a few differ. The class holds names only, with no values, units or links between
 * keys.
 */
namespace CalreTra.TcDriveManagerLib
{
    /// <summary>
    /// A static class can't be instantiated or inherited, so it only groups fields. A const value
    /// is copied into each calling assembly when that assembly compiles, so a changed const value
    /// reaches another assembly only after it is rebuilt. Static and static readonly fields are
    /// read from this class at run time instead.
    /// </summary>
    public static class DriveManagerParaNames
    {
        // 注意：参数名称请尽量不要指定绝对设备的名称，而是用增对所有设备都统一的参数名称，方便后续细分到不同子系统。

        // Basic parameter
        public const string DriveStatus = "DriveStatus";
        /// <summary>
        /// Keys from DriveStatus through DeviceOperatingTime describe the device rather than its
        /// control state. Each value equals its field name, so nameof(ProductCode) and ProductCode
        /// yield the same text here.
        /// </summary>
        public const string ProductCode = "ProductCode";
        public const string FirmwareVersion = "FirmwareVersion";
        public const string ProductRevision = "ProductRevision";
        public const string CatalogNo = "CatalogNo";
        public const string HardwareVersion = "HardwareVersion";
        public const string SerialNr = "SerialNr";
        public const string BIC = "BIC";
        public const string BTN = "BTN";
        public const string SafetyDeviceName = "SafetyDeviceName";
        public const string SafetySoftwareVersion = "SafetySoftwareVersion";
        public const string OperatingFrequencyLimitation = "OperatingFrequencyLimitation";
        public const string DeviceOperatingTime = "DeviceOperatingTime";


        /// <summary>
        /// These are the configured supply keys. Their live counterparts from
        /// PowerSupplyType_Online onward are separate strings, so a configured value and its online
        /// reading never share a key, and a caller must choose the one it means.
        /// </summary>
        public const string PowerSupplyType = "PowerSupplyType";
        public const string MainVoltage = "MainVoltage";
        public const string MaxDcLinkVoltage = "MaxDcLinkVoltage";
        public const string MinDcLinkVoltage = "MinDcLinkVoltage";
        public const string UTolerancePositive = "UTolerancePositive";
        public const string UToleranceNegative = "UToleranceNegative";
        public const string PowerSupply_DcLinkCurrentWarningThreshold = "PowerSupply_DcLinkCurrentWarningThreshold";
        public const string UmainsPhaseErrDetection = "UmainsPhaseErrDetection";
        public const string LongFilterForUmainsPhaseErrDetection = "LongFilterForUmainsPhaseErrDetection";
        public const string MultiPowerSupplyMode = "MultiPowerSupplyMode";

        /// <summary>
        /// Every key in this block ends in _Online. Only PowerSupplyType_Online and
        /// MainVoltage_Online have an unsuffixed twin above. The PowerSupply_DcLink and DcInput
        /// keys have no plain version anywhere in this class.
        /// </summary>
        public const string PowerSupplyType_Online = "PowerSupplyType_Online";
        public const string MainVoltage_Online = "MainVoltage_Online";
        public const string PowerSupply_DcLinkVoltage_Online = "PowerSupply_DcLinkVoltage_Online";
        public const string PowerSupply_DcInputVoltage_Online = "PowerSupply_DcInputVoltage_Online";
        public const string PowerSupply_DcLinkInCurrent_Online = "PowerSupply_DcLinkInCurrent_Online";
        public const string PowerSupply_DcLinkOutCurrent_Online = "PowerSupply_DcLinkOutCurrent_Online";

        
        /// <summary>
        /// The value spells DCLink with a capital C, unlike the DcLink keys above. Default string
        /// equality is case-sensitive, so a retyped key in the other casing will not match this
        /// one.
        /// </summary>
        public const string ExternalDCLinkConnection = "ExternalDCLinkConnection";
        public const string BrakeChopperSwtichOnThresholdVoltage = "BrakeChopperSwtichOnThresholdVoltage";
        public const string UmainsPeakVoltage = "UmainsPeakVoltage";
        /// <summary>
        /// Each line voltage (U12, U23, U31) and each current (L1 to L3) has its own key under the
        /// PowerSupplyRegenerator prefix. A caller wanting all three reads three keys.
        /// </summary>
        public const string PowerSupplyRegeneratorU12 = "PowerSupplyRegeneratorU12";
        public const string PowerSupplyRegeneratorU23 = "PowerSupplyRegeneratorU23";
        public const string PowerSupplyRegeneratorU31 = "PowerSupplyRegeneratorU31";
        public const string PowerSupplyRegeneratorCurrentL1 = "PowerSupplyRegeneratorCurrentL1";
        public const string PowerSupplyRegeneratorCurrentL2 = "PowerSupplyRegeneratorCurrentL2";
        public const string PowerSupplyRegeneratorCurrentL3 = "PowerSupplyRegeneratorCurrentL3";
        public const string PowerSupplyRegeneratorDeviceLoadUilization = "PowerSupplyRegeneratorDeviceLoadUilization";
        public const string PowerSupplyRegeneratorDeviceOverloadUilization = "PowerSupplyRegeneratorDeviceOverloadUilization";
        public const string PowerSupplyRegeneratorSwitchOnVoltageThreshold = "PowerSupplyRegeneratorSwitchOnVoltageThreshold";
        /// <summary>
        /// The value ends in SwitchOffVoltageThreshold, not in the field's own name. Any text match
        /// must use this value. Renaming the field leaves the key unchanged.
        /// </summary>
        public const string PowerSupplyRegeneratorVoltageThresholdMaxPower = "PowerSupplyRegeneratorSwitchOffVoltageThreshold";
        public const string PowerSupplyRegeneratorPowerDerating = "PowerSupplyRegeneratorPowerDerating";
        /// <summary>
        /// These four keys parallel PowerSupplyType, MainVoltage, UTolerancePositive and
        /// UToleranceNegative declared earlier. The two sets are distinct strings, so writing a
        /// plain supply key does not address the regenerator one, and the reverse also holds.
        /// </summary>
        public const string PowerSupplyRegeneratorPowerSupplyType = "PowerSupplyRegeneratorPowerSupplyType";
        public const string PowerSupplyRegeneratorMainVoltage = "PowerSupplyRegeneratorMainVoltage";
        public const string PowerSupplyRegeneratorUTolerancePositive = "PowerSupplyRegeneratorUTolerancePositive";
        public const string PowerSupplyRegeneratorUToleranceNegative = "PowerSupplyRegeneratorUToleranceNegative";

        
        /// <summary>
        /// These three keys carry no _Online suffix. The suffix alone therefore can't decide which
        /// keys in this class are live readings.
        /// </summary>
        public const string EnergyStoredInDcLink = "EnergyStoredInDcLink";
        public const string EnergyFeedbackToMains = "EnergyFeedbackToMains";
        public const string AmplifierTemperature = "AmplifierTemperature";
        //Internal brake resistor 
        public const string InternalBrakeResistorMode = "InternalBrakeResistorMode";
        /// <summary>
        /// Every internal resistor quantity after the mode key is an _Online key. This group has no
        /// plain resistance or maximum power key, unlike the external group below.
        /// </summary>
        public const string InternalBrakeResistor_Power_Online = "InternalBrakeResistor_Power_Online";
        public const string InternalBrakeResistor_EnergyUtil_Online = "InternalBrakeResistor_EnergyUtil_Online";
        public const string InternalBrakeResistor_Resistance_Online = "InternalBrakeResistor_Resistance_Online";
        public const string InternalBrakeResistor_MaxPower_Online = "InternalBrakeResistor_MaxPower_Online";

        //External brake resistor 
        public const string ExternalBrakeResistorMode = "ExternalBrakeResistorMode";
        public const string ExternalBrakeThresholdOvervoltage = "ExternalBrakeThresholdOvervoltage";
        public const string ExternalBrakeResistor_Power_Online = "ExternalBrakeResistor_Power_Online";
        public const string ExternalBrakeResistor_EnergyUtil_Online = "ExternalBrakeResistor_EnergyUtil_Online";
        /// <summary>
        /// For the external resistor, resistance and maximum power are plain keys, while the
        /// internal ones end in _Online. Code that maps one group onto the other has to add or drop
        /// the suffix per field, not just swap the Internal/External word.
        /// </summary>
        public const string ExternalBrakeResistor_Resistance = "ExternalBrakeResistor_Resistance";
        public const string ExternalBrakeResistor_MaxPower = "ExternalBrakeResistor_MaxPower";
        public const string ExternalBrakeResistor_OverloadFactorAt1PercentDutyCycle = "ExternalBrakeResistor_OverloadFactorAt1PercentDutyCycle";
        public const string ExternalBrakeResistor_TimeConstant1 = "ExternalBrakeResistor_TimeConstant1";
        public const string ExternalBrakeResistor_TimeConstant2 = "ExternalBrakeResistor_TimeConstant2";
        public const string ExternalBrakeResistor_PatialFractionFactor = "ExternalBrakeResistor_PatialFractionFactor";
        /// <summary>
        /// This key sits among the brake resistor keys but has an AxisModule_ prefix. It is
        /// distinct from PowerSupply_DcLinkVoltage_Online, so the DC link voltage at the axis
        /// module and at the supply are addressed separately.
        /// </summary>
        public const string AxisModule_DcLinkVoltage_Online = "AxisModule_DcLinkVoltage_Online";

        /// <summary>
        /// Motor data keys are bare names. No unit or scale is attached here, and no key is derived
        /// from another.
        /// </summary>
        public const string MotorRatedTorque = "MotorRatedTorque";
        public const string MotorPeakCurrent = "MotorPeakCurrent";
        public const string MotorRatedCurrent = "MotorRatedCurrent";
        public const string MotorTorqueConstant = "MotorTorqueConstant";
        public const string MotorInductance = "MotorInductance";
        public const string MotorResistance = "MotorResistance";
        public const string MotorControlMode = "MotorControlMode";

        /// <summary>
        /// These four feed constant keys and FeedConstantLinearFb2 further down are distinct
        /// strings. Reading one never yields another, and FeedConstantUnit is a key of its own
        /// rather than part of FeedConstant.
        /// </summary>
        public const string TranslatoryFeedConstant = "TranslatoryFeedConstant";
        public const string RotatoryFeedConstant = "RotatoryFeedConstant";
        public const string FeedConstant = "FeedConstant";
        public const string FeedConstantUnit = "FeedConstantUnit";

        public const string GearboxInertia = "GearboxInertia";
        public const string LoadInertiaMassReflectedOnGearbox = "LoadInertiaMassReflectedOnGearbox";        

        /// <summary>
        /// Inertia and mass come in two layers: the combined keys LoadInertiaMass, MotorInertiaMass
        /// and TotalInertiaMass, and separate Inertia and Mass keys for load, motor and total.
        /// Nothing here ties a combined key to its split pair.
        /// </summary>
        public const string LoadInertiaMass = "LoadInertiaMass";
        public const string MotorInertiaMass = "MotorInertiaMass";
        public const string LoadInertia = "LoadInertia";
        public const string LoadMass = "LoadMass";
        public const string MotorInertia = "MotorInertia";
        public const string MotorMass = "MotorMass";
        public const string TotalInertiaMass = "TotalInertiaMass";
        public const string TotalInertia = "TotalInertia";
        public const string TotalMass = "TotalMass";
        public const string MaxMoveDistance = "MaxMoveDistance";//最大行程
        public const string MaxApplicationTorqueForce = "MaxApplicationTorqueForce";//最大输出扭矩或力，用到这个参数的应用包括Gearbox，Ballscrew，线性轴模组等
        public const string MaxApplicationSpeed = "MaxApplicationSpeed";//最大速度，Gearbox，Ballscrew，线性轴模组，泵，圆盘等
        public const string MaxAllowedMainVoltage = "MaxAllowedMainVoltage";
        public const string FeedConstantLinearFb2 = "FeedConstantLinearFb2";

        public const string MechanicStructure = "MechanicStructure";

        // configured parameters
        public const string ConfiguredMotorType = "ConfiguredMotorType";
        /// <summary>
        /// The Configured prefix keeps channel settings apart from motor data.
        /// ConfiguredChannelRatedCurrent and ConfiguredChannelPeakCurrent are different keys from
        /// MotorRatedCurrent and MotorPeakCurrent.
        /// </summary>
        public const string ConfiguredChannelRatedCurrent = "ConfiguredChannelRatedCurrent";
        public const string ConfiguredChannelPeakCurrent = "ConfiguredChannelPeakCurrent";
        public const string ConfiguredChannelPeakTorque = "ConfiguredChannelPeakTorque";
        public const string ConfiguredChannelPWMFrequency = "ConfiguredChannelPWMFrequency";
        public const string CommutationOffs = "CommutationOffs";

        /// <summary>
        /// The _Num/_Denom and _Rm/_Rg keys are paired only by their suffixes. This class neither
        /// links the two halves nor checks their values, so anything that divides one by the other
        /// must handle a zero itself.
        /// </summary>
        public const string AxisMain_DrvPosResoFb1_Num = "AxisMain_DrvPosResoFb1_Num";
        public const string AxisMain_DrvPosResoFb1_Denom = "AxisMain_DrvPosResoFb1_Denom";
        public const string AxisMain_DrvGearRatioFb1_Rm = "AxisMain_DrvGearRatioFb1_Rm";
        public const string AxisMain_DrvGearRatioFb1_Rg = "AxisMain_DrvGearRatioFb1_Rg";
        /// <summary>
        /// Unlike the const keys around them, these two are static fields. They are read at run
        /// time and can't appear where a compile-time constant is required, such as a switch case
        /// label or an attribute argument.
        /// </summary>
        public static string GearRatioLoadSide = "GearRatioLoadSide";
        public static string GearRatioMotorSide = "GearRatioMotorSide";
        /// <summary>
        /// Each Fb2 key has the same text as its Fb1 counterpart except that the digit 1 becomes 2.
        /// </summary>
        public const string AxisMain_DrvPosResoFb2_Num = "AxisMain_DrvPosResoFb2_Num";
        public const string AxisMain_DrvPosResoFb2_Denom = "AxisMain_DrvPosResoFb2_Denom";

        public const string AxisMain_DrvGearRatioFb2_Rm = "AxisMain_DrvGearRatioFb2_Rm";
        public const string AxisMain_DrvGearRatioFb2_Rg = "AxisMain_DrvGearRatioFb2_Rg";

        public const string AxisMain_DrvFollowingErr = "AxisMain_DrvFollowingErr";
        /// <summary>
        /// Velocity, acceleration and jerk factors each follow the same _Num/_Denom pattern as the
        /// resolution keys, again linked by name only.
        /// </summary>
        public const string AxisMain_DrvVeloFactor_Num = "AxisMain_DrvVeloFactor_Num";
        public const string AxisMain_DrvVeloFactor_Denom = "AxisMain_DrvVeloFactor_Denom";
        public const string AxisMain_DrvAccelFactor_Num = "AxisMain_DrvAccelFactor_Num";
        public const string AxisMain_DrvAccelFactor_Denom = "AxisMain_DrvAccelFactor_Denom";
        public const string AxisMain_DrvJerkFactor_Num = "AxisMain_DrvJerkFactor_Num";
        public const string AxisMain_DrvJerkFactor_Denom = "AxisMain_DrvJerkFactor_Denom";
        /// <summary>
        /// All eleven scaling index keys share the prefix AxisMain_DrvScalingIndex_ and differ only
        /// in their tails. No other key here starts with that prefix, so a StartsWith test on it
        /// selects exactly this block.
        /// </summary>
        public const string AxisMain_DrvScalingIndex_NcPosScalingIndex = "AxisMain_DrvScalingIndex_NcPosScalingIndex";
        public const string AxisMain_DrvScalingIndex_NcVeloScalingIndex = "AxisMain_DrvScalingIndex_NcVeloScalingIndex";
        public const string AxisMain_DrvScalingIndex_AccelScalingIndex = "AxisMain_DrvScalingIndex_AccelScalingIndex";
        public const string AxisMain_DrvScalingIndex_JerkScalingIndex = "AxisMain_DrvScalingIndex_JerkScalingIndex";
        public const string AxisMain_DrvScalingIndex_TorqueForceScalingIndex = "AxisMain_DrvScalingIndex_TorqueForceScalingIndex";
        public const string AxisMain_DrvScalingIndex_NcPosPerSecondScalingIndex = "AxisMain_DrvScalingIndex_NcPosPerSecondScalingIndex";
        public const string AxisMain_DrvScalingIndex_NcVeloPerSecondScalingIndex = "AxisMain_DrvScalingIndex_NcVeloPerSecondScalingIndex";
        public const string AxisMain_DrvScalingIndex_VeloNativeScalingIndex = "AxisMain_DrvScalingIndex_VeloNativeScalingIndex";
        public const string AxisMain_DrvScalingIndex_VeloProportinalGainScalingIndex = "AxisMain_DrvScalingIndex_VeloProportinalGainScalingIndex";
        public const string AxisMain_DrvScalingIndex_SpringRateGainScalingIndex = "AxisMain_DrvScalingIndex_SpringRateGainScalingIndex";
        public const string AxisMain_DrvScalingIndex_InertiaMassScalingIndex = "AxisMain_DrvScalingIndex_InertiaMassScalingIndex";
        public const string AxisMain_InvertFeedback1 = "AxisMain_InvertFeedback1";//是否反转反馈1
        public const string AxisMain_InvertFeedback2 = "AxisMain_InvertFeedback2";
        public const string AxisMain_ForceMotorBrake = "AxisMain_ForceMotorBrake";//抱闸开关
        public const string AxisMain_MotorBrakeStatus = "AxisMain_MotorBrakeStatus";//抱闸状态

        public const string Controller_OperationMode = "Controller_OperationMode";
        // 位置控制
        public const string PositionControl_Kv = "PositionControl_Kv";
        public const string PositionControl_T = "PositionControl_T";
        public const string PositionControl_CmdLimit = "PositionControl_CmdLimit";
        public const string PositionControl_PSet = "PositionControl_PSet";
        public const string PositionControl_IPOL_Type = "PositionControl_IPOL_Type";
        /// <summary>
        /// The K, T and P feedforward keys each add a letter. PositionControl_Velo_FeedForward and
        /// PositionControl_Torque_FeedForward have none, so the unsuffixed key is not shorthand for
        /// any lettered one.
        /// </summary>
        public const string PositionControl_Accel_FeedForward_K = "PositionControl_Accel_FeedForward_K";
        public const string PositionControl_Accel_FeedForward_T = "PositionControl_Accel_FeedForward_T";
        public const string PositionControl_Accel_FeedForward_P = "PositionControl_Accel_FeedForward_P";
        public const string PositionControl_Torque_FeedForward = "PositionControl_Torque_FeedForward";
        public const string PositionControl_Velo_FeedForward_K = "PositionControl_Velo_FeedForward_K";
        public const string PositionControl_Velo_FeedForward_T = "PositionControl_Velo_FeedForward_T";
        public const string PositionControl_Velo_FeedForward = "PositionControl_Velo_FeedForward";
        public const string PositionControl_EffPosCmd = "PositionControl_EffPosCmd";
        public const string PositionControl_FollowingDistance = "PositionControl_FollowingDistance";
        public const string PositionControl_PosCtrlOutput = "PositionControl_PosCtrlOutput";
        public const string PosActFb1 = "PosActFb1";
        public const string PosActFb2 = "PosActFb2";
        public const string PosActInternal = "PosActInternal";
        //速度控制
        public static string VelocityControl_VeloDemmandValue = "VelocityControl_PosCtrlVeloDemmandValue";
        /// <summary>
        /// Velocity, current and torque control each get a Kp and a Tn key that differ only by
        /// prefix. VelocityControl_Kp_VoltageMode and VelocityControl_Tn_VoltageMode further down
        /// form yet another pair.
        /// </summary>
        public const string VelocityControl_Kp = "VelocityControl_Kp";
        public const string VelocityControl_Tn = "VelocityControl_Tn";

        public const string CurrentControl_Kp = "CurrentControl_Kp";
        public const string CurrentControl_Tn = "CurrentControl_Tn";

        public const string TorqueControl_Kp = "TorqueControl_Kp";
        public const string TorqueControl_Tn = "TorqueControl_Tn";

        public const string VelocityControl_VeloFeedback = "VelocityControl_VeloFeedback";
        public const string VelocityControl_VeloStandStill = "VelocityControl_VeloStandStill";
        public const string VelocityControl_VeloStandStillTime = "VelocityControl_VeloStandStillTime";
        public const string VelocityControl_EffVeloCmdValue = "VelocityControl_EffVeloCmdValue";
        public const string VelocityControl_Vmax = "VelocityControl_Vmax";
        public const string VelocityControl_VeloError = "VelocityControl_VeloError";

        
        /// <summary>
        /// VelocityControl_ObserverFeedforward is a different key from VelocityControl_Feedforward
        /// a few lines below, even though both contain the word Feedforward.
        /// </summary>
        public const string VelocityControl_ObserverMode = "VelocityControl_ObserverMode";
        public const string VelocityControl_ObserverBandwidth = "VelocityControl_ObserverBandwidth";
        public const string VelocityControl_ObserverFeedforward = "VelocityControl_ObserverFeedforward";
        public const string VelocityControl_ObserverDamping = "VelocityControl_ObserverDamping";

        public const string VelocityControl_OptimizedObserverBehavior = "VelocityControl_OptimizedObserverBehavior";
        public const string VelocityControl_ObserverCorrectionFactorTorqueToAccel = "VelocityControl_ObserverCorrectionFactorTorqueToAccel";

        public const string VelocityControl_Feedforward = "VelocityControl_Feedforward";

        /// <summary>
        /// The Configuration value drops the underscore after GainScheduling, and the Velocity and
        /// GainFactor values drop the _n suffix. These three differ from their field names, while
        /// IsDataValid and ActGainFactor match theirs.
        /// </summary>
        public const string VelocityControl_GainScheduling_Configuration = "VelocityControl_GainSchedulingConfiguration";
        public const string VelocityControl_GainScheduling_Velocity_n = "VelocityControl_GainScheduling_Velocity";
        public const string VelocityControl_GainScheduling_GainFactor_n = "VelocityControl_GainScheduling_GainFactor";
        public const string VelocityControl_GainScheduling_IsDataValid = "VelocityControl_GainScheduling_IsDataValid";
        public const string VelocityControl_GainScheduling_ActGainFactor = "VelocityControl_GainScheduling_ActGainFactor";

        public const string VelocityControl_CycleTime = "VelocityControl_CycleTime";
        public const string TorqueControl_TAct = "TorqueControl_TAct";
                
        /// <summary>
        /// VelocitySet and VelocitySetAdd are const, while TorqueSetAdd and TorqueSet are static.
        /// Only the velocity pair can serve as compile-time constants.
        /// </summary>
        public const string VelocitySet = "VelocitySet";
        public const string VelocitySetAdd = "VelocitySetAdd";
        public static string TorqueSetAdd = "TorqueSetAdd";
        public static string TorqueSet = "TorqueSet";
        public const string Acceleration = "Acceleration";
        public const string Deceleration = "Deceleration";
        /// <summary>
        /// The six values from here to CurrentControl_IntegralAction drop the CurrentControl_
        /// prefix, and the field weakening and integral action values start with FW. A match on
        /// CurrentControl_ therefore finds none of them.
        /// </summary>
        public static string CurrentControl_EnableSmithPredictor = "EnableSmithPredictor";
        public static string CurrentControl_FieldWeakeningModeSM = "FWModeSM";
        public static string CurrentControl_FieldWeakeningModeASM = "FWModeASM";
        public static string CurrentControl_FieldWeakeningVoltage = "FWMaxVoltagePercentage";
        public static string CurrentControl_FieldWeakeningCurrent = "FWMaxCurrentPercentage";
        public static string CurrentControl_IntegralAction = "FWVCtrlIntegralAction";
        public static string TorqueControl_TorqueDemmandValue = "TorqueControl_TorqueDemmandValue";
        public static string InterpolatedTorqueDemmandValue = "InterpolatedTorqueDemmandValue";
        public static string InterpolatedVeloDemmandValue = "InterpolatedVeloDemmandValue";
        /// <summary>
        /// TMaxPlus, TMaxMinus and TMax are three separate keys. The value TorqueControl_TMax is
        /// also the start of the other two, so StartsWith("TorqueControl_TMax") matches all three,
        /// while an exact comparison picks one.
        /// </summary>
        public static string TorqueControl_TMaxPlus = "TorqueControl_TMaxPlus";
        public static string TorqueControl_TMaxMinus = "TorqueControl_TMaxMinus";
        public static string TorqueControl_TMax = "TorqueControl_TMax";
        public static string CurrentControl_EffCurrent = "CurrentControl_EffCurrent";
        public static string CurrentControl_ActualTorqueGeneratingCurrent = "CurrentControl_ActualTorqueGeneratingCurrent";
        public static string TorqueControl_LimitedTorqueDemandValue = "TorqueControl_LimitedTorqueDemandValue";
        /// <summary>
        /// This value starts with TorqueControll_, so a prefix test on TorqueControl_ (with the
        /// underscore) does not include it.
        /// </summary>
        public static string TorqueControll_FilteredTorqueDemandValue = "TorqueControll_FilteredTorqueDemandValue";
        public static string WeightCounterbalance = "WeightCounterbalance";
        public static string FrictionFeedForward = "FrictionFeedForward";
        public static string CoggingCompensationFeedForward = "CoggingCompensationFeedForward";
        public const string MotorFeedbackFilter = "MotorFeedbackFilter";

        /// <summary>
        /// Each _n field in this block holds its name without the _n, so Filter_Type_n holds
        /// Filter_Type. Filter is also the start of every other value here, so StartsWith("Filter")
        /// can't tell the base key from the rest.
        /// </summary>
        public static string Filter_n = "Filter";
        public static string Filter_Type_n = "Filter_Type";
        public static string Filter_LowPassFrequency_n = "Filter_LowPassFrequency";
        public static string Filter_LowPassDamping_n = "Filter_LowPassDamping";
        public static string Filter_HighPassFrequency_n = "Filter_HighPassFrequency";
        public static string Filter_HighPassDamping_n = "Filter_HighPassDamping";

        /// <summary>
        /// Resonance_n holds Resonance and Antiresonance_n holds Antiresonance. An ordinal
        /// Contains("Resonance") matches only the first, because the second has a lowercase r.
        /// </summary>
        public static string Resonance_n = "Resonance";
        public static string Antiresonance_n = "Antiresonance";

        public const string Feedback1_RelativePosResolutionOfFbPerRotation = "Feedback1_RelativePosResolutionOfFbPerRotation";
        public const string Feedback2_RelativePosResolutionOfFbPerRotation = "Feedback2_RelativePosResolutionOfFbPerRotation";
        public const string Feedback1_ElectronicNameplateConnector = "Feedback1_ElectronicNameplateConnector";
        public const string Feedback1_ReferenceSignalSource = "Feedback1_ReferenceSignalSource";
        public const string Feedback1_ReferenceThresholdVoltage = "Feedback1_ReferenceThresholdVoltage";
        public const string Feedback2_ReferenceSignalSource = "Feedback2_ReferenceSignalSource";
        public const string Feedback2_ReferenceThresholdVoltage = "Feedback2_ReferenceThresholdVoltage";
        public const string Feedback1_SingleTurnBits = "Feedback1_SingleTurnBits";
        public const string Feedback1_MutiTurnBits = "Feedback1_MutiTurnBits";

        public const string VelocityControl_Kp_VoltageMode = "VelocityControl_Kp_VoltageMode";
        public const string VelocityControl_Tn_VoltageMode = "VelocityControl_Tn_VoltageMode";

        // Safety function
        public static string SafetyFunction_Type = "SafetyFunction";
        public static string SafetyFunction_SS1DelayTime = "SafetyFunction_SS1DelayTime";
        public static string SafetyFunction_SS2DelayTime = "SafetyFunction_SS2DelayTime";

        public static string SafetyFunction_SOSPositivePositionZeroWindow = "SafetyFunction_SOSPositivePositionZeroWindow";
        public static string SafetyFunction_SOSNegativePositionZeroWindow = "SafetyFunction_SOSNegativePositionZeroWindow";

        public static string SafetyFunction_SLSMaximumValue = "SafetyFunction_SLSMaximumValue";
        public static string SafetyFunction_SLSMinimumValue = "SafetyFunction_SLSMinimumValue";

        public static string SafetyFunction_SSMMaximumValue = "SafetyFunction_SSMMaximumValue";
        public static string SafetyFunction_SSMMinimumValue = "SafetyFunction_SSMMinimumValue";

        public static string SafetyFunction_SSRMinimumValue = "SafetyFunction_SSRMinimumValue";
        public static string SafetyFunction_SSRMaximumValue = "SafetyFunction_SSRMaximumValue";

        public static string SafetyFunction_SLPSingleturnPosUL = "SafetyFunction_SLPSingleturnPosUL";
        public static string SafetyFunction_SLPSingleturnPosLL = "SafetyFunction_SLPSingleturnPosLL";
        public static string SafetyFunction_SLPMultiturnPosUL = "SafetyFunction_SLPMultiturnPosUL";
        public static string SafetyFunction_SLPMultiturnPosLL = "SafetyFunction_SLPMultiturnPosLL";

        /// <summary>
        /// ErrorReaction is a prefix of ErrorReactionDelayTime. Only an exact comparison tells the
        /// two keys apart.
        /// </summary>
        public static string ErrorReaction = "ErrorReaction";
        public static string ErrorMode = "ErrorMode";
        public static string ErrorReactionDelayTime = "ErrorReactionDelayTime";
        public static string EmergencyStopDeceleration = "EmergencyStopDeceleration";
        public static string EmergencyStopJerk = "EmergencyStopJerk";
        public static string DriveHaltDeceleration = "DriveHaltDeceleration";
        public static string DriveHaltJerk = "DriveHaltJerk";

        //模数
        public static string Modulo_IsOn = "Modulo_IsOn";
        /// <summary>
        /// Modulo_Reminder_Num and Modulo_Reminder_Denom form another suffix pair, linked by name
        /// only.
        /// </summary>
        public static string Modulo_DataStorage = "Modulo_DataStorage";
        public static string Modulo_Value = "Modulo_Value";
        public static string Modulo_MinPositionRange = "Modulo_MinPositionRange";
        public static string Modulo_MaxPositionRange = "Modulo_MaxPositionRange";
        public static string Modulo_Reminder_Num = "Modulo_Reminder_Num";
        public static string Modulo_Reminder_Denom = "Modulo_Reminder_Denom";
        public static string Modulo_ScheduleSave = "Modulo_ScheduleSave";//在下次卸下电源的时候来记录模数余数

        //位置偏移
        public static string PositionOffset_MemorySource_n = "PositionOffset_MemorySource";
        public static string PositionOffset_Storage_Online_n = "PositionOffset_Storage_Online";
        public static string PositionOffset_Value_Online_n = "PositionOffset_Value_Online";
        public static string PositionOffset_NewStorage_n = "PositionOffset_NewStorage";
        public static string PositionOffset_NewValue_n = "PositionOffset_NewValue";
        public static string PositionOffset_Delta_n = "PositionOffset_Dleta";
        public static string PositionOffset_IgnoreOncePositionOffsetControl = "PositionOffset_IgnoreOncePositionOffsetControl";
        public static string PositionOffset_Enc_MemoryCommand_n = "PositionOffset_Enc_MemoryCommand";
        public static string PositionOffset_Enc_NewValue_n= "PositionOffset_Enc_NewValue";

        //探针
        public static string ProbeUnit_Enable_n = "ProbeUnit_Enable";
        /// <summary>
        /// The _n probe fields hold values without the suffix. ProbeUnit_CtrlWord,
        /// ProbeUnit_StatusWord and the ProbeUnit_Logic keys have no suffix in either name or
        /// value.
        /// </summary>
        public static string ProbeUnit_Start_Command_n = "ProbeUnit_Start_Command";
        public static string ProbeUnit_CtrlWord = "ProbeUnit_CtrlWord";
        public static string ProbeUnit_StatusWord = "ProbeUnit_StatusWord";

        public static string ProbeUnit_Logic = "ProbeUnit_Logic";
        public static string ProbeUnit_Logic_OutputNeg = "ProbeUnit_Logic_OutputNeg";
        /// <summary>
        /// In probe keys, _Online sits in the middle of the value rather than at its end as in the
        /// supply and brake keys. A test for a trailing _Online does not catch these.
        /// </summary>
        public static string ProbeUnit_Logic_Online_OutputNeg = "ProbeUnit_Logic_Online_OutputNeg";
        public static string ProbeUnit_Logic_Online_Output = "ProbeUnit_Logic_Online_Output";

        public static string ProbeUnit_Source_n = "ProbeUnit_Source";
        public static string ProbeUnit_Source_OutputNeg_n = "ProbeUnit_Source_OutputNeg";
        public static string ProbeUnit_Source_Online_Output_n = "ProbeUnit_Source_Online_Output";

        public static string ProbeUnit_EnablePositiveEdge_n = "ProbeUnit_EnablePositiveEdge";
        public static string ProbeUnit_EnableNegativeEdge_n = "ProbeUnit_EnableNegativeEdge";

        public static string ProbeUnit_ProbeMode_n = "ProbeUnit_ProbeMode";
        public static string ProbeUnit_ActivationMode_n = "ProbeUnit_ActivationMode";

        /// <summary>
        /// Edge keys come in Positive/Negative pairs for time stamp, counter and value. Each pair
        /// differs only in that word.
        /// </summary>
        public static string ProbeUnit_PositiveEdge_TimeStamp_n = "ProbeUnit_PositiveEdge_TimeStamp";
        public static string ProbeUnit_NegativeEdge_TimeStamp_n = "ProbeUnit_NegativeEdge_TimeStamp";

        public static string ProbeUnit_PositiveEdge_Counter_n = "ProbeUnit_PositiveEdge_Counter";
        public static string ProbeUnit_NegativeEdge_Counter_n = "ProbeUnit_NegativeEdge_Counter";

        public static string ProbeUnit_ValueSource_n = "ProbeUnit_ValueSource";
        public static string ProbeUnit_PositiveEdge_Value_n = "ProbeUnit_PositiveEdge_Value";
        public static string ProbeUnit_NegativeEdge_Value_n = "ProbeUnit_NegativeEdge_Value";

        //数字输入输出
        public static string Force_DigitalIO_n = "Force_DigitalIO";
        //硬件使能
        public static string HardwareEnable_Configuration = "HardwareEnable_Configuration";
        /// <summary>
        /// HardwareEnable keys carry no _n, while the limit switch fields below do, and their
        /// values again omit it.
        /// </summary>
        public static string HardwareEnable_InputNumber = "HardwareEnable_InputNumber";
        public static string HardwareEnable_DisableReaction = "HardwareEnable_DisableReaction";
        //限位开关
        public static string LimitSwitch_Configuration_n = "LimitSwitch_Configuration";
        public static string LimitSwitch_InputNumber_n = "LimitSwitch_InputNumber";
        public static string LimitSwitch_Reaction_n = "LimitSwitch_Reaction";
        //编码器参数
        public static string BLDC_Enc_Type = "BLDC_Enc_Type";
        /// <summary>
        /// BLDC_Enc_ and Stepper_Enc_ keys share tails for type, direction, repeat find commutation
        /// and position resolution. They are separate strings, so the two motor kinds never share
        /// an encoder key.
        /// </summary>
        public static string BLDC_Enc_Direction = "BLDC_Enc_Direction";
        public static string BLDC_Enc_RepeatFindCommutation = "BLDC_Enc_RepeatFindCommutation";
        public static string BLDC_Enc_EnableCInput = "BLDC_Enc_EnableCInput";

        //VF controller
        public static string VfControl_BoostVoltage = "VfControl_BoostVoltage";

        public static string VfControl_NominalVoltage = "VfControl_NominalVoltage";
        public static string VfControl_NominalFrequency = "VfControl_NominalFrequency";

        //ASM DC break
        public static string DCbreak_ASM_AvailiableFor = "DCbreak_ASM_AvailiableFor";
        public static string DCbreak_ASM_CommandMode = "DCbreak_ASM_CommandMode";
        public static string DCbreak_ASM_CurrentLevel = "DCbreak_ASM_CurrentLevel";

        //ASM 调整
        public static string ASM_EnableSlipCompensation = "ASM_EnableSlipCompensation";
        public static string ASM_SlipCompensationFactor = "ASM_SlipCompensationFactor";
        
        /// <summary>
        /// Acceleration control and stall protection control each have an enable key plus Kp, Tn
        /// and TorqueLimit keys with the same tails. The two blocks differ only in the middle word.
        /// </summary>
        public static string ASM_EnableAccelerationControl = "ASM_EnableAccelerationControl";
        public static string ASM_AccelerationControl_Kp = "ASM_AccelerationControl_Kp";
        public static string ASM_AccelerationControl_Tn = "ASM_AccelerationControl_Tn";
        public static string ASM_AccelerationControl_TorqueLimit = "ASM_AccelerationControl_TorqueLimit";

        public static string ASM_EnableStallProtectionControl = "ASM_EnableStallProtectionControl";
        public static string ASM_StallProtectionControl_Kp = "ASM_StallProtectionControl_Kp";
        public static string ASM_StallProtectionControl_Tn = "ASM_StallProtectionControl_Tn";
        public static string ASM_StallProtectionControl_TorqueLimit = "ASM_StallProtectionControl_TorqueLimit";

        //BLDC控制
        public static string BLDC_CommutationType = "BLDC_CommutationType";

        /// <summary>
        /// These keys continue the BLDC_Enc_ group declared above. The BLDC_HALL_ keys below repeat
        /// the Voltage and EnablePowerSupply tails under their own prefix.
        /// </summary>
        public static string BLDC_Enc_PosResolution = "BLDC_Enc_PosResolution";
        public static string BLDC_Enc_Voltage = "BLDC_Enc_Voltage";
        public static string BLDC_Enc_EnablePowerSupply = "BLDC_Enc_EnablePowerSupply";
        
        
        public static string BLDC_HALL_Voltage = "BLDC_HALL_Voltage";
        public static string BLDC_HALL_EnablePowerSupply = "BLDC_HALL_EnablePowerSupply";
        public static string BLDC_HALL_Phasing = "BLDC_HALL_Phasing";
        public static string BLDC_HALL_CommutationAdjust = "BLDC_HALL_CommutationAdjust";

        //Fan 风扇

        public static string FanZB8610_Behaviour = "FanZB8610_Behaviour";

        public static string Fan_SwitchOnLevel = "Fan_SwitchOnLevel";
        public static string Fan_SwitchOnTemperature = "Fan_SwitchOnTemperature";

        //Stepper 通用
        public static string Stepper_Speedrange = "Stepper_Speedrange";
        public static string Stepper_FullSteps = "Stepper_FullSteps";
        
        //Stepper 调校只读
        public static string Stepper_CommutationType = "Stepper_CommutationType";

        //步进电机编码器
        public static string Stepper_Enc_Type = "Stepper_Enc_Type";

        /// <summary>
        /// Stepper encoder keys mirror the BLDC_Enc_ names, except for the EnableCInput, Voltage
        /// and EnablePowerSupply tails, which have no stepper key.
        /// </summary>
        public static string Stepper_Enc_PosResolution = "Stepper_Enc_PosResolution";
        public static string Stepper_Enc_RepeatFindCommutation = "Stepper_Enc_RepeatFindCommutation";
        public static string Stepper_Enc_Direction = "Stepper_Enc_Direction";
        
        //参数组
        public static readonly string ParameterSetConfiguration = "ParameterSetConfiguration";
        
        /// <summary>
        /// These two static readonly fields are read at run time like the plain static ones.
        /// Ordinary code can't assign them after the class initializes, so their text stays fixed.
        /// </summary>
        public static readonly string AutotuningTorqueOffsetRemote = "AutotuningTorqueOffsetRemote";

        /// <summary>
        /// This is a plain public static field like the other non-const, non-readonly keys. Code in
        /// any assembly can assign it a new string, and every later lookup through the field then
        /// uses the new text.
        /// </summary>
        public static string AdvancedTuningCommand = "AdvancedTuningCommand";
    }
}
