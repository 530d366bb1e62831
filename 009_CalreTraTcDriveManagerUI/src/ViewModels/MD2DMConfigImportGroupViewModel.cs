/*
 * Wraps one target and one source inverter channel block as a single import group under the
 * DMConfig key. FillImportEntryPairs turns the two blocks into one
 * DMChannelBlockImportEntryPairViewModel for channel 0 and passes on the DC voltage limit and the
 * flags given to the constructor. The pair is refreshed before it is filtered. Content changes of
 * a pair that was added are re-raised to listeners as BlockContentChanged.
 */
using System;
using TcDriveManagerLib = CalreTra.TcDriveManagerLib;
using TcDriveBase = CalreTra.TcDriveBase;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    public class MD2DMConfigImportGroupViewModel : ImportGroupViewModel
    {
        private TcDriveManagerLib.DMInverterChannelTypeBlock targetChnBlock;
        private TcDriveManagerLib.DMInverterChannelTypeBlock sourceChnBlock;
        private Privalix.TcDriveCommon.Unit.MDDouble maxAllowedDcVoltage;
        private bool onlyShowChange;

        public MD2DMConfigImportGroupViewModel(TcDriveManagerLib.DMInverterChannelTypeBlock targetChnBlock,
            TcDriveManagerLib.DMInverterChannelTypeBlock sourceChnBlock,
            Privalix.TcDriveCommon.Unit.MDDouble maxAllowedDcVoltage,
            bool onlyShowChange,
            bool isImportAllowed)
            : base(ImportGroupKey.DMConfig)
        {
            Description = "Drive manager 2 configuration";
            this.targetChnBlock = targetChnBlock;
            this.sourceChnBlock = sourceChnBlock;
            this.maxAllowedDcVoltage = maxAllowedDcVoltage;
            this.onlyShowChange = onlyShowChange;
            IsImportAllowed = isImportAllowed;
        }

        public TcDriveManagerLib.DMInverterChannelTypeBlock TargetInverterChannelBlock
        {
            get { return targetChnBlock; }
        }

        public TcDriveManagerLib.DMInverterChannelTypeBlock SourceInverterChannelBlock
        {
            get { return sourceChnBlock; }
        }

        /// <summary>
        /// Each call builds a fresh pair and appends it. ImportEntryPairs is not cleared here, so
        /// repeated calls add one more pair each time the filter passes.
        /// </summary>
        public override void FillImportEntryPairs()
        {
            int nChn = 0;
            DMChannelBlockImportEntryPairViewModel imp = new DMChannelBlockImportEntryPairViewModel(targetChnBlock,
                            sourceChnBlock,
                            nChn,
                            maxAllowedDcVoltage,
                            onlyShowChange,
                            IsImportAllowed,
                            true);
            imp.IsExpanded = nChn == 0;
            // RefreshView runs before the filter below, because the filter reads ImportPrompt and
            // ImportEntryPairItems, which the refresh fills in.
            imp.RefreshView();
            // When onlyShowChange is false, the pair is always added. When it is true, the pair is
            // added only if it reports a change and holds at least one item; otherwise the pair is
            // dropped.
            if (!onlyShowChange || (onlyShowChange &&
                imp.ImportPrompt != ImportPrompt.NoChange &&
                    imp.ImportEntryPairItems != null && imp.ImportEntryPairItems.Count > 0))
            {
                // Only pairs that are kept get the handler, so a dropped pair never reaches
                // BlockContentChanged.
                imp.ContentChanged += BlockImportEntryPair_ContentChanged;
                ImportEntryPairs.Add(imp);
            }
        }

        public event EventHandler BlockContentChanged;
        private void BlockImportEntryPair_ContentChanged(object sender, EventArgs e)
        {
            // Without subscribers nothing is raised. The sender passed on is the inner pair, not
            // this group.
            if (BlockContentChanged != null)
            {
                BlockContentChanged(sender, EventArgs.Empty);
            }
        }
    }
}
