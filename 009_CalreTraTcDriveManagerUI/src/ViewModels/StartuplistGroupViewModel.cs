using CalreTra.TcDriveManagerLib;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    /// <summary>
    /// Start up list import group model
    /// </summary>
    public class StartuplistGroupViewModel : ImportGroupViewModel
    {
        #region private fields
        /// <summary>
        /// TwinCATLogic object of target drive
        /// </summary>
        private TwinCATLogic targetTcLogic;

        /// <summary>
        /// IDriveTree object of target drive
        /// </summary>
        private IDriveTree targetDrvTree;

        /// <summary>
        /// select channel number of target drive
        /// </summary>
        private int? selTargetChannel;

        /// <summary>
        /// TwinCATLogic object of source drive
        /// </summary>
        private TwinCATLogic sourceTcLogic;

        /// <summary>
        /// select channel number of source drive
        /// </summary>
        private int? selSourceChannel;

        /// <summary>
        /// indicates whether only show the change
        /// </summary>
        private bool onlyShowChange;

        /// <summary>
        /// Helper class for importing the start-up list
        /// </summary>
        private StartuplistImportHelper startuplistImportHelper;
        #endregion

        #region construct
        /// <summary>
        /// Initialize a new instance of StartuplistGroupViewModel
        /// </summary>
        /// <param name="targetDrvLogic">DriveLogic object of target drive</param>
        /// <param name="targetTcLogic">TwinCATLogic object of target drive</param>
        /// <param name="targetDrvTree">IDriveTree object of target drive</param>
        /// <param name="selTargetChannel">select channel number of target drive</param>
        /// <param name="sourceTcLogic">TwinCATLogic object of source drive</param>
        /// <param name="selSourceChannel">select channel number of source drive</param>
        /// <param name="sourceDSMapping">MotorDataSheetMapping object of source drive</param>
        /// <param name="onlyShowChange">Indicates whether only show the change or not</param>
        /// <param name="isImportAllowed">Indicates whether the import is allowed or not</param>
        public StartuplistGroupViewModel(DriveLogic targetDrvLogic, TwinCATLogic targetTcLogic,
            IDriveTree targetDrvTree, int? selTargetChannel, TwinCATLogic sourceTcLogic, int? selSourceChannel,
            MotorDataSheetMapping sourceDSMapping, bool onlyShowChange, bool isImportAllowed) : base(ImportGroupKey.Startuplist)
        {
            //create StartuplistImportHelper instance
            startuplistImportHelper = new StartuplistImportHelper(targetDrvLogic, targetTcLogic,
                targetDrvTree, selTargetChannel, sourceTcLogic, selSourceChannel, sourceDSMapping,
                onlyShowChange, isImportAllowed);

            //set private fields
            this.targetTcLogic = targetTcLogic;
            this.selTargetChannel = selTargetChannel;
            this.sourceTcLogic = sourceTcLogic;
            this.selSourceChannel = selSourceChannel;
            this.onlyShowChange = onlyShowChange;

            // The same flag was already handed to the helper, which builds the entry pairs.
            this.IsImportAllowed = isImportAllowed;
        }
        #endregion construct

        #region public method

        /// <summary>
        /// Generate ImportEntryPairViewModel collection
        /// </summary>
        public override void FillImportEntryPairs()
        {
            try
            {
                //get the startup lists
                Startuplist targetStartuplist = this.targetTcLogic.Startuplist;
                Startuplist sourceStartuplist = this.sourceTcLogic.Startuplist;

                //instanse ImportEntryPairViewModel list
                List<ImportEntryPairBase> startupEntryPairList = new List<ImportEntryPairBase>();

                // Both indices stay 0 when no channel is selected or when the protocol matches
                // neither branch below.
                int targetIndex = 0;
                int sourceIndex = 0;

                //SoE/Es drives
                if (targetTcLogic.ProtocalType >= EcProtocolType.SoE
                    && targetTcLogic.ProtocalType <= EcProtocolType.SoE)
                {
                    if (this.selTargetChannel.HasValue)
                    {
                        // SoE and Sercos drives index the start-up list by channel plus one, so
                        // channel 0 maps to index 1. The source index follows the target's
                        // protocol rule, not the source drive's.
                        targetIndex = this.selTargetChannel.Value + 1;
                    }

                    if (this.selSourceChannel.HasValue)
                    {
                        sourceIndex = this.selSourceChannel.Value + 1;
                    }
                }
                //EtherCAT drive
                else if (targetTcLogic.ProtocalType < EcProtocolType.SoE)
                {
                    if (this.selTargetChannel.HasValue)
                    {
                        // EtherCAT drives use the channel number directly as the index, so channel
                        // 0 stays 0.
                        targetIndex = this.selTargetChannel.Value;
                    }

                    if (this.selSourceChannel.HasValue)
                    {
                        sourceIndex = this.selSourceChannel.Value;
                    }
                }


                // If either start-up list is null, ImportEntryPairs is neither cleared nor
                // refilled, so earlier entries stay visible.
                if (targetStartuplist != null && sourceStartuplist != null)
                {
                    //get ImportEntryPairViewModel list
                    startupEntryPairList = startuplistImportHelper.GetStartupImportEntryPairlist(targetIndex,
                    sourceIndex, targetStartuplist, sourceStartuplist);

                    //refresh ImportEntryPairs
                    this.refreshStartuplistImprotEntrys(startupEntryPairList);
                }
            }
            catch (Exception)
            {
                // A bare throw rethrows with the original stack trace intact.
                throw;
            }
        }
        #endregion

        #region private methods
        /// <summary>
        /// refresh the start-up list import entry
        /// </summary>
        /// <param name="startupEntryPairList">ImportEntryPair for start-up list</param>
        private void refreshStartuplistImprotEntrys(List<ImportEntryPairBase> startupEntryPairList)
        {
            //clear ImportEntryPairs
            this.ImportEntryPairs.Clear();

            // A null or empty list leaves ImportEntryPairs empty after the clear above.
            if (startupEntryPairList != null && startupEntryPairList.Count > 0)
            {
                for (int i = 0; i < startupEntryPairList.Count; i++)
                {
                    ImportEntryPairBase importPair = startupEntryPairList[i];

                    //onlyShowChange
                    if (onlyShowChange)
                    {
                        //show the ImportEntryPairViewModel whose IsPromptActiveAvailable is true
                        if (importPair is StartupSoEImportEntryPairViewModel)
                        {
                            StartupSoEImportEntryPairViewModel importPairSoE = (StartupSoEImportEntryPairViewModel)importPair;

                            // An SoE pair is kept only by its own IsPromptActiveAvailable flag.
                            // Unlike other pairs, a changed child alone does not keep it listed.
                            if (importPairSoE.IsPromptActiveAvailable)
                            {
                                this.refreshSoEChildImportItems(importPairSoE);
                                // The pair is added after its item tree has been pruned, so the
                                // view only ever sees the filtered tree.
                                this.ImportEntryPairs.Add(importPair);
                            }
                        }
                        else if (importPair.IsPromptActiveAvailable
                            || importPair.ImportEntryPairItems.FirstOrDefault(e => e.IsPromptActiveAvailable) != null)
                        {
                            // Children are pruned before the pair is added, so only changed child
                            // entries show under it.
                            refreshChildImportEntrys(importPair);
                            this.ImportEntryPairs.Add(importPair);
                        }
                    }
                    else
                    {
                        //add all
                        this.ImportEntryPairs.Add(importPair);
                    }
                }
            }
        }

        /// <summary>
        /// refresh the child import items of SoE import entry
        /// </summary>
        /// <param name="pair">SoE import entry</param>
        private void refreshSoEChildImportItems(StartupSoEImportEntryPairViewModel pair)
        {
            // Pruning mutates the pair's own ImportItems collection in place. Null or empty
            // collections are left as they are.
            if (onlyShowChange && pair.ImportItems != null && pair.ImportItems.Count > 0)
            {
                int i = 0;

                // The index only advances when an item is kept. Removing at i shifts the next item
                // into slot i, so incrementing after a removal would skip it. For example, with
                // items [A unchanged, B changed], A is removed, B moves to 0 and is checked next.
                while(i < pair.ImportItems.Count)
                {
                    ImportItemViewModel itemModel = pair.ImportItems[i];

                    if (itemModel.HasAnyChange())
                    {
                        i++;

                        // Kept items are pruned recursively, so unchanged descendants at any depth
                        // are removed, depth first.
                        this.refreshSoEChildImportItems(itemModel);
                    }
                    else
                    {
                        pair.ImportItems.Remove(itemModel);
                    }
                }
            }
        }

        /// <summary>
        /// refresh the child import items
        /// </summary>
        /// <param name="pair">import entry</param>
        private void refreshSoEChildImportItems(ImportItemViewModel pair)
        {
            if (onlyShowChange && pair.ImportItems != null && pair.ImportItems.Count > 0)
            {
                int i = 0;

                // Same remove-or-advance loop as above, so each shifted item is still examined
                // exactly once.
                while (i < pair.ImportItems.Count)
                {
                    ImportItemViewModel itemModel = pair.ImportItems[i];

                    if (itemModel.HasAnyChange())
                    {
                        i++;

                        this.refreshSoEChildImportItems(itemModel);
                    }
                    else
                    {
                        pair.ImportItems.Remove(itemModel);
                    }
                }
            }
        }

        /// <summary>
        /// refresh the child import entrys
        /// </summary>
        /// <param name="pair">import entry</param>
        private void refreshChildImportEntrys(ImportEntryPairBase pair)
        {
            if(onlyShowChange && pair.ImportEntryPairItems != null && pair.ImportEntryPairItems.Count > 0)
            {
                int i = 0;

                // Remove-or-advance loop. Only the direct ImportEntryPairItems of a non-SoE pair
                // are pruned, one level deep.
                while(i < pair.ImportEntryPairItems.Count)
                {
                    ImportEntryPairBase itemPair = pair.ImportEntryPairItems[i];

                    if (itemPair.IsPromptActiveAvailable)
                    {
                        i++;
                    }
                    else
                    {
                        pair.ImportEntryPairItems.Remove(itemPair);
                    }
                }
            }
        }

        #endregion

    }
}
