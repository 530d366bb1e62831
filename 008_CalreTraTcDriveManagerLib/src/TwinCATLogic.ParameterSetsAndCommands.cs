/*
 * Drive-level logic that identifies a slave's EtherCAT mailbox protocol, fills and sorts the
 * working parameter list, applies startup init commands to parameter values, and queries or runs
 * drive commands. CoE and SoE devices take separate paths, chosen by ProtocalType and by the
 * concrete TcDriveHelper type (AX5000TcHelper, AX8000TcHelper or a CoE helper). The CoE and SoE
 * data-generation helpers are created lazily on first use and then reused. finalParalist is shared
 * state: it is rebuilt from baseParalist plus slot-dependent CoE parameters and is also passed to
 * the display-unit updates. Error codes combine a device part and an ADS part, which
 * GetAdsAndDevErrMessage splits into readable text.
 */
using Privalix.TcDriveCommon;
using CalreTra.TcBaseData;
using CalreTra.TcDriveBase;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using TwinCAT.Ads;

namespace CalreTra.TcDriveManagerLib
{
    /// <summary>
    /// TwinCAT device logic for each drive
    /// </summary>
    public partial class TwinCATLogic : DMReportable, IDisposable
    {
        #region member variables
        /// <summary>
        /// Picks the protocol from the slave's mailbox description, returning Unknown without
        /// reporting if any link from treeItem to Mailbox is null. CoE is checked before SoE.
        /// Within CoE, a DS402 channel profile wins. An MDP5001 profile is then narrowed by a
        /// channel's AddInfo: Drv gives MDP742, STM gives MDP703, POW gives MDPZero, and anything
        /// else falls back to DS402. CoE without ChannelInfo also stays DS402.
        /// </summary>
        internal static EcProtocolType TryGetProtocolType(TreeItem treeItem, ITcDriveReporter reporter)
        {
            EcProtocolType retProtocolType = EcProtocolType.Unknown;
            if (treeItem != null
                && treeItem.EtherCAT != null
                && treeItem.EtherCAT.Slave != null
                && treeItem.EtherCAT.Slave.Mailbox != null
                )
            {
                if (treeItem.EtherCAT.Slave.Mailbox.Protocols.Contains("CoE"))
                {
                    //go further with CoE:
                    retProtocolType = EcProtocolType.CoE_DS402;
                    //next check if MDP5001, MDP703:
                    if (treeItem.EtherCAT.Slave.Mailbox.CoE != null
                        && treeItem.EtherCAT.Slave.Mailbox.CoE.Profile != null
                        && treeItem.EtherCAT.Slave.Mailbox.CoE.Profile.ChannelInfo != null
                        )
                    {
                        if (treeItem.EtherCAT.Slave.Mailbox.CoE.Profile.ChannelInfo.FirstOrDefault(c => c.ProfileNo == TcEcProtocalBase.Drive_Profile_DS402) != null)
                        {
                            retProtocolType = EcProtocolType.CoE_DS402;
                        }
                        else if (treeItem.EtherCAT.Slave.Mailbox.CoE.Profile.ChannelInfo.FirstOrDefault(c => c.ProfileNo == TcEcProtocalBase.Drive_Profile_MDP5001) != null)
                        {
                            if (treeItem.EtherCAT.Slave.Mailbox.CoE.Profile.ChannelInfo.FirstOrDefault(c => c.AddInfo == TcEcProtocalBase.MDP5001_ChannelProfileNr_Drv) != null)
                            {
                                retProtocolType = EcProtocolType.CoE_MDP742;
                            }
                            else if (treeItem.EtherCAT.Slave.Mailbox.CoE.Profile.ChannelInfo.FirstOrDefault(c => c.AddInfo == TcEcProtocalBase.MDP5001_ChannelProfileNr_STM) != null)
                            {
                                retProtocolType = EcProtocolType.CoE_MDP703;
                            }else if (treeItem.EtherCAT.Slave.Mailbox.CoE.Profile.ChannelInfo.FirstOrDefault(c => c.AddInfo == TcEcProtocalBase.MDP5001_ChannelProfileNr_POW) != null)
                            {
                                retProtocolType = EcProtocolType.CoE_MDPZero;
                            }
                            else
                            {
                                retProtocolType = EcProtocolType.CoE_DS402;
                            }
                        }
                    }
                }
                else if (treeItem.EtherCAT.Slave.Mailbox.Protocols.Contains("SoE"))
                {
                    //go further with SoE:
                    retProtocolType = EcProtocolType.SoE;
                }
                // This is only reached with a non-null mailbox, so the error names a mailbox that
                // lists neither CoE nor SoE.
                if (retProtocolType == EcProtocolType.Unknown)
                {
                    string errMsg = String.Format("Please check the IoItem '{0}' in system manager if it is corrupt, its protocol type can not be specified. ", treeItem.ItemName);
                    if (reporter != null)
                    {
                        reporter.OutputError(errMsg);
                    }
                }
            }
            return retProtocolType;
        }

        /// <summary>
        /// Check if dictionary scaling is available.
        /// </summary>
        public bool IsDicScalingAvailble
        {
            // Requires a ready parameter manager. Any exception, such as an empty Profile making
            // FirstOrDefault return null, counts as unavailable instead of propagating.
            get
            {
                if (paraManager != null && paraManager.IsReady) //EtherCAT
                {
                    try
                    {
                        return paraManager.EtherCatDevice.Profile.FirstOrDefault().ScalingTable != null;
                    }
                    catch (Exception)
                    {

                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Get and Set the value for flag, which indicates if scaling factor for physical parameter unit specified in ESI CoE object dictionary should be considered or not in the final displayed parameter unit
        /// </summary>
        public bool UseDicScaling
        {
            // Reads true only when scaling data exists and the CoE helper has it switched on.
            // Setting it without both is silently ignored, so a later read can still return false.
            get
            {
                return IsDicScalingAvailble && coedataGenHelper != null && coedataGenHelper.ShouldConsiderScaling;
            }
            set
            {
                if (IsDicScalingAvailble && coedataGenHelper != null)
                {
                    coedataGenHelper.ShouldConsiderScaling = value;
                }

            }
        }
        #endregion

        /// <summary>
        /// Only SoE drives have parameter sets here. The SoE helper is created on first call and
        /// kept for later calls. Other protocols, or a missing parameter manager, give null rather
        /// than an empty list.
        /// </summary>
        public List<int> GetParameterSets()
        {
            if (ProtocalType == EcProtocolType.SoE)
            {
                if (paraManager != null)
                {
                    if (soedataGenHelper == null)
                    {
                        soedataGenHelper = new SoEDataGenHelper(paraManager, Reporter);
                    }
                    return soedataGenHelper.GetParameterSets();
                }
            }
            return null;
        }

        /// <summary>
        /// Only AX5000 helpers support parameter-set switching; every other helper reports false.
        /// </summary>
        public bool GetIfParameterSetParameterWorks(IDriveTree drvTree, List<ParaData> _parameters, ParaData paraData)
        {
            return TcDriveHelper is AX5000TcHelper ? ((AX5000TcHelper)TcDriveHelper).GetIfParameterSetParameterWorks(drvTree, _parameters, paraData) : false;
        }

        /// <summary>
        /// No-op unless the helper is an AX5000TcHelper.
        /// </summary>
        public void SetIfParameterSetParameterWorks(IDriveTree drvTree, ParaData paraData, bool shouldWork)
        {
            if (TcDriveHelper is AX5000TcHelper)
            {
                ((AX5000TcHelper)TcDriveHelper).SetIfParameterSetParameterWorks(drvTree, paraData, shouldWork);
            }
        }

        /// <summary>
        /// Recomputes display units after values change. The range test relies on all CoE protocol
        /// values lying between CoE_DS402 and SoE in the enum order.
        /// </summary>
        private void UpdateDisplayUnits(List<ParaData> paralist)
        {
            if (ProtocalType >= EcProtocolType.CoE_DS402 && ProtocalType < EcProtocolType.SoE) //EtherCAT
            {
                if (this.coe != null)
                {
                    // List parameters are updated item by item, while scalar CoE data and
                    // standalone items are updated directly. Every call also receives
                    // finalParalist and the current culture.
                    foreach (var p in paralist)
                    {
                        if (p is CoEData)
                        {
                            CoEData data = (CoEData)p;
                            if (data.IsList)
                            {
                                foreach (var item in data.Items)
                                {
                                    coedataGenHelper.UpdateDisplayUnits((CoEDataItem)item, finalParalist, currentCulture);
                                }
                            }
                            else
                            {
                                coedataGenHelper.UpdateDisplayUnits(data, finalParalist, currentCulture);
                            }
                        }
                        else if (p is CoEDataItem)
                        {
                            CoEDataItem item = (CoEDataItem)(p as CoEDataItem);
                            coedataGenHelper.UpdateDisplayUnits((CoEDataItem)item, finalParalist, currentCulture);
                        }
                    }
                }
            }
            else if (ProtocalType == EcProtocolType.SoE)
            {
                // Defaults to one channel when the drive tree gives no channel list, so
                // single-axis data is still processed.
                int nChnCount = 1;
                if (RootTcDMDrive != null && RootTcDMDrive.Inverter != null && RootTcDMDrive.Inverter.Channels != null)
                {
                    nChnCount = RootTcDMDrive.Inverter.Channels.Count;
                }
                // The explicit casts keep a missing entry as null, which both Adjust methods treat
                // as nothing to do. The feature flag is found by converting the textual IDN to its
                // numeric index.
                SoEData soeDataS100 = (SoEData)paralist.FirstOrDefault(p => p.Index == 100);
                SoEData soeDataS348 = (SoEData)paralist.FirstOrDefault(p => p.Index == 348);
                int nIndexP10 = SoE.GetIDNfromStr("P-0-0010");
                SoEData soeDataFeatureFlag = (SoEData)paralist.FirstOrDefault(p => p.Index == nIndexP10);
                // Each channel is adjusted separately, and always from the set value, not the
                // actual value.
                for (int nChn = 0; nChn < nChnCount; ++nChn)
                {
                    AdjustS100UnitDueToFeatureFlag(nChn, soeDataS100, soeDataFeatureFlag, WhichValue.SetValue);
                    AdjustS348DueToFeatureFlag(nChn, soeDataS348, soeDataFeatureFlag, WhichValue.SetValue);
                }
            }
        }

        /// <summary>
        /// Bit15 of the feature-flag parameter selects the S-0-0100 unit per channel. The value is
        /// truncated to int, so 1.0 picks the Nm/N variant and any other readable value picks the A
        /// variant. ActValue writes the actual-value unit slot and every other WhichValue writes
        /// the set-value slot. An unreadable bit leaves the unit unchanged.
        /// </summary>
        private void AdjustS100UnitDueToFeatureFlag(int nChn, SoEData soeDataS100, SoEData soeDataFeatureFlag, WhichValue whichValue)
        {
            double? val = null;
            if (soeDataFeatureFlag != null && soeDataS100 != null)
            {
                var soeDataItem = soeDataFeatureFlag.LookupSubItem("Bit15");
                if (soeDataItem != null)
                {
                    val = soeDataItem.TryGetDoubleValueInUnit(nChn, whichValue, currentCulture);
                    if (val.HasValue)
                    {
                        if ((int)val.Value == 1)
                        {
                            if (whichValue == WhichValue.ActValue)
                            {
                                soeDataS100.SetChnUnitAct(nChn, AX5000TcHelper.S100Unit_Nmper_RadperS_or_Nper_mpers);
                            }
                            else
                            {
                                soeDataS100.SetChnUnit(nChn, AX5000TcHelper.S100Unit_Nmper_RadperS_or_Nper_mpers);
                            }
                        }
                        else
                        {
                            if (whichValue == WhichValue.ActValue)
                            {
                                soeDataS100.SetChnUnitAct(nChn, AX5000TcHelper.S100Unit_Aper_RadperS);
                            }
                            else
                            {
                                soeDataS100.SetChnUnit(nChn, AX5000TcHelper.S100Unit_Aper_RadperS);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Bit16 switches S-0-0348 per channel: a value of 1 shows "%" with 1 decimal place, and
        /// any other readable value restores the unit from the description file with 4 decimal
        /// places. As with S-0-0100, ActValue selects the actual-value slots.
        /// </summary>
        private void AdjustS348DueToFeatureFlag(int nChn, SoEData soeDataS348, SoEData soeDataFeatureFlag, WhichValue whichValue)
        {
            double? val = null;
            if (soeDataFeatureFlag != null && soeDataS348 != null)
            {
                var soeDataItem = soeDataFeatureFlag.LookupSubItem("Bit16");
                if (soeDataItem != null)
                {
                    val = soeDataItem.TryGetDoubleValueInUnit(nChn, whichValue, currentCulture);
                    if (val.HasValue)
                    {
                        if ((int)val.Value == 1)
                        {
                            if (whichValue == WhichValue.ActValue)
                            {
                                soeDataS348.SetChnUnitAct(nChn, "%");
                                soeDataS348.SetChnDecimalPlacesAct(nChn, 1);
                            }
                            else
                            {
                                soeDataS348.SetChnUnit(nChn, "%");
                                soeDataS348.SetChnDecimalPlaces(nChn, 1);
                            }
                        }
                        else
                        {
                            if (whichValue == WhichValue.ActValue)
                            {
                                soeDataS348.SetChnUnitAct(nChn, soeDataS348.UnitInFile);
                                soeDataS348.SetChnDecimalPlacesAct(nChn, 4);
                            }
                            else
                            {
                                soeDataS348.SetChnUnit(nChn, soeDataS348.UnitInFile);
                                soeDataS348.SetChnDecimalPlaces(nChn, 4);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Applies one CoE startup command to the matching parameter. The index string is parsed as
        /// hex or decimal before comparison. Every list entry is cast to CoEData, so a non-CoE
        /// entry throws here and is reported through the catch.
        /// </summary>
        private void SetParaValueWithInitCmd(List<ParaData> _parameters, EthernCATSlaveMailboxCoEInitCmd coeInitCmd, WhichValue whichvalue)
        {
            try
            {
                CoEData coedata = (CoEData)_parameters.FirstOrDefault(p => ((CoEData)p).Index == Extra.ParseHexDecStringToInt(coeInitCmd.Index));
                if (coedata != null)
                {
                    // Scalar objects take the whole data block. List objects take it only for
                    // sub-index 0, and only when the command explicitly sets complete access. Any
                    // other sub-index writes just the matching item, and unknown sub-indices are
                    // ignored.
                    if (!coedata.IsList)
                    {
                        coedata.SetValueFromStartuplistBinaryArr(whichvalue, coeInitCmd.Data.Value, currentCulture);
                    }
                    else if (Extra.ParseHexDecStringToInt(coeInitCmd.SubIndex) == 0)
                    {
                        if (coeInitCmd.CompleteAccessSpecified && coeInitCmd.CompleteAccess)//download of CA bit supported only if Complete Access = 1b
                        {
                            coedata.SetValueFromStartuplistBinaryArr(whichvalue, coeInitCmd.Data.Value, currentCulture);
                        }
                    }
                    else
                    {
                        CoEDataItem coedataItem = (CoEDataItem)coedata.Items.FirstOrDefault(p => ((CoEDataItem)p).SubIndex.HasValue && ((CoEDataItem)p).SubIndex.Value == Extra.ParseHexDecStringToInt(coeInitCmd.SubIndex));
                        if (coedataItem != null)
                        {
                            coedataItem.SetValueFromBinaryArr(whichvalue, coeInitCmd.Data.Value);
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                // Builds a compact index for the report: for example, Index "0x1C12" with SubIndex
                // "1" gives "0x1C1201". No channel is passed, so the report omits the inverter
                // channel.
                string paraIndexStr = null;
                if (coeInitCmd != null && !string.IsNullOrEmpty(coeInitCmd.Index))
                {
                    paraIndexStr = String.Format("0x{0:X4}", Extra.ParseHexDecStringToInt(coeInitCmd.Index));
                    if (!String.IsNullOrEmpty(coeInitCmd.SubIndex))
                    {
                        paraIndexStr += String.Format("{0:X2}", Extra.ParseHexDecStringToInt(coeInitCmd.SubIndex));
                    }
                }
                WriteParaErrReport(paraIndexStr, null, exp);
            }
        }

        /// <summary>
        /// Matches the SoE parameter by IDN and writes the value for the command's DriveNo, which
        /// acts as the channel. On failure, the IDN is formatted as text and DriveNo is reported as
        /// the channel.
        /// </summary>
        private void SetParaValueWithInitCmd(List<ParaData> _parameters, EthernCATSlaveMailboxSoEInitCmd soeInitCmd, WhichValue whichvalue)
        {
            try
            {
                SoEData soedata = (SoEData)_parameters.FirstOrDefault(p => ((SoEData)p).Index == soeInitCmd.IDN);
                if (soedata != null)
                {
                    soedata.SetValueFromStartuplistBinaryArr(soeInitCmd.DriveNo, whichvalue, soeInitCmd.Data, currentCulture);
                }
            }
            catch (Exception exp)
            {
                var paraIndexStr = soeInitCmd == null ? null : SoE.GetIDNstr((ushort)soeInitCmd.IDN);
                WriteParaErrReport(paraIndexStr, soeInitCmd == null ? 0 : soeInitCmd.DriveNo, exp);
            }
        }

        /// <summary>
        /// Without an index, only the exception itself is reported. Otherwise the message reads
        /// "Source for Index at ChannelText: Message", or drops the channel part when nChn is null.
        /// </summary>
        private void WriteParaErrReport(string paraIndex, int? nChn, Exception exp)
        {
            if (String.IsNullOrEmpty(paraIndex))
            {
                WriteReport(exp);
            }
            else
            {
                string paraInvChnStr = null;
                if (nChn.HasValue)
                {
                    paraInvChnStr = string.Format("{0} for {1} at {2}: {3}", exp.Source, paraIndex, DriveLogic.GetInvChnText(nChn.Value), exp.Message);
                }
                else
                {
                    paraInvChnStr = string.Format("{0} for {1}: {2}", exp.Source, paraIndex, exp.Message);
                }
                WriteReport(paraInvChnStr, ReportType.Error);
            }
        }

        /// <summary>
        /// Stateless variant for callers that have already resolved the parameter and sub-item. It
        /// follows the same scalar, complete-access and sub-item rules as the instance method.
        /// Exceptions are swallowed without any report, so a failure simply leaves the values
        /// unchanged.
        /// </summary>
        public static void SetParaValueWithInitCmd(CoEData coeData, CoEDataItem coeDataItem, EthernCATSlaveMailboxCoEInitCmd coeInitCmd, WhichValue whichvalue, CultureInfo currentCulture)
        {
            try
            {
                if (coeData != null)
                {
                    if (!coeData.IsList)
                    {
                        coeData.SetValueFromStartuplistBinaryArr(whichvalue, coeInitCmd.Data.Value, currentCulture);
                    }
                    else if (Extra.ParseHexDecStringToInt(coeInitCmd.SubIndex) == 0)
                    {
                        if (coeInitCmd.CompleteAccessSpecified && coeInitCmd.CompleteAccess)//download of CA bit supported only if Complete Access = 1b
                        {
                            coeData.SetValueFromStartuplistBinaryArr(whichvalue, coeInitCmd.Data.Value, currentCulture);
                        }
                    }
                    else if (coeDataItem != null)
                    {
                        coeDataItem.SetValueFromBinaryArr(whichvalue, coeInitCmd.Data.Value);
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Both conditions are needed: RootTcDMDrive status is only consulted once TwinCAT is
        /// started.
        /// </summary>
        public bool IsOnline()
        {
            return IsTargetTwinCATStarted() && RootTcDMDrive.Status.IsDriveOnline;
        }

        /// <summary>
        /// Polls a command's status parameter. nErr starts from the current system ADS error and
        /// becomes ERR_DRIVEMANAGER_OFFLINE when TwinCAT is not started, which the message text
        /// later renders as "offline". Progress is -1 unless a CoE status reports it. With bUpdate
        /// false, cached actual values are read and nErr is set to 0 for whichever path applies.
        /// </summary>
        public async Task<DriveCommandStatus> GetCommandStatus(DMCommandModel dmCmd, int? nChn, bool bUpdate = true)
        {
            var cmdStatusEnum = DriveCommandStatusEnum.Unknown;
            var nProcessInPercentage = -1;

            long nErr = curTcSysAdsError;
            if (!IsTargetTwinCATStarted())
            {
                nErr = ERR_DRIVEMANAGER_OFFLINE;
            }
            if (!IsTargetTwinCATStarted() || !RootTcDMDrive.Status.IsDriveOnline)
            {
                cmdStatusEnum = DriveCommandStatusEnum.Unknown;
            }
            else
            {
                ParaData para = dmCmd.CommandStatusPara;
                if (para != null)
                {
                    // The SoE path needs a channel. The value is read even if the upload returned
                    // an error, so a stale cached value may be interpreted.
                    if (soe != null && para is SoEData && nChn.HasValue)
                    {
                        nErr = bUpdate ? await UploadParameter(para, nChn, false) : 0;
                        var soeData = para as SoEData;
                        {
                            var nVal = soeData.TryGetDoubleValueInUnit(nChn.Value, WhichValue.ActValue, CurrentCulture);
                            if (nVal.HasValue)
                            {
                                // For index 170, any readable value counts as completed. For other
                                // commands, 0 means completed, 3 means executing, and any other
                                // value stays Unknown.
                                if (soeData.Index == 170)
                                {
                                    cmdStatusEnum = DriveCommandStatusEnum.IsCompleted;
                                }
                                else
                                {
                                    var soeCmdStat = (int)nVal.Value;
                                    if (soeCmdStat == 0)
                                    {
                                        cmdStatusEnum = DriveCommandStatusEnum.IsCompleted;
                                    }
                                    else if (soeCmdStat == 3)
                                    {
                                        cmdStatusEnum = DriveCommandStatusEnum.IsExecuting;
                                    }
                                }
                            }
                        }
                    }

                    // The CoE status item is uploaded without a channel and is interpreted only
                    // when the upload succeeded.
                    if (para is CoEDataItem && TcDriveHelper is CoETcDriveHelperBase)
                    {
                        nErr = bUpdate ? await UploadParameter(para, null, false) : 0;
                        if (nErr == 0)
                        {
                            var nVal = (para as CoEDataItem).TryGetDoubleValueInUnit(WhichValue.ActValue, CurrentCulture, true);
                            if (nVal.HasValue)
                            {
                                byte nStatus = Convert.ToByte(nVal);
                                if (nStatus == CoE.CoeCmdStatus_CmdIsExecuting)
                                {
                                    cmdStatusEnum = DriveCommandStatusEnum.IsExecuting;
                                }
                                else if (nStatus >= CoE.CoeCmdStatus_CmdIsExecutingProcessBeginn && nStatus <= CoE.CoeCmdStatus_CmdIsExecutingProcessEnd)
                                {
                                    cmdStatusEnum = DriveCommandStatusEnum.IsExecuting;
                                    // Within the progress range, the percentage is the status
                                    // minus 100: for example, a status byte of 150 inside that
                                    // range reports 50.
                                    nProcessInPercentage = nStatus - 100;
                                }
                                else if (nStatus >= CoE.CoeCmdStatus_CmdCompletedNoErrorNoRespData && nStatus <= CoE.CoeCmdStatus_CmdCompletedErrorRespDataAvailable)
                                {
                                    cmdStatusEnum = DriveCommandStatusEnum.IsCompleted;
                                }
                            }
                        }
                    }
                }
            }
            return new DriveCommandStatus()
            {
                StatusEnum = cmdStatusEnum,
                nErr = nErr,
                Message = GetAdsAndDevErrMessage(nErr),
                ProcessInPercentage = nProcessInPercentage,
            };
        }

        /// <summary>
        /// Reads the SoE command state from the drive. Device-wide parameters are always queried at
        /// channel 0 whatever channel was asked for. Returns null when offline or when the command
        /// or SoE access is missing, and also after reporting an exception.
        /// </summary>
        internal async Task<SercosStatusInfo> GetSoECommandState(int nchn, SoEData soeDataCmd)
        {
            if (IsTargetTwinCATStarted() && RootTcDMDrive.Status.IsDriveOnline)
            {
                try
                {
                    if (soeDataCmd != null && soe != null)
                    {
                        if (soeDataCmd.IsDeviceParameter)
                        {
                            nchn = 0;
                        }
                        return await soe.ReadStateInfo(nchn, soeDataCmd.Index);
                    }
                }
                catch (Exception exp)
                {
                    string errPara = String.Format("Get SoE command {0} ({1}) status info results in error '{2}'. ", soeDataCmd.IDN, soeDataCmd.GetDisplayPath(currentCulture), exp.Message);
                    WriteReport(errPara, ReportType.Error);
                }
            }
            return null;
        }

        /// <summary>
        /// Password checks exist only for AX5000 helpers, and a null channel means channel 0. Other
        /// helpers return null, which callers must distinguish from a real state.
        /// </summary>
        public async Task<PasswordProtectedStateAndLevel> CheckPasswordProtectedAndLevel(List<ParaData> _parameters, ParaData paraDataCmd, int? channelNr)
        {
            if (TcDriveHelper != null && TcDriveHelper is AX5000TcHelper)
            {
                return await ((AX5000TcHelper)TcDriveHelper).CheckPasswordProtectedAndLevel(channelNr.HasValue ? channelNr.Value : 0, _parameters, paraDataCmd);
            }
            return null;
        }

        /// <summary>
        /// The short-circuit skips the await entirely for non-AX5000 helpers, giving false.
        /// </summary>
        public async Task<bool> WritePassword(List<ParaData> _parameters, string password, int? channelNr)
        {
            return TcDriveHelper != null && TcDriveHelper is AX5000TcHelper && await ((AX5000TcHelper)TcDriveHelper).WritePassword(channelNr.HasValue ? channelNr.Value : 0, _parameters, password);
        }

        /// <summary>
        /// AX5000 receives only the command parameter, while AX8000 receives the whole command
        /// model. Any other helper, or none, yields null.
        /// </summary>
        public async Task<VerifyResult> ExecuteDriveCommand(DMCommandModel dmCommand, int? channelNr, bool bStartOrStopCommand)
        {
            if (TcDriveHelper != null)
            {
                if (TcDriveHelper is AX5000TcHelper)
                {
                    return await ((AX5000TcHelper)TcDriveHelper).ExecuteDriveCommand(dmCommand.CommandPara, channelNr, bStartOrStopCommand);
                }
                else if (TcDriveHelper is AX8000TcHelper)
                {
                    return await ((AX8000TcHelper)TcDriveHelper).ExecuteDriveCommand(dmCommand, channelNr, bStartOrStopCommand);
                }
            }
            return null;
        }

        /// <summary>
        /// Returns an empty string for 0. Otherwise the upper 16 bits are a device error and the
        /// lower 16 bits an ADS error, each printed only if non-zero: for example, 0x00020006
        /// produces a device line for 0x2 and an ADS line for 0x6.
        /// </summary>
        public string GetAdsAndDevErrMessage(long nErr)
        {
            StringBuilder strBuilder = new StringBuilder();
            if (nErr != 0)
            {
                if (nErr == ERR_DRIVEMANAGER_OFFLINE)
                {
                    strBuilder.AppendLine("offline");
                }
                else
                {
                    long nSoEDevErr = (nErr & 0xffff0000) >> 16;
                    if (nSoEDevErr != 0)
                    {
                        strBuilder.AppendLine(GetSoEDeviceErrMessage(nSoEDevErr));
                    }

                    long nADSErr = nErr & 0x0000ffff;
                    if (nADSErr != 0)
                    {
                        // The enum name is appended when parsing succeeds; otherwise only the hex
                        // code is shown.
                        if (Enum.TryParse<AdsErrorCode>(nADSErr.ToString(), true, out AdsErrorCode adsErrCode))
                        {
                            strBuilder.AppendLine(String.Format("Ads error: 0x{0:X} {1}", nADSErr, adsErrCode.ToString()));
                        }
                        else
                        {
                            strBuilder.AppendLine(String.Format("Ads error: 0x{0:X}", nADSErr));
                        }
                        //for AX8000 Axis/Slots not ready   Axis/Slot Parameterization cannot be performed, due the Axis or Slot are not ready for parameterization. Another Station may process the parameterization over CoE, or the TwinCAT System is not in config mode ! 
                        if (nADSErr == 1795 && rootTcDMDrive != null && !string.IsNullOrEmpty(rootTcDMDrive.ProductRevision))
                        {
                            // The extra hint is added only when the product revision matches one
                            // of the three drive-family patterns.
                            if (Regex.IsMatch(rootTcDMDrive.ProductRevision, DriveLogic.AX8xxx) || Regex.IsMatch(rootTcDMDrive.ProductRevision, DriveLogic.AMP8xxx) || Regex.IsMatch(rootTcDMDrive.ProductRevision, DriveLogic.MD8xxx))
                            {
                                strBuilder.AppendLine("The slots configuration might not be ready in device. It could be solved after you activate the TwinCAT System configuration.");
                            }
                        }
                    }
                }
            }
            return strBuilder.ToString();
        }

        /// <summary>
        /// Device texts come only from the AX5000 diagnostic table, matched by parsing each TextId
        /// as hex or decimal. The text is localised by the current culture's LCID. Unknown codes,
        /// or other helpers, fall back to the bare hex code.
        /// </summary>
        private string GetSoEDeviceErrMessage(long sercosErr)
        {
            if (TcDriveHelper is AX5000TcHelper && AX5000TcHelper.SoEDiagMessages != null)
            {
                var soeDev = AX5000TcHelper.SoEDiagMessages.FirstOrDefault(d => Extra.ParseHexDecStringToInt(d.TextId) == sercosErr);
                if (soeDev != null)
                {
                    return String.Format("Device error: 0x{0:X} {1}", sercosErr, Extra.GetCultureName(soeDev.MessageText, CurrentCulture.LCID));
                }
            }
            return String.Format("Device error: 0x{0:X}", sercosErr);
        }
        #region private functions
        /// <summary>
        /// Reuses the existing list instance (Clear rather than new), so holders of the reference
        /// see the rebuilt contents. The base list is refilled, optionally reset, and copied in
        /// first.
        /// </summary>
        internal void InitResetFinalParalist(bool resetBaseParaList)
        {
            if (finalParalist == null)
            {
                finalParalist = new List<ParaData>();
            }
            finalParalist.Clear();
            _FillBaseParalist(resetBaseParaList);
            finalParalist.AddRange(baseParalist);
            try
            {
                if (paraManager != null && paraManager.IsReady) //EtherCAT
                {
                    // The bracketing log lines are written only on a full reset, so plain
                    // refreshes stay quiet.
                    if (resetBaseParaList == true)
                        WriteReport(String.Format("------ get parameters from {0} for device {1}, which are determined by the current slots configuration ------", paraManager.DeviceDescriptionFilePath, paraManager.GetProductRevString()), ReportType.Information);
                    if (ProtocalType >= EcProtocolType.CoE_DS402 && ProtocalType < EcProtocolType.SoE) //EtherCAT
                    {
                        // The CoE helper is created once and then reused. Slot-dependent
                        // parameters are appended only when a slots manager exists.
                        if (coedataGenHelper == null)
                            coedataGenHelper = new CoEDataGenHelper(paraManager, Reporter);
                        if (SlotsManager != null)
                            coedataGenHelper.FillParameterList(SlotsManager, ref finalParalist, currentCulture);

                        // Sorting by Index casts every entry to CoEData, so the base list must
                        // hold only CoE data for CoE drives.
                        finalParalist.Sort((dataA, dataB) => { return ((CoEData)dataA).Index.CompareTo(((CoEData)dataB).Index); });
                    }
                    if (resetBaseParaList == true)
                        WriteReport("------ end of getting parameters determined by the current slots configuration ------", ReportType.Information);
                }

            }
            catch (Exception exp)
            {
                // An exception is reported and leaves finalParalist with whatever had been added
                // before it.
                WriteReport(exp);
            }
        }

        #endregion
    }
}
