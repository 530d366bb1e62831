// Stand-in for the package, project factory and solution listeners of Microsoft's MPF for projects
// (Microsoft.VisualStudio.Project). The package (on the Shell's Package) advises its solution
// listeners on the host's solution when it is initialized; the factory makes a project node and
// loads the project file into it for the host.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using IOleServiceProvider = Microsoft.VisualStudio.OLE.Interop.IServiceProvider;

namespace Microsoft.VisualStudio.Project
{
    public abstract class ProjectPackage : Package, IProjectPackage
    {
        private readonly List<SolutionListener> solutionListeners = new List<SolutionListener>();

        /// <summary>The listeners advised on the solution at Initialize.</summary>
        protected internal IList<SolutionListener> SolutionListeners => solutionListeners;

        public abstract string ProductUserContext { get; }

        protected override void Initialize()
        {
            base.Initialize();
            solutionListeners.Add(new SolutionListenerForProjectReferenceUpdate(this));
            foreach (var listener in solutionListeners) listener.Init();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                foreach (var listener in solutionListeners) listener.Dispose();
                solutionListeners.Clear();
            }
            base.Dispose(disposing);
        }
    }

    public abstract class ProjectFactory : IVsProjectFactory, IDisposable
    {
        private IOleServiceProvider site;

        protected ProjectFactory(Package package)
        {
            Package = package;
        }

        protected Package Package { get; }

        protected abstract ProjectNode CreateProject();

        public int CanCreateProject(string fileName, uint flags, out int canCreate)
        {
            canCreate = File.Exists(fileName) ? 1 : 0;
            return VSConstants.S_OK;
        }

        /// <summary>Makes the project node, loads the file into it and hands out the interface asked for.</summary>
        public int CreateProject(string fileName, string location, string name, uint flags, ref Guid iidProject, out IntPtr project, out int canceled)
        {
            project = IntPtr.Zero;
            ProjectNode node = CreateProject();
            if (node.Site == null && site != null) node.SetSite(site);
            node.Load(fileName, location, name, flags, ref iidProject, out canceled);
            if (canceled != 0) return VSConstants.S_OK;
            IntPtr unknown = Marshal.GetIUnknownForObject(node);
            try
            {
                return Marshal.QueryInterface(unknown, ref iidProject, out project);
            }
            finally
            {
                Marshal.Release(unknown);
            }
        }

        public int SetSite(IOleServiceProvider serviceProvider)
        {
            site = serviceProvider;
            return VSConstants.S_OK;
        }

        public int Close()
        {
            Dispose();
            return VSConstants.S_OK;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            site = null;
        }
    }

    /// <summary>Listens to the host's solution events from Init until Dispose.</summary>
    public abstract class SolutionListener : IVsSolutionEvents3, IVsSolutionEvents4, IDisposable
    {
        private uint cookie;

        protected SolutionListener(IServiceProvider serviceProvider)
        {
            ServiceProvider = serviceProvider;
        }

        protected IServiceProvider ServiceProvider { get; }

        protected IVsSolution Solution { get; private set; }

        public void Init()
        {
            Solution = ServiceProvider.GetService(typeof(SVsSolution)) as IVsSolution;
            if (Solution != null) ErrorHandler.ThrowOnFailure(Solution.AdviseSolutionEvents(this, out cookie));
        }

        public void Dispose()
        {
            if (Solution != null && cookie != 0) Solution.UnadviseSolutionEvents(cookie);
            cookie = 0;
        }

        public virtual int OnAfterOpenProject(IVsHierarchy hierarchy, int added) => VSConstants.S_OK;

        public virtual int OnQueryCloseProject(IVsHierarchy hierarchy, int removing, ref int cancel)
        {
            cancel = 0;
            return VSConstants.S_OK;
        }

        public virtual int OnBeforeCloseProject(IVsHierarchy hierarchy, int removed) => VSConstants.S_OK;

        public virtual int OnAfterLoadProject(IVsHierarchy stubHierarchy, IVsHierarchy realHierarchy) => VSConstants.S_OK;

        public virtual int OnQueryUnloadProject(IVsHierarchy realHierarchy, ref int cancel)
        {
            cancel = 0;
            return VSConstants.S_OK;
        }

        public virtual int OnBeforeUnloadProject(IVsHierarchy realHierarchy, IVsHierarchy stubHierarchy) => VSConstants.S_OK;

        public virtual int OnAfterOpenSolution(object reserved, int newSolution) => VSConstants.S_OK;

        public virtual int OnQueryCloseSolution(object reserved, ref int cancel)
        {
            cancel = 0;
            return VSConstants.S_OK;
        }

        public virtual int OnBeforeCloseSolution(object reserved) => VSConstants.S_OK;

        public virtual int OnAfterCloseSolution(object reserved) => VSConstants.S_OK;

        public virtual int OnAfterMergeSolution(object reserved) => VSConstants.S_OK;

        public virtual int OnBeforeOpeningChildren(IVsHierarchy hierarchy) => VSConstants.S_OK;

        public virtual int OnAfterOpeningChildren(IVsHierarchy hierarchy) => VSConstants.S_OK;

        public virtual int OnBeforeClosingChildren(IVsHierarchy hierarchy) => VSConstants.S_OK;

        public virtual int OnAfterClosingChildren(IVsHierarchy hierarchy) => VSConstants.S_OK;

        public virtual int OnAfterRenameProject(IVsHierarchy hierarchy) => VSConstants.S_OK;

        public virtual int OnQueryChangeProjectParent(IVsHierarchy hierarchy, IVsHierarchy newParentHier, ref int cancel)
        {
            cancel = 0;
            return VSConstants.S_OK;
        }

        public virtual int OnAfterChangeProjectParent(IVsHierarchy hierarchy) => VSConstants.S_OK;

        public virtual int OnAfterAsynchOpenProject(IVsHierarchy hierarchy, int added) => VSConstants.S_OK;
    }

    /// <summary>The listener that would keep project references up to date; the projects of this
    /// stand-in hold no project references, so it only listens.</summary>
    public class SolutionListenerForProjectReferenceUpdate : SolutionListener
    {
        public SolutionListenerForProjectReferenceUpdate(IServiceProvider serviceProvider)
            : base(serviceProvider)
        {
        }
    }
}
