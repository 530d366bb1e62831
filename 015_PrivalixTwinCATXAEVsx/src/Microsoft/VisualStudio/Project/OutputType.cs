namespace Microsoft.VisualStudio.Project
{
    /// <summary>
    /// Defines the output type of a project.
    /// </summary>
    [PropertyPageTypeConverter(typeof(OutputTypeConverter))]
    public enum OutputType
    {
        /// <summary>
        /// Explicit values, with Library zero and so the default.
        /// </summary>
        Library = 0,
        WinExe = 1,
        Exe = 2
    }
}
