/*
 * Passes Visual Studio solution and project lifecycle notifications on to the package. Each
 * handled callback calls HandleSolutionEvent with its own method name as a string, so the package
 * tells events apart by that name. The hierarchy, reserved and flag arguments are not passed on.
 * Every method returns 0 (S_OK), and no callback writes pfCancel, so the query callbacks never
 * cancel a close or unload. The four callbacks for async open, rename and parent changes do
 * nothing.
 */
using CalreTra.TcDriveManager;
using EnvDTE;
using System.Windows.Threading;
using Microsoft.VisualStudio.Shell.Interop;

namespace CalreTra.TcDriveManager
{
    internal class SolutionEventsHandler : IVsSolutionEvents3
    {

        /// <summary>
        /// Set once in the constructor and used by every forwarding callback without a null check,
        /// so it must be non-null before the handler receives events.
        /// </summary>
        private TcDriveManagerPackage _package;

        internal SolutionEventsHandler(TcDriveManagerPackage package)
        {
            _package = package;
        }

        #region " Implementation of IVsSolutionEvents "
        /// <summary>
        /// The string argument is the only way the package can tell which event fired, so it has to
        /// match what HandleSolutionEvent expects.
        /// </summary>
        public int OnAfterCloseSolution(object pUnkReserved)
        {
            _package.HandleSolutionEvent("OnAfterCloseSolution");
            return 0;
        }

        public int OnAfterLoadProject(IVsHierarchy pStubHierarchy, IVsHierarchy pRealHierarchy)
        {
            _package.HandleSolutionEvent("OnAfterLoadProject");
            return 0;
        }

        public int OnAfterOpenProject(IVsHierarchy pHierarchy, int fAdded)
        {
            _package.HandleSolutionEvent("OnAfterOpenProject");
            return 0;
        }

        public int OnAfterOpenSolution(object pUnkReserved, int fNewSolution)
        {
            _package.HandleSolutionEvent("OnAfterOpenSolution");
            return 0;
        }

        public int OnBeforeCloseProject(IVsHierarchy pHierarchy, int fRemoved)
        {
            _package.HandleSolutionEvent("OnBeforeCloseProject");
            return 0;
        }

        public int OnBeforeCloseSolution(object pUnkReserved)
        {
            _package.HandleSolutionEvent("OnBeforeCloseSolution");
            return 0;
        }

        public int OnBeforeUnloadProject(IVsHierarchy pRealHierarchy, IVsHierarchy pStubHierarchy)
        {
            _package.HandleSolutionEvent("OnBeforeUnloadProject");
            return 0;
        }

        /// <summary>
        /// pfCancel is left unchanged, so this handler does not stop the project from closing.
        /// </summary>
        public int OnQueryCloseProject(IVsHierarchy pHierarchy, int fRemoving, ref int pfCancel)
        {
            _package.HandleSolutionEvent("OnQueryCloseProject");
            return 0;
        }

        /// <summary>
        /// The query is only reported. Leaving pfCancel untouched lets the solution close go ahead
        /// as far as this handler is concerned.
        /// </summary>
        public int OnQueryCloseSolution(object pUnkReserved, ref int pfCancel)
        {
            _package.HandleSolutionEvent("OnQueryCloseSolution");
            return 0;
        }

        /// <summary>
        /// This handler never cancels the unload because it does not set pfCancel.
        /// </summary>
        public int OnQueryUnloadProject(IVsHierarchy pRealHierarchy, ref int pfCancel)
        {
            _package.HandleSolutionEvent("OnQueryUnloadProject");
            return 0;
        }

        /// <summary>
        /// The child-hierarchy callbacks are forwarded by name in the same way as the solution and
        /// project events.
        /// </summary>
        public int OnAfterClosingChildren(IVsHierarchy pHierarchy)
        {
            _package.HandleSolutionEvent("OnAfterClosingChildren");
            return 0;
        }

        public int OnAfterMergeSolution(object pUnkReserved)
        {
            _package.HandleSolutionEvent("OnAfterMergeSolution");
            return 0;
        }

        public int OnAfterOpeningChildren(IVsHierarchy pHierarchy)
        {
            _package.HandleSolutionEvent("OnAfterOpeningChildren");
            return 0;
        }

        public int OnBeforeClosingChildren(IVsHierarchy pHierarchy)
        {
            _package.HandleSolutionEvent("OnBeforeClosingChildren");
            return 0;
        }

        public int OnBeforeOpeningChildren(IVsHierarchy pHierarchy)
        {
            _package.HandleSolutionEvent("OnBeforeOpeningChildren");
            return 0;
        }

        /// <summary>
        /// This callback and the three after it return S_OK without calling the package, so
        /// HandleSolutionEvent never sees these event names.
        /// </summary>
        public int OnAfterAsynchOpenProject(IVsHierarchy pHierarchy, int fAdded)
        {
            // no handling needed
            return 0;
        }

        public int OnAfterChangeProjectParent(IVsHierarchy pHierarchy)
        {
            // no handling needed
            return 0;
        }

        public int OnAfterRenameProject(IVsHierarchy pHierarchy)
        {
            // no handling needed
            return 0;
        }

        public int OnQueryChangeProjectParent(IVsHierarchy pHierarchy, IVsHierarchy pNewParentHier, ref int pfCancel)
        {
            // no handling needed
            return 0;
        }
        #endregion

    }
}
