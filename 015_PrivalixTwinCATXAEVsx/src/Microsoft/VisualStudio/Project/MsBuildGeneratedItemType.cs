/*
 * Holds constant MSBuild item type names for copy-local reference paths and for COM reference
 * wrappers.
 */
namespace Microsoft.VisualStudio.Project
{
    public static class MsBuildGeneratedItemType
    {
        public const string ReferenceCopyLocalPaths = "ReferenceCopyLocalPaths";
        public const string ComReferenceWrappers = "ComReferenceWrappers";

    }
}
