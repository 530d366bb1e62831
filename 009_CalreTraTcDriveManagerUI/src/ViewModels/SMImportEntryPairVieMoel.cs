/*
 * Groups import entry pairs under an integer SM value. Refreshing it only refreshes each child
 * pair and sets no ImportPrompt of its own.
 */
using CalreTra.TcBaseData;
using Privalix.TcDriveUICommon.ViewModels;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    public class SMImportEntryPairVieMoel : ImportEntryPairBase
    {
        public SMImportEntryPairVieMoel(bool isImportAllowed)
            : base(isImportAllowed)
        {

        }

        public int SM
        {
            get;
            set;
        }

        /// <summary>
        /// Does nothing when ImportEntryPairItems is null.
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
        }
    }
}
