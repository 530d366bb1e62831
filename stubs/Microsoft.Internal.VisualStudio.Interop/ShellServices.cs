// Stand-in for Visual Studio's internal interop assembly, which ships only with Visual Studio (the host) and is
// served by no registry: the types that the served shell's DialogPage constructor and the UI context registry of
// the shell framework name (the unified settings manager's service type, which the page asks the host for only
// when its settings go through it, and the UI context manager's private part, which the framework uses only when
// the host has UI contexts).
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio.Shell.Interop;

[assembly: AssemblyVersion("17.0.0.0")]

namespace Microsoft.Internal.VisualStudio.Shell.Interop
{
    /// <summary>The service type of the unified settings manager.</summary>
    [Guid("5a3c3a3e-5b0f-4f7e-9d55-2f0c6c1e7a41")]
    public interface SVsUnifiedSettingsManager
    {
    }

    /// <summary>The state of a UI context, as handed to a callback under the UI context manager's lock.</summary>
    public struct ContextStateInfo
    {
        public UIContextState State;
    }

    public delegate void UnderLockCallback(ContextStateInfo[] states);

    /// <summary>The UI context manager's part that runs a callback with the states of some contexts under its lock.</summary>
    public interface IVsUIContextManagerPrivate
    {
        void InvokeCallbackUnderLock(Guid[] contexts, UnderLockCallback callback);
    }
}
