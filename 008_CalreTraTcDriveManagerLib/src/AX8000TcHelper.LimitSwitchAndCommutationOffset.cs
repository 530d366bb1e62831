/*
 * Maps position limit switches between a channel's drive tree and its CoE parameters, builds the
 * command models offered for a channel or an AX8820 drive, and runs the commutation offset
 * measurement. Reading fills the channel's PositionLimitSwitch list, one switch per direction,
 * from the configuration and input number parameters. Writing does the reverse: it sets those
 * parameters, adds or removes their startup list init commands, and saves the list only when
 * something changed and no error occurred. For commands, GetCommandModelList collects models whose
 * CoE objects exist and ExecuteDriveCommand dispatches them by action name. The commutation offset
 * run writes subindex 1 of the command object, waits on subindex 2 for completion and decodes the
 * response read from subindex 3.
 */
using CalreTra.TcBaseData;
using Privalix.TcDriveCommon;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace CalreTra.TcDriveManagerLib
{
    // TC HELPER
    public partial class AX8000TcHelper : CalreTra.TcDriveManagerLib.CoETcDriveHelperBase, CalreTra.TcDriveManagerLib.ITcDriveHelper
    {
        /// <summary>
        /// Removes an entry from the process data of the given sync managers only when
        /// IsEntryIncluded reports it as present, and counts a change only when RemoveEntry returns
        /// a non-null result. Item1 of the pair is the object index and Item2 the subindex.
        /// </summary>
        private void EnsureRemoveProbeUnitProcessDataEntry(Tuple<int, int> indexSubIndexPair, int[] sms, ref int nChangeCount)
        {
            int index = indexSubIndexPair.Item1;
            int subIndex = indexSubIndexPair.Item2;

            bool? isExist = TcLogic.ProcessData.IsEntryIncluded(index, subIndex, sms, false, null);
            // A null answer from IsEntryIncluded is treated like false, so nothing is removed and
            // the counter stays unchanged.
            if (isExist != null && isExist.Value == true)
            {
                if (TcLogic.ProcessData.RemoveEntry(index, subIndex, sms, null) != null)
                {
                    nChangeCount++;
                }
            }

        }


        #region Limit Switch Helper
        /// <summary>
        /// Works only on a DMInverterChannelType node. For each direction, an existing list entry
        /// keeps its other fields and only has Configuration and InputNo overwritten. A missing
        /// entry is added as a new object. When the configuration parameter can't be found,
        /// GetLimitSwitchFromPara returns null and that direction's entry is left as it was.
        /// </summary>
        private async Task UpdateLimitSwitchFromPara(IDriveTree drvTree, List<ParaData> _parameters)
        {
            if (drvTree != null && drvTree is DMInverterChannelType && _parameters != null)
            {
                DMInverterChannelType chnTree = (DMInverterChannelType)drvTree;
                int nChn = chnTree.ChnId;

                if (chnTree.PositionLimitSwitch == null)
                {
                    chnTree.PositionLimitSwitch = new List<PositionLimitSwitchType>();
                }

                // Pass 0 is the positive switch and pass 1 the negative one, and i is also the
                // parameter name suffix. This matches TrySetLimitSwitchParameter, which writes
                // Negative with suffix "1" and anything else with "0".
                for (int i = 0; i < 2; i++)
                {
                    PositionLimitSwitchTypeDirection positionLimitSwitchTypeDirection = PositionLimitSwitchTypeDirection.Positive;
                    if (i == 1)
                    {
                        positionLimitSwitchTypeDirection = PositionLimitSwitchTypeDirection.Negative;
                    }
                    PositionLimitSwitchType psType = await GetLimitSwitchFromPara(drvTree, _parameters, positionLimitSwitchTypeDirection, i, WhichValue.SetValue);
                    if (psType != null)
                    {
                        PositionLimitSwitchType findPsType = chnTree.PositionLimitSwitch.FirstOrDefault(l => l.Direction == positionLimitSwitchTypeDirection);
                        if (findPsType == null)
                        {
                            chnTree.PositionLimitSwitch.Add(psType);
                        }
                        else
                        {
                            findPsType.Configuration = psType.Configuration;
                            findPsType.InputNo = psType.InputNo;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// The parameter names are built by appending the switch number to the configured prefixes,
        /// e.g. nSwitchNr 1 gives the LimitSwitch_Configuration_n name followed by "1". Returns
        /// null when the node is not a channel, the list is null or the configuration parameter is
        /// absent. When the value can't be read, the object from NewLimitSwitchType is returned
        /// with its default settings.
        /// </summary>
        private async Task<PositionLimitSwitchType> GetLimitSwitchFromPara(IDriveTree drvTree, List<ParaData> _parameters, PositionLimitSwitchTypeDirection direction, int nSwitchNr, WhichValue wv)
        {
            if (drvTree != null && drvTree is DMInverterChannelType && _parameters != null)
            {
                string strN = nSwitchNr.ToString();
                string configParaDMPropName = $"{DriveManagerParaNames.LimitSwitch_Configuration_n}{strN}";

                CoEDataItem coeConfig = (CoEDataItem)GetParamterPerDMPropName(drvTree, _parameters, configParaDMPropName, 0);
                if (coeConfig != null)
                {
                    PositionLimitSwitchType psType = DriveLogic.NewLimitSwitchType(drvTree.GetRootDMDrive(), direction);
                    double? dblConfig = await TryGetDoubleFromPara(TcLogic.Startuplist, coeConfig, wv, TcLogic.CurrentCulture);
                    if (dblConfig != null)
                    {
                        // The double is truncated toward zero, so a value of 1.7 reads as 1. Value
                        // 0 means no switch, 1 means normally closed, and any other value, not
                        // only 2, becomes normally open.
                        int nConfig = (int)dblConfig.Value;
                        if (nConfig == 0)
                        {
                            psType.Configuration = PositionLimitSwitchTypeConfiguration.NoLimitSwitch;
                        }
                        else
                        {
                            psType.Configuration = (nConfig == 1) ? PositionLimitSwitchTypeConfiguration.NormallyClosed : PositionLimitSwitchTypeConfiguration.NormallyOpen;

                            // The input number is read only when a switch is configured. For a
                            // value of 0, InputNo keeps whatever NewLimitSwitchType gave it.
                            string inpParaDMPropName = $"{DriveManagerParaNames.LimitSwitch_InputNumber_n}{strN}";
                            CoEDataItem coeInp = (CoEDataItem)GetParamterPerDMPropName(drvTree, _parameters, inpParaDMPropName, 0);
                            if (coeInp != null)
                            {
                                double? dblInp = await TryGetDoubleFromPara(TcLogic.Startuplist, coeInp, wv, TcLogic.CurrentCulture);
                                if (dblInp != null)
                                {
                                    int nInp = (int)dblInp.Value;
                                    psType.InputNo = nInp;
                                }
                            }
                        }
                    }

                    return psType;
                }

            }
            return null;
        }


        /// <summary>
        /// Inverse of GetLimitSwitchFromPara for one direction. Returns null when nothing went
        /// wrong or the inputs don't apply. Returns a VerifyResult with IsValid false and the
        /// collected exception messages when setting a parameter threw. With NoLimitSwitch the
        /// parameters are still written, and their init commands are removed instead of ensured.
        /// </summary>
        private VerifyResult TrySetLimitSwitchParameter(IDriveTree drvTree, List<ParaData> _parameters, PositionLimitSwitchType positionLimitSwitchType)
        {
            VerifyResult errRet = null;

            if (drvTree != null && drvTree is DMInverterChannelType && _parameters != null && positionLimitSwitchType != null)
            {
                bool bDelete = positionLimitSwitchType.Configuration == PositionLimitSwitchTypeConfiguration.NoLimitSwitch;
                string sn = (positionLimitSwitchType.Direction == PositionLimitSwitchTypeDirection.Negative) ? "1" : "0";
                int nChangeCount = 0;
                // The CRC refresh decision is taken once, before any parameter or startup list
                // change below.
                bool isAutoCRC = TcLogic.CanRefreshCRC();
                {
                    CoEDataItem coeConfig = (CoEDataItem)GetParamterPerDMPropName(drvTree, _parameters, $"{DriveManagerParaNames.LimitSwitch_Configuration_n}{sn}", 0);
                    if (coeConfig != null)
                    {
                        // Configuration to parameter value: NormallyClosed is 1, NormallyOpen is
                        // 2, and NoLimitSwitch or any other value is 0. These match the values
                        // GetLimitSwitchFromPara maps back.
                        int nConig = 0;
                        if (positionLimitSwitchType.Configuration == PositionLimitSwitchTypeConfiguration.NormallyClosed)
                        {
                            nConig = 1;
                        }
                        else if (positionLimitSwitchType.Configuration == PositionLimitSwitchTypeConfiguration.NormallyOpen)
                        {
                            nConig = 2;
                        }
                        try
                        {
                            // The startup list is touched only when SetDisplayValue returns true.
                            // A false return is neither an error nor a change.
                            if (coeConfig.SetDisplayValue(WhichValue.SetValue, nConig.ToString(), TcLogic.CurrentCulture, false, true))
                            {
                                if (bDelete)
                                {
                                    if (TcLogic.Startuplist.RemoveCoEInitCmd(coeConfig) != null)
                                    {
                                        nChangeCount++;
                                    }
                                }
                                else
                                {
                                    var retTuple = TcLogic.Startuplist.EnsureCoEInitCmd(coeConfig, false);
                                    // Only a newly created or an updated init command counts as a
                                    // change. Any other result leaves nChangeCount as it is.
                                    if (retTuple.Item2 == Startuplist.EnsureInitCmdRet.CreateNew || retTuple.Item2 == Startuplist.EnsureInitCmdRet.UpdateExisted)
                                    {
                                        nChangeCount++;
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // Failures of the configuration and the input step are appended to the
                            // same result, each message ending with CRLF.
                            if (errRet == null)
                            {
                                errRet = new VerifyResult();
                            }
                            errRet.IsValid = false;
                            errRet.ErrMessage += ex.Message + "\r\n";

                        }
                    }

                    CoEDataItem coeInp = (CoEDataItem)GetParamterPerDMPropName(drvTree, _parameters, $"{DriveManagerParaNames.LimitSwitch_InputNumber_n}{sn}", 0);
                    if (coeInp != null)
                    {
                        // The input number is written even when the switch is being deleted, using
                        // whatever InputNo currently holds.
                        int nInp = positionLimitSwitchType.InputNo;

                        try
                        {
                            if (coeInp.SetDisplayValue(WhichValue.SetValue, nInp.ToString(), TcLogic.CurrentCulture, false, true))
                            {
                                if (bDelete)
                                {
                                    if (TcLogic.Startuplist.RemoveCoEInitCmd(coeInp) != null)
                                    {
                                        nChangeCount++;
                                    }
                                }
                                else
                                {
                                    var retTuple = TcLogic.Startuplist.EnsureCoEInitCmd(coeInp, false);
                                    if (retTuple.Item2 == Startuplist.EnsureInitCmdRet.CreateNew || retTuple.Item2 == Startuplist.EnsureInitCmdRet.UpdateExisted)
                                    {
                                        nChangeCount++;
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            if (errRet == null)
                            {
                                errRet = new VerifyResult();
                            }
                            errRet.IsValid = false;
                            errRet.ErrMessage += ex.Message + "\r\n";
                        }
                    }
                }
                // Any recorded exception skips both the save and the CRC refresh, even when the
                // other parameter's init command was already changed. With no changes, nothing is
                // saved either.
                if (errRet == null)
                {
                    if (nChangeCount > 0)
                    {
                        TcLogic.SaveStartuplist(false, false);

                        if (isAutoCRC == true)
                        {
                            TcLogic.RefreshCRC();
                        }
                    }
                }
            }
            return errRet;
        }
        #endregion


        #region Execute Command
        /// <summary>
        /// Commands run only when bStartOrStopCommand is true. A stop request, a null command or an
        /// unknown action name returns null. Names are compared exactly, except advanced tuning,
        /// which matches any action name containing that text, ignoring case. Because that test
        /// comes before the last two names, such a name goes to tuning even if it equals a later
        /// one. Any exception, including one from a null ActionName, is swallowed and yields null.
        /// </summary>
        internal async Task<VerifyResult> ExecuteDriveCommand(DMCommandModel dmCommand, int? channelNr, bool bStartOrStopCommand)
        {
            try
            {
                if (dmCommand != null && bStartOrStopCommand == true)
                {
                    if (dmCommand.ActionName == Cmd_CommutationOffset)
                    {
                        return await ExecuteCommutationOffsetCommand(dmCommand, channelNr);
                    }
                    else if (dmCommand.ActionName == Cmd_SaveElectronicDataSheet)
                    {
                        return await ExecuteSaveElectronicDataSheetCommand(dmCommand, channelNr);
                    }
                    else if (dmCommand.ActionName == Cmd_SaveCommutationOffsetInRotEnc)
                    {
                        return await ExecuteSaveCommutationOffsetInRotEncCommand(dmCommand, channelNr);
                    }
                    else if (dmCommand.ActionName.ToLower().Contains(Cmd_AdvancedTuning.ToLower()))
                    {
                        return await ExecuteAdvancedTuningCommand(dmCommand, channelNr);
                    }
                    else if (dmCommand.ActionName == Cmd_SaveUserDataInEnc)
                    {
                        return await ExecuteSaveUserDataInEncCommand(dmCommand, channelNr);
                    }
                    else if (dmCommand.ActionName == Cmd_SaveUserDataInAX8820)
                    {
                        return await ExecuteSaveUserDataInAX8820Command(dmCommand);
                    }
                }
            }
            catch
            {
            }

            return null;
        }

        /// <summary>
        /// A channel node gets up to three models: commutation offset, save commutation offset and
        /// save user data to the encoder. Each is added only when its builder returns one, so the
        /// list can be empty. A drive whose ProductRevision matches the DriveLogic.AX8820 pattern
        /// gets only the save user data model. Any other node, a non-matching drive or null input
        /// returns null instead of an empty list.
        /// </summary>
        internal List<DMCommandModel> GetCommandModelList(IDriveTree drvTree, List<ParaData> _parameters)
        {
            if (drvTree != null && _parameters != null)
            {
                if (drvTree is DMInverterChannelType)
                {
                    var commandModelList = new List<DMCommandModel>();

                    DMCommandModel dmCommandIniOffset = GetCommutationOffsetCommandModel(drvTree, _parameters);
                    if (dmCommandIniOffset != null)
                    {
                        commandModelList.Add(dmCommandIniOffset);
                    }

                    DMCommandModel dmCommandSaveIniOffsetInEnc = GetSaveCommutationOffsetCommandModel(drvTree, _parameters);
                    if (dmCommandSaveIniOffsetInEnc != null)
                    {
                        commandModelList.Add(dmCommandSaveIniOffsetInEnc);
                    }

                    DMCommandModel dmCommlandSaveUserDataToEnc = GetSaveUserDataToEncCommandModel(drvTree, _parameters);
                    if (dmCommlandSaveUserDataToEnc != null)
                    {
                        commandModelList.Add(dmCommlandSaveUserDataToEnc);
                    }

                    return commandModelList;
                }
                else if (drvTree is TcDMDrive)
                {
                    TcDMDrive tcDrv = (TcDMDrive)drvTree;
                    if (string.IsNullOrEmpty(tcDrv?.ProductRevision) == false && System.Text.RegularExpressions.Regex.IsMatch(tcDrv.ProductRevision, DriveLogic.AX8820) == true)
                    {
                        var commandModelList = new List<DMCommandModel>();


                        DMCommandModel dmCommlandSaveUserDataToAX8820 = GetSaveUserDataAX8820CommandModel(drvTree, _parameters);
                        if (dmCommlandSaveUserDataToAX8820 != null)
                        {
                            commandModelList.Add(dmCommlandSaveUserDataToAX8820);
                        }

                        return commandModelList;
                    }
                }
                
            }
            return null;
        }



        /// <summary>
        /// Uploads the response item, where a return of 0 means success, and wraps its actual value
        /// bytes. The struct size is BitSize / 8, e.g. 64 bits gives 8 bytes. A failed upload,
        /// empty data or any exception gives null.
        /// </summary>
        private async Task<CommandCheckResponse> GetCommandCheckResponse(CoEDataItem coeItemCmdResponse, int? channelNr)
        {
            try
            {
                if (coeItemCmdResponse != null)
                {
                    long ret = await TcLogic.UploadParameter(coeItemCmdResponse);
                    if (ret == 0)
                    {
                        byte[] data = coeItemCmdResponse.GetBinaryArrFromValue(WhichValue.ActValue);
                        if (Extra.IsNullOrEmpty(data) == false)
                        {
                            int nStructSizeInByte = coeItemCmdResponse.BitSize / 8;
                            return new CommandCheckResponse(data, nStructSizeInByte);
                        }
                    }
                }
            }
            catch
            {
            }

            return null;
        }


        /// <summary>
        /// Builds the commutation offset model from per-channel objects. The model needs the
        /// command object with subindexes 2 (status) and 3 (response); otherwise null is returned.
        /// The mode object and the current and sample time items are added as configuration
        /// parameters when present. Subindex 0x32C0:14 becomes the optional target that the result
        /// refers to.
        /// </summary>
        private DMCommandModel GetCommutationOffsetCommandModel(IDriveTree drvTree, List<ParaData> _parameters) 
        {
            if (drvTree != null && _parameters != null)
            {
                if (drvTree is DMInverterChannelType)
                {
                    DMInverterChannelType chnNode = drvTree as DMInverterChannelType;
                    int nChn = chnNode.ChnId;

                    // Each channel's objects lie 0x400 apart, e.g. channel 0 uses 0x32CD and
                    // channel 1 uses 0x36CD.
                    int nIndex = 0x32CD + 0x400 * nChn;

                    CoEData coeSubIndexCmd = (CoEData)_parameters.FirstOrDefault(p => p.Index == nIndex);
                    CoEDataItem coeItemCmdStatus = coeSubIndexCmd?.Items.FirstOrDefault(p => p is CoEDataItem && ((CoEDataItem)(p)).SubIndex != null && ((CoEDataItem)(p)).SubIndex.Value == 2) as CoEDataItem;
                    CoEDataItem coeItemCmdResponse = coeSubIndexCmd?.Items.FirstOrDefault(p => p is CoEDataItem && ((CoEDataItem)(p)).SubIndex != null && ((CoEDataItem)(p)).SubIndex.Value == 3) as CoEDataItem;

                    List<ParaData> configParaList = new List<ParaData>();
                    // The mode object is added first because ExecuteCommutationOffsetCommand reads
                    // the command mode from the first configuration parameter.
                    CoEData coeAdvancedCommuntationMode = (CoEData)_parameters.FirstOrDefault(p => p.Index == 0x32CE + 0x400 * nChn);
                    if (coeAdvancedCommuntationMode != null)
                    {
                        configParaList.Add(coeAdvancedCommuntationMode);
                    }
                    CoEDataItem coeFeedbackTorqueSampleTime = LookupCoEDataItem(_parameters, 0x32C0 + 0x400 * nChn, 22);
                    if (coeFeedbackTorqueSampleTime != null)
                    {
                        configParaList.Add(coeFeedbackTorqueSampleTime);
                    }
                    CoEDataItem coeSteadyStateCurrentNominal = LookupCoEDataItem(_parameters, 0x32C1 + 0x400 * nChn, 11);
                    if (coeSteadyStateCurrentNominal != null)
                    {
                        configParaList.Add(coeSteadyStateCurrentNominal);
                    }
                    CoEDataItem coeSteadyStateCurrentMaximum = LookupCoEDataItem(_parameters, 0x32C1 + 0x400 * nChn, 12);
                    if (coeSteadyStateCurrentMaximum != null)
                    {
                        configParaList.Add(coeSteadyStateCurrentMaximum);
                    }
                    CoEDataItem coeTargetPostion = LookupCoEDataItem(_parameters, 0x32C0 + 0x400 * nChn, 14);

                    if (coeSubIndexCmd != null && coeItemCmdStatus != null && coeItemCmdResponse != null)
                    {
                        DMCommandModel dMCommandModel = new DMCommandModel()
                        {
                            WarningBeforeExecution = "Attention! During this process the motor is moving. Continue?",
                            ActionName = Cmd_CommutationOffset,
                            CommandPara = coeSubIndexCmd,
                            CommandStatusPara = coeItemCmdStatus,
                            EvaluatedParaList = new List<ParaData>() { coeItemCmdResponse },
                        };
                        // configParaList is never null here. The check only leaves ConfigParaList
                        // unset when none of the optional objects exist.
                        if (configParaList != null && configParaList.Count > 0)
                        {
                            dMCommandModel.ConfigParaList = configParaList;
                        }


                        if (coeTargetPostion != null)
                        {
                            DMCommandTargetItem dMCommandTargetItem = new DMCommandTargetItem()
                            {
                                TargetParaData = coeTargetPostion,
                            };
                            dMCommandModel.DMCommandTargetItemList = new List<DMCommandTargetItem>() { dMCommandTargetItem };
                        }

                        return dMCommandModel;
                    }

                }
            }
            return null;
        }
        /// <summary>
        /// Clears the previous results first, so a failed run never shows old values. Returns null
        /// when subindex 1, 2 or 3 is missing or RequestCmd fails. Otherwise returns the
        /// VerifyResult of the wait, which is set invalid when the device reports an error code.
        /// Results are filled only on a successful completion that carries an offset and a readable
        /// mode.
        /// </summary>
        private async Task<VerifyResult> ExecuteCommutationOffsetCommand(DMCommandModel dmCommand, int? channelNr) 
        {
            dmCommand.Results = null;
            dmCommand.InfoForTarget = null;
            CoEData coeSubIndexCmd = dmCommand.CommandPara as CoEData;


            int nIndex = 1;
            CoEDataItem coeItemCmdPara = (CoEDataItem)coeSubIndexCmd.Items.FirstOrDefault(p => p is CoEDataItem && ((CoEDataItem)(p)).SubIndex != null && ((CoEDataItem)(p)).SubIndex.Value == nIndex);
            nIndex = 2;
            CoEDataItem coeItemCmdStatus = (CoEDataItem)coeSubIndexCmd.Items.FirstOrDefault(p => p is CoEDataItem && ((CoEDataItem)(p)).SubIndex != null && ((CoEDataItem)(p)).SubIndex.Value == nIndex);
            nIndex = 3;
            CoEDataItem coeItemCmdResponse = (CoEDataItem)coeSubIndexCmd.Items.FirstOrDefault(p => p is CoEDataItem && ((CoEDataItem)(p)).SubIndex != null && ((CoEDataItem)(p)).SubIndex.Value == nIndex);

            if (coeItemCmdPara != null && coeItemCmdStatus != null && coeItemCmdResponse != null)
            {
                // nData is fixed at 1, so the nonzero check always passes and RequestCmd is always
                // reached with those four bytes.
                uint nData = 1;
                byte[] setBytes = BitConverter.GetBytes(nData);

                bool bRet = nData != 0;
                if (bRet)
                {
                    bRet = await RequestCmd(coeItemCmdPara, coeItemCmdStatus, setBytes);
                }

                if (bRet)
                {
                    // Both accepted statuses mean the command finished with response data
                    // available, with or without an error. The error case is then told apart by
                    // the status decoded from the response.
                    VerifyResult verifyRet = await WaitCmdForReady(coeItemCmdStatus, 60, new byte[] { CoE.CoeCmdStatus_CmdCompletedNoErrorRespDataAvailable, CoE.CoeCmdStatus_CmdCompletedErrorRespDataAvailable });

                    if (verifyRet.IsValid == true)
                    {
                        CommutationCheckResult commutationCheckResult = await GetCommutationCheckResult(dmCommand, channelNr);
                        if (commutationCheckResult != null)
                        {
                            // Known error codes get a text, and unknown ones show only the code.
                            // X8 pads to eight hex digits, so code 255 prints as 0x000000FF. An
                            // error status without an error code leaves verifyRet valid.
                            if (commutationCheckResult.status == CoE.CoeCmdStatus_CmdCompletedErrorRespDataAvailable)
                            {
                                if (commutationCheckResult != null && commutationCheckResult.nErrCode != null)
                                {
                                    string strErr = null;
                                    if (commutationCheckResult.nErrCode == CommandCheckErr_AxisNotReady)
                                    {
                                        strErr = $"Axis is not ready (0x{commutationCheckResult.nErrCode:X8})";
                                    }
                                    else if (commutationCheckResult.nErrCode == CommandCheckErr_AxisFault)
                                    {
                                        strErr = $"Axis is fault (0x{commutationCheckResult.nErrCode:X8})";
                                    }
                                    else if (commutationCheckResult.nErrCode == CommandCheckErr_AxisInOperation)
                                    {
                                        strErr = $"Axis is in operation (0x{commutationCheckResult.nErrCode:X8})";
                                    }
                                    else if (commutationCheckResult.nErrCode == CommandCheckErr_AxisPendingEnable)
                                    {
                                        strErr = $"Axis is pending enable (0x{commutationCheckResult.nErrCode:X8})";
                                    }
                                    else if (commutationCheckResult.nErrCode == CommutationOffsetCheckErr_FreeMovementCheckFailed)
                                    {
                                        strErr = $"Free movement check is Failed (0x{commutationCheckResult.nErrCode:X8})";
                                    }
                                    else if (commutationCheckResult.nErrCode == CommutationOffsetCheckErr_FeedbackDirectionCheckFailed)
                                    {
                                        strErr = $"Feedback direction check failed (0x{commutationCheckResult.nErrCode:X8})";
                                    }
                                    else if (commutationCheckResult.nErrCode == CommutationOffsetCheckErr_ExcessiveCurrentDeviation)
                                    {
                                        strErr = $"Excessive current deviation (0x{commutationCheckResult.nErrCode:X8})";
                                    }
                                    else
                                    {
                                        strErr = $"0x{commutationCheckResult.nErrCode:X8}";
                                    }
                                    verifyRet.IsValid = false;
                                    verifyRet.ErrMessage = $"Command '{dmCommand.ActionName}' is completed, but with error: {strErr}.";
                                }
                            }
                            else if (commutationCheckResult.status == CoE.CoeCmdStatus_CmdCompletedNoErrorRespDataAvailable && commutationCheckResult.nCommutationOffset != null)
                            {
                                int? cmdMode = null;
                                // Items[1] is the second entry of the object's item list, not
                                // subindex 1. The mode must be uploaded successfully, or cmdMode
                                // stays null and no results are set, although the run still
                                // returns a valid result.
                                CoEData coeCmdMode = (CoEData)dmCommand.ConfigParaList.FirstOrDefault(); // Absolute Commutation, or relative Commutation
                                if (coeCmdMode != null)
                                {
                                    CoEDataItem coeItemMode = (CoEDataItem)coeCmdMode.Items[1]; // 0 - absolute, 1 - relative
                                    long ulRetVal = await TcLogic.UploadParameter(coeItemMode);

                                    if (ulRetVal == 0)
                                    {
                                        cmdMode = (int)coeItemMode.TryGetDoubleValueInUnit(WhichValue.ActValue, TcLogic.CurrentCulture).Value;
                                    }
                                }

                                if (cmdMode != null)
                                {
                                    List<DMCommandResultItem> results = new List<DMCommandResultItem>();
                                    // The raw response is shown as spaced hex pairs, e.g. bytes
                                    // 0x01 0xA0 give "01 A0". Feedback direction and free movement
                                    // are set to Ok on this success path without further checks.
                                    results.Add(new DMCommandResultItem() { Name = "Raw data", Value = BitConverter.ToString(commutationCheckResult.rawData).Replace("-", " ") });
                                    results.Add(new DMCommandResultItem() { Name = "Feedback direction", Value = "Ok" });
                                    results.Add(new DMCommandResultItem() { Name = "Free Movement", Value = "Ok" });

                                    string valueOrg = null;
                                    string unit = null;
                                    CoEDataItem coeItemTargetPosDest = (dmCommand.DMCommandTargetItemList != null) ? (CoEDataItem)dmCommand.DMCommandTargetItemList.FirstOrDefault()?.TargetParaData : null;
                                    if (coeItemTargetPosDest != null)
                                    {
                                        // The target item is cloned so the measured offset is
                                        // formatted with the target's data type and display unit
                                        // while the target's own set value stays untouched. The
                                        // fixed culture argument 1033 is used for the value text.
                                        // Without a target, the raw number is shown with no unit.
                                        CoEDataItem coeItemNew = (CoEDataItem)coeItemTargetPosDest.Clone(null);
                                        coeItemNew.SetValueFromBinaryArr(WhichValue.SetValue, BitConverter.GetBytes(commutationCheckResult.nCommutationOffset.Value));
                                        valueOrg = coeItemNew.GetDisplayValue(WhichValue.SetValue, 1033, true, false);
                                        unit = coeItemNew.DisplayUnit;
                                    }
                                    else
                                    {
                                        valueOrg = commutationCheckResult.nCommutationOffset.Value.ToString();
                                    }
                                    // Mode 1 labels the value as relative; 0 and any other mode
                                    // label it absolute.
                                    switch (cmdMode)
                                    {
                                        case 1:
                                            results.Add(new DMCommandResultItem() { Name = "Relative commutation offset", Value = valueOrg, Unit = unit });
                                            break;
                                        default:
                                            results.Add(new DMCommandResultItem() { Name = "Absolute commutation offset", Value = valueOrg, Unit = unit });
                                            break;
                                    }

                                    dmCommand.Results = results;

                                    // The offset is only reported. Nothing here writes it into the
                                    // target object; InfoForTarget merely names the object and its
                                    // path.
                                    CoEDataItem coeItemTargetPosDest2 = (dmCommand.DMCommandTargetItemList != null) ? (CoEDataItem)dmCommand.DMCommandTargetItemList.FirstOrDefault()?.TargetParaData : null;
                                    if (coeItemTargetPosDest2 != null)
                                    {
                                        dmCommand.InfoForTarget = $"The measured commutation offset can be used to set the value in object '{coeItemTargetPosDest2.GetObjectIndexString()}:{coeItemTargetPosDest2.GetDisplayPath(TcLogic.CurrentCulture)}'.";
                                    }
                                }
                            }
                        }
                    }
                    return verifyRet;
                }
            }

            return null;
        }

        /// <summary>
        /// Applies only to the commutation offset command. The response item is the first
        /// EvaluatedParaList entry, which the model builder sets to subindex 3. It uses the same
        /// upload and size logic as GetCommandCheckResponse. Any failure or exception gives null.
        /// </summary>
        private async Task<CommutationCheckResult> GetCommutationCheckResult(DMCommandModel dmCommand, int? channelNr)
        {
            try
            {
                if (dmCommand != null && dmCommand.ActionName == Cmd_CommutationOffset)
                {
                    CoEDataItem coeItemCmdResponse = (dmCommand.EvaluatedParaList != null) ? (CoEDataItem)dmCommand.EvaluatedParaList.FirstOrDefault() : null;
                    if (coeItemCmdResponse != null)
                    {
                        long ret = await TcLogic.UploadParameter(coeItemCmdResponse);
                        if (ret == 0)
                        {
                            byte[] data = coeItemCmdResponse.GetBinaryArrFromValue(WhichValue.ActValue);
                            if (Extra.IsNullOrEmpty(data) == false)
                            {
                                int nStructSizeInByte = coeItemCmdResponse.BitSize / 8;
                                return new CommutationCheckResult(data, nStructSizeInByte);
                            }
                        }
                    }
                }
            }
            catch
            {
            }

            return null;
        }
        /// <summary>
        /// Builds the model for saving the commutation offset in the encoder. With an EnDat3
        /// commutation feedback, the command object moves from 0x32EB to 0x32F4 and the actual
        /// offset object from 0x32E7 to 0x32EF, each plus 0x400 per channel. For example, channel 2
        /// without EnDat3 uses 0x3AEB. The model needs subindexes 2 and 3 of the command object and
        /// adds two user configuration items: the offset in degrees and a delete or save choice.
        /// </summary>
        private DMCommandModel GetSaveCommutationOffsetCommandModel(IDriveTree drvTree, List<ParaData> _parameters) 
        {
            if (drvTree != null && _parameters != null)
            {
                if (drvTree is DMInverterChannelType)
                {
                    DMInverterChannelType chnNode = drvTree as DMInverterChannelType;
                    int nChn = chnNode.ChnId;

                    bool bEnDat3 = IsEnDat3Encoder(nChn, FeedbackTypeFeedbackUse.Commutation);


                    int nIndex = 0x32EB + 0x400 * nChn; // Rotary motor feedback 32EB
                    if (bEnDat3)
                    {
                        nIndex = 0x32F4 + 0x400 * nChn; // motor feedback FeedbackTypeFeedbackUse.Commutation 
                    }

                    CoEData coeSubIndexCmd = (CoEData)_parameters.FirstOrDefault(p => p.Index == nIndex);
                    CoEDataItem coeItemCmdStatus = coeSubIndexCmd?.Items.FirstOrDefault(p => p is CoEDataItem && ((CoEDataItem)(p)).SubIndex != null && ((CoEDataItem)(p)).SubIndex.Value == 2) as CoEDataItem;
                    CoEDataItem coeItemCmdResponse = coeSubIndexCmd?.Items.FirstOrDefault(p => p is CoEDataItem && ((CoEDataItem)(p)).SubIndex != null && ((CoEDataItem)(p)).SubIndex.Value == 3) as CoEDataItem;

                    List<ParaData> configParaList = new List<ParaData>();

                    int nIdexActOffset = 0x32E7 + 0x400 * nChn;
                    if (bEnDat3)
                    {
                        nIdexActOffset = 0x32EF + 0x400 * nChn; // motor feedback FeedbackTypeFeedbackUse.Commutation 
                    }


                    CoEData coeCmdInfo = (CoEData)_parameters.FirstOrDefault(p => p.Index == nIdexActOffset);
                    if (coeCmdInfo != null)
                    {
                        configParaList.Add(coeCmdInfo);
                    }
                    if (coeSubIndexCmd != null && coeItemCmdStatus != null && coeItemCmdResponse != null)
                    {
                        DMCommandModel dMCommandModel = new DMCommandModel()
                        {
                            ActionName = Cmd_SaveCommutationOffsetInRotEnc,
                            CommandPara = coeSubIndexCmd,
                            CommandStatusPara = coeItemCmdStatus,
                            EvaluatedParaList = new List<ParaData>() { coeItemCmdResponse },
                        };
                        if (configParaList != null && configParaList.Count > 0)
                        {
                            dMCommandModel.ConfigParaList = configParaList;
                        }

                        DMCommandConfigItem dmCommandConfigItem1 = new DMCommandConfigItem()
                        {
                            Key = Conifg_SaveCommutationOffsetInRotEnc_CommutationOffset,
                            Name = "Commutation offset for save",
                            Unit = "°",
                            CheckValueCallback = CheckCommOffconfigItemValue,
                        };

                        DMCommandConfigItem dmCommandConfigItem2 = new DMCommandConfigItem()
                        {
                            Key = Conifg_SaveCommutationOffsetInRotEnc_FileControl,
                            Name = "Commutation offset control",
                            ValueEnums = new Dictionary<int, string>(),
                        };
                        // Keys 0 and 1 are the values behind the display names. The default Value
                        // is the display text "Save", not the key.
                        dmCommandConfigItem2.ValueEnums.Add(0, "Delete");
                        dmCommandConfigItem2.ValueEnums.Add(1, "Save");
                        dmCommandConfigItem2.Value = "Save";

                        dMCommandModel.ConfigItems = new List<DMCommandConfigItem>();
                        dMCommandModel.ConfigItems.Add(dmCommandConfigItem1);
                        dMCommandModel.ConfigItems.Add(dmCommandConfigItem2);

                        return dMCommandModel;
                    }
                }

            }
            return null;
        }
        /// <summary>
        /// Validation callback for the offset to save. The text is parsed with the current culture,
        /// and 0 through 360 are accepted inclusively, so "360" passes and "360.5" fails in a
        /// culture that uses a decimal point. A parse failure or a null string returns an invalid
        /// result carrying the exception message. Never returns null.
        /// </summary>
        private VerifyResult CheckCommOffconfigItemValue(string valueStr)
        {
            VerifyResult ret = null;

            try
            {
                double dCommOffset = 0;

                dCommOffset = double.Parse(valueStr, TcLogic.CurrentCulture);
                ret = new VerifyResult() { IsValid = (dCommOffset >= 0 && dCommOffset <= 360) };

                if (ret.IsValid == false)
                {
                    ret.ErrMessage = $"{valueStr} has to be in between 0° and 360°";
                }

                return ret;
            }
            catch (Exception ex)
            {
                ret = new VerifyResult() { IsValid = false, ErrMessage = ex.Message };
            }
            // Reached only after the catch; a successful parse returns inside the try.
            return ret;
        }

        #endregion
    }
}
