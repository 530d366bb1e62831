/*
 * Turns Visual Studio hierarchy events into one parameterless callback. Item additions, deletions
 * and appends, and property changes, each invoke the callback. Icon and item invalidations are
 * acknowledged without calling it. Every handler returns S_OK whether or not the callback ran.
 */
using System;
using Microsoft.VisualStudio.Shell.Interop;

namespace CalreTra.TcDriveManager
{
    /// <summary>
    /// This class is responsible for listening to hierarchy events.
    /// Add an action property
    /// </summary>
    internal class HierarchyEventListener : IVsHierarchyEvents
    {
        private IVsHierarchy hierarchy;
        private Action action;

        // constructor should initialize private members:
        internal HierarchyEventListener(IVsHierarchy hierarchy, Action action)
        {
            this.hierarchy = hierarchy;
            this.action = action;
        }
        #region IVsHierarchyEvents Members
        /// <summary>
        /// Invalidation events skip the callback, so it is not run when only icons or item display
        /// need refreshing.
        /// </summary>
        public int OnInvalidateIcon(IntPtr hicon)
        {
            return Microsoft.VisualStudio.VSConstants.S_OK;
        }

        public int OnInvalidateItems(uint itemidParent)
        {
            return Microsoft.VisualStudio.VSConstants.S_OK;
        }

        public int OnItemAdded(uint itemidParent, uint itemidSiblingPrev, uint itemidAdded)
        {
            // The constructor accepts a null callback, in which case every event is a no-op.
            if (action != null)
                action();
            return Microsoft.VisualStudio.VSConstants.S_OK;
        }

        public int OnItemDeleted(uint itemid)
        {
            if (action != null)
                action();
            return Microsoft.VisualStudio.VSConstants.S_OK;
        }

        public int OnItemsAppended(uint itemidParent)
        {
            if (action != null)
                action();
            return Microsoft.VisualStudio.VSConstants.S_OK;
        }

        public int OnPropertyChanged(uint itemid, int propid, uint flags)
        {
            if (action != null)
                action();
            return Microsoft.VisualStudio.VSConstants.S_OK;
        }
        #endregion
    }
}
