/*
 * Sets the shown values and the import prompt for one feedback pair, then picks Add, DeleteTarget,
 * NoChange or Overwrite from which entries exist and whether the shown values match.
 */
using CalreTra.TcDriveManagerLib;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    public class FeedbackImportEntryPairViewModel : DMConfigImportEntryPairViewModel<DMFeedbackType>
    {
        public FeedbackImportEntryPairViewModel(bool isImportAllowed) : base(isImportAllowed)
        {
        }

        public override void RefreshView()
        {
            // An entry with a database type but an empty order code shows FeedbackViewModel's Info
            // text instead, so the comparison below may compare Info texts.
            TargetValue = TargetEntry != null && TargetEntry.DatabaseType != null ? string.IsNullOrEmpty(TargetEntry.DatabaseType.OrderCode) ? new FeedbackViewModel(TargetEntry).Info : TargetEntry.DatabaseType.OrderCode : null; ;
            SourceValue = SourceEntry != null && SourceEntry.DatabaseType != null ? string.IsNullOrEmpty(SourceEntry.DatabaseType.OrderCode) ? new FeedbackViewModel(SourceEntry).Info : SourceEntry.DatabaseType.OrderCode : null; ;
            if (SourceEntry != null && TargetEntry == null) ImportPrompt = ImportPrompt.Add;
            else if (SourceEntry == null && TargetEntry != null) ImportPrompt = ImportPrompt.DeleteTarget;
            else if (SourceEntry != null && TargetEntry != null)
            {
                // Ignores case, and two null values count as equal.
                if (string.Compare(TargetValue, SourceValue, true) == 0) ImportPrompt = ImportPrompt.NoChange;
                else ImportPrompt = ImportPrompt.Overwrite;
            }
        }
    }
}
