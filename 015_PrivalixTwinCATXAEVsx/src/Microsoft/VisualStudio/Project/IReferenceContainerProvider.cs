using System.Runtime.InteropServices;

namespace Microsoft.VisualStudio.Project
{
    /// <summary>
    /// Defines a provider of an IReferenceContainer implementation
    /// </summary>
    [ComVisible(true)]
    public interface IReferenceContainerProvider
    {
        /// <summary>
        /// COM visible, so COM callers also reach the references through this method.
        /// </summary>
        IReferenceContainer GetReferenceContainer();
    }
}
