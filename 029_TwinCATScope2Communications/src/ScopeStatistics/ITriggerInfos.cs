/*
 * Describes one trigger for the statistics, with every setting as a display string except the
 * threshold, which stays a double.
 */
namespace TwinCAT.Scope2.Communications.ScopeStatistics
{
    public interface ITriggerInfos
    {
        string CombineOption { get; }
        string ReleaseEdge { get; }
        double Threshold { get; }
        string TriggerAction { get; }
        string TriggerChannel { get; }
        string TriggerGroup { get; }
    }
}
