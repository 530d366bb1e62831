namespace CalreTra.TcDriveBase
{
    using System;
    using System.CodeDom.Compiler;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Resources;
    using System.Xml;
    using System.Xml.Schema;
    using System.Xml.Serialization;


    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.FlagsAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public enum MotorAddBrakeDefinition {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("1: No Brake")]
        Item1NoBrake = 1,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("2: Holding Brake")]
        Item2HoldingBrake = 2,
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public enum MotorAddCoolingDefinition {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("0: Surface Cooling")]
        Item0SurfaceCooling,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("1: Fan Cooling")]
        Item1FanCooling,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("2: Water Cooling")]
        Item2WaterCooling,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public enum HygienicDesignDefinition {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("0: no hygienic design")]
        Item0nohygienicdesign,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("1: Hygienic design stainless steel")]
        Item1Hygienicdesignstainlesssteel,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("2: Hygienic design anodised aluminium")]
        Item2Hygienicdesignanodisedaluminium,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public enum TypeOfConstructionType {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("0:Undefined")]
        Item0Undefined,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("1:Optical")]
        Item1Optical,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("2:Magnetic")]
        Item2Magnetic,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("3:Capacitive")]
        Item3Capacitive,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("4:Inductive")]
        Item4Inductive,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("5:Resolver")]
        Item5Resolver,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public enum KindType {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("0:Rotatory")]
        Item0Rotatory,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("1:Linear")]
        Item1Linear,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public enum FeedbackPowerSupplyType {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("0:No voltage")]
        Item0Novoltage,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("1:11 V without sense")]
        Item111Vwithoutsense,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("2:5 V with sense")]
        Item25Vwithsense,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("3:5 V without sense")]
        Item35Vwithoutsense,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("4:3.5 V ~ 14 V")]
        Item435V14V,
        // Names of the drive manager's pages that no member above stands for.
        UNKNOWN,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public enum RelativePositionInterfaceType {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("0:No interface")]
        Item0Nointerface,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("1:Sine cosine 1Vpp")]
        Item1Sinecosine1Vpp,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("2:Incremental TTL 5V")]
        Item2IncrementalTTL5V,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("6:Incremental HTL")]
        Item6IncrementalHTL = 6,
        // Names of the drive manager's pages that no member above stands for.
        ConstantFrequency = 1006,
        PowerStageEncoder = 1007,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public enum FeedbackDataLayoutType {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("0:Msb first left aligned multiposition-singleposition-status-crc-mcd")]
        Item0Msbfirstleftalignedmultipositionsinglepositionstatuscrcmcd,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("1:Msb first right aligned multiposition-singleposition-stauts-crc")]
        Item1Msbfirstrightalignedmultipositionsinglepositionstautscrc,
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.w3.org/2000/09/xmldsig#", IncludeInSchema=false)]
    public enum ItemsChoiceType2 {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("##any:")]
        Item,
        
        /// <remarks/>
        KeyName,
        
        /// <remarks/>
        KeyValue,
        
        /// <remarks/>
        MgmtData,
        
        /// <remarks/>
        PGPData,
        
        /// <remarks/>
        RetrievalMethod,
        
        /// <remarks/>
        SPKIData,
        
        /// <remarks/>
        X509Data,
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    public enum FeedbackDataNameType {
        
        /// <remarks/>
        AbsolutePositionData_FeedbackId,
        
        /// <remarks/>
        AbsolutePositionData_LinearResolution_Numerator,
        
        /// <remarks/>
        AbsolutePositionData_LinearResolution_Denominator,
        
        /// <remarks/>
        AbsolutePositionData_MaxPositionCalculationTime,
        
        /// <remarks/>
        AbsolutePositionData_NumberOfClockCyclesForMultiPos,
        
        /// <remarks/>
        AbsolutePositionData_NumberOfClockCyclesForSinglePos,
        
        /// <remarks/>
        AbsolutePositionData_OEM_BankNumber,
        
        /// <remarks/>
        AbsolutePositionData_OEM_ByteLength,
        
        /// <remarks/>
        AbsolutePositionData_OEM_StartAddress,
        
        /// <remarks/>
        AbsolutePositionData_RegisterMode_MaxClockSpeed,
        
        /// <remarks/>
        AbsolutePositionData_RegisterMode_MaxWriteTime,
        
        /// <remarks/>
        AbsolutePositionData_RegisterMode_TimeOut,
        
        /// <remarks/>
        AbsolutePositionData_ResolutionMultiPos,
        
        /// <remarks/>
        AbsolutePositionData_ResolutionSinglePos,
        
        /// <remarks/>
        AbsolutePositionData_Resolver_ExcitationFrequency,
        
        /// <remarks/>
        AbsolutePositionData_Resolver_NumberOfPoles,
        
        /// <remarks/>
        AbsolutePositionData_Resolver_PhaseShift,
        
        /// <remarks/>
        AbsolutePositionData_Resolver_TransformationRatio,
        
        /// <remarks/>
        AbsolutePositionData_SensorMode_DataLayout,
        
        /// <remarks/>
        AbsolutePositionData_SensorMode_CrcPolynomial,
        
        /// <remarks/>
        AbsolutePositionData_SensorMode_InvertedCrc,
        
        /// <remarks/>
        AbsolutePositionData_SensorMode_MaxClockSpeed,
        
        /// <remarks/>
        AbsolutePositionData_SensorMode_NumberOfCrcBits,
        
        /// <remarks/>
        AbsolutePositionData_SensorMode_NumberOfStatusBits,
        
        /// <remarks/>
        AbsolutePositionData_SensorMode_TimeOutTime,
        
        /// <remarks/>
        AbsolutePositionData_SensorMode_MaxCalculationTime,
        
        /// <remarks/>
        AbsolutePositionInterface,
        
        /// <remarks/>
        Kind,
        
        /// <remarks/>
        MaxContinousOperationSpeed,
        
        /// <remarks/>
        MaxTemperature,
        
        /// <remarks/>
        PowerManagement_DelayTimeAfterPowerUp,
        
        /// <remarks/>
        PowerManagement_PowerSupply,
        
        /// <remarks/>
        ReferenceIndex,
        
        /// <remarks/>
        RelativePositionInterface,
        
        /// <remarks/>
        RelativePositonData_LengthPerSignalPeriod,
        
        /// <remarks/>
        RelativePositonData_ResolutionPerRotation,
        
        /// <remarks/>
        Vendor,
        
        /// <remarks/>
        OrderCode,

        /// <remarks/>
        TypeOfConstruction,
        // Objects of the drives' feedback settings that the drive manager maps and no name above stands for.
        ParamDSParaUnsignedMfrSpecAd, ParamDSParaUnsignedMfrSpecAd_hr, ParamDSParaPositionEncoder_0, ParaEncPosEncoResoGeber_FeedbAbsolutePositionType,
        ParaEncPosEncoResoGeber_FeedbAbsPosInfoBits, ParaEncPosEncoSingleTurnPolling, ParaEncPosEncoMultiTurnPolling, ParaPosEncoProtWord,
        ParaSSICode, ParaInductosynProperty, ABS_LENGTH, GearRatio,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    public enum DataSheetDataUnitType {
        
        /// <remarks/>
        none,
        
        /// <remarks/>
        metre,
        
        /// <remarks/>
        kilogram,
        
        /// <remarks/>
        second,
        
        /// <remarks/>
        ampere,
        
        /// <remarks/>
        kelvin,
        
        /// <remarks/>
        mole,
        
        /// <remarks/>
        candela,
        
        /// <remarks/>
        radian = 16,
        
        /// <remarks/>
        steradin,
        
        /// <remarks/>
        hertz = 32,
        
        /// <remarks/>
        newton,
        
        /// <remarks/>
        pascal,
        
        /// <remarks/>
        joule,
        
        /// <remarks/>
        watt,
        
        /// <remarks/>
        coulomb,
        
        /// <remarks/>
        volt,

        /// <remarks/>
        farad,
        
        /// <remarks/>
        ohm,
        
        /// <remarks/>
        siemens,
        
        /// <remarks/>
        weber,
        
        /// <remarks/>
        tesla,
        
        /// <remarks/>
        henry,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("degree Celsius")]
        degreeCelsius,
        
        /// <remarks/>
        lumen,
        
        /// <remarks/>
        lux,
        
        /// <remarks/>
        becquerel,
        
        /// <remarks/>
        gray,
        
        /// <remarks/>
        sievent,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("grade (angle)")]
        gradeangle = 64,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("degree (angle)")]
        degreeangle,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("minute (angle)")]
        minuteangle,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("second (angle)")]
        secondangle,
        
        /// <remarks/>
        litre,
        
        /// <remarks/>
        are,
        
        /// <remarks/>
        hectare,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("minute (time)")]
        minutetime,
        
        /// <remarks/>
        hour,
        
        /// <remarks/>
        day,
        
        /// <remarks/>
        year,
        
        /// <remarks/>
        gram,
        
        /// <remarks/>
        tonne,
        
        /// <remarks/>
        bar = 78,
        
        /// <remarks/>
        poise,
        
        /// <remarks/>
        stokes,
        
        /// <remarks/>
        electronvolt,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("automic mass unit")]
        automicmassunit,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("astronomic unit")]
        astronomicunit,
        
        /// <remarks/>
        parsec,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("meter per square second")]
        meterpersquaresecond,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("newton metre")]
        newtonmetre,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("square second")]
        squaresecond,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("square metre")]
        squaremetre,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("cubic metre")]
        cubicmetre,

        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("dynamic viscosity")]
        dynamicviscosity,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("specific heat capacity")]
        specificheatcapacity,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("thermal conductivity")]
        thermalconductivity,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("molar heat capacity")]
        molarheatcapacity,
        
        /// <remarks/>
        radiance,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("cubic second")]
        cubicsecond = 160,
        
        /// <remarks/>
        revolution = 170,
        
        /// <remarks/>
        increment,
        
        /// <remarks/>
        step = 172,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("moment of inertia")]
        momentofinertia = 224,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("revolutions/minute (rpm)")]
        revolutionsminuterpm,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("angular velocity")]
        angularvelocity,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("velocity metre/second")]
        velocitymetresecond,
        
        /// <remarks/>
        ratio,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    public enum DataNameType {
        
        /// <remarks/>
        Vendor,
        
        /// <remarks/>
        SerialNr,
        
        /// <remarks/>
        OrderCode,
        
        /// <remarks/>
        ElecType,
        
        /// <remarks/>
        ConstrType,
        
        /// <remarks/>
        Version,
        
        /// <remarks/>
        CPA,
        
        /// <remarks/>
        FbType,
        
        /// <remarks/>
        PolePairs,
        
        /// <remarks/>
        I0rms,
        
        /// <remarks/>
        Inrms,
        
        /// <remarks/>
        Iprms,
        
        /// <remarks/>
        Unrms,
        
        /// <remarks/>
        Umaxrms,
        
        /// <remarks/>
        dudtMax,
        
        /// <remarks/>
        Mpeak,
        
        /// <remarks/>
        kT,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("M(i)")]
        Mi,
        
        /// <remarks/>
        kErms,
        
        /// <remarks/>
        R,
        
        /// <remarks/>
        Ld,
        
        /// <remarks/>
        Lq,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("Lq(i)")]
        Lqi,
        
        /// <remarks/>
        Timax,
        
        /// <remarks/>
        Nmax,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("Nn(Unrms)")]
        NnUnrms,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("Mn(Unrms)")]
        MnUnrms,
        
        /// <remarks/>
        J,
        
        /// <remarks/>
        JMotor,
        
        /// <remarks/>
        JBrake,
        
        /// <remarks/>
        BrakeType,
        
        /// <remarks/>
        UBrakeMin,
        
        /// <remarks/>
        UBrakeMax,
        
        /// <remarks/>
        IBrakeMin,
        
        /// <remarks/>
        MBrake,
        
        /// <remarks/>
        TBrakeOn,
        
        /// <remarks/>
        TBrakeOff,
        
        /// <remarks/>
        IBrakeRed,
        
        /// <remarks/>
        UBrakeRed,
        
        /// <remarks/>
        TBrakeRed,
        
        /// <remarks/>
        MechComOffs,
        
        /// <remarks/>
        TMotorWarn,
        
        /// <remarks/>
        TMotorLimit,
        
        /// <remarks/>
        Ti2t,
        
        /// <remarks/>
        Mtc,
        
        /// <remarks/>
        TempSensorId,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("TempSensorR(T)")]
        TempSensorRT,
        
        /// <remarks/>
        TempSensorType,
        
        /// <remarks/>
        TempSensorCon,
        
        /// <remarks/>
        FbCon,
        
        /// <remarks/>
        NamePlate,
        
        /// <remarks/>
        FbCommutationMode,
        
        /// <remarks/>
        Fpeak,
        
        /// <remarks/>
        Fa,
        
        /// <remarks/>
        kF,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("F(i)")]
        Fi,
        
        /// <remarks/>
        Vmax,
        
        /// <remarks/>
        CoilMass,
        
        /// <remarks/>
        kEMF,
        
        /// <remarks/>
        PolePairDist,
        
        /// <remarks/>
        ASMConType,
        
        /// <remarks/>
        ASMCosFi,
        
        /// <remarks/>
        ASMPnrms,
        
        /// <remarks/>
        ASMUnrms,
        
        /// <remarks/>
        ASMInrms,
        
        /// <remarks/>
        ASMNnrms,
        
        /// <remarks/>
        ASMFRQnrms,
        
        /// <remarks/>
        SteppsPerRot,
        
        /// <remarks/>
        M0,
        
        /// <remarks/>
        Mpullout,
        
        /// <remarks/>
        ThreadLead,
        
        /// <remarks/>
        MinPosLin,
        
        /// <remarks/>
        MaxPosLin,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("Vn(Unrms)")]
        VnUnrms,
        
        /// <remarks/>
        PvFE,
        
        /// <remarks/>
        EncPosOff,
        
        /// <remarks/>
        MechEff,
        
        // Names that the motor model gives default units for; the schema has no other name for them.
        EddyCurrLossCoefficient,
        ElectricalTimeConstant,
        IonEliminatorCurrentV4,
        IronlossCoefficient,
        MainVoltageUNruleV4,
        MasterDataV4,
        MaxAllowableRotEnergy,
        MechanicalTimeConstant,
        MotorResistance20v4,
        NominalMainVoltageCurveRMS,
        NominalMainVoltageCurveSpek,
        NominalTorque,
        StallCurrentLinearV4,
        TemperaturCoefficienCopper,
        Tolerance,
        // Names of the drive manager's data-sheet mappings (CoE/SoE objects), its electronic
        // nameplate items and its older configurations that no name above stands for.
        Acceleration, Amplification_factor_N, ApCCategoryMaxCurrent, AsyncRotorMomentOfInertia, AsyncTorqueConstant,
        AxisM_JLS, AxisM_MtrFluxConst, AxisM_MtrMaxCoil_1_0_a, AxisM_MtrNomCoil_1_0_a, AxisM_MtrNomFieldVoltage,
        AxisM_MtrPh2InvParPlInd, AxisM_MtrPolePitch, AxisM_MtrTemperatureMode, BrakeCurrent, BrakeFiringAngle,
        BrakeIDynamic, BrakeIH, BrakeIN, BrakeIStatic, BrakeResistance, BrakeState, BrakeTokenAvailable,
        BrakeVoltage, CEDEGRESIST, CEJEXT, CTRL_FACTOR_ENC, CTRL_FACTOR_GEAR, CoilMaximumCurrent,
        CompCon_MaxAcceleration, CompCon_MecMechPerformance, CompCon_PeakPower, CompCon_STO, CompCon_Weight,
        CompInterFace_EncSignalType, CompInterFace_EncType, CompInterFace_EncafetyType, CompMotFB_GearBoxType,
        CompMotFB_GearRatio, CompMotFB_SensorResolution, CompMotFB_SensorType, CompMotMain_MagnFluxDensity,
        CompMotMain_PoleNumber, CompName, ControlFirmwareRevision, ControlType, CoolingTemperatureMax, Ctrlmode,
        Current, CurrentControllerTn, CurrentController_Tn, CurrentController_n, DRVVELOMAXIDC, DRVVELOMAXIQC,
        DataSetId, DateOfManufacturing, Deceleration, DriveCoolingSystem, DriveImax, DriveImaxRedTime,
        DriveManufacturer, DriveName, DriveRefereceMotorTorque, DriveStallCurrent, DriveType, Embergency, Feedback,
        Feedback2, Feedback2Kind, Feedback2Type, FeedbackKind, ForceNominal, GainQuantityExchange,
        HighestOperatingVelocity, IOverI0, IndMachineTempSensor, IndTempExtern, IndTempIntegration, KLSPEICHER,
        LastModificationDate, LastServiceDate, ListerOrderNumberBuildingBrick, LocationOfSensorSystem, Luft,
        MOT_NR_GEAR_INERT, MOT_NR_POLE, Maccodetype, MainCurrent1IdependMFCorve, MainCurrentIdependMFCorve,
        MamplifierMotorTemperatureSource, ManufacturerSpecificInformation, MaxCurrentPeak,
        MaximalAngularAcceleration, MaximalAxialMotorLoad, MaximalMotorMoment, MaximalTorsionalMotorLoad,
        MaximumAmpElectricalRotary, MaximumDCbusVoltages, MaximumFrequencyLimit, MaximumLeQ,
        MaximumLimitOfFieldWeakening, MaximumModTorque, MaximumPhaseCurrent, MaximumRadialMotorLoad,
        MaximumSpeedControllerUpperLimit, MaximumVelocity, MdriveCFB_source_typeType, MinimumControllerInd,
        MinimumFrequencyLimit, Mlin_offsetType, MotorConnectType, MotorEncoderCommutation, MotorIdent,
        MotorInductionCoefficient, MotorModel, MotorRmsCurrentAtSyncmotorVoltage, MotorTempSensor,
        MotorTorqueAtSyncmotorVoltage, MotorbrakeBit, Mrev_maxType, OffLoadForceCurve, ParaBrakeClosingDelayExtChk,
        ParaBrakeClosingDelayOperEnOff, ParaMasterTorqueTol, ParaMotorTemperatureMode, PhaseCurrent, Position, Power,
        PowerFactorMin, PowerRatingType, PrincipleRotorType, ProductLine, ProductType, ProtectionClassType,
        QBrakeMotor, RatedAirGapFlux, RatedPower, RatedPowerUnitCurrent, RatedPrimaryInputFrequency,
        RatedSlipFrequencyAtFullLoad, ReleasingMaximumSpeed, RequiredPower, Resolution, RotorTorqueConstant,
        SP_ELECTRONIC_DATA_SHEET_TYPE, SignafromSourceBrakeReleasing, SincOffset, Speed, Speed2Rated, TempSensor,
        TempSensorCharacteristic, TemperaturDetectionMode, TemperatureSensorCount, ThermalClassType,
        TimeConstantI2tParameter, Torque, Type, VelocityMaxProfile, Weight, Win32_InArchivProductLine,
        Win32_MotorBrakeConfigured, cMOTOR_CURRENT_REDUCTION, tempSensorRTCompatible, RmsPointsCurrent, RmsPointsTorque,
        // Names of the drive manager's pages that no member above stands for.
        RatedTorqueFieldWeak,
        SpeedAtConstantPower,
        PeakCurrentPerUnit,
        RatedDcLinkVoltage,
        PoleCount,
        PoleNumber,
        FeedBackResulation1,
        FeedBackResulation2,
        UpperLimitTemperatureContact,
        LowerLimitTemperatureContact,
        IdCurveMaximumField,
        IqCurveMaximumField,
        FeedbackMotorPhaseSeq,
        FeedbackControl,
        AC_Motor_Construction_Phases,
        AC_Motor_Name,
        St_Count_Sensor_MFiOption,
        Max_Feedbk_Repetition_Freq,
        AL_Temp_sensor,
        AL_Temp_sensor_type,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    public enum DataTypeType {
        
        /// <remarks/>
        boolean = 1,
        
        /// <remarks/>
        character = 10,
        
        /// <remarks/>
        int8 = 2,
        
        /// <remarks/>
        int16 = 3,
        
        /// <remarks/>
        int32 = 4,
        
        /// <remarks/>
        uint8 = 5,
        
        /// <remarks/>
        uint16 = 6,
        
        /// <remarks/>
        uint32 = 7,
        
        /// <remarks/>
        real32 = 8,
        
        /// <remarks/>
        visibleString = 9,
        
        /// <remarks/>
        real64 = 17,
        
        /// <remarks/>
        int64 = 21,
        
        /// <remarks/>
        uint64 = 28,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("boolean[]")]
        boolean1 = 64,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("character[]")]
        character1 = 74,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("int8[]")]
        int81 = 65,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("int16[]")]
        int161 = 66,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("int32[]")]
        int321 = 67,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("uint8[]")]
        uint81 = 68,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("uint16[]")]
        uint161 = 69,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("uint32[]")]
        uint321 = 70,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("real32[]")]
        real321 = 71,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("real64[]")]
        real641 = 73,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("int64[]")]
        int641 = 77,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("uint64[]")]
        uint641 = 82,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("visibleString[]")]
        visibleString1 = 96,
        // Types of the drive manager's electronic nameplate and data sheets that no code above stands for.
        ENUM = 97, PTR = 98, PARAMETER_DATATYPE_UNICODE16 = 99, PARAMETER_DATATYPE_UNICODE32 = 100, PARAMETER_DATATYPE_DT = 101,
        PARAMETER_DATATYPE_TIME = 102, PARAMETER_DATATYPE_BIT128 = 103, PARAMETER_DATATYPE_DATE = 104, TwinCAT_Drive_7000 = 105,
        // Names of the drive manager's pages that no member above stands for.
        PASSWORD16 = 1105,
        REAL64_ARRAY = 1106,
        DT_ARRAY = 1107,
        UserDefined = 1108,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    public enum MotorAddendumDataNameType {
        
        /// <remarks/>
        MotorType,
        
        /// <remarks/>
        ElectricalMotorType,
        
        /// <remarks/>
        Documentation,
        
        /// <remarks/>
        ImageID,
        
        /// <remarks/>
        Price,
        
        /// <remarks/>
        MotorLength,
        
        /// <remarks/>
        MotorMass,
        
        /// <remarks/>
        StepFile,
        
        /// <remarks/>
        MeasurementSheet,
        
        /// <remarks/>
        FeatherKeyMeasurementSheet,
        
        /// <remarks/>
        BrakeOption,
        
        /// <remarks/>
        CoolingOption,
        
        /// <remarks/>
        Shaftoption,
        
        /// <remarks/>
        PossibleFeedbacks,
        
        /// <remarks/>
        HygienicDesign,
        
        /// <remarks/>
        IPclass,
        
        /// <remarks/>
        DynamicLoadRatingSpindle,
        
        /// <remarks/>
        LubricationStrokeSpindleBallScrewNut,
        
        /// <remarks/>
        NominalPointsAtStandstillForce,
        
        /// <remarks/>
        BearingDistanceAtoShaft,
        
        /// <remarks/>
        BearingDistanceAtoB,
        
        /// <remarks/>
        FlangeConstructionType,
        
        /// <remarks/>
        FlangeSideLength,
        
        /// <remarks/>
        FlangeDiameter,
        
        /// <remarks/>
        ShaftDiameter,
        
        /// <remarks/>
        ShaftLength,
        
        /// <remarks/>
        ShaftShoulderDiameter,
        
        /// <remarks/>
        SpigotRingDiameter,
        
        /// <remarks/>
        SpigotRingDepth,
        
        /// <remarks/>
        PitchCircleDiameter,
        
        /// <remarks/>
        BoreDiameter,
        
        /// <remarks/>
        DistanceShaftFlange,
        
        /// <remarks/>
        FlangeThickness,
        
        /// <remarks/>
        BearingInnerDiameter,
        
        /// <remarks/>
        BearingOuterDiameter,
        
        /// <remarks/>
        BearingThickness,
        
        /// <remarks/>
        BearingDynamicLoadRating,
        
        /// <remarks/>
        BearingStaticLoadRating,
        
        /// <remarks/>
        BearingFatigueLimitLoad,
        
        /// <remarks/>
        BearingLubricationViscosity,
        
        /// <remarks/>
        BearingLubricationViscosityTempFactor,
        
        /// <remarks/>
        BearingLubricationViscosityTempExponent,
        
        /// <remarks/>
        ShaftCompressionTensionFatigueLimit,
        
        /// <remarks/>
        ShaftBendingFatigueLimit,
        
        /// <remarks/>
        ShaftTorsionFatigueLimit,
        
        /// <remarks/>
        ShaftShearFatigueLimit,
        
        /// <remarks/>
        FlangeScrewingNrScrews,
        
        /// <remarks/>
        FlangeScrewingMetricThread,
        
        /// <remarks/>
        FlangeScrewingScrewLength,
        
        /// <remarks/>
        FlangeScrewingScrewHeadDiameter,
        
        /// <remarks/>
        FlangeScrewingPitchDiameter,
        
        /// <remarks/>
        FlangeScrewingEmoduleScrew,
        
        /// <remarks/>
        FlangeScrewingEmoduleParts,
        
        /// <remarks/>
        FlangeScrewingScrewStrength,
        
        /// <remarks/>
        FlangeScrewingClampingLength,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    public enum GearboxDataNameType {
        
        /// <remarks/>
        AdditonalDescriptionNote,
        
        /// <remarks/>
        GearboxConstructionType,
        
        /// <remarks/>
        Documentation,
        
        /// <remarks/>
        ImageID,
        
        /// <remarks/>
        MeasurementSheet,
        
        /// <remarks/>
        FeatherKeyMeasurementSheet,
        
        /// <remarks/>
        DrawingHyperlink,
        
        /// <remarks/>
        CADHyperlink,
        
        /// <remarks/>
        CADFileID,
        
        /// <remarks/>
        HygienicDesign,
        
        /// <remarks/>
        IPclass,
        
        /// <remarks/>
        Efficiency,
        
        /// <remarks/>
        NoLoadRunningTorque,
        
        /// <remarks/>
        NomOutTorque,
        
        /// <remarks/>
        MaxOutTorque,
        
        /// <remarks/>
        NrOfGearStages,
        
        /// <remarks/>
        GearRatioNumerator,
        
        /// <remarks/>
        GearRatioDenominator,
        
        /// <remarks/>
        MaxInputSpeed,
        
        /// <remarks/>
        EmergencyStopTorque,
        
        /// <remarks/>
        InertiaDriveSide,
        
        /// <remarks/>
        NomInputSpeed,
        
        /// <remarks/>
        Lifetime,
        
        /// <remarks/>
        MinTemp,
        
        /// <remarks/>
        MaxTemp,
        
        /// <remarks/>
        Backlash,
        
        /// <remarks/>
        TorsionalRigidity,
        
        /// <remarks/>
        Mass,
        
        /// <remarks/>
        OverallLength,
        
        /// <remarks/>
        MainBodyLength,
        
        /// <remarks/>
        HousingDiameter,
        
        /// <remarks/>
        FlangeConstructionType,
        
        /// <remarks/>
        FlangeSideLengthDriveSide,
        
        /// <remarks/>
        FlangeDiameterDriveSide,
        
        /// <remarks/>
        ShaftDiameterDriveSide,
        
        /// <remarks/>
        ShaftLengthDriveSide,
        
        /// <remarks/>
        CenterHoleDiameterDriveSide,
        
        /// <remarks/>
        CenterHoleDepthDriveSide,
        
        /// <remarks/>
        PitchCircleDiameterDriveSide,
        
        /// <remarks/>
        ThreadSizeDriveSide,
        
        /// <remarks/>
        ThreadDepthDriveSide,
        
        /// <remarks/>
        ShaftShoulderDiameterDriveSide,
        
        /// <remarks/>
        ShaftShoulderLengthDriveSide,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    public enum ReleaseEnumType {
        
        /// <remarks/>
        noRelease = 0,
        
        /// <remarks/>
        develop = 1,
        
        /// <remarks/>
        releaseInternal = 2,
        
        /// <remarks/>
        releaseCustomerSpecific = 4,
        
        /// <remarks/>
        release = 8,
        
        /// <remarks/>
        deprecated = 16,
        
        /// <remarks/>
        deprecatedInternal = 32,
        
        /// <remarks/>
        deprecatedCustomerSpecific = 64,
    }

    /// <remarks/>
    public interface IDataType
    {

        /// <remarks/>
        System.Collections.Generic.List<DataSheetDataUnitType> UnitSiDenominator { get; }
            
        /// <remarks/>
        DataSheetDataUnitType GetUnitSiDenominator(int idx);

        /// <remarks/>
        bool IsUnitSiDenominatorSpecified(int idx);

        /// <remarks/>
        System.Collections.Generic.List<DataSheetDataUnitType> UnitSiNumerator { get; }
            
        /// <remarks/>
        DataSheetDataUnitType GetUnitSiNumerator(int idx);

        /// <remarks/>
        bool IsUnitSiNumeratorSpecified(int idx);

        /// <remarks/>
        string Value {get; set;} 

        /// <remarks/>
        bool HasNoData {get;}

        /// <remarks/>
        IDataType DeepClone();
        
        string GetUnitString();
    }
    
    /// <remarks/>
    internal enum DataSourceEnum {
        
        /// <remarks/>
        Database,
        
        /// <remarks/>
        PeripheralsTFS,
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    public enum ProgramEnumType {
        
        /// <remarks/>
        TwinCAT_Drive_Manager,
        
        /// <remarks/>
        TwinCAT_Motion_Designer,
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    public enum FileTypeType {
        
        /// <remarks/>
        UNDEFINED = 1,
        
        /// <remarks/>
        PNG = 2,
        
        /// <remarks/>
        PDF = 4,
        
        /// <remarks/>
        STEP = 8,

        /// <remarks/>
        ZIP = 16,

        /// <remarks/>
        SVG = 32,
        
        /// <remarks/>
        XAML = 64,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    public enum DriveDataNameType {
        
        /// <remarks/>
        AdditionalDriveGroups,
        
        /// <remarks/>
        Documentation,
        
        /// <remarks/>
        MeasurementSheet,
        
        /// <remarks/>
        ImageID,
        
        /// <remarks/>
        ModuleTypes,
        
        /// <remarks/>
        Usage,
        
        /// <remarks/>
        Dimensions,
        
        /// <remarks/>
        CADdrawing,

        /// <remarks/>
        StepFileId,

        /// <remarks/>
        EPLANmacro,

        /// <remarks/>
        MinimalNominalDCLinkVoltage,

        /// <remarks/>
        MaximalNominalDCLinkVoltage,

        /// <remarks/>
        PowerLossConstant,

        /// <remarks/>
        InfeedMainsSupply,

        /// <remarks/>
        InfeedAllowedMinimalMainsSupplyVoltage,

        /// <remarks/>
        InfeedAllowedMaximalMainsSupplyVoltage,

        /// <remarks/>
        InfeedEfficiency,

        /// <remarks/>
        InfeedMaxDcLinkVoltage,

        /// <remarks/>
        InfeedContCurrent,

        /// <remarks/>
        InfeedPeakCurrent,

        /// <remarks/>
        InfeedPowerLoss,

        /// <remarks/>
        InfeedMaxLoadableCapacitance,

        /// <remarks/>
        Capacitance,

        /// <remarks/>
        AxisEfficiency,

        /// <remarks/>
        AxisContinuousCurrent,

        /// <remarks/>
        AxisMaxConfigContinuousCurrent,

        /// <remarks/>
        AxisPeakCurrent,

        /// <remarks/>
        AxisOverallContinuousCurrent,

        /// <remarks/>
        AxisOverallPeakCurrent,

        /// <remarks/>
        AxisSmallestCurrentAtHighestResolution,

        /// <remarks/>
        AxisNrOfChannels,

        /// <remarks/>
        AxisMotorChokeCableLength,

        /// <remarks/>
        AxisMotorMaxCableLength,

        /// <remarks/>
        AxisAllowedFeedbacks,

        /// <remarks/>
        AxisFeedbackAnalogFrequencyLimit,

        /// <remarks/>
        AxisModuleOptions,

        /// <remarks/>
        AxisPowerLoss,

        /// <remarks/>
        ChopperEfficiency,

        /// <remarks/>
        ChopperContPower,

        /// <remarks/>
        ChopperPeakPower,

        /// <remarks/>
        ChopperMinimalResistance,

        /// <remarks/>
        ChopperMinimalThresholdVoltage,

        /// <remarks/>
        ChopperMaximalThresholdVoltage,
        
        /// <remarks/>
        ChopperThresholdVoltage,
        
        /// <remarks/>
        ChopperPossibleResistanceOption,
        
        /// <remarks/>
        InternalBrakingResistance,
        
        /// <remarks/>
        RegeneratorMainsSupply,
        
        /// <remarks/>
        RegeneratorAllowedMinimalMainsSupplyVoltage,
        
        /// <remarks/>
        RegeneratorAllowedMaximalMainsSupplyVoltage,
        
        /// <remarks/>
        RegeneratorMinimalDCVoltage,
        
        /// <remarks/>
        RegeneratorMaximalDCVoltage,
        
        /// <remarks/>
        RegeneratorNominalPower,
        
        /// <remarks/>
        CouplingNrChannels,
        
        /// <remarks/>
        CouplingChannelMaxCurrent,
        
        /// <remarks/>
        GroupAllowedSupply, 
        
        /// <remarks/>
        GroupAllowedMinimalSupplyVoltage,

        /// <remarks/>
        GroupAllowedMaximalSupplyVoltage
    }

    /// <remarks/>
    public enum MainSupplyType {
        
        /// <remarks/>
        NONE = 0,
        
        /// <remarks/>
        PHASE_1_DC = 1,
        
        /// <remarks/>
        PHASE_1_AC = 2,
        
        /// <remarks/>
        PHASE_3_AC = 4,
        
        /// <remarks/>
        ALL_SUPPLY = 7,
        // Names of the drive manager's pages that no member above stands for.
        BatteryRegeneratorPS = 1007,
        HighVoltage = 1008,
        MST_Diode = 1009,
        AsynAC = 1010,
        SynAC = 1011,
        InternalU2U3 = 1012,
    }
}
