/*
 * Declares the sources a checked value can come from, and a generic contract that holds one value
 * of type T per source and looks one up from a CompareSourceEnum.
 */
namespace CalreTra.TcDriveManagerUI.ViewModels
{
    public enum CompareSourceEnum { ScanedOrSelected, Database, Startuplist, Online }

    public interface ICheckSoftwareConfig<T>
    {
        T ConfiguredType { get; set; }
        T StartuplistType { get; set; }
        T DatabaseType { get; set; }
        T OnlineType { get; set; }

        T GetCompareType(CompareSourceEnum compareSourceEnum);
    }
}
