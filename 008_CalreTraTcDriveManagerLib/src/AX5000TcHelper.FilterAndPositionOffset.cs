/*
 * Implements the AX5000 parts of the drive helper for one inverter channel: writing controller
 * filter settings, storing and reading position offsets, and applying operation-mode parameters.
 * Apart from IsSafetyInfoAvailable, each public method does work only when the tree node is a
 * DMInverterChannelType, and it takes the channel number from ChnId. Values are staged into SoE
 * parameter sub-items with SetDisplayValue. They are made persistent by ensuring or removing an
 * init command in the shared TcLogic.Startuplist and saving it, then pushed to the drive with
 * TcLogic.DownloadParameter or refreshed from it with UploadParameter. The position-offset methods
 * fetch their parameters from TcLogic.GetOfflineParameterlist, while the filter and mode methods
 * take a list from the caller. Several methods catch exceptions, report them as information and
 * return null, 0 or false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Privalix.TcDriveCommon.Systems;
using CalreTra.TcBaseData;

#pragma warning disable 1591

namespace CalreTra.TcDriveManagerLib
{
    /// <summary>
    /// Helper to access parameters for drives supporting the AX5000 specific parameters
    /// </summary>
    public partial class AX5000TcHelper : TcDriveHelperBase, ITcDriveHelper
    {
        #region filter parameters

        /// <summary>
        /// Copies one ControllerFilter's settings into the matching SoE parameters for the channel
        /// and registers each changed parameter in the startup list. Returns null when nothing
        /// failed, and also when _parameters is null or the node is not an inverter channel.
        /// Otherwise it returns a VerifyResult with IsValid false and one message line per
        /// exception thrown by a write.
        /// </summary>
        public VerifyResult TrySetFilterParameter(IDriveTree drvTree, ControllerFilter filter, List<ParaData> _parameters)
        {
            VerifyResult verifyResult = null;
            if (_parameters != null && drvTree is DMInverterChannelType)
            {
                DMInverterChannelType dmChn = (DMInverterChannelType)drvTree;
                int nChn = dmChn.ChnId;
                // Collects the top-level parameters touched by this call, at most one per Index,
                // so each gets a single EnsureSoEInitCmd below.
                List<SoEData> updatedSoEDataList = new List<SoEData>();

                // Walks the filter's parameters by position; positions without a definition are
                // skipped.
                for (int i = 0; i < filter.NrOfParameters; i++)
                {
                    ParameterDefinition paraDef = filter.GetParameterDefinition((uint)i);
                    if (paraDef != null)
                    {
                        string paraPropName = paraDef.propertyName;

                        // Parameters are looked up by the definition's property name with the
                        // filter Id appended, so filter 2's type is found under
                        // DriveManagerParaNames.Filter_Type_n followed by "2".
                        SoEDataItem soedata = (SoEDataItem)GetParamterPerDMPropName(drvTree, _parameters, paraPropName + filter.Id.ToString());
                        if (soedata != null)
                        {
                            // The filter type enum is written as a numeric code: LowPass1stOrder
                            // 1, PhaseCorrection1stOrder 2, LowPass2ndOrder 3,
                            // PhaseCorrection2ndOrder 4, Notch 5, and any other type 0.
                            if (paraPropName == DriveManagerParaNames.Filter_Type_n)
                            {
                                ControllerFilterType filter_Type = filter.FilterType;
                                int nfilterType = 0;
                                if (filter_Type == ControllerFilterType.LowPass1stOrder)
                                {
                                    nfilterType = 1;
                                }
                                else if (filter_Type == ControllerFilterType.PhaseCorrection1stOrder)
                                {
                                    nfilterType = 2;
                                }
                                else if (filter_Type == ControllerFilterType.LowPass2ndOrder)
                                {
                                    nfilterType = 3;
                                }
                                else if (filter_Type == ControllerFilterType.PhaseCorrection2ndOrder)
                                {
                                    nfilterType = 4;
                                }
                                else if (filter_Type == ControllerFilterType.Notch)
                                {
                                    nfilterType = 5;
                                }
                                // Numbers are formatted with TcLogic.CurrentCulture, the same
                                // culture passed to SetDisplayValue, so the text parses back to
                                // the same value.
                                string strValue = nfilterType.ToString(TcLogic.CurrentCulture);
                                try
                                {
                                    // Only a write that reports success marks the parameter as
                                    // changed. GetTopPara is stored rather than the sub-item
                                    // because the startup list works on whole SoEData parameters.
                                    if (soedata.SetDisplayValue(nChn, WhichValue.SetValue, strValue, TcLogic.CurrentCulture, false))
                                    {
                                        if (updatedSoEDataList.FirstOrDefault(s => s.Index == soedata.Index) == null)
                                        {
                                            updatedSoEDataList.Add((SoEData)soedata.GetTopPara());
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // A failure does not stop the loop. The result is created on
                                    // the first exception and each message is appended, so later
                                    // parameters are still written.
                                    if (verifyResult == null)
                                    {
                                        verifyResult = new VerifyResult();
                                    }
                                    verifyResult.IsValid = false;
                                    verifyResult.ErrMessage += ex.Message + "\r\n";
                                }
                            }
                            else
                            {
                                double value = filter.GetParameter((uint)i);
                                string strValue = value.ToString(TcLogic.CurrentCulture);
                                try
                                {
                                    // Numeric values are written only when positive; zero or
                                    // negative values leave the drive parameter as it is and are
                                    // not counted as changes.
                                    if (value > 0)
                                    {
                                        if (soedata.SetDisplayValue(nChn, WhichValue.SetValue, strValue, TcLogic.CurrentCulture, false))
                                        {
                                            if (updatedSoEDataList.FirstOrDefault(s => s.Index == soedata.Index) == null)
                                            {
                                                updatedSoEDataList.Add((SoEData)soedata.GetTopPara());
                                            }
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    if (verifyResult == null)
                                    {
                                        verifyResult = new VerifyResult();
                                    }
                                    verifyResult.IsValid = false;
                                    verifyResult.ErrMessage += ex.Message + "\r\n";
                                }
                            }
                        }
                    }
                }

                // For product revisions that start with AX51 or AX52, then two digits, then
                // -0000-021 and one more digit, the filter's nVersion sub-item is set to 1 and its
                // parameter is queued with the others. A null root drive or an empty revision
                // skips this step.
                string productRevision = IDriveTreeHelper.GetRootDMDrive(drvTree)?.ProductRevision;
                if (!string.IsNullOrEmpty(productRevision)
                    && System.Text.RegularExpressions.Regex.IsMatch(productRevision, @"^AX5[1-2]\d\d-0{4}-021\d"))
                {
                    ParaData tmpParaData = GetParamterPerDMPropName(drvTree, _parameters, DriveManagerParaNames.Filter_n + filter.Id.ToString());
                    if (tmpParaData != null && tmpParaData is SoEData)
                    {
                        SoEData soeDataFilter = tmpParaData as SoEData;

                        SoEDataItem soedataEmbeddedVersion = soeDataFilter.LookupSubItem(@"nVersion");
                        if (soedataEmbeddedVersion != null)
                        {
                            if (soedataEmbeddedVersion.SetDisplayValue(nChn, WhichValue.SetValue, "1", TcLogic.CurrentCulture, false))
                            {
                                if (updatedSoEDataList.FirstOrDefault(s => s.Index == soeDataFilter.Index) == null)
                                {
                                    updatedSoEDataList.Add(soeDataFilter);
                                }
                            }
                        }
                    }
                }

                // Counts parameters whose init command was created or updated. The startup list is
                // saved only when this count is positive and no write threw. After an error the
                // init commands are still ensured but not saved here.
                int ensureInitCmd_v = 0;
                foreach (SoEData para in updatedSoEDataList)
                {
                    Tuple<EthernCATSlaveMailboxSoEInitCmd, Startuplist.EnsureInitCmdRet> soeInitCmdResult = TcLogic.Startuplist.EnsureSoEInitCmd(nChn, para, dmChn.IsChnDisabled);
                    if (soeInitCmdResult.Item2 == Startuplist.EnsureInitCmdRet.CreateNew || soeInitCmdResult.Item2 == Startuplist.EnsureInitCmdRet.UpdateExisted)
                    {
                        ensureInitCmd_v++;
                    }
                }
                if (verifyResult == null && ensureInitCmd_v > 0)
                {
                    TcLogic.SaveStartuplist(false);
                }
            }
            return verifyResult;
        }

        /// <summary>
        /// Computes integer second-order IIR coefficients from the velocity cycle time and writes
        /// them, together with the Q factor and, for matching revisions, nVersion, into the
        /// filter's SoE parameter, then adds that parameter to soeDataList. Any exception is
        /// reported as information and swallowed, and sub-item writes made before it stay in place.
        /// </summary>
        private void SetFilterCoefficients(IDriveTree drvTree, List<ParaData> _parameters, int nChn, ControllerFilter filter, List<SoEData> soeDataList)
        {
            try
            {
                SoEData soeVelocityCycleTime = (SoEData)_parameters.FirstOrDefault(p => p.Index == SoE.GetIDNfromStr("P-0-0003"));
                if (soeVelocityCycleTime != null)
                {
                    // A null result means no cycle time could be read, and nothing is written.
                    double? dVelocityCycleTime_us = soeVelocityCycleTime.TryGetDoubleValueInUnit(nChn, WhichValue.SetValue, TcLogic.CurrentCulture); // us
                    if (dVelocityCycleTime_us.HasValue)
                    {
                        // The cycle time is truncated to whole microseconds and 62 is turned back
                        // into 62.5. A 62.5 us cycle gives 6.25e-5 s; a 125 us cycle gives 1.25e-4
                        // s.
                        int nVelocityCycleTime_us = (int)dVelocityCycleTime_us.Value;
                        double VelocityCycleTime_s = (nVelocityCycleTime_us == 62 ? 62.5 : nVelocityCycleTime_us) / 1e6;

                        // Coefficients are scaled by 2^30, which is 1073741824 and still fits in
                        // an int. The same Q is written to nQMathFactor so the scale and the
                        // coefficients agree.
                        int nQ = 30;//for order 2
                        IIRFilter2OrderCoefficientsSet coeffsOrder2 = filter.GetIRRFilter2OrderCoefficientsSet(VelocityCycleTime_s, (int)Math.Pow(2, nQ));

                        SoEData soe = (SoEData)GetParamterPerDMPropName(drvTree, _parameters, DriveManagerParaNames.Filter_n + filter.Id.ToString());
                        if (soe != null)
                        {
                            SoEDataItem subItem = soe.LookupSubItem("FilterCoefficient.nQMathFactor");
                            if (subItem != null)
                            {
                                subItem.SetDisplayValue(nChn, WhichValue.SetValue, nQ.ToString(TcLogic.CurrentCulture), TcLogic.CurrentCulture, false);
                            }

                            subItem = soe.LookupSubItem("FilterCoefficient.nA1");
                            if (subItem != null)
                            {
                                // Both a-coefficients are written with their sign inverted, while
                                // nB0 to nB2 are written as computed.
                                int order1_A1 = -coeffsOrder2.IntCoefficients.a1;//sign -
                                subItem.SetDisplayValue(nChn, WhichValue.SetValue, order1_A1.ToString(TcLogic.CurrentCulture), TcLogic.CurrentCulture, false);
                            }
                            subItem = soe.LookupSubItem("FilterCoefficient.nA2");
                            if (subItem != null)
                            {
                                int order2_A2 = -coeffsOrder2.IntCoefficients.a2;//sign -
                                subItem.SetDisplayValue(nChn, WhichValue.SetValue, order2_A2.ToString(TcLogic.CurrentCulture), TcLogic.CurrentCulture, false);
                            }
                            subItem = soe.LookupSubItem("FilterCoefficient.nB0");
                            if (subItem != null)
                            {
                                subItem.SetDisplayValue(nChn, WhichValue.SetValue, coeffsOrder2.IntCoefficients.b0.ToString(TcLogic.CurrentCulture), TcLogic.CurrentCulture, false);
                            }
                            subItem = soe.LookupSubItem("FilterCoefficient.nB1");
                            if (subItem != null)
                            {
                                subItem.SetDisplayValue(nChn, WhichValue.SetValue, coeffsOrder2.IntCoefficients.b1.ToString(TcLogic.CurrentCulture), TcLogic.CurrentCulture, false);
                            }
                            subItem = soe.LookupSubItem("FilterCoefficient.nB2");
                            if (subItem != null)
                            {
                                subItem.SetDisplayValue(nChn, WhichValue.SetValue, coeffsOrder2.IntCoefficients.b2.ToString(TcLogic.CurrentCulture), TcLogic.CurrentCulture, false);
                            }

                            // Uses the same revision pattern as TrySetFilterParameter to decide
                            // whether nVersion is set to 1.
                            string productRevision = IDriveTreeHelper.GetRootDMDrive(drvTree).ProductRevision;
                            if (!string.IsNullOrEmpty(productRevision)
                                && System.Text.RegularExpressions.Regex.IsMatch(productRevision, @"^AX5[1-2]\d\d-0{4}-021\d"))
                            {
                                SoEDataItem soedataEmbeddedVersion = soe.LookupSubItem(@"nVersion");
                                if (soedataEmbeddedVersion != null)
                                {
                                    soedataEmbeddedVersion.SetDisplayValue(nChn, WhichValue.SetValue, "1", TcLogic.CurrentCulture, false);
                                }
                            }

                            // Keeps soeDataList free of repeats when the same parameter is passed
                            // in again.
                            if (!soeDataList.Contains(soe))
                            {
                                soeDataList.Add(soe);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                WriteReport(ex.ToString(), ReportType.Information);
            }
        }

        /// <summary>
        /// Builds the IDN text for one filter in a parameter set from a property name made of
        /// driveManagerParaName followed by a filter digit. Only the single character right after
        /// the prefix is read; a missing or non-digit character leaves the id at 0. Example: with
        /// the digit '3' right after the prefix and nParaSet 1, the result is "P-1-0517". Digits 8
        /// and 9 match no branch and return null.
        /// </summary>
        private static string GetFilterRelatedIDNStr(string propName, string driveManagerParaName, int nParaSet)
        {
            string strIDN = null;

            int nFilterId = 0;
            int lenDmParaName = driveManagerParaName.Length;
            if (lenDmParaName < propName.Length)
            {
                int.TryParse(propName[lenDmParaName].ToString(), out nFilterId);
            }

            // Ids 0 to 3 map to 0513, 0515, 0516 and 0517, and ids 4 to 7 map to 0526 through
            // 0529; the parameter set number fills the middle field.
            if (nFilterId == 0)
            {
                strIDN = string.Format("P-{0}-0513", nParaSet);
            }
            else if (nFilterId == 1)
            {
                strIDN = string.Format("P-{0}-0515", nParaSet);
            }
            else if (nFilterId == 2)
            {
                strIDN = string.Format("P-{0}-0516", nParaSet);
            }
            else if (nFilterId == 3)
            {
                strIDN = string.Format("P-{0}-0517", nParaSet);
            }
            else if (nFilterId == 4)
            {
                strIDN = string.Format("P-{0}-0526", nParaSet);
            }
            else if (nFilterId == 5)
            {
                strIDN = string.Format("P-{0}-0527", nParaSet);
            }
            else if (nFilterId == 6)
            {
                strIDN = string.Format("P-{0}-0528", nParaSet);
            }
            else if (nFilterId == 7)
            {
                strIDN = string.Format("P-{0}-0529", nParaSet);
            }
            return strIDN;
        }

        #endregion

        /// <summary>
        /// AX5000 channels offer no safety information through this helper; the answer is false for
        /// any input.
        /// </summary>
        public bool IsSafetyInfoAvailable(IDriveTree drvTree, List<ParaData> _parameters)
        {
            return false;
        }

        #region position offset

        /// <summary>
        /// Writes a position offset for one feedback. For Encoder or Drive memory it is stored
        /// through a drive command; for Startuplist it is kept in P-0-0274 and the startup list.
        /// Returns the command or download result. Returns null when the node is not an inverter
        /// channel, a parameter or sub-item is absent, no write succeeded, the download was
        /// invalid, unlocking failed, or an exception was caught.
        /// </summary>
        public async System.Threading.Tasks.Task<VerifyResult> StorePositionOffset(IDriveTree drvTree, int feedbackId, PositionOffsetMemorySource memorySource,  long posOffVal, bool bStore)
        {
            try
            {
                if (drvTree is DMInverterChannelType)
                {
                    DMInverterChannelType dmChn = drvTree as DMInverterChannelType;
                    int nChn = dmChn.ChnId;
                    List<ParaData> _parameters = TcLogic.GetOfflineParameterlist();
                    // Encoder and Drive memory share one path: sub-items of P-0-0272 are set, that
                    // parameter is downloaded, then the command parameter P-0-0271 is executed.
                    if (memorySource == PositionOffsetMemorySource.Encoder || memorySource == PositionOffsetMemorySource.Drive)
                    {
                        SoEData soedataCommonPosOffCtrl = (SoEData)LookupSoEDataItem(_parameters, SoE.GetIDNfromStr("P-0-0272"));
                        SoEData soedataCmdSavePosOff = (SoEData)LookupSoEDataItem(_parameters, SoE.GetIDNfromStr("P-0-0271"));
                        // Both the control parameter and the command parameter must be in the
                        // list; otherwise the method returns null.
                        if (soedataCommonPosOffCtrl != null && soedataCmdSavePosOff != null)
                        {
                            // Counts sub-items whose SetDisplayValue returned true, not values
                            // that are non-zero. With a count of 0, nothing is sent to the drive.
                            int nValuesNotZero = 0;
                            SoEDataItem soedataFeedbackId = soedataCommonPosOffCtrl.LookupSubItem(@"nFbk");
                            SoEDataItem soedataEMemory = soedataCommonPosOffCtrl.LookupSubItem(@"eMemory");
                            SoEDataItem soedataEAction = soedataCommonPosOffCtrl.LookupSubItem(@"eAction");
                            SoEDataItem soedataNPosOffset = soedataCommonPosOffCtrl.LookupSubItem(@"nPosOffset");

                            if (soedataFeedbackId != null)
                            {
                                if (soedataFeedbackId.SetDisplayValue(nChn, WhichValue.SetValue, feedbackId.ToString(), TcLogic.CurrentCulture, true))
                                {
                                    nValuesNotZero++;
                                }
                            }
                            //eMemory
                            int valForMemory = 0;
                            // eMemory gets 0 for Encoder and 1 for Drive.
                            if (memorySource == PositionOffsetMemorySource.Drive)
                            {
                                valForMemory = 1;
                            }
                            if (soedataEMemory != null)
                            {
                                if (soedataEMemory.SetDisplayValue(nChn, WhichValue.SetValue, valForMemory.ToString(), TcLogic.CurrentCulture, true))
                                {
                                    nValuesNotZero++;
                                }
                            }
                            // eAction gets 0 when bStore is set and 1 otherwise.
                            int valueForAction = 1;
                            if (bStore)
                            {
                                valueForAction = 0;
                            }
                            if (soedataEAction != null)
                            {
                                if (soedataEAction.SetDisplayValue(nChn, WhichValue.SetValue, valueForAction.ToString(), TcLogic.CurrentCulture, true))
                                {
                                    nValuesNotZero++;
                                }
                            }
                            if (soedataNPosOffset != null)
                            {
                                if (soedataNPosOffset.SetDisplayValue(nChn, WhichValue.SetValue, posOffVal.ToString(), TcLogic.CurrentCulture, true))
                                {
                                    nValuesNotZero++;
                                }
                            }

                            if (nValuesNotZero > 0)
                            {
                                //write to drive silently
                                VerifyResult returnRes = await TcLogic.DownloadParameter(soedataCommonPosOffCtrl, nChn, false, false);
                                // The command runs only after the control values were downloaded
                                // successfully, so it acts on the values just written.
                                if (returnRes != null && returnRes.IsValid)
                                {
                                    bool bUnlock;
                                    // Commands protected at password level 2 need
                                    // UnlockPasswordLevel2 first. If unlocking fails, control
                                    // falls through and null is returned.
                                    if (soedataCmdSavePosOff.PwdProtectionLevel == 2)
                                    {
                                        bUnlock = await UnlockPasswordLevel2(nChn, _parameters);
                                    }
                                    else
                                    {
                                        bUnlock = true;
                                    }
                                    if (bUnlock)
                                    {
                                        returnRes = await ExecuteDriveCommand(soedataCmdSavePosOff, nChn, true);
                                        // The command's own result is returned as is, and it may
                                        // report IsValid false.
                                        return returnRes;
                                    }
                                }
                            }
                        }

                    }
                    else if (memorySource == PositionOffsetMemorySource.Startuplist)
                    {
                        // Startuplist memory keeps one offset per feedback in P-0-0274, under
                        // nPosOffsetFb1 for feedbackId 0 and nPosOffsetFb2 for feedbackId 1.
                        SoEData soedataSavablePosOffCtrl = (SoEData)LookupSoEDataItem(_parameters, SoE.GetIDNfromStr("P-0-0274"));
                        if (soedataSavablePosOffCtrl != null)
                        {
                            string subItemPath = string.Format("nPosOffsetFb{0}", (feedbackId + 1));
                            SoEDataItem soedataNPosOffset = soedataSavablePosOffCtrl.LookupSubItem(subItemPath);
                            if (soedataNPosOffset != null)
                            {
                                if (soedataNPosOffset.SetDisplayValue(nChn, WhichValue.SetValue, posOffVal.ToString(), TcLogic.CurrentCulture, true))
                                {
                                    // When storing, the parameter gets an init command so the
                                    // offset is sent at startup. Otherwise the init command is
                                    // removed only if the whole parameter is back at its default
                                    // bytes. It is kept if another feedback's offset still differs
                                    // from the default.
                                    if (bStore)
                                    {
                                        Tuple<EthernCATSlaveMailboxSoEInitCmd, Startuplist.EnsureInitCmdRet> initCmdRet = TcLogic.Startuplist.EnsureSoEInitCmd(nChn, soedataSavablePosOffCtrl, dmChn.IsChnDisabled);
                                        if (initCmdRet.Item2 == Startuplist.EnsureInitCmdRet.CreateNew || initCmdRet.Item2 == Startuplist.EnsureInitCmdRet.UpdateExisted)
                                        {
                                            TcLogic.SaveStartuplist();
                                        }
                                    }
                                    else
                                    {
                                        byte[] valueBytes = soedataSavablePosOffCtrl.GetStartuplistBinaryArrFromValue(nChn, WhichValue.SetValue);
                                        byte[] defaultBytes = soedataSavablePosOffCtrl.GetStartuplistBinaryArrFromValue(nChn, WhichValue.DefaultValue);
                                        if (valueBytes != null && defaultBytes != null && valueBytes.SequenceEqual(defaultBytes))
                                        {
                                            EthernCATSlaveMailboxSoEInitCmd removedInitCmd = TcLogic.Startuplist.RemoveSoEInitCmd(nChn, soedataSavablePosOffCtrl);
                                            if (removedInitCmd != null)
                                            {
                                                TcLogic.SaveStartuplist();
                                            }
                                        }
                                    }
                                    // The parameter is downloaded in both cases, so the drive
                                    // holds the value at once whatever happened to the startup
                                    // list.
                                    return await TcLogic.DownloadParameter(soedataSavablePosOffCtrl, nChn, false, false);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                WriteReport(ex.ToString(), ReportType.Information);
            }
            return null;
        }

        /// <summary>
        /// Reads the offset stored for one feedback in the given memory from the drive. It has no
        /// try/catch, so upload or lookup exceptions reach the caller. It returns 0 when a
        /// parameter or sub-item is absent, the entry is not valid, or the source is None, and this
        /// cannot be told apart from a stored offset of 0.
        /// </summary>
        public async System.Threading.Tasks.Task<long> GetStoredPositionOffset(IDriveTree drvTree, int feedbackId, PositionOffsetMemorySource memorySource)
        {
            if (drvTree is DMInverterChannelType)
            {
                DMInverterChannelType dmChn = drvTree as DMInverterChannelType;
                int nChn = dmChn.ChnId;
                List<ParaData> _parameters = TcLogic.GetOfflineParameterlist();

                if (memorySource == PositionOffsetMemorySource.Encoder || memorySource == PositionOffsetMemorySource.Drive)
                {
                    SoEData soedataSavedPosOff = (SoEData)LookupSoEDataItem(_parameters, SoE.GetIDNfromStr("P-0-0273"));
                    if (soedataSavedPosOff != null)
                    {
                        // The values below are read as ActValue, so the parameter is uploaded
                        // first to refresh it from the drive.
                        await TcLogic.UploadParameter(soedataSavedPosOff, nChn);

                        // Any feedbackId other than 0 selects the second feedback.
                        string subitemPathFeedbackId = (feedbackId == 0) ? @"stFbk1" : @"stFbk2";

                        SoEDataItem soedataSubItem_FeedbackId = soedataSavedPosOff.LookupSubItem(subitemPathFeedbackId);
                        if (soedataSubItem_FeedbackId != null)
                        {
                            string subitemPathMemorySrc = null;
                            if (memorySource == PositionOffsetMemorySource.Encoder)
                            {
                                subitemPathMemorySrc = @"stEncoder";
                            }
                            else if (memorySource == PositionOffsetMemorySource.Drive)
                            {
                                subitemPathMemorySrc = @"stDrive";
                            }
                            if (!string.IsNullOrEmpty(subitemPathMemorySrc))
                            {
                                // The structure is stFbk1 or stFbk2, then stEncoder or stDrive,
                                // then bValid and nPosOffset. Only direct children are matched, by
                                // Name.
                                SoEDataItem soedataSubItem_MemorySrc = (SoEDataItem)soedataSubItem_FeedbackId.Items.FirstOrDefault(i => i.Name == subitemPathMemorySrc);
                                if (soedataSubItem_MemorySrc != null)
                                {
                                    SoEDataItem soedataPart1 = (SoEDataItem)soedataSubItem_MemorySrc.Items.FirstOrDefault(i => i.Name == @"bValid");
                                    SoEDataItem soedataPart2 = (SoEDataItem)soedataSubItem_MemorySrc.Items.FirstOrDefault(i => i.Name == @"nPosOffset");
                                    if (soedataPart1 != null && soedataPart2 != null)
                                    {
                                        double? valueFirstPart = soedataPart1.TryGetDoubleValueInUnit(nChn, WhichValue.ActValue, TcLogic.CurrentCulture);
                                        // The offset is returned only when bValid reads 1; an
                                        // invalid entry yields 0.
                                        if (valueFirstPart.HasValue && (int)valueFirstPart.Value == 1)
                                        {
                                            double? valueSecondPart = soedataPart2.TryGetDoubleValueInUnit(nChn, WhichValue.ActValue, TcLogic.CurrentCulture);
                                            if (valueSecondPart.HasValue)
                                            {
                                                // The double passes through uint to int, so the
                                                // 32-bit pattern is read as signed: 4294967295 comes
                                                // back as -1 and is then widened to long.
                                                return (int)(uint)valueSecondPart.Value;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                else if (memorySource == PositionOffsetMemorySource.Startuplist)
                {
                    // Startuplist memory reads nPosOffsetFb1 or nPosOffsetFb2 of P-0-0274 after
                    // uploading it, and uses the same uint-to-int conversion.
                    SoEData soedataSavablePosOffCtrl = (SoEData)LookupSoEDataItem(_parameters, SoE.GetIDNfromStr("P-0-0274"));
                    if (soedataSavablePosOffCtrl != null)
                    {
                        await TcLogic.UploadParameter(soedataSavablePosOffCtrl, nChn);

                        string subItemPath = string.Format("nPosOffsetFb{0}", (feedbackId + 1));
                        SoEDataItem soedataNPosOffset = soedataSavablePosOffCtrl.LookupSubItem(subItemPath);
                        if (soedataNPosOffset != null)
                        {
                            double? value = soedataNPosOffset.TryGetDoubleValueInUnit(nChn, WhichValue.ActValue, TcLogic.CurrentCulture);
                            if (value.HasValue)
                            {
                                return (int)(uint)value.Value;
                            }
                        }
                    }
                }
            }
            return 0;
        }

        /// <summary>
        /// Reports which memory the offline set value of P-0-0275 selects for one feedback, without
        /// contacting the drive. Codes 1, 2 and 4 map to Encoder, Drive and Startuplist. Any other
        /// code, including 0, leaves None and returns false, as does an absent parameter or an
        /// exception.
        /// </summary>
        public bool GetConfiguredPositionOffset(IDriveTree drvTree, int feedbackId, out PositionOffsetMemorySource configuredMemorySource)
        {
            // The out value is set before anything can fail, so a false return always comes with
            // None.
            configuredMemorySource = PositionOffsetMemorySource.None;
            try
            {
                if (drvTree is DMInverterChannelType)
                {
                    int nChn = (drvTree as DMInverterChannelType).ChnId;
                    List<ParaData> _parameters = TcLogic.GetOfflineParameterlist();
                    SoEData soedataEnabledPosOffCtrl = (SoEData)LookupSoEDataItem(_parameters, SoE.GetIDNfromStr("P-0-0275"));
                    if (soedataEnabledPosOffCtrl != null)
                    {
                        string subItentPathFeedback = (feedbackId == 0) ? @"eFbk1" : @"eFbk2";
                        SoEDataItem soedataSubItem_FeedbackId = soedataEnabledPosOffCtrl.LookupSubItem(subItentPathFeedback);
                        if (soedataSubItem_FeedbackId != null)
                        {
                            double? value = soedataSubItem_FeedbackId.TryGetDoubleValueInUnit(nChn, WhichValue.SetValue, TcLogic.CurrentCulture);
                            if (value.HasValue)
                            {
                                int nvalue = (int)value.Value;
                                if (nvalue == 1)
                                {
                                    configuredMemorySource = PositionOffsetMemorySource.Encoder;
                                }
                                else if (nvalue == 2)
                                {
                                    configuredMemorySource = PositionOffsetMemorySource.Drive;
                                }
                                else if (nvalue == 4)
                                {
                                    configuredMemorySource = PositionOffsetMemorySource.Startuplist;
                                }
                                return configuredMemorySource != PositionOffsetMemorySource.None;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                WriteReport(ex.ToString(), ReportType.Information);
            }

            return false;
        }

        /// <summary>
        /// Selects the memory for one feedback in P-0-0275, makes the change part of the startup
        /// list, and downloads it. Returns true only when the download result is valid. None, an
        /// absent parameter or sub-item, a rejected write, or an exception give false.
        /// </summary>
        public async System.Threading.Tasks.Task<bool> EnableStoredPositionOffset(IDriveTree drvTree, int feedbackId, PositionOffsetMemorySource memorySource)
        {
            try
            {
                if (memorySource != PositionOffsetMemorySource.None && drvTree is DMInverterChannelType)
                {
                    DMInverterChannelType dmChn = drvTree as DMInverterChannelType;
                    int nChn = dmChn.ChnId;
                    List<ParaData> _parameters = TcLogic.GetOfflineParameterlist();
                    SoEData soedataEnabledPosOffCtrl = (SoEData)LookupSoEDataItem(_parameters, SoE.GetIDNfromStr("P-0-0275"));
                    if (soedataEnabledPosOffCtrl != null)
                    {
                        string subItentPathFeedback = (feedbackId == 0) ? @"eFbk1" : @"eFbk2";
                        SoEDataItem soedataSubItem_FeedbackId = soedataEnabledPosOffCtrl.LookupSubItem(subItentPathFeedback);
                        if (soedataSubItem_FeedbackId != null)
                        {
                            // Inverse of the mapping in GetConfiguredPositionOffset: Encoder 1,
                            // Drive 2, Startuplist 4.
                            int i_value_MemorySource = 0;
                            if (memorySource == PositionOffsetMemorySource.Encoder)
                            {
                                i_value_MemorySource = 1;
                            }
                            else if (memorySource == PositionOffsetMemorySource.Drive)
                            {
                                i_value_MemorySource = 2;
                            }
                            else if (memorySource == PositionOffsetMemorySource.Startuplist)
                            {
                                i_value_MemorySource = 4;
                            }
                            if (i_value_MemorySource > 0)
                            {
                                if (soedataSubItem_FeedbackId.SetDisplayValue(nChn, WhichValue.SetValue, i_value_MemorySource.ToString(), TcLogic.CurrentCulture, true))
                                {
                                    Tuple<EthernCATSlaveMailboxSoEInitCmd, Startuplist.EnsureInitCmdRet> initCmdRet = TcLogic.Startuplist.EnsureSoEInitCmd(nChn, soedataEnabledPosOffCtrl, dmChn.IsChnDisabled);
                                    if (initCmdRet.Item2 == Startuplist.EnsureInitCmdRet.CreateNew || initCmdRet.Item2 == Startuplist.EnsureInitCmdRet.UpdateExisted)
                                    {
                                        TcLogic.SaveStartuplist();
                                    }
                                    // The startup list is saved before the download, so it keeps
                                    // the new selection even when the download result is invalid.
                                    VerifyResult vretDownload = await TcLogic.DownloadParameter(soedataEnabledPosOffCtrl, nChn, false, false);
                                    return (vretDownload != null && vretDownload.IsValid);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                WriteReport(ex.ToString(), ReportType.Information);
            }
            return false;
        }

        /// <summary>
        /// Sets the memory selection of one feedback in P-0-0275 to 0, updates the startup list,
        /// downloads the parameter, and returns whether the download was valid.
        /// </summary>
        public async System.Threading.Tasks.Task<bool> DisableStoredPositionOffset(IDriveTree drvTree, int feedbackId)
        {
            try
            {
                if (drvTree is DMInverterChannelType)
                {
                    DMInverterChannelType dmChn = drvTree as DMInverterChannelType;
                    int nChn = dmChn.ChnId;
                    List<ParaData> _parameters = TcLogic.GetOfflineParameterlist();
                    SoEData soedataEnabledPosOffCtrl = (SoEData)LookupSoEDataItem(_parameters, SoE.GetIDNfromStr("P-0-0275"));
                    if (soedataEnabledPosOffCtrl != null)
                    {
                        string subItentPathFeedback = (feedbackId == 0) ? @"eFbk1" : @"eFbk2";
                        SoEDataItem soedataSubItem_FeedbackId = soedataEnabledPosOffCtrl.LookupSubItem(subItentPathFeedback);
                        if (soedataSubItem_FeedbackId != null)
                        {
                            int value_MemorySource = 0;
                            if (soedataSubItem_FeedbackId.SetDisplayValue(nChn, WhichValue.SetValue, value_MemorySource.ToString(), TcLogic.CurrentCulture, true))
                            {
                                // If the whole parameter now equals its default bytes, the init
                                // command is dropped. If another sub-item, such as the other
                                // feedback's selection, still differs, the init command is updated
                                // instead so it carries the 0 for this feedback.
                                byte[] valueBytes = soedataEnabledPosOffCtrl.GetStartuplistBinaryArrFromValue(nChn, WhichValue.SetValue);
                                byte[] defaultBytes = soedataEnabledPosOffCtrl.GetStartuplistBinaryArrFromValue(nChn, WhichValue.DefaultValue);
                                if (valueBytes != null && defaultBytes != null && valueBytes.SequenceEqual(defaultBytes))
                                {
                                    EthernCATSlaveMailboxSoEInitCmd removedInitCmd = TcLogic.Startuplist.RemoveSoEInitCmd(nChn, soedataEnabledPosOffCtrl);
                                    if (removedInitCmd != null)
                                    {
                                        TcLogic.SaveStartuplist();
                                    }
                                }
                                else
                                {
                                    Tuple <EthernCATSlaveMailboxSoEInitCmd, Startuplist.EnsureInitCmdRet > initCmdRet = TcLogic.Startuplist.EnsureSoEInitCmd(nChn, soedataEnabledPosOffCtrl, dmChn.IsChnDisabled);
                                    if (initCmdRet.Item2 == Startuplist.EnsureInitCmdRet.CreateNew || initCmdRet.Item2 == Startuplist.EnsureInitCmdRet.UpdateExisted)
                                    {
                                        TcLogic.SaveStartuplist();
                                    }
                                }
                                VerifyResult vretDownload = await TcLogic.DownloadParameter(soedataEnabledPosOffCtrl, nChn, false, false);
                                return (vretDownload != null && vretDownload.IsValid);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                WriteReport(ex.ToString(), ReportType.Information);
            }
            return false;
        }

        /// <summary>
        /// Asks the drive whether the position offset for one feedback is active by uploading
        /// S-0-0403 and reading Bit1 or Bit2. Only when that bit reads 1 are the memory source and
        /// offset fetched through GetOnlinePositionOffset. Otherwise, or after an exception, the
        /// result is (None, 0).
        /// </summary>
        public async System.Threading.Tasks.Task<Tuple<PositionOffsetMemorySource, long>> GetEnabledPositionOffset(IDriveTree drvTree, int feedbackId)
        {
            PositionOffsetMemorySource enabledMemorySource = PositionOffsetMemorySource.None;
            long enabledPosOff = 0;

            try
            {
                if (drvTree is DMInverterChannelType)
                {
                    DMInverterChannelType dmChn = drvTree as DMInverterChannelType;
                    int nChn = dmChn.ChnId;
                    List<ParaData> _parameters = TcLogic.GetOfflineParameterlist();

                    SoEData soedataPosOffState = (SoEData)LookupSoEDataItem(_parameters, SoE.GetIDNfromStr("S-0-0403"));
                    if (soedataPosOffState != null)
                    {
                        await TcLogic.UploadParameter(soedataPosOffState, nChn);
                        string subItentPathState = (feedbackId == 0) ? @"Bit1" : @"Bit2";
                        SoEDataItem soedataSubItem_State = soedataPosOffState.LookupSubItem(subItentPathState);
                        if (soedataSubItem_State != null)
                        {
                            double? value1 = soedataSubItem_State.TryGetDoubleValueInUnit(nChn, WhichValue.ActValue, TcLogic.CurrentCulture);
                            if (value1.HasValue && (int)value1.Value == 1)
                            {
                                // The offline list fetched here is passed on, so the online lookup
                                // searches the same list.
                                return await GetOnlinePositionOffset(drvTree, _parameters, feedbackId);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                WriteReport(ex.ToString(), ReportType.Information);
            }
            return new Tuple<PositionOffsetMemorySource, long>(enabledMemorySource, enabledPosOff);            
        }

        /// <summary>
        /// Uploads P-0-0275, reads the actual selection for the feedback, and returns it together
        /// with the offset read back by GetStoredPositionOffset for that source.
        /// </summary>
        private async System.Threading.Tasks.Task<Tuple<PositionOffsetMemorySource, long>> GetOnlinePositionOffset(IDriveTree drvTree, List<ParaData> _parameters, int feedbackId)
        {
            PositionOffsetMemorySource enabledMemorySource = PositionOffsetMemorySource.None;
            long enabledPosOff = 0;
            if (drvTree is DMInverterChannelType)
            {
                DMInverterChannelType dmChn = drvTree as DMInverterChannelType;
                int nChn = dmChn.ChnId;
                SoEData soedataPosOffCtrl = (SoEData)LookupSoEDataItem(_parameters, SoE.GetIDNfromStr("P-0-0275"));
                if (soedataPosOffCtrl != null)
                {
                    await TcLogic.UploadParameter(soedataPosOffCtrl, nChn);

                    string subItentPathFeedback = (feedbackId == 0) ? @"eFbk1" : @"eFbk2";
                    SoEDataItem soedataSubItem_FeedbackId = soedataPosOffCtrl.LookupSubItem(subItentPathFeedback);
                    if (soedataSubItem_FeedbackId != null)
                    {
                        double? value = soedataSubItem_FeedbackId.TryGetDoubleValueInUnit(nChn, WhichValue.ActValue, TcLogic.CurrentCulture);
                        if (value.HasValue)
                        {
                            int nvalue = (int)value.Value;
                            // The raw code is cast straight to the enum, without the 1/2/4
                            // translation used in GetConfiguredPositionOffset. Both the source
                            // returned and the branch taken in GetStoredPositionOffset therefore
                            // depend on the enum's numeric values, and a value matching none of
                            // its branches yields offset 0.
                            enabledMemorySource = (PositionOffsetMemorySource)nvalue;
                            enabledPosOff = await GetStoredPositionOffset(drvTree, feedbackId, (PositionOffsetMemorySource)nvalue);
                        }
                    }
                }
            }
            return new Tuple<PositionOffsetMemorySource, long>(enabledMemorySource, enabledPosOff);
        }

        #endregion position offset

        #region mode of operation

        /// <summary>
        /// Returns the SoE parameters with indices 32 to 35 found in the given list, in index
        /// order, each paired with true. Indices not present are left out, so the list holds zero
        /// to four entries. Every entry the search inspects is cast to SoEData, so the list must
        /// hold only SoEData. Null is returned for nodes that are not inverter channels.
        /// </summary>
        public List<Tuple<ParaData, bool>> GetOperationModeParameters(IDriveTree drvTree, List<ParaData> _parameters)
        {
            if (drvTree is DMInverterChannelType)
            {
                const int soe_id_first_operation_mode = 32;
                const int soe_id_last_operation_mode = 35;

                List<Tuple<ParaData, bool>> operationModeParas = new List<Tuple<ParaData, bool>>();
                for (int soeId = soe_id_first_operation_mode; soeId <= soe_id_last_operation_mode; soeId++)
                {
                    ParaData paraTmp = _parameters.FirstOrDefault(p => ((SoEData)p).Index == soeId);
                    if (paraTmp != null)
                    {
                        operationModeParas.Add(new Tuple<ParaData, bool>(paraTmp, true));
                    }
                }

                return operationModeParas;
            }
            return null;
        }

        /// <summary>
        /// Applies an operation-mode parameter: records it in the startup list when it really
        /// exists and adjusts process data. When the channel is linked to an NC axis, it also
        /// relinks that axis with the encoder position source and sets the NC following-error mode.
        /// Returns true when at least one step reported a change; isNcParaSet reports the
        /// following-error write on its own.
        /// </summary>
        public bool SetOperationModeParameter(IDriveTree drvTree, ParaData operationModePara, bool isParaReallyExisted, out bool isNcParaSet)
        {
            int cntSettingApplied = 0;
            isNcParaSet = false;
            if (drvTree is DMInverterChannelType)
            {
                DMInverterChannelType dmChn = drvTree as DMInverterChannelType;
                if (operationModePara != null && operationModePara is SoEData)
                {
                    // Only a parameter that really exists gets an init command, and the startup
                    // list is saved at once when that command was created or updated.
                    if (isParaReallyExisted)
                    {
                        Tuple<EthernCATSlaveMailboxSoEInitCmd, Startuplist.EnsureInitCmdRet> soeInitCmdResult = TcLogic.Startuplist.EnsureSoEInitCmd(dmChn.ChnId, (SoEData)operationModePara, dmChn.IsChnDisabled);
                        if (soeInitCmdResult.Item2 == Startuplist.EnsureInitCmdRet.CreateNew || soeInitCmdResult.Item2 == Startuplist.EnsureInitCmdRet.UpdateExisted)
                        {
                            TcLogic.SaveStartuplist();
                            ++cntSettingApplied;
                        }
                    }

                    // ModifyProcessDataDueToOperationMode returns a count of applied changes for
                    // the channel's SelectedModifyOptPDOsMode, which is added to the total.
                    cntSettingApplied += ModifyProcessDataDueToOperationMode(dmChn, dmChn.SelectedModifyOptPDOsMode);

                    // should set mode of operation in NC variable directly
                    TcLinkType tcLink = dmChn.TcLink;
                    if (tcLink != null)
                    {
                        string ioLinkPath = tcLink.IoItemPathName;
                        string ncLinkPath = tcLink.NcItemPathName?.Value;
                        // The NC steps need both link paths and an NC configuration; without them,
                        // only the startup list and process data changes count.
                        if (!string.IsNullOrEmpty(ioLinkPath) && !string.IsNullOrEmpty(ncLinkPath) && TcLogic.NcCncMcConfig != null)
                        {
                            const int soe_id_mode_of_op = 32;
                            SoEData soeDataModeOfOpDisp = operationModePara as SoEData;
                            // The NC encoder source is derived from the parameter with index 32.
                            // When another mode parameter was passed, index 32 is taken from the
                            // offline list instead, and a null list or absent entry skips the NC
                            // steps.
                            if (operationModePara.Index != soe_id_mode_of_op)
                            {
                                List<ParaData> parameters = TcLogic.GetOfflineParameterlist();
                                soeDataModeOfOpDisp = (SoEData)parameters?.FirstOrDefault(p => p.Index == soe_id_mode_of_op);
                            }
                            if (soeDataModeOfOpDisp != null)
                            {
                                NcEncPosSrc_Sercos ncEncPosSrcSetValue = GetNcEncPositionSourceSetValue(dmChn.ChnId, soeDataModeOfOpDisp);
                                // Process entries are ensured before relinking unless the source
                                // is Feedback2, and again once the axis node is found. With a
                                // non-Feedback2 source, EnsureProcessEntriesWithNcVarLinks
                                // therefore runs twice.
                                if (ncEncPosSrcSetValue != NcEncPosSrc_Sercos.Feedback2)
                                {
                                    //If encoder source has been changed from 'feedback 2' to others, make sure the entries of FB2 didn't existed.
                                    cntSettingApplied += EnsureProcessEntriesWithNcVarLinks(dmChn, soeDataModeOfOpDisp);
                                }
                                // The encoder source is passed to the relink as its integer value,
                                // together with the channel id and protocol type.
                                TcLogic.NcCncMcConfig.RelinkNcCncMcAxis(ioLinkPath
                                    , dmChn.ChnId
                                    , TcLogic.ProtocalType
                                    , (int)ncEncPosSrcSetValue);

                                TcSmTreeItem ncCncMcAxNode = TcLogic.NcCncMcConfig.GetLinkedNcCncMcAxis(ioLinkPath, dmChn.ChnId)?.SmTreeItem;
                                if (ncCncMcAxNode != null)
                                {
                                    // The following-error mode is derived from the parameter
                                    // actually passed, not from the index 32 parameter used for
                                    // the encoder source.
                                    NcDriveFollowingErrorMode fMode = GetNcDriveFollowingErrorMode(drvTree, operationModePara);
                                    // isNcParaSet takes the NC write result directly and is not
                                    // added to the count.
                                    isNcParaSet = TcLogic.SetNcDriveFollowingErrorMode(ncCncMcAxNode, fMode);
                                    cntSettingApplied += EnsureProcessEntriesWithNcVarLinks(dmChn, soeDataModeOfOpDisp);
                                }
                            }
                        }
                    }
                }
            }
            return (cntSettingApplied > 0);
        }

        #endregion mode of operation
    }
}
#pragma warning restore 1591
