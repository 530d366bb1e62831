/*
 * Lists whether a build runs synchronously or asynchronously.
 */
namespace Microsoft.VisualStudio.Project
{
    public enum BuildKind
    {
        Sync,
        Async
    }
}
