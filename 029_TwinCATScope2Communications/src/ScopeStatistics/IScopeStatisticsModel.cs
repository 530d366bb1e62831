/*
 * Bundles the statistics sections: data size, data types, details, general counts, graphic
 * settings, targets, times and triggers, each behind its own read-only interface, so a reader
 * takes one model and picks the section it needs.
 */
namespace TwinCAT.Scope2.Communications.ScopeStatistics
{
    public interface IScopeStatisticsModel
    {
        IScopeStatisticsDataSize DataSize { get; }
        IScopeStatisticsDataTypes DataTypes { get; }
        IScopeStatisticsDetails Details { get; }
        IScopeStatisticsGeneral General { get; }
        IScopeStatisticsGraphicSettings GraphicSettings { get; }
        IScopeStatisticsTargets Targets { get; }
        IScopeStatisticsTimes Times { get; }
        IScopeStatisticsTrigger Trigger { get; }
    }
}
