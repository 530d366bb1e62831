using CalreTra.TcDriveManagerLib;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    /// <summary>
    /// Compares brakes by database order code.
    /// </summary>
    public class BrakeImportEntryPairViewModel : DMConfigImportEntryPairViewModel<DMBrakeType>
    {
        public BrakeImportEntryPairViewModel(bool isImportAllowed) : base(isImportAllowed)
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
                // Unlike the motor and feedback pairs, this reads DatabaseType directly, so it
                // requires both brakes to have a database type.
                if (string.Compare(TargetEntry.DatabaseType.OrderCode, SourceEntry.DatabaseType.OrderCode, true) == 0) ImportPrompt = ImportPrompt.NoChange;
                else ImportPrompt = ImportPrompt.Overwrite;
            }
        }
    }
}
