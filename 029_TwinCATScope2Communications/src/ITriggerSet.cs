/*
 * Describes one trigger condition in a group: an AND/OR combine option, a release option such as a
 * rising or falling edge, a threshold, enable switches and the handle of the connected channel.
 */
namespace TwinCAT.Scope2.Communications
{
    public interface ITriggerSet
    {
        TriggerCombineOptions CombineOption { get; set; }
        string Name { get; set; }
        TriggerReleaseOptions ReleaseOption { get; set; }
        double Threshold { get; set; }
        bool Enabled { get; set; }
        bool UseXScopeClient { get; set; }
        int ConnectedChannelHandle { get; set; }

        int SortPriority { get; set; }
    }
}
