/*
 * Builds and runs CoE commands on an AX8000 drive that save a commutation offset or user data in
 * the encoder, save the electronic data sheet on the device, and save user data in an AX8820. The
 * model builders find the command object and its status and response sub-items in the parameter
 * list, and attach the configuration items the user fills in. The byte builders turn those items
 * into a fixed request layout. The executors write the request to sub-index 1, wait on sub-index 2
 * for a completed status, and read sub-index 3 for an error code. After an error-free completion,
 * the parameters in ConfigParaList are uploaded again so their cached values match the device.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.IO.Compression;
using System.Xml.Linq;
using System.IO;
using TwinCAT.Ads;
using System.Globalization;

namespace CalreTra.TcDriveManagerLib
{
    public partial class AX8000TcHelper : CoETcDriveHelperBase, ITcDriveHelper
    {
        #region CoE command: save commutation offset parameter in encoder rot

        /// <summary>
        /// Runs the save-commutation-offset command. It returns null when the request, status or
        /// response sub-item is missing, or when writing the request fails. Otherwise it returns
        /// the wait result, marked invalid with an error message when the device reports an error
        /// code.
        /// </summary>
        private async Task<VerifyResult> ExecuteSaveCommutationOffsetInRotEncCommand(DMCommandModel dmCommand, int? channelNr)
        {
            dmCommand.InfoForTarget = null;
            CoEData coeDataCmd = dmCommand.CommandPara as CoEData;
            int subIndex = 1;
            // The lambda captures subIndex, but FirstOrDefault runs at once, so changing subIndex
            // between lookups picks sub-index 1, 2 and 3 in turn.
            CoEDataItem coeItemCmdRequest = (CoEDataItem)coeDataCmd.Items.FirstOrDefault(p => (p as CoEDataItem).SubIndex.HasValue && (p as CoEDataItem).SubIndex.Value == subIndex);
            subIndex = 2;
            CoEDataItem coeItemCmdStatus = (CoEDataItem)coeDataCmd.Items.FirstOrDefault(p => (p as CoEDataItem).SubIndex.HasValue && (p as CoEDataItem).SubIndex.Value == subIndex);
            subIndex = 3;
            CoEDataItem coeItemCmdResponse = (CoEDataItem)coeDataCmd.Items.FirstOrDefault(p => (p as CoEDataItem).SubIndex.HasValue && (p as CoEDataItem).SubIndex.Value == subIndex);
            // All three sub-items are needed for the request, status and response handshake;
            // without them no command is sent.
            if (coeItemCmdRequest != null && coeItemCmdStatus != null && coeItemCmdResponse != null)
            {
                uint nCmd = 1;
                // The payload comes from the command's configuration items and may trigger an
                // upload of the slave address parameter for EnDat3 encoders.
                byte[] dataWrite = await GetSaveCommutationOffsetInRotEncCommandBytes(dmCommand, channelNr);
                var ret = nCmd > 0;
                if (ret)
                {
                    ret = await RequestCmd(coeItemCmdRequest, coeItemCmdStatus, dataWrite);
                }
                if (ret)
                {
                    // Waits until the status byte reaches one of the two completed states. If the
                    // wait does not report valid, that result is returned as it is.
                    var verifyRet = await WaitCmdForReady(coeItemCmdStatus, new byte[] { CoE.CoeCmdStatus_CmdCompletedNoErrorRespDataAvailable, CoE.CoeCmdStatus_CmdCompletedErrorRespDataAvailable });
                    if (verifyRet.IsValid)
                    {
                        var respData = await GetCommandCheckResponse(coeItemCmdResponse, channelNr);
                        if (respData != null)
                        {
                            // Only the completed-with-error status carries an error code; with no
                            // code present, the result stays valid.
                            if (respData.status == CoE.CoeCmdStatus_CmdCompletedErrorRespDataAvailable)
                            {
                                if (respData != null && respData.nErrCode.HasValue)
                                {
                                    // X8 pads the code to eight hex digits, so an error code of
                                    // 0x1234 appears as "0x00001234".
                                    FormattableString fmtErrMsg = $"0x{respData.nErrCode:X8}";
                                    verifyRet.IsValid = false;
                                    verifyRet.ErrMessage = $"Command '{dmCommand.ActionName}' is completed, but with error: {fmtErrMsg}.";
                                }
                            }
                            else if (respData.status == CoE.CoeCmdStatus_CmdCompletedNoErrorRespDataAvailable)
                            {
                                // Reads each affected parameter back from the drive so displayed
                                // values reflect what the command saved.
                                if (dmCommand.ConfigParaList != null)
                                {
                                    foreach (var sigPara in dmCommand.ConfigParaList)
                                    {
                                        // update current parameter value
                                        await TcLogic.UploadParameter(sigPara, null, false);
                                    }
                                }
                                return verifyRet;
                            }
                        }
                    }
                    // Reached on the error status, on an unknown status, or when no response data
                    // could be read.
                    return verifyRet;
                }
            }
            return null;
        }

        /// <summary>
        /// Builds a 12-byte request from the commutation offset and file control items. It returns
        /// null when either item or the configuration list is missing.
        /// </summary>
        private async Task<byte[]> GetSaveCommutationOffsetInRotEncCommandBytes(DMCommandModel dmCommand, int? channelNr)
        {
            if (dmCommand != null && dmCommand.ConfigItems != null && dmCommand.ConfigItems.Count > 0)
            {
                // A missing channel number means channel 0.
                int channel = channelNr.HasValue ? channelNr.Value : 0;
                var cmdCommutationOffsetConfig = dmCommand.ConfigItems.FirstOrDefault(p => p.Key == this.Conifg_SaveCommutationOffsetInRotEnc_CommutationOffset);
                var cmdFileCtrlConfig = dmCommand.ConfigItems.FirstOrDefault(p => p.Key == this.Conifg_SaveCommutationOffsetInRotEnc_FileControl);
                if (cmdCommutationOffsetConfig != null && cmdFileCtrlConfig != null)
                {
                    double commutationOffset = 0;
                    if (!string.IsNullOrEmpty(cmdCommutationOffsetConfig.Value))
                    {
                        // When the text does not parse, TryParse leaves commutationOffset at 0, so
                        // a 0 offset is sent.
                        double.TryParse(cmdCommutationOffsetConfig.Value, NumberStyles.Float, TcLogic.CurrentCulture, out commutationOffset);
                    }
                    // The offset is sent in hundredths: "90.5" becomes 9050, and "12.345" becomes
                    // 1234 because the cast drops the fraction.
                    uint nCommOffs = (uint)(commutationOffset * 100);

                    short nFileCtrl = 0;
                    // The selected display text is mapped back to its key. When no entry matches,
                    // the default pair is returned and its key is 0.
                    nFileCtrl = (short)cmdFileCtrlConfig.ValueEnums.FirstOrDefault(p => p.Value == cmdFileCtrlConfig.Value).Key;

                    var byteList = new List<byte>();
                    if (this.IsEnDat3Encoder(channel, FeedbackTypeFeedbackUse.Commutation))           // drive has enDat3 encoder on commutation channel
                    {
                        // Each channel's object lies 0x400 higher; channel 1 gives 0x36EF.
                        int nIdexActOffset = 0x32EF + (0x400 * channel);    // 13039
                        var actOffSet = dmCommand.ConfigParaList?.FirstOrDefault(p => p.Index == nIdexActOffset);
                        // The parameter must have at least four items. Otherwise nothing is added
                        // and an empty array is returned for EnDat3 encoders.
                        if (actOffSet?.Items.Count >= 4)
                        {
                            CoEDataItem configParaItem = (CoEDataItem)actOffSet.Items[1];
                            byte nSelSlaveAddress = EnDat3_DefaultSelectedSlaveAddress;
                            // The upload refreshes the parameter first. The read slave address is
                            // used only when the upload returns 0; otherwise the default stays.
                            var resSelSlave = await TcLogic.UploadParameter(actOffSet, null, false);
                            if (resSelSlave == 0)
                            {
                                double? selSlaveAddressDbl = configParaItem.TryGetDoubleValueInUnit(WhichValue.ActValue, TcLogic.CurrentCulture, true);
                                if (selSlaveAddressDbl.HasValue)
                                {
                                    // The cast to byte drops any fraction, so 2.0 becomes slave
                                    // address 2.
                                    nSelSlaveAddress = (byte)selSlaveAddressDbl.Value;
                                }
                            }

                            // EnDat3 layout: slave address (1), reserved (1), file control (2),
                            // padding (4) and offset (4) make 12 bytes, with the offset at byte 8.
                            byteList.Add(nSelSlaveAddress);                             // Selected slave address
                            byteList.Add(0);                                            // Reserved
                            byteList.AddRange(BitConverter.GetBytes(nFileCtrl));        // File control
                            byteList.AddRange(new byte[4]);                             // padding  
                            byteList.AddRange(BitConverter.GetBytes(nCommOffs));        // Commutation offset
                        }
                    }
                    else
                    {
                        // Non-EnDat3 layout: file control (2), padding (6) and offset (4) also
                        // make 12 bytes, with the offset at byte 8 as in the EnDat3 layout.
                        byteList.AddRange(BitConverter.GetBytes(nFileCtrl));        // File control
                        byteList.AddRange(new byte[6]);                             // padding  
                        byteList.AddRange(BitConverter.GetBytes(nCommOffs));        // Commutation offset
                    }
                    return byteList.ToArray();
                }
            }
            return null;
        }

        #endregion

        #region CoE command: Save electronic data sheet on device

        /// <summary>
        /// Layout of 16 bytes: file control as a 16-bit value, 6 bytes of padding, then the 64-bit
        /// user code, each in the byte order BitConverter uses.
        /// </summary>
        private byte[] GetSaveElectronicDataSheetCommandBytes(DSLFileCtrlEnum dslFileCtrl, UInt64 nUserCode)
        {
            var byteList = new List<byte>();
            byteList.AddRange(BitConverter.GetBytes((Int16)dslFileCtrl));   // File control
            byteList.AddRange(new byte[6]);                                 // padding  
            byteList.AddRange(BitConverter.GetBytes(nUserCode));            // user code
            return byteList.ToArray();
        }

        /// <summary>
        /// Runs the save-electronic-data-sheet command. It first validates the user code when one
        /// is required, then follows the same request, wait and response steps. There is no
        /// re-upload of parameters afterwards.
        /// </summary>
        private async Task<VerifyResult> ExecuteSaveElectronicDataSheetCommand(DMCommandModel dmCommand, int? channelNr)
        {
            UInt64 nUserCode = 0;
            // When no user code is required, 0 is sent.
            if (dmCommand.IsUserCodeRequired)
            {
                string userCode = dmCommand.UserCode;
                if (string.IsNullOrEmpty(userCode))
                {
                    return new VerifyResult { IsValid = false, ErrMessage = "The user code is empty." };
                }
                // The prefix check ignores case, so "0X1F" and "&H1F" are accepted as well.
                if (userCode.StartsWith("0x", true, CultureInfo.InvariantCulture) || userCode.StartsWith("&h", true, CultureInfo.InvariantCulture))
                {
                    // The two prefix characters are stripped and the rest is parsed as hex, so
                    // "0x1F" gives 31.
                    if (!UInt64.TryParse(userCode.Remove(0, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out nUserCode))
                    {
                        return new VerifyResult { IsValid = false, ErrMessage = "The user code is invalid." };
                    }
                }
                else if (!UInt64.TryParse(dmCommand.UserCode, out nUserCode))
                {
                    // Without a prefix, the text is parsed as a plain decimal number, so "31" also
                    // gives 31 while "1F" fails here.
                    return new VerifyResult { IsValid = false, ErrMessage = "The user code is invalid." };
                }
            }

            CoEData coeDataCmd = dmCommand.CommandPara as CoEData;
            int subIndex = 1;
            CoEDataItem coeItemCmdRequest = (CoEDataItem)coeDataCmd.Items.FirstOrDefault(p => (p as CoEDataItem).SubIndex.HasValue && (p as CoEDataItem).SubIndex.Value == subIndex);
            subIndex = 2;
            CoEDataItem coeItemCmdStatus = (CoEDataItem)coeDataCmd.Items.FirstOrDefault(p => (p as CoEDataItem).SubIndex.HasValue && (p as CoEDataItem).SubIndex.Value == subIndex);
            subIndex = 3;
            CoEDataItem coeItemCmdResponse = (CoEDataItem)coeDataCmd.Items.FirstOrDefault(p => (p as CoEDataItem).SubIndex.HasValue && (p as CoEDataItem).SubIndex.Value == subIndex);
            // As in the other executors, it returns null when any of the three sub-items is
            // missing or the request write fails.
            if (coeItemCmdRequest != null && coeItemCmdStatus != null && coeItemCmdResponse != null)
            {
                int nCmd = 1;
                // This command always uses the save file-control value together with the parsed
                // user code.
                var dataWrite = GetSaveElectronicDataSheetCommandBytes(DSLFileCtrlEnum.eFileCtrl_Save, nUserCode);
                bool success = nCmd != 0;
                if (success)
                {
                    success = await RequestCmd(coeItemCmdRequest, coeItemCmdStatus, dataWrite);
                }
                if (success)
                {
                    // An invalid wait result is passed through unchanged.
                    var verifyRet = await WaitCmdForReady(coeItemCmdStatus, new byte[] { CoE.CoeCmdStatus_CmdCompletedNoErrorRespDataAvailable, CoE.CoeCmdStatus_CmdCompletedErrorRespDataAvailable });
                    if (verifyRet.IsValid)
                    {
                        var respData = await GetCommandCheckResponse(coeItemCmdResponse, channelNr);
                        if (respData != null)
                        {
                            if (respData.status == CoE.CoeCmdStatus_CmdCompletedErrorRespDataAvailable)
                            {
                                if (respData != null && respData.nErrCode.HasValue)
                                {
                                    FormattableString fmtErrMsg = $"0x{respData.nErrCode:X8}";
                                    verifyRet.IsValid = false;
                                    verifyRet.ErrMessage = $"Command '{dmCommand.ActionName}' is completed, but with error: {fmtErrMsg}.";
                                }
                            }
                        }
                    }
                    // Also returned when the response could not be read or the error status
                    // carries no code.
                    return verifyRet;
                }
            }
            return null;
        }

        #endregion

        #region CoE command: save user data in encoder

        /// <summary>
        /// Creates the save-user-data-in-encoder command for an inverter channel. The command and
        /// actual-user-data object indexes depend on the channel and on whether its commutation
        /// feedback is EnDat3. It returns null for other tree nodes, or when the command object,
        /// its status sub-item or its response sub-item is missing.
        /// </summary>
        private DMCommandModel GetSaveUserDataToEncCommandModel(IDriveTree drvTree, List<ParaData> _parameters)
        {
            if (drvTree != null && _parameters != null && drvTree is DMInverterChannelType)
            {
                DMInverterChannelType chnlTree = (DMInverterChannelType)drvTree;
                int channel = chnlTree.ChnId;
                bool isEnDat3 = this.IsEnDat3Encoder(channel, FeedbackTypeFeedbackUse.Commutation);

                // Channel 1 uses 0x36EA, or 0x36F3 for EnDat3; each channel is 0x400 apart.
                int nIndex = 0x32EA + (0x400 * channel); // 13034
                if (isEnDat3)
                {
                    nIndex = 0x32F3 + (0x400 * channel);    // 13043
                }
                CoEData coeDataCmd = (CoEData)_parameters.FirstOrDefault(p => p.Index == nIndex);
                // Sub-index 2 holds the command status and sub-index 3 the response; sub-index 1
                // is looked up later when the command runs.
                CoEDataItem coeItemCmdStatus = coeDataCmd != null ? (CoEDataItem)coeDataCmd.Items.FirstOrDefault(p => (p as CoEDataItem).SubIndex.HasValue && (p as CoEDataItem).SubIndex.Value == 2) : null;
                CoEDataItem coeItemCmdResponse = coeDataCmd != null ? (CoEDataItem)coeDataCmd.Items.FirstOrDefault(p => (p as CoEDataItem).SubIndex.HasValue && (p as CoEDataItem).SubIndex.Value == 3) : null;

                List<ParaData> paraList = new List<ParaData>();
                int nIdexActUserData = 0x32E6 + (0x400 * channel); // 13030
                if (isEnDat3)
                {
                    // The EnDat3 index here matches the one GetSaveUserDataToEncCommandBytes
                    // searches in ConfigParaList for the slave address.
                    nIdexActUserData = 0x32ED + (0x400 * channel);    // 13037
                }
                var actUserData = (CoEData)_parameters.FirstOrDefault(p => p.Index == nIdexActUserData);
                if (actUserData != null)
                {
                    // Added to ConfigParaList so it is read back after a successful save and, for
                    // EnDat3, provides the slave address.
                    paraList.Add(actUserData);
                }

                if (coeDataCmd != null && coeItemCmdStatus != null && coeItemCmdResponse != null)
                {
                    DMCommandModel dmCmdSaveUserData = new DMCommandModel
                    {
                        ActionName = this.Cmd_SaveUserDataInEnc,
                        CommandPara = coeDataCmd,
                        CommandStatusPara = coeItemCmdStatus,
                        EvaluatedParaList = new List<ParaData> { coeItemCmdResponse },
                    };
                    if (paraList != null && paraList.Count > 0)
                    {
                        // ConfigParaList stays unset when the actual-user-data object was not
                        // found, and then no re-upload happens.
                        dmCmdSaveUserData.ConfigParaList = paraList;
                    }
                    // The user text is checked by CheckSaveUserDataToEncConfigItemValue before it
                    // is used.
                    DMCommandConfigItem cmdUserData = new DMCommandConfigItem
                    {
                        Key = Conifg_SaveUserDataInEnc_UserData,
                        Name = "User data for save",
                        CheckValueCallback = CheckSaveUserDataToEncConfigItemValue,
                    };
                    // The file-control choice is stored as display text; the byte builder maps
                    // "Delete" to 0 and "Save" to 1, and the default is "Save".
                    DMCommandConfigItem cmdFileCtrlConfig = new DMCommandConfigItem
                    {
                        Key = Conifg_SaveUserDataInEnc_FileControl,
                        Name = "User data control",
                        ValueEnums = new Dictionary<int, string> { { (int)0, "Delete" }, { (int)1, "Save" } },
                        Value = "Save",
                    };

                    dmCmdSaveUserData.ConfigItems = new List<DMCommandConfigItem>();
                    dmCmdSaveUserData.ConfigItems.Add(cmdUserData);
                    dmCmdSaveUserData.ConfigItems.Add(cmdFileCtrlConfig);
                    return dmCmdSaveUserData;
                }
            }
            return null;
        }

        /// <summary>
        /// Accepts null, empty or text of at most 64 characters, matching the 64-byte field in the
        /// encoder request.
        /// </summary>
        private VerifyResult CheckSaveUserDataToEncConfigItemValue(string valueStr)
        {
            VerifyResult ret = null;
            try
            {
                // A 64-character value is valid, while 65 characters fail with the message below.
                ret = new VerifyResult { IsValid = string.IsNullOrEmpty(valueStr) || valueStr.Count() <= 64 };
                if (!ret.IsValid)
                {
                    ret.ErrMessage = "Length of '" + valueStr + "' has to be between 0 and 64 characters";
                }
                return ret;
            }
            catch (Exception ex)
            {
                // Any exception is turned into an invalid result that carries its message.
                ret = new VerifyResult { IsValid = false, ErrMessage = ex.Message };
            }
            return ret;
        }

        /// <summary>
        /// Runs the save-user-data-in-encoder command with the same request, wait and response
        /// steps as the commutation-offset command. On success it re-uploads ConfigParaList.
        /// </summary>
        private async Task<VerifyResult> ExecuteSaveUserDataInEncCommand(DMCommandModel dmCommand, int? channelNr)
        {
            dmCommand.InfoForTarget = null;
            CoEData coeDataCmd = dmCommand.CommandPara as CoEData;
            int subIndex = 1;
            CoEDataItem coeItemCmdRequest = (CoEDataItem)coeDataCmd.Items.FirstOrDefault(p => (p as CoEDataItem).SubIndex.HasValue && (p as CoEDataItem).SubIndex.Value == subIndex);
            subIndex = 2;
            CoEDataItem coeItemCmdStatus = (CoEDataItem)coeDataCmd.Items.FirstOrDefault(p => (p as CoEDataItem).SubIndex.HasValue && (p as CoEDataItem).SubIndex.Value == subIndex);
            subIndex = 3;
            CoEDataItem coeItemCmdResponse = (CoEDataItem)coeDataCmd.Items.FirstOrDefault(p => (p as CoEDataItem).SubIndex.HasValue && (p as CoEDataItem).SubIndex.Value == subIndex);
            if (coeItemCmdRequest != null && coeItemCmdStatus != null && coeItemCmdResponse != null)
            {
                uint nCmd = 1;
                // The payload holds the header and the 64 user-data bytes from the command's
                // configuration items.
                byte[] dataWrite = await GetSaveUserDataToEncCommandBytes(dmCommand, channelNr);
                var ret = nCmd > 0;
                if (ret)
                {
                    ret = await RequestCmd(coeItemCmdRequest, coeItemCmdStatus, dataWrite);
                }
                if (ret)
                {
                    var verifyRet = await WaitCmdForReady(coeItemCmdStatus, new byte[] { CoE.CoeCmdStatus_CmdCompletedNoErrorRespDataAvailable, CoE.CoeCmdStatus_CmdCompletedErrorRespDataAvailable });
                    if (verifyRet.IsValid)
                    {
                        var respData = await GetCommandCheckResponse(coeItemCmdResponse, channelNr);
                        if (respData != null)
                        {
                            if (respData.status == CoE.CoeCmdStatus_CmdCompletedErrorRespDataAvailable)
                            {
                                if (respData != null && respData.nErrCode.HasValue)
                                {
                                    FormattableString fmtErrMsg = $"0x{respData.nErrCode:X8}";
                                    verifyRet.IsValid = false;
                                    verifyRet.ErrMessage = $"Command '{dmCommand.ActionName}' is completed, but with error: {fmtErrMsg}.";
                                }
                            }
                            else if (respData.status == CoE.CoeCmdStatus_CmdCompletedNoErrorRespDataAvailable)
                            {
                                if (dmCommand.ConfigParaList != null)
                                {
                                    foreach (var sigPara in dmCommand.ConfigParaList)
                                    {
                                        // update current parameter value
                                        await TcLogic.UploadParameter(sigPara, null, false);
                                    }
                                }
                                // Successful completion returns here after the parameters are
                                // refreshed.
                                return verifyRet;
                            }
                        }
                    }
                    return verifyRet;
                }
            }
            return null;
        }

        /// <summary>
        /// Builds the user-data request: an 8-byte header followed by 64 bytes of text, 72 bytes in
        /// all. It returns null when either configuration item is missing.
        /// </summary>
        private async Task<byte[]> GetSaveUserDataToEncCommandBytes(DMCommandModel dmCommand, int? channelNr)
        {
            if (dmCommand != null && dmCommand.ConfigItems != null && dmCommand.ConfigItems.Count > 0)
            {
                int channel = channelNr.HasValue ? channelNr.Value : 0;
                var cmdUserDataConfig = dmCommand.ConfigItems.FirstOrDefault(p => p.Key == Conifg_SaveUserDataInEnc_UserData);
                var cmdFileCtrlConfig = dmCommand.ConfigItems.FirstOrDefault(p => p.Key == Conifg_SaveUserDataInEnc_FileControl);
                if (cmdUserDataConfig != null && cmdFileCtrlConfig != null)
                {
                    // New char arrays are zero-filled, so positions past the text end become 0
                    // bytes.
                    char[] userData = new char[64];
                    if (cmdUserDataConfig != null && !string.IsNullOrEmpty(cmdUserDataConfig.Value))
                    {
                        for (int i = 0; i < cmdUserDataConfig.Value.Length; i++)
                        {
                            userData[i] = cmdUserDataConfig.Value[i];
                        }
                    }

                    short nFileCtrl = 0;
                    // With the ValueEnums from GetSaveUserDataToEncCommandModel, "Save" gives 1
                    // and "Delete" gives 0. An unmatched value yields the default pair with key 0.
                    var indexValuePair = cmdFileCtrlConfig.ValueEnums.FirstOrDefault(p => p.Value == cmdFileCtrlConfig.Value);
                    nFileCtrl = (short)indexValuePair.Key;

                    var byteList = new List<byte>();
                    if (this.IsEnDat3Encoder(channel, FeedbackTypeFeedbackUse.Commutation))           // drive has enDat3 encoder on commutation channel
                    {
                        int nIdexActUserData = 0x32ED + (0x400 * channel);
                        var actUserData = dmCommand.ConfigParaList?.FirstOrDefault(p => p.Index == nIdexActUserData);
                        if (actUserData?.Items.Count >= 4)
                        {
                            CoEDataItem configParaItem = (CoEDataItem)actUserData.Items[1];
                            // Slave address 1 is used when the upload fails or the value is not
                            // numeric.
                            byte nSelSlaveAddress = 1;
                            // Uploading first makes the second item hold the drive's current value
                            // before it is read.
                            var resSelSlave = await TcLogic.UploadParameter(actUserData, null, false);
                            if (resSelSlave == 0)
                            {
                                double? selSlaveAddressDbl = configParaItem.TryGetDoubleValueInUnit(WhichValue.ActValue, TcLogic.CurrentCulture, true);
                                if (selSlaveAddressDbl.HasValue)
                                {
                                    nSelSlaveAddress = (byte)selSlaveAddressDbl.Value;
                                }
                            }

                            // EnDat3 header: slave address (1), reserved (1), file control (2) and
                            // padding (4) make 8 bytes.
                            byteList.Add(nSelSlaveAddress);                     // Selected slave address
                            byteList.Add(0);                                    // Reserved
                            byteList.AddRange(BitConverter.GetBytes(nFileCtrl)); // File control
                            byteList.AddRange(new byte[4]);      // padding  
                        }
                    }
                    else
                    {
                        // Non-EnDat3 header: file control (2) and padding (6) make 8 bytes, so the
                        // text starts at byte 8 in both layouts.
                        byteList.AddRange(BitConverter.GetBytes(nFileCtrl)); // File control
                        byteList.AddRange(new byte[6]);     // padding  
                    }
                    // Each char is cast to a byte, keeping only its low 8 bits. "AB" gives 0x41
                    // and 0x42 followed by 62 zero bytes.
                    for (int i = 0; i < userData.Length; i++)
                    {
                        byteList.Add((byte)userData[i]);     // Comment in encoder
                    }
                    return byteList.ToArray();
                }
            }
            return null;
        }

        #endregion

        #region CoE command: save user data in AX8820

        /// <summary>
        /// Creates the save-user-data-in-AX8820 command for a drive node. It uses fixed object
        /// indexes instead of per-channel ones, and returns null under the same conditions as the
        /// encoder variant.
        /// </summary>
        private DMCommandModel GetSaveUserDataAX8820CommandModel(IDriveTree drvTree, List<ParaData> _parameters)
        {
            if (drvTree != null && _parameters != null && drvTree is TcDMDrive)
            {
                TcDMDrive drvTreeDrive = (TcDMDrive)drvTree;
                int nIndex = 11312;     // &H2C30
                CoEData coeDataCmd = (CoEData)_parameters.FirstOrDefault(p => p.Index == nIndex);
                CoEDataItem coeItemCmdStatus = coeDataCmd != null ? (CoEDataItem)coeDataCmd.Items.FirstOrDefault(p => (p as CoEDataItem).SubIndex.HasValue && (p as CoEDataItem).SubIndex.Value == 2) : null;
                CoEDataItem coeItemCmdResponse = coeDataCmd != null ? (CoEDataItem)coeDataCmd.Items.FirstOrDefault(p => (p as CoEDataItem).SubIndex.HasValue && (p as CoEDataItem).SubIndex.Value == 3) : null;

                List<ParaData> paraList = new List<ParaData>();
                // The object after the command object (0x2C31) holds the actual user data and is
                // re-uploaded after a successful save.
                int nIdexActUserData = 11313;
                var actUserData = (CoEData)_parameters.FirstOrDefault(p => p.Index == nIdexActUserData);
                if (actUserData != null)
                {
                    paraList.Add(actUserData);
                }

                if (coeDataCmd != null && coeItemCmdStatus != null && coeItemCmdResponse != null)
                {
                    DMCommandModel dmCmdSaveUserData = new DMCommandModel
                    {
                        ActionName = this.Cmd_SaveUserDataInAX8820,
                        CommandPara = coeDataCmd,
                        CommandStatusPara = coeItemCmdStatus,
                        EvaluatedParaList = new List<ParaData> { coeItemCmdResponse },
                    };
                    if (paraList != null && paraList.Count > 0)
                    {
                        dmCmdSaveUserData.ConfigParaList = paraList;
                    }
                    // Only a text item is attached; this command has no file-control choice.
                    DMCommandConfigItem cmdUserData = new DMCommandConfigItem
                    {
                        Key = Conifg_SaveUserDataInAX8820_UserData,
                        Name = "User data for save",
                        CheckValueCallback = CheckSaveUserDataToAX8820ConfigItemValue,
                    };

                    dmCmdSaveUserData.ConfigItems = new List<DMCommandConfigItem>();
                    dmCmdSaveUserData.ConfigItems.Add(cmdUserData);
                    return dmCmdSaveUserData;
                }
            }
            return null;
        }

        /// <summary>
        /// Accepts null, empty or text of at most 62 characters, matching the 62-byte field that
        /// GetSaveUserDataToAX8820CommandBytes writes.
        /// </summary>
        private VerifyResult CheckSaveUserDataToAX8820ConfigItemValue(string valueStr)
        {
            VerifyResult ret = null;
            try
            {
                ret = new VerifyResult { IsValid = string.IsNullOrEmpty(valueStr) || valueStr.Count() <= 62 };
                if (!ret.IsValid)
                {
                    ret.ErrMessage = "Length of '" + valueStr + "' has to be between 0 and 62 characters";
                }
                return ret;
            }
            catch (Exception ex)
            {
                // Any exception becomes an invalid result with its message.
                ret = new VerifyResult { IsValid = false, ErrMessage = ex.Message };
            }
            return ret;
        }

        /// <summary>
        /// Runs the save-user-data-in-AX8820 command. It skips the write when no payload could be
        /// built, and otherwise follows the same wait, response and re-upload steps as the other
        /// executors.
        /// </summary>
        private async Task<VerifyResult> ExecuteSaveUserDataInAX8820Command(DMCommandModel dmCommand)
        {
            dmCommand.InfoForTarget = null;
            CoEData coeDataCmd = dmCommand.CommandPara as CoEData;
            int subIndex = 1;
            CoEDataItem coeItemCmdRequest = (CoEDataItem)coeDataCmd.Items.FirstOrDefault(p => (p as CoEDataItem).SubIndex.HasValue && (p as CoEDataItem).SubIndex.Value == subIndex);
            subIndex = 2;
            CoEDataItem coeItemCmdStatus = (CoEDataItem)coeDataCmd.Items.FirstOrDefault(p => (p as CoEDataItem).SubIndex.HasValue && (p as CoEDataItem).SubIndex.Value == subIndex);
            subIndex = 3;
            CoEDataItem coeItemCmdResponse = (CoEDataItem)coeDataCmd.Items.FirstOrDefault(p => (p as CoEDataItem).SubIndex.HasValue && (p as CoEDataItem).SubIndex.Value == subIndex);
            if (coeItemCmdRequest != null && coeItemCmdStatus != null && coeItemCmdResponse != null)
            {
                byte[] dataWrite = GetSaveUserDataToAX8820CommandBytes(dmCommand);
                // A null payload means the user-data configuration item was missing; the method
                // then returns null without writing.
                var ret = dataWrite != null;
                if (ret)
                {
                    ret = await RequestCmd(coeItemCmdRequest, coeItemCmdStatus, dataWrite);
                }
                if (ret)
                {
                    var verifyRet = await WaitCmdForReady(coeItemCmdStatus, new byte[] { CoE.CoeCmdStatus_CmdCompletedNoErrorRespDataAvailable, CoE.CoeCmdStatus_CmdCompletedErrorRespDataAvailable });
                    if (verifyRet.IsValid)
                    {
                        // No channel number is passed, since this command is addressed to the
                        // device as a whole.
                        var respData = await GetCommandCheckResponse(coeItemCmdResponse, null);
                        if (respData != null)
                        {
                            if (respData.status == CoE.CoeCmdStatus_CmdCompletedErrorRespDataAvailable)
                            {
                                if (respData != null && respData.nErrCode.HasValue)
                                {
                                    FormattableString fmtErrMsg = $"0x{respData.nErrCode:X8}";
                                    verifyRet.IsValid = false;
                                    verifyRet.ErrMessage = $"Command '{dmCommand.ActionName}' is completed, but with error: {fmtErrMsg}.";
                                }
                            }
                            else if (respData.status == CoE.CoeCmdStatus_CmdCompletedNoErrorRespDataAvailable)
                            {
                                if (dmCommand.ConfigParaList != null)
                                {
                                    foreach (var sigPara in dmCommand.ConfigParaList)
                                    {
                                        // update current parameter value
                                        await TcLogic.UploadParameter(sigPara, null, false);
                                    }
                                }
                                return verifyRet;
                            }
                        }
                    }
                    return verifyRet;
                }
            }
            return null;
        }

        /// <summary>
        /// Builds the AX8820 request: command code 1 and client id 0 as 16-bit values, then the
        /// user text padded with zeros to 62 bytes. It returns null when the user-data item is
        /// missing.
        /// </summary>
        private byte[] GetSaveUserDataToAX8820CommandBytes(DMCommandModel dmCommand)
        {
            if (dmCommand != null && dmCommand.ConfigItems != null && dmCommand.ConfigItems.Count > 0)
            {
                var cmdUserDataConfig = dmCommand.ConfigItems.FirstOrDefault(p => p.Key == Conifg_SaveUserDataInAX8820_UserData);
                if (cmdUserDataConfig != null)
                {
                    var byteList = new List<byte>();
                    UInt16 cmdCode = 1;
                    byteList.AddRange(BitConverter.GetBytes(cmdCode));                 // command code
                    UInt16 clientId = 0;
                    byteList.AddRange(BitConverter.GetBytes(clientId));                 // client id
                    // With empty or null text, only the 4 header bytes are returned.
                    if (cmdUserDataConfig != null && !string.IsNullOrEmpty(cmdUserDataConfig.Value))
                    {
                        // The text is always padded to 62 bytes, so "AB" gives a 66-byte request
                        // with 60 trailing zeros. Each char keeps only its low 8 bits.
                        for (int i = 0; i < 62; i++)
                        {
                            if (i < cmdUserDataConfig.Value.Length)
                            {
                                byteList.Add((byte)cmdUserDataConfig.Value[i]);
                            }
                            else
                            {
                                byteList.Add(0);
                            }
                        }
                    }
                    return byteList.ToArray();
                }
            }
            return null;
        }

        #endregion
    }
}
