using System;
using System.Runtime.InteropServices;
using EnvDTE;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;

namespace CalreTra.TcDriveManager
{
    /// <summary>Selection in Solution Explorer: the hierarchy of the selected item, and selecting an item of a project.</summary>
    internal static class DM2IVsHelper
    {
        /// <summary>
        /// The hierarchy of the current selection, or null when the selection service is missing,
        /// the call fails or no hierarchy is selected. itemId starts as VSITEMID_NIL.
        /// </summary>
        public static IVsHierarchy GetHierarchyOfSelectedItem(IServiceProvider sp, out uint itemId)
        {
            itemId = VSConstants.VSITEMID_NIL;
            if (!(sp.GetService(typeof(SVsShellMonitorSelection)) is IVsMonitorSelection monitor)) return null;
            IntPtr hierPtr = IntPtr.Zero, containerPtr = IntPtr.Zero;
            try
            {
                if (ErrorHandler.Failed(monitor.GetCurrentSelection(out hierPtr, out itemId, out IVsMultiItemSelect multi, out containerPtr)) || hierPtr == IntPtr.Zero)
                    return null;
                return Marshal.GetObjectForIUnknown(hierPtr) as IVsHierarchy;
            }
            finally
            {
                // Both pointers from GetCurrentSelection carry a reference. They are released on
                // every path; the returned object holds its own reference.
                if (hierPtr != IntPtr.Zero) Marshal.Release(hierPtr);
                if (containerPtr != IntPtr.Zero) Marshal.Release(containerPtr);
            }
        }

        /// <summary>Selects the item of the project whose file (or unique name) is prjPath in Solution Explorer; expands it when asked.</summary>
        public static bool SelectItemOnSolutionExplorer(DTE dte, string prjPath, uint? itemId, bool expand)
        {
            if (dte == null || string.IsNullOrEmpty(prjPath) || itemId == null) return false;
            var sp = new Microsoft.VisualStudio.Shell.ServiceProvider((Microsoft.VisualStudio.OLE.Interop.IServiceProvider)dte);
            var solution = sp.GetService(typeof(SVsSolution)) as IVsSolution;
            if (solution == null) return false;
            IVsHierarchy hierarchy = null;
            // The loop does not stop at a match, so when several projects match, the last one's
            // hierarchy is used.
            foreach (Project project in dte.Solution.Projects)
                if (string.Equals(project.FullName, prjPath, StringComparison.OrdinalIgnoreCase) || project.UniqueName == prjPath)
                    solution.GetProjectOfUniqueName(project.UniqueName, out hierarchy);
            var window = Microsoft.VisualStudio.Project.UIHierarchyUtilities.GetUIHierarchyWindow(sp, new Guid(ToolWindowGuids80.SolutionExplorer));
            if (hierarchy == null || window == null) return false;
            var flags = EXPANDFLAGS.EXPF_SelectItem | (expand ? EXPANDFLAGS.EXPF_ExpandParentsToShowItem : 0);
            return ErrorHandler.Succeeded(window.ExpandItem(hierarchy as IVsUIHierarchy, itemId.Value, flags));
        }
    }
}
