/*
 * Sets the shown values and the import prompt for one brake pair from each side's database order
 * code. The prompt is Add when only the source exists, DeleteTarget when only the target exists,
 * and NoChange or Overwrite when both exist.
 */
using CalreTra.TcDriveManagerLib;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    public class BrakeImportEntryPairViewModel : DMConfigImportEntryPairViewModel<DMBrakeType>
    {
        public BrakeImportEntryPairViewModel(bool isImportAllowed) : base(isImportAllowed)
        {
        }

        public override void RefreshView()
        {
            TargetValue = TargetEntry != null && TargetEntry.DatabaseType != null ? TargetEntry.DatabaseType.OrderCode : null;
            SourceValue = SourceEntry != null && SourceEntry.DatabaseType != null ? SourceEntry.DatabaseType.OrderCode : null;
            // When neither entry is set, no branch runs and ImportPrompt keeps its previous value.
            if (SourceEntry != null && TargetEntry == null) ImportPrompt = ImportPrompt.Add;
            else if (SourceEntry == null && TargetEntry != null) ImportPrompt = ImportPrompt.DeleteTarget;
            else if (SourceEntry != null && TargetEntry != null)
            {
                // Unlike the motor and feedback pairs, this reads DatabaseType directly; a brake
                // without a database type is compared as having no order code.
                if (string.Compare(TargetEntry.DatabaseType != null ? TargetEntry.DatabaseType.OrderCode : null, SourceEntry.DatabaseType != null ? SourceEntry.DatabaseType.OrderCode : null, true) == 0) ImportPrompt = ImportPrompt.NoChange;
                else ImportPrompt = ImportPrompt.Overwrite;
            }
        }
    }
}
