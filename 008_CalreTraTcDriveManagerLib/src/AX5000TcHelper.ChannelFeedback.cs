/*
 * Configures, resets and reads encoder feedback for one drive channel. ResetChannelFeedback,
 * SetChannelFeedback and SetChannelScannedFeedback find the channel and block in the drive tree.
 * They work on the offline parameter list and the startuplist from TcLogic, save the startuplist
 * once a change succeeds, and return 0 on success or a nonzero code. Both setters run
 * SetFeedbackParameter first, and only when it returns 0 do they apply the motor adjustment and
 * the linear-motor gear calculation. The encoder file-access helpers fill a request into one SoE
 * parameter, download it and upload it back. They then check the response fields with
 * CheckEncFileAccessResponse before reading the file size or the data words.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using CalreTra.TcDriveBase;
using CalreTra.TcDriveBase.Models;

namespace CalreTra.TcDriveManagerLib
{
    public partial class AX5000TcHelper : TcDriveHelperBase, ITcDriveHelper
    {
        #region channel feedback

        /// <summary>
        /// Compares the uploaded stResponse fields with the request that was sent. eResponse must
        /// equal nRequest, eDataState must be neither 0 nor 1, and nOffset and nLength must echo
        /// the requested word offset and length. Each failure appends a line to the ErrMessage of
        /// one shared invalid result, so several mismatches are reported together. Returns null
        /// when soeDataEncFileAccess is null, or when a sub-item is missing or gives no value and
        /// nothing else mismatched.
        /// </summary>
        private VerifyResult CheckEncFileAccessResponse(int nChn, SoEData soeDataEncFileAccess, int nRequest, int nWordOffset, int nWordLen)
        {
            VerifyResult result = null;
            // Counts the checks that passed; only all four passing with no failure recorded gives
            // a valid result.
            int count = 0;

            if (soeDataEncFileAccess != null)
            {
                // Each sub-item is looked up by its path inside the response structure and read as
                // this channel's actual value; a missing item or unreadable value neither fails
                // the check nor counts it.
                SoEDataItem soeItemResponseCheck = soeDataEncFileAccess.LookupSubItem("stResponse.eResponse");
                if (soeItemResponseCheck != null)
                {
                    double? value = soeItemResponseCheck.TryGetDoubleValueInUnit(nChn, WhichValue.ActValue, TcLogic.CurrentCulture);
                    if (value.HasValue)
                    {
                        // Example: a read sends nRequest 1, and any other eResponse gives the
                        // ReadResponse message; for a request that is neither 1 nor 2 the generic
                        // message is used.
                        if ((int)value != nRequest)
                        {
                            // The invalid result is created by whichever check fails first, and
                            // later checks append to that same instance.
                            if (result == null) { result = new VerifyResult { IsValid = false }; }
                            string errMsg = "Invalid response is returned.\r\n";
                            if (nRequest == 1) { errMsg = "ReadResponse is expected.\r\n"; }
                            else if (nRequest == 2) { errMsg = "WriteResponse is expected.\r\n"; }
                            result.ErrMessage += errMsg;
                        }
                        else
                        {
                            count++;
                        }
                    }
                }

                SoEDataItem soeItemDataStateCheck = soeDataEncFileAccess.LookupSubItem("stResponse.eDataState");
                if (soeItemDataStateCheck != null)
                {
                    double? value = soeItemDataStateCheck.TryGetDoubleValueInUnit(nChn, WhichValue.ActValue, TcLogic.CurrentCulture);
                    if (value.HasValue)
                    {
                        int nCheck = (int)value;
                        // Only the data-state values 0 and 1 are errors; every other value counts
                        // as a pass.
                        if (nCheck == 0 || nCheck == 1)
                        {
                            string errMsg = string.Empty;
                            if (result == null) { result = new VerifyResult { IsValid = false }; }
                            if (nCheck == 0)
                            {
                                errMsg = "Invalid state is returned.\r\n";
                            }
                            else if (nCheck == 1)
                            {
                                errMsg = "Encoder data CRC is invalid.\r\n";
                            }
                            result.ErrMessage += errMsg;
                        }
                        else
                        {
                            count++;
                        }
                    }
                }

                SoEDataItem soeItemOffsetCheck = soeDataEncFileAccess.LookupSubItem("stResponse.nOffset");
                if (soeItemOffsetCheck != null)
                {
                    double? value = soeItemOffsetCheck.TryGetDoubleValueInUnit(nChn, WhichValue.ActValue, TcLogic.CurrentCulture);
                    if (value.HasValue)
                    {
                        int nCheck = (int)value;
                        // Example: a chunk requested at offset 64 whose response reports offset 0
                        // adds a message naming both 64 and 0.
                        if (nCheck != nWordOffset)
                        {
                            string errMsg = string.Format("Written offset ({0}) is different from the response offset ({1})\r\n", nWordOffset, nCheck);
                            if (result == null) { result = new VerifyResult { IsValid = false }; }
                            result.ErrMessage += errMsg;
                        }
                        else
                        {
                            count++;
                        }
                    }
                }

                SoEDataItem soeItemLengthCheck = soeDataEncFileAccess.LookupSubItem("stResponse.nLength");
                if (soeItemLengthCheck != null)
                {
                    double? value = soeItemLengthCheck.TryGetDoubleValueInUnit(nChn, WhichValue.ActValue, TcLogic.CurrentCulture);
                    if (value.HasValue)
                    {
                        int nCheck = (int)value;
                        if (nCheck != nWordLen)
                        {
                            string errMsg = string.Format("Written length ({0}) is different from the response length ({1})\r\n", nWordLen, nCheck);
                            if (result == null) { result = new VerifyResult { IsValid = false }; }
                            result.ErrMessage += errMsg;
                        }
                        else
                        {
                            count++;
                        }
                    }
                }
            }

            // Example: all four fields present and matching gives count 4 and IsValid true; if
            // nLength is missing, count stays 3 and null is returned, which the callers here
            // reject the same way as an invalid result.
            if (count == 4 && result == null) { result = new VerifyResult { IsValid = true }; }
            return result;
        }

        /// <summary>
        /// Maps the connector number of the connected feedback to the value used as the request's
        /// connector: 14 or 24 become 1424, 41 or 42 become 4142, and anything else is passed on as
        /// 0.
        /// </summary>
        private async Task<int> GetEncFileAccessWordSize(int nChn, ConnectedFeedback conFb, SoEData soeDataEncFileAccess)
        {
            int nConnector = 0;
            if (conFb.nConnect == 14 || conFb.nConnect == 24) { nConnector = 1424; }
            else if (conFb.nConnect == 41 || conFb.nConnect == 42) { nConnector = 4142; }
            return await this.GetEncFileAccessWordSize(nChn, soeDataEncFileAccess, nConnector);
        }

        /// <summary>
        /// Asks the encoder for its file size with a read request (1) at word offset 0 and length
        /// 0. The request is written with DownloadParameter, the same parameter is read back with
        /// UploadParameter, and the response is verified before stResponse.nFileSize is read. Any
        /// failed step returns 0, so a zero result cannot be told apart from a file of size zero.
        /// </summary>
        private async Task<int> GetEncFileAccessWordSize(int nChn, SoEData soeDataEncFileAccess, int nConnector)
        {
            int nRequest = 1;
            int nWordOffset = 0;
            int nWordLen = 0;

            // FillEncFileAccessRequest prepares request, connector, offset and length in the
            // parameter; if it fails, nothing is sent and 0 is returned.
            if (this.FillEncFileAccessRequest(nChn, soeDataEncFileAccess, nRequest, nConnector, nWordOffset, nWordLen))
            {
                // The download must report a non-null valid result before the upload; the upload
                // signals success with 0.
                VerifyResult dlRes = await TcLogic.DownloadParameter(soeDataEncFileAccess, nChn, false);
                if (dlRes != null && dlRes.IsValid)
                {
                    long result = await TcLogic.UploadParameter(soeDataEncFileAccess, nChn);
                    if (result == 0)
                    {
                        // The check uses the same offset 0 and length 0 that were requested, so a
                        // response echoing other values aborts the size query.
                        VerifyResult verifyRes = this.CheckEncFileAccessResponse(nChn, soeDataEncFileAccess, nRequest, nWordOffset, nWordLen);
                        if (verifyRes != null && verifyRes.IsValid)
                        {
                            // The null-conditional read leaves value null when nFileSize is
                            // missing, which also falls through to 0; a present value is truncated
                            // to int.
                            SoEDataItem soeItemFileSize = soeDataEncFileAccess.LookupSubItem("stResponse.nFileSize");
                            double? value = soeItemFileSize?.TryGetDoubleValueInUnit(nChn, WhichValue.ActValue, TcLogic.CurrentCulture);
                            if (value.HasValue)
                            {
                                return (int)value;
                            }
                        }
                    }
                }
            }

            return 0;
        }

        /// <summary>
        /// Uses the same connector mapping as the size query before reading the data.
        /// </summary>
        private async Task<List<byte>> GetEncFileAccessData(int nChn, ConnectedFeedback conFb, SoEData soeDataEncFileAccess, int used_nWordSize)
        {
            int nConnector = 0;
            if (conFb.nConnect == 14 || conFb.nConnect == 24) { nConnector = 1424; }
            else if (conFb.nConnect == 41 || conFb.nConnect == 42) { nConnector = 4142; }
            return await this.GetEncFileAccessData(nChn, soeDataEncFileAccess, nConnector, used_nWordSize);
        }

        /// <summary>
        /// Reads used_nWordSize words from the encoder file in chunks no larger than the
        /// stData.arData array. For each chunk it repeats the fill, download, upload and verify
        /// cycle and appends each 16-bit word as two bytes. A chunk that fails adds no bytes, and
        /// the loop still goes on, so the list can be shorter than twice used_nWordSize. A null
        /// parameter, a missing or empty array, or a used_nWordSize of 0 gives an empty list.
        /// </summary>
        private async Task<List<byte>> GetEncFileAccessData(int nChn, SoEData soeDataEncFileAccess, int nConnector, int used_nWordSize)
        {
            List<byte> result = new List<byte>();

            if (soeDataEncFileAccess != null)
            {
                // Without a stData.arData sub-item there is nothing to size the chunks by, so the
                // result stays empty.
                SoEDataItem soeItemDataArr = soeDataEncFileAccess.LookupSubItem("stData.arData");

                if (soeItemDataArr != null)
                {
                    // The number of array items sets the chunk size in words.
                    int nWordSize = soeItemDataArr.Items.Count;

                    if (nWordSize > 0)
                    {
                        // Example: with 64 array items and used_nWordSize 150, nRepeat = ceil(150
                        // / 64) = 3.
                        int nRepeat = (int)Math.Ceiling((double)used_nWordSize / (double)nWordSize);

                        for (int repNo = 0; repNo < nRepeat; repNo++)
                        {
                            int nWordOffset = repNo * nWordSize;
                            int nWordLen = nWordSize;
                            // The last chunk is cut to what is left: in the example the chunks are
                            // offset 0 length 64, offset 64 length 64, and offset 128 length 150 −
                            // 128 = 22.
                            if (used_nWordSize - nWordOffset < nWordSize) { nWordLen = used_nWordSize - nWordOffset; }

                            // Every chunk is a read request (1) for the same connector.
                            if (this.FillEncFileAccessRequest(nChn, soeDataEncFileAccess, 1, nConnector, nWordOffset, nWordLen))
                            {
                                VerifyResult dlRes = await TcLogic.DownloadParameter(soeDataEncFileAccess, nChn, false);
                                if (dlRes != null && dlRes.IsValid)
                                {
                                    long ulRes = await TcLogic.UploadParameter(soeDataEncFileAccess, nChn);
                                    if (ulRes == 0)
                                    {
                                        // Each chunk is verified against its own offset and
                                        // length, so a response for a different chunk is rejected.
                                        VerifyResult verifyRes = this.CheckEncFileAccessResponse(nChn, soeDataEncFileAccess, 1, nWordOffset, nWordLen);
                                        if (verifyRes != null && verifyRes.IsValid)
                                        {
                                            // Only the first nWordLen items are taken, because
                                            // only that many words were requested for this chunk.
                                            for (int nWordIdx = 0; nWordIdx < nWordLen; nWordIdx++)
                                            {
                                                SoEDataItem soeItemData = (SoEDataItem)soeItemDataArr.Items[nWordIdx];

                                                // Items whose type is not ushort are skipped without
                                                // adding bytes.
                                                if (soeItemData.ValueType == typeof(ushort))
                                                {
                                                    ushort wordData = (ushort)soeItemData.GetValueObject(nChn, WhichValue.ActValue);
                                                    // BitConverter.GetBytes gives the host's byte order;
                                                    // reversing it puts the high byte first on a
                                                    // little-endian host, e.g. 0x1234 becomes 0x12,
                                                    // 0x34.
                                                    result.AddRange(BitConverter.GetBytes(wordData).Reverse());
                                                }
                                            }
                                        }
                                    }
                                }
                            }

                            soeDataEncFileAccess.GetStartuplistBinaryArrFromValue(nChn, WhichValue.ActValue);
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Reset the feedback for each channel
        /// </summary> 
        public long ResetChannelFeedback(IDriveTree drvTree, int nBlock, FeedbackTypeFeedbackUse feedbackUse, bool shouldResetSlot)
        {
            // Stays 1 when drvTree is not an inverter channel.
            long result = 1;
            try
            {
                if (drvTree is DMInverterChannelType drvChannel)
                {
                    int nChn = drvChannel.ChnId;
                    DMInverterChannelTypeBlock drvBlock = drvChannel.Block[nBlock];
                    // Counts the changes made: one for a removed init command plus whatever
                    // ResetDMCalcSoE reports; zero changes give 0x300 and no save.
                    int count = 0;

                    // Get data
                    var _parameters = TcLogic.GetOfflineParameterlist();
                    // The offline parameter list holds the values edited below, and the
                    // startuplist holds the init commands that are removed and then saved.
                    Startuplist startuplist = TcLogic.Startuplist;

                    /***********Set Encoder Virtual Axis config from EncVirtualAxisChCfg to default ***********/
                    // Select a feedback config parameter
                    int idn_EncVirtualAxisChCfg = 0;
                    // Commutation resets P-0-0150 and Feedback2 resets P-0-0180; any other
                    // feedback use leaves the IDN at 0, skips every step below and returns 0x300.
                    if (feedbackUse == FeedbackTypeFeedbackUse.Commutation)
                    {
                        idn_EncVirtualAxisChCfg = SoE.GetIDNfromStr("P-0-0150");
                    }
                    else if (feedbackUse == FeedbackTypeFeedbackUse.Feedback2)
                    {
                        idn_EncVirtualAxisChCfg = SoE.GetIDNfromStr("P-0-0180");
                    }
                    if (idn_EncVirtualAxisChCfg != 0)
                    {
                        SoEData soe_EncVirtualAxisChCfg = (SoEData)LookupSoEDataItem(_parameters, idn_EncVirtualAxisChCfg);
                        // Without a startuplist, neither the config reset nor the clearing of the
                        // datasheet mapping runs.
                        if (startuplist != null)
                        {
                            if (soe_EncVirtualAxisChCfg != null)
                            {
                                // Basically we set the value to default. But instead of using
                                // soe_EncVirtualAxisChCfg.DefaultValues we get the value from the
                                // startuplist binary array because the DefaultValues of
                                // soe_EncVirtualAxisChCfg are already connector-dependent, but we
                                // need a non connector-dependent default value here.
                                byte[] DefaultValue = soe_EncVirtualAxisChCfg.GetStartuplistBinaryArrFromValue(nChn, WhichValue.DefaultValue);
                                if (DefaultValue != null)
                                {
                                    // The binary default is written into the set value, and the
                                    // init command for this parameter and channel is then removed
                                    // from the startuplist; a non-null return from the removal
                                    // counts as a change.
                                    soe_EncVirtualAxisChCfg.SetValueFromStartuplistBinaryArr(nChn, WhichValue.SetValue, DefaultValue, TcLogic.CurrentCulture);
                                    var soeData = startuplist.RemoveSoEInitCmd(nChn, soe_EncVirtualAxisChCfg);
                                    if (soeData != null) { count++; }
                                }
                            }

                            /***********Clear the mapping between the setting and feedback datasheet***********/
                            if (drvBlock != null && drvBlock.Feedback != null && drvBlock.Feedback.Count > 0)
                            {
                                // Only the first feedback entry with the requested use is reset.
                                // Its Calc.SoE is the collection that the linear-motor gear
                                // calculation passes to
                                // EnsureSoEDataItemListInStartuplistAndDMCalcSoE, and the count
                                // ResetDMCalcSoE returns is added to count.
                                DMFeedbackType dmFeedback = drvBlock.Feedback.FirstOrDefault(f => f.FeedbackUse == feedbackUse);
                                if (dmFeedback?.Calc?.SoE != null)
                                {
                                    int nResult = ResetDMCalcSoE(drvChannel, dmFeedback.Calc.SoE, startuplist, _parameters);
                                    count += nResult;
                                }
                            }
                        }
                    }

                    // Saving happens only when something changed, so a reset that changes nothing
                    // leaves the stored startuplist as it was.
                    if (count > 0)
                    {
                        TcLogic.SaveStartuplist();
                        result = 0;
                    }
                    else { result = 0x300; }
                }
            }
            catch (Exception)
            {
                throw;
            }
            return result;
        }

        /// <summary>
        /// Set feedback for each channel
        /// </summary> 
        public long SetChannelFeedback(IDriveTree drvTree, int nBlock, FeedbackTypeFeedbackUse feedbackUse)
        {
            // Return codes: 1 if drvTree is not a channel, the block has no feedback entries, no
            // startuplist exists, or SetFeedbackParameter returns 1; 0x303 if no entry matches
            // feedbackUse; 0x304 if the entry has no database model; otherwise the value from
            // SetFeedbackParameter.
            long result = 1;
            try
            {
                if (drvTree is DMInverterChannelType drvChannel)
                {
                    int nChn = drvChannel.ChnId;
                    DMInverterChannelTypeBlock drvBlock = drvChannel.Block[nBlock];

                    if (drvBlock != null && drvBlock.Feedback != null && drvBlock.Feedback.Count > 0)
                    {
                        // FirstOrDefault picks the first entry for this use; later entries with
                        // the same use are ignored.
                        DMFeedbackType dmFeedback = drvBlock.Feedback.FirstOrDefault(f => f.FeedbackUse == feedbackUse);
                        if (dmFeedback != null)
                        {
                            if (dmFeedback.FeedbackDatabaseModel != null)
                            {
                                var _parameters = TcLogic.GetOfflineParameterlist();
                                Startuplist startuplist = TcLogic.Startuplist;
                                if (startuplist != null)
                                {
                                    // No scanned parameter is passed, so the feedback-memory
                                    // branch of SetFeedbackParameter only does the datasheet
                                    // mapping.
                                    result = this.SetFeedbackParameter(drvChannel, dmFeedback, startuplist, _parameters, feedbackUse, null);
                                    if (result == 0)
                                    {
                                        // Both adjustments run only after the feedback parameters
                                        // were set, and the startuplist is saved once after them;
                                        // a failing SetFeedbackParameter saves nothing.
                                        AdjustMotorParameterDueToFeedback(drvChannel, drvBlock, startuplist, _parameters);
                                        CalculateAndAjustParameterForLinearMotorWithLinearFeedback(drvTree, drvBlock.Id, startuplist, _parameters, drvBlock.Motor, dmFeedback);

                                        TcLogic.SaveStartuplist();
                                    }
                                }
                            }
                            else { result = 0x304; }
                        }
                        else { result = 0x303; }
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }

            return result;
        }

        public long SetChannelScannedFeedback(IDriveTree drvTree, int nBlock, ConnectedFeedback connectedFeedback)
        {
            // Same flow as SetChannelFeedback, but the feedback use comes from
            // connectedFeedback.DMFeedbackType and the scanned parameter image goes to
            // SetFeedbackParameter; a missing connectedFeedback or DMFeedbackType returns 0x302.
            long result = 1;
            try
            {
                if (drvTree is DMInverterChannelType drvChannel)
                {
                    int nChn = drvChannel.ChnId;
                    DMInverterChannelTypeBlock drvBlock = drvChannel.Block[nBlock];

                    if (drvBlock != null && drvBlock.Feedback != null && drvBlock.Feedback.Count > 0)
                    {
                        if (connectedFeedback != null && connectedFeedback.DMFeedbackType != null)
                        {
                            FeedbackTypeFeedbackUse feedbackUse = connectedFeedback.DMFeedbackType.FeedbackUse;
                            AX5yxxConnectedFeedback ax5yxxConnectedFeedback = connectedFeedback as AX5yxxConnectedFeedback;
                            DMFeedbackType dmFeedback = drvBlock.Feedback.FirstOrDefault(f => f.FeedbackUse == feedbackUse);
                            if (dmFeedback != null)
                            {
                                if (dmFeedback.FeedbackDatabaseModel != null)
                                {
                                    var _parameters = TcLogic.GetOfflineParameterlist();
                                    Startuplist startuplist = TcLogic.Startuplist;
                                    if (startuplist != null)
                                    {
                                        // ScannedFeedbackParameter is used only when
                                        // SetFeedbackParameter falls back to the feedback-memory
                                        // branch, where it is copied into the offline parameter
                                        // list.
                                        result = this.SetFeedbackParameter(drvChannel, dmFeedback, startuplist, _parameters, feedbackUse, ax5yxxConnectedFeedback.ScannedFeedbackParameter);
                                        if (result == 0)
                                        {
                                            AdjustMotorParameterDueToFeedback(drvChannel, drvBlock, startuplist, _parameters);
                                            CalculateAndAjustParameterForLinearMotorWithLinearFeedback(drvTree, drvBlock.Id, startuplist, _parameters, drvBlock.Motor, dmFeedback);

                                            TcLogic.SaveStartuplist();
                                        }
                                    }
                                }
                                else { result = 0x304; }
                            }
                            else { result = 0x303; }
                        }
                        else { result = 0x302; }
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
            return result;
        }

        /// <summary>
        /// Calculate and ajust the RotorCalcConst_um of the motor and EncResolution parameters.
        /// The calculated values solve exactly the goal to get EncResolution equal to the motor pole pair distance in um.
        /// But the values may not be very easy to divide.
        /// For example, assume a motor with pole pair distance of 31250 um and the absolute encoder with 2^18 increments per each sine cosine signal period. In this case the ajusted parameters are RotorCalcConst_um = 31250 and GearNum = 15625, GearDenum = 65536.
        /// We see that the values of GearDenum are not easy to set in the encoder panel dialog. So we tried to normalize the values. In this case we could e.g. set RotorCalcConst_um = 2 and GearNum = 1. But we have to take into account that the motor has an minimum and maximum RotorCalcConst_um. Or we could set EncResolution to a different value, but the motor has also minimum and maximum for EncResolution.
        /// </summary>
        private void CalculateAndAjustParameterForLinearMotorWithLinearFeedback(IDriveTree drvTree, int nBlock, Startuplist startuplist, List<ParaData> _parameters, DMMotorType dmMotor, DMFeedbackType dmFeedback)
        {
            try
            {
                if (drvTree is DMInverterChannelType drvChannel)
                {
                    int nChn = drvChannel.ChnId;
                    // The calculation runs only for a synchronous linear motor with a linear
                    // feedback whose absolute position interface is neither the no-interface value
                    // nor the resolver; for any other pairing nothing changes.
                    if (dmMotor != null && dmMotor.SynchronAcMotorDatabase != null &&
                        dmFeedback != null && dmFeedback.FeedbackDatabaseModel != null &&
                        dmMotor.SynchronAcMotorDatabase.ConstructType == ConstrTypeType.SyncLin &&
                        dmFeedback.FeedbackDatabaseModel.Kind == KindType.Item1Linear &&
                        dmFeedback.FeedbackDatabaseModel.AbsolutePositionInterface != AbsolutePositionInterfaceType.Item0Nointerface &&
                        dmFeedback.FeedbackDatabaseModel.AbsolutePositionInterface != AbsolutePositionInterfaceType.Item8Resolver)
                    {
                        // ValueInSI gives the pole pair length in metres, e.g. 31250 µm becomes
                        // 0.03125.
                        double dPolePairDistance_m = dmMotor.SynchronAcMotorDatabase.PolePairLength.ValueInSI;
                        CalculateAndAjustParameterForLinearMotorWithLinearFeedback(drvChannel, nBlock, startuplist, _parameters, dmFeedback, dPolePairDistance_m);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }


        /// <summary>
        /// Sets the resolution and the gear numerator and denominator of the feedback config for
        /// the given parameter block, then records each parameter it changed in the startuplist and
        /// in dmFeedback.Calc.SoE. Commutation uses P-{nBlock}-0150, -0152 and -0153, and every
        /// other use P-{nBlock}-0180, -0182 and -0183. Returns the result of
        /// EnsureSoEDataItemListInStartuplistAndDMCalcSoE, or false when drvChannel is null or an
        /// exception is thrown.
        /// </summary>
        private bool CalculateAndAjustParameterForLinearMotorWithLinearFeedback(DMInverterChannelType drvChannel, int nBlock, Startuplist startuplist, List<ParaData> _parameters, DMFeedbackType dmFeedback, double dPolePairDistance_m)
        {
            try
            {
                if (drvChannel != null)
                {
                    // Collects each changed item once, keyed by Index and SubItemPath, for the
                    // final startuplist update.
                    List<SoEDataItem> listProcessedSoEDataItem = new List<SoEDataItem>();
                    int nChn = drvChannel.ChnId;

                    /********update parameter EncResolution********/
                    //Set GearNum / GearDenum = PolePairDistance_m / Lenge_um    This means that dmMotor.SynchronAcMotorDatabase.PolePairLength.ValueInUnit (RotorCalcConst_um) is set equal to SinCosLenge_um, so the value of EncResolution is also equal to SinCosLenge_um.
                    SoEData soe_fbCfg;

                    if (dmFeedback.FeedbackUse == FeedbackTypeFeedbackUse.Commutation)
                    {
                        // The block number is part of the parameter name, so block 0 resolves
                        // P-0-0150 and block 1 resolves P-1-0150.
                        soe_fbCfg = (SoEData)LookupSoEDataItem(_parameters, SoE.GetIDNfromStr($"P-{nBlock}-0150"));
                    }
                    else
                    {
                        soe_fbCfg = (SoEData)LookupSoEDataItem(_parameters, SoE.GetIDNfromStr($"P-{nBlock}-0180"));
                    }
                    if (soe_fbCfg != null)
                    {
                        // The length per signal period and the resolution are both sub-items of
                        // the same config parameter.
                        SoEDataItem soeitem_lLength = soe_fbCfg.LookupSubItem("stProcessCh.uData.stSinCos1Vss.lLengthPerSignalperiod_nm");
                        if (soeitem_lLength != null)
                        {
                            double? _lLength_dbl = soeitem_lLength.TryGetDoubleValueInUnit(nChn, WhichValue.SetValue, TcLogic.CurrentCulture);
                            // AX5206-0000-0210_enc1.json   -> stSinCos1Vss.lLengthPerSignalperiod_nm   ->  INT64  -> rw -> default 1000 -> min 20 -> max 25000
                            // AX5206-0000-0210_enc1.json   -> stProcessCh.uData.stSinCos1Vss.lLengthPerSignalperiod_nm   ->  INT64  -> rw -> default 1000 -> min 20 -> max 25000
                            // AX5220-0000-0210_enc1.json   -> stProcessCh.uData.stSinCos1Vss.lLengthPerSignalperiod_nm   ->  INT64  -> rw -> default 1000 -> min 20 -> max 25000
                            if (_lLength_dbl.HasValue && _lLength_dbl.Value > double.Epsilon)
                            {
                                double dLength_um = _lLength_dbl.Value;      // length per signalperiod, e.g. 1000.0 nm       AX5206-0000-0210_enc1.json   -> stSinCos1Vss.lLengthPerSignalperiod_nm   ->  INT64  -> rw -> default 1000 -> min 20 -> max 25000
                                // Scales the pole pair length by 1e9 and divides it by the length
                                // per signal period: 0.03125 m and 1000 give 0.03125 × 1e9 / 1000
                                // = 31250.
                                double dGearNum_Denum = dPolePairDistance_m * 1e9 / dLength_um;      // e.g. 0.5                      dmMotor.SynchronAcMotorDatabase.PolePairLength.ValueInUnit  first parameter that defines the fraction which should normally be applied to the signal

                                SoEDataItem soeitemResolution = soe_fbCfg.LookupSubItem("stProcessCh.uData.stSinCos1Vss.lResolutionOfFbPerRotation");
                                if (soeitemResolution != null)
                                {
                                    // e.g. ulong uMinRes = 16;    ulong uMaxRes = 65536ul; // min/max values for AX5206-0000-0210 and AX5205-0000-0011            B.5.2.2 Tab.131 =>  min=16 ... max=2 ^ 18 (AX5205/AX5206) or 2 ^ 17 (AX5201)  (direct value stored here, no 2^x encoding)
                                    ulong uMinRes = 16;
                                    ulong uMaxRes = 4096ul;
                                    TcDMDrive rootDrive = IDriveTreeHelper.GetRootDMDrive(drvChannel);
                                    // A product revision that matches the pattern raises the
                                    // fallback maximum to 131071 before the item's own limits are
                                    // read.
                                    if (!string.IsNullOrEmpty(rootDrive?.ProductRevision) && Regex.IsMatch(rootDrive.ProductRevision, @"^AX5[1-2]\d\d-0{4}-021\d"))
                                    {
                                        // Only these AX5000 revisions support the 2^17 increments.
                                        uMaxRes = 131071ul;
                                    }
                                    // The item's MinValue and MaxValue are truncated to ulong when
                                    // read.
                                    double? dMinRes = soeitemResolution.TryGetDoubleValueInUnit(nChn, WhichValue.MinValue, TcLogic.CurrentCulture);
                                    if (dMinRes.HasValue) { uMinRes = (ulong)dMinRes; }
                                    double? dMaxRes = soeitemResolution.TryGetDoubleValueInUnit(nChn, WhichValue.MaxValue, TcLogic.CurrentCulture);
                                    if (dMaxRes.HasValue) { uMaxRes = (ulong)dMaxRes; }
                                    // Clamps the truncated ratio into [uMinRes, uMaxRes]: 31250
                                    // with bounds 16 and 4096 gives 4096, while a ratio of 0.5
                                    // floors to 0 and is raised to 16.
                                    ulong uRes = Math.Min(Math.Max(uMinRes, (ulong)Math.Floor(dGearNum_Denum)), uMaxRes);

                                    // SetDisplayValue takes the text form of the value, and only a
                                    // successful write records the item as changed.
                                    if (soeitemResolution.SetDisplayValue(nChn, WhichValue.SetValue, uRes.ToString(), TcLogic.CurrentCulture))
                                    {
                                        if (listProcessedSoEDataItem.FirstOrDefault(s => s.Index == soeitemResolution.Index && s.SubItemPath == soeitemResolution.SubItemPath) == null)
                                        {
                                            listProcessedSoEDataItem.Add(soeitemResolution);
                                        }
                                    }

                                    int nGearNum = 0;           // e.g. 1000
                                    int nGearDenom = 0;         // e.g. 2000
                                    // TryGetNumDenom splits the ratio into an integer numerator
                                    // and denominator; if it fails, no gear parameter is written.
                                    if (DMUtil.TryGetNumDenom(dGearNum_Denum, ref nGearNum, ref nGearDenom))
                                    {
                                        ulong uGearNum = 1;
                                        ulong uGearDenom = 1;
                                        // The computed gear is used only when the rounded decimal
                                        // logarithm of the denominator is above 0.
                                        // Math.Round(Log10) gives 0 for 1, 2 and 3 but 1 for 4, so
                                        // small denominators write a gear of 1/1.
                                        if ((int)Math.Round(Math.Log(nGearDenom, 10)) > 0)
                                        {
                                            uGearNum = (ulong)nGearNum;      // e.g. 1000
                                            // Example: a ratio split as 1000/2000 with uRes 16
                                            // gives numerator 1000 and denominator 16 × 2000 =
                                            // 32000, which then go to DMUtil.CancellingOut.
                                            uGearDenom = uRes * (ulong)nGearDenom;       // e.g. 1000* 2000=2000000
                                            DMUtil.CancellingOut(ref uGearNum, ref uGearDenom);     // e.g. 1000/1000000  = 1/1000
                                        }

                                        // Numerator and denominator are separate parameters of the
                                        // same block, and each is recorded only on a successful
                                        // write.
                                        SoEData soeDatafbGearNum;
                                        if (dmFeedback.FeedbackUse == FeedbackTypeFeedbackUse.Commutation)
                                        {
                                            soeDatafbGearNum = (SoEData)LookupSoEDataItem(_parameters, SoE.GetIDNfromStr($"P-{nBlock}-0152"));
                                        }
                                        else
                                        {
                                            soeDatafbGearNum = (SoEData)LookupSoEDataItem(_parameters, SoE.GetIDNfromStr($"P-{nBlock}-0182"));
                                        }
                                        if (soeDatafbGearNum != null)
                                        {
                                            if (soeDatafbGearNum.SetDisplayValue(nChn, WhichValue.SetValue, uGearNum.ToString(), TcLogic.CurrentCulture))
                                            {
                                                if (listProcessedSoEDataItem.FirstOrDefault(s => s.Index == soeDatafbGearNum.Index && s.SubItemPath == soeDatafbGearNum.SubItemPath) == null)
                                                {
                                                    listProcessedSoEDataItem.Add(soeDatafbGearNum);
                                                }
                                            }
                                        }

                                        SoEData soeDatafbGearDenum;
                                        if (dmFeedback.FeedbackUse == FeedbackTypeFeedbackUse.Commutation)
                                        {
                                            soeDatafbGearDenum = (SoEData)LookupSoEDataItem(_parameters, SoE.GetIDNfromStr($"P-{nBlock}-0153"));
                                        }
                                        else
                                        {
                                            soeDatafbGearDenum = (SoEData)LookupSoEDataItem(_parameters, SoE.GetIDNfromStr($"P-{nBlock}-0183"));
                                        }
                                        if (soeDatafbGearDenum != null)
                                        {
                                            if (soeDatafbGearDenum.SetDisplayValue(nChn, WhichValue.SetValue, uGearDenom.ToString(), TcLogic.CurrentCulture))
                                            {
                                                if (listProcessedSoEDataItem.FirstOrDefault(s => s.Index == soeDatafbGearDenum.Index && s.SubItemPath == soeDatafbGearDenum.SubItemPath) == null)
                                                {
                                                    listProcessedSoEDataItem.Add(soeDatafbGearDenum);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // Creates Calc with an empty SoE list when it is missing, so the changed items
                    // have somewhere to be recorded.
                    if (dmFeedback.Calc == null)
                    {
                        dmFeedback.Calc = new DMCalc { SoE = new DMCalcSoE() };
                    }
                    // Runs even when nothing changed; the list passed may be empty.
                    return EnsureSoEDataItemListInStartuplistAndDMCalcSoE(drvChannel, startuplist, dmFeedback.Calc.SoE, listProcessedSoEDataItem);
                }
            }
            catch (Exception)
            {
                // Any exception here is caught and reported as false, while the calling overload
                // rethrows its own exceptions.
                return default;
            }
            return default;
        }



        /// <summary>
        /// The below parameters will be only available in commissioning mode - setup step 2 (see also 'set setup step' in encoder panel)
        /// Because of we only configure in setup step 1/3, we block this setting.
        /// In fact, these parameters are two gear parameters when AX50xx is in setup step 2.
        /// 1: 0x3141:0x18 "Configuration of Virtual Encoder System Channel" 
        ///        -> Select feedback type (1 and 2)
        /// 2: 0x3141:0x19 "Configuration Virtual Encoder System Channel 1" - we skipped this one.
        /// 3: 0x3141:0x1A "Configuration Virtual Encoder System Channel 2" - we skipped this one.
        ///        -> Set the Encoder connector (e.g 1424)
        /// </summary>
        private long SetFeedbackParameter(IDriveTree drvTree, DMFeedbackType dmFeedback, Startuplist startuplist, List<ParaData> _parameters, FeedbackTypeFeedbackUse feedbackUse, SoEData scannedFeedbackParameter)
        {
            // Return codes: 0 on success; 0x303 when dmFeedback or its DatabaseType is null; 0x304
            // when the database model or parameters are missing; 0x305 when no datasheet mapping
            // exists; 0x101 when neither an XML feedback type nor feedback memory is available; 1
            // when drvTree is not a channel or a mapping step fails.
            long result = 1;
            try
            {
                if (drvTree is DMInverterChannelType drvChannel)
                {
                    int nChn = drvChannel.ChnId;
                    if (dmFeedback != null && dmFeedback.DatabaseType != null)
                    {
                        // Manually entered feedbacks are mapped from the datasheet parameters
                        // stored on dmFeedback.
                        if (dmFeedback.IsManualInput)
                        {
                            CalreTra.TcDriveBase.Models.FeedbackModel dataBaseModel = dmFeedback.FeedbackDatabaseModel;
                            List<FeedbackParameterType> dataBaseParameters = dmFeedback.DatabaseParameters;

                            if (dataBaseModel != null && dataBaseParameters != null)
                            {
                                // The mapping is chosen by absolute and relative position
                                // interface, feedback use, rotary or linear, and channel id;
                                // SetFeedbackCalcParameter runs only after the mapping succeeded.
                                FeedbackDataSheetMapping feedbackDataSheetMapping = GetFeedbackDataSheetMapping(dataBaseModel.AbsolutePositionInterface, dataBaseModel.RelativePositionInterface, feedbackUse, dmFeedback.DatabaseType.IsRotary, drvChannel.ChnId);
                                if (feedbackDataSheetMapping != null)
                                {
                                    if (this.MappingParaWithFeedbackDatasheet(drvChannel, _parameters, dataBaseParameters, feedbackDataSheetMapping))
                                    {
                                        this.SetFeedbackCalcParameter(drvChannel, dmFeedback, startuplist, _parameters);
                                        result = 0;
                                    }
                                }
                                else { result = 0x305; }
                            }
                            else { result = 0x304; }
                        }
                        else
                        {
                            // Get the xml feedback type config based on the selected feedback model
                            XmlFeedbackType xmlFeedbackType = AX5000FeedbackPool.Instance.GetXmlFeedbackType(dmFeedback.DatabaseType.OrderCode);
                            // The electric feedback type comes from the XML entry when one exists
                            // for the order code, otherwise from the database type; both lookups
                            // must succeed for the XML path.
                            string sElecFbType = (xmlFeedbackType != null) ? xmlFeedbackType.ElectricMotorfeedbackType : dmFeedback.DatabaseType.ElectricFeedbackType;
                            XmlElecFeedbackType xmlElecFeedbackType = AX5000FeedbackPool.Instance.GetXmlElecFeedbackType(sElecFbType);
                            if (xmlFeedbackType != null && xmlElecFeedbackType != null)
                            {
                                if (this.MappingParaWithXmlFeedbacktype(drvChannel, dmFeedback, _parameters, xmlFeedbackType, xmlElecFeedbackType))
                                {
                                    SetFeedbackCalcParameter(drvChannel, dmFeedback, startuplist, _parameters, xmlElecFeedbackType);
                                    result = 0;
                                }
                            }
                            else
                            {
                                // Without an XML description, only feedbacks read from the
                                // feedback memory can be configured, and they reuse the datasheet
                                // mapping of the manual path.
                                if (dmFeedback.DataSource == DMDataSource.FeedbackMemory)
                                {
                                    if (scannedFeedbackParameter != null)
                                    {
                                        // The scanned image is copied into the offline parameter
                                        // with the same Index through the startuplist binary
                                        // format, from SetValue to SetValue; without a scanned
                                        // parameter, only the mapping runs.
                                        SoEData soe_man_fb = (SoEData)LookupSoEDataItem(_parameters, scannedFeedbackParameter.Index);
                                        if (soe_man_fb != null)
                                        {
                                            soe_man_fb.SetValueFromStartuplistBinaryArr(nChn, WhichValue.SetValue, scannedFeedbackParameter.GetStartuplistBinaryArrFromValue(nChn, WhichValue.SetValue), TcLogic.CurrentCulture);
                                        }
                                    }
                                    /***********Do the mapping***********/
                                    CalreTra.TcDriveBase.Models.FeedbackModel dataBaseModel = dmFeedback.FeedbackDatabaseModel;
                                    List<FeedbackParameterType> dataBaseParameters = dmFeedback.DatabaseParameters;

                                    if (dataBaseModel != null && dataBaseParameters != null)
                                    {
                                        FeedbackDataSheetMapping feedbackDataSheetMapping = GetFeedbackDataSheetMapping(dataBaseModel.AbsolutePositionInterface, dataBaseModel.RelativePositionInterface, feedbackUse, dmFeedback.DatabaseType.IsRotary, drvChannel.ChnId);
                                        if (feedbackDataSheetMapping != null)
                                        {
                                            if (this.MappingParaWithFeedbackDatasheet(drvChannel, _parameters, dataBaseParameters, feedbackDataSheetMapping))
                                            {
                                                // Set the extra parameter of feedbck
                                                SetFeedbackCalcParameter(drvChannel, dmFeedback, startuplist, _parameters);
                                                result = 0;
                                            }
                                        }
                                        else { result = 0x305; }
                                    }
                                    else { result = 0x304; }
                                }
                                else { result = 0x101; }
                            }
                        }
                    }
                    else { result = 0x303; }
                }
            }
            catch (Exception)
            {
                throw;
            }
            return result;
        }
        #endregion
    }
}
