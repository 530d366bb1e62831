/*
 * Builds and maintains the parameter lists of a drive that uses CoE or SoE, and moves parameter
 * values between those lists and the device. _FillBaseParalist creates a cached base list through
 * a CoE or SoE generator helper and seeds set values from the startup list with InitSetValues.
 * InitResetFinalParalistAsync copies the base entries into finalParalist and, for CoE only, adds
 * slot-dependent parameters. The upload and download methods read and write values through the coe
 * and soe objects, and the CoE path looks up scaling parameters in finalParalist, so that list
 * should be built before uploading. The remaining public methods pass position resolution and
 * parameter block work to TcDriveHelper, and they report exceptions instead of throwing them.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Microsoft.Win32;
using Privalix.TcDriveCommon.Systems;
using static Privalix.TcDriveCommon.Systems.ParameterDefinition;
using Privalix.TcMbxGateway;
using System.Threading.Tasks;
using TwinCAT.Ads;
using CalreTra.TcBaseData;
using System.Runtime.ExceptionServices;
using System.ComponentModel;
using TwinCAT.TypeSystem;

namespace CalreTra.TcDriveManagerLib
{
    public partial class TwinCATLogic : DMReportable, IDisposable
    {
        /// <summary>
        /// Rebuilds finalParalist in two stages. It first takes the base entries, then for
        /// protocols in the CoE range it adds parameters that depend on the slot configuration and
        /// sorts the result by Index. A true resetBaseParaList forces the base list to be
        /// regenerated and also turns on the start and end report lines.
        /// </summary>
        internal async Task InitResetFinalParalistAsync(bool resetBaseParaList, bool useOfflineSlotConfig)
        {
            // The existing list is cleared rather than replaced, so any code holding a reference
            // to finalParalist sees the rebuilt contents.
            if (finalParalist == null)
                finalParalist = new List<ParaData>();
            finalParalist.Clear();
            // The base list must be ready before the copy below, because the final list starts as
            // exactly those entries.
            _FillBaseParalist(resetBaseParaList);
            // AddRange copies references, so the final list and the base list share the same
            // ParaData objects, and values set on one are visible through the other.
            finalParalist.AddRange(baseParalist);
            try
            {
                if (paraManager != null && paraManager.IsReady)
                {
                    if (resetBaseParaList)
                    {
                        WriteReport(string.Format("------ get parameters from {0} for device {1}, which are determined by the current slots configuration ------",
                                paraManager.DeviceDescriptionFilePath, paraManager.GetProductRevString()), ReportType.Information);
                    }

                    // Every protocol value from CoE_DS402 up to, but not including, SoE counts as
                    // CoE here. The check depends on the order of the EcProtocolType values.
                    if ((ProtocalType >= EcProtocolType.CoE_DS402) && (ProtocalType < EcProtocolType.SoE))
                    {
                        // The helper is created on first use and then shared with
                        // _FillBaseParalist, GetParameterlist and the upload code.
                        if (coedataGenHelper == null)
                        {
                            coedataGenHelper = new CoEDataGenHelper(paraManager, Reporter);
                        }
                        if (SlotsManager != null)
                        {
                            if (useOfflineSlotConfig)
                            {
                                // With the offline configuration, slot parameters come only from
                                // the SlotsManager settings, and nothing is read from the device.
                                coedataGenHelper.FillParameterList(SlotsManager, ref finalParalist, currentCulture);
                            }
                            else
                            {
                                // The online path continues only when the list holds an entry with
                                // index 0xF050. If that entry is missing, or the read below
                                // returns null, no slot parameters are added.
                                var item = finalParalist.FirstOrDefault(p => (p as CoEDataItem).Index == 0xF050);
                                if ((CoEData)item != null)
                                {
                                    // The dictionary read here is passed to FillParameterList as
                                    // online data, so the added parameters follow what the device
                                    // reports instead of the offline slot settings.
                                    var online_data = await GetSlotIdModuleIndentDictionary(finalParalist, true);
                                    if (online_data != null)
                                    {
                                        coedataGenHelper.FillParameterList(SlotsManager, ref finalParalist, currentCulture, online_data);
                                    }
                                }
                            }
                        }

                        // Sorting after the slot parameters are merged keeps the whole list
                        // ordered by object Index. List.Sort is not stable, so entries with equal
                        // Index may change their relative order.
                        finalParalist.Sort((dataA, dataB) => (dataA as CoEData).Index.CompareTo((dataB as CoEData).Index));
                    }
                    if (resetBaseParaList)
                    {
                        WriteReport("------ end of getting parameters determined by the current slots configuration ------", ReportType.Information);
                    }
                }
            }
            catch (Exception e)
            {
                // Errors are reported, not rethrown, so the task completes normally. finalParalist
                // then holds the base entries plus any slot entries added before the failure.
                WriteReport(e);
            }
        }

        /// <summary>
        /// Regenerates baseParalist only when a reset is requested or the list is null or empty;
        /// otherwise the cached list is kept and false is returned. True is returned only when this
        /// call filled the list for a CoE or SoE protocol.
        /// </summary>
        private bool _FillBaseParalist(bool shouldReset)
        {
            var shouldReset_ = shouldReset;
            // Set only when a helper is created in this call, so the end line written in finally
            // always pairs with a start line.
            var isReportStart = false;
            var isListFilled = false;
            if (shouldReset_)
                baseParalist = null;
            if (baseParalist == null || baseParalist.Count == 0)
            {
                // An empty list is assigned before filling. A failure then leaves Count == 0
                // instead of null, and the next call tries again.
                baseParalist = new List<ParaData>();
                try
                {
                    if (paraManager != null && paraManager.IsReady)
                    {
                        if ((ProtocalType >= EcProtocolType.CoE_DS402) && (ProtocalType < EcProtocolType.SoE))
                        {
                            if (coedataGenHelper == null)
                            {
                                isReportStart = true;
                                WriteReport(string.Format("------ get basic parameters from {0} for device {1} ------",
                                        paraManager.DeviceDescriptionFilePath, paraManager.GetProductRevString()), ReportType.Information);
                                coedataGenHelper = new CoEDataGenHelper(paraManager, Reporter);
                            }
                            // The helper receives the list by ref and adds the device description
                            // parameters to it.
                            coedataGenHelper.FillParameterList(ref baseParalist, currentCulture);
                            // Sorting by Index before InitSetValues gives the startup commands a
                            // list that is already in object order.
                            baseParalist.Sort((dataA, dataB) => (dataA as CoEData).Index.CompareTo((dataB as CoEData).Index));

                            // Applies the startup-list initial commands to the base entries as
                            // their set values.
                            InitSetValues(baseParalist);
                            isListFilled = true;
                        }
                        else if (ProtocalType == EcProtocolType.SoE)
                        {
                            if (soedataGenHelper == null)
                            {
                                isReportStart = true;
                                WriteReport(string.Format("------ get parameters from {0} for device {1} ------",
                                        paraManager.DeviceDescriptionFilePath, paraManager.GetProductRevString()), ReportType.Information);
                                soedataGenHelper = new SoEDataGenHelper(paraManager, Reporter);
                            }
                            soedataGenHelper.FillParameterList(ref baseParalist, currentCulture);
                            // Orders SoE entries by the tuple from SoE.GetIDNStruct, comparing
                            // Item1 first, then Item2, then Item3, and moving to the next part
                            // only on a tie.
                            baseParalist.Sort((dataA, dataB) =>
                            {
                                var nIndexA = (dataA as SoEData).Index;
                                var nIndexB = (dataB as SoEData).Index;
                                var idnA = SoE.GetIDNStruct((ushort)nIndexA);
                                var idnB = SoE.GetIDNStruct((ushort)nIndexB);
                                int ret = idnA.Item1.CompareTo(idnB.Item1);
                                if (ret == 0)
                                {
                                    ret = idnA.Item2.CompareTo(idnB.Item2);
                                    if (ret == 0) ret = idnA.Item3.CompareTo(idnB.Item3);
                                }
                                return ret;
                            });

                            InitSetValues(baseParalist);
                            isListFilled = true;
                        }
                    }
                }
                catch (Exception e)
                {
                    WriteReport(e);
                }
                finally
                {
                    // Runs even when filling threw, so a start line that was written is always
                    // followed by its end line.
                    if (isReportStart)
                    {
                        WriteReport("------ end of getting basic parameters ------", ReportType.Information);
                    }
                }
            }

            return isListFilled;
        }

        /// <summary>
        /// Fills the SetValue of the given entries. For CoE, each CoE initial command of the
        /// startup list is applied in list order. For SoE, default values are first copied into the
        /// set values once, and the SoE initial commands are then applied on top, so a command
        /// overrides the default it replaces.
        /// </summary>
        private void InitSetValues(List<ParaData> _parameters)
        {
            if ((ProtocalType >= EcProtocolType.CoE_DS402) && (ProtocalType < EcProtocolType.SoE))
            {
                if (Startuplist != null)
                {
                    if (Startuplist.CoEInitCmdList != null)
                    {
                        foreach (var item in Startuplist.CoEInitCmdList)
                            SetParaValueWithInitCmd(_parameters, item, WhichValue.SetValue);
                    }
                }
            }
            else if (ProtocalType == EcProtocolType.SoE)
            {
                // The flag is set after the first pass and not reset in this method, so only the
                // first call copies default values; later calls only reapply the initial commands.
                if (!initSoESetValueWithDefaultValueIsDone)
                {
                    // fill all with default values in case that not all of the parameters are contained by XML file
                    int nChnCount = 1;
                    // Without channel data in the drive tree a single channel is assumed. With two
                    // inverter channels, for example, defaults are copied for channels 0 and 1.
                    if (RootTcDMDrive != null && RootTcDMDrive.Inverter != null && RootTcDMDrive.Inverter.Channels != null)
                        nChnCount = RootTcDMDrive.Inverter.Channels.Count;
                    for (int nChn = 0; nChn < nChnCount; nChn++)
                    {
                        foreach (SoEData soeData in _parameters)
                        {
                            try
                            {
                                // The default value is converted to its startup-list binary form
                                // and written back as the SetValue for that channel. A null result
                                // means there is nothing to copy, and the entry is left unchanged.
                                var val = soeData.GetStartuplistBinaryArrFromValue(nChn, WhichValue.DefaultValue);
                                if (val != null)
                                {
                                    soeData.SetValueFromStartuplistBinaryArr(nChn, WhichValue.SetValue, val, currentCulture);
                                }
                            }
                            catch (Exception e)
                            {
                                // A failure on one parameter is reported with its IDN and channel,
                                // and the loop goes on with the next parameter.
                                WriteReport(string.Format("{0} for {1} at Chn {2} with default value: {3} ",
                                                    e.Source, soeData.IDN, nChn, e.Message),
                                            ReportType.Error);
                            }

                        }
                    }
                    initSoESetValueWithDefaultValueIsDone = true;
                }

                if (Startuplist != null)
                {
                    if (Startuplist.SoEInitCmdList != null)
                    {
                        foreach (var item in Startuplist.SoEInitCmdList)
                            SetParaValueWithInitCmd(_parameters, item, WhichValue.SetValue);
                    }
                }
            }
        }

        /// <summary>
        /// Uploads actual values once per channel. The channel count comes from the drive tree only
        /// for SoE, so CoE makes a single pass with channel 0. Errors are reported, not thrown.
        /// </summary>
        private async Task InitActValues(List<ParaData> _parameters)
        {
            try
            {
                int nChnCount = 1;
                if ((ProtocalType == EcProtocolType.SoE) && RootTcDMDrive != null && RootTcDMDrive.Inverter != null && RootTcDMDrive.Inverter.Channels != null)
                    nChnCount = RootTcDMDrive.Inverter.Channels.Count;
                for (int nChn = 0; nChn < nChnCount; nChn++)
                {
                    await UpdateActValues(_parameters, nChn);
                }
            }
            catch (Exception e)
            {
                WriteReport(e);
            }
        }

        /// <summary>
        /// Returns a new list holding the entries of finalParalist after reapplying startup set
        /// values and display units. The final list is built first if it is empty. Any exception is
        /// swallowed, so the caller gets whatever was added, which may be an empty list.
        /// </summary>
        public List<ParaData> GetOfflineParameterlist()
        {
            var outList = new List<ParaData>();
            try
            {
                if (finalParalist == null || finalParalist.Count == 0)
                {
                    InitResetFinalParalist(false);
                }
                if (finalParalist != null && finalParalist.Count != 0)
                {
                    // The returned list is new, but its entries are the same objects as in
                    // finalParalist, so the two calls below also change the shared entries.
                    outList.AddRange(finalParalist);
                    InitSetValues(outList);
                    UpdateDisplayUnits(outList);
                }
            }
            catch { }
            return outList;
        }

        /// <summary>
        /// Fills paralistInSlot through the CoE helper for one slot number and module ident. It
        /// returns true when the list holds at least one entry afterwards. No protocol check is
        /// made here.
        /// </summary>
        public bool GetParameterlist(ref List<ParaData> paralistInSlot, int nSlot, uint nModuleIdent)
        {
            if (coedataGenHelper == null)
            {
                coedataGenHelper = new CoEDataGenHelper(paraManager, Reporter);
            }
            coedataGenHelper.FillParameterList(ref paralistInSlot,
                                    nSlot, nModuleIdent, currentCulture);
            return paralistInSlot.Count > 0;
        }

        /// <summary>
        /// Gives parameter groups only for SoE with a parameter manager present, creating the SoE
        /// helper if needed; every other case returns null.
        /// </summary>
        public List<EnumInfoType> GetParameterGroups()
        {
            if (ProtocalType == EcProtocolType.SoE && paraManager != null)
            {
                if (soedataGenHelper == null)
                {
                    soedataGenHelper = new SoEDataGenHelper(paraManager, Reporter);
                }

                return soedataGenHelper.GetParameterGroups();
            }

            return null;
        }

        /// <summary>
        /// Read all items of a coeData item-by-item
        /// 
        /// This is normally a subroutine of UploadCoEParameter
        /// Only SubIndex 0 (number of subitems) can be read with complete access.
        /// The other subitems can/must be read seperately.
        /// 
        /// </summary>
        private async Task ReadCoEDataItemByItem(CoEData coeData)
        {
            // Subindex 0 is read without complete access into a buffer of up to 256 bytes, and its
            // value tells how many subitems to read.
            try
            {
                // subindex 0 read to know the number of subitems
                var coedataitem = coeData.Items[0] as CoEDataItem;
                var value = await coe.ReadVal(coeData.Index, 0x00, false, 256);
                coedataitem.SetValueFromBinaryArr(WhichValue.ActValue, value, 0);

                // read further subitems
                double? doubleValue = coedataitem.TryGetDoubleValueInUnit(WhichValue.ActValue, currentCulture, true);
                if (doubleValue.HasValue)
                {
                    var nItemCountAct = (int)doubleValue.Value;
                    if (nItemCountAct > 0)
                    {
                        // The count from subindex 0 excludes item 0, so one is added and the
                        // result is capped by Items.Count. For example, a count of 3 reads
                        // Items[1] to Items[3], but with only 3 entries in Items it reads Items[1]
                        // and Items[2]. A count of zero or less reads nothing further.
                        nItemCountAct = Math.Min(nItemCountAct + 1, coeData.Items.Count); // item 0 not included

                        for (int nCtItem = 1; nCtItem < nItemCountAct; nCtItem++)
                        {
                            coedataitem = coeData.Items[nCtItem] as CoEDataItem;
                            // Entries without a SubIndex are skipped, because there is no address
                            // to read them from.
                            if (coedataitem.SubIndex != null)
                            {
                                try
                                {
                                    // The byte length is the bit size rounded up, so 12 bits reads
                                    // 2 bytes and 1 bit reads 1 byte.
                                    int length = (int)Math.Ceiling((double)coedataitem.BitSize / 8);
                                    value = await coe.ReadVal(coedataitem.Index, (ushort)coedataitem.SubIndex, false, length);
                                    coedataitem.SetValueFromBinaryArr(WhichValue.ActValue, value, 0);
                                }
                                catch (AdsErrorException adsEx)
                                {
                                    // DeviceSyntax and DeviceInvalidOffset on a single subitem are
                                    // reported, and that subitem is skipped. Any other ADS error
                                    // leaves this catch, ends the whole item-by-item read and
                                    // reaches the caller through the outer catch.
                                    if ((AdsErrorCode)adsEx.ErrorCode == AdsErrorCode.DeviceSyntax
                                        || (AdsErrorCode)adsEx.ErrorCode == AdsErrorCode.DeviceInvalidOffset)
                                    {
                                        var strReport = string.Format("Read {0} ({1}) results in '{2}'. ",
                                                    coedataitem.GetObjectIndexString(), coedataitem.Name, adsEx.Message);
                                        WriteReport(strReport, ReportType.Error);
                                        continue;
                                    }
                                    else
                                        throw adsEx;
                                }
                                catch (Exception e)
                                {
                                    // Any other kind of exception on a subitem is reported, and
                                    // the read goes on with the next subitem.
                                    var strReport = string.Format("Read {0} ({1}) results in '{2}'. ",
                                                coedataitem.GetObjectIndexString(), coedataitem.Name, e.Message);
                                    WriteReport(strReport, ReportType.Error);
                                    continue; // go on with next subitems
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // The outer catch passes every failure that escaped the loop on to the caller,
                // which is UploadCoEParameter.
                throw e;
            }
        }

        /// <summary>
        /// Wraps the numeric result of InternalDownloadParameter into a VerifyResult. Zero means
        /// valid, and the text comes from GetAdsAndDevErrMessage.
        /// </summary>
        public async Task<VerifyResult> DownloadParameter(ParaData data, int? nChn = null, bool checkProtectionLevel = false, bool forceCompleteAccess = false)
        {
            var err = await InternalDownloadParameter(data, nChn, checkProtectionLevel, forceCompleteAccess);
            var errStr = GetAdsAndDevErrMessage(err);
            return new VerifyResult() { IsValid = (err == 0), ErrId = err, ErrMessage = errStr };
        }

        /// <summary>
        /// Writes a list of parameters to the device, and does nothing when TwinCAT is not started
        /// or the drive is offline. Failures stop the writing but are not returned; exceptions are
        /// reported.
        /// </summary>
        public async Task DownloadParameters(List<ParaData> paralist, int? nChn = null)
        {
            if (!IsTargetTwinCATStarted() || !RootTcDMDrive.Status.IsDriveOnline)
                return;

            try
            {
                if ((ProtocalType >= EcProtocolType.CoE_DS402) && (ProtocalType < EcProtocolType.SoE))
                {
                    // For CoE the input is flattened into single writable items with no
                    // duplicates, because each one is written separately below.
                    var curParalist = new List<CoEDataItem>();
                    foreach (var item in paralist)
                    {
                        if (item as CoEData != null)
                        {
                            CoEData coedata = item as CoEData;
                            if (coedata.IsList)
                            {
                                // Becomes true once any subitem of this list object is also in
                                // paralist, even a read-only one. If paralist holds the object and
                                // its subitem 2, only subitem 2 is written; if it holds only the
                                // object, all writable subitems are written.
                                var bListAdded = false;
                                foreach (CoEDataItem subcoedata in coedata.Items)
                                {
                                    if (paralist.Contains(subcoedata))
                                    {
                                        bListAdded = true;
                                        if (!curParalist.Contains(subcoedata) && !subcoedata.IsReadOnly)
                                            curParalist.Add(subcoedata);
                                    }
                                }
                                if (!bListAdded)
                                {
                                    foreach (CoEDataItem subcoedata in coedata.Items)
                                    {
                                        if (!curParalist.Contains(subcoedata) && !subcoedata.IsReadOnly)
                                            curParalist.Add(subcoedata);
                                    }
                                }
                            }
                            else if (!curParalist.Contains(coedata) && !coedata.IsReadOnly)
                                curParalist.Add(coedata);
                        }
                        else if (item as CoEDataItem != null)
                        {
                            CoEDataItem coedataitem = item as CoEDataItem;
                            if (!curParalist.Contains(coedataitem) && !coedataitem.IsReadOnly)
                                curParalist.Add(coedataitem);
                        }
                    }
                    // Items are written in queue order without a channel. The loop goes on after
                    // success, ERR_DRIVEMANAGER_OFFLINE and the two codes listed, and stops at the
                    // first other error.
                    foreach (CoEDataItem data in curParalist)
                    {
                        var err = await InternalDownloadParameter(data, null);
                        if (err != 0 && err != ERR_DRIVEMANAGER_OFFLINE && err != 0x0000070D && err != 0x00000703)
                            break;
                    }
                }
                else if (ProtocalType == EcProtocolType.SoE)
                {
                    // For SoE every listed item is mapped to its top parameter and queued once, so
                    // a parameter is written in full even when several of its items are listed.
                    // Entries that are not SoEDataItem are ignored.
                    var curParalist = new List<SoEData>();
                    foreach (var item in paralist)
                    {
                        if (item as SoEDataItem != null)
                        {
                            SoEData soedata = (SoEData)item.GetTopPara();
                            if (!curParalist.Contains(soedata))
                            {
                                curParalist.Add(soedata);
                            }
                        }
                    }
                    foreach (SoEData data in curParalist)
                    {
                        // SoE writes pass the caller's channel, and they use the same rule as the
                        // CoE loop for continuing or stopping.
                        var err = await InternalDownloadParameter(data, nChn);
                        if (err != 0 && err != ERR_DRIVEMANAGER_OFFLINE && err != 0x0000070D && err != 0x00000703)
                            break;
                    }
                }
            }
            catch (Exception e)
            {
                WriteReport(e);
            }
        }

        /// <summary>
        /// Reads the actual value of one SoE parameter for a channel. A null channel means 0, and
        /// device parameters always use 0. The actual value is reset first, so a failed read leaves
        /// it reset. Other entry types are ignored.
        /// </summary>
        private async Task UploadSoEParameter(ParaData data, int? nNullabelChn)
        {
            if (data as SoEDataItem != null)
            {
                // Note: chn = 0 by default, if the chn parameter is set incorrectly this will be an error and which results in a writing and reading error
                // for device parameter, the default channel is 0, even though the GetImplicitChnNr returns another value.
                int chn = nNullabelChn != null ? (int)nNullabelChn : 0;
                var item = data as SoEDataItem;
                var soeData = (SoEData)item.GetTopPara();
                if (soeData.IsDeviceParameter)
                    chn = 0;
                soeData.ResetActValue(chn);

                // For the parameters with Index 100 and 348, the parameter named "P-0-0010" is
                // uploaded first, and its value is used to adjust how the target's actual value is
                // handled before the target itself is read.
                if (soeData.Index == 100 || soeData.Index == 348)
                {
                    // special processing for mandatory dependant parameters
                    var paralist = GetOfflineParameterlist();
                    var nIndexP10 = SoE.GetIDNfromStr("P-0-0010");
                    var soedataFeatureFlag = (SoEData)paralist.FirstOrDefault(p => (p.Index == nIndexP10));
                    // When that parameter is not in the list, no adjustment is made and the read
                    // goes ahead unchanged.
                    if (soedataFeatureFlag != null)
                    {
                        await UploadSoEParameter(soedataFeatureFlag, nNullabelChn);
                        if (soeData.Index == 100)
                        {
                            AdjustS100UnitDueToFeatureFlag(chn, soeData, soedataFeatureFlag, WhichValue.ActValue);
                        }
                        if (soeData.Index == 348)
                        {
                            AdjustS348DueToFeatureFlag(chn, soeData, soedataFeatureFlag, WhichValue.ActValue);
                        }
                    }
                }

                try
                {
                    // The byte count is the parameter's bit size rounded up to whole bytes.
                    int nByteCount = (int)Math.Ceiling((double)soeData.BitSize / 8);
                    var value = await soe.ReadVal(chn, (UInt16)soeData.Index, nByteCount);
                    soeData.SetValueFromStartuplistBinaryArr(chn, WhichValue.ActValue, value, currentCulture);
                }
                catch (AdsErrorException adsEx)
                {
                    // ADS errors from the read are passed on to the caller unchanged.
                    throw adsEx;
                }
            }
        }

        /// <summary>
        /// Reads actual values for a CoE object, a list object or a single subitem. After each
        /// read, it uploads the scaling parameter found in finalParalist and then updates the
        /// display units. coedataGenHelper is used without a null check, so it must already exist.
        /// </summary>
        private async Task UploadCoEParameter(ParaData data, bool forceCompleteAccess = false)
        {
            if (data as CoEData != null)
            {
                var coeData = data as CoEData;
                coeData.ResetActValue();
                if (coeData.IsList)
                {
                    // A list object flagged for item-wise SDO access is read subitem by subitem
                    // unless forceCompleteAccess is set. Every other list object is read with one
                    // complete-access request, with a fallback to item-by-item reading.
                    if ((forceCompleteAccess == false) && (coeData.Flags != null) && (coeData.Flags.SdoAccess == ObjectTypeFlagsSdoAccess.Item))
                    {
                        // special processing for items, in case they are not readable with complete access
                        await ReadCoEDataItemByItem(coeData);
                    }
                    else
                    {
                        var shouldTryItemsAccess = false;
                        try
                        {
                            int nByteCount = (int)Math.Ceiling((double)coeData.BitSize / 8);

                            // last parameter
                            bool isComplete = true;

                            // The complete-access read starts at subindex 0 and requests the whole
                            // object size.
                            var value = await coe.ReadVal(coeData.Index, 0x00, isComplete, nByteCount);
                            coeData.SetValueFromStartuplistBinaryArr(WhichValue.ActValue, value, currentCulture);
                        }
                        catch (AdsErrorException adsEx)
                        {
                            // These three ADS errors are reported, and the object is then read
                            // item by item. Any other ADS error, and any exception of another
                            // type, goes to the caller.
                            if ((AdsErrorCode)adsEx.ErrorCode == AdsErrorCode.DeviceSyntax
                                || (AdsErrorCode)adsEx.ErrorCode == AdsErrorCode.DeviceInvalidSize
                                || (AdsErrorCode)adsEx.ErrorCode == AdsErrorCode.DeviceInvalidOffset)
                            {
                                var strReport = string.Format("Read {0} ({1}) with complete access results in '{2}'. Try read item by item...",
                                                coeData.GetObjectIndexString(), coeData.Name, adsEx.Message);
                                WriteReport(strReport, ReportType.Error);
                                shouldTryItemsAccess = true;
                            }
                            else
                                throw adsEx;
                        }

                        // The fallback runs after the try block and only when one of the listed
                        // errors occurred.
                        if (shouldTryItemsAccess)
                            await ReadCoEDataItemByItem(coeData);
                    }
                    // For each subitem, the scaling parameter is uploaded before
                    // UpdateDisplayUnits runs, so the units are worked out from the fresh scaling
                    // value.
                    foreach (var subData in coeData.Items)
                    {
                        // The cast requires every entry of Items to be a CoEDataItem.
                        var coedataitem = (CoEDataItem)subData;

                        // 1. find the scaling parameter and update its act value at first
                        if (coedataitem.Scaling != null)
                        {
                            var scalingPara = coedataGenHelper.GetScalingParaRef(coedataitem, finalParalist);
                            if (scalingPara != null)
                            {
                                await UploadParameter(scalingPara);
                            }
                        }

                        // 2. update the display units according to the scaling values
                        coedataGenHelper.UpdateDisplayUnits(coedataitem, finalParalist, currentCulture);
                    }
                }
                else
                {
                    // An object that is not a list is read at subindex 0 without complete access.
                    int nByteCount = (int)Math.Ceiling((double)coeData.BitSize / 8);

                    // last parameter
                    bool isComplete = false;

                    var value = await coe.ReadVal(coeData.Index, 0x00, isComplete, nByteCount);
                    coeData.SetValueFromStartuplistBinaryArr(WhichValue.ActValue, value, currentCulture);

                    // 1. find the scaling parameter and update its act value at first
                    if (coeData.Scaling != null)
                    {
                        var scalingPara = coedataGenHelper.GetScalingParaRef(coeData, finalParalist);
                        if (scalingPara != null)
                        {
                            await UploadParameter(scalingPara);
                        }
                    }

                    // 2. update the display units according to the scaling values
                    coedataGenHelper.UpdateDisplayUnits(coeData, finalParalist, currentCulture);
                }
            }
            else if (data as CoEDataItem != null)
            {
                // A standalone subitem is read at its own subindex, so SubIndex must have a value
                // here.
                var coedataitem = data as CoEDataItem;
                int nByteCount = (int)Math.Ceiling((double)coedataitem.BitSize / 8);

                // last parameter
                bool isComplete = false;

                var value = await coe.ReadVal(coedataitem.Index, coedataitem.SubIndex.Value, isComplete, nByteCount);
                coedataitem.SetValueFromBinaryArr(WhichValue.ActValue, value, 0);

                if (coedataitem.Scaling != null)
                {
                    var scalingPara = coedataGenHelper.GetScalingParaRef(coedataitem, finalParalist);
                    if (scalingPara != null)
                    {
                        await UploadParameter(scalingPara);
                    }
                }
                coedataGenHelper.UpdateDisplayUnits(coedataitem, finalParalist, currentCulture);
            }
        }

        /// <summary>
        /// Uploads each top parameter once, skipping null entries, so an object with several listed
        /// subitems is read a single time. It returns true when at least one upload was counted
        /// before stopping. For example, with three parameters where the second fails with an error
        /// outside the allowed codes, the count is 1 and the result is true. Allowed codes such as
        /// offline are also counted.
        /// </summary>
        public async Task<bool> UploadParameters(List<ParaData> paralist, int? nChn)
        {
            bool ret = false;

            try
            {
                var curParalist = new List<ParaData>();
                foreach (ParaData para in paralist)
                {
                    if (para == null) continue;
                    ParaData curPara = para.GetTopPara();
                    // Contains uses the list's equality check, so entries that point to the same
                    // top parameter collapse into one.
                    if (!curParalist.Contains(curPara))
                    {
                        curParalist.Add(curPara);
                    }
                }
                int nCount = 0;
                foreach (var item in curParalist)
                {
                    var err = await UploadParameter(item, nChn);
                    if (err != 0 && err != ERR_DRIVEMANAGER_OFFLINE && err != 0x0000070D && err != 0x00000703)
                        break;
                    nCount++;
                }
                ret = (nCount > 0);
            }
            catch (Exception e)
            {
                WriteReport(e);
            }

            return ret;
        }

        /// <summary>
        /// Uploads every entry as given, with no mapping to top parameters and no removal of
        /// duplicates. It stops on the same errors as UploadParameters and reports exceptions
        /// without rethrowing them.
        /// </summary>
        public async Task UpdateActValues(List<ParaData> _parameters, int? nChn = null)
        {
            try
            {
                foreach (var item in _parameters)
                {
                    var err = await UploadParameter(item, nChn);
                    if (err != 0 && err != ERR_DRIVEMANAGER_OFFLINE && err != 0x0000070D && err != 0x00000703)
                        break;
                }
            }
            catch (Exception e)
            {
                WriteReport(e);
            }
        }

        /// <summary>
        /// Runs the helper's async query on the thread pool and blocks until it finishes, using set
        /// values. On success the ref arguments receive the numerator and denominator, and true is
        /// returned. Otherwise they are left unchanged and false is returned. Exceptions from the
        /// helper are not caught here, and reach the caller wrapped in an AggregateException.
        /// </summary>
        public bool GetPositionResolutionNumDenom(IDriveTree drvTree, ref double dnumerator, ref double ddivisor)
        {
            if (TcDriveHelper != null)
            {
                var posResolution = Task.Run(async () => { return await TcDriveHelper.GetPositionResolutionNumDenom(drvTree, WhichValue.SetValue); }).Result;
                if (posResolution != null)
                {
                    dnumerator = posResolution.Numerator;
                    ddivisor = posResolution.Denominator;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Gives a warning only for EL72xx and ELM72xx helpers. The resolution is cast to long,
        /// which drops any fraction, and then split into a base and a power; the multi-turn bit
        /// count is 32 minus the power. For example, a power of 20 gives a message with 12 bits.
        /// Every other case returns false with an empty string.
        /// </summary>
        public Tuple<bool, string> GetSetPositionResolutionWarning(IDriveTree drvTree, double selPosResolution)
        {
            if (TcDriveHelper != null)
            {
                if ((TcDriveHelper is EL72xxTcHelper) || (TcDriveHelper is ELM72xxTcHelper))
                {
                    long posResolutionBase = 0;
                    long posResolutionPow = 0;
                    if (TcDriveHelperBase.GetPositionResolutionBaseAndPow((long)selPosResolution, ref posResolutionBase, ref posResolutionPow))
                    {
                        var bits = 32 - (int)posResolutionPow;
                        return new Tuple<bool, string>(true, string.Format("The max multi turn bits is set with '{0}', which determines the max travel range, if the motor has a multi turn feedback.", bits));
                    }
                }
            }
            return new Tuple<bool, string>(false, string.Empty);
        }

        /// <summary>
        /// Returns null when there is no drive helper; otherwise it returns the helper's verdict.
        /// </summary>
        public VerifyResult TrySetPositionResolution(IDriveTree drvTree, double selPosResolution)
        {
            if (TcDriveHelper != null)
            {
                return TcDriveHelper.TrySetPositionResolution(drvTree, selPosResolution);
            }

            return null;
        }

        /// <summary>
        /// Returns null when there is no drive helper, so callers must handle a missing dictionary.
        /// </summary>
        public Dictionary<double, string> GetSupportedPositionResolutionsDic(IDriveTree drvTree)
        {
            if (TcDriveHelper != null)
            {
                return TcDriveHelper.GetSupportedPositionResolutionsDic(drvTree);
            }

            return null;
        }

        /// <summary>
        /// Passes one property of the parameter block to the helper, and reports exceptions with
        /// the drive tree as their source.
        /// </summary>
        public void SetDriveParaWithDMPara(IDriveTree drvTree, List<ParaData> _parameters, IParameterBlock iparablock, string propName)
        {
            try
            {
                if (TcDriveHelper != null)
                {
                    TcDriveHelper.SetDriveParaWithDMPara(drvTree, _parameters, iparablock, propName);
                }
            }
            catch (Exception e)
            {
                WriteReport(e, DriveLogic.GetReportSrc(drvTree));
            }
        }

        /// <summary>
        /// Pushes every floating-point or integer property of the parameter block to the drive
        /// parameters through the helper, and skips other types. A null property value converts to
        /// 0. One exception ends the loop for the remaining properties.
        /// </summary>
        public void SetDriveParaWithDMPara(IDriveTree drvTree, IParameterBlock iparablock)
        {
            try
            {
                if (TcDriveHelper != null && iparablock != null)
                {
                    // The offline list is fetched once and shared by every property pushed below.
                    var _parameters = GetOfflineParameterlist();
                    for (var i = 0; i < iparablock.NrOfParameters; i++)
                    {
                        ParameterDefinition paraDef = iparablock.GetParameterDefinition((uint)i);
                        if (paraDef.paramType == ParameterType.FLOATING_POINT || paraDef.paramType == ParameterType.INTERGER || paraDef.paramType == ParameterType.INTERGER)
                        {
                            var dVal = Convert.ToDouble(iparablock.GetObjectParameter(paraDef.propertyName));
                            tcDriveHelper.TrySetDriveManagerParameter(drvTree, _parameters, iparablock, paraDef.propertyName, dVal);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                WriteReport(e, DriveLogic.GetReportSrc(drvTree));
            }
        }

        /// <summary>
        /// With a helper, the value is checked and applied by the helper, and its VerifyResult is
        /// returned. Without one, the raw value is written to the block and null is returned. An
        /// exception also yields null after it is reported.
        /// </summary>
        public VerifyResult TrySetDriveManagerParameter(IDriveTree drvTree, List<ParaData> _parameters, IParameterBlock iparablock, string propName, double dVal)
        {
            try
            {
                if (TcDriveHelper != null)
                {
                    return TcDriveHelper.TrySetDriveManagerParameter(drvTree, _parameters, iparablock, propName, dVal);
                }
                else
                {
                    iparablock.SetObjectParameter(propName, dVal);
                }
            }
            catch (Exception e)
            {
                WriteReport(e, DriveLogic.GetReportSrc(drvTree));
            }

            return null;
        }

        /// <summary>
        /// Same behaviour as the overload above, but without a parameter list being passed to the
        /// helper.
        /// </summary>
        public VerifyResult TrySetDriveManagerParameter(IDriveTree drvTree, IParameterBlock iparablock, string propName, double dVal)
        {
            try
            {
                if (TcDriveHelper != null)
                {
                    return TcDriveHelper.TrySetDriveManagerParameter(drvTree, iparablock, propName, dVal);
                }
                else
                {
                    iparablock.SetObjectParameter(propName, dVal);
                }
            }
            catch (Exception e)
            {
                WriteReport(e, DriveLogic.GetReportSrc(drvTree));
            }

            return null;
        }

        /// <summary>
        /// Returns false when there is no helper or the helper threw; otherwise it returns the
        /// helper's result.
        /// </summary>
        public async Task<bool> TryUpdateDMParaWithDrivePara(IDriveTree drvTree, IParameterBlock iparablock, string propName, WhichValue whichValue)
        {
            try
            {
                if (TcDriveHelper != null)
                {
                    return await TcDriveHelper.TryUpdateDMParaWithDrivePara(drvTree, iparablock, propName, whichValue);
                }
            }
            catch (Exception e)
            {
                WriteReport(e, DriveLogic.GetReportSrc(drvTree));
            }
            return false;
        }

        /// <summary>
        /// Returns false when there is no helper or an exception was reported; otherwise it returns
        /// the helper's result.
        /// </summary>
        public async Task<bool> UpdateModelWithPara(IDriveTree drvTree, IParameterBlock iparablock, WhichValue whichValue)
        {
            var ret = false;
            try
            {
                if (TcDriveHelper != null)
                {
                    ret = await TcDriveHelper.UpdateModelWithPara(drvTree, iparablock, whichValue);
                }
            }
            catch (Exception e)
            {
                WriteReport(e, DriveLogic.GetReportSrc(drvTree));
            }
            return ret;
        }

        /// <summary>
        /// Same as the overload above, with an explicit parameter list passed to the helper.
        /// </summary>
        public async Task<bool> UpdateModelWithPara(IDriveTree drvTree, List<ParaData> _parameters, IParameterBlock iparablock, WhichValue whichValue)
        {
            var ret = false;
            try
            {
                if (TcDriveHelper != null)
                {
                    ret = await TcDriveHelper.UpdateModelWithPara(drvTree, _parameters, iparablock, whichValue);
                }
            }
            catch (Exception e)
            {
                WriteReport(e, DriveLogic.GetReportSrc(drvTree));
            }
            return ret;
        }

        /// <summary>
        /// Passes the physical address of the power supply to the helper, and reports any
        /// exception.
        /// </summary>
        internal void SetPowerSupplyPhysAddr(int psPhysAddr)
        {
            try
            {
                if (TcDriveHelper != null)
                {
                    TcDriveHelper.SetPowerSupplyPhysAddr(psPhysAddr);
                }
            }
            catch (Exception e)
            {
                WriteReport(e);
            }
        }

        /// <summary>
        /// Acts only when the helper is an AX8000TcHelper; with any other helper the call does
        /// nothing.
        /// </summary>
        internal void SetMultiPowerSupplyControlWord(IDriveTree drvTree, bool isMultiPowerSupply)
        {
            try
            {
                if (TcDriveHelper != null && tcDriveHelper is AX8000TcHelper)
                {
                    ((AX8000TcHelper)TcDriveHelper).SetMultiPowerSupplyControlWord(drvTree, isMultiPowerSupply);
                }
            }
            catch (Exception e)
            {
                WriteReport(e);
            }
        }

        /// <summary>
        /// The helper receives the root drive of the tree rather than drvTree itself, so the
        /// configuration is applied at the root level.
        /// </summary>
        internal void SetDcLinkOutConfiguration(IDriveTree drvTree, int nConfig)
        {
            try
            {
                if (TcDriveHelper != null && tcDriveHelper is AX8000TcHelper)
                {
                    ((AX8000TcHelper)TcDriveHelper).SetDcLinkOutConfiguration(IDriveTreeHelper.GetRootDMDrive(drvTree), nConfig);
                }
            }
            catch (Exception e)
            {
                WriteReport(e);
            }
        }

        public Action AfterPowerSupplyPhysAddrAction
        {
            get; set;
        }

        public event EventHandler SetPowerSupplyPhysAddrDone;
        /// <summary>
        /// The null check skips the call when no handler is subscribed, and it raises the event
        /// with empty arguments.
        /// </summary>
        internal void NotifySetPowerSupplyPhysAddrDone()
        {
            if (SetPowerSupplyPhysAddrDone != null)
            {
                SetPowerSupplyPhysAddrDone(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Returns false when TwinCAT is not started, the drive is offline, there is no helper, or
        /// an exception was reported; otherwise it returns the helper's result.
        /// </summary>
        public async Task<bool> UpdateDeviceInfoWithPara(IDriveTree drvTree, List<ParaData> _parameters)
        {
            try
            {
                if (!IsTargetTwinCATStarted() || !RootTcDMDrive.Status.IsDriveOnline)
                {
                    return false;
                }
                if (TcDriveHelper != null)
                {
                    return await TcDriveHelper.UpdateDeviceInfoWithPara(drvTree, _parameters);
                }
            }
            catch (Exception e)
            {
                WriteReport(e, DriveLogic.GetReportSrc(drvTree));
            }
            return false;
        }
    }           // class TwinCATLogic
}
