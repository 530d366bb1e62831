namespace Microsoft.VisualStudio.Project
{
    public enum WrapperToolAttributeValue
    {
        /// <summary>
        /// Indicates that WrapperTool should be set to empty (empty means use default, which is TlbImp)
        /// </summary>
        Primary,

        /// <summary>
        /// Indicates that WrapperTool should be set to TlbImp
        /// </summary>
        TlbImp
    }
}
