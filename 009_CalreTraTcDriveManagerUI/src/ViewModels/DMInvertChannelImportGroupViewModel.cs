/*
 * Builds the compare and import group for two inverter channels by pairing their blocks by
 * position. When one channel has fewer blocks, the missing side of a pair is null. The group
 * refreshes each block pair before it decides whether to keep it. When only changes are shown, it
 * drops pairs that report NoChange or have no child items. Content changes from the kept pairs are
 * passed on through BlockContentChanged, with the block pair as sender. The constructor only
 * stores its inputs; FillImportEntryPairs must be called to create the pairs.
 */
using CalreTra.TcDriveManagerLib;
using Privalix.TcDriveCommon.Unit;
using System;
using System.Linq;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    public class DMInvertChannelImportGroupViewModel : ImportGroupViewModel
    {
        private DMInverterChannelType targetChn;
        private DMInverterChannelType sourceChn;
        private MDDouble maxAllowedDcVoltage;
        private bool onlyShowChange;


        public DMInvertChannelImportGroupViewModel(DMInverterChannelType targetChn, DMInverterChannelType sourceChn, MDDouble maxAllowedDcVoltage, bool onlyShowChange, bool isImportAllowed) : base(ImportGroupKey.DMConfig)
        {
            this.Description = "Drive manager 2 configuration";
            this.targetChn = targetChn;
            this.sourceChn = sourceChn;
            this.maxAllowedDcVoltage = maxAllowedDcVoltage;
            this.onlyShowChange = onlyShowChange;
            // This setter raises change notifications for the prompt header and the prompt column
            // width; the same value is then passed to every block pair this group creates.
            IsImportAllowed = isImportAllowed;
        }


        public DMInverterChannelType TargetInverterChannel
        {
            get { return targetChn; }
        }


        public DMInverterChannelType SourceInverterChannel
        {
            get { return sourceChn; }
        }


        public override void FillImportEntryPairs()
        {
            // If either channel or either Block list is null, the group adds nothing and
            // ImportEntryPairs stays as it was.
            if (targetChn != null && sourceChn != null)
            {
                if (targetChn.Block != null && sourceChn.Block != null)
                {
                    // The loop runs over the longer list, so no block is skipped; with 3 target
                    // and 5 source blocks, count is 5, and indices 3 and 4 pair a null target with
                    // source blocks.
                    var count = Math.Max(targetChn.Block.Count, sourceChn.Block.Count);
                    for (int i = 0; i < count; i++)
                    {
                        var targetBlock = (targetChn.Block.Count > i) ? targetChn.Block[i] : null;
                        var sourceBlock = (sourceChn.Block.Count > i) ? sourceChn.Block[i] : null;

                        var importEntryPair = new DMChannelBlockImportEntryPairViewModel(targetBlock, sourceBlock, i, maxAllowedDcVoltage, onlyShowChange, IsImportAllowed, false);
                        // Only the first block pair starts expanded.
                        importEntryPair.IsExpanded = (i == 0);
                        // RefreshView is called before the filter below reads ImportPrompt and
                        // ImportEntryPairItems.
                        importEntryPair.RefreshView();
                        if (!onlyShowChange || (onlyShowChange && importEntryPair.ImportPrompt != ImportPrompt.NoChange && importEntryPair.ImportEntryPairItems != null && importEntryPair.ImportEntryPairItems.Count > 0))
                        {
                            // The handler is attached only to pairs that are kept, so filtered-out
                            // pairs never raise BlockContentChanged.
                            importEntryPair.ContentChanged += BlockImportEntryPair_ContentChanged;
                            this.ImportEntryPairs.Add(importEntryPair);
                        }
                    }
                }
            }
        }


        public event EventHandler BlockContentChanged;
        private void BlockImportEntryPair_ContentChanged(object sender, EventArgs e)
        {
            if (BlockContentChanged != null)
            {
                // The original block pair stays the sender; the event arguments are replaced with
                // EventArgs.Empty.
                BlockContentChanged(sender, EventArgs.Empty);
            }
        }
    }
}
