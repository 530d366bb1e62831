/*
 * Sets the shown values and the import prompt for one motor pair from each side's database order
 * code. The prompt depends on which entries exist and whether their order codes match.
 */
using CalreTra.TcDriveManagerLib;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    public class MotorImportEntryPairViewModel : DMConfigImportEntryPairViewModel<DMMotorType>
    {
        public MotorImportEntryPairViewModel(bool isImportAllowed) : base(isImportAllowed)
        {
        }

        public override void RefreshView()
        {
            TargetValue = TargetEntry != null && TargetEntry.DatabaseType != null ? TargetEntry.DatabaseType.OrderCode : null;
            SourceValue = SourceEntry != null && SourceEntry.DatabaseType != null ? SourceEntry.DatabaseType.OrderCode : null;
            if (SourceEntry != null && TargetEntry == null) ImportPrompt = ImportPrompt.Add;
            else if (SourceEntry == null && TargetEntry != null) ImportPrompt = ImportPrompt.DeleteTarget;
            else if (SourceEntry != null && TargetEntry != null)
            {
                // A motor without a database type yields null, and two nulls compare equal, giving
                // NoChange. Case is ignored, so "ab" matches "AB".
                if (string.Compare(TargetValue, SourceValue, true) == 0) ImportPrompt = ImportPrompt.NoChange;
                else ImportPrompt = ImportPrompt.Overwrite;
            }
        }
    }
}
