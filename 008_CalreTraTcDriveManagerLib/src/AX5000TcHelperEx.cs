/*
 * Probes a drive channel for connected feedback devices by trying each candidate feedback
 * configuration in turn while the EtherCAT device is in PREOP. For each candidate,
 * DetectConnectedFeedbackAtChn resets the involved parameters' set values to their defaults,
 * writes the candidate's values and connector numbers, and downloads them. ScanConnectedFeedback
 * then runs a scan command, and GetScanEnc turns the read-back status parameter into an
 * AX5yxxConnectedFeedback. For the commutation feedback, the name plate parameter is then uploaded
 * so that motor data can be attached, either from the motor pool or from an electronic data sheet.
 * CopyScannedFeedbackItemsToFeedbackItems and CopyPerSubItemPath mirror scanned actual values into
 * a default-initialised copy of the configuration parameter, picking only the union member that
 * matches the reported interface. The remaining helpers fill request fields of access parameters,
 * check response fields and collect returned data words.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TwinCAT.Ads;
using CalreTra.TcBaseData;
using CalreTra.TcDriveBase;
using Privalix.TcDriveCommon;

namespace CalreTra.TcDriveManagerLib
{
    public partial class AX5000TcHelper : TcDriveHelperBase, ITcDriveHelper
    {
        /// <summary>
        /// Optional values need to check if exists
        /// </summary>
        private async Task<bool> RequestDSL(int nChn, SoEData soeDataCmd, SoEData soeDataFbAccess, DSLEncoderCommand dSLEncoderCommand, uint nRID, uint nErrId, uint nErrOffset, byte nByteSize)
        {
            // Both parameters are required; if either is null, nothing is written or executed and
            // the result is false. The order is fixed: fill the request fields in SetValue,
            // download the access parameter, then execute the command parameter, so the request is
            // on the drive before the command is started.
            if (soeDataCmd != null && soeDataFbAccess != null)
            {
                int nCheck = 0;
                SoEDataItem soeItem = soeDataFbAccess.LookupSubItem("stRequest.eCmd");
                if (soeItem != null)
                {
                    if (soeItem.SetDisplayValue(nChn, WhichValue.SetValue, ((int)dSLEncoderCommand).ToString(), TcLogic.CurrentCulture, true))
                        nCheck++;
                }
                soeItem = soeDataFbAccess.LookupSubItem("stRequest.nTimeout");
                if (soeItem != null)
                {
                    // The timeout is always the fixed text "70", parsed with the current culture
                    // like the other request values.
                    if (soeItem.SetDisplayValue(nChn, WhichValue.SetValue, "70", TcLogic.CurrentCulture, true))
                        nCheck++;
                }
                soeItem = soeDataFbAccess.LookupSubItem("stRequest.nByteLength");
                if (soeItem != null)
                {
                    // nByteSize is a byte, so the requested length can only be 0 to 255.
                    if (soeItem.SetDisplayValue(nChn, WhichValue.SetValue, nByteSize.ToString(), TcLogic.CurrentCulture, true))
                        nCheck++;
                }
                soeItem = soeDataFbAccess.LookupSubItem("stRequest.nAddr");
                if(soeItem != null)
                {
                    // The address is the plain sum of the three arguments; for example, nRID 100,
                    // nErrId 20 and nErrOffset 3 give 123. In the default unchecked context, a
                    // uint sum that overflows wraps around instead of throwing.
                    uint nAddr = nRID + nErrId + nErrOffset; 
                    if(soeItem.SetDisplayValue(nChn, WhichValue.SetValue, nAddr.ToString(), TcLogic.CurrentCulture, true))
                        nCheck++;
                }
                // The download runs even if some request fields were not found or could not be
                // set. Only a null or invalid download result prevents the command from being
                // executed.
                VerifyResult ret = await TcLogic.DownloadParameter(soeDataFbAccess, nChn);
                if (ret != null && ret.IsValid)
                {
                    // The return value reflects only whether the command execution reported valid.
                    // This method does not read any response fields.
                    VerifyResult retCmd = await ExecuteDriveCommand(soeDataCmd, nChn, true);
                    return retCmd != null && retCmd.IsValid;
                }
            }
            return false;
        }
        /// <summary>
        /// Validates the response fields of an access parameter in two stages and returns null, a
        /// failed result with an error text, or a valid result. The byte length must match before
        /// the response code is examined, and a valid result needs both to match. If
        /// stResponse.nByteLength is missing, or the length matched but
        /// stResponse.bErrorCodeAsResponse is missing, the method returns null rather than a failed
        /// result, so a caller must treat null as not verified.
        /// </summary>
        private VerifyResult CheckDSLResponse(int nChn, SoEData soeDataFbAccess, int nState, int nByteSize)
        {
            int nCheck = 0;
            VerifyResult ret = null;
            SoEDataItem soeItem = soeDataFbAccess.LookupSubItem("stResponse.nByteLength");
            if (soeItem != null)
            {
                // Values come from ActValue, not SetValue. The int cast truncates, so 4.0 and 4.9
                // both compare as 4 against nByteSize.
                double? nActVal = soeItem.TryGetDoubleValueInUnit(nChn, WhichValue.ActValue, TcLogic.CurrentCulture);
                if (nActVal != null)
                {
                    if ((int)nActVal == nByteSize)
                        nCheck++;
                    else
                    {
                        if (ret == null)
                            ret = new VerifyResult() { IsValid = false };
                        // The message states only the expected size, not the size received.
                        ret.ErrMessage += string.Format("Byte size should be {0}.\r\n", nByteSize);
                    }
                }
                else
                {
                    if (ret == null)
                        ret = new VerifyResult() { IsValid = false };
                    // The raw text is formatted with LCID 1033 (en-US), so this part of the
                    // message does not follow the user culture.
                    ret.ErrMessage += string.Format("ActValue ({0}) has invalid format.\r\n", soeItem.GetDisplayValue(nChn, WhichValue.ActValue, 1033, false));
                }
            }
            // nCheck is 1 only when the byte length matched. A length mismatch or an unreadable
            // length therefore skips the response code check, and only that first error is
            // reported.
            if (nCheck == 1)
            {
                soeItem = soeDataFbAccess.LookupSubItem("stResponse.bErrorCodeAsResponse");
                if (soeItem != null)
                {
                    double? nActVal = soeItem.TryGetDoubleValueInUnit(nChn, WhichValue.ActValue, TcLogic.CurrentCulture);
                    if (nActVal != null)
                    {
                        int nErrorCode = (int)nActVal;
                        // The response code must equal nState exactly; for example, nState 0
                        // accepts only a reported 0, and any other code is written into the
                        // message.
                        if (nErrorCode == nState)
                            nCheck++;
                        else
                        {
                            if (ret == null)
                                ret = new VerifyResult() { IsValid = false };
                            ret.ErrMessage += string.Format("Response code is {0}.\r\n", nErrorCode);
                        }
                    }
                    else
                    {
                        if (ret == null)
                            ret = new VerifyResult() { IsValid = false };
                        ret.ErrMessage += string.Format("ActValue ({0}) has invalid format.\r\n", soeItem.GetDisplayValue(nChn, WhichValue.ActValue, 1033, false));
                    }
                }
            }
            // nCheck reaches 2 only when both checks passed, and in that case no failed result was
            // created, so a valid result is built here.
            if (nCheck == 2 && ret == null)
                ret = new VerifyResult() { IsValid = true };
            return ret;
        }
        /// <summary>
        /// Flattens the UInt16 sub-items of the stData structure, in their item order, into one
        /// byte array. Sub-items of any other value type are skipped. Null is returned when the
        /// parameter or stData is missing, when stData has no sub-items, or when none of them is
        /// UInt16. BitConverter emits each word in the host's byte order, which is little-endian on
        /// x86 and x64; for example, words 0x1234 and 0xABCD become bytes 34 12 CD AB.
        /// </summary>
        private byte[] GetDSLResponseData(int nChn, SoEData soeDataFbAccess)
        {
            byte[] ret = null;
            if (soeDataFbAccess != null)
            {
                SoEDataItem soeItem = soeDataFbAccess.LookupSubItem("stData");
                if(soeItem != null)
                {
                    int nDaWordCount = soeItem.Items.Count;
                    if(nDaWordCount > 0)
                    {
                        List<byte> raw = new List<byte>();
                        for(int nWordIndex = 0; nWordIndex < nDaWordCount; nWordIndex++)
                        {
                            // The cast through object throws InvalidCastException if a sub-item is
                            // not a SoEDataItem.
                            SoEDataItem soeWord = (SoEDataItem)(object)soeItem.Items[nWordIndex];
                            if(soeWord.ValueType == typeof(UInt16))
                            {
                                // The unboxing cast relies on ActValue holding a boxed UInt16, as
                                // ValueType reports for this sub-item.
                                UInt16 nWord = (UInt16)soeWord.GetValueObject(nChn, WhichValue.ActValue);
                                raw.AddRange(BitConverter.GetBytes(nWord));
                            }
                        }
                        if (raw.Count > 0)
                            ret = raw.ToArray();
                    }
                }
            }
            return ret;
        }
        /// <summary>
        /// Tries every scannable feedback type from the pool on one inverter channel and collects
        /// the scan results whose rotary/linear kind matches the candidate. Returns null when
        /// drvTree is not a DMInverterChannelType or the EtherCAT device is not in PREOP. Otherwise
        /// it returns a list, which is empty when the configuration parameter is missing or no
        /// candidate matched. Each candidate's values are downloaded; the defaults restored
        /// afterwards are only put into SetValue and are not downloaded. A given nConnector
        /// replaces the detected connector in all three connector fields.
        /// </summary>
        public async Task<List<ConnectedFeedback>> DetectConnectedFeedbackAtChn(IDriveTree drvTree, FeedbackTypeFeedbackUse feedbackUse, int? nConnector = null)
        {
            if (drvTree is DMInverterChannelType)
            {
                DMInverterChannelType drvChn = (DMInverterChannelType)drvTree;
                int nChn = drvChn.ChnId;
                string strLoc = DriveLogic.GetReportSrc(drvTree);
                List<ConnectedFeedback> dectedFeedbackList = new List<ConnectedFeedback>();

                // This offline list supplies the SoEData objects that are modified, downloaded and
                // reset below. The same objects are reused for every candidate and are passed on
                // to ScanConnectedFeedback.
                List<ParaData> _parameters = TcLogic.GetOfflineParameterlist();
                // Candidate configurations are only written while the EtherCAT device is in PREOP;
                // in any other state, the method falls through to return null.
                if(TcLogic.RootTcDMDrive.Status.EtherCATState.Phase == EcAdsDef.EC_DEVICE_STATE_PREOP)
                {
                    // The second feedback uses P-0-0180 instead of P-0-0150, which is 30 IDNs
                    // higher; the same +30 shift is applied to every candidate parameter below.
                    string strFbConfigIdn = "P-0-0150";
                    if (feedbackUse == FeedbackTypeFeedbackUse.Feedback2)
                        strFbConfigIdn = "P-0-0180";
                    int nFbConfigIndex = SoE.GetIDNfromStr(strFbConfigIdn);
                    SoEData soeDataFbConfig = (SoEData)(object)LookupSoEDataItem(_parameters, nFbConfigIndex);
                    if (soeDataFbConfig != null)
                    {
                        // Each entry of this list is tried in turn; a parameter list that yields a
                        // matching scan adds one entry to the result.
                        List<XmlFeedbackType> xmlFbs = AX5000FeedbackPool.Instance.GetScanXmlFeedbackList();

                        foreach (XmlFeedbackType xmlFb in xmlFbs)
                        {
                            List<XmlFeedbackParamerter> listAllFeedbackParameters = new List<XmlFeedbackParamerter>();
                            if (xmlFb.Parameters != null)
                                listAllFeedbackParameters.AddRange(xmlFb.Parameters);
                            // The candidate's own parameters come first, followed by those of its
                            // electric feedback type. Because the second pass writes them in this
                            // order, a later value for the same IDN and sub-item overrides an
                            // earlier one.
                            XmlElecFeedbackType xmlElecFb = AX5000FeedbackPool.Instance.GetXmlElecFeedbackType(xmlFb.ElectricMotorfeedbackType); 
                            if (xmlElecFb.Parameters != null)
                                listAllFeedbackParameters.AddRange(xmlElecFb.Parameters);
                            // First pass: collect each distinct parameter once and reset its
                            // SetValue to the default by converting DefaultValue into start-up
                            // list bytes and loading them back into SetValue. This keeps values
                            // written for the previous candidate from carrying over into this one.
                            if (listAllFeedbackParameters != null && listAllFeedbackParameters.Count > 0)
                            {
                                //save fb data
                                List<SoEData> soeDataList = new List<SoEData>();
                                foreach (XmlFeedbackParamerter p in listAllFeedbackParameters)
                                {
                                    ushort wIDN = SoE.GetIDNfromStr(p.IDN);
                                    // In SoE IDN encoding the data block number sits in the low
                                    // bits, so P-0-0150 plus 30 gives P-0-0180, which matches
                                    // strFbConfigIdn for Feedback2.
                                    if (feedbackUse == FeedbackTypeFeedbackUse.Feedback2)
                                        wIDN += 30;
                                    // A parameter that is listed with several sub-items is reset,
                                    // and later downloaded, only once.
                                    if(soeDataList.FirstOrDefault(s => s.Index == wIDN) == null)
                                    {
                                        SoEDataItem soeParaData = LookupSoEDataItem(_parameters, wIDN);
                                        if(soeParaData != null)
                                        {
                                            SoEData soeFbPara = (SoEData)(object)soeParaData;
                                            soeFbPara.SetValueFromStartuplistBinaryArr(nChn, WhichValue.SetValue, soeFbPara.GetStartuplistBinaryArrFromValue(nChn, WhichValue.DefaultValue), TcLogic.CurrentCulture);
                                            soeDataList.Add(soeFbPara);
                                        }
                                    }
                                }
                                //write fb parameters
                                int nPositiveResult = 0;
                                // Second pass: each listed sub-item value is written as display
                                // text into SetValue of a sub-item looked up in the same
                                // _parameters list. nPositiveResult counts the writes that
                                // succeed.
                                foreach (XmlFeedbackParamerter p in listAllFeedbackParameters)
                                {
                                    ushort wIDN = SoE.GetIDNfromStr(p.IDN);
                                    if (feedbackUse == FeedbackTypeFeedbackUse.Feedback2)
                                        wIDN += 30;
                                    SoEDataItem soeParaData = LookupSoEDataItem(_parameters, wIDN, p.SubItem);
                                    if (soeParaData != null)
                                    {
                                        if(soeParaData.SetDisplayValue(nChn, WhichValue.SetValue, p.Data, TcLogic.CurrentCulture, true))
                                            nPositiveResult++;
                                    }
                                }
                                //write connector
                                int? nCheckedConnector = nConnector != null ? nConnector : GetChnRealConnector(nChn, xmlElecFb, "P-0-0150", "stPowerManagement.eConnector");
                                int? nCheckedParaConnector = nConnector != null ? nConnector : GetChnRealConnector(nChn, xmlElecFb, "P-0-0150", "stParaCh.eConnector");
                                int? nCheckedProcessConnector = nConnector != null ? nConnector : GetChnRealConnector(nChn, xmlElecFb, "P-0-0150", "stProcessCh.eConnector");
                                // The connector values go into soeDataFbConfig, so they are only
                                // downloaded if that configuration parameter is also in
                                // soeDataList.
                                if (nCheckedConnector != null)
                                {
                                    SoEDataItem soeConnector = soeDataFbConfig.LookupSubItem("stPowerManagement.eConnector");
                                    if (soeConnector != null)
                                    {
                                        if (soeConnector.SetDisplayValue(nChn, WhichValue.SetValue, nCheckedConnector.ToString(), TcLogic.CurrentCulture, true))
                                            nPositiveResult++;
                                    }
                                }
                                if (nCheckedParaConnector != null)
                                {
                                    SoEDataItem soeConnector = soeDataFbConfig.LookupSubItem("stParaCh.eConnector");
                                    if (soeConnector != null)
                                    {
                                        if (soeConnector.SetDisplayValue(nChn, WhichValue.SetValue, nCheckedParaConnector.ToString(), TcLogic.CurrentCulture, true))
                                            nPositiveResult++;
                                    }
                                }
                                if (nCheckedProcessConnector != null)
                                {
                                    SoEDataItem soeConnector = soeDataFbConfig.LookupSubItem("stProcessCh.eConnector");
                                    if (soeConnector != null)
                                    {
                                        if (soeConnector.SetDisplayValue(nChn, WhichValue.SetValue, nCheckedProcessConnector.ToString(), TcLogic.CurrentCulture, true))
                                            nPositiveResult++;
                                    }
                                }
                                //download fb config
                                if (nPositiveResult > 0)
                                {
                                    VerifyResult retFeedbackConfig = null;
                                    // Every collected parameter is downloaded in the order it was
                                    // first listed. Only the result for the configuration
                                    // parameter decides whether the scan runs; the results for the
                                    // other parameters are not checked.
                                    foreach (SoEData d in soeDataList)
                                    {
                                        VerifyResult ret = await TcLogic.DownloadParameter(d, nChn);
                                        if (d.Index == nFbConfigIndex)
                                            retFeedbackConfig = ret;
                                    }
                                    // retFeedbackConfig is assigned only when the configuration
                                    // parameter itself is one of the collected parameters.
                                    if (retFeedbackConfig.IsValid)
                                    {
                                        WriteReport(string.Format("Try {0}...", xmlFb.ElectricMotorfeedbackType), ReportType.Information, strLoc);
                                        // The scan runs on the configuration just downloaded. Its
                                        // result is accepted only if the rotary flag matches the
                                        // candidate's electric type; for example, a linear result
                                        // is dropped while a rotary type is being probed.
                                        AX5yxxConnectedFeedback fb = await ScanConnectedFeedback(nChn, feedbackUse, _parameters);
                                        if (fb != null && fb.IsRotary == xmlElecFb.IsRotary)
                                        {
                                            dectedFeedbackList.Add(fb);
                                            WriteReport(string.Format("... {0} found.", fb.ToString()), ReportType.Information, strLoc);
                                        }
                                            
                                    }
                                    // SetValue of every collected parameter is restored to its
                                    // default after each attempt, whether or not the scan
                                    // succeeded, so the next candidate starts from defaults.
                                    foreach (SoEData d in soeDataList)
                                        d.SetValueFromStartuplistBinaryArr(nChn, WhichValue.SetValue, d.GetStartuplistBinaryArrFromValue(nChn, WhichValue.DefaultValue), TcLogic.CurrentCulture);
                                    retFeedbackConfig = null;
                                }
                            }
                        }
                    }
                    // In PREOP the list is returned even when it is empty, which distinguishes
                    // "nothing found" from the null returned for an unsuitable state or tree node.
                    return dectedFeedbackList;
                }
            }
            return null;
        }
        /// <summary>
        /// Runs the scan command for the given feedback use and builds the detected feedback from
        /// the matching status parameter. Only Commutation and Feedback2 have IDNs here; any other
        /// use leaves both IDNs at 0 and returns null. For Commutation, it also uploads P-0-0098
        /// and attaches motor data from the name plate. Failures in that step are reported as
        /// information, and the feedback is still returned without motor data.
        /// </summary>
        private async Task<AX5yxxConnectedFeedback> ScanConnectedFeedback(int nChn, FeedbackTypeFeedbackUse feedbackUse, List<ParaData> _parameters)
        {
            int wIDNDetectedFeedback = 0;
            int wIDNDetectStatus = 0;
            if(feedbackUse == FeedbackTypeFeedbackUse.Commutation)
            {
                wIDNDetectedFeedback = SoE.GetIDNfromStr("P-0-0163");
                wIDNDetectStatus = SoE.GetIDNfromStr("P-0-0151");
            }
            else if(feedbackUse == FeedbackTypeFeedbackUse.Feedback2)
            {
                wIDNDetectedFeedback = SoE.GetIDNfromStr("P-0-0193");
                wIDNDetectStatus = SoE.GetIDNfromStr("P-0-0181");
            }
            if (wIDNDetectedFeedback != 0)
            {
                // The command parameter and the status parameter must both be in the list; if
                // either is missing, nothing is executed and null is returned.
                SoEData soeDataScanFb = (SoEData)(object)LookupSoEDataItem(_parameters, wIDNDetectedFeedback);
                SoEData soeDataScannedFeedback = (SoEData)(object)LookupSoEDataItem(_parameters, wIDNDetectStatus);
                if (soeDataScanFb != null && soeDataScannedFeedback != null)
                {
                    VerifyResult verifyRet = await ExecuteDriveCommand(soeDataScanFb, nChn, true);
                    // The 200 ms delay follows every command execution, including a failed one,
                    // and comes before the status is evaluated.
                    await Task.Delay(200);
                    if (verifyRet != null && verifyRet.IsValid)
                    {
                        AX5yxxConnectedFeedback conFb = await GetScanEnc(nChn, _parameters, feedbackUse, soeDataScannedFeedback);
                        // For Feedback2, the result of GetScanEnc is returned unchanged, including
                        // null; only commutation goes on to read motor data.
                        if(feedbackUse != FeedbackTypeFeedbackUse.Commutation)
                        {
                            return conFb;
                        }
                        else
                        {
                            if (conFb != null)
                            {
                                int wIdn = SoE.GetIDNfromStr("P-0-0098");
                                SoEData soeDataRet = (SoEData)(object)LookupSoEDataItem(_parameters, wIdn);
                                if (soeDataRet != null)
                                {
                                    // Only a zero return from the upload counts as success; with
                                    // any other value, conFb is returned without motor data.
                                    if(await TcLogic.UploadParameter(soeDataRet, nChn) == 0)
                                    {
                                        SoEDataItem soeDataItemType = soeDataRet.LookupSubItem("eNamePlateType");
                                        if (soeDataItemType != null)
                                        {
                                            double? dNamePlateTypeVal = soeDataItemType.TryGetDoubleValueInUnit(nChn, WhichValue.ActValue, TcLogic.CurrentCulture);
                                            if (dNamePlateTypeVal != null)
                                            {
                                                int nNamePlateType = (int)dNamePlateTypeVal;
                                                // Name plate type 1 carries a motor type string that
                                                // is matched against the motor pool. Type 2 carries
                                                // an electronic data sheet that is read through
                                                // P-0-0099. Any other value, or a value that cannot
                                                // be read, attaches no motor data.
                                                if (1 == nNamePlateType)
                                                {
                                                    SoEDataItem soeDataItemTypedMotorType = soeDataRet.LookupSubItem("uData.eNamePlateType.stMotorPara.strMotorType");
                                                    if (soeDataItemTypedMotorType != null)
                                                    {
                                                        string motorType = soeDataItemTypedMotorType.GetDisplayValue(nChn, WhichValue.ActValue, 1033, false);
                                                        if (!string.IsNullOrEmpty(motorType))
                                                        {
                                                            bool bMapMotorOk = false;
                                                            // Data sheets are searched in pool order, and the
                                                            // first motor whose OrderCode equals the string
                                                            // exactly, case included, is used.
                                                            foreach (MotorDataSheet dss in Pool<MotorDataSheet, MotorPool>.Instance.DataSheetList)
                                                            {
                                                                DSMotorType dsMotor = dss.Motors.FirstOrDefault(m => m.OrderCode == motorType);
                                                                if (dsMotor != null)
                                                                {
                                                                    DMMotorType dmMotor = new DMMotorType();
                                                                    dmMotor.DatabaseType = dsMotor;
                                                                    if (soeDataRet.LookupSubItem("uData.eNamePlateType.stMotorPara.lSerialNumber") != null)
                                                                    {
                                                                        // When the lSerialNumber sub-item exists, SerialNo
                                                                        // is taken from the display value of soeDataRet.
                                                                        dmMotor.SerialNo = soeDataRet.GetDisplayValue(nChn, WhichValue.ActValue, TcLogic.CurrentCulture.LCID, false);
                                                                    }
                                                                    conFb.DMMotorType = dmMotor;
                                                                    bMapMotorOk = true;
                                                                    break;
                                                                }
                                                            }
                                                            if (!bMapMotorOk)
                                                            {
                                                                WriteReport(string.Format("... a feedback with interface {0} is connected, but no database for motor type '{1}' can be found.", conFb.AbsPositionInterface, motorType), ReportType.Information);
                                                            }
                                                        }
                                                        else
                                                        {
                                                            WriteReport(string.Format("... a feedback with interface {0} is connected, but no motor type can be found.", conFb.AbsPositionInterface), ReportType.Information);
                                                        }
                                                    }
                                                }
                                                else if (2 == nNamePlateType)
                                                {
                                                    // This flag stays false unless the file size and the
                                                    // file data were both read and the data was
                                                    // non-empty; otherwise the report below is written.
                                                    bool bLoadMotorDataDone = false;
                                                    wIdn = SoE.GetIDNfromStr("P-0-0099");
                                                    SoEData soeDataEncFileAccess = (SoEData)(object)LookupSoEDataItem(_parameters, wIdn);
                                                    if(soeDataEncFileAccess != null)
                                                    {
                                                        // The file size is queried first; a size of 0 or
                                                        // less skips reading the data.
                                                        int nWordSize = await GetEncFileAccessWordSize(nChn, conFb, soeDataEncFileAccess);
                                                        if(nWordSize > 0)
                                                        {
                                                            List<byte> confData = await GetEncFileAccessData(nChn, conFb, soeDataEncFileAccess, nWordSize);
                                                            if(confData.Count > 0)
                                                            {
                                                                DMMotorType dmMotor = new DMMotorType();
                                                                // The name plate is decoded with CoE.Encoding, and
                                                                // the motor type is then derived from that decoded
                                                                // name plate.
                                                                conFb.ElectronicNameplate = ElectronicDataSheet.GetNamePlate(confData.ToArray(), CoE.Encoding);
                                                                dmMotor.DatabaseType = ElectronicDataSheet.GetDSMotorFromNameplate(conFb.ElectronicNameplate, CoE.Encoding);
                                                                if (dmMotor.DatabaseType != null && dmMotor.DatabaseType.Parameter != null)
                                                                {
                                                                    List<DSParameterType> dsPars = new List<DSParameterType>(dmMotor.DatabaseType.Parameter);
                                                                    // Makes sure the motor type carries an
                                                                    // SP_ELECTRONIC_DATA_SHEET_TYPE entry. If the entry
                                                                    // is absent, one of type uint16 with value "2" is
                                                                    // appended and the Parameter array is rebuilt; an
                                                                    // existing entry is kept unchanged.
                                                                    DSParameterType dsEncoderInfo = dsPars.FirstOrDefault(p => p.Name == DataNameType.SP_ELECTRONIC_DATA_SHEET_TYPE);
                                                                    if (dsEncoderInfo == null)
                                                                    {
                                                                        dsEncoderInfo = new DSParameterType() { Name = DataNameType.SP_ELECTRONIC_DATA_SHEET_TYPE, Data = new ParameterTypeData() { type = DataTypeType.uint16} };
                                                                        dsEncoderInfo.Data.Value = "2";
                                                                        dsPars.Add(dsEncoderInfo);
                                                                        dmMotor.DatabaseType.Parameter = dsPars.ToArray();
                                                                    }
                                                                }
                                                                // When the strSerialNumber sub-item exists, SerialNo
                                                                // is again taken from the display value of the whole
                                                                // soeDataRet.
                                                                if (soeDataRet.LookupSubItem("uData.stElecDataSheet.stMotorDataElecDataSheet.strSerialNumber") != null)
                                                                {
                                                                    dmMotor.SerialNo = soeDataRet.GetDisplayValue(nChn, WhichValue.ActValue, TcLogic.CurrentCulture.LCID, false);
                                                                }
                                                                conFb.DMMotorType = dmMotor;
                                                                bLoadMotorDataDone = true;
                                                            }
                                                        }
                                                    }
                                                    if(!bLoadMotorDataDone)
                                                    {
                                                        WriteReport(string.Format("... a feedback with interface {0} is connected, but no motor data can be loaded.", conFb.AbsPositionInterface), ReportType.Information);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                                return conFb;
                            }
                        }
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Converts the actual values of the scanned-feedback status parameter into an
        /// AX5yxxConnectedFeedback. Returns null if the feedback info cannot be read or if both the
        /// absolute and the relative interface report no interface. Vendor, connector, order code
        /// and serial number are each optional, and a missing sub-item leaves the matching field
        /// unset.
        /// </summary>
        private async Task<AX5yxxConnectedFeedback> GetScanEnc(int nChn, List<ParaData> _parameters, FeedbackTypeFeedbackUse feedbackUse, SoEData soeDataScannedFeedback)
        {
            if (soeDataScannedFeedback != null)
            {
                FeedbackInfo feedbackInfo = await GetFeedbackInfoFromDevice(nChn, soeDataScannedFeedback, WhichValue.ActValue, true);
                if (feedbackInfo != null)
                {
                    AbsolutePositionInterfaceType eAbsFbInterfaceType = feedbackInfo.AbsItf;
                    RelativePositionInterfaceType eRelFbInterfaceType = feedbackInfo.RelativeItf;
                    bool bIsRotary = feedbackInfo.IsRotary;  
                    // At least one position interface must be reported; for example, a feedback
                    // with only a relative interface passes this check and is marked IsDefault
                    // below.
                    if (eAbsFbInterfaceType != AbsolutePositionInterfaceType.Item0Nointerface || eRelFbInterfaceType != RelativePositionInterfaceType.Item0Nointerface)
                    {
                        DMFeedbackType dmfeedback = new DMFeedbackType() { DataSource = DMDataSource.FeedbackMemory, FeedbackUse = feedbackUse};
                        dmfeedback.DatabaseType = new FeedbackType() { IsRotary = bIsRotary, AbsolutePosInterface = eAbsFbInterfaceType, RelativePosInterface = eRelFbInterfaceType};

                        FeedbackDataSheetMapping fbSheetMapping = new FeedbackDataSheetMapping(EcProtocolType.SoE, eAbsFbInterfaceType, eRelFbInterfaceType, feedbackUse, bIsRotary, nChn);
                        // The mapping is filled for the status parameter's IDN, and the device
                        // parameters it selects are read from ActValue into DatabaseParameters.
                        FillFeedbackDataSheetMappingItems(fbSheetMapping, soeDataScannedFeedback.IDN);

                        List<FeedbackParameterType> listFbPara = await TryGetFeedbackParameterTypeListFromDevice(_parameters, fbSheetMapping, WhichValue.ActValue);
                        dmfeedback.DatabaseParameters = listFbPara;

                        //get VendorName
                        SoEDataItem soeDataItemVendor = soeDataScannedFeedback.LookupSubItem("eManufacturer");
                        if (soeDataItemVendor != null)
                        {
                            string strVendor = soeDataItemVendor.GetDisplayValue(nChn, WhichValue.ActValue, TcLogic.CurrentCulture.LCID, false);
                            if (!string.IsNullOrEmpty(strVendor))
                            {
                                // The vendor display text is mapped back to its enum entry, so the
                                // stored name is that entry's text in the current culture. Text
                                // that has no matching entry leaves VendorName unset.
                                EnumInfoType enumInfo = soeDataItemVendor.LookupEnumInfoType(strVendor, TcLogic.CurrentCulture.LCID);
                                if (enumInfo != null)
                                {
                                        dmfeedback.DatabaseType.VendorName = Extra.GetCultureName(enumInfo.Text, TcLogic.CurrentCulture.LCID);
                                }
                            }
                        }
                        //get Connector
                        double? iConnector = null;
                        SoEDataItem soeDataItemConnector = soeDataScannedFeedback.LookupSubItem("stParaCh.eConnector");
                        if (soeDataItemConnector != null)
                        {
                            iConnector = soeDataItemConnector.TryGetDoubleValueInUnit(nChn, WhichValue.ActValue, TcLogic.CurrentCulture);
                        }
                        //get OrderCode
                        string strOrderCode = null;
                        SoEDataItem soeDataItemOrderCode = soeDataScannedFeedback.LookupSubItem("arFeedbackTypeStr");
                        if (soeDataItemOrderCode != null)
                        {
                            strOrderCode = soeDataItemOrderCode.GetDisplayValue(nChn, WhichValue.ActValue, TcLogic.CurrentCulture.LCID, false);
                            dmfeedback.DatabaseType.OrderCode = strOrderCode;
                        }
                        //get SerialNo.
                        string strSerialNo = null;
                        SoEDataItem soeDataItemSerialNo = soeDataScannedFeedback.LookupSubItem("stParaCh.llSerialNumber");
                        if (soeDataItemSerialNo != null)
                        {
                            strSerialNo = soeDataItemSerialNo.GetDisplayValue(nChn, WhichValue.ActValue, TcLogic.CurrentCulture.LCID, false);
                            dmfeedback.SerialNo = strSerialNo;
                        }
                        SoEData defaultDSLEncData = null;
                        // The parameter one index below the status parameter serves as the
                        // template: P-0-0151 gives P-0-0150 and P-0-0181 gives P-0-0180, the
                        // configuration parameters used by DetectConnectedFeedbackAtChn. The clone
                        // is reset to defaults and then overlaid with the scanned actual values,
                        // so ScannedFeedbackParameter describes a configuration for the detected
                        // feedback.
                        SoEData depDefDataIndexTypedObj = (SoEData)(object)LookupSoEDataItem(_parameters, soeDataScannedFeedback.Index - 1);
                        if(depDefDataIndexTypedObj != null)
                        {
                            defaultDSLEncData = (SoEData)(object)depDefDataIndexTypedObj.Clone(null);
                            if(defaultDSLEncData != null)
                            {
                                defaultDSLEncData.SetValueFromStartuplistBinaryArr(nChn, WhichValue.SetValue, depDefDataIndexTypedObj.GetStartuplistBinaryArrFromValue(nChn, WhichValue.DefaultValue), TcLogic.CurrentCulture);
                                CopyScannedFeedbackItemsToFeedbackItems(nChn, soeDataScannedFeedback.Items, defaultDSLEncData);
                            }
                        }
                        // IsDefault is true when no absolute interface is reported, which means
                        // only a relative interface exists.
                        AX5yxxConnectedFeedback fb1 = new AX5yxxConnectedFeedback()
                        {
                            AbsPositionInterface = eAbsFbInterfaceType,
                            DMFeedbackType = dmfeedback,
                            IsRotary = bIsRotary,
                            IsDefault = eAbsFbInterfaceType == AbsolutePositionInterfaceType.Item0Nointerface,
                            ScannedFeedbackParameter = defaultDSLEncData,
                        };
                        if(iConnector != null)
                            fb1.DMFeedbackType.Connector = fb1.nConnect = (int)iConnector;
                        return fb1;
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Copies scanned actual values into the target configuration one top-level item at a time.
        /// Inside stProcessCh and stParaCh, plain members are copied by path, while for a union
        /// member only the branch that matches the reported interface is copied. Every other
        /// top-level item is copied whole by CopyPerSubItemPath, which skips union children at any
        /// depth.
        /// </summary>
        private void CopyScannedFeedbackItemsToFeedbackItems(int nChn, List<ParaData> srsItems, SoEData tgtSoeData)
        {
            foreach (ParaData p in srsItems)
            {
                SoEDataItem soeFstItem = p as SoEDataItem;
                // For the process channel, Resolver selects stResolver, and every other readable
                // interface value selects stSinCos1Vss.
                if (soeFstItem.SubItemPath == "stProcessCh")
                {
                    foreach(ParaData pSndItem in soeFstItem.Items)
                    {
                        SoEDataItem soeSndItem = pSndItem as SoEDataItem;
                        if (!soeSndItem.IsUnionType)
                        {
                            CopyPerSubItemPath(nChn, soeSndItem, tgtSoeData);
                        }
                        else
                        {
                            // The interface value is read from the source's ActValue; if it is
                            // missing or not numeric, the union is not copied at all.
                            SoEDataItem soeDataInterface = soeFstItem.LookupSubItem("stProcessCh.eProcessInterface");
                            if (soeDataInterface != null)
                            {
                                double? dValInterface = soeDataInterface.TryGetDoubleValueInUnit(nChn, WhichValue.ActValue, TcLogic.CurrentCulture);
                                if (dValInterface != null)
                                {
                                    if ((int)dValInterface == (int)FeedbackTypeProcessChannelInterface.Resolver)
                                        CopyPerSubItemPath(nChn, soeFstItem.LookupSubItem("stProcessCh.uData.stResolver"), tgtSoeData);
                                    else
                                        CopyPerSubItemPath(nChn, soeFstItem.LookupSubItem("stProcessCh.uData.stSinCos1Vss"), tgtSoeData);
                                }
                            }
                        }
                    }
                }
                else if (soeFstItem.SubItemPath == "stParaCh")
                {
                    foreach (ParaData pSndItem in soeFstItem.Items)
                    {
                        SoEDataItem soeSndItem = pSndItem as SoEDataItem;
                        if (!soeSndItem.IsUnionType)
                        {
                            CopyPerSubItemPath(nChn, soeSndItem, tgtSoeData);
                        }
                        else
                        {
                            SoEDataItem soeDataInterface = soeFstItem.LookupSubItem("stParaCh.eParaInterface");
                            if (soeDataInterface != null)
                            {
                                double? dValInterface = soeDataInterface.TryGetDoubleValueInUnit(nChn, WhichValue.ActValue, TcLogic.CurrentCulture);
                                if (dValInterface != null)
                                {
                                    int nPIntType = (int)dValInterface;
                                    // BiSS, BiSS C mode and MES share the stBiSS branch; EnDat 2.1
                                    // and 2.2 share stEnDat; Hiperface and the digital commutation
                                    // channel each have their own branch.
                                    switch (nPIntType)
                                    {
                                        case (int)FeedbackTypeParameterChannelInterface.BiSS:
                                        case (int)FeedbackTypeParameterChannelInterface.BiSSCmode:
                                        case (int)FeedbackTypeParameterChannelInterface.MES:
                                            CopyPerSubItemPath(nChn, soeFstItem.LookupSubItem("stParaCh.uData.stBiSS"), tgtSoeData);
                                            break;

                                        // Parameter channel interface values that are not named
                                        // here copy nothing from the union.
                                        default:
                                            if(nPIntType == (int)FeedbackTypeParameterChannelInterface.EnDat21 || nPIntType == (int)FeedbackTypeParameterChannelInterface.EnDat22)
                                                CopyPerSubItemPath(nChn, soeFstItem.LookupSubItem("stParaCh.uData.stEnDat"), tgtSoeData);
                                            else if (nPIntType == (int)FeedbackTypeParameterChannelInterface.Hiperface)
                                                CopyPerSubItemPath(nChn, soeFstItem.LookupSubItem("stParaCh.uData.stHiperface"), tgtSoeData);
                                            else if (nPIntType == (int)FeedbackTypeParameterChannelInterface.Digitalcommutationchannel)
                                                CopyPerSubItemPath(nChn, soeFstItem.LookupSubItem("stParaCh.uData.stHiperfaceDSL"), tgtSoeData);
                                            break;
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Items outside the two channel structures have no union to resolve, so they
                    // are copied with their whole subtree.
                    CopyPerSubItemPath(nChn, soeFstItem, tgtSoeData);
                }
            }
        }
        /// <summary>
        /// Copies one source sub-item, or its subtree, into the target item with the same
        /// SubItemPath. A source leaf is copied only onto a target leaf: its ActValue is formatted
        /// with LCID 1033 and written into the target's SetValue with the current culture. A source
        /// leaf that meets a target structure copies nothing. A source structure recurses into its
        /// non-union children, each looked up by its own path, and a null argument or a path
        /// missing from the target is skipped.
        /// </summary>
        private void CopyPerSubItemPath(int nChn, SoEDataItem srcSoeItem, SoEData tgtSoeData)
        {
            if(srcSoeItem != null && tgtSoeData != null)
            {
                SoEDataItem tgtSoeItem = tgtSoeData.LookupSubItem(srcSoeItem.SubItemPath);
                if(tgtSoeItem != null)
                {
                    if(srcSoeItem.Items == null || srcSoeItem.Items.Count == 0)
                    {
                        if (tgtSoeItem.Items == null || tgtSoeItem.Items.Count == 0)
                        {
                            string strVal = srcSoeItem.GetDisplayValue(nChn, WhichValue.ActValue, 1033, false);
                            tgtSoeItem.SetDisplayValue(nChn, WhichValue.SetValue, strVal, TcLogic.CurrentCulture, true);
                        }
                    }
                    else
                    {
                        foreach(ParaData sndData in srcSoeItem.Items)
                        {
                            SoEDataItem sndSoeItem = sndData as SoEDataItem;
                            if(!sndSoeItem.IsUnionType)
                                CopyPerSubItemPath(nChn, sndSoeItem, tgtSoeData);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Fills the five request fields of the encoder file access parameter in SetValue only;
        /// nothing is downloaded here. The file selector is always written as "1". The method
        /// returns true only when all five sub-items exist and accept their values, so a null
        /// parameter or a single missing or rejected field gives false.
        /// </summary>
        private bool FillEncFileAccessRequest(int nChn, SoEData soeDataEncFileAccess, int nRequest, int nConnector, int nWordOffset, int nWordLen)
        {
            int nCheck = 0;
            if (soeDataEncFileAccess != null)
            {
                SoEDataItem soeRequestItem = soeDataEncFileAccess.LookupSubItem("stRequest.eRequest");
                if (soeRequestItem != null)
                {
                    if (soeRequestItem.SetDisplayValue(nChn, WhichValue.SetValue, nRequest.ToString(), TcLogic.CurrentCulture, true))
                        nCheck++;
                }
                SoEDataItem soeConnectorItem = soeDataEncFileAccess.LookupSubItem("stRequest.eEncoderConnector");
                if (soeConnectorItem != null)
                {
                    if (soeConnectorItem.SetDisplayValue(nChn, WhichValue.SetValue, nConnector.ToString(), TcLogic.CurrentCulture, true))
                        nCheck++;
                }
                SoEDataItem soeFileTypeItem = soeDataEncFileAccess.LookupSubItem("stRequest.eFile");
                if (soeFileTypeItem != null)
                {
                    if (soeFileTypeItem.SetDisplayValue(nChn, WhichValue.SetValue, "1", TcLogic.CurrentCulture, true))
                        nCheck++;
                }
                SoEDataItem soeWordOffsetItem = soeDataEncFileAccess.LookupSubItem("stRequest.nOffset");
                if (soeWordOffsetItem != null)
                {
                    if (soeWordOffsetItem.SetDisplayValue(nChn, WhichValue.SetValue, nWordOffset.ToString(), TcLogic.CurrentCulture, true))
                        nCheck++;
                }
                SoEDataItem soeWordLenghtItem = soeDataEncFileAccess.LookupSubItem("stRequest.nLength");
                if (soeWordLenghtItem != null)
                {
                    if (soeWordLenghtItem.SetDisplayValue(nChn, WhichValue.SetValue, nWordLen.ToString(), TcLogic.CurrentCulture, true))
                        nCheck++;
                }
            }
            // With five fields, nCheck equals 5 only if every lookup and every write succeeded;
            // for example, a rejected nLength value leaves nCheck at 4 and the result false.
            return nCheck == 5;
        }
    }
}
