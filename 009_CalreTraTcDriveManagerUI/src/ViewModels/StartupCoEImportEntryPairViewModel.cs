/*
 * Builds one row of an import comparison for a CoE startup command by pairing a target command
 * already present with a source command being imported. RefreshView first calls
 * DecideImportPrompt, which sets ImportPrompt from which entries exist and whether their fields
 * match. RefreshView then fills Index, Name, the target and source value texts, and child
 * ImportItems from the ParaViewModel of each side it uses. Callers set the entries and their view
 * models before calling RefreshView. IsSameEntry lets a search match this pair against an index
 * and subindex on either side.
 */
using CalreTra.TcBaseData;
using CalreTra.TcDriveManagerLib;
using CalreTra.TcDriveManagerUI.Culture;
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Linq;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    /// <summary>
    /// Holds the two sides as raw init commands and as ParaViewModels. The command supplies
    /// Comment, Fixed, Data and Transition. The view model supplies the displayed index, name,
    /// value, unit and children.
    /// </summary>
    public class StartupCoEImportEntryPairViewModel : ImportEntryPairBase,
        IImportEntryPair<EthernCATSlaveMailboxCoEInitCmd, ParaViewModel>
    {
        public StartupCoEImportEntryPairViewModel(bool isImportAllowed) : base(isImportAllowed)
        {

        }

        /// <summary>
        /// Backing store for ImportItems, created on first read.
        /// </summary>
        private ObservableCollection<ImportItemViewModel> items;

        /// <summary>
        /// Picks the source command unless the search is in the target. A missing command on that
        /// side never matches. The Index and SubIndex strings are turned into numbers with
        /// Extra.ParseHexDecStringToInt, and both must equal the arguments.
        /// </summary>
        public override bool IsSameEntry(int nIndex, int nSubIndex, ImportEntryPairSearch searchIn)
        {
            EthernCATSlaveMailboxCoEInitCmd initCmd = SourceEntry;
            if (searchIn == ImportEntryPairSearch.SearchInTarget)
            {
                initCmd = TargetEntry;
            }

            if (initCmd == null)
            {
                return false;
            }

            if (Extra.ParseHexDecStringToInt(initCmd.Index) == nIndex
                && Extra.ParseHexDecStringToInt(initCmd.SubIndex) == nSubIndex)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Created lazily, so this property never returns null. RefreshView appends child rows to
        /// it.
        /// </summary>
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

        /// <summary>
        /// Returns null rather than an empty collection when there are no child rows, so a caller
        /// can treat the pair as having no children.
        /// </summary>
        public override IEnumerable GetItems()
        {
            if (ImportItems != null && ImportItems.Count > 0)
            {
                return ImportItems;
            }

            return null;
        }

        public EthernCATSlaveMailboxCoEInitCmd TargetEntry
        {
            get;
            set;
        }

        public ParaViewModel TargetEntryViewModel
        {
            get;
            set;
        }

        public EthernCATSlaveMailboxCoEInitCmd SourceEntry
        {
            get;
            set;
        }

        public ParaViewModel SourceEntryViewModel
        {
            get;
            set;
        }

        /// <summary>
        /// Takes one of three branches. Add shows only source data. A pair with both source entry
        /// and source view model shows both sides. Every other case shows only target data.
        /// </summary>
        public override void RefreshView()
        {
            DecideImportPrompt();

            if (ImportPrompt == ImportPrompt.Add)
            {
                // srcInitData is null when ParaData is not a CoEDataItem. The null-conditional
                // chains then pass null to Replace, which removes the placeholder instead of
                // substituting a name.
                CoEDataItem srcInitData = SourceEntryViewModel.ParaData as CoEDataItem;


                Index = SourceEntryViewModel.Index;
                // The command's Comment is preferred as the row name, and the view model name is
                // used only when the Comment is null or empty.
                Name = SourceEntry.Comment;

                if (String.IsNullOrEmpty(Name))
                {
                    Name = SourceEntryViewModel.Name;
                }
                if (!string.IsNullOrEmpty(Name))
                {
                    // [SG] and [SL] are replaced with the slot group and slot names in the
                    // language of CurrentCulture's LCID.
                    Name = Name.Replace("[SG]", srcInitData?.SlotGroupName?.GetCultureName(CurrentCulture.LCID));
                    Name = Name.Replace("[SL]", srcInitData?.SlotName?.GetCultureName(CurrentCulture.LCID));
                }
                // Value text is set value, a space, then unit. For example, SetValue "100" with
                // Unit "ms" gives "100 ms".
                SourceValue = SourceEntryViewModel.SetValue + " " + SourceEntryViewModel.Unit;

                if (SourceEntryViewModel.HasItems)
                {
                    foreach (ParaViewModel curChildParaVM in SourceEntryViewModel.ParaViewModelItems)
                    {
                        ImportItemViewModel impItemVM = new ImportItemViewModel();
                        impItemVM.Index = curChildParaVM.DisplayIndex;
                        impItemVM.Name = curChildParaVM.Name;
                        impItemVM.SourceValue = curChildParaVM.SetValue + " " + curChildParaVM.Unit;

                        ImportItems.Add(impItemVM);
                    }
                }
            }
            else if (SourceEntry != null && SourceEntryViewModel != null)
            {
                // This branch also dereferences TargetEntryViewModel, so it must be set whenever
                // both entries exist.
                CoEDataItem srcInitData = SourceEntryViewModel.ParaData as CoEDataItem;

                Index = SourceEntryViewModel.Index;
                Name = SourceEntry.Comment;
                if (String.IsNullOrEmpty(Name))
                {
                    Name = SourceEntryViewModel.Name;
                }
                if (!string.IsNullOrEmpty(Name))
                {
                    Name = Name.Replace("[SG]", srcInitData?.SlotGroupName?.GetCultureName(CurrentCulture.LCID));
                    Name = Name.Replace("[SL]", srcInitData?.SlotName?.GetCultureName(CurrentCulture.LCID));
                }

                // If target is not the same as source then shows both values.
                if (TargetEntryViewModel.Name != SourceEntryViewModel.Name)
                {
                    // For example, target name "A" and source name "B" give a name formatted from
                    // both through Strings._0_target_1_source.
                    Name = String.Format(Strings._0_target_1_source,
                        TargetEntryViewModel.Name, SourceEntryViewModel.Name);
                }
                TargetValue = TargetEntryViewModel.SetValue + " " + TargetEntryViewModel.Unit;
                SourceValue = SourceEntryViewModel.SetValue + " " + SourceEntryViewModel.Unit;

                // Children are merged only when the target has children. A source with children
                // but a childless target adds no child rows here.
                if (TargetEntryViewModel.HasItems)
                {
                    // Rows are collected in a local list so they can be sorted before being added
                    // to the observable collection.
                    System.Collections.Generic.List<ImportItemViewModel> itemVMList = new System.Collections.Generic.List<ImportItemViewModel>();
                    foreach (ParaViewModel curChildParaVM in TargetEntryViewModel.ParaViewModelItems)
                    {
                        ImportItemViewModel impItemVM = new ImportItemViewModel();
                        impItemVM.Index = curChildParaVM.DisplayIndex;
                        impItemVM.Name = curChildParaVM.Name;
                        impItemVM.TargetValue = curChildParaVM.SetValue + " " + curChildParaVM.Unit;

                        // Source children are matched to target children by Index. A target child
                        // with no match keeps only its TargetValue.
                        ParaViewModel impChildParaVM = SourceEntryViewModel.ParaViewModelItems != null
                            ? SourceEntryViewModel.ParaViewModelItems.FirstOrDefault(p => p.Index == curChildParaVM.Index)
                            : null;
                        if (impChildParaVM != null)
                        {
                            if (curChildParaVM.Name != impChildParaVM.Name)
                            {
                                impItemVM.Name = String.Format(Strings._0_target_1_source,
                                    curChildParaVM.Name, impChildParaVM.Name);
                            }
                            impItemVM.SourceValue = impChildParaVM.SetValue + " " + impChildParaVM.Unit;
                        }

                        itemVMList.Add(impItemVM);
                    }

                    // Source children whose Index appears in no target child are added as rows
                    // with only a SourceValue.
                    if (SourceEntryViewModel.ParaViewModelItems != null)
                    {
                        foreach (ParaViewModel impChildParaVM in SourceEntryViewModel.ParaViewModelItems)
                        {
                            if (null == TargetEntryViewModel.ParaViewModelItems
                                || null == TargetEntryViewModel.ParaViewModelItems.FirstOrDefault(p => p.Index == impChildParaVM.Index))
                            {
                                ImportItemViewModel impItemVM = new ImportItemViewModel();
                                impItemVM.Index = impChildParaVM.DisplayIndex;
                                impItemVM.Name = impChildParaVM.Name;
                                impItemVM.SourceValue = impChildParaVM.SetValue + " " + impChildParaVM.Unit;

                                itemVMList.Add(impItemVM);
                            }
                        }
                    }

                    // Sorts target-only, shared and source-only rows together by each row's Index,
                    // which holds the child's DisplayIndex.
                    itemVMList.Sort(delegate (ImportItemViewModel x, ImportItemViewModel y)
                    {
                        return x.Index.CompareTo(y.Index);
                    });

                    foreach (ImportItemViewModel itemVM in itemVMList)
                    {
                        ImportItems.Add(itemVM);
                    }
                }
            }
            else // Target
            {
                // Reached for DeleteTarget and Fixed, and whenever the source entry or its view
                // model is missing. It reads TargetEntryViewModel and TargetEntry.
                CoEDataItem initData = TargetEntryViewModel.ParaData as CoEDataItem;

                Index = TargetEntryViewModel.Index;
                Name = TargetEntry.Comment;

                if (String.IsNullOrEmpty(Name))
                {
                    Name = TargetEntryViewModel.Name;
                }
                if(!string.IsNullOrEmpty(Name))
                {
                    Name = Name.Replace("[SG]", initData?.SlotGroupName?.GetCultureName(CurrentCulture.LCID));
                    Name = Name.Replace("[SL]", initData?.SlotName?.GetCultureName(CurrentCulture.LCID));
                }
                TargetValue = TargetEntryViewModel.SetValue + " " + TargetEntryViewModel.Unit;

                if (TargetEntryViewModel.HasItems)
                {
                    foreach (ParaViewModel curChildParaVM in TargetEntryViewModel.ParaViewModelItems)
                    {
                        ImportItemViewModel impItemVM = new ImportItemViewModel();
                        impItemVM.Index = curChildParaVM.DisplayIndex;
                        impItemVM.Name = curChildParaVM.Name;
                        impItemVM.TargetValue = curChildParaVM.SetValue + " " + curChildParaVM.Unit;

                        ImportItems.Add(impItemVM);
                    }
                }
            }
        }

        /// <summary>
        /// Decides the import prompt for the current pair.
        /// </summary>
        private void DecideImportPrompt()
        {
            // With a target present, Fixed wins over any source. A target without a source becomes
            // DeleteTarget. Otherwise the fields decide between NoChange and Overwrite.
            if (TargetEntry != null)
            {
                if (null == SourceEntry)
                {
                    // Fixed is compared with true, so a Fixed value that is not true counts as not
                    // fixed.
                    ImportPrompt = (TargetEntry.Fixed == true)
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
                        // NoChange requires equal CompleteAccess, equal Data byte sequences
                        // compared element by element, equal Fixed and matching transitions. Any
                        // difference gives Overwrite.
                        if (TargetEntry.CompleteAccess == SourceEntry.CompleteAccess
                            && TargetEntry.Data.Value.SequenceEqual(SourceEntry.Data.Value)
                            && TargetEntry.Fixed == SourceEntry.Fixed)
                        {
                            // Transitions count as the same only when both arrays exist and have
                            // the same length. Each target transition must then also appear in the
                            // source, with order ignored. For example, {A, B} against {B, A} is
                            // the same. If either array is null, the result is Overwrite.
                            bool bSame = TargetEntry.Transition != null && SourceEntry.Transition != null
                                && TargetEntry.Transition.Length == SourceEntry.Transition.Length;

                            if (bSame)
                            {
                                foreach (DeviceTypeMailboxCoEInitCmdTransition curTran in TargetEntry.Transition)
                                {
                                    bool bFound = false;
                                    
                                    foreach (DeviceTypeMailboxCoEInitCmdTransition curSrcTran in SourceEntry.Transition)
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
                                } // for each (DeviceTypeMailboxCoEInitCmdTransition curTran in TargetEntry.Transition)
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
                } // else of if (null == SourceEntry)
            }
            else
            {
                // With neither entry present, ImportPrompt is left at its previous value.
                if (SourceEntry != null)
                {
                    ImportPrompt = ImportPrompt.Add;
                }
            }
        }
    }
}
