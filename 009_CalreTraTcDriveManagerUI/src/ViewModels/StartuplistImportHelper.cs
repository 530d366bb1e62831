/*
 * Pairs each init command of an imported startup list with the matching command of the current
 * startup list, so the two can be shown side by side for either a CoE or an SoE target. The
 * constructor stores the source and target logic, the channels, the data sheet mapping and the
 * flags. GetStartupImportEntryPairlist picks a branch by the target's protocol type. Each branch
 * fills pairs from the import list, completes them from the current list, clamps the rated and
 * peak current entries to the target drive's limits when import is allowed, refreshes every pair's
 * view and sorts the pairs by index.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using CalreTra.TcBaseData;
using CalreTra.TcDriveBase;
using CalreTra.TcDriveManagerLib;
using Privalix.TcDriveCommon;
using Privalix.TcDriveCommon.Unit;
using System.Globalization;


namespace CalreTra.TcDriveManagerUI.ViewModels
{
    /// <summary>
    /// Holds one import session's settings in fields set once by the constructor; every list it
    /// builds is created fresh per call, so only the fields are shared between calls.
    /// </summary>
    class StartuplistImportHelper
    {
        private DriveLogic targetDrvLogic;
        private TwinCATLogic targetTcLogic;
        private IDriveTree targetDrvTree;
        /// <summary>
        /// Channel of the target drive; it is cast or unwrapped when offsets, feedback connectors
        /// or current limits are computed, so a null here throws inside those steps.
        /// </summary>
        private int? selTargetChannel;
        private TwinCATLogic sourceTcLogic;
        /// <summary>
        /// Channel of the source drive, used only to look up its linked feedback connector entries.
        /// </summary>
        private int? selSourceChannel;
        /// <summary>
        /// Stored but not read by any method here.
        /// </summary>
        private bool onlyShowChange;
        /// <summary>
        /// Motor data sheet mapping of the source; the adjust steps use it to find which imported
        /// entries hold the rated and peak values.
        /// </summary>
        private MotorDataSheetMapping sourceDSMapping;
        private TcDMDrive targetDMDrive;
        /// <summary>
        /// Passed to every pair view model, and gates both the feedback-connector flagging and the
        /// current-limit adjustment.
        /// </summary>
        private bool isImportAllowed;
        /// <summary>
        /// Culture used to parse and format every value written into or read from the parameter
        /// items; it stays invariant unless a target logic is given.
        /// </summary>
        private System.Globalization.CultureInfo currentCulture = System.Globalization.CultureInfo.InvariantCulture;

        /// <summary>
        /// With a null targetTcLogic the culture stays invariant and targetDMDrive stays null; the
        /// builder methods read both, so callers pass a target logic before building lists.
        /// </summary>
        public StartuplistImportHelper(DriveLogic targetDrvLogic, TwinCATLogic targetTcLogic, IDriveTree targetDrvTree, int? selTargetChannel,
            TwinCATLogic sourceTcLogic, int? selSourceChannel, MotorDataSheetMapping sourceDSMapping, bool onlyShowChange, bool isImportAllowed)
        {
            this.targetDrvLogic = targetDrvLogic;
            this.targetTcLogic = targetTcLogic;
            this.targetDrvTree = targetDrvTree;
            this.selTargetChannel = selTargetChannel;
            this.sourceTcLogic = sourceTcLogic;
            this.selSourceChannel = selSourceChannel;
            this.sourceDSMapping = sourceDSMapping;
            if (targetTcLogic != null)
            {
                currentCulture = targetTcLogic.CurrentCulture;
                this.targetDMDrive = targetTcLogic.RootTcDMDrive;
            }
            this.onlyShowChange = onlyShowChange;
            this.isImportAllowed = isImportAllowed;
        }


        /// <summary>
        /// Returns null rather than an empty list when no pairs were built, when the protocol
        /// matches neither branch, or when any step throws, so callers must check for null.
        /// </summary>
        public List<ImportEntryPairBase> GetStartupImportEntryPairlist(int curSlotGroupId, int impSlotGroupId, Startuplist curStartuplist, Startuplist impStartuplist)
        {
            List<ImportEntryPairBase> startupImportEntryPairList = null;
            try
            {
                // Protocol values from 10 up to 99 inclusive, compared as ints, take the CoE path;
                // only the exact SoE value takes the SoE path.
                if ((int)targetTcLogic.ProtocalType >= 10 && (int)targetTcLogic.ProtocalType < 100)
                {
                    List<StartupCoEImportEntryPairViewModel> coeStartupImportEntryPairList = this.GetCoEStartupImportEntryPairlist(curSlotGroupId, impSlotGroupId, curStartuplist, impStartuplist);
                    if (coeStartupImportEntryPairList != null && coeStartupImportEntryPairList.Count > 0)
                    {
                        startupImportEntryPairList = new List<ImportEntryPairBase>();
                        startupImportEntryPairList.AddRange(coeStartupImportEntryPairList);
                    }
                }
                else if (targetTcLogic.ProtocalType == EcProtocolType.SoE)
                {
                    List<StartupSoEImportEntryPairViewModel> soeStartupImportEntryPairList = this.GetSoEStartupImportEntryPairlist(curSlotGroupId, impSlotGroupId,curStartuplist, impStartuplist);
                    if (soeStartupImportEntryPairList != null && soeStartupImportEntryPairList.Count > 0)
                    {
                        startupImportEntryPairList = new List<ImportEntryPairBase>();
                        startupImportEntryPairList.AddRange(soeStartupImportEntryPairList);
                    }
                }
            }
            catch (Exception ex)
            { }
            // Any exception thrown in the branches, such as an invalid cast or a null channel, is
            // swallowed above and ends here as a null result.
            return startupImportEntryPairList;
        }



        /// <summary>
        /// The order matters: import entries are added first so that the current-list pass can join
        /// them by index, and the adjustment needs the source entries in place. RefreshView runs
        /// after the adjustment so the views show any clamped values.
        /// </summary>
        private List<StartupCoEImportEntryPairViewModel> GetCoEStartupImportEntryPairlist(int curSlotGroupId, int impSlotGroupId, Startuplist curStartuplist, Startuplist impStartuplist)
        {
            List<StartupCoEImportEntryPairViewModel> importEntryPairList = new List<StartupCoEImportEntryPairViewModel>();
            FillCoEStartuplistImportGroupWithImportList(curSlotGroupId, impSlotGroupId, impStartuplist, importEntryPairList);
            CompleteCoEStartuplistImportGroupWithCurrentList(curSlotGroupId, curStartuplist, importEntryPairList);

            if (isImportAllowed)
            {
                AdjustCoEDriveDependentEntryPairs(importEntryPairList);
            }
            foreach (StartupCoEImportEntryPairViewModel p in importEntryPairList)
            {
                p.RefreshView();
            }
            // Sorts ascending by the pairs' Index; when an Index is null the comparison returns 0
            // and those pairs keep no defined order.
            importEntryPairList.Sort(delegate (StartupCoEImportEntryPairViewModel x, StartupCoEImportEntryPairViewModel y)
            {
                if (x?.Index != null && y.Index != null)
                    return x.Index.CompareTo(y.Index);
                return 0;
            });
            return importEntryPairList;
        }

        /// <summary>
        /// Turns each CoE command of the imported list into a source-only pair. It resolves the
        /// command's parameter in the source device, decides whether it belongs to the imported
        /// slot group, and shifts the index when importing into a different channel. It skips
        /// duplicates, writes the command's value into a cloned parameter, and flags feedback
        /// connector entries that may need adjusting.
        /// </summary>
        private void FillCoEStartuplistImportGroupWithImportList(int curSlotGroupId, int impSlotGroupId, Startuplist impStartuplist, List<StartupCoEImportEntryPairViewModel> importEntryPairList)
        {
            // Every element of this list is cast to CoEDataItem in the lookup below, so the source
            // list is expected to hold only CoE items.
            List<ParaData> sourceParaList = sourceTcLogic.GetOfflineParameterlist();
            // The helper is null when the source is not an AX8000TcHelper, and then both feedback
            // tuples are null and no entry is flagged. A null selSourceChannel throws here, which
            // the caller turns into a null result.
            AX8000TcHelper sourceAX8000TcHelper = sourceTcLogic.TcDriveHelper as AX8000TcHelper;
            Tuple<int, int> srcLinkedFeedbackConnectorTuple1 = sourceAX8000TcHelper?.GetFeedbackConnectorIndexSubIndex((int)selSourceChannel, FeedbackTypeFeedbackUse.External);
            Tuple<int, int> srcLinkedFeedbackConnectorTuple2 = sourceAX8000TcHelper?.GetFeedbackConnectorIndexSubIndex((int)selSourceChannel, FeedbackTypeFeedbackUse.Commutation);
            foreach (EthernCATSlaveMailboxCoEInitCmd srcInitCmd in impStartuplist.CoEInitCmdList)
            {
                int? targetSlotGroupId = null;
                // Index and subindex strings are parsed into ints so they can be compared with
                // parameter indexes and shifted by offsets.
                int srcIndex = Extra.ParseHexDecStringToInt(srcInitCmd.Index);
                int srcSubIndex = Extra.ParseHexDecStringToInt(srcInitCmd.SubIndex);
                // Matches on index only; the subindex is resolved later inside the cloned
                // parameter.
                ParaData srcPara = sourceParaList.FirstOrDefault(p => ((CoEDataItem)p).Index == srcIndex);
                if (srcPara != null && srcPara is CoEData)
                {
                    CoEData srcArrayPara = srcPara as CoEData;
                    // Starts as the source slot id; it changes only when the import crosses slot
                    // groups.
                    targetSlotGroupId = srcArrayPara.SlotId;
                    bool isImportAccepted = false;
                    // Parameters that carry a slot group are accepted only if that group is the
                    // imported one.
                    if (srcArrayPara.SlotGroupId.HasValue)
                    {
                        isImportAccepted = srcArrayPara.SlotGroupId == impSlotGroupId;
                        // When both groups are positive and differ, slot and index are moved by
                        // one channel step. Example: cur 2 and imp 1 give a sign of +1, so the
                        // index rises by indexOffset and the slot by slotOffset. With cur 1 and
                        // imp 2 both fall by the same amounts.
                        if (isImportAccepted && impSlotGroupId > 0 && curSlotGroupId > 0 && curSlotGroupId != impSlotGroupId
                            && targetTcLogic.TcDriveHelper is AX8000TcHelper)
                        {
                            int signPm = Math.Sign(curSlotGroupId - impSlotGroupId);
                            int slotOffset = AX8000TcHelper.GetSlotOffsetAtAnotherChannel();
                            int indexOffset = AX8000TcHelper.GetIndexOffsetAtAnotherChannel(sourceTcLogic, srcArrayPara);
                            targetSlotGroupId = targetSlotGroupId + signPm * slotOffset;
                            srcIndex = srcIndex + signPm * indexOffset;
                        }
                    }
                    else
                    {
                        // Parameters without a slot group are accepted by default. For product
                        // revisions matching the ELM72xx or EL7062 patterns, the group is instead
                        // derived from the parameter index and must equal the imported group.
                        isImportAccepted = true;
                        if (Regex.IsMatch(targetDMDrive.ProductRevision, DriveLogic.ELM72xx) || Regex.IsMatch(targetDMDrive.ProductRevision, DriveLogic.EL7062))
                        {
                            // The group is derived from the unshifted parameter index, before any
                            // channel offset is applied.
                            isImportAccepted = EL7TcDriveHelperBase.GetParameterGroupId(targetTcLogic, srcArrayPara.Index) == impSlotGroupId;
                            // Only the index is shifted here; these drives get no slot offset, and
                            // their slot data is cleared further down.
                            if (impSlotGroupId > 0 && curSlotGroupId > 0 && curSlotGroupId != impSlotGroupId
                                && targetTcLogic.TcDriveHelper is EL7TcDriveHelperBase)
                            {
                                int signPm = Math.Sign(curSlotGroupId - impSlotGroupId);
                                int indexOffset = EL7TcDriveHelperBase.GetIndexOffsetAtAnotherChannel(sourceTcLogic, srcArrayPara);
                                srcIndex = srcIndex + signPm * indexOffset;
                            }
                        }
                    }

                    // The duplicate check uses the possibly shifted index and the subindex against
                    // entries already added, so the first command wins.
                    if (isImportAccepted && importEntryPairList.FirstOrDefault(p => p.IsSameEntry(srcIndex, srcSubIndex, ImportEntryPairSearch.SearchInSource)) == null)
                    {
                        // The clone of the imported command becomes the pair's SourceEntry, and
                        // its Index may be rewritten below.
                        EthernCATSlaveMailboxCoEInitCmd targetPara = srcInitCmd.Clone();
                        CoEDataItem srcParaItem = null;
                        // For a positive subindex on a list parameter, the matching sub-item is
                        // used; otherwise the whole parameter stands for the entry. If no sub-item
                        // has that subindex, srcParaItem is null and the command is dropped.
                        CoEData srcArrayParaWithoutSelect = (CoEData)srcArrayPara.Clone(null);
                        srcParaItem = srcArrayParaWithoutSelect;
                        if (srcSubIndex > 0 && srcArrayParaWithoutSelect.IsList)
                        {
                            srcParaItem = (CoEDataItem)srcArrayParaWithoutSelect.Items.FirstOrDefault(p => ((CoEDataItem)p).SubIndex.HasValue && ((CoEDataItem)p).SubIndex.Value == srcSubIndex);
                        }

                        if (srcParaItem != null)
                        {

                            // Writes the command's value into the cloned item's SetValue so that
                            // the view shows the imported value.
                            TwinCATLogic.SetParaValueWithInitCmd(srcArrayParaWithoutSelect, srcParaItem, targetPara, WhichValue.SetValue, currentCulture);
                            bool needAdjust = false;
                            if (isImportAllowed)
                            {
                                // Only the two feedback connector entries of the source channel
                                // (External and Commutation) can be flagged, and only when their
                                // value is greater than zero.
                                if ((srcLinkedFeedbackConnectorTuple1 != null && srcParaItem.Index == srcLinkedFeedbackConnectorTuple1.Item1 && srcParaItem.SubIndex != null && srcParaItem.SubIndex.Value == srcLinkedFeedbackConnectorTuple1.Item2)
                                    || (srcLinkedFeedbackConnectorTuple2 != null && srcParaItem.Index == srcLinkedFeedbackConnectorTuple2.Item1 && srcParaItem.SubIndex != null && srcParaItem.SubIndex.Value == srcLinkedFeedbackConnectorTuple2.Item2))
                                {
                                    double? doubleValue = srcParaItem.TryGetDoubleValueInUnit(WhichValue.SetValue, currentCulture, true);
                                    needAdjust = doubleValue != null && doubleValue.Value > 0;
                                }
                            }
                            // True only when a channel offset changed the index. The command then
                            // gets the new index as a decimal string, and the cloned parameter is
                            // relabelled so that its view shows the target channel's location.
                            if (Extra.ParseHexDecStringToInt(targetPara.Index) != srcIndex)
                            {
                                if (targetTcLogic.TcDriveHelper is AX8000TcHelper)
                                {
                                    targetPara.Index = srcIndex.ToString();
                                    // AX8000 targets get the current slot group, the group name at
                                    // the other channel and the shifted slot number; the other
                                    // helpers get slot data cleared and only the new index set.
                                    srcArrayParaWithoutSelect.SetSlotGroupSlotNrIndex(curSlotGroupId, AX8000TcHelper.GetSlotGroupNameAtAnotherChannel(targetTcLogic, srcArrayPara), targetSlotGroupId, srcIndex);
                                }
                                else if (targetTcLogic.TcDriveHelper is ELM72xxTcHelper || targetTcLogic.TcDriveHelper is ELNewStepperDriveHelper)
                                {
                                    targetPara.Index = srcIndex.ToString();
                                    srcArrayParaWithoutSelect.SetSlotGroupSlotNrIndex(null, null, null, srcIndex);
                                }
                            }
                            // The pair starts with its source side only; the current-list pass may
                            // attach a target side later.
                            StartupCoEImportEntryPairViewModel srcPair = new StartupCoEImportEntryPairViewModel(this.isImportAllowed);
                            srcPair.SourceEntry = targetPara;
                            srcPair.SourceEntryViewModel = new ParaViewModel(srcParaItem, null, true);
                            srcPair.NeedAdjust = needAdjust;
                            importEntryPairList.Add(srcPair);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds the commands of the current startup list as the target side. A command with the
        /// same index and subindex as an imported entry joins that pair. A command already present
        /// as a target is ignored, and any other command becomes a target-only pair.
        /// </summary>
        private void CompleteCoEStartuplistImportGroupWithCurrentList(int curSlotGroupId, Startuplist curStartuplist, List<StartupCoEImportEntryPairViewModel> importEntryPairList)
        {
            List<ParaData> targetParaList = targetTcLogic.GetOfflineParameterlist();
            foreach (EthernCATSlaveMailboxCoEInitCmd targetInitCmd in curStartuplist.CoEInitCmdList)
            {
                int targetIndex = Extra.ParseHexDecStringToInt(targetInitCmd.Index);
                int targetSubIndex = Extra.ParseHexDecStringToInt(targetInitCmd.SubIndex);
                CoEDataItem targetParaItem = null;
                CoEData targetArrayParaWithoutSelect = null;
                // As in the import pass, the lookup is by index only, and each element is cast to
                // CoEDataItem.
                ParaData targetPara = targetParaList.FirstOrDefault(p => ((CoEDataItem)p).Index == targetIndex);
                if (targetPara != null)
                {

                    CoEDataItem targetArrayPara = (CoEDataItem)targetPara;
                    bool isImportAccepted = false;
                    // Accepted when the parameter has no slot group or belongs to the current
                    // group. The ELM72xx and EL7062 revisions again use the group derived from the
                    // index.
                    if (targetArrayPara.SlotGroupId == null || targetArrayPara.SlotGroupId == curSlotGroupId)
                    {
                        isImportAccepted = true;
                        if (Regex.IsMatch(targetDMDrive.ProductRevision, DriveLogic.ELM72xx) || Regex.IsMatch(targetDMDrive.ProductRevision, DriveLogic.EL7062))
                        {
                            isImportAccepted = EL7TcDriveHelperBase.GetParameterGroupId(targetTcLogic, targetArrayPara.Index) == curSlotGroupId;
                        }
                    }
                    if (isImportAccepted)
                    {
                        EthernCATSlaveMailboxCoEInitCmd impInitCmd = targetInitCmd.Clone();
                        targetArrayParaWithoutSelect = (CoEData)targetArrayPara.Clone(null);
                        targetParaItem = targetArrayParaWithoutSelect;

                        // Same sub-item rule as on the import side: with no matching subindex the
                        // command is skipped.
                        if (targetSubIndex > 0 && targetArrayParaWithoutSelect.IsList)
                        {
                            targetParaItem = (CoEDataItem)targetArrayParaWithoutSelect.Items.FirstOrDefault(p => (((CoEDataItem)p).SubIndex != null && ((CoEDataItem)p).SubIndex.Value == targetSubIndex));
                        }

                        if (targetParaItem != null)
                        {
                            // The current command's value is written into the clone so that the
                            // target view shows what the drive is set to now.
                            TwinCATLogic.SetParaValueWithInitCmd(targetArrayParaWithoutSelect, targetParaItem, impInitCmd, WhichValue.SetValue, currentCulture);
                            // Example: an imported 8016:1 and a current 8016:1 end up as one pair
                            // with both sides. A current 8017:0 with no imported match becomes a
                            // target-only pair, and a second current 8017:0 is then ignored.
                            StartupCoEImportEntryPairViewModel impPair = importEntryPairList.FirstOrDefault(p => p.IsSameEntry(targetIndex, targetSubIndex, ImportEntryPairSearch.SearchInSource));
                            if (impPair == null)
                            {
                                impPair = importEntryPairList.FirstOrDefault(p => p.IsSameEntry(targetIndex, targetSubIndex, ImportEntryPairSearch.SearchInTarget));
                                if (impPair == null)
                                {
                                    StartupCoEImportEntryPairViewModel tluOrigPair = new StartupCoEImportEntryPairViewModel(this.isImportAllowed);
                                    tluOrigPair.TargetEntry = impInitCmd;
                                    tluOrigPair.TargetEntryViewModel = new ParaViewModel(targetParaItem, null, true);
                                    importEntryPairList.Add(tluOrigPair);
                                }
                            }
                            else if (impPair.TargetEntry == null)
                            {
                                impPair.TargetEntry = impInitCmd;
                                impPair.TargetEntryViewModel = new ParaViewModel(targetParaItem, null, true);
                            }
                        }
                    }
                }
            }
        }



        /// <summary>
        /// Finds the pair whose SourceEntry index and subindex parse to the given numbers.
        /// Target-only pairs never match. A null or empty list, or any parse error, gives null.
        /// </summary>
        private StartupCoEImportEntryPairViewModel GetEntryPair(List<StartupCoEImportEntryPairViewModel> importEntryPairList, int nIndex, int nSubIndex)
        {
            try
            {
                if (importEntryPairList?.Count > 0)
                {
                    return importEntryPairList.FirstOrDefault(e => e.SourceEntry != null
                    && !string.IsNullOrEmpty(e.SourceEntry.Index) && Extra.ParseHexDecStringToInt(e.SourceEntry.Index) == nIndex
                    && !string.IsNullOrEmpty(e.SourceEntry.SubIndex) && Extra.ParseHexDecStringToInt(e.SourceEntry.SubIndex) == nSubIndex);
                }
            }
            catch { }
            return null;
        }

        /// <summary>
        /// Reads, in its unit, the SetValue of the imported entry that a CoE data sheet mapping
        /// item refers to. It returns null when the item is missing or not CoE, when no source pair
        /// matches, or on any exception.
        /// </summary>
        private double? GetDoubleFromEntryPair(List<StartupCoEImportEntryPairViewModel> importEntryPairList, DataSheetMappingItem<DataNameType> dsMappingItem)
        {
            try
            {
                if (importEntryPairList?.Count > 0 && dsMappingItem != null && dsMappingItem.ParaRef is CoEMappingParaRef)
                {
                    CoEMappingParaRef mPRef = dsMappingItem.ParaRef as CoEMappingParaRef;
                    StartupCoEImportEntryPairViewModel entryPair = GetEntryPair(importEntryPairList, mPRef.Index, mPRef.SubIndex);
                    if (entryPair != null && entryPair.SourceEntryViewModel.ParaData is CoEDataItem)
                    {
                        return (entryPair.SourceEntryViewModel.ParaData as CoEDataItem).TryGetDoubleValueInUnit(WhichValue.SetValue, currentCulture, true);
                    }
                }
            }
            catch { }
            return null;
        }

        /// <summary>
        /// Runs only for AX8000 targets with a source mapping and a target drive model. It reads
        /// the rated and peak reference values from the imported entries and, if both exist,
        /// computes the target channel's allowed maximum rated and peak current. An imported
        /// configured current that is missing, not positive or above that maximum is replaced by
        /// the maximum.
        /// </summary>
        private void AdjustCoEDriveDependentEntryPairs(List<StartupCoEImportEntryPairViewModel> importEntryPairList)
        {
            if (targetTcLogic.TcDriveHelper is AX8000TcHelper
                && sourceDSMapping != null && targetDMDrive != null && targetDMDrive.DataBaseModel != null)
            {
                double? iRatedFromSource = null;
                double? iPeakFromSource = null;
                // Rotary synchronous motors take their rated reference from nominal torque, and
                // linear ones from nominal force; other construct types leave it null, so nothing
                // is adjusted.
                if (sourceDSMapping.MotorConstructType == ConstrTypeType.SyncRot || sourceDSMapping.MotorConstructType == ConstrTypeType.SyncRot
                    || sourceDSMapping.MotorConstructType == ConstrTypeType.SyncRot)
                {
                    var dsMappingItem = sourceDSMapping.Items.FirstOrDefault(e => e.DataName == DataNameType.NominalTorque);
                    iRatedFromSource = GetDoubleFromEntryPair(importEntryPairList, dsMappingItem);
                }
                else if (sourceDSMapping.MotorConstructType == ConstrTypeType.SyncLin)
                {
                    var dsMappingItem = sourceDSMapping.Items.FirstOrDefault(e => e.DataName == DataNameType.ForceNominal);
                    iRatedFromSource = GetDoubleFromEntryPair(importEntryPairList, dsMappingItem);
                }
                // The peak reference comes from the Iprms mapping item, whatever the construct
                // type.
                var dsMappingPeakCurrentItem = sourceDSMapping.Items.FirstOrDefault(e => e.DataName == DataNameType.Iprms);
                iPeakFromSource = GetDoubleFromEntryPair(importEntryPairList, dsMappingPeakCurrentItem);
                if (iRatedFromSource != null && iPeakFromSource != null)
                {
                    // Defaults that GetPowerSupplySettings can overwrite through its ref
                    // parameters; the result feeds the limit calculations as a voltage in
                    // VoltageUnit.
                    MainSupplyType mSupplyType = MainSupplyType.PHASE_3_AC;
                    double driveMSVoltage = 0;
                    targetDrvLogic.GetPowerSupplySettings(targetDrvTree, ref driveMSVoltage, ref mSupplyType, true);
                    // Two passes: pass 0 handles the configured rated current and pass 1 the
                    // configured peak current.
                    for (int i = 0; i < 2; i++)
                    {
                        Tuple<int, int> indexSubIndexPairFromTarget = null;
                        double? allowedMaxCurrentFromTarget = null;
                        if (i == 0)
                        {
                            indexSubIndexPairFromTarget = AX8000TcHelper.GetIndexSubIndex(targetDrvTree, targetTcLogic.ProtocalType, "ConfiguredChannelRatedCurrent", (int)selTargetChannel);
                            // targetDrvTree is cast to DMInverterChannelType, so any other tree
                            // type throws, and the top-level catch turns that into a null result.
                            allowedMaxCurrentFromTarget = targetTcLogic.GetDriveChannelMaxConfigurableRatedCurrent((DMInverterChannelType)targetDrvTree, mSupplyType, new MDDouble((double)driveMSVoltage, new VoltageUnit()), iRatedFromSource.Value);
                        }
                        else if (i == 1)
                        {
                            indexSubIndexPairFromTarget = AX8000TcHelper.GetIndexSubIndex(targetDrvTree, targetTcLogic.ProtocalType, "ConfiguredChannelPeakCurrent", (int)selTargetChannel);
                            allowedMaxCurrentFromTarget = targetTcLogic.GetDriveChannelMaxConfigurablePeakCurrent((DMInverterChannelType)targetDrvTree, mSupplyType, new MDDouble((double)driveMSVoltage, new VoltageUnit()), null, iPeakFromSource);
                        }

                        if (indexSubIndexPairFromTarget != null && allowedMaxCurrentFromTarget != null)
                        {
                            // The target's index and subindex are looked up among the imported
                            // source entries, so nothing is adjusted unless the import list
                            // contains that entry.
                            StartupCoEImportEntryPairViewModel emtryPair = GetEntryPair(importEntryPairList, indexSubIndexPairFromTarget.Item1, indexSubIndexPairFromTarget.Item2);
                            if (emtryPair != null)
                            {
                                CoEDataItem srcParaItem = emtryPair.SourceEntryViewModel.ParaData as CoEDataItem;
                                double? doubleValue = srcParaItem.TryGetDoubleValueInUnit(WhichValue.SetValue, currentCulture, true);
                                // Example: with an allowed maximum of 10, an imported 12 or 0 is
                                // set to 10, while 8 is left unchanged. Values at or below
                                // double.Epsilon count as unset.
                                if (doubleValue == null || (doubleValue.Value <= double.Epsilon || doubleValue.Value > allowedMaxCurrentFromTarget.Value))
                                {
                                    // The original display text is taken before the overwrite,
                                    // using the target culture's LCID, for the message and
                                    // OriginalSourceValue.
                                    string sOrigDngValue = srcParaItem.GetDisplayValue(WhichValue.SetValue, targetTcLogic.CurrentCulture.LCID, true, false);
                                    // Only when SetDisplayValue reports success are the message,
                                    // original value and adjusted flag set, and the command's data
                                    // bytes rebuilt from the new value, so the SourceEntry and its
                                    // view stay in step.
                                    if (srcParaItem.SetDisplayValue(WhichValue.SetValue, allowedMaxCurrentFromTarget.Value.ToString(currentCulture), currentCulture, true, true))
                                    {
                                            emtryPair.AdjustedMessage = "The value of '" + srcParaItem.GetObjectIndexString() + " (" + ((ParaData)srcParaItem).GetCultureName(currentCulture.LCID) + ")' is modified from '"
                                            + sOrigDngValue + " " + srcParaItem.DisplayUnit + "' to '"
                                            + allowedMaxCurrentFromTarget.Value.ToString(currentCulture) + " " + srcParaItem.DisplayUnit + "' according to the target device's allowed limit.";
                                        emtryPair.OriginalSourceValue = sOrigDngValue;
                                        emtryPair.IsSourceEntryAdjustedForImport = true; 
                                        ((DeviceTypeMailboxCoEInitCmd)emtryPair.SourceEntry).Data.Value = srcParaItem.GetBinaryArrFromValue( WhichValue.SetValue);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same sequence as the CoE path, with SoE entries keyed by IDN only and the subindex
        /// always 0.
        /// </summary>
        private List<StartupSoEImportEntryPairViewModel> GetSoEStartupImportEntryPairlist(int curSlotGroupId, int impSlotGroupId, Startuplist curStartuplist, Startuplist impStartuplist)
        {
            List<StartupSoEImportEntryPairViewModel> importEntryPairList = new List<StartupSoEImportEntryPairViewModel>();
            FillSoEStartuplistImportGroupWithImportList(curSlotGroupId, impSlotGroupId, impStartuplist, importEntryPairList);
            CompleteSoEStartuplistImportGroupWithCurrentList(curSlotGroupId, curStartuplist, importEntryPairList);

            if (isImportAllowed)
            {
                AdjustSoEDriveDependentEntryPairs(importEntryPairList);
            }
            foreach (StartupSoEImportEntryPairViewModel p in importEntryPairList)
            {
                p.RefreshView();
            }

            // Sorts by the IDN parsed from each Index string. If parsing throws, the two Index
            // strings are compared as text instead.
            importEntryPairList.Sort(delegate (StartupSoEImportEntryPairViewModel x, StartupSoEImportEntryPairViewModel y)
            {
                try
                {
                    UInt16 nx = SoE.GetIDNfromStr(x.Index);
                    return nx.CompareTo(SoE.GetIDNfromStr(y.Index));
                }
                catch (Exception ex)
                {
                }
                return x.Index.CompareTo(y.Index);
            });
            return importEntryPairList;
        }

        /// <summary>
        /// Turns each SoE command of the imported list into a source-only pair. A command is
        /// accepted when its parameter is a device parameter or its DriveNo equals the imported
        /// slot group. When import is allowed, feedback connectors are checked and adjusted for the
        /// target channel, and the unadjusted value is kept for display.
        /// </summary>
        private void FillSoEStartuplistImportGroupWithImportList(int curSlotGroupId, int impSlotGroupId, Startuplist impStartuplist, List<StartupSoEImportEntryPairViewModel> importEntryPairList)
        {
            List<ParaData> sourceParaList = sourceTcLogic.GetOfflineParameterlist();
            foreach (EthernCATSlaveMailboxSoEInitCmd srcInitCmd in impStartuplist.SoEInitCmdList)
            {
                int srcIndex = srcInitCmd.IDN;
                // Only SoEData items with the command's IDN match, so other item types in the list
                // are skipped.
                ParaData srcPara = sourceParaList.FirstOrDefault(p => p is SoEData && p.Index == srcIndex);
                if (srcPara != null)
                {
                    SoEData srcArrayPara = srcPara as SoEData;
                    if ((srcArrayPara.IsDeviceParameter == true || srcInitCmd.DriveNo == impSlotGroupId)
                        && importEntryPairList.FirstOrDefault(p => p.IsSameEntry(srcIndex, 0, ImportEntryPairSearch.SearchInSource)) == null)
                    {
                        EthernCATSlaveMailboxSoEInitCmd targetPara = srcInitCmd.Clone();
                        SoEData srcArrayParaWithoutSelect = (SoEData)srcArrayPara.Clone(null);
                        SoEData srcSelectParaItem = null;
                        string impMessage = null;
                        // Decodes the command's data bytes for its DriveNo into the clone's
                        // SetValue.
                        srcArrayParaWithoutSelect.SetValueFromStartuplistBinaryArr(srcInitCmd.DriveNo, WhichValue.SetValue, srcInitCmd.Data, currentCulture);
                        if (isImportAllowed)
                        {
                            // selTargetChannel.Value throws when the channel is null, which the
                            // top-level catch turns into a null result.
                            Tuple<bool, string> adjustDataPair = AX5000TcHelper.CheckAndAdjustFeedbackConnectors(srcArrayParaWithoutSelect, srcInitCmd.DriveNo, this.selTargetChannel.Value, targetTcLogic.CurrentCulture);
                            // Item1 reports that the clone was changed, and Item2 carries the
                            // message. A second clone from the untouched parameter is then decoded
                            // from the same bytes to keep the pre-adjust value, and the command
                            // data is re-encoded from the adjusted clone.
                            if (adjustDataPair.Item1)
                            {
                                impMessage = adjustDataPair.Item2;
                                srcSelectParaItem = (SoEData)srcArrayPara.Clone(null);
                                srcSelectParaItem.SetValueFromStartuplistBinaryArr(srcInitCmd.DriveNo, WhichValue.SetValue, srcInitCmd.Data, currentCulture);
                                targetPara.Data = srcArrayParaWithoutSelect.GetStartuplistBinaryArrFromValue(srcInitCmd.DriveNo, WhichValue.SetValue);
                            }
                        }
                        // OriginalSourceEntryViewModel stays null unless the feedback check
                        // changed the value.
                        StartupSoEImportEntryPairViewModel srcPair = new StartupSoEImportEntryPairViewModel(this.isImportAllowed)
                        {
                            SourceEntry = targetPara,
                            SourceEntryViewModel = new ParaViewModel(srcArrayParaWithoutSelect, srcInitCmd.DriveNo, true),
                            OriginalSourceEntryViewModel = srcSelectParaItem != null ? new ParaViewModel(srcSelectParaItem, srcInitCmd.DriveNo, true) : null,
                            AdjustedMessage = impMessage
                        };
                        importEntryPairList.Add(srcPair);
                    }
                }
            }
        }

        /// <summary>
        /// Adds the current list's SoE commands as the target side, with the same joining rules as
        /// the CoE pass: join a source pair, ignore a duplicate target, otherwise add a target-only
        /// pair. Commands are accepted for device parameters or when DriveNo equals the current
        /// slot group.
        /// </summary>
        private void CompleteSoEStartuplistImportGroupWithCurrentList(int curSlotGroupId, Startuplist curStartuplist, List<StartupSoEImportEntryPairViewModel> importEntryPairList)
        {
            List<ParaData> targetParaList = targetTcLogic.GetOfflineParameterlist();
            foreach (EthernCATSlaveMailboxSoEInitCmd targetInitCmd in curStartuplist.SoEInitCmdList)
            {
                int targetIndex = targetInitCmd.IDN;
                ParaData targetPara = targetParaList.FirstOrDefault(p => p is SoEData && p.Index == targetIndex);
                if (targetPara != null)
                {
                    SoEData targetArrayPara = targetPara as SoEData;

                    if (targetArrayPara.IsDeviceParameter || targetInitCmd.DriveNo == curSlotGroupId)
                    {
                        EthernCATSlaveMailboxSoEInitCmd impInitCmd = targetInitCmd.Clone();
                        SoEData targetArrayParaWithoutSelect = (SoEData)targetArrayPara.Clone(null);
                        targetArrayParaWithoutSelect.SetValueFromStartuplistBinaryArr(targetInitCmd.DriveNo, WhichValue.SetValue, targetInitCmd.Data, currentCulture);
                        StartupSoEImportEntryPairViewModel impPair = importEntryPairList.FirstOrDefault(p => p.IsSameEntry(targetIndex, 0, ImportEntryPairSearch.SearchInSource));
                        if (impPair == null)
                        {
                            impPair = importEntryPairList.FirstOrDefault(p => p.IsSameEntry(targetIndex, 0, ImportEntryPairSearch.SearchInTarget));
                            if (impPair == null)
                            {
                                StartupSoEImportEntryPairViewModel tluOrigPair = new StartupSoEImportEntryPairViewModel(this.isImportAllowed);
                                tluOrigPair.TargetEntry = impInitCmd;
                                tluOrigPair.TargetEntryViewModel = new ParaViewModel(targetArrayParaWithoutSelect, targetInitCmd.DriveNo, true);
                                importEntryPairList.Add(tluOrigPair);
                            }
                        }
                        else if (impPair.TargetEntry == null)
                        {
                            impPair.TargetEntry = impInitCmd;
                            impPair.TargetEntryViewModel = new ParaViewModel(targetArrayParaWithoutSelect, targetInitCmd.DriveNo, true);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// SoE counterpart of the CoE reader: it matches the source entry by IDN only and decodes
        /// the value for that entry's DriveNo.
        /// </summary>
        private double? GetDoubleFromEntryPair(List<StartupSoEImportEntryPairViewModel> importEntryPairList, DataSheetMappingItem<DataNameType> dsMappingItem)
        {
            try
            {
                if (importEntryPairList?.Count > 0 && dsMappingItem != null && dsMappingItem.ParaRef is SoEMappingParaRef)
                {
                    SoEMappingParaRef mPRef = dsMappingItem.ParaRef as SoEMappingParaRef;
                    StartupSoEImportEntryPairViewModel entryPair = importEntryPairList.FirstOrDefault(e => e.SourceEntry != null
                        && e.SourceEntry.IDN == mPRef.Index);
                    if (entryPair != null && entryPair.SourceEntryViewModel.ParaData is SoEData)
                    {
                        return (entryPair.SourceEntryViewModel.ParaData as SoEData).TryGetDoubleValueInUnit(entryPair.SourceEntry.DriveNo, WhichValue.SetValue, currentCulture);
                    }
                }
            }
            catch { }
            return null;
        }

        /// <summary>
        /// Same clamping as the CoE version, for AX5000 targets. Entries are found by IDN through
        /// the source mapping's Paraset, values are read with the source culture, and only values
        /// at or below 0 or above the limit are replaced.
        /// </summary>
        private void AdjustSoEDriveDependentEntryPairs(List<StartupSoEImportEntryPairViewModel> importEntryPairList)
        {
            if (targetTcLogic.TcDriveHelper is AX5000TcHelper 
                && sourceDSMapping != null && targetDMDrive != null && targetDMDrive.DataBaseModel != null)
            {
                double? iRatedFromSource = null;
                double? iPeakFromSource = null;
                if (sourceDSMapping.MotorConstructType == ConstrTypeType.SyncRot || sourceDSMapping.MotorConstructType == ConstrTypeType.SyncRot
                    || sourceDSMapping.MotorConstructType == ConstrTypeType.SyncRot)
                {
                    var dsMappingItem = sourceDSMapping.Items.FirstOrDefault(e => e.DataName == DataNameType.NominalTorque);
                    iRatedFromSource = GetDoubleFromEntryPair(importEntryPairList, dsMappingItem);
                }
                else if (sourceDSMapping.MotorConstructType == ConstrTypeType.SyncLin)
                {
                    // Linear motors may have several nominal-force mapping items; the first that
                    // yields a value from the imported entries is used.
                    var dsMappingList = sourceDSMapping.Items.Where(e => e.DataName == DataNameType.ForceNominal);
                    if (dsMappingList != null && dsMappingList.Count() > 0)
                    {
                        foreach (DataSheetMappingItem<DataNameType> mappingItem in dsMappingList)
                        {
                            iRatedFromSource = GetDoubleFromEntryPair(importEntryPairList, mappingItem);
                            if (iRatedFromSource != null)
                                break;
                        }
                    }

                }
                var dsMappingPeakCurrentItem = sourceDSMapping.Items.FirstOrDefault(e => e.DataName == DataNameType.Iprms);
                iPeakFromSource = GetDoubleFromEntryPair(importEntryPairList, dsMappingPeakCurrentItem);
                if (iRatedFromSource != null && iPeakFromSource != null)
                {
                    MainSupplyType mSupplyType = MainSupplyType.PHASE_3_AC;
                    double driveMSVoltage = 0;
                    targetDrvLogic.GetPowerSupplySettings(targetDrvTree, ref driveMSVoltage, ref mSupplyType, false);
                    for (int i = 0; i < 2; i++)
                    {
                        // Only Item1, the IDN, is used to find the entry below; the sub-item path
                        // is not read.
                        Tuple<ushort, string> indexSubItemPathPairFromTarget = null;
                        double? allowedMaxCurrentFromTarget = null;
                        if (i == 0)
                        {
                            indexSubItemPathPairFromTarget = AX5000TcHelper.GetIndexSubItemPath(targetDrvTree, "ConfiguredChannelRatedCurrent", sourceDSMapping.Paraset);
                            allowedMaxCurrentFromTarget = targetTcLogic.GetDriveChannelMaxConfigurableRatedCurrent((DMInverterChannelType)targetDrvTree, mSupplyType, new MDDouble((double)driveMSVoltage, new VoltageUnit()), iRatedFromSource.Value);
                        }
                        else if (i == 1)
                        {
                            indexSubItemPathPairFromTarget = AX5000TcHelper.GetIndexSubItemPath(targetDrvTree, "ConfiguredChannelPeakCurrent", sourceDSMapping.Paraset);
                            allowedMaxCurrentFromTarget = targetTcLogic.GetDriveChannelMaxConfigurablePeakCurrent((DMInverterChannelType)targetDrvTree, mSupplyType, new MDDouble((double)driveMSVoltage, new VoltageUnit()), null, iPeakFromSource);
                        }
                        if (indexSubItemPathPairFromTarget != null && allowedMaxCurrentFromTarget != null)
                        {
                            StartupSoEImportEntryPairViewModel emtryPair = importEntryPairList.FirstOrDefault(e => e.SourceEntry != null
                                && e.SourceEntry.IDN == indexSubItemPathPairFromTarget.Item1);
                            if (emtryPair != null)
                            {
                                SoEData srcArrayPara = emtryPair.SourceEntryViewModel.ParaData as SoEData; 
                                int driveNo = emtryPair.SourceEntry.DriveNo;
                                double? doubleValue = srcArrayPara.TryGetDoubleValueInUnit(driveNo, WhichValue.SetValue, sourceTcLogic.CurrentCulture);
                                if (doubleValue == null || (doubleValue.Value <= 0 || doubleValue.Value > allowedMaxCurrentFromTarget.Value))
                                {
                                    // A clone taken before SetDisplayValue keeps the original
                                    // value for the message and for OriginalSourceEntryViewModel.
                                    SoEData orignalSrcArrayPara = (SoEData)srcArrayPara.Clone(null);
                                    if (srcArrayPara.SetDisplayValue(driveNo, WhichValue.SetValue, allowedMaxCurrentFromTarget.Value.ToString(currentCulture), currentCulture, true))
                                    {
                            
                                        // On success the message names the parameter path together
                                        // with the original and the new value and unit. The
                                        // original view is stored, and the command data is
                                        // re-encoded from the adjusted parameter for this DriveNo.
                                        emtryPair.AdjustedMessage = "The value of '"+ srcArrayPara.GetDisplayPath(currentCulture) + "' is modified from '"
                                            + orignalSrcArrayPara.GetDisplayValue(driveNo, WhichValue.SetValue, currentCulture.LCID, false) + " " + orignalSrcArrayPara.GetChnUnit(driveNo) + "' to '"
                                            + allowedMaxCurrentFromTarget.Value.ToString(currentCulture)+" "+ orignalSrcArrayPara.GetChnUnit(driveNo) + "' according to the target device's allowed limit.";
                                        emtryPair.OriginalSourceEntryViewModel = new ParaViewModel(orignalSrcArrayPara, driveNo, true);
                                        ((DeviceTypeMailboxSoEInitCmd)emtryPair.SourceEntry).Data = srcArrayPara.GetStartuplistBinaryArrFromValue(driveNo, WhichValue.SetValue);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }



}
