using System;

namespace Microsoft.VisualStudio.Project
{
    /// <summary>
    /// The module kind: windowed (default), console, or dll
    /// </summary>
    [FlagsAttribute()]
    public enum ModuleKindFlags
    {
        /// <summary>
        /// ConsoleApplication is zero and therefore the default.
        /// </summary>
        ConsoleApplication = 0,
        WindowsApplication = 1,
        DynamicallyLinkedLibrary = 2,
        ManifestResourceFile = 3,
        UnmanagedDynamicallyLinkedLibrary = 4
    }
}
