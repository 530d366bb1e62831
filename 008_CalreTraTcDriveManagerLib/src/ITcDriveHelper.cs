using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Privalix.TcDriveCommon;
using Privalix.TcDriveCommon.Systems;
using Privalix.TcDriveCommon.Unit;
using CalreTra.TcDriveBase;
using TwinCAT.TypeSystem;

namespace CalreTra.TcDriveManagerLib
{
    /// <summary>
    /// provides interface to TwinCAT DMO API Wrapper class(TcDriveHelper.cs)
    /// </summary>
    public interface ITcDriveHelper
    {
        /* Object Help Functions Interface */
        /// <summary>
        /// Resets the channel motor.(shouldResetSlot in TwinCAT DM AdI is always false.)
        /// </summary>
        /// <param name="drvTree">The drv tree.</param>
        /// <param name="nBlock">The block id.</param>
        /// <param name="shouldResetSlot">The should reset slot.</param>
        /// <returns>0 == success, !=0 an error code</returns>
        long ResetChannelMotor(IDriveTree drvTree, int nBlock, bool shouldResetSlot);

        /// <summary>
        /// Sets the channel motor.
        /// </summary>
        /// <param name="drvTree">The drv tree.</param>
        /// <param name="nBlock">The block number</param>
        /// <param name="mainSupplyType"></param>
        /// <param name="uMainForDeviceCurrent"></param>
        /// <param name="uMainForMotorSpeed"></param>
        /// <returns>0 == success, !=0 an error code</returns>
        long SetChannelMotor(IDriveTree drvTree, int nBlock, MainSupplyType mainSupplyType, MDDouble uMainForDeviceCurrent, MDDouble uMainForMotorSpeed);

        /// <summary>
        /// Tries to get the online connected motor data.
        /// </summary>
        /// <param name="drvTree">The drv tree.</param>
        /// <param name="nBlock">The n block.</param>
        /// <param name="_parameters">The parameters.</param>
        /// <param name="whichValue">The which value.</param>
        /// <returns></returns>
        Task<DMMotorType> TryGetChannelMotorFromDevice(IDriveTree drvTree, int nBlock, List<ParaData> _parameters, WhichValue whichValue);

        /// <summary>
        /// Flag, whether the drive configuration management of linear synchronous motors is implemented.(It will always return true for TwinCAT drive api.)
        /// </summary>
        /// <param name="drvTree">The drv tree.</param>
        /// <returns>True/False</returns>
        bool IsLinearSynMotorSupported(IDriveTree drvTree);

        /// <summary>
        /// Flag, whether the drive configuration management of asynchronous motors is implemented.(It will always return true for TwinCAT drive api.)
        /// </summary>
        /// <param name="drvTree">The drv tree.</param>
        /// <returns>True/False</returns>
        bool IsAsynchronMotorSupported(IDriveTree drvTree);

        /// <summary>
        /// Flag, whether the drive configuration management of electric cylinder AA-Axx(Aeroflex).(TwinCAT Drive API doesn't impelment this.)
        /// </summary>
        /// <param name="drvTree"></param>
        /// <returns>True/False</returns>
        bool IsElectricCylinderAAxxSupported(IDriveTree drvTree);

        /// <summary>
        /// Flag, whether the drive configuraton management of 3rd-Party motors is implemented.(TwinCAT Drive API doesn't impelment this.)
        /// </summary>
        /// <param name="drvTree"></param>
        /// <returns>True/False</returns>
        bool IsThirdPartyMotorSupported(IDriveTree drvTree);

        /// <summary>
        /// Reads the motor type and the serial number from the connected device. Item1 is the type
        /// and Item2 the serial number.
        /// </summary>
        Task<System.Tuple<String, String>> GetMotorOnlineTypeAndSerialNr(IDriveTree drvTree, int nBlock, List<ParaData> _parameters);
        /// <summary>
        /// Checks online whether the given motor fits the channel under the given mains supply
        /// type. The result is a VerifyResult, not an exception.
        /// </summary>
        Task<VerifyResult> OnlineEvaluateChannelMotor(IDriveTree drvTree, int nBlock, DMMotorType dmMotor, MainSupplyType mainSupplyType);

        /// <summary>
        /// Derives the channel's continuous and peak current from the mains type and voltage.
        /// compareOldCurrent makes the new values get compared against those already set.
        /// </summary>
        bool SetChannelContinousAndPeakCurrent(IDriveTree drvTree, MainSupplyType mainSupplyType, MDDouble mainsVoltage, bool compareOldCurrent);

        /// <summary>
        /// Scans for feedback devices connected to the channel for the given use. A null connector
        /// leaves the choice of connector open.
        /// </summary>
        Task<List<ConnectedFeedback>> DetectConnectedFeedbackAtChn(IDriveTree drvTree, FeedbackTypeFeedbackUse feedbackUse, int? nConnector);

        /// <summary>
        /// Same contract as ResetChannelMotor: 0 means success and any other value is an error
        /// code. Here it applies to the feedback of the given use.
        /// </summary>
        long ResetChannelFeedback(IDriveTree drvTree, int nBlock, FeedbackTypeFeedbackUse feedbackUse, bool shouldResetSlot);
        /// <summary>
        /// Returns 0 on success, otherwise an error code.
        /// </summary>
        long SetChannelFeedback(IDriveTree drvTree, int nBlock, FeedbackTypeFeedbackUse feedbackUse);
        /// <summary>
        /// Applies a feedback found by DetectConnectedFeedbackAtChn to the block. Returns 0 on
        /// success.
        /// </summary>
        long SetChannelScannedFeedback(IDriveTree drvTree, int nBlock, ConnectedFeedback connectedFeedback);

        /// <summary>
        /// Tries to get the connected feedback information
        /// </summary>
        /// <param name="drvTree"></param>
        /// <param name="nBlock"></param>
        /// <param name="_parameters"></param>
        /// <param name="feedbackuse"></param>
        /// <param name="whichValue"></param>
        /// <returns></returns>
        Task<DMFeedbackType> TryGetChannelFeedbackFromDevice(IDriveTree drvTree, int nBlock, List<ParaData> _parameters, FeedbackTypeFeedbackUse feedbackuse, WhichValue whichValue);

        /// <summary>
        /// Both out dictionaries are grouped by KindType. They list the absolute and relative
        /// position interfaces that the feedback use supports.
        /// </summary>
        void GetSupportedFeedbackInterfaces(
            IDriveTree drvTree,
            FeedbackTypeFeedbackUse feedbackuse,
            out Dictionary<KindType, List<AbsolutePositionInterfaceType>> absItfs,
            out Dictionary<KindType, List<RelativePositionInterfaceType>> relItfs);

        /// <summary>
        /// nChn selects the channel whose DSL access data is updated.
        /// </summary>
        Task<bool> UpdateDSLAccess(DSLAccess dslAccess, int nChn);

        /// <summary>
        /// Reports whether a linear feedback is allowed for this feedback use.
        /// </summary>
        bool IsLinearFeedbackSupported(IDriveTree drvTree, FeedbackTypeFeedbackUse feedbackuse);
        /// <summary>
        /// Reads the polarity-invert flag of the feedback. SetFeedbackPolarityInvert writes it, and
        /// the two form a pair.
        /// </summary>
        bool GetFeedbackPolarityInvert(IDriveTree drvTree, int nBlockId, FeedbackTypeFeedbackUse feedbackuse);
        bool SetFeedbackPolarityInvert(IDriveTree drvTree, int nBlock, FeedbackTypeFeedbackUse feedbackuse, bool bInvert);

        /// <summary>
        /// Get the serial number by given channel feedback id from device online, empty string if not existed.
        /// </summary>
        /// <param name="drvTree"></param>
        /// <param name="_parameters"></param>
        /// <param name="feedbackUse"></param>
        /// <returns></returns>
        Task<string> GetFeedbackOnlineSerialNr(IDriveTree drvTree, List<ParaData> _parameters, FeedbackTypeFeedbackUse feedbackUse);

        /// <summary>
        /// Maps connector ids to display names. bForScanPurpose asks for the connectors that are
        /// valid as scan targets.
        /// </summary>
        Dictionary<int, string> GetFeedbackPossibleConnectors(IDriveTree drvTree, int nBlock, FeedbackTypeFeedbackUse feedbackuse, bool bForScanPurpose);
        /// <summary>
        /// Returns a key from GetFeedbackPossibleConnectors for the same block and use.
        /// </summary>
        int GetFeedbackSelectedConnector(IDriveTree drvTree, int nBlock, FeedbackTypeFeedbackUse feedbackuse);
        /// <summary>
        /// nSelConnector should be one of the keys returned by GetFeedbackPossibleConnectors.
        /// </summary>
        VerifyResult TrySetFeedbackConnector(IDriveTree drvTree, int nBlock, FeedbackTypeFeedbackUse feedbackuse, int nSelConnector);

        /// <summary>
        /// Nameplate read and write are asynchronous device accesses.
        /// GetSaveNameplateDMCommandModel provides the command that saves the nameplate.
        /// </summary>
        Task<NAMEPLATE> ReadNamePlate(IDriveTree drvTree);
        Task<VerifyResult> WriteNamePlate(IDriveTree drvTree, List<ParaData> _parameters, NAMEPLATE nameplate);
        DMCommandModel GetSaveNameplateDMCommandModel(IDriveTree drvTree);

        /// <summary>
        /// whichValue chooses which stored value of the brake data is read.
        /// </summary>
        Task<DMBrakeType> TryGetChannelMotorBrakeFromDrive(IDriveTree drvTree, int nBlock, List<ParaData> _parameters, WhichValue whichValue);

        /// <summary>
        /// Writes a forced brake state. Automatic hands control back to the drive.
        /// </summary>
        Task<VerifyResult> ForceMotorBrake(IDriveTree drvTree, int nBlock, MotorBrakeForceControlEnum motorBrakeForceCtrl);

        /// <summary>
        /// Item1 is the brake status and Item2 the outcome of the read. Check Item2 before relying
        /// on Item1.
        /// </summary>
        Task<System.Tuple<MotorBrakeForceStatusEnum, VerifyResult>> GetForceMotorBrakeStatus(IDriveTree drvTree, int nBlock);

        /// <summary>
        /// bWithTempSen selects whether the motor temperature sensor parameters are configured with
        /// or without a sensor.
        /// </summary>
        bool ConfigureMotorTemperatureSensor(IDriveTree drvTree, int nBlock, List<DSParameterType> dsParameters, bool bWithTempSen);

        /// <summary>
        /// Kp and Tn are passed by ref, so the suggested values are written back into the caller's
        /// variables.
        /// </summary>
        bool SuggestVCtrlKpTn(IDriveTree drvTree, int nBlock, ref Single Kp, ref Single Tn);

        bool RecalVCtrlKpTn(IDriveTree drvTree, int nBlock);

        //*** functional curve ***
        #region Axis Main Builder
        bool IsAxisBuilderVisibleSupported { get; }

        /// <summary>
        /// Builds the axis main builder input from the parameter list. The other axis main members
        /// work on this input.
        /// </summary>
        AxisMainInput GetAxisMainInput(IDriveTree drvTree, int nBlock, List<ParaData> _parameters);

        void UpdateAxisMainInput(IDriveTree drvTree, int nBlock, List<ParaData> _parameters);

        void UpdateAxisMainInputWithWorkBlock(AxisMainInput axisMainInput, DMInverterChannelTypeBlock workBlock);

        AxisMainResult GetAxisMainResult( AxisMainInput axisMainInput);

        List<AxisMainResultPreviewItem> GetAxisMainResultPreviewItems(IDriveTree drvTree, AxisMainResult axisMainRet, List<ParaData> _parameters);

        AxisMainVerifyResult VerifyAxisMain(IDriveTree drvTree, int nBlock, List<ParaData> _parameters);

        AxisMainVerifyResult VerifyAxisMain(AxisMainInput axisMainInput);

        /// <summary>
        /// shouldUpdateInputFirst refreshes the input from the parameters before the configuration
        /// step runs.
        /// </summary>
        AxisMainVerifyResult ConfigureAxisMain(IDriveTree drvTree, int nBlock, List<ParaData> _parameters, AxisMainBuilderCause axisMainBuilderCause, bool shouldUpdateInputFirst);

        #endregion

        #region Position Resolution and Operation Mode

        /// <summary>
        /// Keys are the selectable resolutions and values their display text. Pass a key to
        /// TrySetPositionResolution.
        /// </summary>
        Dictionary<Double, String> GetSupportedPositionResolutionsDic(IDriveTree drvTree);

        /// <summary>
        /// Reads the numerator and denominator of the position scaling. The overload with
        /// _parameters uses the given parameter list.
        /// </summary>
        Task<ScalingFactor> GetPositionResolutionNumDenom(IDriveTree drvTree, WhichValue whichValue);

        Task<ScalingFactor> GetPositionResolutionNumDenom(IDriveTree drvTree, List<ParaData> _parameters, WhichValue whichValue);

        VerifyResult TrySetPositionResolution(IDriveTree drvTree, Double selPosResolution);

        /// <summary>
        /// Item2 of each entry says whether the parameter really exists on the drive. It is passed
        /// back as isParaReallyExisted.
        /// </summary>
        List<System.Tuple<ParaData, Boolean>> GetOperationModeParameters(IDriveTree drvTree, List<ParaData> _parameters);

        /// <summary>
        /// isNcParaSet reports whether the NC side was also changed.
        /// </summary>
        Boolean SetOperationModeParameter(IDriveTree drvTree, ParaData operationModePara, Boolean isParaReallyExisted, out Boolean isNcParaSet);

        Task<int> GetActiveOperationModeId(IDriveTree drvTree);

        /// <summary>
        /// These checks evaluate the given operation-mode parameter for position, position with
        /// feedback 2, and velocity control.
        /// </summary>
        Boolean CheckIfDrivePCtrlActive(IDriveTree drvTree, ParaData operationModeParaData);
        Boolean CheckIfDrivePCtrlWithFb2Active(IDriveTree drvTree, ParaData operationModeParaData);
        Boolean CheckIfDriveVCtrlActive(IDriveTree drvTree, ParaData operationModeParaData);

        #endregion

        #region Controller Filter

        /// <summary>
        /// Adds one controller filter slot. RemoveFilterSlot takes the id of an existing slot.
        /// </summary>
        Boolean AddFilterSlot(IDriveTree drvTree);

        Boolean RemoveFilterSlot(IDriveTree drvTree, int nFilterId);

        /// <summary>
        /// Filter parameters are keyed by filter id.
        /// </summary>
        Dictionary<int, ParaData> GetFilterParameters(IDriveTree drvTree, List<ParaData> _parameters);

        VerifyResult TrySetFilterParameter(IDriveTree drvTree, ControllerFilter filter, List<ParaData> _parameters);

        #endregion

        #region Modulo Value

        /// <summary>
        /// The input is the drive modulo value in increments. The result is the application modulo
        /// value.
        /// </summary>
        Double GetApplicationModuloValue(IDriveTree drvTree, Double drvModuloValueInInc);

        /// <summary>
        /// Takes the NC modulo value and converts it for the drive.
        /// </summary>
        VerifyResult SetApplicationModuloValue(IDriveTree drvTree, Double ncModuloValue);

        #endregion
        #region Position Offset Control

        /// <summary>
        /// Try to store the user position offset value into device
        /// </summary>
        /// <param name="drvTree"></param>
        /// <param name="feedbackId"></param>
        /// <param name="memorySource"></param>
        /// <returns></returns>
        Task<VerifyResult> StorePositionOffset(IDriveTree drvTree, int feedbackId, PositionOffsetMemorySource memorySource, long posOffVal, bool bStore);

        /// <summary>
        /// Try to get the stored position offset from device
        /// </summary>
        /// <param name="drvTree"></param>
        /// <returns></returns>
        Task<long> GetStoredPositionOffset(IDriveTree drvTree, int feedbackId, PositionOffsetMemorySource memorySource);

        /// <summary>
        /// Try to enable the position offset 
        /// </summary>
        /// <param name="drvTree"></param>
        /// <param name="memorySource"></param>
        /// <returns></returns>
        Task<bool> EnableStoredPositionOffset(IDriveTree drvTree, int feedbackId, PositionOffsetMemorySource memorySource);

        /// <summary>
        /// Try to disable the position offset
        /// </summary>
        /// <param name="drvTree"></param>
        /// <returns></returns>
        Task<bool> DisableStoredPositionOffset(IDriveTree drvTree, int feedbackId);

        /// <summary>
        /// Try to get the enabled position offset
        /// </summary>
        /// <param name="drvTree"></param>
        /// <param name="feedbackId"></param>
        /// <returns></returns>
        Task<Tuple<PositionOffsetMemorySource, long>> GetEnabledPositionOffset(IDriveTree drvTree, int feedbackId);

        /// <summary>
        /// Try to get the configured position offset
        /// </summary>
        /// <param name="drvTree"></param>
        /// <param name="feedbackId"></param>
        /// <returns></returns>
        bool GetConfiguredPositionOffset(IDriveTree drvTree, int feedbackId, out PositionOffsetMemorySource configuredMemorySource);

        #endregion

        /// <summary>
        /// The axis state is returned as a raw integer code.
        /// </summary>
        Task<int> GetAxisState(IDriveTree drvTree);

        /// <summary>
        /// Physical address of the power supply, used by later power supply accesses.
        /// </summary>
        void SetPowerSupplyPhysAddr(Int32 psPhysAddr);

        /// <summary>
        /// Tries to update device info with given search parameters.
        /// </summary>
        /// <param name="drvTree">The drv tree.</param>
        /// <param name="_parameters">Search parameters to update device info</param>
        /// <returns>
        /// Successful or not.
        /// </returns>
        Task<bool> UpdateDeviceInfoWithPara(IDriveTree drvTree, List<ParaData> _parameters);

        /// <summary>
        /// Determines whether [is safety information available] [the specified DrvTree].
        /// </summary>
        /// <param name="drvTree">The DrvTree.</param>
        /// <param name="_parameters">The _parameters.</param>
        /// <returns>
        ///   <c>true</c> if [is safety information available] [the specified DrvTree]; otherwise, <c>false</c>.
        /// </returns>
        bool IsSafetyInfoAvailable(IDriveTree drvTree, List<ParaData> _parameters);

        /// <summary>
        /// propName is the name of the drive manager property within iparablock.
        /// </summary>
        void SetDriveParaWithDMPara(IDriveTree drvTree, List<ParaData> _parameters, IParameterBlock iparablock, string propName);

        /// <summary>
        /// Try to set a drive manager para with double value. Either drvTree with updated para info or
        /// </summary>
        /// <param name="drvTree"></param>
        /// <param name="iparablock"></param>
        /// <param name="propName"></param>
        /// <param name="dVal"></param>
        /// <returns></returns>
        VerifyResult TrySetDriveManagerParameter(IDriveTree drvTree, IParameterBlock iparablock, string propName, Double dVal);

        /// <summary>
        /// Same as the other overload, but the parameter data is taken from _parameters.
        /// </summary>
        VerifyResult TrySetDriveManagerParameter(IDriveTree drvTree, List<ParaData> _parameters, IParameterBlock iparablock, string propName, Double dVal);

        /// <summary>
        /// Copies the drive value selected by whichValue into the named drive manager property.
        /// </summary>
        Task<bool> TryUpdateDMParaWithDrivePara(IDriveTree drvTree, IParameterBlock iparablock, string propName, WhichValue whichValue);

        /// <summary>
        /// Tries to update drive manager parameter with Device online info
        /// </summary>
        /// <param name="drvTree">The DrvTree.</param>
        /// <param name="iparablock">The iparablock.</param>
        /// <param name="whichValue">The which value.</param>
        Task<bool> UpdateModelWithPara(IDriveTree drvTree, IParameterBlock iparablock, WhichValue whichValue);

        /// <summary>
        /// Try to update model with para with parameter list info
        /// </summary>
        /// <param name="drvTree"></param>
        /// <param name="_parameters"></param>
        /// <param name="iparablock"></param>
        /// <param name="whichValue"></param>
        /// <returns></returns>
        Task<bool> UpdateModelWithPara(IDriveTree drvTree, List<ParaData> _parameters, IParameterBlock iparablock, WhichValue whichValue);

        /// <summary>
        /// nBlock defaults to 0, the first block.
        /// </summary>
        ParaData GetParamterPerDMPropName(IDriveTree drvTree, List<ParaData> _parameters, string dmParaName, int nBlock = 0);

        /// <summary>
        /// Diagnostic calls are asynchronous. A null ChannelId applies to the device rather than
        /// one channel.
        /// </summary>
        Task UpdateDiagManager(IDriveTree drvTree);

        Task ResetDeviceError(IDriveTree drvTree, int? ChannelId);

        /// <summary>
        /// Returns the latest device error messages for the channel, or for the device when
        /// ChannelId is null.
        /// </summary>
        Task<List<DMDiagMessageType>> RefreshLatestDeviceErrs(IDriveTree drvTree, int? ChannelId);

        /// <summary>
        /// Refreshes the given watch log with current drive data.
        /// </summary>
        Task UpdateWatchLog(TcDMDriveWatchLog watchLog);

        /* all the others */
        NcDriveFollowingErrorMode GetNcDriveFollowingErrorMode(IDriveTree drvTree, ParaData operationModePara);


        /// <summary>
        /// refreshDynamics recomputes the NC dynamics from umain. fAccTimeInS is the acceleration
        /// time in seconds, defaulting to 1 s.
        /// </summary>
        bool UpdateNcAxisDefWrapper(NcAxisDefWrapper ncwrapper, TcSmTreeItem ncItem,
            IDriveTree drvTree, int nBlock, MDDouble umain, bool refreshDynamics, Double fAccTimeInS = 1);

        /// <summary>
        /// Re-links the NC, CNC or MC axis of the channel to the drive.
        /// </summary>
        void RelinkNcCncMcAxisAndMore(DMInverterChannelType drvChannel, List<ParaData> _parameters);

        /// <summary>
        /// A nullable result, so null is a third outcome besides true and false.
        /// </summary>
        bool? EnsureNcScopeChartWrapper(IDriveTree drvTree); // IDMAcc

        /// <summary>
        /// Returns the drive scope configuration, for use with
        /// ITcDM2ScopeView.RefreshControlSettings.
        /// </summary>
        Task<DMScopeChartWrapper> GetDriveScopeChartWrapper(IDriveTree drvTree);

        /// <summary>
        /// Null means no maximum DC link voltage is available.
        /// </summary>
        Double? GetMaxDcLinkVoltage(IDriveTree drvTree);

        /// <summary>
        /// whichValue selects the stored value to read. The result is null when no limit is
        /// available.
        /// </summary>
        Task<Double?> GetMaxDcLinkVoltageLimit(IDriveTree drvTree, WhichValue whichValue);

        /// <summary>
        /// Writes a new maximum DC link voltage. Returns whether the write succeeded.
        /// </summary>
        bool SetMaxDcLinkVoltage(IDriveTree drvTree, Double dMaxDcLinkVoltage);

        /// <summary>
        /// Reads the online DC link voltage. Null means no value could be read.
        /// </summary>
        Task<Double?> GetAxisModuleOnlineDcLinkVoltage(IDriveTree drvTree);

        /// <summary>
        /// Item2 is null when no voltage could be read.
        /// </summary>
        Task<System.Tuple<MainSupplyType, Double?>> GetInfeedOnlineMainsTypeAndVoltage(IDriveTree drvTree);

        // dynamic brake 
        bool CheckIfExternalDCLinkConnected(IDriveTree drvTree, ParaData extBRpara, WhichValue whichvalue);

        /// <summary>
        /// Switch the external DC link connection or the internal brake resistor. Each returns
        /// whether the write succeeded.
        /// </summary>
        bool SetExternalDCLinkConnectionOnOff(IDriveTree drvTree, ParaData intBRpara, bool bOn);
        bool SetInternalBrakeResistorOnOff(IDriveTree drvTree, ParaData intBRpara, bool bOn);
        /// <summary>
        /// whichvalue selects the value source read from the parameter.
        /// </summary>
        Task<bool> CheckIfInternalBrakeResistorOn(IDriveTree drvTree, ParaData intBRpara, WhichValue whichvalue);

        /// <summary>
        /// Same contract as the other Set and Reset methods: 0 means success.
        /// </summary>
        long SetExternalBrakeResistor(IDriveTree drvTree);

        /// <summary>
        /// Returns 0 on success.
        /// </summary>
        long ResetExternalBrakeResistor(IDriveTree drvTree);

        /// <summary>
        /// Each tuple is a min and max pair for resistance and power.
        /// </summary>
        void GetAllowedExternalBrakeResistorRange(IDriveTree drvTree,
            out System.Tuple<Double, Double> allowedResistanceRange,
            out System.Tuple<Double, Double> allowedPowerRange);

        /// <summary>
        /// Reads the external brake resistor data, choosing the value source by whichValue.
        /// </summary>
        Task<ExternalBrakeResistorType> TryGetExternalBrakeResistorFromDevice(IDriveTree drvTree, List<ParaData> _parameters, WhichValue whichValue);

        /// <summary>
        /// brUseMode sets how the external bleeder is used. Returns 0 on success.
        /// </summary>
        long SetExternalBrakeResistorSettings(IDriveTree drvTree, ParaData extBRpara, bool bOn, ExternalBleederUsageMode brUseMode);

        /// <summary>
        /// Try to check if external brake resistor is connect. 
        /// Expect to receive value more than 0, 1(ON), 2(OFF), if less than 1, will throw exception
        /// </summary>
        /// <param name="drvTree"></param>
        /// <param name="extBRpara"></param>
        /// <param name="whichvalue"></param>
        /// <returns>new ExternalBleederUsageMode enum value, or null when failed</returns>
        Task<Tuple<ExternalBleederUsageMode, Boolean>> CheckExternalBrakeResistorStatus(IDriveTree drvTree, ParaData extBRpara, WhichValue whichvalue);

        /// <summary>
        /// Reads the configured digital IO functions from the device parameters.
        /// </summary>
        Task<List<IDigtalIOFunction>> GetOnlineDigitalIOFunctionsFromPara(IDriveTree drvTree);

        /// <summary>
        /// Gets the state of the online digital io.
        /// </summary>
        /// <param name="drvTree">The DrvTree.</param>
        /// <returns></returns>
        Task<Dictionary<int, int>> GetOnlineDigitalIOStateFromPara(IDriveTree drvTree);

        /// <summary>
        /// Updates the digital io functions.
        /// </summary>
        /// <param name="drvTree">The DrvTree.</param>
        Task UpdateDigitalIOFunctionsFromPara(IDriveTree drvTree);

        /// <summary>
        /// This overload limits the refresh to the given usage type.
        /// </summary>
        Task UpdateDigitalIOFunctionsFromPara(IDriveTree drvTree, DigitalIOUsageType digitalIOUsageType);
        /// <summary>
        /// Sets the digital io function.
        /// </summary>
        /// <param name="drvTree">The DrvTree.</param>
        /// <param name="digFunc">The digital io function.</param>
        /// <returns></returns>
        VerifyResult TrySetDigitalIOFunction(IDriveTree drvTree, IDigtalIOFunction digFunc);

        /// <summary>
        /// Reverts a function set by TrySetDigitalIOFunction.
        /// </summary>
        VerifyResult ResetDigitalIOFunction(IDriveTree drvTree, IDigtalIOFunction digFunc);
    }
}
