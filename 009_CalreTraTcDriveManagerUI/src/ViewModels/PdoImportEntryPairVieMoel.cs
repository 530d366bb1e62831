/*
 * Pairs a source and a target PDO, each with its view model, and keeps the pairs for the PDO's
 * entries in the inherited ImportEntryPairItems. Setting IsPromptActive pushes the new value down
 * to the children that allow it. RefreshView refreshes every child before it decides this pair's
 * own ImportPrompt, because that prompt depends on the children's prompts.
 */
using CalreTra.TcBaseData;
using Privalix.TcDriveUICommon.ViewModels;
using System.Linq;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    public class PdoImportEntryPairVieMoel : ImportEntryPairBase, IImportEntryPair<EtherCATSlavePdoType, EtherCATSlavePdoViewModel>
    {
        /// <summary>
        /// Starts as true, so prompts are active until a caller switches them off.
        /// </summary>
        private bool isPromptActive = true;

        public PdoImportEntryPairVieMoel(bool isImportAllowed)
            : base(isImportAllowed)
        {

        }

        public EtherCATSlavePdoType TargetEntry
        {
            get;
            set;
        }

        public EtherCATSlavePdoViewModel TargetEntryViewModel
        {
            get;
            set;
        }

        public EtherCATSlavePdoType SourceEntry
        {
            get;
            set;
        }

        public EtherCATSlavePdoViewModel SourceEntryViewModel
        {
            get;
            set;
        }

        public override bool IsPromptActive
        {
            get
            {
                return isPromptActive;
            }
            set
            {
                // Children are updated only when SetProperty reports a change.
                if (SetProperty(ref isPromptActive, value, "IsPromptActive"))
                {
                    if (ImportEntryPairItems != null && ImportEntryPairItems.Count > 0)
                    {
                        foreach (var importEntryPair in ImportEntryPairItems)
                        {
                            // Children whose IsPromptActiveAvailable is false keep their own
                            // setting.
                            if (importEntryPair.IsPromptActiveAvailable)
                            {
                                importEntryPair.IsPromptActive = isPromptActive;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Children must be refreshed first, because DecideImportPrompt reads their ImportPrompt
        /// values and stale values could give the wrong Overwrite or NoChange result.
        /// </summary>
        public override void RefreshView()
        {
            if (null != ImportEntryPairItems)
            {
                foreach (var importEntryPair in ImportEntryPairItems)
                {
                    importEntryPair.RefreshView();
                }
            }

            DecideImportPrompt();
        }

        private void DecideImportPrompt()
        {
            if (null != TargetEntry)
            {
                if (null == SourceEntry)
                {
                    this.ImportPrompt = TargetEntry.Fixed ? ImportPrompt.Fixed : ImportPrompt.DeleteTarget;
                }
                else
                {
                    if (TargetEntry.Fixed)
                    {
                        ImportPrompt = ImportPrompt.Fixed;
                    }
                    else
                    {
                        // When both PDOs exist and the target is not fixed, any child that is to
                        // be added or deleted marks the whole PDO as Overwrite. For example, one
                        // child with Add and the rest with NoChange gives Overwrite, while all
                        // NoChange gives NoChange. A null child list also gives NoChange.
                        if (null != ImportEntryPairItems)
                        {
                            if (ImportEntryPairItems.FirstOrDefault(p => (p.ImportPrompt == ImportPrompt.Add) || (p.ImportPrompt == ImportPrompt.DeleteTarget)) != null)
                            {
                                ImportPrompt = ImportPrompt.Overwrite;
                            }
                            else
                            {
                                ImportPrompt = ImportPrompt.NoChange;
                            }
                        }
                        else
                        {
                            ImportPrompt = ImportPrompt.NoChange;
                        }
                    }
                }
            }
            else
            {
                // When neither PDO is present, ImportPrompt is left as it was.
                if (null != SourceEntry)
                {
                    ImportPrompt = ImportPrompt.Add;
                }
            }
        }
    }
}
