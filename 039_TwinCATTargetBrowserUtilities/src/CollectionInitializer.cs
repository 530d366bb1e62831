using TwinCAT.TargetBrowser.Definition;

namespace TwinCAT.TargetBrowser.Utilities
{
    /// <summary>
    /// Creates the collections of the target browser contract.
    /// </summary>
    public static class CollectionInitializer
    {
        public static ITagCollection CreateTagCollection()
        {
            return new TagCollection();
        }
    }
}
