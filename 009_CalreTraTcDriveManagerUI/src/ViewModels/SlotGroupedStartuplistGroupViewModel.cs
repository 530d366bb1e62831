/*
 * Builds the slot-grouped startup list group. The selected channels are turned into slot group ids
 * (channel + 1, or 0 when no channel is selected). Import-side slots of the selected group are
 * collected first and renumbered when the two groups differ. Current slots then fill the empty
 * target side of a matching pair or become target-only pairs, and the result is sorted. Startup
 * CoE entry pairs from the helper are attached under the slot whose SlotId matches. Finally,
 * ImportEntryPairs is rebuilt from the slots, optionally filtered to entries with an available
 * prompt, and each entry is flagged with a summary of its children's value states.
 */
using CalreTra.TcBaseData;
using CalreTra.TcDriveManagerLib;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    public class SlotGroupedStartuplistGroupViewModel : ImportGroupViewModel
    {
        private TwinCATLogic targetTcLogic;
        private int? selTargetChannel;
        private TwinCATLogic sourceTcLogic;
        private int? selSourceChannel;
        private bool onlyShowChange;
        private StartuplistImportHelper startuplistImportHelper;


        public SlotGroupedStartuplistGroupViewModel(DriveLogic targetDrvLogic, TwinCATLogic targetTcLogic, IDriveTree targetDrvTree, int? selTargetChannel, 
            TwinCATLogic sourceTcLogic, int? selSourceChannel, MotorDataSheetMapping sourceDSMapping, bool onlyShowChange, bool isImportAllowed) : base(ImportGroupKey.SlotGroupedStartuplist)
        {
            // The helper gets every input, including the drive tree and data-sheet mapping that
            // this class does not keep, and it produces the startup entry pairs.
            this.startuplistImportHelper = new StartuplistImportHelper(targetDrvLogic, targetTcLogic, targetDrvTree, selTargetChannel, sourceTcLogic, selSourceChannel, sourceDSMapping, onlyShowChange, isImportAllowed);
            this.targetTcLogic = targetTcLogic;
            this.selTargetChannel = selTargetChannel;
            this.sourceTcLogic = sourceTcLogic;
            this.selSourceChannel = selSourceChannel;
            this.onlyShowChange = onlyShowChange;
            IsImportAllowed = isImportAllowed;
        }


        /// <summary>
        /// 转换getImportEntryPairsFromDriveLogic返回的Startuplist，按照SlotGroup进行重新排序并且更新uc中显示的所有的Slots(s)
        /// </summary>
        public override void FillImportEntryPairs()
        {
            try
            {
                var dataList = new List<ImportEntryPairBase>();
                List<SlotImportEntryPairViewModel> slotList = new List<SlotImportEntryPairViewModel>();
                List<ImportEntryPairBase> slotGroupedStartupList = null;
                // For example, channel 0 selects slot group 1, channel 1 selects slot group 2, and
                // no selection leaves 0.
                var selSlotGroupIdForTarget = 0;
                if (selTargetChannel.HasValue)
                {
                    selSlotGroupIdForTarget = selTargetChannel.Value + 1;
                }
                var selSlotGroupIdForSource = 0;
                if (selSourceChannel.HasValue)
                {
                    selSlotGroupIdForSource = selSourceChannel.Value + 1;
                }

                // targetTcLogic and sourceTcLogic are used without null checks, so both must be
                // non-null here.
                var targetSlotsMananger = targetTcLogic.SlotsManager;
                var sourceSlotsMananger = sourceTcLogic.SlotsManager;
                if (targetSlotsMananger != null && sourceSlotsMananger != null)
                {
                    // If either SlotsManager is null slotList stays empty, so no startup entries
                    // are attached and no slots are shown.
                    slotList = GetSlotsImportEntryPairlist(selSlotGroupIdForTarget, selSlotGroupIdForSource, targetSlotsMananger, sourceSlotsMananger);
                }

                var targetStartupList = targetTcLogic.Startuplist;
                var sourceStartuplist = sourceTcLogic.Startuplist;
                // If either startup list is null, ImportEntryPairs is neither cleared nor rebuilt,
                // so its earlier content stays.
                if (targetStartupList != null && sourceStartuplist != null)
                {
                    slotGroupedStartupList = startuplistImportHelper.GetStartupImportEntryPairlist(selSlotGroupIdForTarget, selSlotGroupIdForSource, targetStartupList, sourceStartuplist);
                    if (slotGroupedStartupList != null)
                    {
                        foreach (var sgsEntry in slotGroupedStartupList)
                        {
                            // Only CoE startup pairs are attached; any other entry type in the
                            // returned list does not appear in the rebuilt group.
                            if (sgsEntry is StartupCoEImportEntryPairViewModel)
                            {
                                var startupCoePair = (StartupCoEImportEntryPairViewModel) sgsEntry;
                                ParaViewModel coePara = null;
                                // The target parameter view-model is preferred; the source one is
                                // used only when the target is missing.
                                if (startupCoePair.TargetEntryViewModel != null)
                                {
                                    coePara = (ParaViewModel)startupCoePair.TargetEntryViewModel;
                                }
                                if (coePara == null && startupCoePair.SourceEntryViewModel != null)
                                {
                                    coePara = (ParaViewModel)startupCoePair.SourceEntryViewModel;
                                }
                                if (coePara != null && coePara.ParaData is CoEDataItem)
                                {
                                    var coeDataItem = (CoEDataItem)coePara.ParaData;
                                    // A CoE item without a SlotId is not attached to any slot and
                                    // is not shown.
                                    if (coeDataItem.SlotId.HasValue)
                                    {
                                        // Each slot pair is matched by its target slot when
                                        // present, otherwise by its source slot, comparing SlotId
                                        // with the CoE item's SlotId.
                                        var slotEntry = slotList.FirstOrDefault(s =>
                                        {
                                            DMSlotType coeSlot = null;
                                            if (s.TargetEntry != null)
                                            {
                                                coeSlot = s.TargetEntry;
                                            }
                                            if (coeSlot == null && s.SourceEntry != null)
                                            {
                                                coeSlot = s.SourceEntry;
                                            }
                                            if (coeSlot != null && coeSlot.SlotId == coeDataItem.SlotId) { return true; }
                                            return false;
                                        });
                                        // The CoE pair goes under the first matching slot only;
                                        // with no matching slot it is not shown.
                                        if (slotEntry != null)
                                        {
                                            slotEntry.ImportEntryPairItems.Add(sgsEntry);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // dataList is new and empty here, so after the Clear it holds only the slot
                    // pairs, with the CoE pairs nested inside them.
                    dataList.Clear();
                    dataList.AddRange(slotList);
                    refreshSolotGroupedStartuplistImprotEntrys(dataList);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }


        /// 获取Slots列表
        private List<SlotImportEntryPairViewModel> GetSlotsImportEntryPairlist(int curSlotGroupId, int impSlotGroupId, SlotsManager curSlotsMananger, SlotsManager impSlotsMananger)
        {
            // The import side runs first, so its pairs exist when the current side looks for a
            // pair whose target is still empty.
            var result = new List<SlotImportEntryPairViewModel>();
            FillSlotsImportGroupWithImportList(curSlotGroupId, impSlotGroupId, impSlotsMananger, result);
            CompleteSlotsImportGroupWithCurrentList(curSlotGroupId, curSlotsMananger, result);
            // Each pair is refreshed once, after both sides have been assigned.
            foreach (var item in result)
            {
                item.RefreshView();
            }
            // 这里排序扮演重要角色，保证ImportEntryPairs和显示界面相联动
            result.Sort((x, y) => { return x.Index.CompareTo(y.Index); });
            return result;
        }


        /// 当前工程连接的2轴伺服驱动器，1轴伺服驱动器，双轴电源，单轴电源的engineeringInfo中会有slots的信息
        /// 如果调入的数据也有slot,那么载入的列表就是调入的
        /// 调入数据之外的数据都被添加到tar中，如：当前工程有4轴伺服驱动器的SG1和SG2，导入的工程有4轴伺服驱动器的SG1，那么最终结果为SG1有导入的数据，SG2则保留当前的4轴伺服器数据
        private void FillSlotsImportGroupWithImportList(int curSlotGroupId, int impSlotGroupId, SlotsManager impSlotsMananger, List<SlotImportEntryPairViewModel> importEntryPairList)
        {
            // The group name comes from the target device's slot group whose SlotGroup text parses
            // to curSlotGroupId; it stays null when none matches and is only used when a slot is
            // renumbered. EtherCatDevice must be a DeviceType, or the cast throws.
            NameType[] slotGroupName = null;
            var slotGroupXmlData = ((DeviceType)targetTcLogic.ParaManager.EtherCatDevice).Slots.SlotGroupData.FirstOrDefault((sg) => { return Extra.ParseHexDecStringToInt(sg.SlotGroup) == curSlotGroupId; });
            if (slotGroupXmlData != null)
            {
                slotGroupName = slotGroupXmlData.Name;
            }
            foreach (var impSlot in impSlotsMananger.Slots)
            {
                // A slot is skipped when its ModuleIdent is null or when every ident parses to 0.
                if (impSlot.ConfigSlot.ModuleIdent != null)
                {
                    var validModuleIdent = impSlot.ConfigSlot.ModuleIdent.FirstOrDefault(m => { return Extra.ParseHexDecStringToInt(m) != 0; });
                    if (validModuleIdent != null)
                    {
                        var nSlot = impSlot.SlotId;
                        // Only slots in the selected import slot group are taken; with no source
                        // channel selected this is group 0.
                        if (impSlot.SlotGroupId == impSlotGroupId)
                        {
                            // Slot numbers are shifted only when both groups are selected and
                            // differ. With offset k, current group 2 and import group 1 give sign
                            // +1, so slot n becomes n + k; current 1 and import 2 give n − k.
                            if (impSlotGroupId > 0 && curSlotGroupId > 0 && curSlotGroupId != impSlotGroupId)
                            {
                                var nMultiply = Math.Sign(curSlotGroupId - impSlotGroupId);
                                var channelOffset = AX8000TcHelper.GetSlotOffsetAtAnotherChannel();
                                nSlot = nSlot + (nMultiply * channelOffset);
                            }
                            // Pairs are matched by the possibly shifted slot number on the source
                            // side, so a later import slot with the same number is ignored.
                            var slotImportEntry = importEntryPairList.FirstOrDefault(p => p.IsSameEntry(nSlot, 0, ImportEntryPairSearch.SearchInSource));
                            if (slotImportEntry == null)
                            {
                                // The new slot keeps the import SlotId; when the number was
                                // shifted, the slot is moved into the current slot group and given
                                // the group name and the new number.
                                var targetSlot = new DMSlotType(impSlot.SlotId, impSlot.ConfigSlot.Clone(), sourceTcLogic.ParaManager, ((DMReportable)sourceTcLogic).Reporter);
                                if (targetSlot.SlotId != nSlot)
                                {
                                    targetSlot.SetSlotGroupSlotNrAndCo(curSlotGroupId, slotGroupName, nSlot);
                                }
                                importEntryPairList.Add(new SlotImportEntryPairViewModel(IsImportAllowed) { SourceEntry = targetSlot, SourceEntryViewModel = new SlotViewModel(targetSlot, impSlotsMananger) });

                            }
                        }
                    }
                }
            }
        }


        private void CompleteSlotsImportGroupWithCurrentList(int curSlotGroupId, SlotsManager curSlotsMananger, List<SlotImportEntryPairViewModel> importEntryPairList)
        {
            // Current slots get the same ModuleIdent filter as import slots, but only those in
            // curSlotGroupId are taken and their numbers are never shifted.
            foreach (var curSlot in curSlotsMananger.Slots)
            {
                if (curSlot.ConfigSlot.ModuleIdent != null)
                {
                    var validModuleIdent = curSlot.ConfigSlot.ModuleIdent.FirstOrDefault(m => { return Extra.ParseHexDecStringToInt(m) != 0; });
                    if (validModuleIdent != null)
                    {
                        var nSlot = curSlot.SlotId;
                        if (curSlot.SlotGroupId == curSlotGroupId)
                        {
                            // The current ConfigSlot is passed as is, without the Clone call used
                            // on the import side.
                            var targetSlot = new DMSlotType(nSlot, curSlot.ConfigSlot, targetTcLogic.ParaManager, ((DMReportable)targetTcLogic).Reporter);
                            // A current slot matches an import pair whose source slot number
                            // equals its own SlotId.
                            var slotImportEntry = importEntryPairList.FirstOrDefault(p => p.IsSameEntry(nSlot, 0, ImportEntryPairSearch.SearchInSource));
                            if (slotImportEntry == null)
                            {
                                importEntryPairList.Add(new SlotImportEntryPairViewModel(IsImportAllowed) { TargetEntry = targetSlot, TargetEntryViewModel = new SlotViewModel(targetSlot, curSlotsMananger) });
                            }
                            else if (slotImportEntry.TargetEntry == null)
                            {
                                slotImportEntry.TargetEntry = targetSlot;
                                slotImportEntry.TargetEntryViewModel = new SlotViewModel(targetSlot, curSlotsMananger);
                            }
                        }
                    }
                }
            }
        }


        private void refreshSolotGroupedStartuplistImprotEntrys(List<ImportEntryPairBase> slotGroupedStartupEntryPairList)
        {
            // Clearing first means each call replaces the shown entries instead of adding to them.
            ImportEntryPairs.Clear();

            for (int i = 0; i < slotGroupedStartupEntryPairList.Count; i++)
            {
                var entryPairItem = slotGroupedStartupEntryPairList[i];
                if (onlyShowChange)
                {
                    // Only direct children are checked, so an entry whose available prompts lie
                    // deeper down is left out.
                    if (entryPairItem.IsPromptActiveAvailable || entryPairItem.ImportEntryPairItems?.FirstOrDefault(e => e.IsPromptActiveAvailable) != null)
                    {
                        // Children are pruned before the entry is added, so the entry shows only
                        // its prompt-available children.
                        refreshChildImportEntrys(entryPairItem);
                        ImportEntryPairs.Add(entryPairItem);
                    }
                }
                else
                {
                    ImportEntryPairs.Add(entryPairItem);
                }

                // These flags are set for every entry, including ones filtered out above, and they
                // look at direct children only. A null child list compares as not > 0, so each
                // flag becomes false; for example, a child in the NotSame state sets
                // HasNotSameContent to true.
                entryPairItem.HasNotSameContent = entryPairItem.ImportEntryPairItems?.Count > 0 ? entryPairItem.ImportEntryPairItems?.FirstOrDefault(p => p.GetValueState() == ImportItemBaseViewModel.ValueStateEnum.NotSame) != null : false;
                entryPairItem.HasOnlyTargetContent = entryPairItem.ImportEntryPairItems?.Count > 0 ? entryPairItem.ImportEntryPairItems?.FirstOrDefault(p => p.GetValueState() == ImportItemBaseViewModel.ValueStateEnum.OnlyTarget) != null : false;
                entryPairItem.HasOnlySourceContent = entryPairItem.ImportEntryPairItems?.Count > 0 ? entryPairItem.ImportEntryPairItems?.FirstOrDefault(p => p.GetValueState() == ImportItemBaseViewModel.ValueStateEnum.OnlySource) != null : false;
            }
        }


        /// <summary>
        /// keeps only the child entry pairs whose prompt is available
        /// </summary>
        /// <param name="pair"></param>
        private void refreshChildImportEntrys(ImportEntryPairBase pair)
        {
            // Only direct children are pruned; grandchildren are left as they are.
            if (onlyShowChange && pair.ImportEntryPairItems != null && pair.ImportEntryPairItems.Count > 0)
            {
                int i = 0;
                // i moves on only when a child is kept, because Remove shifts later items down.
                // For [A available, B not, C available], A stays at 0, B is removed at 1, C moves
                // to 1 and stays, and the loop ends at 2.
                while (i < pair.ImportEntryPairItems.Count)
                {
                    var childPair = pair.ImportEntryPairItems[i];
                    if (childPair.IsPromptActiveAvailable)
                    {
                        i++;
                        continue;
                    }
                    else
                    {
                        pair.ImportEntryPairItems.Remove(childPair);
                    }
                }
            }
        }
    }
}
