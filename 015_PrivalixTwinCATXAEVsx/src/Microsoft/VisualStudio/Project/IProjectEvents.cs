/*
 * COM-visible source of two events, one for after a project file is opened and one for before it
 * is closed.
 */
using System;

using System.Runtime.InteropServices;

namespace Microsoft.VisualStudio.Project
{
    [ComVisible(true)]
    public interface IProjectEvents
    {
        event EventHandler<AfterProjectFileOpenedEventArgs> AfterProjectFileOpened;
        event EventHandler<BeforeProjectFileClosedEventArgs> BeforeProjectFileClosed;
    }
}
