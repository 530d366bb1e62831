/*
 * Is a read-only record of one release: a count, a comment and a release time as a long.
 */
namespace TwinCAT.Scope2.Communications
{
    public interface ITriggerGroupReleaseInfo
    {
        int ReleaseCount { get; }
        string Comment { get; }
        long ReleaseTime { get; }
    }
}
