/*
 * Result codes for drive manager operations, each paired through XmlEnumAttribute with the English
 * text that XML serialization writes and reads in place of the member name. Values sit in blocks
 * by area: general 0 to 5, drive search 80 to 86 (0x50), datasets from 256 (0x100), motor from 512
 * (0x200), feedback from 768 (0x300), NC parameters from 1280 (0x500), startup list from 1536
 * (0x600), PDO entries from 1616 (0x650), power settings from 1792 (0x700) and brake devices from
 * 1872 (0x750). Only NoError is 0.
 */
namespace CalreTra.TcDriveManagerLib
{
    using System.Xml.Serialization;
    /// <summary>
    /// Every value is explicit, so reordering members keeps the codes; a new member needs an unused
    /// number inside its area's block, and its XmlEnum text is matched exactly when XML is read.
    /// </summary>
    public enum DMErrorCode
    {
        /// <summary>
        /// 无错误
        /// </summary>
        [System.Xml.Serialization.XmlEnumAttribute( "No error" )]
        NoError = ( 0 ),

        /// <summary>
        /// 驱动投产器没有就绪，请先准备twincat的PLC环境。
        /// </summary>
        [System.Xml.Serialization.XmlEnumAttribute( "Drive mananger is not ready, twincat logic may not be ready." )]
        DMNotReady = ( 1 ),

        /// <summary>
        /// 内部异常
        /// </summary>
        [System.Xml.Serialization.XmlEnumAttribute( "Internal exception." )]
        DMException = ( 2 ),

        /// <summary>
        /// 该功能还没实现
        /// </summary>
        [System.Xml.Serialization.XmlEnumAttribute( "Not implemented." )]
        DMNotImplemented = ( 3 ),

        /// <summary>
        /// 驱动器未连接，无法进行该功能。
        /// </summary>
        [System.Xml.Serialization.XmlEnumAttribute( "Drive is offline, the function can not be called." )]
        Drive_Is_Offline = ( 4 ),

        /// <summary>
        /// Last general code; 6 to 79 are unassigned, so new general codes fit there without
        /// touching other blocks.
        /// </summary>
        [System.Xml.Serialization.XmlEnumAttribute( "Channel has no linked NC axis." )]
        DMChannel_HasNoLinkedNCAxis = ( 5 ),



        /// <summary>
        /// DM 驱动环境还没准备。
        /// </summary>
        [System.Xml.Serialization.XmlEnumAttribute( "Drive logic is null." )]
        SearchDrives_DriveLogicIsNull = ( 80 ),

        /// <summary>
        /// TwinCAT工程路径为空。
        /// </summary>
        [System.Xml.Serialization.XmlEnumAttribute( "TwinCAT project path is empty." )]
        SearchDrives_TwinCATProjectpathIsEmpty = ( 81 ),

        /// <summary>
        /// 没有ETHERCAT MASTER被建立,或选中的MasterId越过范围。
        /// </summary>
        [System.Xml.Serialization.XmlEnumAttribute( "No EtherCAT Master is found or the selected Id is out of the range." )]
        SearchDrives_NoEtherCATMasterIsAssigned = ( 82 ),

        /// <summary>
        /// Only the no-master case; 82 also covers a selected master id out of range.
        /// </summary>
        [System.Xml.Serialization.XmlEnumAttribute( "No EtherCAT master is found in TwinCAT project." )]
        SearchDrives_NoEtherCATMasterIsFound = ( 83 ),

        /// <summary>
        /// Masters exist but hold no supported drive; the text ends with a space, which
        /// serialization matches exactly.
        /// </summary>
        [System.Xml.Serialization.XmlEnumAttribute( "No supported drives are found in the selected EtherCAT master in the TwinCAT project. " )]
        SearchDrives_NoSupportedDrivesAreFound = ( 84 ),

        /// <summary>
        /// Reports that a search found nothing changed, as opposed to the search failing, which is
        /// 86.
        /// </summary>
        [System.Xml.Serialization.XmlEnumAttribute( "No change is detected." )]
        SearchDrives_NoChangIsFound = ( 85 ),

        /// <summary>
        /// Generic search failure; 80 to 85 name specific causes.
        /// </summary>
        [System.Xml.Serialization.XmlEnumAttribute( "Failed to search drives." )]
        SearchDrives_Failed = ( 86 ),


        /// <summary>
        /// 通过电机类型找不到匹配的数据。
        /// </summary>
        [System.Xml.Serialization.XmlEnumAttribute( "Dataset for the scanned motor type can NOT be found in the database." )]
        Dataset_Motor_NotFound = ( 256 ),

        /// <summary>
        /// 通过扫描到的编码器数据找不到匹配的数据。
        /// </summary>
        [System.Xml.Serialization.XmlEnumAttribute( "Scanned feedback can NOT be found in the database." )]
        Dataset_Feedback_NotFound = ( 257 ),

        /// <summary>
        /// 数据库里面及没有制定参数版本的数据。
        /// </summary>
        [System.Xml.Serialization.XmlEnumAttribute( "No parameters for required dataset can be found in database." )]
        Dataset_Parameters_NotAvailable = ( 258 ),

        /// <summary>
        /// 扫描到的电机类型找不到匹配的数据。
        /// </summary>
        [System.Xml.Serialization.XmlEnumAttribute( "Failed to scan motor and feedback.It might be: No feedback is connected, or the feedback is a resolver." )]
        Motor_Scan_Failed = ( 512 ),


        /// <summary>
        /// Nameplate read error, kept apart from the broader scan failure at 512.
        /// </summary>
        [System.Xml.Serialization.XmlEnumAttribute( "Error at reading Electric Nameplate." )]
        Motor_ReadElectronicNamePlateErr = ( 513 ),

        /// <summary>
        /// Load failure; a dataset missing from the database has its own codes, 256 to 258.
        /// </summary>
        [System.Xml.Serialization.XmlEnumAttribute( "Failed to load motor." )]
        Motor_Load_Failed = ( 514 ),

        /// <summary>
        /// Motor-side suitability code; 1794 is the power-settings code for an unsuitable maximum
        /// DC link voltage.
        /// </summary>
        [System.Xml.Serialization.XmlEnumAttribute( "Current drive is Not suitable for the scanned motor type." )]
        Motor_MaxDcLinkgVoltageNotSuitable = ( 515 ),

        /// <summary>
        /// Feedback is present but carries no programmed nameplate, unlike 513 where the read
        /// itself fails.
        /// </summary>
        [System.Xml.Serialization.XmlEnumAttribute( "Feedback interface is confirmed but No nameplate is programmed." )]
        Motor_FeedbackFoundButNoMotorNamplate = ( 516 ),

        /// <summary>
        /// Motor construction type rejected by this drive; 773 is the feedback-type counterpart.
        /// </summary>
        [System.Xml.Serialization.XmlEnumAttribute( "The motor construction type is not supported with the drive." )]
        Motor_ConstructionType_NotSupported = ( 517 ),

        /// <summary>
        /// Motor model missing; 772 is the feedback counterpart.
        /// </summary>
        [System.Xml.Serialization.XmlEnumAttribute( "The motor model is not avaiable." )]
        Motor_Model_NotAvailable = ( 518 ),

        /// <summary>
        /// No motor configured; 771 is the matching feedback case.
        /// </summary>
        [System.Xml.Serialization.XmlEnumAttribute( "No motor is configured." )]
        Motor_NotConfigued = ( 519 ),

        /// <summary>
        /// Motor reset failure; 768 is the feedback counterpart.
        /// </summary>
        [System.Xml.Serialization.XmlEnumAttribute( "Failed ot reset the motor." )]
        Motor_Reset_Failed = ( 520 ),

        /// <summary>
        /// Partial success: the load worked but no linked NC axis was there to configure; compare 5
        /// and 1287.
        /// </summary>
        [System.Xml.Serialization.XmlEnumAttribute( "Succeeded to load motor but no linked NC axis to be configured." )]
        Motor_Loaded_ButNoNcAxisConfigured = ( 521 ),

        /// <summary>
        /// Partial success: the scan worked, but its feedback interface disagrees with the database
        /// record.
        /// </summary>
        [System.Xml.Serialization.XmlEnumAttribute( "Succeeded to scan motor but the feedback interface is different from that found in the database." )]
        Motor_Scanned_ButFeedbackInterfaceNotConsistentWithDatabase = ( 522 ),

        /// <summary>
        /// Scan counterpart of 521.
        /// </summary>
        [System.Xml.Serialization.XmlEnumAttribute( "Succeeded to scan motor but no linked NC axis to be configured." )]
        Motor_Scanned_ButNoNcAxisConfigured = ( 523 ),




        /// <summary>
        /// Feedback block begins at 768 (0x300); 524 to 767 are unused.
        /// </summary>
        [System.Xml.Serialization.XmlEnumAttribute( "Failed to reset the feedback." )]
        Feedback_Reset_Failed = ( 768 ),

        /// <summary>
        /// Feedback load failure, parallel to 514 for the motor.
        /// </summary>
        [System.Xml.Serialization.XmlEnumAttribute( "Failed to load the feedback." )]
        Feedback_Load_Failed = ( 769 ),

        /// <summary>
        /// Feedback-only scan failure; 512 covers the combined motor and feedback scan.
        /// </summary>
        [System.Xml.Serialization.XmlEnumAttribute( "Failed ot scan the feedback." )]
        Feedback_Scan_Failed = ( 770 ),

        /// <summary>
        /// Parallel to 519 for motors.
        /// </summary>
        [System.Xml.Serialization.XmlEnumAttribute( "No feedback is configured." )]
        Feedback_NotConfigued = ( 771 ),

        /// <summary>
        /// Parallel to 518 for motors.
        /// </summary>
        [System.Xml.Serialization.XmlEnumAttribute( "The feedback model is not available." )]
        Feedback_Model_NotAvailable = 772,

        /// <summary>
        /// Unsupported feedback type; 517 is the motor construction-type case.
        /// </summary>
        [System.Xml.Serialization.XmlEnumAttribute( "The feedback type is not supported." )]
        Feedback_Type_NotSupported = 773,


        /// <summary>
        /// NC block begins at 1280 (0x500); 1024 to 1279 are unused. The text lists the three
        /// inputs that make NC parameters invalid.
        /// </summary>
        [System.Xml.Serialization.XmlEnumAttribute( "The given feedconstant is 0 or unit is null, or accelTimeIns is 0." )]
        NC_ParamtersForDM_Invalid = ( 1280 ),

        /// <summary>
        /// Unit and allowed movement disagree; 1282 is for a unit that is not supported at all.
        /// </summary>
        [System.Xml.Serialization.XmlEnumAttribute( "The given unit conflicted with the allowed movement." )]
        NC_GivenUnitConfictedWithAllowedMovement = ( 1281 ),

        [System.Xml.Serialization.XmlEnumAttribute( "The given unit is not supported" )]
        NC_NotSupportedNcUnit = ( 1282 ),

        /// <summary>
        /// Feed constant must equal the pole pair distance; 1284 is the thread-lead variant.
        /// </summary>
        [System.Xml.Serialization.XmlEnumAttribute( "The given feedconstant is nt the same as the pole pair distance." )]
        NC_GivenFeedConstantIsNotSameAsPolePairDistance = ( 1283 ),

        [System.Xml.Serialization.XmlEnumAttribute( "The given feedconstant is nt the same as the thread lead." )]
        NC_GivenFeedConstantIsNotSameAsThreadLead = ( 1284 ),

        /// <summary>
        /// Application speed above the motor maximum; 1286 is the torque or force variant.
        /// </summary>
        [System.Xml.Serialization.XmlEnumAttribute( "The given max applicatiion speed is more than the max allowed motor speed." )]
        NC_MaxAppSpeedLargerMaxMotorSpeed = ( 1285 ),

        [System.Xml.Serialization.XmlEnumAttribute( "The given max applicatiion torque/force is more than the max allowed motor torque/force." )]
        NC_MaxAppTorqueForceLargerMaxMotorTorqueForce = ( 1286 ),

        /// <summary>
        /// NC configuration refused outright; 521 and 523 report a finished load or scan with the
        /// same missing axis.
        /// </summary>
        [System.Xml.Serialization.XmlEnumAttribute( "The Nc parameters can not be configured since there is no NC-axis linked." )]
        NC_CanNotConfiguredDueToNoLinkedNCAxis = ( 1287 ),


        /// <summary>
        /// Startup-list block begins at 1536 (0x600).
        /// </summary>
        [System.Xml.Serialization.XmlEnumAttribute( "Failed to adjust startup list." )]
        DM_AdjustStartup_Failed = ( 1536 ),

        /// <summary>
        /// 1538 and 1539 separate a list of the wrong protocol, SoE or CoE, from a list that is
        /// simply invalid.
        /// </summary>
        [System.Xml.Serialization.XmlEnumAttribute( "The given startuplist xml is not valid." )]
        DM_StartuplistXmlIsNotValid = ( 1537 ),

        [System.Xml.Serialization.XmlEnumAttribute( "The given startuplist xml is not valid for SoE." )]
        DM_AdjustStartuplistIsNotSoE = ( 1538 ),

        [System.Xml.Serialization.XmlEnumAttribute( "The given startuplist xml is not valid for CoE." )]
        DM_AdjustStartuplistIsNotCoE = ( 1539 ),

        /// <summary>
        /// Motor defaults are scanned and set only in PreOp; this code reports that phase was not
        /// set.
        /// </summary>
        [System.Xml.Serialization.XmlEnumAttribute( "The motor default can only be scanned and set in PreOp." )]
        DM_TryScanAndSetMotorDefaultPreOpPhaseIsNotSet = ( 1540 ),

        [System.Xml.Serialization.XmlEnumAttribute( "The channel type is not confirmed." )]
        DM_ChannelType_is_not_confirmed = ( 1541 ),


        /// <summary>
        /// PDO block at 1616 (0x650) sits inside the 0x600 range, after startup codes end at 1541.
        /// </summary>
        [System.Xml.Serialization.XmlEnumAttribute( "Failed to add pdo entries." )]
        DM_AddPdoEntries_Failed = ( 1616 ),

        /// <summary>
        /// 1617 to 1619 mirror 1537 to 1539 for PDO entry XML.
        /// </summary>
        [System.Xml.Serialization.XmlEnumAttribute( "The given AddPdoEntries xml is not valid." )]
        DM_AddPdoEntriesXmlIsNotValid = ( 1617 ),

        [System.Xml.Serialization.XmlEnumAttribute( "The given AddPdoEntries xml is not valid for SoE." )]
        DM_AddPdoEntriesIsNotSoE = ( 1618 ),

        [System.Xml.Serialization.XmlEnumAttribute( "The given AddPdoEntries xml is not valid for CoE." )]
        DM_AddPdoEntriesIsNotCoE = ( 1619 ),

        /// <summary>
        /// Partial result: some entries were added, others skipped as already present or
        /// unavailable.
        /// </summary>
        [System.Xml.Serialization.XmlEnumAttribute( "Not all given entries are added to process data. They are may be already included or not available." )]
        DM_AddPdoEntriesIsNotAllExcuted = ( 1620 ),

        /// <summary>
        /// Nothing added because every entry was present already, unlike 1620 where only some were.
        /// </summary>
        [System.Xml.Serialization.XmlEnumAttribute( "All given entries are already included to process data." )]
        DM_AddPdoEntriesIsAlreadyIncluded = ( 1621 ),




        /// <summary>
        /// Power-settings block begins at 1792 (0x700).
        /// </summary>
        [System.Xml.Serialization.XmlEnumAttribute( "The powersupply module is not found." )]
        PowerSettings_PowerSupplyModuleNotFound = ( 1792 ),

        [System.Xml.Serialization.XmlEnumAttribute( "The powersupply module is not initalized." )]
        PowerSettings_PowerSupplyModuleNotInitalized = ( 1793 ),

        /// <summary>
        /// Compare 515, the motor-side code for a drive that does not suit the motor.
        /// </summary>
        [System.Xml.Serialization.XmlEnumAttribute( "The max dc link voltage is not suitable." )]
        PowerSettings_MaxDclinkVoltageNotSuitable = ( 1794 ),

        [System.Xml.Serialization.XmlEnumAttribute( "The power supply mains tpye is not suitable." )]
        PowerSettings_MainsSupplyTypeNotSuitable = ( 1795 ),



        /// <summary>
        /// Device block at 1872 (0x750); 1873 concerns the internal resistor, 1875 onward the
        /// external one on a chopper.
        /// </summary>
        [System.Xml.Serialization.XmlEnumAttribute( "The device is not brake module." )]
        Device_IsNotBrakeModule = ( 1872 ),

        [System.Xml.Serialization.XmlEnumAttribute( "Failed to enable/disable the internal brake resistor." )]
        Device_EnableDisableInternalBrakeResistor_Failed = ( 1873 ),

        [System.Xml.Serialization.XmlEnumAttribute( "The device is not chopper module." )]
        Device_IsNotChopperModule = ( 1874 ),

        [System.Xml.Serialization.XmlEnumAttribute( "Failed to enable/disable the external brake resistor." )]
        Chopper_EnableDisableExternalBrakeResistor_Failed = ( 1875 ),

        /// <summary>
        /// No external resistor configured; 1877 to 1879 cover a configured one whose model or type
        /// is unavailable or unsupported.
        /// </summary>
        [System.Xml.Serialization.XmlEnumAttribute( "No external brake resistor is configured." )]
        Chopper_NoExternalBrakeResistorIsConfigured = ( 1876 ),

        [System.Xml.Serialization.XmlEnumAttribute( "The configured external brake resistor model is not available." )]
        Chopper_ExternalBrakeResistor_Model_NotAvailable = ( 1877 ),

        [System.Xml.Serialization.XmlEnumAttribute( "The external brake resistor type is not available." )]
        Chopper_ExternalBrakeResistor_Type_NotAvailable = ( 1878 ),

        [System.Xml.Serialization.XmlEnumAttribute( "The external brake resistor type is not supported by this drive." )]
        Chopper_ExternalBrakeResistor_Type_NotSupported = ( 1879 ),

        /// <summary>
        /// 1880 and 1881 are set and reset failures for the external resistor.
        /// </summary>
        [System.Xml.Serialization.XmlEnumAttribute( "Failed to set external brake resistor." )]
        Chopper_SetExternalBrakeResistor_Failed = ( 1880 ),

        [System.Xml.Serialization.XmlEnumAttribute( "Failed to reset external brake resistor." )]
        Chopper_ResetExternalBrakeResistor_Failed = ( 1881 ),

        /// <summary>
        /// NoChange reports that the startup list already holds the settings, so a code other than
        /// NoError need not mean failure.
        /// </summary>
        [System.Xml.Serialization.XmlEnumAttribute( "The startup list already holds the external brake resistor settings." )]
        NoChange = ( 1882 ),

        /// <summary>
        /// Also not a failure by name; the text says the startup list holds no external brake
        /// resistor settings.
        /// </summary>
        [System.Xml.Serialization.XmlEnumAttribute( "The startup list holds no external brake resistor settings." )]
        NoErrorStartuplistIsEmpty = ( 1883 ),

    }
}
