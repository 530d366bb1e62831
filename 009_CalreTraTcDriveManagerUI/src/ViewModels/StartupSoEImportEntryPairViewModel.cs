/*
 * Builds one row of an import comparison for an SoE startup command, pairing target and source
 * commands by IDN. DecideImportPrompt sets the prompt from which entries exist, Fixed, Disabled,
 * Data and transitions. RefreshView then fills the row and calls AddImportItems, which builds
 * child rows recursively to any depth. An optional OriginalSourceEntryViewModel holds the source
 * values before they were adjusted. When one of its set values differs from the matching source
 * value, the row or child row is flagged with IsSourceEntryAdjustedForImport and keeps the earlier
 * value in OriginalSourceValue.
 */
using CalreTra.TcBaseData;
using CalreTra.TcDriveManagerUI.Culture;
using CalreTra.TcDriveManagerUI.Helper;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    public class StartupSoEImportEntryPairViewModel : ImportEntryPairBase,
        IImportEntryPair<EthernCATSlaveMailboxSoEInitCmd, ParaViewModel>
    {
        public StartupSoEImportEntryPairViewModel(bool isImportAllowed) : base(isImportAllowed)
        {
        }

        private ObservableCollection<ImportItemViewModel> items;

        /// <summary>
        /// Matches only the command's IDN against nIndex. nSubIndex is not used for SoE entries.
        /// </summary>
        public override bool IsSameEntry(int nIndex, int nSubIndex, ImportEntryPairSearch searchIn)
        {
            EthernCATSlaveMailboxSoEInitCmd initCmd = SourceEntry;
            if (searchIn == ImportEntryPairSearch.SearchInTarget)
            {
                initCmd = TargetEntry;
            }

            if (initCmd == null)
            {
                return false;
            }

            return initCmd.IDN == nIndex;
        }

        public ObservableCollection<ImportItemViewModel> ImportItems
        {
            get
            {
                if (items == null)
                {
                    items = new ObservableCollection<ImportItemViewModel>();
                }

                return items;
            }
        }

        public override IEnumerable GetItems()
        {
            if (ImportItems != null && ImportItems.Count > 0)
            {
                return ImportItems;
            }

            return null;
        }

        /// <summary>
        /// Optional. When it is null, no row at any level is flagged as adjusted, because every
        /// original child lookup yields null.
        /// </summary>
        public ParaViewModel OriginalSourceEntryViewModel { get; set; }

        public override void RefreshView()
        {
            DecideImportPrompt();

            if (ImportPrompt == ImportPrompt.Add)
            {
                Index = SourceEntryViewModel.Index;
                Name = SourceEntry.Comment;
                if (String.IsNullOrEmpty(Name))
                {
                    Name = SourceEntryViewModel.Name;
                }
                SourceValue = SourceEntryViewModel.SetValue + " " + SourceEntryViewModel.Unit;
                // String.Compare returns non-zero when the two set values differ. For example,
                // original "10" and source "20" set the flag, and OriginalSourceValue becomes "10"
                // with no unit appended.
                IsSourceEntryAdjustedForImport = ((OriginalSourceEntryViewModel != null)
                    && 0 != String.Compare(OriginalSourceEntryViewModel.SetValue, SourceEntryViewModel.SetValue));
                if (IsSourceEntryAdjustedForImport)
                {
                    OriginalSourceValue = OriginalSourceEntryViewModel.SetValue;
                }

                if (SourceEntryViewModel.HasItems)
                {
                    // A parent with children shows no value of its own, and values appear on the
                    // child rows instead.
                    SourceValue = String.Empty;
                    AddImportItems(ImportItems, null, SourceEntryViewModel, OriginalSourceEntryViewModel);
                }
            }
            else if (SourceEntry != null && SourceEntryViewModel != null)
            {
                Index = SourceEntryViewModel.Index;
                Name = SourceEntry.Comment;
                if (String.IsNullOrEmpty(Name))
                {
                    Name = SourceEntryViewModel.Name;
                }
                // If target is not the same as source then shows both values.
                if (TargetEntryViewModel.Name != SourceEntryViewModel.Name)
                {
                    Name = String.Format(Strings._0_target_1_source,
                        TargetEntryViewModel.Name, SourceEntryViewModel.Name);
                }
                TargetValue = TargetEntryViewModel.SetValue + " " + TargetEntryViewModel.Unit;
                SourceValue = SourceEntryViewModel.SetValue + " " + SourceEntryViewModel.Unit;
                IsSourceEntryAdjustedForImport = ((OriginalSourceEntryViewModel != null)
                    && 0 != String.Compare(OriginalSourceEntryViewModel.SetValue, SourceEntryViewModel.SetValue));
                if (IsSourceEntryAdjustedForImport)
                {
                    OriginalSourceValue = OriginalSourceEntryViewModel.SetValue;
                }

                // Called even when neither side has children. AddImportItems then adds nothing,
                // because with both sides present it works only when the target has children.
                AddImportItems(ImportItems, TargetEntryViewModel, SourceEntryViewModel, OriginalSourceEntryViewModel);
            }
            else // Target
            {
                Index = TargetEntryViewModel.Index;
                Name = TargetEntry.Comment;
                if (String.IsNullOrEmpty(Name))
                {
                    Name = TargetEntryViewModel.Name;
                }
                TargetValue = TargetEntryViewModel.SetValue + " " + TargetEntryViewModel.Unit;

                if (TargetEntryViewModel.HasItems)
                {
                    // As for the source in Add, a target parent with children shows its values
                    // only on the child rows.
                    TargetValue = String.Empty;
                    AddImportItems(ImportItems, TargetEntryViewModel, null, null);
                }
            }
        }

        /// <summary>
        /// Appends child rows for the given parameters to parentImpItemVMList and recurses into
        /// each child's own ImportItems. With both sides present, it merges children by Index. With
        /// one side, it copies that side's children. The original source parameter is followed in
        /// parallel so each level can be flagged as adjusted.
        /// </summary>
        private void AddImportItems(ObservableCollection<ImportItemViewModel> parentImpItemVMList,
            ParaViewModel targetParaVM, ParaViewModel sourceParaVM,
            ParaViewModel oriSourceParaVM)
        {
            if (parentImpItemVMList == null)
                return;

            // Nothing to show when neither side exists at this level.
            if (targetParaVM == null && sourceParaVM == null)
                return;

            if (sourceParaVM != null && targetParaVM != null)
            {
                // As in the top-level case, children are merged only when the target has any.
                if (targetParaVM.HasItems)
                {
                    List<ImportItemViewModel> itemVMList = new List<ImportItemViewModel>();

                    foreach (ParaViewModel targetChildParaVM in targetParaVM.ParaViewModelItems)
                    {
                        ImportItemViewModel impItemVM = new ImportItemViewModel();
                        impItemVM.Index = targetChildParaVM.DisplayIndex;
                        impItemVM.Name = targetChildParaVM.Name;
                        impItemVM.TargetValue = targetChildParaVM.SetValue + " " + targetChildParaVM.Unit;

                        // Target and source children are paired by Index, not by position.
                        ParaViewModel sourceChildParaVM = sourceParaVM.ParaViewModelItems != null
                            ? sourceParaVM.ParaViewModelItems.FirstOrDefault(
                                p => p.Index == targetChildParaVM.Index)
                            : null;

                        // Stays null when there is no matching source child or no original, so the
                        // recursive call gets no original either.
                        ParaViewModel oriSourceChildParaVM = null;
                        if (sourceChildParaVM != null)
                        {
                            if (targetChildParaVM.Name != sourceChildParaVM.Name)
                            {
                                impItemVM.Name = String.Format(Strings._0_target_1_source,
                                    targetChildParaVM.Name, sourceChildParaVM.Name);
                            }
                            impItemVM.SourceValue = sourceChildParaVM.SetValue + " " + sourceChildParaVM.Unit;
                            if (oriSourceParaVM != null)
                            {
                                // The original child is found by the target child's Index, which
                                // here equals the source child's Index.
                                oriSourceChildParaVM = oriSourceParaVM.ParaViewModelItems != null
                                ? oriSourceParaVM.ParaViewModelItems.FirstOrDefault(
                                    p => p.Index == targetChildParaVM.Index)
                                : null;
                                impItemVM.IsSourceEntryAdjustedForImport = ((oriSourceChildParaVM != null)
                                    && 0 != String.Compare(oriSourceChildParaVM.SetValue, sourceChildParaVM.SetValue));
                                if (impItemVM.IsSourceEntryAdjustedForImport)
                                {
                                    impItemVM.OriginalSourceValue = oriSourceChildParaVM.SetValue;
                                }
                            }
                        }

                        // Recursive here.
                        AddImportItems(impItemVM.ImportItems, targetChildParaVM, sourceChildParaVM,
                            oriSourceChildParaVM);

                        itemVMList.Add(impItemVM);
                    }

                    if (sourceParaVM.ParaViewModelItems != null)
                    {
                        foreach (ParaViewModel sourceChildParaVM in sourceParaVM.ParaViewModelItems)
                        {
                            // The selected source child has no target child with the same Index,
                            // either because the target has no children or because nothing
                            // matches.
                            if (null == ((targetParaVM.ParaViewModelItems == null
                                        || targetParaVM.ParaViewModelItems.Count <= 0)
                                    ? null
                                    : targetParaVM.ParaViewModelItems.FirstOrDefault(
                                        p => p.Index == sourceChildParaVM.Index)))
                            {
                                // The position is found by comparing BitOffset values parsed with
                                // Extra.ParseHexDecStringToInt. It is the index of the first
                                // target child whose offset is larger than this child's offset.
                                // For example, target offsets 0, 16 and 32 with a source offset of
                                // 8 give index 1.
                                int nInsertBefore = 0;

                                if (targetParaVM.ParaViewModelItems != null
                                    && targetParaVM.ParaViewModelItems.Count > 0)
                                {
                                    for (int i = 0; i < targetParaVM.ParaViewModelItems.Count; ++i)
                                    {
                                        if (Extra.ParseHexDecStringToInt(targetParaVM.ParaViewModelItems[i].BitOffset)
                                            > Extra.ParseHexDecStringToInt(sourceChildParaVM.BitOffset))
                                        {
                                            nInsertBefore = i;
                                            break;
                                        }
                                    }
                                }

                                ImportItemViewModel impItemVM = new ImportItemViewModel();
                                impItemVM.Index = sourceChildParaVM.DisplayIndex;
                                impItemVM.Name = sourceChildParaVM.Name;
                                impItemVM.SourceValue = sourceChildParaVM.SetValue + " " + sourceChildParaVM.Unit;

                                // The original child is looked up by Index, and the lookup is
                                // null-safe when there is no original or it has no children.
                                ParaViewModel oriSourceChildParaVM = oriSourceParaVM?.ParaViewModelItems
                                    ?.FirstOrDefault(p => p.Index == sourceChildParaVM.Index);
                                impItemVM.IsSourceEntryAdjustedForImport = ((oriSourceChildParaVM != null)
                                    && 0 != String.Compare(oriSourceChildParaVM.SetValue, sourceChildParaVM.SetValue));
                                if (impItemVM.IsSourceEntryAdjustedForImport)
                                {
                                    impItemVM.OriginalSourceValue = oriSourceChildParaVM.SetValue;
                                }

                                // Recursive here.
                                AddImportItems(impItemVM.ImportItems, null, sourceChildParaVM,
                                    oriSourceChildParaVM);

                                // Inserted into the local list, which starts with one row per
                                // target child in target order. Earlier insertions shift later
                                // positions.
                                itemVMList.Insert(nInsertBefore, impItemVM);
                            }
                        }
                    }

                    foreach (ImportItemViewModel itemVM in itemVMList)
                    {
                        parentImpItemVMList.Add(itemVM);
                    }
                }
            }
            else
            {
                // Reached when exactly one side is given. The early return above excludes the case
                // where both are null.
                bool bIsSource = sourceParaVM != null;
                IList<ParaViewModel> list = bIsSource ? sourceParaVM.ParaViewModelItems : targetParaVM.ParaViewModelItems;

                // Each child of the given side becomes one row, and its own children are handled
                // recursively by the calls below.
                foreach (ParaViewModel childParaVM in list)
                {
                    ImportItemViewModel impItemVM = new ImportItemViewModel();
                    impItemVM.Index = childParaVM.DisplayIndex;
                    impItemVM.Name = childParaVM.Name;
                    if (bIsSource)
                    {
                        impItemVM.SourceValue = childParaVM.SetValue + " " + childParaVM.Unit;
                        ParaViewModel oriSourceChildParaVM = oriSourceParaVM?.ParaViewModelItems
                            ?.FirstOrDefault(p => p.Index == childParaVM.Index);

                        impItemVM.IsSourceEntryAdjustedForImport = ((oriSourceChildParaVM != null)
                            && 0 != String.Compare(oriSourceChildParaVM.SetValue, childParaVM.SetValue));
                        if (impItemVM.IsSourceEntryAdjustedForImport)
                        {
                            impItemVM.OriginalSourceValue = oriSourceChildParaVM.SetValue;
                        }

                        // The original child is passed down so deeper source values can still be
                        // flagged.
                        AddImportItems(impItemVM.ImportItems, null, childParaVM, oriSourceChildParaVM);
                    }
                    else
                    {
                        impItemVM.TargetValue = childParaVM.SetValue + " " + childParaVM.Unit;
                        // A target-only subtree never has source or original values.
                        AddImportItems(impItemVM.ImportItems, childParaVM, null, null);
                    }

                    parentImpItemVMList.Add(impItemVM);
                }
            }
        }

        /// <summary>
        /// Decides the import prompt for the current pair.
        /// </summary>
        private void DecideImportPrompt()
        {
            // Follows the same decision table as for CoE commands. The field check differs: it
            // compares Data directly with both sides required to be non-null, compares Disabled as
            // well, and does not compare CompleteAccess.
            if (TargetEntry != null)
            {
                if (SourceEntry == null)
                {
                    ImportPrompt = TargetEntry.Fixed
                        ? ImportPrompt.Fixed
                        : ImportPrompt.DeleteTarget;
                }
                else
                {
                    if (TargetEntry.Fixed == true)
                    {
                        ImportPrompt = ImportPrompt.Fixed;
                    }
                    else
                    {
                        // If either Data is null, the result is Overwrite even when all other
                        // fields agree.
                        if ((TargetEntry.Data != null && SourceEntry.Data != null
                            && TargetEntry.Data.SequenceEqual(SourceEntry.Data))
                            && TargetEntry.Fixed == SourceEntry.Fixed && TargetEntry.Disabled == SourceEntry.Disabled)
                        {
                            // Transitions match when both arrays exist with the same length and
                            // each target transition is found in the source, regardless of order.
                            bool bSame = TargetEntry.Transition != null && SourceEntry.Transition != null
                                && TargetEntry.Transition.Length == SourceEntry.Transition.Length;

                            if (bSame)
                            {
                                foreach (DeviceTypeMailboxSoEInitCmdTransition curTran in TargetEntry.Transition)
                                {
                                    bool bFound = false;

                                    foreach (DeviceTypeMailboxSoEInitCmdTransition curSrcTran in SourceEntry.Transition)
                                    {
                                        if (curSrcTran == curTran)
                                        {
                                            bFound = true;
                                            break;
                                        }
                                    }

                                    if (!bFound)
                                    {
                                        bSame = false;
                                        break;
                                    }
                                } // for each (DeviceTypeMailboxSoEInitCmdTransition curTran in TargetEntry.Transition)
                            }

                            ImportPrompt = bSame
                                ? ImportPrompt.NoChange
                                : ImportPrompt.Overwrite;
                        }
                        else
                        {
                            ImportPrompt = ImportPrompt.Overwrite;
                        }
                    }
                }
            }
            else
            {
                // With neither entry present, ImportPrompt is left unchanged.
                if (SourceEntry != null)
                {
                    ImportPrompt = ImportPrompt.Add;
                }
            }
        }

        /// <summary>
        /// RefreshView reads the view model for each side its branch uses. A non-null entry
        /// therefore needs its matching view model set before RefreshView is called.
        /// </summary>
        public EthernCATSlaveMailboxSoEInitCmd TargetEntry
        {
            get;
            set;
        }

        public ParaViewModel TargetEntryViewModel
        {
            get;
            set;
        }

        public EthernCATSlaveMailboxSoEInitCmd SourceEntry
        {
            get;
            set;
        }

        public ParaViewModel SourceEntryViewModel
        {
            get;
            set;
        }
    }
}
