/*
 * Pairs a source and a target PDO entry, each with its view model, for an import comparison.
 * IsSameEntry lets callers find the pair by numeric index and subindex on either side. RefreshView
 * recomputes the inherited ImportPrompt from which side is present and from the target's Fixed
 * flag.
 */
using CalreTra.TcBaseData;
using Privalix.TcDriveUICommon.ViewModels;
using System;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    public class EtherCATSlavePdoEntryViewModel : ObservableObject
    {
        public EtherCATSlavePdoEntryViewModel()
        {

        }
    }

    public class PdoEntryImportEntryPairVieMoel : ImportEntryPairBase, IImportEntryPair<EtherCATSlavePdoEntryType, EtherCATSlavePdoEntryViewModel>
    {
        public PdoEntryImportEntryPairVieMoel(bool isImportAllowed)
            : base(isImportAllowed)
        {

        }

        public EtherCATSlavePdoEntryType TargetEntry
        {
            get;
            set;
        }

        public EtherCATSlavePdoEntryViewModel TargetEntryViewModel
        {
            get;
            set;
        }

        public EtherCATSlavePdoEntryType SourceEntry
        {
            get;
            set;
        }

        public EtherCATSlavePdoEntryViewModel SourceEntryViewModel
        {
            get;
            set;
        }

        /// <summary>
        /// Reads SourceEntry unless searchIn is SearchInTarget, then compares the parsed Index with
        /// nIndex and the parsed SubIndex with nSubIndex; a null entry or an empty Index never
        /// matches. For example, an entry whose Index parses to 0x1A00 with an empty SubIndex
        /// matches (0x1A00, 0) but not (0x1A00, 1).
        /// </summary>
        public override bool IsSameEntry(int nIndex, int nSubIndex,ImportEntryPairSearch searchIn)
        {
            EtherCATSlavePdoEntryType entry = SourceEntry;
            if (searchIn == ImportEntryPairSearch.SearchInTarget)
            {
                entry = TargetEntry;
            }

            if (null != entry)
            {
                if (!string.IsNullOrEmpty(entry.Index.Value))
                {
                    if (Extra.ParseHexDecStringToInt(entry.Index.Value) == nIndex)
                    {
                        // An empty SubIndex counts as subindex 0, so it matches only when
                        // nSubIndex is 0.
                        if (string.IsNullOrEmpty(entry.SubIndex))
                        {
                            if (nSubIndex == 0)
                            {
                                return true;
                            }
                        }
                        else
                        {
                            return (Extra.ParseHexDecStringToInt(entry.SubIndex) == nSubIndex);
                        }
                    }
                }
            }
            return false;
        }

        public override void RefreshView()
        {
            DecideImportPrompt();
        }

        /// <summary>
        /// A target without a source gives DeleteTarget, or Fixed if the target is fixed; when both
        /// are present the result is Fixed or NoChange; a source alone gives Add. When neither is
        /// present, ImportPrompt keeps its previous value.
        /// </summary>
        private void DecideImportPrompt()
        {
            if (null != TargetEntry)
            {
                if (null == SourceEntry)
                {
                    ImportPrompt = TargetEntry.Fixed ? ImportPrompt.Fixed : ImportPrompt.DeleteTarget;
                }
                else
                {
                    if (TargetEntry.Fixed)
                    {
                        ImportPrompt = ImportPrompt.Fixed;
                    }
                    else
                    {
                        ImportPrompt = ImportPrompt.NoChange;
                    }
                }
            }
            else
            {
                if (null != SourceEntry)
                {
                    ImportPrompt = ImportPrompt.Add;
                }
            }
        }
    }
}
