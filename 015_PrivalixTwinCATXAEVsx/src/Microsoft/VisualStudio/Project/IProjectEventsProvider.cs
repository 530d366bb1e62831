/*
 * COM-visible holder of a settable IProjectEvents source of project events.
 */
using System.Runtime.InteropServices;

namespace Microsoft.VisualStudio.Project
{
    [ComVisible(true)]
    public interface IProjectEventsProvider
    {
        IProjectEvents ProjectEventsProvider { get; set; }

    }
}
