/*
 * Connects a TwinCAT drive-manager model to the live TwinCAT system for motor, feedback,
 * process-data and NC/CNC/MC axis links. Most public methods are thin wrappers that pass the call
 * to the drive-specific TcDriveHelper, report any exception and return a fallback value. NC
 * linking rests on per-channel caches: RefreshNcCncLink fills chnNcItemDic with the NC tree item
 * linked to each channel and clears the matching entry in chnNcWrapperDic. GetNCCNCObjectId,
 * GetNcAxisDefWrapper and the PDO-to-NC link helpers only read these caches, so RefreshNcCncLink
 * must run first for a channel. The ioItem field, set while resolving the link, is also read later
 * by the PDO entry lookup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TwinCAT.Ads;

using Privalix.TcDriveCommon;
using Privalix.TcDriveCommon.Unit;
using CalreTra.TcBaseData;
using CalreTra.TcDriveBase;
using Privalix.TcMbxGateway;

namespace CalreTra.TcDriveManagerLib
{
	public partial class TwinCATLogic : DMReportable, IDisposable
	{
        # region Maximum current/torque/force handling
        /// <summary>
        /// Get maximum configurable current
        /// </summary>
        /// <param name="drvChannel"></param>
        /// <param name="workBlock"></param>
        /// <param name="currentSettingType"></param>
        /// <param name="mainSupplyType"></param>
        /// <param name="umains"></param>
        /// <param name="defaultSynDrvIpeakToIn"></param>
        /// <returns>maximum current in A</returns>
        internal double? GetMaxConfigurableCurrent(DMInverterChannelType drvChannel, DMInverterChannelTypeBlock workBlock, CurrentSettingType currentSettingType, MainSupplyType mainSupplyType, MDDouble umains, double defaultSynDrvIpeakToIn, bool considerIpeakToIn = false)
        {
            // Any exception in the calculation is swallowed, and the method then returns null, the
            // same result as when the channel, the block or the block's motor is missing.
            try
            {
                if (null != drvChannel && null != workBlock && null != workBlock.Motor)
                {
                    int nChn = drvChannel.ChnId;
                    int nBlock = workBlock.Id;

                    // Stays null when the motor has none of the three database types that are
                    // checked, or when a guard below rejects the motor values.
                    double? maxConfigurableCurrent = null;
                    if (CurrentSettingType.Ipeak == currentSettingType /* Imax */)
                    {
                        // The motor databases are checked in a fixed order: synchronous, then
                        // asynchronous, then rotary stepper. Only the first non-null one is used.
                        if (null != workBlock.Motor?.SynchronAcMotorDatabase)
                        {
                            // For this setting type the limit comes from the drive channel's
                            // rated-current check, fed with the synchronous motor's continuous
                            // stall current in SI units.
                            maxConfigurableCurrent = GetDriveChannelMaxConfigurableRatedCurrent(drvChannel, mainSupplyType, umains, workBlock.Motor.SynchronAcMotorDatabase.ContinousStallCurrent.ValueInSI);
                        }
                        else if (null != workBlock.Motor?.AsynchronAcMotorDatabase)
                        {
                            maxConfigurableCurrent = GetDriveChannelMaxConfigurableRatedCurrent(drvChannel, mainSupplyType, umains, workBlock.Motor.AsynchronAcMotorDatabase.NominalCurrent.ValueInSI);
                        }
                        else if (null != workBlock.Motor?.RotaryStepperMotorDatabase)
                        {
                            maxConfigurableCurrent = GetDriveChannelMaxConfigurableRatedCurrent(drvChannel, mainSupplyType, umains, workBlock.Motor.RotaryStepperMotorDatabase.NominalCurrent.ValueInSI);
                        }
                    }
                    else if (CurrentSettingType.Ipeak == currentSettingType /* Ipeak */)
                    {
                        if (null != workBlock.Motor?.SynchronAcMotorDatabase)
                        {
                            // The synchronous motor's peak current may be null. It is passed on as
                            // it is, so the helper gets a null peak in that case.
                            double? peakCurrent = workBlock.Motor.SynchronAcMotorDatabase.PeakCurrent?.ValueInSI;
                            // With considerIpeakToIn set, the peak-to-rated ratio is capped by
                            // defaultSynDrvIpeakToIn. A result is produced only when the stall
                            // current is known and above Double.Epsilon and the peak current is
                            // known. Otherwise the result stays null.
                            if (considerIpeakToIn)
                            {
                                double appliedSynDrvIpeakToIn = defaultSynDrvIpeakToIn;
                                if (workBlock.Motor.SynchronAcMotorDatabase.ContinousStallCurrent is MDDouble contStallCurrent)
                                {
                                    double? lawValue = contStallCurrent.ValueInSI;
                                    if (lawValue != null && peakCurrent != null && lawValue > System.Double.Epsilon)
                                    {
                                        // Worked case: stall 3 A, peak 15 A, default ratio 4 gives
                                        // min(4, 5) = 4, so lawValue becomes 12 A. With peak 10 A
                                        // the ratio is min(4, 3.33) = 3.33, so lawValue becomes
                                        // about 10 A, equal to the peak.
                                        appliedSynDrvIpeakToIn = Math.Min(defaultSynDrvIpeakToIn, peakCurrent.Value / lawValue.Value);
                                        lawValue *= appliedSynDrvIpeakToIn;

                                        maxConfigurableCurrent = GetDriveChannelMaxConfigurablePeakCurrent(drvChannel, mainSupplyType, umains, lawValue, peakCurrent);
                                    }
                                }
                            }
                            else
                            {
                                // Without the ratio, only the motor's peak current is passed, and
                                // null is given for the rated-derived value.
                                maxConfigurableCurrent = GetDriveChannelMaxConfigurablePeakCurrent(drvChannel, mainSupplyType, umains, null, peakCurrent);
                            }
                        }
                        else if (null != workBlock.Motor?.AsynchronAcMotorDatabase)
                        {
                            // Asynchronous motors carry their own peak-to-nominal ratio. It is
                            // applied to the nominal current below rather than to a default.
                            double ipeakToIn = workBlock.Motor.AsynchronAcMotorDatabase.IpeakToIn;

                            // The pattern match also rejects a null NominalCurrent. A zero or
                            // negative nominal current fails the epsilon test and leaves the
                            // result null.
                            if (workBlock.Motor.AsynchronAcMotorDatabase.NominalCurrent is MDDouble lawValueAsync && lawValueAsync.ValueInSI > System.Double.Epsilon)
                            {
                                // Example: nominal 2 A with IpeakToIn 3 gives 6 A, which is passed
                                // in the peak-current position of the helper call.
                                double lawValue = lawValueAsync.ValueInSI * ipeakToIn;

                                maxConfigurableCurrent = GetDriveChannelMaxConfigurablePeakCurrent(drvChannel, mainSupplyType, umains, null, lawValue);
                            }
                        }
                        else if (null != workBlock.Motor?.RotaryStepperMotorDatabase)
                        {
                            // Stepper motors use their nominal current directly as the peak value.
                            // It may be null if the database has no nominal current.
                            double? lawValue = workBlock.Motor.RotaryStepperMotorDatabase.NominalCurrent?.ValueInSI;

                            maxConfigurableCurrent = GetDriveChannelMaxConfigurablePeakCurrent(drvChannel, mainSupplyType, umains, null, lawValue);
                        }
                    }
                    return maxConfigurableCurrent;
                }
            }
            catch
            {
            }
            return null;
        }
        # endregion

        # region ReadParamter/Value
        /// <summary>
        /// Resolves a drive parameter by its DM property name and returns its numeric value
        /// converted with the current culture. The result is null when the tree or helper is
        /// missing, when no parameter is found, or when the parameter is neither a SoE nor a CoE
        /// item.
        /// </summary>
        public double? TryGetDoubleValueInUnit(IDriveTree drvTree, List<ParaData> _parameters, WhichValue wv, string sPropertyName, int nWorkBlock = 0)
        {
           double? ret_val = null;
            if (null != drvTree && null != TcDriveHelper)
            {
                // Non-channel tree nodes fall back to channel 0. Only SoE items use this value,
                // because SoE data is addressed per channel.
                int nChn = 0;
                if (drvTree is DMInverterChannelType)
                {
                    nChn = (drvTree as DMInverterChannelType).ChnId;
                }

                // The work block defaults to 0, so callers that give no block read the first
                // block's parameter.
                ParaData pd = TcDriveHelper.GetParamterPerDMPropName(drvTree, _parameters, sPropertyName, nWorkBlock);
                if (pd is SoEDataItem)
                {
                    ret_val = ((SoEDataItem)pd).TryGetDoubleValueInUnit(nChn, wv, this.CurrentCulture);
                }
                else if (pd is CoEDataItem)
                {
                    ret_val = ((CoEDataItem)pd).TryGetDoubleValueInUnit(wv, this.CurrentCulture, true);
                }
            }
            return ret_val;
        }

        public MDDouble GetDeviceMaxDCLinkVoltage(IDriveTree drvTree, List<ParaData> _parameters)
        {
            // Reads the set value of the "MaxDcLinkVoltage" parameter of block 0. The value is
            // wrapped with a voltage unit so callers receive an MDDouble, or null when the
            // parameter could not be read.
            double? v = TryGetDoubleValueInUnit(drvTree, _parameters, WhichValue.SetValue, "MaxDcLinkVoltage", 0);
            if (v != null)
            {
                return new MDDouble((double)v, new VoltageUnit());
            }
            return null;
        }
        # endregion

        #region Motor Checker & Online-Assignment (TcDriveHelper as facade class)

        /// <summary>
        /// Reads the motor type and serial number from the connected device. Both the TwinCAT
        /// target and the drive must be online, and the node must be an inverter channel. Otherwise
        /// null is returned without a helper call.
        /// </summary>
        public async Task<Tuple<string, string>> GetMotorOnlineTypeAndSerialNr(IDriveTree drvTree, int nBlock, List<ParaData> _parameters)
        {
            if (IsTargetTwinCATStarted() && RootTcDMDrive.Status.IsDriveOnline == true)
            {
                if (null != TcDriveHelper && drvTree is DMInverterChannelType)
                {
                    return await TcDriveHelper.GetMotorOnlineTypeAndSerialNr(drvTree, nBlock, _parameters);
                }
            }
            return null;
        }

        /// <summary>
        /// Unlike the read above, this wrapper does no online check itself and passes the call
        /// straight to the helper. Exceptions are reported against the node's report source and
        /// turn into a null result.
        /// </summary>
        public async Task<VerifyResult> OnlineEvaluateChannelMotor(IDriveTree drvTree, int nBlock, DMMotorType dmMotor, MainSupplyType mainSupplyType)
        {
            try
            {
                if (null != TcDriveHelper)
                {
                    return await TcDriveHelper.OnlineEvaluateChannelMotor(drvTree, nBlock, dmMotor, mainSupplyType);
                }
            }
            catch (Exception ex)
            {
                WriteReport(ex, DriveLogic.GetReportSrc(drvTree));
            }
            return null;
        }

        /// <summary>
        /// Only inverter channels are reset. For any other node, for a missing helper or after a
        /// reported exception, the method returns 1 instead of the helper's code.
        /// </summary>
        public long ResetChannelMotor(IDriveTree drvTree, int nBlock, bool shouldResetSlot)
        {
            try
            {
                if (drvTree is DMInverterChannelType)
                {
                    if (null != TcDriveHelper)
                    {
                        return TcDriveHelper.ResetChannelMotor(drvTree, nBlock, shouldResetSlot);
                    }
                }
            }
            catch (Exception ex)
            {
                WriteReport(ex, DriveLogic.GetReportSrc(drvTree));
            }
            return 1;
        }

        /// <summary>
        /// Two separate mains voltages are passed on: one for the device current limits and one for
        /// the motor speed limits. The method returns 1 when no helper exists or the call throws.
        /// </summary>
        public long SetChannelMotor(IDriveTree drvTree, int nBlock, MainSupplyType mainSupplyType, MDDouble uMainForDeviceCurrent, MDDouble uMainForMotorSpeed)
        {
            try
            {
                if (null != TcDriveHelper)
                {
                    return TcDriveHelper.SetChannelMotor(drvTree, nBlock, mainSupplyType, uMainForDeviceCurrent, uMainForMotorSpeed);
                }
            }
            catch (Exception ex)
            {
                WriteReport(ex, DriveLogic.GetReportSrc(drvTree));
            }
            return 1;
        }

        public async Task<VerifyResult> ForceMotorBrake(IDriveTree drvTree, int nBlock, MotorBrakeForceControlEnum motorBrakeForceEnum)
        {
            try
            {
                // Forcing the brake needs an online connection. Offline, an invalid VerifyResult
                // with a message is returned so callers can show why. Null is returned only when
                // the helper is missing or an exception was reported.
                if (this.IsOnline() == true)
                {
                    if (TcDriveHelper != null)
                    {
                        return await TcDriveHelper.ForceMotorBrake(drvTree, nBlock, motorBrakeForceEnum);
                    }
                }
                else
                {
                    return new VerifyResult { IsValid = false, ErrMessage = "Force motor brake function can not be excuted offline." };
                }
            }
            catch (Exception ex)
            {
                WriteReport(ex, DriveLogic.GetReportSrc(drvTree));
            }
            return null;
        }

        public async Task<Tuple<MotorBrakeForceStatusEnum, VerifyResult>> GetForceMotorBrakeStatus(IDriveTree drvTree, int nBlock)
        {
            try
            {
                if (this.IsOnline() == true)
                {
                    if (TcDriveHelper != null)
                    {
                        return await TcDriveHelper.GetForceMotorBrakeStatus(drvTree, nBlock);
                    }
                }
                else
                {
                    // Offline, the status is reported as Unknown together with an invalid result,
                    // rather than as null.
                    return new Tuple<MotorBrakeForceStatusEnum, VerifyResult>(MotorBrakeForceStatusEnum.Unknown, new VerifyResult { IsValid = false, ErrMessage = "Motor brake force status can not be obtained offline." });
                }
            }
            catch (Exception ex)
            {
                WriteReport(ex, DriveLogic.GetReportSrc(drvTree));
            }
            return null;
        }

        public bool HasSimplyHoldingBrake(IDriveTree drvTree)
        {
            // Only EL70xx helpers support the simple holding brake. With any other helper, or
            // none, both this query and the setter below return false without touching the device.
            return null != TcDriveHelper && TcDriveHelper is EL70xxTcHelper && (TcDriveHelper as EL70xxTcHelper).HasSimplyHoldingBrake(drvTree);
        }
        public bool SetSimplyHoldingBrake(IDriveTree drvTree, bool bSetOn)
        {
            return null != TcDriveHelper && TcDriveHelper is EL70xxTcHelper && (TcDriveHelper as EL70xxTcHelper).SetSimplyHoldingBrake(drvTree, bSetOn);
        }
        # endregion

        # region Feedback Checker (TcDriveHelper as facade class)

        public async Task<string> GetFeedbackOnlineSerialNr(IDriveTree drvTree, List<ParaData> _parameters, FeedbackTypeFeedbackUse feedbackUse)
        {
            // Same online rule as the motor read, but the fallback is String.Empty instead of
            // null, so callers see "no serial number" rather than "no answer".
            if (IsTargetTwinCATStarted() && RootTcDMDrive.Status.IsDriveOnline == true)
            {
                if (TcDriveHelper != null && drvTree is DMInverterChannelType)
                {
                    return await TcDriveHelper.GetFeedbackOnlineSerialNr(drvTree, _parameters, feedbackUse);
                }
            }
            return String.Empty;
        }

        /// <summary>
        /// Mirrors ResetChannelMotor for a feedback of the given use: inverter channels only, and 1
        /// on every fallback path.
        /// </summary>
        public long ResetChannelFeedback(IDriveTree drvTree, int nBlock, FeedbackTypeFeedbackUse feedbackUse, bool shouldResetSlot)
        {
            try
            {
                if (drvTree is DMInverterChannelType)
                {
                    if (TcDriveHelper != null)
                    {
                        return TcDriveHelper.ResetChannelFeedback(drvTree, nBlock, feedbackUse, shouldResetSlot);
                    }
                }
            }
            catch (Exception ex)
            {
                WriteReport(ex, DriveLogic.GetReportSrc(drvTree));
            }
            return 1;
        }

        public long SetChannelFeedback(IDriveTree drvTree, int nBlock, FeedbackTypeFeedbackUse feedbackUse)
        {
            // The preset 1 is returned when no helper exists or the helper call throws. Otherwise
            // the helper's own code is returned.
            long ret = 1;
            try
            {
                if (null != TcDriveHelper)
                {
                    return TcDriveHelper.SetChannelFeedback(drvTree, nBlock, feedbackUse);
                }
            }
            catch (Exception ex)
            {
                WriteReport(ex, DriveLogic.GetReportSrc(drvTree));
            }
            return ret;
        }

        /// <summary>
        /// This overload applies a feedback found by a scan through SetChannelScannedFeedback,
        /// instead of choosing the feedback by its use.
        /// </summary>
        public long SetChannelFeedback(IDriveTree drvTree, int nBlock, ConnectedFeedback connectedFeedback)
        {
            long ret = 1;
            try
            {
                if (null != TcDriveHelper)
                {
                    return TcDriveHelper.SetChannelScannedFeedback( drvTree, nBlock, connectedFeedback);
                }
            }
            catch (Exception ex)
            {
                WriteReport(ex, DriveLogic.GetReportSrc(drvTree));
            }
            return ret;
        }

        # endregion

        # region Suggest found missing modification of process data setting and apply changes with unlink/relink (TcDriveHelper as facade class)

        /// <summary>
        /// Process-data suggestions exist only for AX5000 helpers. Any other helper yields null,
        /// which is distinct from an empty suggestion list.
        /// </summary>
        public List<ModifyPdoSuggestion> SuggestProcessDataSettingForMotor(IDriveTree drvTree, int nBlock, DMMotorType dmMotor)
        {
            if (TcDriveHelper != null && TcDriveHelper is AX5000TcHelper)
            {
                return (TcDriveHelper as AX5000TcHelper).SuggestProcessDataSettingForMotor(drvTree, nBlock, dmMotor);
            }
            return null;
        }

        /// <summary>
        /// Applies each suggestion by adding its PDO entries to, or removing them from, the target
        /// PDO. Saving and relinking happen only when at least one change was reported. Any
        /// exception is swallowed and gives false.
        /// </summary>
        public bool SetProcessDataSetting(IDriveTree drvTree, List<ModifyPdoSuggestion> modifyPdoSuggestionList)
        {
            try
            {
                if (null != ProcessData && null != modifyPdoSuggestionList)
                {
                    int nCountAction = 0;
                    foreach (ModifyPdoSuggestion suggestion in modifyPdoSuggestionList)
                    {
                        DMPdoType eachPdo = suggestion.TargetPdo;
                        List<EtherCATSlavePdoEntryType> entryList = suggestion.PdoEntryListToModify;
                        if (null != eachPdo && null != entryList)
                        {
                            foreach (EtherCATSlavePdoEntryType entry in entryList)
                            {
                                // Prompts other than Add and Remove are skipped, and suggestions
                                // with a null PDO or entry list are skipped as well.
                                if (ModifyPdoSuggestion.ModifyPrompt.Add == suggestion.Prompt)
                                {
                                    // Only entries for which IncludeEntry or ExcludeEntry returns
                                    // true are counted. Example: three Add entries where one call
                                    // returns true give a count of 1, and that still triggers a
                                    // save.
                                    if (eachPdo.IncludeEntry(entry) == true)
                                    {
                                        nCountAction++;
                                    }
                                }
                                else if (ModifyPdoSuggestion.ModifyPrompt.Remove == suggestion.Prompt)
                                {
                                    if (eachPdo.ExcludeEntry(entry) == true)
                                    {
                                        nCountAction++;
                                    }
                                }
                            }
                        }
                    }

                    if (nCountAction > 0)
                    {
                        // Process data is saved first, then the NC/CNC/MC axis links of the
                        // channel are rebuilt against the offline parameter list. The method
                        // returns true only after both steps ran without an exception.
                        SaveProcessData(false);

                        RelinkNcCncMcAxisAndMore(drvTree, GetOfflineParameterlist());

                        return true;
                    }
                }
            }
            catch
            {
            }
            return false;
        }
        # endregion

        # region Scan/Detect connected feedback (TcDriveHelper as facade class)
        /// <summary>
        /// The optional connector number is passed to the helper unchanged, null included.
        /// Exceptions are reported and produce null, not an empty list.
        /// </summary>
        public async Task<List<ConnectedFeedback>> DetectConnectedFeedbackAtChn(IDriveTree drvTree, FeedbackTypeFeedbackUse feedbackUse, int? nConnector = null)
        {
            try
            {
                if (null != TcDriveHelper)
                {
                    return await TcDriveHelper.DetectConnectedFeedbackAtChn(drvTree, feedbackUse, nConnector);
                }
            }
            catch (Exception ex)
            {
                WriteReport(ex, DriveLogic.GetReportSrc(drvTree));
            }
            return null;
        }
        # endregion
        # region Simply motor thermo sensor configuration (TcDriveHelper as facade class)
        /// <summary>
        /// Returns the helper's result for switching the motor temperature sensor on or off. False
        /// is returned when no helper exists or the call threw.
        /// </summary>
        public bool ConfigureMotorTemperatureSensor(IDriveTree drvTree, int nBlock, List<DSParameterType> dsParameters, bool bWithTempSen)
        {
            try
            {
                if (null != TcDriveHelper)
                {
                    return TcDriveHelper.ConfigureMotorTemperatureSensor(drvTree, nBlock, dsParameters, bWithTempSen);
                }
            }
            catch (Exception ex)
            {
                WriteReport(ex, DriveLogic.GetReportSrc(drvTree));
            }
            return false;
        }

        # endregion

        # region NC CNC MC

        /// <summary>
        /// Finds the NC/CNC/MC axis that is currently linked to the channel's IO item. The IO item
        /// is looked up by the path stored in the channel's TcLink and kept in the shared ioItem
        /// field. Returns null when any step finds nothing.
        /// </summary>
        private TcLinkTypeNcItem CheckAndGetLinkedInverterChannelNcItemPath(DMInverterChannelType drvDataChn)
        {
            if (drvDataChn != null)
            {
                TcLinkType linkNcObj = drvDataChn.TcLink;
                if (linkNcObj != null && !String.IsNullOrEmpty(linkNcObj.IoItemPathName))
                {
                    if (sysMan != null && sysMan.IsReady == true)
                    {
                        // The ioItem field assigned here is read later by
                        // GetTcSmTreeItemOfIoPdoEntryAndNcVariable, so the PDO lookup depends on
                        // this lookup having run.
                        ioItem = sysMan.LookupTreeItem(linkNcObj.IoItemPathName);
                    }
                    else
                    {
                        WriteReport("sysman is null or twincat project is not found.", ReportType.Error);
                    }

                    if (null != ioItem && null != NcCncMcConfig)
                    {
                        // The linked axis is searched by both the IO item path and the channel id,
                        // because one IO device can serve several channels.
                        LinkedNcCncMcItem linkedAxis = NcCncMcConfig.GetLinkedNcCncMcAxis(ioItem.PathName, drvDataChn.ChnId);
                        if (null != linkedAxis)
                        {
                            // Only the path, axis type and MC project of the linked axis are
                            // copied into the returned link description.
                            return new TcLinkTypeNcItem
                            {
                                Value = linkedAxis.SmTreeItem.PathName,
                                AxisType = linkedAxis.NcCncMcAxisType,
                                MCProject = linkedAxis.MCProject
                            };
                        }
                    }
                }

            }
            return null;
        }
        /// <summary>
        /// Set only through InitResetNcConfig, so it stays null until that method has run with a
        /// non-null sysMan.
        /// </summary>
        public NcCncMcConfig NcCncMcConfig
        {
            get;
            private set;
        }
        /// <summary>
        /// The config is created once. Later calls reset the existing instance instead of replacing
        /// it, and nothing happens while sysMan is null.
        /// </summary>
        private void InitResetNcConfig()
        {
            if (null != sysMan)
            {
                if (null == this.NcCncMcConfig)
                {
                    this.NcCncMcConfig = new NcCncMcConfig(sysMan, Reporter);
                }
                else
                {
                    this.NcCncMcConfig.InitReset();
                }
            }
        }

        /// <summary>
        /// The cached tree item is disposed before its entry is removed. A missing key is a no-op.
        /// </summary>
        private void ResetChnNcItem(int nChn)
        {
            if (chnNcItemDic.ContainsKey(nChn))
            {
                if (null != chnNcItemDic[nChn])
                {
                    chnNcItemDic[nChn].Dispose();
                    chnNcItemDic[nChn] = null;
                }
                chnNcItemDic.Remove(nChn);
            }
        }
        /// <summary>
        /// Removing the wrapper forces GetNcAxisDefWrapper to build a new one from the current NC
        /// tree item on its next call.
        /// </summary>
        private void ResetChnNcWrapper(int nChn)
        {
            if (chnNcWrapperDic.ContainsKey(nChn))
            {
                chnNcWrapperDic[nChn] = null;
                chnNcWrapperDic.Remove(nChn);
            }
        }
        /// <summary>
        /// Brings the channel's stored NC link and the per-channel caches in line with what TwinCAT
        /// reports. It then records the linked NC path in the drive status for channels 0 and 1.
        /// When sysMan is not ready, the drive status is reset instead.
        /// </summary>
        public void RefreshNcCncLink(IDriveTree drvTree)
        {
            if (sysMan != null && sysMan.IsReady == true)
            {
                if (drvTree is DMInverterChannelType)
                {
                    DMInverterChannelType drvChn = (DMInverterChannelType)drvTree;

                    TcLinkType linkNcObj = drvChn.TcLink;
                    if (linkNcObj != null)
                    {
                        TcLinkTypeNcItem crtNcItem2Chn = linkNcObj.NcItemPathName;
                        TcLinkTypeNcItem linkedNcItem = CheckAndGetLinkedInverterChannelNcItemPath(drvChn);
                        if (null != linkedNcItem)
                        {
                            // The link is rewritten only when it is new or its path changed. An
                            // unchanged link leaves both caches as they are.
                            if ((crtNcItem2Chn == null) || (crtNcItem2Chn.Value != linkedNcItem.Value))
                            {
                                // The new link is stored in the channel's TcLink, its tree item is
                                // cached for this channel, and the old wrapper is dropped so it
                                // gets rebuilt for the new axis.
                                drvChn.TcLink.NcItemPathName = crtNcItem2Chn = linkedNcItem;

                                chnNcItemDic[drvChn.ChnId] = sysMan.LookupTreeItem(crtNcItem2Chn.Value);
                                ResetChnNcWrapper(drvChn.ChnId);
                            }
                        }
                        else
                        {
                            // No linked axis was found, so the stored link is cleared and both
                            // cached entries are disposed or dropped.
                            drvChn.TcLink.NcItemPathName = crtNcItem2Chn = null;
                            ResetChnNcItem(drvChn.ChnId);
                            ResetChnNcWrapper(drvChn.ChnId);
                        }
                    }
                    else
                    {
                        ResetChnNcItem(drvChn.ChnId);
                        ResetChnNcWrapper(drvChn.ChnId);
                        WriteReport(IDriveTreeHelper.GetRootDMDrive(drvChn).Name + "has no TcLink.", ReportType.Error);
                    }

                    // TryGetValue leaves the variable null when no entry exists, so an unlinked
                    // channel records an empty path below.
                    TcSmTreeItem currentDrvTcSmTreeItem = null;
                    chnNcItemDic.TryGetValue(drvChn.ChnId, out currentDrvTcSmTreeItem);

                    // Backup current Nc/Cnc AX interface path on online device -->
                    if (drvChn.ChnId == 0)
                    {
                        // Only channel ids 0 and 1 have status fields (A and B). Other channel ids
                        // update no status path.
                        RootTcDMDrive.Status.LinkedTcNcItemPathChnA = currentDrvTcSmTreeItem != null ? currentDrvTcSmTreeItem.PathName: string.Empty;
                    }
                    else if (drvChn.ChnId == 1)
                    {
                        RootTcDMDrive.Status.LinkedTcNcItemPathChnB = currentDrvTcSmTreeItem != null ? currentDrvTcSmTreeItem.PathName : string.Empty;
                    }
                    // <--
                }
            }
            else
            {
                WriteReport("SysMan is null or not ready. The twincat project might not be found.", ReportType.Error);
                RootTcDMDrive.Status.Reset();
            }
        }

        /// <summary>
        /// Returns the numeric object id of the cached NC tree item of the channel. It gives null
        /// when no item is cached, the node is not a channel, or parsing fails and the exception is
        /// reported.
        /// </summary>
        public uint? GetNCCNCObjectId(IDriveTree drvTree)
        {
            try
            {
                if (drvTree is DMInverterChannelType)
                {
                    DMInverterChannelType drvChn = (DMInverterChannelType)drvTree;
                    TcSmTreeItem currentDrvTcSmTreeItem = null;
                    chnNcItemDic.TryGetValue(drvChn.ChnId, out currentDrvTcSmTreeItem);
                    if (null != currentDrvTcSmTreeItem)
                    {
                        // The first two characters of ObjectId are dropped and the rest is parsed
                        // as hexadecimal. Example: if the characters after the first two are "1A",
                        // the result is 26.
                        return uint.Parse(currentDrvTcSmTreeItem.GetTreeItem().ObjectId.Substring(2), System.Globalization.NumberStyles.AllowHexSpecifier);
                    }
                }
            }
            catch (Exception ex)
            {
                WriteReport(ex, DriveLogic.GetReportSrc(drvTree));
            }
            return null;
        }

        /// <summary>
        /// Only AX5000 and AX8000 helpers provide velocity scaling. For other helpers the result is
        /// null.
        /// </summary>
        public Tuple<double, string> GetNcCncMcVeloScaling(IDriveTree drvTree)
        {
            Tuple<double, string> veloScalingTuple = null;
            if (null != TcDriveHelper)
            {
                if (TcDriveHelper is AX5000TcHelper)
                {
                    veloScalingTuple = (TcDriveHelper as AX5000TcHelper).GetNcCncMcVeloScaling(drvTree);
                }
                else if (TcDriveHelper is AX8000TcHelper)
                {
                    veloScalingTuple = (TcDriveHelper as AX8000TcHelper).GetNcCncMcVeloScaling(drvTree);
                }
            }
            return veloScalingTuple;
        }

        // Link ItemPathName NC to current drive object again due to the change of Motor or Feedback or PDO lists.
        public void RelinkNcCncMcAxisAndMore(IDriveTree drvTree, List<ParaData> _parameters)
        {
            // Non-channel nodes are ignored. Exceptions are reported without a report source,
            // unlike the other wrappers in this file.
            try
            {
                if (drvTree is DMInverterChannelType)
                {
                    DMInverterChannelType drvChn = drvTree as DMInverterChannelType;
                    if (null != TcDriveHelper)
                    {
                        TcDriveHelper.RelinkNcCncMcAxisAndMore(drvChn, _parameters);
                    }
                }
            }
            catch (Exception ex)
            {
                WriteReport(ex);
            }
        }

        /// <summary>
        /// True only when the channel's stored IO item path resolves to an item in the current
        /// TwinCAT tree. Any exception during the lookup is reported and leaves the result false.
        /// </summary>
        public bool CanLinkNcItem(IDriveTree drvTree)
        {
            bool canLink = false;
            try
            {
                if (drvTree is DMInverterChannelType)
                {
                    DMInverterChannelType drvChn = drvTree as DMInverterChannelType;
                    if (drvChn != null && drvChn.TcLink != null && !string.IsNullOrEmpty(drvChn.TcLink.IoItemPathName))
                    {
                        canLink = sysMan.LookupTreeItem(drvChn.TcLink.IoItemPathName) != null;
                    }
                }
            }
            catch (Exception ex)
            {
                WriteReport(ex, DriveLogic.GetReportSrc(drvTree));
            }
            return canLink;
        }
        # endregion

        # region [so called private] Help Functions

        /// <summary>
        /// Get the TcSmTreeItem for process data entry and for NC variable.
        /// <param name="index">index in the Object Dictionary</param>
        /// <param name="subIndex">sub-index in the Object Dictionary</param>
        /// </summary>
        private bool GetTcSmTreeItemOfIoPdoEntryAndNcVariable(IDriveTree drvTree, int nIndex, int nSubIndex, eNcAxisComponentVarSubItem eNcAxisComponentVarSubItem, out TcSmTreeItem processDataSmTreeItem, out TcSmTreeItem ncSubVarSmTreeItem)
        {
            // Returns true only when both the PDO entry and the NC variable were found. Both out
            // values are preset to null, so callers get nulls on every failed path.
            bool ret = false;
            processDataSmTreeItem = null;
            ncSubVarSmTreeItem = null;
            try
            {

                DMInverterChannelType drvChn = null;
                if (drvTree is DMInverterChannelType)
                {
                    drvChn = (DMInverterChannelType)drvTree;
                }

                // Needs the ioItem set by CheckAndGetLinkedInverterChannelNcItemPath and a created
                // NcCncMcConfig. Without them no lookup happens and the method returns false.
                if (null != drvChn && null != ioItem && null != NcCncMcConfig)
                {
                    // The protocalType field picks the lookup. SoE entries are addressed per
                    // channel id, while CoE entries are found by index and subindex on the IO item
                    // only.
                    if (protocalType == EcProtocolType.SoE)
                    {
                        processDataSmTreeItem = GetSoEProcessDataEntryTcSmTreeItem(sysMan, drvChn.ChnId, ioItem, nIndex, nSubIndex);
                    }
                    else
                    {
                        processDataSmTreeItem = GetCoEProcessDataEntryTcSmTreeItem(sysMan, ioItem, nIndex, nSubIndex);
                    }

                    TcSmTreeItem currentChnNcItem = null;
                    chnNcItemDic.TryGetValue(drvChn.ChnId, out currentChnNcItem);
                    // The NC side needs the channel's cached NC item from RefreshNcCncLink.
                    // Without it only the PDO out value may be set, and the method still returns
                    // false.
                    if (null != processDataSmTreeItem && null != currentChnNcItem)
                    {
                        int nAX = 0;
                        // Axis index 0 is passed, so the component variable is taken from the
                        // first axis entry of the linked NC item.
                        TcSmTreeItem ncCompSmTreeItem = NcCncMcConfig.GetNcVariableTcSmTreeItem(currentChnNcItem, nAX, eNcAxisComponentVarSubItem);

                        if (null != ncCompSmTreeItem)
                        {
                            ncSubVarSmTreeItem = ncCompSmTreeItem;
                            if (eNcAxisComponentVarSubItem == eNcAxisComponentVarSubItem.NcDrive_Inputs_nInData3 || eNcAxisComponentVarSubItem == eNcAxisComponentVarSubItem.NcEncoder_Outputs_nOutData4)
                            {
                                // For these two array variables the link target is element 0 of
                                // the array, not the array itself. Example: path "P" and name
                                // "nInData3" give the lookup "P^nInData3[0]".
                                ncSubVarSmTreeItem = sysMan.LookupTreeItem(ncCompSmTreeItem.PathName + "^" + ncCompSmTreeItem.Name + "[0]");
                            }

                            ret = processDataSmTreeItem != null && ncSubVarSmTreeItem != null;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                WriteReport(ex, DriveLogic.GetReportSrc(drvTree));
            }
            return ret;
        }

        /// <summary>
        /// link an entry (identified by its Index and SubIndex) of the process data list of the drive with a NC Variable (of a NCAxis)
        /// <param name="index">index in the Object Dictionary</param>
        /// <param name="subIndex">sub-index in the Object Dictionary</param>
        /// </summary>
        internal bool LinkIoPdoEntryWithNcVariable(IDriveTree drvTree, int nIndex, int nSubIndex, eNcAxisComponentVarSubItem eNcAxisComponentVarSubItem)
        {
            // Returns true only when this call created a new link. An existing exact link, a
            // failed lookup or a reported exception all give false.
            try
            {
                TcSmTreeItem processDataSmTreeItem = null;
                TcSmTreeItem ncSubVarSmTreeItem = null;
                if (GetTcSmTreeItemOfIoPdoEntryAndNcVariable(drvTree, nIndex, nSubIndex, eNcAxisComponentVarSubItem, out processDataSmTreeItem, out ncSubVarSmTreeItem))
                {
                    // link it if it is not linked yet.
                    if (!IsVariableLinked(ncSubVarSmTreeItem, processDataSmTreeItem.PathName, checkExactPath: true))
                    {
                        sysMan.LinkVariables(processDataSmTreeItem.PathName, ncSubVarSmTreeItem.PathName);
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                WriteReport(ex, DriveLogic.GetReportSrc(drvTree));
            }
            return false;
        }

        internal bool UnLinkIoPdoEntryWithNcVariable(IDriveTree drvTree, int nIndex, int nSubIndex, eNcAxisComponentVarSubItem eNcAxisComponentVarSubItem)
        {
            try
            {
                TcSmTreeItem processDataSmTreeItem = null;
                TcSmTreeItem ncSubVarSmTreeItem = null;
                if (GetTcSmTreeItemOfIoPdoEntryAndNcVariable(drvTree, nIndex, nSubIndex, eNcAxisComponentVarSubItem, out processDataSmTreeItem, out ncSubVarSmTreeItem))
                {
                    // unlink it if it is linked.
                    if (IsVariableLinked(ncSubVarSmTreeItem, processDataSmTreeItem.PathName, checkExactPath: true))
                    {
                        // Removes the link only when an exact link exists, and returns true only
                        // in that case.
                        sysMan.UnLinkVariables(processDataSmTreeItem.PathName, ncSubVarSmTreeItem.PathName);
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                WriteReport(ex, DriveLogic.GetReportSrc(drvTree));
            }
            return false;
        }

        /// <summary>
        /// check whether an entry (identified by its Index and SubIndex) of the process data list of the drive linked with a NC Variable (of a NCAxis)
        /// <param name="index">index in the Object Dictionary</param>
        /// <param name="subIndex">sub-index in the Object Dictionary</param>
        /// </summary>
        internal bool IsIoPdoEntryLinkedWithNcVariable(IDriveTree drvTree, int nIndex, int nSubIndex, eNcAxisComponentVarSubItem eNcAxisComponentVarSubItem)
        {
            // Lookup failures count as "not linked", so false can also mean that the PDO entry or
            // NC variable could not be resolved.
            bool ret = false;
            try
            {
                TcSmTreeItem processDataSmTreeItem = null;
                TcSmTreeItem ncSubVarSmTreeItem = null;
                if (GetTcSmTreeItemOfIoPdoEntryAndNcVariable(drvTree, nIndex, nSubIndex, eNcAxisComponentVarSubItem, out processDataSmTreeItem, out ncSubVarSmTreeItem))
                {
                    ret = IsVariableLinked(ncSubVarSmTreeItem, processDataSmTreeItem.PathName, checkExactPath: true);
                }
            }
            catch (Exception ex)
            {
                WriteReport(ex, DriveLogic.GetReportSrc(drvTree));
            }
            return ret;
        }

        /// <summary>
        /// Resolves each hidden child name under the given item as "path^name". Names that do not
        /// resolve are skipped. Returns null when there are no hidden children, and a possibly
        /// empty list otherwise. The caller must pass a non-null treeItem.
        /// </summary>
        internal List<TcSmTreeItem> GetHiddenSmTreeItems(TcSmTreeItem tcSmTreeItem, TreeItem treeItem)
        {
            List<TcSmTreeItem> hiddenSmTreeItemList = null;
            if (null != treeItem.HiddenChilds && treeItem.HiddenChilds.Length > 0)
            {
                hiddenSmTreeItemList = new List<TcSmTreeItem>();
                foreach (string hidden in treeItem.HiddenChilds)
                {
                    TcSmTreeItem hiddenSmTreeItem = sysMan.LookupTreeItem(tcSmTreeItem.PathName + "^" + hidden);
                    if (null != hiddenSmTreeItem)
                    {
                        hiddenSmTreeItemList.Add(hiddenSmTreeItem);
                    }
                }
            }
            return hiddenSmTreeItemList;
        }

        /// <summary>
        /// Returns the cached NC axis wrapper of the channel and builds it on first use. Null is
        /// returned when no NC item is cached for the channel, which means RefreshNcCncLink found
        /// no link or has not run.
        /// </summary>
        public NcAxisDefWrapper GetNcAxisDefWrapper(IDriveTree drvTree, int nBlock = 0)
        {
            int nChn = 0;
            if (drvTree is DMInverterChannelType)
            {
                nChn = ((DMInverterChannelType)drvTree).ChnId;
            }

            TcSmTreeItem tcSmTreeItem = null;
            if (true == chnNcItemDic.TryGetValue(nChn, out tcSmTreeItem) && tcSmTreeItem != null)
            {
                NcAxisDefWrapper ncwrapper = null;
                // A wrapper is built only when none is cached. Because ResetChnNcWrapper removes
                // the entry, a changed link always leads to a rebuild here.
                if (false == chnNcWrapperDic.TryGetValue(nChn, out ncwrapper))
                {
                    TreeItem treeItem = tcSmTreeItem.GetTreeItem();
                    int nAx = 0;
                    int nEnc = 0;
                    // The tree item must carry an NC axis definition or a module instance.
                    // Otherwise nothing is cached and null is returned, so a later call tries
                    // again.
                    if (null != treeItem && (null != treeItem.NcAxisDef || null != treeItem.TcModuleInstance))
                    {
                        List<TcSmTreeItem> hiddenSmTreeItems = GetHiddenSmTreeItems(tcSmTreeItem, treeItem);
                        // Axis and encoder index 0 are used, matching the axis index used when
                        // resolving NC variables above.
                        chnNcWrapperDic[nChn] = ncwrapper = new NcAxisDefWrapper(tcSmTreeItem, nAx, nEnc, hiddenSmTreeItems);
                    }
                }
                return ncwrapper;
            }
            return null;
        }

        /// <summary>
        /// Lets the helper write new NC axis values for one block of the channel. It always returns
        /// a tuple, whose wrapper and tree item are null when the preconditions failed or an
        /// exception was reported.
        /// </summary>
        public Tuple<NcAxisDefWrapper, TreeItem> UpdateNcAxisDefWrapperConfig(IDriveTree drvTree, int nBlock, MDDouble umain, bool refreshDynamics, double fAccTimeInS = 1)
        {
            NcAxisDefWrapper ncwrapper = null;
            TreeItem ncAxisDefTreeItem = null;
            try
            {
                if (drvTree is DMInverterChannelType)
                {
                    DMInverterChannelType drvChn = (DMInverterChannelType)drvTree;

                    ncwrapper = GetNcAxisDefWrapper(drvChn, nBlock);
                    TcSmTreeItem currentChnNcItem = null;
                    // The block index must be inside the channel's block list, the block must be
                    // non-null, and a helper and cached NC item must exist before any update is
                    // attempted.
                    if (chnNcItemDic.TryGetValue(drvChn.ChnId, out currentChnNcItem) && currentChnNcItem != null &&
                    null != ncwrapper && drvChn.Block != null && drvChn.Block.Count > nBlock && drvChn.Block[nBlock] != null
                    && TcDriveHelper != null)
                    {
                        ncAxisDefTreeItem = currentChnNcItem.GetTreeItem();

                        bool result = TcDriveHelper.UpdateNcAxisDefWrapper(ncwrapper, currentChnNcItem, drvChn, nBlock, umain, refreshDynamics, fAccTimeInS);

                        // When the helper reports failure, the wrapper's new values are reset from
                        // the current tree item and its hidden children, so no partial update
                        // remains.
                        if (!result)
                        {
                            ncwrapper.ResetNewValue(currentChnNcItem, GetHiddenSmTreeItems(currentChnNcItem, ncAxisDefTreeItem));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                WriteReport(ex, DriveLogic.GetReportSrc(drvTree));
            }
            return new Tuple<NcAxisDefWrapper, TreeItem>(ncwrapper, ncAxisDefTreeItem);
        }

        internal void SetNcAxisDefWrapperNewUnitWithLoad(NcAxisDefWrapper ncwrapper, InverterChannelTypeBlockLoad load)
        {
            if (null != ncwrapper && null != load)
            {
                // The load's feed constant unit is written as the axis unit's new value and then
                // read back as display text in the current culture.
                var newValueString = ncwrapper.SetParameter(NcAxisDefWrapper.AxisParam_Unit, NcAxisDefWrapper.NCWhichValue.NewValue, load.FeedConstantUnit)?.GetDisplayValue(NcAxisDefWrapper.NCWhichValue.NewValue, currentCulture);
                // If the read-back text is null or empty, the raw unit string of the load is used
                // as NewUnit instead.
                ncwrapper.NewUnit = !String.IsNullOrEmpty(newValueString) ? newValueString : load.FeedConstantUnit;
            }
        }
        #endregion
    }
}
