/*
 * Adds diagnosis, motor-data and operation-mode services to the TwinCAT logic class, mostly by
 * forwarding to the device-specific TcDriveHelper. Most device-facing calls first check that
 * TwinCAT is started and the root drive is online, then pick a branch by the helper's concrete
 * type (AX8000, AX5000, EL70xx) or by the EtherCAT protocol range CoE_DS402 up to, but not
 * including, SoE. The DiagManager is created lazily, and its layout depends on the helper and
 * protocol present at first access. SortDMDiagMessages turns the ring-buffered diagnosis log into
 * a newest-first list. The operation-mode and NC methods either restore start-up or default values
 * and then let the helper apply them, or rewrite the NC drive control word and read it back to
 * check it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace CalreTra.TcDriveManagerLib
{
    using CalreTra.TcDriveBase;
    using CalreTra.TcBaseData;

    using System.Xml.Serialization;

    using TwinCAT.Ads;
    using System.IO.Compression;
    using DMReportTypes = System.Collections.Generic.List<ReportType>;
    using System.Threading.Tasks;


    public partial class TwinCATLogic : DMReportable, IDisposable
    {
        /// <summary>
        /// Only AX8000 helpers supply extra device info. Null is returned when the target is
        /// offline, when the helper is of another type, and when an exception occurs; exceptions
        /// are reported rather than thrown.
        /// </summary>
        public async Task<List<Tuple<string, string>>> UpdateExtraDeviceInfos(IDriveTree drvTree, List<ParaData> _parameters)
        {
            try
            {
                if (!this.IsTargetTwinCATStarted() || !this.RootTcDMDrive.Status.IsDriveOnline) return null;
                // The null test is implied by the type test, which is false for null.
                if (this.TcDriveHelper != null && this.TcDriveHelper is AX8000TcHelper)
                {
                    return await ((AX8000TcHelper)this.TcDriveHelper).UpdateExtraDeviceInfos(drvTree, _parameters);
                }
            }
            catch (Exception ex)
            {
                this.WriteReport(ex, DriveLogic.GetReportSrc(drvTree), false);
            }
            return null;
        }
        #region Diagnosis

        /// <summary>
        /// Built on first access only, so the helper and protocol in place at that moment fix the
        /// layout for the life of the object. Later changes to either do not reconfigure it.
        /// </summary>
        public DiagManager DiagManager
        {
            get
            {
                if (null == this.diagManager)
                {
                    this.diagManager = new DiagManager();
                    // AX5000 keeps a separate message collection per channel in a dictionary keyed
                    // by int, with the newest entry first. The single shared collection is cleared
                    // so that only one layout is active.
                    if (null != this.TcDriveHelper && this.TcDriveHelper is AX5000TcHelper)
                    {
                        this.diagManager.IsLatestMessageOnTop = true;
                        if (null != this.diagManager.DiagMessageColBase) this.diagManager.DiagMessageColBase = null;
                        if (null == this.diagManager.ChnDiagMessageColsDic) this.diagManager.ChnDiagMessageColsDic = new Dictionary<int, DMDiagMessageColBase>();
                    }
                    else if (this.ProtocalType >= EcProtocolType.CoE_DS402 && this.ProtocalType < EcProtocolType.SoE)
                    {
                        // CoE devices use one shared collection that SortDMDiagMessages reads
                        // from, oldest first in storage order, so the dictionary is dropped. For
                        // any other protocol the new manager keeps its own defaults.
                        this.diagManager.IsLatestMessageOnTop = false;
                        if (null == this.diagManager.DiagMessageColBase) this.diagManager.DiagMessageColBase = new DMDiagMessageColBase();
                        if (null != this.diagManager.ChnDiagMessageColsDic) this.diagManager.ChnDiagMessageColsDic = null;
                    }
                }
                return this.diagManager;
            }
        }

        /// <summary>
        /// When the target is offline, the cached messages are cleared rather than left stale, and
        /// no helper call is made. Exceptions are reported, not rethrown.
        /// </summary>
        public async Task UpdateDiagManager(IDriveTree drvTree)
        {
            try
            {
                if (!this.IsTargetTwinCATStarted() || !this.RootTcDMDrive.Status.IsDriveOnline)
                {
                    diagManager.Clear();
                    return;
                }
                if (this.TcDriveHelper != null)
                {
                    await this.TcDriveHelper.UpdateDiagManager(drvTree);
                }
            }
            catch (Exception ex)
            {
                this.WriteReport(ex, DriveLogic.GetReportSrc(drvTree), false);
            }
        }

        /// <summary>
        /// Returns the messages newest first. Message ids run from 0 to MessageCount-1 and wrap
        /// like a ring once MessageCount reaches MaxMessageCount, so the newest message is not
        /// always the highest id. Each id is found with a linear search, and ids with no stored
        /// item are skipped.
        /// </summary>
        public List<DMDiagMessageType> SortDMDiagMessages(DMDiagMessageColBase diagMessageColModel, bool isLatestMessageOnTop, bool onlyNewMessages, bool onlyActualMessages = false)
        {
            // Null is returned for a null model, an empty log, or a log holding more items than
            // MessageCount.
            if (null != diagMessageColModel && diagMessageColModel.LogDiagItems.Count > 0 && diagMessageColModel.LogDiagItems.Count <= diagMessageColModel.MessageCount)
            {
                // New-message mode returns only the ids after the newest acknowledged one. It
                // returns early, so onlyActualMessages has no effect here, and the result can be
                // empty but not null.
                if (onlyNewMessages && null != diagMessageColModel.NewestAcknowledgedMessageId)
                {
                    List<DMDiagMessageType> diagMessages_NewnowledgedMessages = new List<DMDiagMessageType>();
                    // The buffer is full, so ids may have wrapped. If the newest id equals the
                    // acknowledged id, nothing is new and the list stays empty.
                    if (diagMessageColModel.MessageCount == diagMessageColModel.MaxMessageCount)
                    {
                        // No wrap since the acknowledgement. Example: newest 7 and acknowledged 4
                        // yield ids 7, 6, 5.
                        if (diagMessageColModel.NewestMessageId > diagMessageColModel.NewestAcknowledgedMessageId.Value)
                        {
                            for (int j = diagMessageColModel.NewestMessageId; j >= diagMessageColModel.NewestAcknowledgedMessageId.Value + 1; j--)
                            {
                                DMDiagMessageType diagMessage = diagMessageColModel.LogDiagItems.FirstOrDefault(d => d.Id == j);
                                if (null != diagMessage) diagMessages_NewnowledgedMessages.Add(diagMessage);
                            }
                        }
                        else if (diagMessageColModel.NewestMessageId < diagMessageColModel.NewestAcknowledgedMessageId.Value)
                        {
                            // Wrapped since the acknowledgement. First take ids from the newest
                            // down to 0, then from the top of the ring down to acknowledged+1.
                            // Example: MessageCount 10, newest 2 and acknowledged 7 yield 2, 1, 0,
                            // 9, 8.
                            for (int j = diagMessageColModel.NewestMessageId; j >= 0; j--)
                            {
                                DMDiagMessageType diagMessage = diagMessageColModel.LogDiagItems.FirstOrDefault(d => d.Id == j);
                                if (null != diagMessage) diagMessages_NewnowledgedMessages.Add(diagMessage);
                            }
                            // Skipped when the acknowledged id is already the top slot, since no
                            // ids lie above it.
                            if (diagMessageColModel.NewestAcknowledgedMessageId.Value + 1 < diagMessageColModel.MessageCount)
                            {
                                for (int j = diagMessageColModel.MessageCount - 1; j >= (diagMessageColModel.NewestAcknowledgedMessageId.Value + 1); j--)
                                {
                                    DMDiagMessageType diagMessage = diagMessageColModel.LogDiagItems.FirstOrDefault(d => d.Id == j);
                                    if (null != diagMessage) diagMessages_NewnowledgedMessages.Add(diagMessage);
                                }
                            }
                        }

                    }
                    else if (diagMessageColModel.NewestMessageId < diagMessageColModel.MessageCount)
                    {
                        // The buffer is not full yet, so no wrap can occur. Only ids above the
                        // acknowledged one count, and a newest id at or below it yields an empty
                        // list.
                        if (diagMessageColModel.NewestMessageId > diagMessageColModel.NewestAcknowledgedMessageId.Value)
                        {
                            for (int j = diagMessageColModel.NewestMessageId; j >= diagMessageColModel.NewestAcknowledgedMessageId.Value + 1; j--)
                            {
                                DMDiagMessageType diagMessage = diagMessageColModel.LogDiagItems.FirstOrDefault(d => d.Id == j);
                                if (null != diagMessage) diagMessages_NewnowledgedMessages.Add(diagMessage);
                            }
                        }
                    }
                    return diagMessages_NewnowledgedMessages;
                }
                // Full listing of all stored messages.
                List<DMDiagMessageType> diagMessages = new List<DMDiagMessageType>();
                // With latest-on-top, the AX5000 layout, the stored order is already newest first
                // and is copied as is.
                if (isLatestMessageOnTop)
                {
                    diagMessages.AddRange(diagMessageColModel.LogDiagItems);
                }
                else
                {
                    // Otherwise walk the ring backwards from the newest id. Example with a full
                    // buffer of 10 and newest 3: 3, 2, 1, 0, then 9 down to 4.
                    for (int j = diagMessageColModel.NewestMessageId; j >= 0; j--)
                    {
                        DMDiagMessageType diagMessage = diagMessageColModel.LogDiagItems.FirstOrDefault(d => d.Id == j);
                        if (null != diagMessage) diagMessages.Add(diagMessage);
                    }
                    // The second pass runs only when the buffer is full and there are ids above
                    // the newest one, that is, when the ring has wrapped.
                    if (diagMessageColModel.MessageCount == diagMessageColModel.MaxMessageCount && (diagMessageColModel.NewestMessageId + 1) < diagMessageColModel.MessageCount)
                    {
                        for (int j = diagMessageColModel.MessageCount - 1; j >= (diagMessageColModel.NewestMessageId + 1); j--)
                        {
                            DMDiagMessageType diagMessage = diagMessageColModel.LogDiagItems.FirstOrDefault(d => d.Id == j);
                            if (null != diagMessage) diagMessages.Add(diagMessage);
                        }
                    }
                }
                // Keeps the leading run of messages up to, but excluding, the first clear or
                // disconnect marker, so only entries newer than the last clear remain. If the
                // first entry is a marker, the result is empty.
                if (onlyActualMessages)
                {
                    List<DMDiagMessageType> actualDiagMessages = new List<DMDiagMessageType>();
                    foreach (DMDiagMessageType diagMessage in diagMessages)
                    {
                        if (diagMessage.DiagCode == (uint)Const.NoDiagMessage) break;// clear messages
                        if (diagMessage.DiagCode == (uint)Const.DiscDriveMessage) break;// clear messages
                        actualDiagMessages.Add(diagMessage);
                    }
                    return actualDiagMessages;
                }
                return diagMessages;
            }
            return null;
        }

        /// <summary>
        /// Filter for the per-channel view; it returns true whenever the option is off. SlotGroupId
        /// is 1-based for channels while ChannelId is 0-based: channel 0 matches slot group 1.
        /// </summary>
        public bool CheckAgainstIsShowOnlyCurrentChannelDiag(DMDiagMessageType dmDiagMessage, bool isShowOnlyCurrentChannelDiags, IDriveTree drvTree,int? ChannelId)
        {
            if (isShowOnlyCurrentChannelDiags)
            {
                // On a channel view, messages without a slot group or with group 0 are treated as
                // device-wide and always shown.
                if (null != ChannelId)
                {
                    if (null == dmDiagMessage.SlotGroupId) return true;
                    if (dmDiagMessage.SlotGroupId.Value == 0) return true;
                    int chnId = ChannelId.Value;
                    // Any other slot group must belong to this channel. Example: ChannelId 1
                    // accepts only SlotGroupId 2.
                    if (dmDiagMessage.SlotGroupId.Value != chnId + 1) return false;
                }
                else if (drvTree is DMInverterTypeDevice)
                {
                    // On the inverter device node, with no channel, channel-specific messages
                    // (slot group above 0) are hidden and only device-wide ones stay.
                    if (dmDiagMessage.SlotGroupId.HasValue)
                    {
                        if (dmDiagMessage.SlotGroupId.Value > 0) return false;
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// Acknowledges diagnosis messages for CoE devices only. It reads object 0x10F3 from the
        /// device, then writes its subindex item at position 2 back into the item at position 3.
        /// Offline targets, other protocols, a missing object, a failed upload and exceptions all
        /// give false.
        /// </summary>
        public async Task<bool> AckDiagMessages()
        {
            try
            {
                if (!this.IsTargetTwinCATStarted() || !this.RootTcDMDrive.Status.IsDriveOnline) return false;
                // The object definition comes from the offline parameter list. Its item list is
                // filled by the upload below.
                List<ParaData> _parameters = this.GetOfflineParameterlist();
                if (this.ProtocalType >= EcProtocolType.CoE_DS402 && this.ProtocalType < EcProtocolType.SoE)
                {
                    int nIndex = 0x10F3;
                    CoEData coeData = (CoEData)_parameters.FirstOrDefault(p => ((CoEData)p).Index == nIndex);
                    if (null != coeData)
                    {
                        long lRet = await this.UploadParameter(coeData, null);
                        // An upload result of 0 counts as success. More than five items must be
                        // present before positions 2 and 3 are used.
                        if (0 == lRet && coeData.Items.Count > 5)
                        {
                            // Read in US English with the first flag set, then written back with
                            // the current culture below.
                            string strCurrentDiagnosisHistorySubindexValue = ((CoEDataItem)coeData.Items[2]).GetDisplayValue(WhichValue.ActValue, Extra.LCID_us_English, true, false);
                            if (!string.IsNullOrEmpty(strCurrentDiagnosisHistorySubindexValue))
                            {
                                CoEDataItem dataItem = (CoEDataItem)coeData.Items[3];
                                dataItem.SetDisplayValue(WhichValue.SetValue, strCurrentDiagnosisHistorySubindexValue, currentCulture, true, true);
                                // Only the single item is downloaded. A null or invalid verify
                                // result gives false.
                                VerifyResult result = await this.DownloadParameter(dataItem, null, false, false);
                                return null != result && result.IsValid;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                this.WriteReport(ex);
            }
            return false;
        }

        /// <summary>
        /// Unlike most wrappers here, this has no try/catch, so exceptions from the helper reach
        /// the caller. Null means offline or no helper.
        /// </summary>
        public async Task<List<DMDiagMessageType>> RefreshLatestDeviceErrs(IDriveTree drvTree,int?ChannelId)
        {
            if (!this.IsTargetTwinCATStarted() || !this.RootTcDMDrive.Status.IsDriveOnline) return null;
            if (null != this.TcDriveHelper)
            {
                return await this.TcDriveHelper.RefreshLatestDeviceErrs(drvTree, ChannelId);
            }
            return null;
        }
        #endregion

        /// <summary>
        /// No online check is made here; any such check is left to the helper.
        /// </summary>
        public async Task UpdateWatchLog(TcDMDriveWatchLog watchLog)
        {
            if (null != this.TcDriveHelper)
            {
                await this.TcDriveHelper.UpdateWatchLog(watchLog);
            }
        }

        /// <summary>
        /// Returns the motor parameter and an interpolation flag. AX8000 and AX5000 helpers compute
        /// both themselves. Any other helper falls back to the motor database lookup below, and
        /// there the flag stays false. With no helper the result is (null, false).
        /// </summary>
        public async Task<Tuple<DSParameterType,bool>> TryGetChannelMotorMFiFromDevice(IDriveTree drvTree, int nBlock, List<ParaData> _parameters, WhichValue whichValue)
        {
            bool bHasInterpolation = false;
            DSParameterType motorMFi = null;
            if (null != this.TcDriveHelper)
            {
                if (this.TcDriveHelper is AX8000TcHelper)
                {
                    return await ((AX8000TcHelper)this.TcDriveHelper).TryGetChannelMotorMFiFromDevice(drvTree, nBlock, _parameters, whichValue);
                }
                else if (this.TcDriveHelper is AX5000TcHelper)
                {
                    return await ((AX5000TcHelper)this.TcDriveHelper).TryGetChannelMotorMFiFromDevice(drvTree, nBlock, _parameters, whichValue);
                }
                else
                {
                    // Takes whichever of Inrms or Iprms appears first in the motor's database
                    // parameters.
                    motorMFi = await this.TryGetChannelMotorParameterTypeFromDevice(drvTree, nBlock, _parameters, whichValue, DataNameType.Inrms, DataNameType.Iprms);
                }
            }
            return new Tuple<DSParameterType, bool>(motorMFi, bHasInterpolation);
        }

        /// <summary>
        /// An empty or null name list returns null without touching the device.
        /// </summary>
        private async Task<DSParameterType> TryGetChannelMotorParameterTypeFromDevice(IDriveTree drvTree, int nBlock, List<ParaData> _parameters, WhichValue whichValue, params DataNameType[] paraTypes)
        {
            DSParameterType ret = null;
            if (null != paraTypes && paraTypes.Length > 0)
            {
                DMMotorType motor = await this.TryGetChannelMotorFromDevice(drvTree, nBlock, _parameters, whichValue);
                if (null != motor && null != motor.DatabaseParameters)
                {
                    // The match follows the motor's parameter order, not the order of paraTypes,
                    // so the first matching parameter wins.
                    ret = motor.DatabaseParameters.FirstOrDefault(p => paraTypes.Contains(p.Name));
                }
            }
            return ret;
        }

        /// <summary>
        /// Thin forwarders like this and the two below return null when no helper exists and do not
        /// check the online state themselves.
        /// </summary>
        public async Task<DMMotorType> TryGetChannelMotorFromDevice(IDriveTree drvTree, int nBlock, List<ParaData> _parameters, WhichValue whichValue)
        {
            if (null != this.TcDriveHelper)
            {
                return await this.TcDriveHelper.TryGetChannelMotorFromDevice(drvTree, nBlock, _parameters, whichValue);
            }
            return null;
        }

        public async Task<DMBrakeType> TryGetChannelMotorBrakeFromDrive(IDriveTree drvTree, int nBlock, List<ParaData> _parameters, WhichValue whichValue)
        {
            if (null != this.TcDriveHelper)
            {
                return await this.TcDriveHelper.TryGetChannelMotorBrakeFromDrive(drvTree, nBlock, _parameters, whichValue);
            }
            return null;
        }

        public async Task<DMFeedbackType> TryGetChannelFeedbackFromDevice(IDriveTree drvTree, int nBlock, List<ParaData> _parameters, FeedbackTypeFeedbackUse feedbackUse, WhichValue whichValue)
        {
            if (null != this.TcDriveHelper)
            {
                return await this.TcDriveHelper.TryGetChannelFeedbackFromDevice(drvTree, nBlock, _parameters, feedbackUse, whichValue);
            }
            return null;
        }

        /// <summary>
        /// Only read here. The instance is passed to the helper, which updates it for one channel.
        /// </summary>
        public DSLAccess DSLAccess { get; private set; }

        /// <summary>
        /// Works only on channel nodes, because the helper needs the channel id. Device nodes,
        /// offline targets and a missing helper give false.
        /// </summary>
        public async Task<bool> UpdateDSLAccess(IDriveTree drvTree)
        {
            if (!this.IsTargetTwinCATStarted() || !this.RootTcDMDrive.Status.IsDriveOnline) return false;
            if (null != this.TcDriveHelper)
            {
                if (drvTree is DMInverterChannelType)
                {
                    return await this.TcDriveHelper.UpdateDSLAccess(this.DSLAccess, ((DMInverterChannelType)drvTree).ChnId);
                }
            }
            return false;
        }

        /// <summary>
        /// get operation mode command parameters
        /// </summary>
        /// <returns>Item1: ParamData,  Item2:log file existed</returns>
        public List<Tuple<ParaData, bool>> GetOperationModeParameters(IDriveTree drvTree,List<ParaData> _parameters)
        {
            try
            {
                if (null != drvTree && null != this.TcDriveHelper)
                {
                    return this.TcDriveHelper.GetOperationModeParameters(drvTree,_parameters);
                }
            }
            catch (Exception ex)
            {
                this.WriteReport(ex, DriveLogic.GetReportSrc(drvTree), false);
            }
            return null;
        }

        /// <summary>
        /// set firstOperationModePara to IEC as preset operation mode parameter,  isParaReallyExisted indicated whether it exists in parameter/log file
        /// </summary>
        public bool SetOperationModeParameter(IDriveTree drvTree, ParaData operationModePara, bool isParaReallyExisted, out bool isNcParaSet)
        {
            isNcParaSet = false;
            try
            {
                if (null != drvTree && null != this.TcDriveHelper)
                {
                    return this.TcDriveHelper.SetOperationModeParameter(drvTree, operationModePara, isParaReallyExisted, out isNcParaSet);
                }
            }
            catch (Exception ex)
            {
                this.WriteReport(ex, DriveLogic.GetReportSrc(drvTree), false);
            }
            return false;
        }

        /// <summary>
        /// Restores an operation-mode parameter to its start-up value or, failing that, its
        /// default, and then lets the helper apply it as SetOperationModeParameter does.
        /// isNcParaSet stays false on every path that does not reach the helper.
        /// </summary>
        public bool ResetOperationModeParameter(IDriveTree drvTree, ParaData operationModePara, bool isParaReallyExisted, out bool isNcParaSet)
        {
            isNcParaSet = false;
            try
            {
                if (null != drvTree && null != this.TcDriveHelper)
                {
                    bool isOperationSetSuccess = false;

                    // CoE items look up a start-up init command, first at device level and then in
                    // the module of their slot. Parameters that are neither CoE nor SoE on a
                    // channel leave the success flag false and are never passed to the helper.
                    if (operationModePara is CoEDataItem)
                    {
                        CoEDataItem coeDataItem = (CoEDataItem)operationModePara;
                        byte[] data = null;

                        // The module lookup sits inside this check, so it is reached only when the
                        // device has a CoE init command list.
                        if (null != this.ParaManager?.EtherCatDevice?.Mailbox?.CoE?.InitCmd)
                        {
                            // Index and subindex are compared after parsing their hex or decimal
                            // strings. An item without a subindex never matches a device-level
                            // command.
                            DeviceTypeMailboxCoEInitCmd initCmd = this.ParaManager.EtherCatDevice.Mailbox.CoE.InitCmd.FirstOrDefault(s => !string.IsNullOrEmpty(s.Index) && Extra.ParseHexDecStringToInt(s.Index)==coeDataItem.Index
                                                                                                                                  && !string.IsNullOrEmpty(s.SubIndex) && coeDataItem.SubIndex.HasValue && Extra.ParseHexDecStringToInt(s.SubIndex)== coeDataItem.SubIndex.Value);
                            if (null != initCmd)
                            {
                                data = initCmd.Data?.Value;
                            }
                            else if (coeDataItem.SlotId.HasValue && coeDataItem.ModuleIndent.HasValue)
                            {
                                // Module-level fallback for items in a slot. Both the slot and the
                                // module type must resolve.
                                SlotType slot = this.ParaManager.EtherCatDevice.Slots?.Slot[coeDataItem.SlotId.Value];
                                ModuleType module = this.ParaManager.LookupModuleType(coeDataItem.ModuleIndent.Value);
                                if (null != slot && null != module)
                                {
                                    // Module init commands are keyed by the object's profile index
                                    // from the top-level parameter, not the item's own index. A
                                    // missing subindex is treated as 0.
                                    CoEData topPara = (CoEData)coeDataItem.GetTopPara();
                                    ObjectTypeIndex indexInModule = topPara.ObjectInProfile.Index;
                                    int subIndexInModule = coeDataItem.SubIndex.HasValue ? coeDataItem.SubIndex.Value : 0;

                                    if (null != indexInModule && null != module.Mailbox?.CoE?.InitCmd)
                                    {
                                        ModuleTypeMailboxCoEInitCmd initCmdInModule = module.Mailbox.CoE.InitCmd.FirstOrDefault(p => Extra.ParseHexDecStringToInt(p.Index.Value) == Extra.ParseHexDecStringToInt(indexInModule.Value) && Extra.ParseHexDecStringToInt(p.SubIndex) == subIndexInModule);
                                        if (null != initCmdInModule)
                                        {
                                            data = initCmdInModule.Data?.Value;
                                        }
                                    }
                                }
                            }
                        }
                        // Start-up bytes win over the default. A conversion exception is swallowed
                        // and counts as failure.
                        if (null != data)
                        {
                            try
                            {
                                coeDataItem.SetValueFromBinaryArr(WhichValue.SetValue, data);
                                isOperationSetSuccess = true;
                            }
                            catch
                            {
                                isOperationSetSuccess = false;
                            }
                        }
                        else
                        {
                            // With no start-up data, the default value is copied into the set
                            // value by round-tripping it through its display string in the current
                            // culture.
                            string defaultValueInStrFormat = coeDataItem.GetDisplayValue(WhichValue.DefaultValue, this.currentCulture.LCID, true, false);
                            isOperationSetSuccess = coeDataItem.SetDisplayValue(WhichValue.SetValue, defaultValueInStrFormat, this.currentCulture, true, true);
                        }
                    }
                    else if (operationModePara is SoEData && drvTree is DMInverterChannelType)
                    {
                        // SoE init commands are matched on both IDN and channel, so each channel
                        // of a multi-axis drive gets its own start-up value.
                        DMInverterChannelType drvChannel = (DMInverterChannelType)drvTree;
                        SoEData soeData = (SoEData)operationModePara;
                        DeviceTypeMailboxSoEInitCmd initCmd = null;
                        if (null != this.ParaManager?.EtherCatDevice?.Mailbox?.SoE?.InitCmd)
                        {
                            initCmd = this.ParaManager.EtherCatDevice.Mailbox.SoE.InitCmd.FirstOrDefault(s => s.IDN == soeData.Index && s.Chn == drvChannel.ChnId);
                        }
                        if (null != initCmd)
                        {
                            try
                            {
                                soeData.SetValueFromStartuplistBinaryArr(drvChannel.ChnId, WhichValue.SetValue, initCmd.Data, this.currentCulture);
                                isOperationSetSuccess = true;
                            }
                            catch
                            {
                                isOperationSetSuccess = false;
                            }
                        }
                        else
                        {
                            // Same default fallback as for CoE, done per channel.
                            string defaultValueInStrFormat = soeData.GetDisplayValue(drvChannel.ChnId, WhichValue.DefaultValue, this.currentCulture.LCID, false);
                           isOperationSetSuccess = soeData.SetDisplayValue(drvChannel.ChnId, WhichValue.SetValue, defaultValueInStrFormat, this.currentCulture, true);
                        }
                    }

                    // The helper is called only after the set value is prepared successfully. Its
                    // result becomes the return value.
                    if (isOperationSetSuccess)
                    {
                        isOperationSetSuccess = this.TcDriveHelper.SetOperationModeParameter(drvTree, operationModePara, isParaReallyExisted, out isNcParaSet);
                    }

                    return isOperationSetSuccess;
                }
            }
            catch (Exception ex)
            {
                this.WriteReport(ex, DriveLogic.GetReportSrc(drvTree), false);
            }
            return false;
        }

        /// <summary>
        /// Switches bit 8 (0x100) of the NC axis DriveControlDWord and writes it back as XML, then
        /// returns whether the value read back matches. False is returned on any error, on missing
        /// tree data, on an unknown mode, and when the bit already has the wanted state, because no
        /// write is made then.
        /// </summary>
        internal bool SetNcDriveFollowingErrorMode(TcSmTreeItem ncTcSmTreeItem, NcDriveFollowingErrorMode eDrvFollingErrorMode)
        {
            try
            {
                if (null != ncTcSmTreeItem)
                {
                    TreeItem ncTreeItem = ncTcSmTreeItem.GetTreeItem();
                    if (null != ncTreeItem && null != ncTreeItem.NcAxisDef && null != ncTreeItem.NcAxisDef.Drive)
                    {
                        NcAxisDefTypeDrive drive = ncTreeItem.NcAxisDef.Drive.FirstOrDefault();
                        if (null != drive && !string.IsNullOrEmpty(drive.DrvParam.DriveControlDWord))
                        {
                            // The stored string may be hex or decimal and is parsed into a ulong.
                            ulong uOldDriveControlDWord = Extra.ParseHexDecStringToUlong(drive.DrvParam.DriveControlDWord);
                            ulong uTargetDriveControlDWord = 0;
                            if (NcDriveFollowingErrorMode.Intern == eDrvFollingErrorMode)
                            {
                                // Clears bit 8. The mask is a 32-bit constant widened to ulong, so
                                // any bits above bit 31 are cleared as well. Example: 0x123
                                // becomes 0x23.
                                uTargetDriveControlDWord = uOldDriveControlDWord & 0xFFFFFEFF;
                            }
                            else if (NcDriveFollowingErrorMode.Extern == eDrvFollingErrorMode)
                            {
                                // Sets bit 8. Example: 0x23 becomes 0x123.
                                uTargetDriveControlDWord = uOldDriveControlDWord | 0x100;
                            }
                            else
                            {
                                uTargetDriveControlDWord = uOldDriveControlDWord;
                            }

                            // Formatted as an eight-digit hex literal with the #x prefix, for
                            // example #x00000123.
                            string strTargetDriveControlDWord = string.Format("#x{0:X8}", uTargetDriveControlDWord);
                            // Writing only on a real change keeps the project untouched when the
                            // bit is already right.
                            if (!string.IsNullOrEmpty(strTargetDriveControlDWord) && uOldDriveControlDWord != uTargetDriveControlDWord)
                            {
                                string ncSettingInXml = $"<TreeItem><NcAxisDef><Drive><DrvParam><DriveControlDWord>{strTargetDriveControlDWord}</DriveControlDWord></DrvParam></Drive></NcAxisDef></TreeItem>";

                                // Only the DriveControlDWord path is sent, nested in its TreeItem
                                // elements, so other NC drive settings are left as they were.
                                EnsureConsumeXml(ncTcSmTreeItem, ncSettingInXml);
                                // The tree item is fetched again so the check reads what the
                                // system manager actually stored, not the local copy.
                                ncTreeItem = ncTcSmTreeItem.GetTreeItem();

                                ulong uDrvControlDWord = Extra.ParseHexDecStringToUlong(ncTreeItem.NcAxisDef.Drive.FirstOrDefault().DrvParam.DriveControlDWord);
                                return (uDrvControlDWord == uTargetDriveControlDWord);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                this.WriteReport(ex);
            }
            return false;
        }


        /// <summary>
        /// The names come only for channel nodes with process data available and an EL70xx helper.
        /// Any other case gives null.
        /// </summary>
        public List<string> GetPredifinedPDOAssignmentNames(IDriveTree drvTree)
        {
            if (null != drvTree && drvTree is DMInverterChannelType && this.ProcessData != null)
            {
                if (this.TcDriveHelper is EL70xxTcHelper)
                {
                    return ((EL70xxTcHelper)this.TcDriveHelper).GetPredifinedPDOAssignmentNames(drvTree);
                }
            }
            return null;
        }
    }
}
