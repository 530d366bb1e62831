/*
 * Reports a data type table as object[,] with counts of all variables and of collected ones.
 */
namespace TwinCAT.Scope2.Communications.ScopeStatistics
{
    public interface IScopeStatisticsDataTypes
    {
        object[,] DataTypes { get; }
        int TotalVariables { get; }
        int TotalCollectedVariables { get; }
    }
}
