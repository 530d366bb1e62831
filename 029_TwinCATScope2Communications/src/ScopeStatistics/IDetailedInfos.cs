/*
 * Holds statistics for data types as a two-dimensional object table, with sample time and total as
 * strings.
 */
namespace TwinCAT.Scope2.Communications.ScopeStatistics
{
    public interface IDetailedInfos
    {
        object[,] DataTypes { get; set; }
        string SampleTime { get; set; }
        string Total { get; set; }
    }
}
