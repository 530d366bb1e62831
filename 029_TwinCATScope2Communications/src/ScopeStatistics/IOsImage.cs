/*
 * Exposes a target's operating system details read-only: image device, OS name and version.
 */
namespace TwinCAT.Scope2.Communications.ScopeStatistics
{
    public interface IOsImage
    {
        string ImageDevice { get; }
        string OsName { get; }
        string OsVersion { get; }
    }
}
