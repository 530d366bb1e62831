/*
 * Finds which feedback device is attached to an AX8000 drive channel, and writes or clears that
 * channel's feedback configuration. Detection starts from the channel's feedback slot and narrows
 * its modules to those the FPGA config allows. In PREOP it writes each candidate's module ident
 * into subindex slot+1 of object 0xF030, downloads it, and asks the drive to scan the encoder
 * through a request, status and response triple of CoE items. In other states it only reads the
 * module that is already active. A scan that succeeds becomes an AX8yxxConnectedFeedback built
 * from the encoder's identity objects and its electronic nameplate. TestedModules is shared across
 * detection calls, and the reset and set methods edit the offline parameter list and the startup
 * list and return DMErrorCode values as long.
 */
using CalreTra.TcBaseData;
using CalreTra.TcDriveBase;
using Privalix.TcMbxGateway;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace CalreTra.TcDriveManagerLib
{
    public partial class AX8000TcHelper : CoETcDriveHelperBase, ITcDriveHelper
    {
        /// <summary>
        /// Returns null when drvTree is not an inverter channel or the slot has no module types.
        /// Otherwise it returns a list, possibly empty, that holds at most one feedback, because
        /// every scan loop stops at its first hit. In PREOP the module configured in the slot is
        /// tried first and the other candidates after it. When nothing answers, the slot subitem is
        /// set back and downloaded, so the drive does not keep the last module that was tried.
        /// </summary>
        public async Task<List<ConnectedFeedback>> DetectConnectedFeedbackAtChn(IDriveTree drvTree, FeedbackTypeFeedbackUse feedbackUse, int? nConnector, bool isFirstTime)
        {
            FPGAScanEncConfig actFpgaConfig;

            if (drvTree is DMInverterChannelType)
            {
                // TestedModules gathers every module that was scanned or matched. It is cleared
                // only when isFirstTime is true, so later calls add to the modules of earlier
                // ones.
                if (isFirstTime)
                    TestedModules.Clear();

                DMInverterChannelType drvChannel = (DMInverterChannelType)drvTree;
                string strLoc = DriveLogic.GetReportSrc(drvTree);

                List<ConnectedFeedback> dectedFeedbackList = new List<ConnectedFeedback>();

                // The slot number chooses both the candidate modules and the 0xF030 subindex used
                // below, which is fbSlotNr + 1; for example, slot 2 uses subindex 3.
                int fbSlotNr = GetFeedbackSlotNr(drvChannel.ChnId, feedbackUse);

                List<ModuleType> modules = GetModuleTypesInSlot(fbSlotNr, true);

                if (modules != null && modules.Count > 0)
                {
                    // The 0xF030 entry taken from this offline list is the object the scan loops
                    // change through its subitem before each download.
                    List<ParaData> _parameters = TcLogic.GetOfflineParameterlist();

                    actFpgaConfig = await GetCurrentFPGAScanEncConfig(_parameters);

                    // When the FPGA config cannot be read (null), no filtering happens and every
                    // module in the slot stays a candidate. If filtering empties the list, no
                    // module is scanned, but in PREOP the slot subitem is still restored and
                    // downloaded.
                    if (actFpgaConfig != null)
                        modules = modules.FindAll(m => IsModuleConfiguredAndScannableInFPGA(m, actFpgaConfig));

                    int nIndex = 0xF030;

                    int nIndexOfSubItem_ConfigFb1Slot = fbSlotNr + 1;
                    // The cast inside the predicate expects every entry of the offline list to be
                    // CoEData; an entry of another type would raise InvalidCastException.
                    CoEData coeDataSlotsConfig = (CoEData)_parameters.FirstOrDefault(p => ((CoEData)p).Index == nIndex);
                    if (coeDataSlotsConfig != null)
                    {
                        // The startup list stores the index as a hex or decimal string, and
                        // entries with an empty index are skipped before parsing. When an init
                        // command for 0xF030 exists, its data replaces the offline set value, so
                        // the configured module read below is the one the startup list holds.
                        EthernCATSlaveMailboxCoEInitCmd startupCoeInitCmd = TcLogic.Startuplist?.CoEInitCmdList.FirstOrDefault(c => !string.IsNullOrEmpty(c.Index) && Extra.ParseHexDecStringToInt(c.Index) == nIndex);
                        if (startupCoeInitCmd != null)
                            coeDataSlotsConfig.SetValueFromStartuplistBinaryArr(WhichValue.SetValue, startupCoeInitCmd.Data.Value, TcLogic.CurrentCulture);

                        // Subitem fbSlotNr + 1 must exist; otherwise detection is skipped and the
                        // empty list is returned.
                        if (coeDataSlotsConfig.Items.Count > nIndexOfSubItem_ConfigFb1Slot)
                        {
                            CoEDataItem coeitemConfigFb1Slot = (CoEDataItem)coeDataSlotsConfig.Items[nIndexOfSubItem_ConfigFb1Slot];
                            if (coeitemConfigFb1Slot != null)
                            {
                                // The slot config is rewritten and scanned only in PREOP. In any
                                // other EtherCAT state the active module is read back from the
                                // drive instead.
                                if (TcLogic.RootTcDMDrive.Status.EtherCATState.Phase == EcAdsDef.EC_DEVICE_STATE_PREOP)
                                {
                                    bool bCheckAllModules = true;

                                    // The set value is the module ident configured for the slot. A
                                    // missing value, or zero, means there is no preference, so
                                    // every candidate is scanned.
                                    double? setInterfaceDouble = coeitemConfigFb1Slot.TryGetDoubleValueInUnit(WhichValue.SetValue, TcLogic.CurrentCulture, false);
                                    if (setInterfaceDouble != null && setInterfaceDouble > 0)
                                    {
                                        uint setInterface = Convert.ToUInt32(setInterfaceDouble);
                                        // This matches the full parsed ident exactly, unlike the
                                        // non-PREOP branch, which compares only DMUtil.LowWord of
                                        // each side.
                                        ModuleType setModule = modules.FirstOrDefault(m => Extra.ParseHexDecStringToUint(m.Type.ModuleIdent) == setInterface);
                                        // If the configured ident matches no candidate, for
                                        // example because the FPGA config filtered it out, control
                                        // falls through to the loop over all candidates.
                                        bCheckAllModules = (setModule == null);
                                        if (setModule != null)
                                        {
                                            WriteReport(string.Format("Try {0} ...", Extra.GetCultureName(setModule.Name, TcLogic.CurrentCultureLCID)), ReportType.Information, strLoc, false);
                                            // The configured module is scanned without rewriting
                                            // the subitem first, because the subitem already holds
                                            // setInterface.
                                            AX8yxxConnectedFeedback conFb = await ScanAX8yxxConnectedFeedback(drvChannel.ChnId, feedbackUse, fbSlotNr, coeDataSlotsConfig, setModule, setInterface, nConnector);
                                            if (!TestedModules.Contains(setModule)) TestedModules.Add(setModule);
                                            if (conFb != null)
                                                dectedFeedbackList.Add(conFb);
                                            else
                                            {
                                                // Fallback: every other candidate is written into
                                                // the subitem and scanned. A module is skipped
                                                // without a scan when SetDisplayValue returns false.
                                                foreach (ModuleType module in modules)
                                                {
                                                    uint nInterface = Extra.ParseHexDecStringToUint(module.Type.ModuleIdent);
                                                    if (nInterface != setInterface)
                                                        if (coeitemConfigFb1Slot.SetDisplayValue(WhichValue.SetValue, nInterface.ToString(), TcLogic.CurrentCulture, true))
                                                        {
                                                            WriteReport(string.Format("Try {0} ...", Extra.GetCultureName(module.Name, TcLogic.CurrentCultureLCID)), ReportType.Information, strLoc, false);
                                                            AX8yxxConnectedFeedback conFb2 = await ScanAX8yxxConnectedFeedback(drvChannel.ChnId, feedbackUse, fbSlotNr, coeDataSlotsConfig, module, nInterface, nConnector);
                                                            if (!TestedModules.Contains(module)) TestedModules.Add(module);
                                                            if (conFb2 != null)
                                                            {
                                                                dectedFeedbackList.Add(conFb2);
                                                                break;
                                                            }
                                                        }
                                                }

                                                // The subitem now holds the last ident tried, so it
                                                // is set back to setInterface and downloaded. With
                                                // one candidate, that candidate is setModule, which
                                                // the loop skips, so nothing was written and no
                                                // restore is needed.
                                                if (dectedFeedbackList.Count == 0 && modules.Count > 1)
                                                {
                                                    coeitemConfigFb1Slot.SetValue = setInterface;
                                                    VerifyResult result = await TcLogic.DownloadParameter(coeDataSlotsConfig);
                                                }
                                            }
                                        }
                                    }

                                    if (bCheckAllModules)
                                    {
                                        // The candidates are written and scanned in list order
                                        // until one answers.
                                        foreach (ModuleType setModule in modules)
                                        {
                                            uint nInterface = Extra.ParseHexDecStringToUint(setModule.Type.ModuleIdent);
                                            if (coeitemConfigFb1Slot.SetDisplayValue(WhichValue.SetValue, nInterface.ToString(), TcLogic.CurrentCulture, true))
                                            {
                                                WriteReport(string.Format("Try {0} ...", Extra.GetCultureName(setModule.Name, TcLogic.CurrentCultureLCID)), ReportType.Information, strLoc, false);
                                                AX8yxxConnectedFeedback conFb = await ScanAX8yxxConnectedFeedback(drvChannel.ChnId, feedbackUse, fbSlotNr, coeDataSlotsConfig, setModule, nInterface, nConnector);
                                                if (!TestedModules.Contains(setModule)) TestedModules.Add(setModule);
                                                if (conFb != null)
                                                {
                                                    dectedFeedbackList.Add(conFb);
                                                    break;
                                                }
                                            }
                                        }

                                        // On failure the subitem goes back to the earlier set
                                        // value, even if that value is 0, or to its default when
                                        // no value could be read, and is then downloaded.
                                        if (dectedFeedbackList.Count == 0)
                                        {
                                            if (setInterfaceDouble != null)
                                            {
                                                uint setInterface = Convert.ToUInt32(setInterfaceDouble);
                                                coeitemConfigFb1Slot.SetValue = setInterface;
                                            }
                                            else
                                                coeitemConfigFb1Slot.SetValue = coeitemConfigFb1Slot.DefaultValue;
                                            VerifyResult result = await TcLogic.DownloadParameter(coeDataSlotsConfig);
                                        }
                                    }
                                }
                                else
                                {
                                    // A zero return from the upload is treated as success, the
                                    // same way as for the other uploads in this file.
                                    double act = await TcLogic.UploadParameter(coeDataSlotsConfig);
                                    if (act==0)
                                    {
                                        // ActValue holds the module ident active in the drive.
                                        // Matching compares only DMUtil.LowWord of both idents, so
                                        // idents that differ outside that part still match, and
                                        // modules without a Type are skipped.
                                        uint nInterface = (uint)coeitemConfigFb1Slot.ActValue;
                                        ModuleType setModule = modules.FirstOrDefault(m => m.Type != null && DMUtil.LowWord(Extra.ParseHexDecStringToUint(m.Type.ModuleIdent)) == DMUtil.LowWord(nInterface));
                                        if (setModule != null)
                                        {
                                            // No scan runs here: the feedback is built directly
                                            // from the drive's encoder and nameplate objects for
                                            // the active module.
                                            AX8yxxConnectedFeedback conFb = await NewAX8yxxConnectedFeedback(drvChannel.ChnId, _parameters, setModule, nInterface, feedbackUse, nConnector);
                                            dectedFeedbackList.Add(conFb);
                                            if (!TestedModules.Contains(setModule)) TestedModules.Add(setModule);
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // This may be an empty list, which means the slot was examined and nothing was
                    // found. It differs from the null below.
                    return dectedFeedbackList;
                }
            }

            return null;
        }

        /// <summary>
        /// Maps DMUtil.LowWord of the module ident to an absolute interface type and to rotary or
        /// linear, then reads the order code, serial number and nameplate from the channel's
        /// objects. An ident that matches none of the branches keeps absItf 0, isRotary true and
        /// the default connector.
        /// </summary>
        private async Task<AX8yxxConnectedFeedback> NewAX8yxxConnectedFeedback(int nChn, List<ParaData> _parameters, ModuleType module, uint nInterface, FeedbackTypeFeedbackUse feedbackUse, int? nConnector)
        {
            AbsolutePositionInterfaceType absItf = 0;
            bool isRotary = true;
            bool isSafely = false;
            // OCT modules always use the default connector for the channel. Every other matched
            // interface casts nConnector to the connector enum, or uses enum value 0 when
            // nConnector is null.
            AX8yxxFeedbackConnector fbConnector = AX8yxxFeedbackConnector.DefaultConnector_CorrespondingToDriveChannel;

            if (DMUtil.LowWord(nInterface) == ModuleId_Feedback_OCT_Rotary)
            {
                absItf = AbsolutePositionInterfaceType.Item30Privalixinternal;
                isRotary = true;
                fbConnector = AX8yxxFeedbackConnector.DefaultConnector_CorrespondingToDriveChannel;
            }
            else if (DMUtil.LowWord(nInterface) == ModuleId_Feedback_OCT_Linear)
            {
                absItf = AbsolutePositionInterfaceType.Item30Privalixinternal;
                isRotary = false;
                fbConnector = AX8yxxFeedbackConnector.DefaultConnector_CorrespondingToDriveChannel;
            }
            else if (DMUtil.LowWord(nInterface) == ModuleId_Feedback_EnDat22_Rotary)
            {
                absItf = AbsolutePositionInterfaceType.Item2EnDat21;
                isRotary = true;
                fbConnector = (AX8yxxFeedbackConnector)(nConnector != null ? nConnector.Value : 0);
            }
            else if (DMUtil.LowWord(nInterface) == ModuleId_Feedback_EnDat22_Linear)
            {
                absItf = AbsolutePositionInterfaceType.Item2EnDat21;
                isRotary = false;
                fbConnector = (AX8yxxFeedbackConnector)(nConnector != null ? nConnector.Value : 0);
            }
            else if (DMUtil.LowWord(nInterface) == ModuleId_Feedback_BiSSC_Rotary)
            {
                absItf = AbsolutePositionInterfaceType.Item5BiSSC;
                isRotary = true;
                fbConnector = (AX8yxxFeedbackConnector)(nConnector != null ? nConnector.Value : 0);
            }
            else if (DMUtil.LowWord(nInterface) == ModuleId_Feedback_BiSSC_Linear)
            {
                absItf = AbsolutePositionInterfaceType.Item5BiSSC;
                isRotary = false;
                fbConnector = (AX8yxxFeedbackConnector)(nConnector != null ? nConnector.Value : 0);
            }
            else if (DMUtil.LowWord(nInterface) == ModuleId_Feedback_EnDat30_Rotary)
            {
                absItf = AbsolutePositionInterfaceType.Item12EnDat302wire;
                isRotary = true;
                fbConnector = (AX8yxxFeedbackConnector)(nConnector != null ? nConnector.Value : 0);
            }
            else if (DMUtil.LowWord(nInterface) == ModuleId_Feedback_EnDat30_Linear)
            {
                absItf = AbsolutePositionInterfaceType.Item12EnDat302wire;
                isRotary = false;
                fbConnector = (AX8yxxFeedbackConnector)(nConnector != null ? nConnector.Value : 0);
            }

            DMFeedbackType dmfeedback = new DMFeedbackType()
            {
                DataSource = DMDataSource.FeedbackMemory,
                FeedbackUse = feedbackUse,
                IsSafety = isSafely,
                DatabaseType = new FeedbackType()
                {
                    IsRotary = isRotary,
                    AbsolutePosInterface = absItf,
                },
            };

            // The feedback parameters are read from ActValue, which is what the device reports,
            // with no relative interface.
            List<FeedbackParameterType> listFbPara = await TryGetFeedbackParameterTypeListFromDevice(_parameters, feedbackUse, WhichValue.ActValue, null, nChn, absItf, RelativePositionInterfaceType.Item0Nointerface, isRotary);
            dmfeedback.DatabaseParameters = listFbPara;

            // The objects are spaced 1024 apart per channel, feedback 2 sits 32 above feedback 1,
            // and EnDat30 has its own base. Example for channel 1, feedback 2, EnDat22: 0x32E1 +
            // 1024 + 32 = 0x3701.
            int nIndexEncInfo = (absItf == AbsolutePositionInterfaceType.Item12EnDat302wire) ? 0x32E2 + 1024 * nChn : 0x32E1 + 1024 * nChn;
            if (feedbackUse == FeedbackTypeFeedbackUse.Feedback2)
                nIndexEncInfo += 32;
            // For EnDat30 the base name is at subindex 0x10 and the serial number at 0x12; all
            // other interfaces use 0x0B and 0x0C.
            int nIndexOfSubItemBaseName = (absItf == AbsolutePositionInterfaceType.Item12EnDat302wire) ? 0x10 : 0x0B;
            CoEDataItem coeDataItemEncBaseName = LookupCoEDataItem(_parameters, nIndexEncInfo, nIndexOfSubItemBaseName);
            if (coeDataItemEncBaseName != null)
            {
                // Each identity item is uploaded on its own before its ActValue is read as display
                // text.
                await TcLogic.UploadParameter(coeDataItemEncBaseName);
                dmfeedback.DatabaseType.OrderCode = coeDataItemEncBaseName.GetDisplayValue(WhichValue.ActValue, TcLogic.CurrentCultureLCID, true);
            }
            int nIndexOfSubItemSerialNo = (absItf == AbsolutePositionInterfaceType.Item12EnDat302wire) ? 0x12 : 0x0C;
            CoEDataItem coeDataItemEncSerialNr = LookupCoEDataItem(_parameters, nIndexEncInfo, nIndexOfSubItemSerialNo);
            if (coeDataItemEncSerialNr != null)
            {
                await TcLogic.UploadParameter(coeDataItemEncSerialNr);
                dmfeedback.SerialNo = coeDataItemEncSerialNr.GetDisplayValue(WhichValue.ActValue, TcLogic.CurrentCultureLCID, true);
            }

            // The data sheet object uses the same layout, 0x32EB for EnDat30 and 0x32E4 otherwise.
            // For example, channel 0, feedback 1, BiSSC gives 0x32E4.
            int nIndexDataSheet = (absItf == AbsolutePositionInterfaceType.Item12EnDat302wire) ? 0x32EB + 1024 * nChn : 0x32E4 + 1024 * nChn;
            if (feedbackUse == FeedbackTypeFeedbackUse.Feedback2)
                nIndexDataSheet += 32;
            CoEData coeData = (CoEData)_parameters.FirstOrDefault(p => ((CoEData)p).Index == nIndexDataSheet);

            DMMotorType dmMotor = new DMMotorType();
            // The nameplate is kept on the result and is also converted into a motor database type
            // using CoE.Encoding.
            NAMEPLATE nameplate = await ReadNamePlate(coeData, absItf);            
            dmMotor.DatabaseType = ElectronicDataSheet.GetDSMotorFromNameplate(nameplate, CoE.Encoding);

            return new AX8yxxConnectedFeedback(module, absItf, isRotary, fbConnector, dmMotor)
            {
                ElectronicNameplate = nameplate,
                DMFeedbackType = dmfeedback,
            };
        }

        /// <summary>
        /// Downloads the slot config the caller has just prepared, then runs one encoder scan for
        /// the module on channel nChn. Returns null when the download is rejected, when any of the
        /// three scan items is missing, or when the scan fails.
        /// </summary>
        private async Task<AX8yxxConnectedFeedback> ScanAX8yxxConnectedFeedback(int nChn, FeedbackTypeFeedbackUse feedbackUse, int fbSlotNr, CoEData coeDataSlotsConfig, ModuleType module, uint nInterface, int? nConnector)
        {
            AX8yxxConnectedFeedback conFb = null;

            VerifyResult result = await TcLogic.DownloadParameter(coeDataSlotsConfig);
            if (result != null && result.IsValid)
            {
                List<ParaData> paralistInSlot = new List<ParaData>();
                // The scan items are looked up in a list fetched for this slot and interface, not
                // in the offline list.
                TcLogic.GetParameterlist(ref paralistInSlot, fbSlotNr, nInterface);

                bool isEnDat30 = DMUtil.LowWord(nInterface) == DMUtil.LowWord(ModuleId_Feedback_EnDat30_Rotary) || DMUtil.LowWord(nInterface) == DMUtil.LowWord(ModuleId_Feedback_EnDat30_Linear);
                // The scan object is 0x32EC, or 0x32F5 for EnDat30, with the same +1024 per
                // channel and +32 for feedback 2. Subindex 1 is the request, 2 the status and 3
                // the response. Example for channel 2, feedback 1, EnDat30: 0x32F5 + 2048 =
                // 0x3AF5.
                int nIndex_ParaRef = 0x32EC + 1024 * nChn;
                if (isEnDat30)
                    nIndex_ParaRef = 0x32F5 + 1024 * nChn;
                if (feedbackUse == FeedbackTypeFeedbackUse.Feedback2)
                    nIndex_ParaRef += 32;

                int nSubIndex = 1;
                CoEDataItem coeItemScanEncRequest = LookupCoEDataItem(paralistInSlot, nIndex_ParaRef, nSubIndex);
                nSubIndex = 2;
                CoEDataItem coeItemScanEncStatus = LookupCoEDataItem(paralistInSlot, nIndex_ParaRef, nSubIndex);
                nSubIndex = 3;
                CoEDataItem coeItemScanEncResponse = LookupCoEDataItem(paralistInSlot, nIndex_ParaRef, nSubIndex);

                // When a connector is given, it is written before the scan to 0x32EF, or 0x32FC
                // for EnDat30, subindex 1, using the same channel and feedback offsets.
                if (nConnector != null)
                {
                    int nIndex_Connector = 0x32EF + 1024 * nChn;
                    if (isEnDat30)
                        nIndex_Connector = 0x32FC + 1024 * nChn;
                    if (feedbackUse == FeedbackTypeFeedbackUse.Feedback2)
                        nIndex_Connector += 32;

                    nSubIndex = 1;
                    CoEDataItem coeItem = LookupCoEDataItem(paralistInSlot, nIndex_Connector, nSubIndex);
                    if (coeItem != null)
                    {
                        if (coeItem.SetDisplayValue(WhichValue.SetValue, ((int)nConnector).ToString(), TcLogic.CurrentCulture, true))
                        {
                            await TcLogic.DownloadParameter(coeItem);
                        }
                    }
                }

                if (coeItemScanEncRequest != null && coeItemScanEncStatus != null && coeItemScanEncResponse != null)
                {
                    // CloseScanEnc runs whether or not the scan succeeded, so each scan that was
                    // started is followed by a stop request.
                    if (await CheckScanEnc(module, coeItemScanEncRequest, coeItemScanEncStatus, coeItemScanEncResponse))
                        conFb = await NewAX8yxxConnectedFeedback(nChn, paralistInSlot, module, nInterface, feedbackUse, nConnector);

                    await CloseScanEnc(module, coeItemScanEncRequest, coeItemScanEncStatus);
                }
            }
            else
            {
                // The error report names the object index and its display path, and adds the
                // drive's message when a result came back. The method then returns null.
                string strError = "Failed to download '" + coeDataSlotsConfig.GetObjectIndexString() + " (" + coeDataSlotsConfig.GetDisplayPath(TcLogic.CurrentCulture) + ")'";
                if (result != null)
                    strError += " with error '" + result.ErrMessage + "'";
                WriteReport(strError, ReportType.Error, TcLogic.RootTcDMDrive.Name);
            }
            return conFb;
        }

        /// <summary>
        /// Sends the start request and waits for the status item to report completion without
        /// response data, then judges the result by the response status byte. If the wait fails,
        /// the response object is uploaded, its fields are reported as an error for diagnosis, and
        /// false is returned.
        /// </summary>
        private async Task<bool> CheckScanEnc(ModuleType module, CoEDataItem coeItemScanEncRequest, CoEDataItem coeItemScanEncStatus, CoEDataItem coeItemScanEncResponse)
        {
            bool ret = false;

            if (await RequestScanEnc(module, coeItemScanEncStatus, coeItemScanEncRequest))
            {
                if (await WaitForReady(coeItemScanEncStatus, new byte[] { CoE.CoeCmdStatus_CmdCompletedNoErrorNoRespData }))
                {
                    ret = await GetScanEncResponse(coeItemScanEncResponse, ret);
                }
                else
                {
                    double d = await TcLogic.UploadParameter(coeItemScanEncResponse);
                    if (d.Equals(0.0))
                    {
                        byte[] bytes = coeItemScanEncResponse.GetBinaryArrFromValue(WhichValue.ActValue);
                        // nSize is the item's bit size in whole bytes. For example, 128 bits gives
                        // 16, which is enough for the three 32-bit fields at offsets 4, 8 and 12.
                        int nSize = coeItemScanEncResponse.BitSize / 8;

                        if (bytes.Length >= nSize)
                        {
                            StringBuilder report = new StringBuilder();
                            report.Append(string.Format("Scan encoder response {0} {1}: ", Extra.GetCultureName(module.Name, TcLogic.CurrentCulture.LCID), module.Type.ModuleIdent));

                            // The first four bytes are status, a reserved byte, an error code and
                            // a second reserved byte. They are logged in hex.
                            byte status = bytes[0];
                            byte resv_ETG1020 = bytes[1];
                            byte errorCode = bytes[2];
                            byte resv1 = bytes[3];

                            report.Append(string.Format("status=0x{0:X}; resv_ETG1020=0x{1:X}; errorCode=0x{2:X}; resv1=0x{3:X}; ", status, resv_ETG1020, errorCode, resv1));

                            if (nSize >= 16)
                            {
                                // BitConverter reads these fields in the host's byte order.
                                int nEncStateOrErrCode = BitConverter.ToInt32(bytes, 4);
                                uint ndata1 = BitConverter.ToUInt32(bytes, 8);
                                uint ndata2 = BitConverter.ToUInt32(bytes, 12);
                                report.Append(string.Format("nEncStateOrErrCode=0x{0:X}; ndata1=0x{1:X}; ndata2=0x{2:X}", nEncStateOrErrCode, ndata1, ndata2));
                            }

                            WriteReport(report.ToString(), ReportType.Error, null);
                        }
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Sends the stop request, which is 0 in the start/stop byte, and waits for completion
        /// without response data. The caller does not use the returned value.
        /// </summary>
        private async Task<bool> CloseScanEnc(ModuleType module, CoEDataItem coeItemScanEncRequest, CoEDataItem coeItemScanEncStatus)
        {
            bool ret = false;
            if (await RequestScanEnc(module, coeItemScanEncStatus, coeItemScanEncRequest, 0))
            {
                ret = await WaitForReady(coeItemScanEncStatus, new byte[] { CoE.CoeCmdStatus_CmdCompletedNoErrorNoRespData });
            }
            return ret;
        }

        /// <summary>
        /// Uploads the response and returns true when its status byte reports completion, with or
        /// without response data. The ret passed in is returned unchanged when the upload fails or
        /// the buffer is shorter than the item's byte size. Only the status byte decides the
        /// result.
        /// </summary>
        private async Task<bool> GetScanEncResponse(CoEDataItem coeItemScanEncResponse, bool ret)
        {
            double d = await TcLogic.UploadParameter(coeItemScanEncResponse);
            if (d.Equals(0.0))
            {
                byte[] bytes = coeItemScanEncResponse.GetBinaryArrFromValue(WhichValue.ActValue);
                int nSize = coeItemScanEncResponse.BitSize / 8;

                if (bytes.Length >= nSize)
                {
                    byte status = bytes[0];
                    byte resv_ETG1020 = bytes[1];
                    byte errorCode = bytes[2];
                    byte resv1 = bytes[3];

                    if (nSize >= 16)
                    {
                        int nEncStateOrErrCode = BitConverter.ToInt32(bytes, 4);
                        uint ndata1 = BitConverter.ToUInt32(bytes, 8);
                        uint ndata2 = BitConverter.ToUInt32(bytes, 12);
                    }

                    ret = (status == CoE.CoeCmdStatus_CmdCompletedNoErrorRespDataAvailable || status == CoE.CoeCmdStatus_CmdCompletedNoErrorNoRespData);
                }
            }

            return ret;
        }

        /// <summary>
        /// Builds and downloads one request; nStartStop is 1 from CheckScanEnc and 0 from
        /// CloseScanEnc. Returns false when the status reports a command still executing, when the
        /// request item is null or shorter than 8 bytes, or when the download result is missing or
        /// invalid.
        /// </summary>
        private async Task<bool> RequestScanEnc(ModuleType module, CoEDataItem coeItemScanEncStatus, CoEDataItem coeItemScanEncRequest, byte nStartStop = 1)
        {
            bool ret = false;

            // The busy check is skipped when the status item is null or its upload fails, and the
            // request is still sent in both cases.
            bool b = (coeItemScanEncStatus != null);
            if (b)
            {
                double d = await TcLogic.UploadParameter(coeItemScanEncStatus);
                b = d.Equals(0.0);
            }
            if (b)
            {
                double? statusDouble = coeItemScanEncStatus.TryGetDoubleValueInUnit(WhichValue.ActValue, TcLogic.CurrentCulture, true);
                if (statusDouble != null && Convert.ToUInt32(statusDouble) == CoE.CoeCmdStatus_CmdIsExecuting)
                {
                    WriteReport(string.Format("The command 0x{0:X4} is busy. Please try it again after a while.", coeItemScanEncStatus.Index), ReportType.Information, null);
                    return ret;
                }
            }

            if (coeItemScanEncRequest != null)
            {
                uint nModuleId = DMUtil.LowWord(Extra.ParseHexDecStringToUint(module.Type.ModuleIdent));
                bool isEnDat30 = (nModuleId == ModuleId_Feedback_EnDat30_Rotary || nModuleId == ModuleId_Feedback_EnDat30_Linear);

                int nSize = coeItemScanEncRequest.BitSize / 8;
                if (nSize >= 8)
                {
                    byte[] data = new byte[nSize];
                    int index = 0;

                    // EnDat30 requests start with the slave address and a zero byte, which moves
                    // the start/stop byte to index 2. For an 8-byte start on other modules the
                    // buffer is 01 followed by seven zero bytes. For an EnDat30 stop it is the
                    // address, then 00, then six more zero bytes.
                    if (isEnDat30)
                    {
                        data[0] = EnDat3_DefaultSelectedSlaveAddress;
                        data[1] = 0;
                        index = 2;
                    }

                    for (int i = index; i < nSize; i++)
                    {
                        if (i == index)
                            data[i] = nStartStop;
                        else
                            data[i] = 0;
                    }
                    coeItemScanEncRequest.SetValueFromBinaryArr(WhichValue.SetValue, data);
                    VerifyResult result = await TcLogic.DownloadParameter(coeItemScanEncRequest);

                    ret = (result != null && result.IsValid);
                }
            }

            return ret;
        }

        /// <summary>
        /// Sets the feedback-related items of one block back to their default values in the offline
        /// list and removes their startup init commands. Returns 0 when something was reset and
        /// NoChange when nothing was. It returns DMNotReady for a missing block, feedback list or
        /// empty feedback list, and DMException when drvTree is not a channel or there is no
        /// startup list.
        /// </summary>
        public long ResetChannelFeedback(IDriveTree drvTree, int nBlock, FeedbackTypeFeedbackUse feedbackUse, bool shouldResetSlot)
        {
            long nReturn = (long)DMErrorCode.DMException;

            try
            {
                #region check inverter & Code Style
                if (drvTree is DMInverterChannelType)
                {
                    DMInverterChannelType drvChannel = (DMInverterChannelType)drvTree;
                    DMInverterChannelTypeBlock block = drvChannel.Block[nBlock];
                    if (block != null && block.Feedback != null)
                    {
                        if(block.Feedback.Count > 0)
                        {
                            int nResettingItemsCount = 0;

                            List<ParaData> _parameters = TcLogic.GetOfflineParameterlist();

                            Startuplist startup = TcLogic.Startuplist;
                            if (startup != null)
                            {
                                // Whether the checksum may be refreshed is read before any item is
                                // changed.
                                bool needRefreshCRC = TcLogic.CanRefreshCRC();

                                // The interfaces come from the offline SetValue. If both are "no
                                // interface" there is no data sheet mapping to reset, and only the
                                // calc items below are cleared.
                                AX8000FeedbackInfo fbInfo = GetFeedbackInfoFromDeviceOffline(drvTree, nBlock, _parameters, feedbackUse, WhichValue.SetValue);
                                if (fbInfo != null)
                                {
                                    if(!(fbInfo.AbsItf == AbsolutePositionInterfaceType.Item0Nointerface && fbInfo.RelativeItf == RelativePositionInterfaceType.Item0Nointerface))
                                    {
                                        FeedbackDataSheetMapping mapping = GetFeedbackDataSheetMapping(fbInfo.AbsItf, fbInfo.RelativeItf, feedbackUse, fbInfo.IsRotary, drvChannel.ChnId);
                                        if(mapping != null && mapping.Items.Count>0)
                                        {
                                            foreach (var item in mapping.Items)
                                            {
                                                CoEMappingParaRef paraRef = item.ParaRef as CoEMappingParaRef;
                                                CoEDataItem coeDataItem = LookupCoEDataItem(_parameters, paraRef);
                                                // Read-only items, and items without default data,
                                                // are left as they are. Each reset item also loses
                                                // its startup init command, so the startup list no
                                                // longer writes it.
                                                if(coeDataItem != null && !coeDataItem.IsReadOnly)
                                                {
                                                    byte[] data = coeDataItem.GetBinaryArrFromValue(WhichValue.DefaultValue);
                                                    if(data != null)
                                                    {
                                                        coeDataItem.SetValueFromBinaryArr(WhichValue.SetValue, data);
                                                        startup.RemoveCoEInitCmd(coeDataItem);
                                                        nResettingItemsCount++;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }

                                // The calc CoE items of the block's feedback for this use are
                                // reset as well, and their count is added to the total.
                                DMFeedbackType dmFeedback_CPR = block.Feedback.FirstOrDefault(f => f.FeedbackUse == feedbackUse);
                                if (dmFeedback_CPR != null && dmFeedback_CPR.Calc != null && dmFeedback_CPR.Calc.CoE != null)
                                {
                                    int n = ResetDMCalcCoE(drvChannel, dmFeedback_CPR.Calc.CoE, startup, _parameters);
                                    nResettingItemsCount += n;
                                }

                                if (nResettingItemsCount > 0)
                                    TcLogic.SaveStartuplist(false, false);

                                // The slot reset does not depend on how many items were reset and
                                // does not change the return value.
                                if (shouldResetSlot)
                                {
                                    int nSlotNr = GetFeedbackSlotNr(drvChannel.ChnId, feedbackUse);
                                    TcLogic.SlotsManager.ResetSlot(nSlotNr);
                                }

                                // The checksum is refreshed only after real changes. 0 means
                                // reset, and NoChange means nothing needed
                                // resetting.
                                if (nResettingItemsCount > 0)
                                {
                                    nReturn = 0;
                                    if (needRefreshCRC)
                                        TcLogic.RefreshCRC();
                                }
                                else
                                    nReturn = (long)DMErrorCode.NoChange;
                            }
                        }
                        else
                        {
                            nReturn = (long)DMErrorCode.DMNotReady;
                        }
                    }
                    else
                    {
                        nReturn = (long)DMErrorCode.DMNotReady;
                    }
                }
                #endregion
            }
            catch (Exception)
            {
                throw;
            }

            return nReturn;
        }

        /// <summary>
        /// Writes the block's configured feedback for feedbackUse: ConfigChannelFeedbackSlot
        /// configures the slot first, then the parameters go into the offline list and startup
        /// list. Returns Feedback_NotConfigued without a database model, Feedback_Reset_Failed when
        /// slot configuration fails, and DMNotReady when the block has no feedback for this use.
        /// </summary>
        public long SetChannelFeedback(IDriveTree drvTree, int nBlock, FeedbackTypeFeedbackUse feedbackUse)
        {
            long nReturn = (long)DMErrorCode.DMException;

            try
            {
                #region check inverter & Code Style
                if (drvTree is DMInverterChannelType)
                {
                    DMInverterChannelType drvChannel = (DMInverterChannelType)drvTree;
                    DMInverterChannelTypeBlock block = drvChannel.Block[nBlock];
                    // A missing block or empty feedback list leaves DMException here, not
                    // DMNotReady as in ResetChannelFeedback.
                    if (block != null && block.Feedback != null && block.Feedback.Count > 0)
                    {
                        DMFeedbackType dmFeedback = block.Feedback.FirstOrDefault(f => f.FeedbackUse == feedbackUse);
                        if (dmFeedback != null)
                        {
                            if (dmFeedback.FeedbackDatabaseModel != null)
                            {
                                if (ConfigChannelFeedbackSlot(drvChannel.ChnId, dmFeedback, feedbackUse))
                                {
                                    List<ParaData> _parameters = TcLogic.GetOfflineParameterlist();

                                    Startuplist startup = TcLogic.Startuplist;
                                    if (startup != null)
                                    {
                                        bool needRefreshCRC = TcLogic.CanRefreshCRC();

                                        // Only a zero result from SetFeedbackParameter leads to
                                        // saving the startup list and refreshing the checksum.
                                        nReturn = SetFeedbackParameter(drvChannel, dmFeedback, startup, _parameters, feedbackUse);
                                        if(nReturn == 0)
                                        {
                                            TcLogic.SaveStartuplist(false, false);

                                            if (needRefreshCRC)
                                                TcLogic.RefreshCRC();
                                        }
                                    }

                                    nReturn = 0;
                                }
                                else
                                {
                                    nReturn = (long)DMErrorCode.Feedback_Reset_Failed;
                                }
                            }
                            else
                            {
                                nReturn = (long)DMErrorCode.Feedback_NotConfigued;
                            }
                        }
                        else
                        {
                            nReturn = (long)DMErrorCode.DMNotReady;
                        }
                    }
                }
                #endregion
            }
            catch (Exception)
            {
                throw;
            }

            return nReturn;
        }

        /// <summary>
        /// Only the FeedbackUse of the scanned feedback is passed on. The values written come from
        /// the block's own feedback entry for that use, which SetChannelFeedback reads. Returns
        /// DMException when connectedFeedback or its DMFeedbackType is null.
        /// </summary>
        public long SetChannelScannedFeedback(IDriveTree drvTree, int nBlock, ConnectedFeedback connectedFeedback)
        {
            long nReturn = (long)DMErrorCode.DMException;

            if (connectedFeedback != null && connectedFeedback.DMFeedbackType != null)
                nReturn = SetChannelFeedback(drvTree, nBlock, connectedFeedback.DMFeedbackType.FeedbackUse);

            return nReturn;
        }
    }
}
