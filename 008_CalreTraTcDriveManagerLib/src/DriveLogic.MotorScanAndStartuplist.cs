using Privalix.TcDriveCommon;
using CalreTra.TcBaseData;
using CalreTra.TcDriveBase;
using CalreTra.TcDriveManagerLib.Culture;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Threading.Tasks;
using System.Threading;
using System.Text;
using System.Diagnostics;
using System.ComponentModel;
using Privalix.TcDriveCommon.Unit;
using TwinCAT.Ads;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using CalreTra.TcDriveBase.Models;

namespace CalreTra.TcDriveManagerLib
{
    public partial class DriveLogic : DMReportable, IDisposable
    {
        /// <summary>
        /// Gets the warning information after a linear motor has been configured
        /// </summary>
        /// <param name="drvChannel"></param>
        /// <param name="dmMotorType"></param>
        /// <returns></returns>
        public string GetWarningAfterMotorConfigured(DMInverterChannelType drvChannel, DMMotorType dmMotorType)
        {
            // Warns only for linear motors. Without an NC item path it gives a generic limit hint;
            // with one it names the path and adds soft limits from the catalogue data when
            // present.
            StringBuilder warningInfo = new StringBuilder();
            try
            {
                if (drvChannel != null && dmMotorType != null
                    && dmMotorType.DatabaseType?.ConstructType == ConstrTypeType.SyncLin)
                {
                    if (drvChannel.TcLink == null || string.IsNullOrEmpty(drvChannel.TcLink?.NcItemPathName?.Value))
                    {
                        warningInfo.Append(Strings.Please_ensure_the_hardsoft_lim);
                    }
                    else if (drvChannel.TcLink != null)
                    {
                        if (!string.IsNullOrEmpty(drvChannel.TcLink.NcItemPathName?.Value))
                        {
                            warningInfo.AppendLine(String.Format(Strings.Please_configure_the_following, drvChannel.TcLink.NcItemPathName));
                            warningInfo.AppendLine(Strings.Encoder_reference_system_shoul);
                            warningInfo.Append(Strings.Encoder_position_offset_should);

                            if (dmMotorType.SynchronAcMotorDatabase != null)
                            {
                                if (dmMotorType.SynchronAcMotorDatabase.MinPosLin != null)
                                {
                                    warningInfo.AppendLine();
                                    // Limits are formatted with the invariant culture in SI units,
                                    // so the text always uses '.' as the decimal separator.
                                    warningInfo.AppendFormat(Strings.Soft_minimum_limit_monitoring_,
                                        dmMotorType.SynchronAcMotorDatabase.MinPosLin.ValueInSI.ToString(System.Globalization.CultureInfo.InvariantCulture));
                                }
                                if (dmMotorType.SynchronAcMotorDatabase.MaxPosLin != null)
                                {
                                    warningInfo.AppendLine();
                                    warningInfo.AppendFormat(Strings.Soft_maximum_limit_monitoring_,
                                        dmMotorType.SynchronAcMotorDatabase.MaxPosLin.ValueInSI.ToString(System.Globalization.CultureInfo.InvariantCulture));
                                }
                            }
                        }
                    }
                }
            }
            catch { }

            string result = warningInfo.ToString();
            if (!String.IsNullOrEmpty(result))
            {
                WriteReport(result, ReportType.Warning, GetReportSrc(drvChannel), false);
            }
            return result;
        }

        /// <summary>
        /// Gets the information about the total configured channel current be too high 
        /// </summary>
        /// <param name="tcLogic"></param>
        /// <param name="dMDrive"></param>
        /// <returns></returns>
        public string GetConfiguredChannelCurrentWarningInfo(TwinCATLogic tcLogic, TcDMDrive dMDrive)
        {
            try
            {
                // Returns null when no channel currents are configured or anything throws.
                // Otherwise it returns a string, empty when both sums are within the rating.
                if (tcLogic.HasConfiguredChannelCurrents(dMDrive))
                {
                    MainSupplyType mainSupplyType = MainSupplyType.NONE;
                    MDDouble mainSupplyVoltage = new MDDouble(0, new VoltageUnit());
                    double tempValue = 0;
                    // The true flag and the ref outputs fill the supply type and voltage that
                    // select the device rating used below.
                    GetPowerSupplySettings(dMDrive, ref tempValue, ref mainSupplyType, true);
                    mainSupplyVoltage.ValueInSI = tempValue;

                    List<ParaData> paraList = tcLogic.GetOfflineParameterlist();
                    StringBuilder result = new StringBuilder();

                    // The first pass (n = 0) checks rated currents and the second (n = 1) checks
                    // peak currents, each against its own device limit.
                    for (int n = 0; n < 2; n++)
                    {
                        CurrentSettingType curType = CurrentSettingType.In;
                        if (n == 1)
                        {
                            curType = CurrentSettingType.Ipeak;
                        }

                        double totalChannelCurrent = 0;
                        foreach (var drvChannel in dMDrive.Inverter.Channels)
                        {
                            MDDouble chCurrent = tcLogic.GetConfiguredPeakOrRatedChannelCurrent(drvChannel, paraList, curType, 0);
                            // Channels without a configured current add nothing to the sum.
                            if (chCurrent != null)
                            {
                                totalChannelCurrent += chCurrent.ValueInSI;
                            }
                        }

                        MDDouble drvMaxCurrent = tcLogic.GetDatabaseDeviceCurrent(dMDrive, curType, mainSupplyType, mainSupplyVoltage);
                        // A missing device rating counts as 0, so any positive channel sum raises
                        // the warning.
                        double drvMaxCurrentValue = drvMaxCurrent != null ? drvMaxCurrent.ValueInSI : 0;

                        if (totalChannelCurrent > drvMaxCurrentValue)
                        {
                            if (curType == CurrentSettingType.In)
                            {
                                if (result.Length > 0)
                                {
                                    result.AppendLine();
                                }
                                result.AppendLine(String.Format(Strings.The_sum_of_the_configured_chan, totalChannelCurrent.ToString(tcLogic.CurrentCulture),
                                    drvMaxCurrentValue.ToString(tcLogic.CurrentCulture)));
                            }
                            else
                            {
                                if (result.Length > 0)
                                {
                                    result.AppendLine();
                                }
                                result.AppendLine(String.Format(Strings.The_sum_of_the_configured_chan_1, totalChannelCurrent.ToString(tcLogic.CurrentCulture),
                                    drvMaxCurrentValue.ToString(tcLogic.CurrentCulture)));
                            }

                        }
                    }

                    return result.ToString();
                }
            }
            catch
            { }
            return null;
        }

        public string GetDuplicatOrderCodes(DataBaseType dbType)
        {
            string retVal = null;
            // The text is cached per database type once it is non-empty. Later calls return the
            // cached text even if the pool changes, but they still write the report again.
            if (duplicateMessageDic.ContainsKey(dbType))
            {
                retVal = duplicateMessageDic[dbType];
            }
            else
            {
                IReadOnlyDictionary<String, List<System.IO.FileInfo>> duplicates = null;
                if (dbType == DataBaseType.MotorDataBase && MotorPool.Instance.DuplicateOrderCodes != null)
                {
                    duplicates = MotorPool.Instance.DuplicateOrderCodes;
                }
                else if (dbType == DataBaseType.FeedbackDataBase && FeedbacksPool.Instance.DuplicateOrderCodes != null)
                {
                    duplicates = FeedbacksPool.Instance.DuplicateOrderCodes;
                }
                else if (dbType == DataBaseType.DriveDataBase && DrivePool.Instance.DuplicateOrderCodes != null)
                {
                    duplicates = DrivePool.Instance.DuplicateOrderCodes;
                }
                else if (dbType == DataBaseType.BrakeResistorDataBase && BrakeResistancePool.Instance.DuplicateOrderCodes != null)
                {
                    duplicates = BrakeResistancePool.Instance.DuplicateOrderCodes;
                }

                // A type with no duplicates is not cached, so its pool is checked again on the
                // next call.
                if (duplicates != null && duplicates.Count > 0)
                {
                    StringBuilder dupInfo = new StringBuilder();
                    foreach (var item in duplicates)
                    {
                        if (dupInfo.Length > 0)
                        {
                            dupInfo.AppendLine();
                        }
                        dupInfo.Append("'" + item.Key + "'");
                        dupInfo.Append(" in ");
                        foreach (var fileInfo in item.Value)
                        {
                            // Each order code is listed with every file holding it, for example
                            // "'X' in 'a.xml'; 'b.xml'; ".
                            dupInfo.Append("'" + fileInfo.FullName + "'" + "; ");
                        }
                    }
                    retVal = dupInfo.ToString();

                    if (!String.IsNullOrEmpty(retVal))
                    {
                        duplicateMessageDic.Add(dbType, retVal);
                    }
                }
            }

            if (!String.IsNullOrEmpty(retVal))
            {
                WriteReport(Strings.The_following_duplicate_order_ + "\r\n" + retVal, ReportType.Warning, dbType.ToString(), false);
            }
            return retVal;
        }


        /// <summary>
        /// Adjust Startuplist
        /// </summary>
        /// <param name="drvTree">TcDMDrive or DMInverterChannelType object</param>
        /// <param name="startupXml">AdjustStartuplist xml</param>
        /// <returns></returns>
        internal Int64 AdjustStartuplist(IDriveTree drvTree, string startupXml)
        {
            // DMNotReady is returned when the tree, the TwinCAT logic, the start-up list or a
            // non-empty parameter list is missing. It is also returned for helpers that are
            // neither AX5000 nor CoE.
            Int64 retVal = (Int64)DMErrorCode.DMNotReady;
            try
            {
                if (drvTree != null)
                {
                    TwinCATLogic tcLogic = GetTwinCATLogic(drvTree);
                    if (tcLogic != null)
                    {
                        Startuplist startuplist = tcLogic.Startuplist;
                        List<ParaData> paraList = tcLogic.GetOfflineParameterlist();
                        if (startuplist != null && paraList != null && paraList.Count > 0)
                        {
                            List<DMStartupListItem> dMStartuplistItemList = GetDMStartuplistItemList(startupXml);
                            if (dMStartuplistItemList != null && dMStartuplistItemList.Count > 0)
                            {
                                if (tcLogic.TcDriveHelper is AX5000TcHelper)
                                {
                                    retVal = (tcLogic.TcDriveHelper as AX5000TcHelper).AdjustStartuplistWithDMStartuplistItems
                                        (drvTree, startuplist, paraList, dMStartuplistItemList);
                                }
                                else if (tcLogic.TcDriveHelper is CoETcDriveHelperBase)
                                {
                                    retVal = (tcLogic.TcDriveHelper as CoETcDriveHelperBase).AdjustStartuplistWithDMStartuplistItems(
                                        startuplist, paraList, dMStartuplistItemList);
                                }
                            }
                            else
                            {
                                // Unparsable XML also lands here, because the parser returns null
                                // on any exception.
                                retVal = (Int64)DMErrorCode.DM_StartuplistXmlIsNotValid;
                            }
                        }

                        // Listeners are notified only after the helper reports success.
                        if (retVal == (Int64)DMErrorCode.NoError)
                        {
                            tcLogic.NotifyContentChanged();
                        }
                    }

                }
            }
            catch { }
            return retVal;
        }

        /// <summary>
        /// Reads items under AdjustStartuplist/Parameter. SoE elements win: when any exist, CoE
        /// elements are ignored. Returns null for a wrong root, no items, or any parse error.
        /// </summary>
        private List<DMStartupListItem> GetDMStartuplistItemList(string startupXml)
        {
            try
            {
                XDocument root = XDocument.Parse(startupXml);
                if (root.Root.Name == "AdjustStartuplist")
                {
                    var parameters = root.Root.Elements("Parameter");
                    if (parameters != null)
                    {
                        var soeEles = parameters.Elements("SoE");
                        if (soeEles != null && soeEles.Count() > 0)
                        {
                            List<DMStartupListItem> retVal = new List<DMStartupListItem>();
                            foreach (var item in soeEles)
                            {
                                SoEDMStartupListItem softItem = new SoEDMStartupListItem(item);

                                retVal.Add(softItem);
                            }
                            return retVal;
                        }

                        var coeEles = parameters.Elements("CoE");
                        if (coeEles != null && coeEles.Count() > 0)
                        {
                            List<DMStartupListItem> retVal = new List<DMStartupListItem>();
                            foreach (var item in coeEles)
                            {
                                CoEDMStartupListItem coeitem = new CoEDMStartupListItem(item);
                                retVal.Add(coeitem);
                            }
                            return retVal;
                        }
                    }
                }
            }
            catch
            { }
            return null;
        }

        /// <summary>
        /// Add PDO entries
        /// </summary>
        /// <param name="drvTree"></param>
        /// <param name="pdoEntriesXml"></param>
        /// <returns></returns>
        internal Int64 AddPdoEntries(IDriveTree drvTree, String pdoEntriesXml)
        {
            DMErrorCode retCode = DMErrorCode.DMNotReady;
            try
            {
                if (drvTree != null)
                {
                    TwinCATLogic tcLogic = GetTwinCATLogic(drvTree);
                    if (tcLogic != null)
                    {
                        // retCode is passed by reference so the parser can report a specific
                        // reason, such as IDN entries on a non-SoE drive, before returning null.
                        List<Tuple<int, int>> IdnTuples = GetDMPdoIndexSubIndexList(pdoEntriesXml, tcLogic.ProtocalType, ref retCode);
                        if (IdnTuples != null)
                        {
                            retCode = tcLogic.AddPdoEntries(drvTree, IdnTuples, true);
                        }
                        else
                        {
                            // This overwrites the specific code set by the parser, so a null
                            // result is always reported as invalid XML.
                            retCode = DMErrorCode.DM_AddPdoEntriesXmlIsNotValid;
                        }
                    }
                }
            }
            catch { }
            // The error code is cast to int, so values outside the int range would be truncated.
            return (int)retCode;
        }

        /// <summary>
        /// Returns (index, subindex) pairs. An IDN attribute is accepted only on SoE and gives
        /// subindex 0. Otherwise hex or decimal Index and SubIndex attributes are read.
        /// </summary>
        private List<Tuple<int, int>> GetDMPdoIndexSubIndexList(string pdoEntriesXml, EcProtocolType protocolType, ref DMErrorCode returnCode)
        {
            try
            {
                XDocument root = XDocument.Parse(pdoEntriesXml);
                if (root.Root.Name == "AddPdoEntries")
                {
                    var entries = root.Root.Elements("Entry");
                    if (entries != null)
                    {
                        List<Tuple<int, int>> IdnTuples = new List<Tuple<int, int>>();
                        foreach (var item in entries)
                        {
                            int index = 0;
                            int subIndex = 0;
                            var IDN = item.Attribute("IDN");
                            if (IDN != null)
                            {
                                if (protocolType == EcProtocolType.SoE)
                                {
                                    index = SoE.GetIDNfromStr(IDN.Value);
                                }
                                else
                                {
                                    returnCode = DMErrorCode.DM_AddPdoEntriesIsNotSoE;
                                    return null;
                                }
                            }
                            else
                            {
                                var Index = item.Attribute("Index");
                                if (Index != null)
                                {
                                    index = Extra.ParseHexDecStringToInt(Index.Value);
                                }

                                var SubIndex = item.Attribute("SubIndex");
                                if (SubIndex != null)
                                {
                                    subIndex = Extra.ParseHexDecStringToInt(SubIndex.Value);
                                }
                            }

                            // Entries with index 0 or without an index are skipped rather than
                            // failing, so an XML whose entries all lack indexes yields an empty
                            // list.
                            if (index > 0)
                            {
                                IdnTuples.Add(new Tuple<int, int>(index, subIndex));
                            }
                        }

                        return IdnTuples;
                    }
                }
                else
                {
                    // A wrong root name sets the invalid-XML code and returns null.
                    returnCode = DMErrorCode.DM_AddPdoEntriesXmlIsNotValid;
                }
            }
            catch { }
            return null;
        }



        /// <summary>
        /// Gives a channel with no blocks its block list. AX5xxx order codes get 8 components when
        /// the product revision matches the AX51xx/AX52xx "-0000-02xx" pattern and 1 otherwise; all
        /// other drives get 1. Channels that already have blocks, and null arguments, are left
        /// untouched.
        /// </summary>
        private static void EnsureInitBlocks(DMInverterChannelType drvChannel, TcDMDrive drvDrive)
        {
            if (drvChannel == null || drvDrive == null)
            {
                return;
            }
            else if (drvChannel.Block == null || drvChannel.Block.Count == 0)
            {
                // Regex.IsMatch throws on a null OrderCode, and the caller receives that
                // exception.
                if (System.Text.RegularExpressions.Regex.IsMatch(drvDrive.OrderCode, AX5xxx))
                {
                    int componentCount = !String.IsNullOrEmpty(drvDrive.ProductRevision) &&
                        System.Text.RegularExpressions.Regex.IsMatch(drvDrive.ProductRevision, @"^AX5[1-2]\d\d-0{4}-02\d\d") ? 8 : 1;
                    drvChannel.InitBlocks(componentCount);
                }
                else
                {
                    drvChannel.InitBlocks(1);
                }
            }
        }


        /// <summary>
        /// Gets or sets the default move mode
        /// </summary>
        [DefaultValue(MoveStyle.Linear)]
        public static MoveStyle DefaultLoadMoveStyle { get; set; } = MoveStyle.Linear;

        /// <summary>
        /// Gets or sets the default feed constant unit for translatory loads
        /// </summary>
        public static LoadFeedConstantValueUnit DefaultTranslatoryFeedConstantValueUnit
        {
            get { return defaultTranslatoryFeedConstantValueUnit; }
            set { defaultTranslatoryFeedConstantValueUnit = value; }
        }

        /// <summary>
        /// Gets or sets the default feed constant unit for rotatory loads
        /// </summary>
        public static LoadFeedConstantValueUnit DefaultRotatoryFeedConstantValueUnit
        {
            get { return defaultRotatoryFeedConstantValueUnit; }
            set { defaultRotatoryFeedConstantValueUnit = value; }
        }

        /// <summary>
        /// 1. Scan and suggest motor default configuration
        /// 2. If bSaveNcSettings == true, SaveNcSettings when config changed.
        /// 3. If bSetPowerSupplyTrack == true, set smart power supply tracking ON at DCS drive.
        /// </summary>
        async public Task<Int64> TryScanAndSetMotorDefault(DMInverterChannelType drvChannel, bool bSaveNcSettings, bool bSetPowerSupplyTrack = true)
        {
#if !DM_OTHER_VERSION
            // The scan of another version (device default configuration, DCS tracking) is kept
            // below; this version scans and selects the motor in ScanMotor4Safety.
            return await ScanMotor4Safety(drvChannel, bSaveNcSettings, bSetPowerSupplyTrack);
#else
            // -1 is returned when the channel, its parent drive or its TwinCAT logic is missing.
            Int64 retVal = -1;
            if (drvChannel != null)
            {
                TcDMDrive drvData = drvChannel.Parent as TcDMDrive;
                // The feedback-exists parameter is reset before any scan, so an earlier scan
                // result does not survive a failed one.
                DMMotorParams.SetDefaultParaVal(DMMotorParams.MotorInformationPara_FbExists, drvChannel, new DMValidValue(0, false));

                if (drvData != null)
                {
                    TwinCATLogic tcLogic = TwinCATLogic.GetDriveLogic(drvData);

                    if (tcLogic != null)
                    {
                        MessageForm.ClearTabsMessages(tcLogic, drvChannel);
                        // PREOP is requested before the channel check, so it is attempted even for
                        // channels that are not initialized.
                        bool bPreopSet = await SetPreOpPhaseForScan(tcLogic, drvData, drvChannel);

                        if (drvChannel.Initialized)
                        {
                            if (drvData.Status != null && drvData.Status.DriveState != null)
                            {
                                if (drvData.Status.DriveState.RequestedState != DMDriveStateRequestedStateSet.Init)
                                {
                                    // The requested state is moved to Init only when it differs,
                                    // and its return value is overwritten whenever PREOP was
                                    // reached.
                                    retVal = await drvChannel.SetDriveStateRequestedState(DMDriveStateRequestedStateSet.Init);

                                }
                            }

                            if (bPreopSet)
                            {
                                IDeviceDefaultConfig deviceCfg = tcLogic.TcDriveHelper as IDeviceDefaultConfig;
                                if (deviceCfg != null)
                                {
                                    var result = await deviceCfg.TryScanAndSetMotorDefaultPara(drvChannel, tcLogic.Letter, tcLogic.CurrentCulture);
                                    if (result.Failed)
                                    {
                                        WriteReport(Strings.TryScanAndSetMotorDefault_Failed + "\r\n" + result.Message, ReportType.Error, GetReportSrc(drvChannel));
                                    }
                                    retVal = (long)result.ReturnCode;
                                }
                            }
                            else
                            {
                                retVal = (long)DMErrorCode.DM_TryScanAndSetMotorDefaultPreOpPhaseIsNotSet;
                            }
                        }
                        else
                        {
                            retVal = (long)DMErrorCode.DM_ChannelType_is_not_confirmed;
                        }

                        // NC settings are saved and power supply tracking is written whatever the
                        // scan result was, including after errors.
                        if (bSaveNcSettings)
                        {
                            tcLogic.SaveNcSettings();
                        }

                        if (bSetPowerSupplyTrack)
                        {
                            if (!drvChannel.IsTraceFromFile && drvChannel.HasDcsParameter())
                            {
                                // Set smart power supply tracking ON at DCS drive
                                tcLogic.WriteNcInt16Value(ParaData.GetParaDataByKey(((drvChannel.FDChannel == null ||
                                    string.IsNullOrEmpty(drvChannel.FDChannel.ValueStr)) ? 110 : 113)), 1);
                            }
                        }
                    }
                }
            }
            return retVal;
#endif
        }

        /// <summary>
        /// Set PreOp phase for scan
        /// </summary>
        async public Task<bool> SetPreOpPhaseForScan(TwinCATLogic tcLogic, TcDMDrive drvData, IDriveTree drvTree)
        {
            try
            {
                long? err = await tcLogic.WriteSlaveState(EcAdsDef.EC_DEVICE_STATE_PREOP);

                // A null error code from WriteSlaveState counts as failure, the same as any code
                // other than EcNoErr.
                bool retVal = err.HasValue && err.Value == (long)DMErrorCode.NoError;
                if (retVal)
                {
                    // The wait loop polls every 500 ms for up to 10000 ms, so about 20 reads at
                    // most. Reaching PREOP ends it early; a timeout is not an error by itself,
                    // because the result comes from the refreshed status further down.
                    DateTime sWaitStateOpsStart = DateTime.Now;
                    int nWaitTimeOutMs = 10000;
                    while (DateTime.Now.Subtract(sWaitStateOpsStart).TotalMilliseconds < nWaitTimeOutMs)
                    {
                        // Thread.Sleep blocks the calling thread rather than yielding. The await
                        // on ReadSlaveState is what lets other work continue between polls.
                        System.Threading.Thread.Sleep(500);
                        int? state = await tcLogic.ReadSlaveState();
                        if (state == EcAdsDef.EC_DEVICE_STATE_PREOP)
                        {
                            break;
                        }
                    }

                    await tcLogic.UpdateTcSysState(drvTree);

                    // The final answer is taken from the EtherCAT phase after UpdateTcSysState,
                    // not from the last polled value. So a drive that reached PREOP just after the
                    // loop timed out still counts as set.
                    retVal = drvData.Status.EtherCATState.Phase == EcAdsDef.EC_DEVICE_STATE_PREOP;
                }

                return retVal;
            }
            catch
            {
            }
            return false;
        }

        /// <summary>
        /// Decides whether the motor data stored in the feedback memory should win over the
        /// catalogue entry. With no scanned data the answer is false, and with no catalogue entry
        /// it is true. An empty scanned parameter set gives false. A different electric motor type,
        /// compared case-insensitively, gives true.
        /// </summary>
        public static bool ShouldLoadOnboardDS(DSMotorType dsMotorScanned, DSMotorType dsMotorInDatabase)
        {
            if (dsMotorScanned == null)
            {
                return false;
            }
            else if (dsMotorInDatabase == null && dsMotorScanned != null)
            {
                return true;
            }
            else if (dsMotorScanned.Parameter == null || dsMotorScanned.Parameter.Length == 0)
            {
                return false;
            }
            else if (String.Compare(dsMotorScanned.ElectricMotorType, dsMotorInDatabase.ElectricMotorType, true) != 0)
            {
                return true;
            }
            else if (String.IsNullOrEmpty(dsMotorScanned.DataVersion))
            {
                return String.IsNullOrEmpty(dsMotorInDatabase.DataVersion);
            }
            else if (!String.IsNullOrEmpty(dsMotorInDatabase.DataVersion))
            {
                var inDatabaseVersion = dsMotorInDatabase.DataVersion.Split('.');
                var scannedVersion = dsMotorScanned.DataVersion.Split('.');
                // Only the first two dot-separated parts are compared. For example, catalogue
                // "2.3" against scanned "2.3" or "2.5" picks memory, while scanned "1.9" or "2.1"
                // keeps the catalogue. A version with fewer than two parts falls back to memory.
                if (inDatabaseVersion != null && inDatabaseVersion.Length >= 2 &&
                    scannedVersion != null && scannedVersion.Length >= 2)
                {
                    // int.Parse throws on a non-numeric part. There is no catch here, so the
                    // exception reaches the caller.
                    if (int.Parse(inDatabaseVersion[0]) > int.Parse(scannedVersion[0]))
                    {
                        return false;
                    }
                    else if (int.Parse(inDatabaseVersion[0]) < int.Parse(scannedVersion[0]))
                    {
                        return true;
                    }
                    else if (int.Parse(scannedVersion[1]) >= int.Parse(inDatabaseVersion[1]))
                    {
                        return true;
                    }
                    return false;
                }
                else
                {
                    return true;
                }
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Builds a motor type from a scanned feedback, taking its data either from the feedback
        /// memory or from the catalogue. Returns null whenever verifyResult is not valid, and
        /// verifyResult always carries the error id and message for that case.
        /// </summary>
        public static DMMotorType TryGetDMMotorTypeFromConnectedFeedback(ConnectedFeedback conFb, out VerifyResult verifyResult)
        {
            verifyResult = new VerifyResult();
            DMMotorType retVal = null;

            if (conFb != null)
            {
                System.Diagnostics.Debug.WriteLine("Scanned motor order code：" + conFb.DMMotorType?.DatabaseType?.OrderCode);
                DSMotorType dsMotorScanned = conFb.DMMotorType?.DatabaseType;
                if (dsMotorScanned != null)
                {
                    DSMotorType dsMotorInDatabase = null;
                    FeedbackModel regardedFeedback = null;


                    var motorSheet = MotorPool.Instance.LookupMotorDataSheet(dsMotorScanned.OrderCode);
                    if (motorSheet != null)
                    {
                        dsMotorInDatabase = motorSheet.Motors.FirstOrDefault(m => m.OrderCode == dsMotorScanned.OrderCode);
                    }

                    bool loadMemory = ShouldLoadOnboardDS(dsMotorScanned, dsMotorInDatabase);

                    // This check stays true unless catalogue data is chosen and the catalogue's
                    // motor feedback reports a different absolute position interface than the
                    // connected one.
                    bool bMatchedPosIF = true;

                    if (!loadMemory)
                    {
                        if (dsMotorScanned.Parameter != null && dsMotorScanned.Parameter.Length > 0
                            && dsMotorInDatabase != null && !String.IsNullOrEmpty(dsMotorInDatabase.MotorfeedbackType))
                        {
                            // The first data sheet holding a feedback with the catalogue motor's
                            // feedback order code is used, and the lookup below repeats that match
                            // inside the sheet.
                            var fbSheet = FeedbacksPool.Instance.DataSheetList.FirstOrDefault(d => d.Feedbacks.FirstOrDefault(f => f.OrderCode == dsMotorInDatabase.MotorfeedbackType) != null);
                            if (fbSheet != null)
                            {
                                var fb = fbSheet.Feedbacks.FirstOrDefault(f => f.OrderCode == dsMotorInDatabase.MotorfeedbackType);
                                if (fb != null)
                                {
                                    var fbParas = GetFeedbackDatabaseParameters(dsMotorInDatabase.MotorfeedbackType);
                                    if (fbParas != null)
                                    {
                                        regardedFeedback = FeedbackModel.CreateFeedback(fb, fbParas.ToArray(), false);
                                        // A mismatch only rejects the motor when catalogue data
                                        // would be used. Scanned memory data skips this comparison
                                        // entirely.
                                        if (regardedFeedback.AbsolutePositionInterface != conFb.AbsPositionInterface)
                                        {
                                            bMatchedPosIF = false;
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // The serial number and stepper control mode always come from the scan,
                    // whatever the data source.
                    if (bMatchedPosIF)
                    {
                        retVal = new DMMotorType();
                        retVal.SerialNo = conFb.DMMotorType.SerialNo;
                        retVal.StepperControlMode = conFb.DMMotorType.StepperControlMode;
                        if (loadMemory)
                        {
                            retVal.DataSource = DMDataSource.FeedbackMemory;
                            // The scanned DatabaseType object itself is reused, so setting
                            // MotorfeedbackType below also changes conFb's motor data.
                            retVal.DatabaseType = dsMotorScanned;

                            if (dsMotorScanned.Parameter != null)
                            {
                                retVal.DatabaseParameters = dsMotorScanned.Parameter.ToList();
                            }

                            if (conFb.DMFeedbackType != null && conFb.DMFeedbackType.DatabaseType != null)
                            {
                                retVal.DatabaseType.MotorfeedbackType = conFb.DMFeedbackType.DatabaseType.OrderCode;
                            }
                        }
                        else
                        {
                            retVal.DataSource = DMDataSource.Database;
                            retVal.DatabaseType = dsMotorInDatabase;
                            retVal.DatabaseParameters = GetDatabaseParameters(dsMotorInDatabase);

                            if (retVal.DatabaseParameters != null && retVal.DatabaseParameters.Count > 0)
                            {
                                // An OrderNumber parameter is added from the catalogue order code
                                // only when the list is non-empty and lacks one. An empty or null
                                // list stays as it is.
                                DSParameterType orderPara = retVal.DatabaseParameters.FirstOrDefault(p => p.Name == DataNameType.OrderCode);
                                if (orderPara == null)
                                {
                                    orderPara = new DSParameterType()
                                    {
                                        Name = DataNameType.OrderCode,
                                        Data = new ParameterTypeData { type = DataTypeType.visibleString, Value = dsMotorInDatabase.OrderCode }
                                    };

                                    retVal.DatabaseParameters.Add(orderPara);
                                }
                            }
                        }

                        verifyResult.IsValid = true;

                        System.Diagnostics.Debug.WriteLine("Regarded motor order code：" + retVal.DatabaseType?.OrderCode);
                    }
                    else
                    {
                        // regardedFeedback is set only when the feedback parameters were found.
                        // That distinguishes an interface mismatch from a catalogue motor whose
                        // feedback could not be resolved.
                        if (regardedFeedback != null)
                        {
                            verifyResult.ErrId = (Int64)DMErrorCode.Motor_Scanned_ButFeedbackInterfaceNotConsistentWithDatabase;
                            verifyResult.ErrMessage = String.Format(Strings.Inconsistent_data_a_motor_with_the_same_order_code_0_is_found_but_feedback_interface_not_same,
                                dsMotorScanned.OrderCode,
                                DMUtil.GetXmlEnumName<AbsolutePositionInterfaceType>(regardedFeedback.AbsolutePositionInterface), 
                                DMUtil.GetXmlEnumName<AbsolutePositionInterfaceType>(conFb.AbsPositionInterface));
                        }
                        else
                        {
                            // This message is only chosen when bMatchedPosIF is false and
                            // regardedFeedback is null.
                            verifyResult.ErrId = (Int64)DMErrorCode.Motor_Scanned_ButFeedbackInterfaceNotConsistentWithDatabase;
                            verifyResult.ErrMessage = String.Format(Strings.Inconsistent_data_a_motor_with_the_same_order_code_0_is_found_in_database_but_no_feedback,
                                dsMotorScanned.OrderCode,
                                DMUtil.GetXmlEnumName<AbsolutePositionInterfaceType>(conFb.AbsPositionInterface));
                        }
                    }
                }
                else
                {
                    verifyResult.ErrId = (Int64)DMErrorCode.Feedback_Type_NotSupported;
                    verifyResult.ErrMessage = String.Format(Strings.Feedback_with_interface_0_is_f, DMUtil.GetXmlEnumName<AbsolutePositionInterfaceType>(conFb.AbsPositionInterface));
                }
            }
            else
            {
                verifyResult.ErrId = (Int64)DMErrorCode.Feedback_Scan_Failed;
                verifyResult.ErrMessage = Strings.No_motor_is_found_please_check_wiring;
            }
            return retVal;
        }
    }
}
