/*
 * Fills an inverter channel's offline parameters and startup list for a drive's feedback, reads
 * and writes the electronic nameplate held in an encoder, works out velocity controller gain and
 * integral time from motor and load data, and builds axis input data for each channel. Nearly
 * every method first checks that the tree node is a DMInverterChannelType, then uses its ChnId to
 * reach channel-specific values. Values are written as set values with SetDisplayValue and then
 * registered through EnsureSoEDataItemListInStartuplistAndDMCalcSoE, SetSoEDataValue or
 * EnsureSoEInitCmd. The nameplate write splits the bytes into chunks the size of the file-access
 * data array, and each chunk goes through a request, download, upload and response check. Axis
 * input objects are cached per channel in dicChnAX5000AxisMainInput, so UpdateAxisMainInput
 * changes the same object that later GetAxisMainInput calls return.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using CalreTra.TcDriveBase;
using CalreTra.TcDriveBase.Models;
using Privalix.TcDriveCommon.Unit;

namespace CalreTra.TcDriveManagerLib
{
    /// <summary>
    /// AX5000 drive manager helper
    /// </summary>
    public partial class AX5000TcHelper : TcDriveHelperBase, ITcDriveHelper
    {
        /// <summary>
        /// Collects the edited feedback items in soeDataItemList and hands them, with
        /// dmFeedback.Calc.SoE, to EnsureSoEDataItemListInStartuplistAndDMCalcSoE at the end. It
        /// returns without doing anything when the node is not an inverter channel, when dmFeedback
        /// is null, or when the feedback has no database model. An item is collected only when its
        /// SetDisplayValue call returns true, so values the item rejects are left out of the
        /// startup list.
        /// </summary>
        private void SetFeedbackCalcParameter(IDriveTree drvTree, DMFeedbackType dmFeedback, Startuplist startuplist, List<ParaData> _parameters, XmlElecFeedbackType xmlElecFeedback)
        {
            if (drvTree is DMInverterChannelType)
            {
                DMInverterChannelType drvChannel = (DMInverterChannelType)drvTree;
                int nChn = drvChannel.ChnId;
                if (dmFeedback != null)
                {
                    FeedbackModel feedbackDB = dmFeedback.FeedbackDatabaseModel;
                    if (feedbackDB != null)
                    {
                        List<SoEDataItem> soeDataItemList = new List<SoEDataItem>();


                        // The IDN whose sub-items are written depends on the feedback use.
                        // Feedback2 uses P-0-0180, and every other use, Commutation included, uses
                        // P-0-0150.
                        String feedbackUseIDN = "P-0-0150";
                        if (dmFeedback.FeedbackUse == FeedbackTypeFeedbackUse.Feedback2) feedbackUseIDN = "P-0-0180";
                        int nFeedbackUseIDN = SoE.GetIDNfromStr(feedbackUseIDN);

                        // check calc specific fields on CalcSoE
                        if (dmFeedback.Calc == null) dmFeedback.Calc = new DMCalc() { SoE = new DMCalcSoE() };

                        // The feedback-use value is written only when a database type is set.
                        // Commutation maps to "0" and any other use maps to "1".
                        if (dmFeedback.DatabaseType != null)
                        {
                            // set feedback use
                            SoEDataItem soeDataItemFbUse = LookupSoEDataItem(_parameters, nFeedbackUseIDN, "eFeedbackUse");
                            if (soeDataItemFbUse != null)
                            {
                                if (soeDataItemFbUse.SetDisplayValue(nChn, WhichValue.SetValue, dmFeedback.FeedbackUse == FeedbackTypeFeedbackUse.Commutation ? "0" : "1", TcLogic.CurrentCulture, true))
                                {
                                    // Keeps at most one entry per Index and SubItemPath pair in
                                    // the list. The same guard is repeated for each item added
                                    // below.
                                    if (soeDataItemList.FirstOrDefault(s => (s.Index == soeDataItemFbUse.Index) && (s.SubItemPath == soeDataItemFbUse.SubItemPath)) == null)
                                    {
                                        soeDataItemList.Add(soeDataItemFbUse);
                                    }
                                }
                            }
                        }

                        // velocity observer mode
                        bool bSetVeloObserver = false;
                        // The velocity observer is considered only for the commutation feedback.
                        // If the root drive's product revision matches the pattern (starts with
                        // AX5, then 1 or 2, two digits, "-0000-021" and one more digit), any
                        // absolute interface enables it, and failing that any relative interface
                        // does. For every other revision, or when there is no revision, only a
                        // Hiperface absolute interface enables it.
                        if (dmFeedback.FeedbackUse == FeedbackTypeFeedbackUse.Commutation)
                        {
                            // When no root drive is found, the null-conditional gives null and the
                            // else branch decides.
                            String driveProductRev = IDriveTreeHelper.GetRootDMDrive(drvChannel)?.ProductRevision;
                            if ((!String.IsNullOrEmpty(driveProductRev)) &&
                               (Regex.IsMatch(driveProductRev, "^AX5[1-2]\\d\\d-0{4}-021\\d")))
                            {
                                bSetVeloObserver = (feedbackDB.AbsolutePositionInterface != AbsolutePositionInterfaceType.Item0Nointerface) &&
                                                        (feedbackDB.AbsolutePositionInterface != AbsolutePositionInterfaceType.Item0Nointerface);
                                if (!bSetVeloObserver)
                                {
                                    bSetVeloObserver = feedbackDB.RelativePositionInterface != RelativePositionInterfaceType.Item0Nointerface;
                                }
                            }
                            else
                            {
                                bSetVeloObserver = feedbackDB.AbsolutePositionInterface == AbsolutePositionInterfaceType.Item4Hiperface;
                            }
                        }

                        // When the observer is not chosen, P-0-0514 is not touched, so whatever
                        // set value it already holds stays as it is.
                        if (bSetVeloObserver)
                        {
                            int nVeloObserverModeIDN = SoE.GetIDNfromStr("P-0-0514");
                            SoEDataItem soeDataItemVeloObserverMode = LookupSoEDataItem(_parameters, nVeloObserverModeIDN, "eMode");
                            if (soeDataItemVeloObserverMode != null)
                            {
                                if (soeDataItemVeloObserverMode.SetDisplayValue(nChn, WhichValue.SetValue, "1", TcLogic.CurrentCulture, true))
                                {
                                    if (soeDataItemList.FirstOrDefault(s => (s.Index == soeDataItemVeloObserverMode.Index) && (s.SubItemPath == soeDataItemVeloObserverMode.SubItemPath)) == null)
                                    {
                                        soeDataItemList.Add(soeDataItemVeloObserverMode);
                                    }
                                }
                            }
                        }

                        // The connector values are always read from the imported electronic
                        // feedback data under P-0-0150, but they are written below into the
                        // sub-items of nFeedbackUseIDN, which may be P-0-0180. A null result means
                        // the import has no such value, and that sub-item is then left unchanged.
                        int? nPowConnector = GetChnRealConnector(nChn, xmlElecFeedback, "P-0-0150", "stPowerManagement.eConnector");
                        int? nParaConnector = GetChnRealConnector(nChn, xmlElecFeedback, "P-0-0150", "stParaCh.eConnector");
                        int? nProcessConnector = GetChnRealConnector(nChn, xmlElecFeedback, "P-0-0150", "stProcessCh.eConnector");

                        if (nPowConnector != null)
                        {
                            SoEDataItem soeDataItemPowConnector = LookupSoEDataItem(_parameters, nFeedbackUseIDN, "stPowerManagement.eConnector");
                            if ((soeDataItemPowConnector != null) &&
                            (soeDataItemPowConnector.SetDisplayValue(nChn, WhichValue.SetValue, nPowConnector.ToString(), TcLogic.CurrentCulture, true)))
                            {
                                if (soeDataItemList.FirstOrDefault(s => (s.Index == soeDataItemPowConnector.Index) && (s.SubItemPath == soeDataItemPowConnector.SubItemPath)) == null)
                                {
                                    soeDataItemList.Add(soeDataItemPowConnector);
                                }

                            }
                        }

                        if (nParaConnector != null)
                        {
                            SoEDataItem soeDataItemParaConnector = LookupSoEDataItem(_parameters, nFeedbackUseIDN, "stParaCh.eConnector");
                            if ((soeDataItemParaConnector != null) &&
                            (soeDataItemParaConnector.SetDisplayValue(nChn, WhichValue.SetValue, nParaConnector.ToString(), TcLogic.CurrentCulture, true)))
                            {
                                if (soeDataItemList.FirstOrDefault(s => (s.Index == soeDataItemParaConnector.Index) && (s.SubItemPath == soeDataItemParaConnector.SubItemPath)) == null)
                                {
                                    soeDataItemList.Add(soeDataItemParaConnector);
                                }

                            }
                        }

                        if (nProcessConnector != null)
                        {
                            SoEDataItem soeDataItemProcessConnector = LookupSoEDataItem(_parameters, nFeedbackUseIDN, "stProcessCh.eConnector");
                            if ((soeDataItemProcessConnector != null) &&
                            (soeDataItemProcessConnector.SetDisplayValue(nChn, WhichValue.SetValue, nProcessConnector.ToString(), TcLogic.CurrentCulture, true)))
                            {
                                if (soeDataItemList.FirstOrDefault(s => (s.Index == soeDataItemProcessConnector.Index) && (s.SubItemPath == soeDataItemProcessConnector.SubItemPath)) == null)
                                {
                                    soeDataItemList.Add(soeDataItemProcessConnector);
                                }

                            }
                        }

                        // Runs even when the list is empty. The Calc object it receives was
                        // created earlier when missing.
                        EnsureSoEDataItemListInStartuplistAndDMCalcSoE(drvChannel, startuplist, dmFeedback.Calc.SoE, soeDataItemList);
                    }
                }
            }
        }

        /// <summary>
        /// Turns an imported connector number into the drive connector number for the channel.
        /// Channel 0 gets the first variant of each pair and every other channel gets the second:
        /// DL_port_1 becomes DL_port_1a or DL_port_2a, DL_port_2 becomes DL_port_1b or DL_port_2b,
        /// Optional_encoder becomes Optional_encoder_1 or Optional_encoder_2, and Double_SM_Opt_enc
        /// becomes 41 or 42. Any other number passes through unchanged. The double is truncated
        /// toward zero before comparison. Returns null when the import holds no value for the
        /// sub-item.
        /// </summary>
        private int? GetChnRealConnector(int nChn, XmlElecFeedbackType xmlElecFeedback, string idn, string connectorSubItem)
        {
            int? nConnector = null;
            double? dConnector = xmlElecFeedback.TryGetDouble(idn,
                                                              connectorSubItem);
            if (dConnector != null)
            {
                int nConnectorType = (int)((double)dConnector);
                if (nConnectorType == (int)ImportConnectorType.DL_port_1)
                    nConnector = (nChn == 0) ? (int)AX5000FeedbackConnector.DL_port_1a : (int)AX5000FeedbackConnector.DL_port_2a;
                else if (nConnectorType == (int)ImportConnectorType.DL_port_2)
                    nConnector = (nChn == 0) ? (int)AX5000FeedbackConnector.DL_port_1b : (int)AX5000FeedbackConnector.DL_port_2b;
                else if (nConnectorType == (int)ImportConnectorType.Optional_encoder)
                    nConnector = (nChn == 0) ? (int)AX5000FeedbackConnector.Optional_encoder_1 : (int)AX5000FeedbackConnector.Optional_encoder_2;
                else if (nConnectorType == (int)ImportConnectorType.Double_SM_Opt_enc)
                    nConnector = (nChn == 0) ? 41 : 42;
                else
                    nConnector = nConnectorType;
            }
            return nConnector;
        }

        /// <summary>
        /// Reads the nameplate from the encoder in three steps. It takes the connector from the
        /// Feedback1_ElectronicNameplateConnector parameter, asks GetEncFileAccessWordSize for the
        /// file size through P-0-0099, and then fetches the bytes with GetEncFileAccessData. The
        /// result is null when the node is not a channel, when the connector parameter or P-0-0099
        /// is missing, when the word size is 0 or less, or when no bytes arrive.
        /// </summary>
        public async Task<NAMEPLATE> ReadNamePlate(IDriveTree drvTree)
        {
            if ((drvTree != null) && (drvTree is DMInverterChannelType))
            {
                DMInverterChannelType drvChnCommand = (DMInverterChannelType)drvTree;
                int nChn = drvChnCommand.ChnId;
                string driveSource = DriveLogic.GetReportSrc(drvTree);
                List<ParaData> _parameters = TcLogic.GetOfflineParameterlist();
                SoEDataItem soeDataConnector = (SoEDataItem)GetParamterPerDMPropName(drvTree, _parameters, "Feedback1_ElectronicNameplateConnector", 0);
                if (soeDataConnector != null)
                {
                    double? d = soeDataConnector.TryGetDoubleValueInUnit(nChn, WhichValue.SetValue, TcLogic.CurrentCulture);
                    // A missing connector value and a value of 0 both mean that no connector is
                    // chosen. Either one throws InvalidOperationException instead of returning
                    // null.
                    if ((d != null) && (((int)d) != 0))
                    {
                        int nConnector = (int)d;
                        SoEData soeDataEncFileAccess = (SoEData)LookupSoEDataItem(_parameters, SoE.GetIDNfromStr("P-0-0099"), null);
                        if (soeDataEncFileAccess != null)
                        {
                            int nWordSize = await GetEncFileAccessWordSize(nChn,
                                                                     soeDataEncFileAccess,
                                                                     nConnector);
                            if (nWordSize > 0)
                            {
                                List<byte> content = await GetEncFileAccessData(nChn,
                                                             soeDataEncFileAccess,
                                                             nConnector,
                                                             nWordSize);
                                if (content.Count > 0)
                                {
                                    // The bytes are decoded with SoE.Encoding by
                                    // ElectronicDataSheet.GetNamePlate.
                                    return ElectronicDataSheet.GetNamePlate(content.ToArray(), SoE.Encoding);
                                }
                            }
                        }
                    }
                    else
                    {
                        throw new InvalidOperationException("No connector is selected.");
                    }
                }

            }

            return null;
        }
        /// <summary>
        /// Builds a command description for P-0-0162 only when that parameter exists, has a group
        /// whose Enum is 100, and is marked as a command by its file attribute; in every other case
        /// it returns null. The same parameter object serves as both the command and the status
        /// parameter.
        /// </summary>
        public DMCommandModel GetSaveNameplateDMCommandModel(IDriveTree drvTree)
        {
            List<ParaData> _parameters = TcLogic.GetOfflineParameterlist();
            if ((drvTree != null) && (drvTree is DMInverterChannelType))
            {
                SoEData soeDataWriteNameplate = (SoEData)LookupSoEDataItem(_parameters, SoE.GetIDNfromStr("P-0-0162"), null);

                if (soeDataWriteNameplate != null)
                {
                    if (soeDataWriteNameplate.Groups.FirstOrDefault(g => g.Enum == 100) != null)
                    {
                        if ((soeDataWriteNameplate.AttributeInFile != null) && (soeDataWriteNameplate.AttributeInFile.IsCommand))
                        {
                            DMCommandModel cmdModel = new DMCommandModel();
                            cmdModel.CommandPara = soeDataWriteNameplate;
                            cmdModel.CommandStatusPara = soeDataWriteNameplate;
                            cmdModel.ActionName = String.Format("{0}: {1}", soeDataWriteNameplate.IDN, soeDataWriteNameplate.Name);

                            cmdModel.ConfigParaList = new List<ParaData>();
                            // P-0-0099 is found here by comparing Index directly rather than
                            // through LookupSoEDataItem. It is added as the command's only
                            // configuration parameter.
                            SoEData soeDataEncFileAccess = (SoEData)_parameters.FirstOrDefault(p => p.Index == SoE.GetIDNfromStr("P-0-0099"));
                            if (soeDataEncFileAccess != null)
                            {
                                // A protection level of 0 is raised to 2. Any other level is kept
                                // as it is.
                                if (soeDataEncFileAccess.PwdProtectionLevel == 0)
                                {
                                    soeDataEncFileAccess.PwdProtectionLevel = 2;
                                }

                                cmdModel.ConfigParaList.Add(soeDataEncFileAccess);
                            }

                            return cmdModel;
                        }
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Writes the nameplate to the encoder through P-0-0099, one chunk at a time. The feedback
        /// interface is checked against actual values read from the device, not against offline set
        /// values. The connector comes from the set value of stRequest.eEncoderConnector. The
        /// result is null when the node is not a channel, the nameplate is null, the serialized
        /// bytes are null, or P-0-0099 or its sub-items are missing. Otherwise it returns the first
        /// failing result, or the result of the last successful chunk check.
        /// </summary>
        public async Task<VerifyResult> WriteNamePlate(IDriveTree drvTree, List<ParaData> _parameters, NAMEPLATE nameplate)
        {
            VerifyResult verifyRet = null;
            if ((drvTree != null) && (drvTree is DMInverterChannelType) && (nameplate != null))
            {
                DMInverterChannelType drvChnCommand = (DMInverterChannelType)drvTree;
                int nChn = drvChnCommand.ChnId;
                byte[] byNameplate = ElectronicDataSheet.GetBytes(nameplate);
                if (byNameplate != null)
                {
                    SoEData soeDataFb1AbsoluteInterface = (SoEData)LookupSoEDataItem(_parameters, SoE.GetIDNfromStr("P-0-0150"), null);
                    FeedbackInfo fbInfo = await GetFeedbackInfoFromDevice(nChn,
                                                                          soeDataFb1AbsoluteInterface,
                                                                          WhichValue.ActValue,
                                                                          true);
                    AbsolutePositionInterfaceType absInterface = fbInfo.AbsItf;
                    RelativePositionInterfaceType relInterface = fbInfo.RelativeItf;
                    bool bIsRotary = fbInfo.IsRotary;

                    // Any absolute interface other than Hiperface ends the method with an invalid
                    // result before anything is sent to the drive.
                    if (absInterface != AbsolutePositionInterfaceType.Item4Hiperface)
                    {
                        verifyRet = new VerifyResult() { IsValid = false, ErrMessage = "The feedback with OCT interface is required." };
                    }
                    else
                    {
                        SoEData soeDataEncFileAccess = (SoEData)LookupSoEDataItem(_parameters, SoE.GetIDNfromStr("P-0-0099"), null);
                        if (soeDataEncFileAccess != null)
                        {
                            SoEDataItem soeRequestConnector = soeDataEncFileAccess.LookupSubItem("stRequest.eEncoderConnector");
                            if (soeRequestConnector != null)
                            {
                                double? dConnctor = soeRequestConnector.TryGetDoubleValueInUnit(nChn, WhichValue.SetValue, TcLogic.CurrentCulture);
                                // A missing connector value and a value of 0 both end the method
                                // with the connector error result.
                                if ((dConnctor != null) && (((int)dConnctor) != 0))
                                {
                                    SoEDataItem soeItemData = soeDataEncFileAccess.LookupSubItem("stData.arData");
                                    if ((soeItemData != null) && (soeItemData.Items != null))
                                    {
                                        // Each element of stData.arData holds one 16-bit word, so
                                        // a single request carries nWordSize * 2 bytes of the
                                        // nameplate.
                                        int nWordSize = (soeItemData.Items).Count;
                                        int nByteSize_Nameplate = nameplate.GetByteSize();

                                        if ((nWordSize > 0) && (nByteSize_Nameplate > 0))
                                        {
                                            int nByteSize_array = nWordSize * 2;
                                            // The chunk count is the byte size divided by the
                                            // chunk size in bytes, truncated, plus one. Example: a
                                            // 100-byte nameplate with 32 words per chunk gives 100
                                            // / 64 = 1.56, plus 1 is 2.56, which truncates to 2
                                            // passes.
                                            int nRepeat = (int)(((float)nByteSize_Nameplate / (float)nByteSize_array) + 1d);

                                            for (int nRepeatLoop = 0; nRepeatLoop < nRepeat; nRepeatLoop++)
                                            {
                                                int nLen = nWordSize;
                                                bool bIsLenLessThanWordSize = false;

                                                // Every array element is written on every pass.
                                                // Positions beyond the end of the nameplate are
                                                // written as 0.
                                                for (int nWord = 0; nWord < nWordSize; nWord++)
                                                {
                                                    // Byte offset of this word within the nameplate.
                                                    // Example: with 32 words per chunk, pass 1, word 3
                                                    // gives 1 * 64 + 3 * 2 = 70.
                                                    int index = nRepeatLoop * nByteSize_array + nWord * 2;
                                                    SoEDataItem b = (SoEDataItem)(soeItemData.Items)[nWord];
                                                    ushort wData = 0;


                                                    // Two bytes are packed with the first one as the
                                                    // high 8 bits, so 0x12 followed by 0x34 gives
                                                    // 0x1234, which is 4660. When only one byte remains,
                                                    // that byte alone becomes the word value.
                                                    if (index < nByteSize_Nameplate)
                                                    {
                                                        if ((index + 1) < nByteSize_Nameplate)
                                                        {
                                                            int val1 = (int)byNameplate[index] << 8;
                                                            int val2 = (int)byNameplate[index + 1];
                                                            wData = (ushort)(val1 + val2);
                                                        }
                                                        else
                                                        {
                                                            wData = byNameplate[index];
                                                        }
                                                    }
                                                    else if (!bIsLenLessThanWordSize)
                                                    {
                                                        // nLen becomes the index of the first word that lies
                                                        // wholly past the end of the nameplate, which is the
                                                        // number of words carrying data in this pass. It is
                                                        // set only once per pass. Example: 100 bytes and 32
                                                        // words, pass 1 starts at byte 64, and word 18
                                                        // starts at byte 100, so nLen is 18.
                                                        nLen = nWord;
                                                        bIsLenLessThanWordSize = true;
                                                    }
                                                    b.SetDisplayValue(nChn, WhichValue.SetValue, (wData).ToString(), TcLogic.CurrentCulture, true);
                                                }

                                                // The request carries the write access type, the
                                                // connector, the word offset of this pass
                                                // (nRepeatLoop * nWordSize) and the word count nLen.
                                                // If the request cannot be filled, the method ends
                                                // with an invalid result naming the IDN.
                                                if (FillEncFileAccessRequest(nChn, soeDataEncFileAccess, (int)FileAccessType.Write, ((int)dConnctor), nRepeatLoop * nWordSize, nLen))
                                                {
                                                    SoEDataItem soeStDataSize = soeDataEncFileAccess.LookupSubItem("stRequest.nFileSize");
                                                    if (soeStDataSize != null)
                                                    {
                                                        // File size in words, rounded up, so an odd
                                                        // byte count keeps its last half word in this
                                                        // figure. Example: 101 bytes give 51.
                                                        int nByteSizeInWord = (int)Math.Ceiling(nByteSize_Nameplate / 2.0d); // 16bits = 1 word
                                                        soeStDataSize.SetDisplayValue(nChn, WhichValue.SetValue, (nByteSizeInWord).ToString(), TcLogic.CurrentCulture, true);
                                                    }

                                                    // Each pass runs three steps in order. It downloads
                                                    // the request and data, uploads the parameter again
                                                    // to read the drive's answer, and then checks that
                                                    // answer against the same access type, offset and
                                                    // length. A null or invalid download result returns
                                                    // at once, and a nonzero upload status is turned
                                                    // into a message by GetAdsAndDevErrMessage. The next
                                                    // pass starts only after all three steps succeed.
                                                    verifyRet = await TcLogic.DownloadParameter(soeDataEncFileAccess, nChn, false, false);
                                                    if ((verifyRet == null) || (!verifyRet.IsValid))
                                                    {
                                                        return verifyRet;
                                                    }

                                                    long status = await TcLogic.UploadParameter(soeDataEncFileAccess, nChn, false);
                                                    if (status != 0)
                                                    {
                                                        return new VerifyResult() { IsValid = false, ErrMessage = TcLogic.GetAdsAndDevErrMessage(status) };
                                                    }

                                                    verifyRet = CheckEncFileAccessResponse(nChn,
                                                                                           soeDataEncFileAccess,
                                                                                           (int)FileAccessType.Write,
                                                                                           nRepeatLoop * nWordSize,
                                                                                           nLen);
                                                    if ((verifyRet == null) || (!verifyRet.IsValid))
                                                    {
                                                        return verifyRet;
                                                    }
                                                }
                                                else
                                                {
                                                    return new VerifyResult() { IsValid = false, ErrMessage = "Failed to set request in " + soeDataEncFileAccess.IDN };
                                                }
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    verifyRet = new VerifyResult() { IsValid = false, ErrMessage = "A valid Encoder connector type has to be selected." };
                                }

                            }
                        }
                    }
                }
            }
            return verifyRet;
        }
        // set parameters for the Kv Calculation 
        public bool RecalVCtrlKpTn(IDriveTree drvTree, int nBlock)
        {
            // Recomputes Kp and Tn for block nBlock with the load taken into account, and saves
            // the startup list only when that succeeds. It returns false without saving when the
            // block, motor, load, motor database type or synchronous motor model is missing. The
            // commutation feedback passed on may be null.
            if (drvTree is DMInverterChannelType)
            {
                DMInverterChannelType drvChannel = (DMInverterChannelType)drvTree;
                DMInverterChannelTypeBlock workBlock = drvChannel.Block[nBlock];
                if ((workBlock != null) &&
                    (workBlock.Motor != null) &&
                    (workBlock.Load != null))
                {
                    List<ParaData> _parameters = TcLogic.GetOfflineParameterlist();
                    DSMotorType motorType = workBlock.Motor.DatabaseType;

                    SynchronAcMotorModel motorModel = null;
                    if (motorType != null)
                    {
                        motorModel = workBlock.Motor.SynchronAcMotorDatabase;
                    }

                    if (motorModel != null)
                    {
                        // The motor's Calc object is created when missing, so SetVCtrlKpTn has a
                        // Calc.SoE in which to record the written values.
                        if (workBlock.Motor.Calc == null) workBlock.Motor.Calc = new DMCalc() { SoE = new DMCalcSoE() };

                        DMFeedbackType dmFeedback1 = workBlock.Feedback.FirstOrDefault(f => f.FeedbackUse == FeedbackTypeFeedbackUse.Commutation);
                        if (SetVCtrlKpTn(drvChannel, workBlock.Motor.Calc.SoE, motorModel, dmFeedback1, TcLogic.Startuplist, _parameters, true))
                        {
                            TcLogic.SaveStartuplist(false, false);
                            return true;
                        }
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Sets P-0-0511 to 0.15 and then sets Kp and Tn. Nothing happens when the block or motor
        /// is missing, the node is not a channel, or the motor has no synchronous model. Unlike
        /// RecalVCtrlKpTn, it does not create Calc, so drvCalcSoE may be null here.
        /// </summary>
        private void SetVCtrlParameter(IDriveTree drvTree, DMInverterChannelTypeBlock workBlock, DMFeedbackType dmFeedback1, Startuplist startuplist, List<ParaData> _parameters, bool bConsiderLoad)
        {

            if (workBlock == null) return;
            if (workBlock.Motor == null) return;


            int id = workBlock.Id;
            DMCalcSoE drvCalcSoE = (workBlock.Motor.Calc != null) ? workBlock.Motor.Calc.SoE : null;
            SynchronAcMotorModel motorModel = workBlock.Motor.SynchronAcMotorDatabase;

            if (drvTree is DMInverterChannelType)
            {
                DMInverterChannelType drvChannel = (DMInverterChannelType)drvTree;
                if (motorModel != null)
                {
                    // Loop continuity measurement
                    SetSoEDataValue(drvChannel, drvCalcSoE, TcLogic.Startuplist, _parameters, "P-0-0511", 0.15);

                    SetVCtrlKpTn(drvChannel, drvCalcSoE, motorModel, dmFeedback1, startuplist, _parameters, bConsiderLoad);
                }
            }
        }

        /// <summary>
        /// Starts from Kp 0 and Tn 8. S-0-0100 and S-0-0101 are written to TcLogic.Startuplist only
        /// when the suggestion succeeds, and the method returns that same result.
        /// </summary>
        private bool SetVCtrlKpTn(IDriveTree drvTree, DMCalcSoE calcSoE, SynchronAcMotorModel motorModel, DMFeedbackType dmFeedback1, Startuplist startuplist, List<ParaData> _parameters, bool bConsiderLoad)
        {
            bool bRet = false;
            if (drvTree is DMInverterChannelType)
            {
                DMInverterChannelType drvChannel = (DMInverterChannelType)drvTree;
                if (motorModel != null)
                {
                    float Kp = 0;
                    float Tn = 8;

                    // The assignment inside the condition stores the suggestion's result as the
                    // return value.
                    if (bRet = SuggestVCtrlKpTn(drvChannel, motorModel, dmFeedback1, _parameters, bConsiderLoad, ref Kp, ref Tn))
                    {
                        SetSoEDataValue(drvChannel, calcSoE, TcLogic.Startuplist, _parameters, "S-0-0100", Kp);
                        SetSoEDataValue(drvChannel, calcSoE, TcLogic.Startuplist, _parameters, "S-0-0101", Tn);
                    }
                }
            }

            return bRet;
        }

        /// <summary>
        /// Public entry that resolves the block from nBlock and requires a motor, a load, a
        /// database type and a synchronous model. It always takes the load into account. Kp and Tn
        /// are left unchanged when it returns false. The private overload it calls still sets
        /// P-0-0010 bits and their startup entries.
        /// </summary>
        public bool SuggestVCtrlKpTn(IDriveTree drvTree, int nBlock, ref float Kp, ref float Tn)
        {
            if (drvTree is DMInverterChannelType)
            {
                DMInverterChannelType drvChannel = (DMInverterChannelType)drvTree;
                DMInverterChannelTypeBlock workBlock = drvChannel.Block[nBlock];
                if ((workBlock != null) &&
                    (workBlock.Motor != null) &&
                    (workBlock.Load != null))
                {
                    List<ParaData> _parameters = TcLogic.GetOfflineParameterlist();
                    DSMotorType motorType = workBlock.Motor.DatabaseType;

                    if (motorType != null)
                    {
                        SynchronAcMotorModel motorModel = workBlock.Motor.SynchronAcMotorDatabase;
                        if (motorModel != null)
                        {
                            DMFeedbackType dmFeedback1 = workBlock.Feedback.FirstOrDefault(f => f.FeedbackUse == FeedbackTypeFeedbackUse.Commutation);
                            return SuggestVCtrlKpTn(drvChannel, motorModel, dmFeedback1, _parameters, true, ref Kp, ref Tn);
                        }
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Works out the velocity gain from inertia ratios and always sets Tn to 8 on success. For
        /// rotary and linear constructions, the load inertia comes from P-0-0071 divided by 10000,
        /// so 25 gives 0.0025. Along the way it calls SetVKpInNmPerRadPerS and SetAdjustVKpEnabled
        /// with true, which write P-0-0010 bits 15 and 0 and add init commands to the startup list.
        /// It returns false only when the node is not a channel or the motor model is null.
        /// </summary>
        private bool SuggestVCtrlKpTn(IDriveTree drvTree, SynchronAcMotorModel motorModel, DMFeedbackType dmFeedback1, List<ParaData> _parameters, bool bConsiderLoad, ref float Kp_InUnit, ref float Tn)
        {
            if (drvTree is DMInverterChannelType)
            {
                DMInverterChannelType drvChannel = (DMInverterChannelType)drvTree;
                int nChn = drvChannel.ChnId;
                if (motorModel != null)
                {

                    double Jmot = 0.0;
                    double Jres = 0;
                    double Jload = 0;

                    if (bConsiderLoad)
                    {
                        if ((((DSMotorType)motorModel).ConstructType == ConstrTypeType.SyncRot) ||
                           (((DSMotorType)motorModel).ConstructType == ConstrTypeType.SyncLin))
                        {
                            double? dLoadMomentOfInertia_kg_m2 = GetDoubleValue(nChn, WhichValue.SetValue, _parameters,
                                                                                "P-0-0071",
                                                                                "LoadMomentOfInertia");

                            if (dLoadMomentOfInertia_kg_m2 != null)
                            {
                                Jload = ((double)dLoadMomentOfInertia_kg_m2) / 10000.0;
                            }
                        }
                        else if ((((DSMotorType)motorModel).ConstructType == ConstrTypeType.SyncLin) &&
                                (motorModel.PolePairLength != null) &&
                                (motorModel.PolePairLength.ValueInSI > 0))
                        {
                            double? loadMass = GetDoubleValue(nChn, WhichValue.SetValue, _parameters,
                                                              "P-0-0127",
                                                              "LoadMass");

                            if (loadMass != null)
                            {
                                Jload = ((double)loadMass) * (motorModel.PolePairLength.ValueInSI * motorModel.PolePairLength.ValueInSI /
                                                              (4 * Math.PI * Math.PI));
                            }
                        }
                    }

                    if ((((DSMotorType)motorModel).ConstructType == ConstrTypeType.SyncRot) ||
                        (((DSMotorType)motorModel).ConstructType == ConstrTypeType.SyncLin))
                    {
                        // Jres is 0.0001875 by default and 0.0003125 when the commutation feedback
                        // has no absolute interface.
                        Jmot = motorModel.Inertia.ValueInSI;
                        Jres = 0.0001875;

                        if (dmFeedback1 != null && dmFeedback1.FeedbackDatabaseModel != null &&
                            dmFeedback1.FeedbackDatabaseModel.AbsolutePositionInterface == AbsolutePositionInterfaceType.Item0Nointerface)
                        {
                            Jres = 0.0003125;
                        }

                        double TargetDampingCoeff = 0.3;
                        double AxesDampingCoeff = 0.707;
                        // Example: Jmot 0.0005, Jload 0, Jres 0.0001875. The denominator is 2.414
                        // * 0.0001875 = 0.000452625, the ratio is 1.1047, and multiplying by 0.3
                        // gives 0.3314.
                        double v_opt = (Jmot + Jload) / ((2d * AxesDampingCoeff + 1d) * Jres) * TargetDampingCoeff;

                        // When bit 15 is set and registered, the value is divided by 1.414, which
                        // turns the example above into 0.2344. Otherwise it is divided by the
                        // motor's torque or force constant.
                        if (SetVKpInNmPerRadPerS(drvChannel, _parameters, true))
                        {
                            v_opt = v_opt / 1.414;
                        }
                        else
                        {
                            v_opt = v_opt / motorModel.TorqueForceConstant.ValueInSI;
                        }

                        Kp_InUnit = (float)v_opt;

                        // Only rotary motors read P-0-0451. When that value is missing, Kp stays
                        // as computed.
                        if (((DSMotorType)motorModel).ConstructType == ConstrTypeType.SyncRot)
                        {
                            // rotary motor
                            // Parallel	AL_ControlMode[2] = 4  refers to Kp=Kp/2
                            // Cascades	AL_ControlMode[2] = 0
                            double? dControlMode = LookupSoEDataItem(_parameters, SoE.GetIDNfromStr("P-0-0451"), "eControlMode")?.TryGetDoubleValueInUnit(nChn, WhichValue.SetValue, TcLogic.CurrentCulture);
                            if ((dControlMode != null) && (((int)dControlMode) == (int)ControllerMode.Parallel))
                            {
                                Kp_InUnit = Kp_InUnit / 2.0f;
                            }
                        }

                    }
                    else if (((DSMotorType)motorModel).ConstructType == ConstrTypeType.SyncLin)
                    {

                        if (SetVKpInNmPerRadPerS(drvChannel, _parameters, true))
                        {
                            Kp_InUnit = (float)(((double)motorModel.CoilMass.ValueInSI) * 2 * Math.PI * 50.0d);
                        }
                        else
                        {
                            Kp_InUnit = (float)(((double)motorModel.CoilMass.ValueInSI) * 2 * Math.PI * 50.0d / motorModel.TorqueForceConstant.ValueInSI);
                        }
                    }

                    // P-0-0010 bit 0 is requested first. Only when that fails is Kp multiplied by
                    // pi * S-0-0109 / P-0-0092, and only when P-0-0092 is positive and S-0-0109
                    // has a value. Example: 2 and 4 give a factor of pi / 2, about 1.571.
                    if (!SetAdjustVKpEnabled(drvChannel, _parameters, true))
                    {
                        double? dResolution = GetDoubleValue(nChn, WhichValue.SetValue, _parameters,
                                                             "P-0-0092",
                                                             null);
                        double? dIdnResPerRev = GetDoubleValue(nChn, WhichValue.SetValue, _parameters,
                                                               "S-0-0109",
                                                               null);
                        if ((dResolution != null) && (((double)dResolution) > 0) &&
                            (dIdnResPerRev != null))
                        {
                            float KpAdjust = (float)((Math.PI * ((double)dIdnResPerRev)) / ((double)dResolution));
                            Kp_InUnit = Kp_InUnit * KpAdjust;
                        }
                    }
                    Tn = 8;
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Writes P-0-0010 Bit0 as "1" or "0" and makes sure its top-level parameter has an init
        /// command in the startup list. It returns true only when both steps succeed. It returns
        /// false when TcLogic or its startup list is missing, or when the bit item is not found.
        /// </summary>
        private bool SetAdjustVKpEnabled(DMInverterChannelType drvChannel, List<ParaData> _parameters, bool bEnabled)
        {
            bool bRet = false;
            if ((TcLogic != null) && (TcLogic.Startuplist != null))
            {
                SoEDataItem soeDataBit0Adjust = LookupSoEDataItem(_parameters, SoE.GetIDNfromStr("P-0-0010"), "Bit0");

                if (soeDataBit0Adjust != null)
                {
                    String strBit = bEnabled ? "1" : "0";

                    if (soeDataBit0Adjust.SetDisplayValue(drvChannel.ChnId, WhichValue.SetValue, strBit, TcLogic.CurrentCulture, true))
                    {
                        bRet = TcLogic.Startuplist.EnsureSoEInitCmd(drvChannel.ChnId, (SoEData)soeDataBit0Adjust.GetTopPara(), drvChannel.IsChnDisabled).Item1 != null;
                    }
                }
            }
            return bRet;
        }

        /// <summary>
        /// Works like SetAdjustVKpEnabled but on Bit15. After the init command is registered, it
        /// also changes the channel unit of S-0-0100.
        /// </summary>
        private bool SetVKpInNmPerRadPerS(DMInverterChannelType drvChannel, List<ParaData> _parameters, bool bEnabled)
        {
            bool bRet = false;
            if ((TcLogic != null) && (TcLogic.Startuplist != null))
            {
                SoEDataItem soeDataBit15Enabled = LookupSoEDataItem(_parameters, SoE.GetIDNfromStr("P-0-0010"), "Bit15");

                if (soeDataBit15Enabled != null)
                {
                    String strBit = bEnabled ? "1" : "0";

                    if (soeDataBit15Enabled.SetDisplayValue(drvChannel.ChnId, WhichValue.SetValue, strBit, TcLogic.CurrentCulture, true))
                    {
                        bRet = TcLogic.Startuplist.EnsureSoEInitCmd(drvChannel.ChnId, (SoEData)soeDataBit15Enabled.GetTopPara(), drvChannel.IsChnDisabled).Item1 != null;

                        if (bRet)
                        {
                            // S-0-0100 - Unit of factor
                            SoEData soeDataUnitOfVKp = (SoEData)_parameters.FirstOrDefault(p => p.Index == 100); //S-0-0100
                            // Enabled selects the Nm per rad/s (or N per m/s) unit string, and
                            // disabled selects the A per rad/s one. The unit is changed only for
                            // this channel.
                            if (soeDataUnitOfVKp != null)
                            {
                                String strUnit = bEnabled ? S100Unit_Nmper_RadperS_or_Nper_mpers : S100Unit_Aper_RadperS;
                                soeDataUnitOfVKp.SetChnUnit(drvChannel.ChnId, strUnit);
                            }
                        }
                    }
                }
            }
            return bRet;
        }
        /// <summary>
        /// Always reports support. There is no condition.
        /// </summary>
        public bool IsAxisBuilderVisibleSupported
        {
            get
            {
                return true;
            }
        }
        /// <summary>
        /// The first call for a channel builds an AX5000AxisMainInput and caches it. Later calls
        /// return the cached object, whatever _parameters they pass, and nBlock is not used here.
        /// All values are read as default values, not set values. The position resolution is
        /// fetched by waiting synchronously on an async call through Task.Run. Returns null when
        /// the node is not an inverter channel.
        /// </summary>
        public AxisMainInput GetAxisMainInput(IDriveTree drvTree, int nBlock, List<ParaData> _parameters)
        {
            if (drvTree is DMInverterChannelType)
            {
                DMInverterChannelType drvChannel = (DMInverterChannelType)drvTree;
                AX5000AxisMainInput axinput = null;
                dicChnAX5000AxisMainInput.TryGetValue(drvChannel.ChnId, out axinput);
                if (axinput == null)
                {
                    int nChn = drvChannel.ChnId;
                    axinput = new AX5000AxisMainInput();

                    axinput.SupportedDrvPosResos = GetSupportedPositionResolutionsDic(drvChannel, _parameters);

                    var numdenom = Task.Run(async () => await GetPositionResolutionNumDenom(drvTree, _parameters, WhichValue.DefaultValue)).Result;

                    if (numdenom != null)
                    {
                        // Linear and rotary defaults both take the same numerator, cast to uint,
                        // with a denominator of 1.
                        axinput.DefaultLinearPosReso = new ScalingFactor()
                        {
                            Numerator = (uint)numdenom.Numerator,
                            Denominator = 1
                        };
                        axinput.DefaultRotaryPosReso = new ScalingFactor()
                        {
                            Numerator = (uint)numdenom.Numerator,
                            Denominator = 1
                        };
                    }

                    SoEData soeDataScalingType, soeData0x2C_VeloData, soeData0x2D_VeloFactor, soeData0x2E_VeloExponent;
                    if (TcLogic?.ParaManager != null)
                    {
                        // Compares bits 16 to 31 of the revision code with 0xD7. Example:
                        // 0x00D80000 gives 0xD8, so the flag is true, and 0x00D60000 gives 0xD6,
                        // so it is false. Without a ParaManager the flag keeps its initial value.
                        ulong revisionCode = TcLogic.ParaManager.RevisionCode;
                        axinput.IsDrvConsiderEncOffset = ((ushort)((revisionCode >> 16) & 0xFFFF) >= 0xD7);
                    }

                    // scaling type
                    soeDataScalingType = (SoEData)LookupSoEDataItem(_parameters, SoE.GetIDNfromStr("S-0-0076"), null);
                    // Each scaling value is copied only when its parameter exists and its value
                    // type matches exactly: UInt16, or Int16 for the exponent. Otherwise the
                    // property keeps its initial value.
                    if (soeDataScalingType != null && soeDataScalingType.ValueType == typeof(UInt16))
                        axinput.DrvPosDataScalingType = (UInt16)soeDataScalingType.GetValueObject(nChn, WhichValue.DefaultValue);
                    soeData0x2C_VeloData = (SoEData)LookupSoEDataItem(_parameters, SoE.GetIDNfromStr("S-0-0044"), null);
                    if (soeData0x2C_VeloData != null && soeData0x2C_VeloData.ValueType == typeof(UInt16))
                        axinput.DrvVeloDataScalingType = (UInt16)soeData0x2C_VeloData.GetValueObject(nChn, WhichValue.DefaultValue);
                    soeData0x2D_VeloFactor = (SoEData)LookupSoEDataItem(_parameters, SoE.GetIDNfromStr("S-0-0045"), null);
                    if (soeData0x2D_VeloFactor != null && soeData0x2D_VeloFactor.ValueType == typeof(UInt16))
                        axinput.DrvVeloDataScalingFactor = (UInt16)soeData0x2D_VeloFactor.GetValueObject(nChn, WhichValue.DefaultValue);
                    soeData0x2E_VeloExponent = (SoEData)LookupSoEDataItem(_parameters, SoE.GetIDNfromStr("S-0-0046"), null);
                    if (soeData0x2E_VeloExponent != null && soeData0x2E_VeloExponent.ValueType == typeof(Int16))
                        axinput.DrvVeloDataScalingExponent = (Int16)soeData0x2E_VeloExponent.GetValueObject(nChn, WhichValue.DefaultValue);

                    // The entry is stored only after all fields are filled, so the cache holds the
                    // finished object.
                    dicChnAX5000AxisMainInput.Add(nChn, axinput);
                }
                return axinput;
            }
            return null;
        }
        /// <summary>
        /// Fetches the cached or newly built input, then overlays work-block data and after that
        /// parameter data. Because the cached object itself is changed, later GetAxisMainInput
        /// calls see these values. The block is null when nBlock is outside the block list or the
        /// list is missing, and UpdateAxisMainInputWithWorkBlock then receives null.
        /// </summary>
        public void UpdateAxisMainInput(IDriveTree drvTree, int nBlock, List<ParaData> _parameters)
        {
            if (drvTree is DMInverterChannelType)
            {
                DMInverterChannelType drvChannel = (DMInverterChannelType)drvTree;
                AX5000AxisMainInput axinput = (AX5000AxisMainInput)GetAxisMainInput(drvChannel, nBlock, _parameters);

                if ((axinput != null) && (drvChannel != null))
                {
                    DMInverterChannelTypeBlock workBlock = ((drvChannel.Block != null) && (drvChannel.Block.Count > nBlock)) ? drvChannel.Block[nBlock] : null;

                    UpdateAxisMainInputWithWorkBlock(axinput, workBlock);

                    UpdateAX5000AxisMainInputWithParameters(axinput, _parameters, drvChannel);
                }
            }
        }

    }
}
