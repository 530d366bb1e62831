/*
 * COM-visible flag telling whether an object listens for project events.
 */
using System.Runtime.InteropServices;

namespace Microsoft.VisualStudio.Project
{
    [ComVisible(true)]
    public interface IProjectEventsListener
    {
        bool IsProjectEventsListener { get; set; }

    }
}
