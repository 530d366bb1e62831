/*
 * States of an MSBuild run: suspended, resumed, failed or successful.
 */
namespace Microsoft.VisualStudio.Project
{
    public enum MSBuildResult
    {
        Suspended,
        Resumed,
        Failed,
        Successful
    }
}
