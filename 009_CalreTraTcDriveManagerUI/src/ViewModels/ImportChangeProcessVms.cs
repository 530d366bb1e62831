/*
 * Declares the import enums: where the data comes from, which side is searched for a pair, how
 * entries are grouped, and the prompt shown per entry.
 */
namespace CalreTra.TcDriveManagerUI.ViewModels
{
    public enum ImportSourceType { DriveManager, MotionDesigner }

    public enum ImportEntryPairSearch { SearchInSource, SearchInTarget }

    public enum ImportGroupKey { Startuplist, Slot, SlotGroupedStartuplist, DMConfig, DMChnBlockConfig, ProcessData }

    public enum ImportPrompt { None, Fixed, Add, DeleteTarget, Overwrite, NoChange, FixedModule, SameModule, CompatibleModule }
}
