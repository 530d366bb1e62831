namespace Microsoft.VisualStudio.Project
{
    [PropertyPageTypeConverter(typeof(BuildActionConverter))]
    public enum BuildAction
    {
        /// <summary>
        /// Explicit values. None is zero, so an unset item has no build action.
        /// </summary>
        None = 0,

        Compile = 1,

        /// <summary>
        /// Use for anything non-code
        /// </summary>
        Content = 2,

        /// <summary>
        /// Use for resource files that will be embedded in the output assembly
        /// </summary>
        EmbeddedResource = 3
    }
}
