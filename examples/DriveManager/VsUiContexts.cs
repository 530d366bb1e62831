using System;
using System.Collections.Generic;
using Microsoft.VisualStudio.Shell.Interop;

namespace Examples.DriveManager
{
    /// <summary>
    /// Plays Visual Studio's UI context manager: the states set are kept and read back, sinks are kept by cookie.
    /// The shell here has no UI contexts of its own (AreUIContextsAvailable is false), so the package framework
    /// hands out its inactive stand-in context, as Visual Studio's does before its contexts are up.
    /// </summary>
    public class VsUiContexts : IVsUIContextManager
    {
        private readonly Dictionary<Guid, bool> states = new Dictionary<Guid, bool>();
        private readonly Dictionary<uint, IVsUIContextEvents> sinks = new Dictionary<uint, IVsUIContextEvents>();
        private uint nextCookie;

        public bool AreUIContextsAvailable => false;

        public UIContextState GetUIContextState(in Guid uiContext) =>
            states.TryGetValue(uiContext, out bool active) ? (active ? UIContextState.Active : UIContextState.Inactive) : UIContextState.NeverSet;

        public void SetUIContextState(in Guid uiContext, bool isActive) => states[uiContext] = isActive;

        public uint AdviseUIContextEvents(IVsUIContextEvents callback)
        {
            sinks[++nextCookie] = callback;
            return nextCookie;
        }

        public uint AdviseSpecificUIContextEvents(IVsUIContextEvents callback, in Guid uiContext) => AdviseUIContextEvents(callback);

        public void UnadviseUIContextEvents(uint cookie) => sinks.Remove(cookie);
    }
}
