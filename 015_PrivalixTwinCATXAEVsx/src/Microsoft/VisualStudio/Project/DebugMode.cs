using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.OLE.Interop;

namespace Microsoft.VisualStudio.Project
{
    /// <summary>
    /// Defines a view of debuggers for configuration dependent property pages
    /// </summary>
    [PropertyPageTypeConverter(typeof(DebugModeConverter))]
    public enum DebugMode
    {
        /// <summary>
        /// Explicit values. Project is zero, so an unset mode means Project.
        /// </summary>
        Project = 0,
        Program = 1,
        URL = 2
    }
}
