namespace Microsoft.VisualStudio.Project
{
    /// <summary>
    /// Defines string constant values found in the project file
    /// </summary>
    internal static class ProjectFileValues
    {
        /// <summary>
        /// Spelled as the platform value appears in project files, with no space.
        /// </summary>
        internal const string AnyCPU = "AnyCPU";
    }
}
