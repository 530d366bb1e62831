using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;
using IOleServiceProvider = Microsoft.VisualStudio.OLE.Interop.IServiceProvider;

namespace Examples.DriveManager
{
    /// <summary>
    /// Plays Visual Studio's shell for the drive manager package (007): the services the package asks for when the
    /// shell sites it (project and editor type registration, the output window, the activity log, the solution with
    /// its event sinks, the window shell with Solution Explorer and the selection, the automation object) keep what
    /// they are given. Visual Studio has one automation object (DTE) a process, and the package framework keeps the
    /// first shell a package is sited on as its global provider; so every shell here hands out the same DTE, whose
    /// solution's projects are the ones the shell's solution finds by unique name.
    /// </summary>
    public class VsShell : IOleServiceProvider, IServiceProvider, Microsoft.VisualStudio.Shell.IAsyncServiceProvider, Microsoft.VisualStudio.Shell.Interop.COMAsyncServiceProvider.IAsyncServiceProvider, IVsRegisterProjectTypes, IVsRegisterEditors, IVsOutputWindow, IVsSolution, IVsActivityLog
    {
        /// <summary>
        /// One counter issues the cookies for project types, editors and solution sinks, so a
        /// cookie is unique across all three. The first cookie is 1.
        /// </summary>
        private uint nextCookie;

        public Dictionary<Guid, IVsProjectFactory> ProjectTypes { get; } = new Dictionary<Guid, IVsProjectFactory>();
        public Dictionary<Guid, IVsEditorFactory> Editors { get; } = new Dictionary<Guid, IVsEditorFactory>();
        public Dictionary<Guid, Pane> Panes { get; } = new Dictionary<Guid, Pane>();
        public Dictionary<uint, IVsSolutionEvents> SolutionSinks { get; } = new Dictionary<uint, IVsSolutionEvents>();
        /// <summary>
        /// Maps a project type or editor cookie back to its GUID so that unregistering knows which
        /// entry to remove.
        /// </summary>
        private readonly Dictionary<uint, Guid> registrations = new Dictionary<uint, Guid>();

        /// <summary>The services of the shell, by the types the package asks for.</summary>
        public IEnumerable<Type> ServiceTypes => new[] { typeof(SVsRegisterProjectTypes), typeof(SVsRegisterEditors), typeof(SVsOutputWindow), typeof(SVsSolution), typeof(IOleServiceProvider), typeof(SVsActivityLog), typeof(SVsUIShell), typeof(SVsShellMonitorSelection), typeof(EnvDTE.DTE), typeof(SVsTaskSchedulerService), typeof(SAsyncServiceProvider), typeof(SVsUIContextManager) };

        /// <summary>The automation object of the process.</summary>
        public static VsDte Dte { get; } = new VsDte();

        /// <summary>The window shell: Solution Explorer and its selection.</summary>
        public SolutionExplorer Explorer { get; } = new SolutionExplorer();

        private readonly VsTaskScheduler taskScheduler = new VsTaskScheduler();

        private readonly VsUiContexts uiContexts = new VsUiContexts();

        /// <summary>
        /// The separate service objects are checked first. The UI shell and the monitor selection
        /// are both Solution Explorer. Any other listed type is this shell, and anything unlisted
        /// is null.
        /// </summary>
        public object GetService(Type serviceType) =>
            serviceType == typeof(EnvDTE.DTE) ? Dte : serviceType == typeof(SVsTaskSchedulerService) ? taskScheduler : serviceType == typeof(SVsUIContextManager) ? uiContexts : serviceType == typeof(SVsUIShell) || serviceType == typeof(SVsShellMonitorSelection) ? Explorer : ServiceTypes.Contains(serviceType) ? (object)this : null;

        /// <summary>The services asked for asynchronously (the package framework's async provider): they are there at once.</summary>
        public System.Threading.Tasks.Task<object> GetServiceAsync(Type serviceType) => System.Threading.Tasks.Task.FromResult(GetService(serviceType));

        /// <summary>The native form answers with a task of Visual Studio's task library, which is not played (VsTaskScheduler).</summary>
        public IVsTask QueryServiceAsync(ref Guid guidService) => throw new NotSupportedException("Visual Studio's task library is not played");

        public int QueryService(ref Guid guidService, ref Guid riid, out IntPtr ppvObject)
        {
            // A ref parameter cannot be captured by a lambda, so the GUID is copied first.
            Guid service = guidService;
            // Services are matched by the GUID of their service type, and the first match wins.
            var type = ServiceTypes.FirstOrDefault(t => t.GUID == service);
            // The pointer is the service's IUnknown, carrying a reference that the caller must
            // release.
            ppvObject = type == null ? IntPtr.Zero : Marshal.GetIUnknownForObject(GetService(type));
            return type == null ? VSConstants.E_NOINTERFACE : VSConstants.S_OK;
        }

        /// <summary>The activity log's entries (type, source, text), as the package framework writes them.</summary>
        public List<string> Log { get; } = new List<string>();

        /// <summary>
        /// An entry reads "type source: text", so 1, "Pkg", "loaded" gives "1 Pkg: loaded". The
        /// overloads below append GUID, hr and path in that order.
        /// </summary>
        public int LogEntry(uint actType, string pszSource, string pszDescription) { Log.Add(actType + " " + pszSource + ": " + pszDescription); return VSConstants.S_OK; }
        public int LogEntryGuid(uint actType, string pszSource, string pszDescription, Guid guid) => LogEntry(actType, pszSource, pszDescription + " " + guid);
        public int LogEntryHr(uint actType, string pszSource, string pszDescription, int hr) => LogEntry(actType, pszSource, pszDescription + " hr " + hr);
        public int LogEntryGuidHr(uint actType, string pszSource, string pszDescription, Guid guid, int hr) => LogEntry(actType, pszSource, pszDescription + " " + guid + " hr " + hr);
        public int LogEntryPath(uint actType, string pszSource, string pszDescription, string pszPath) => LogEntry(actType, pszSource, pszDescription + " " + pszPath);
        public int LogEntryGuidPath(uint actType, string pszSource, string pszDescription, Guid guid, string pszPath) => LogEntry(actType, pszSource, pszDescription + " " + guid + " " + pszPath);
        public int LogEntryHrPath(uint actType, string pszSource, string pszDescription, int hr, string pszPath) => LogEntry(actType, pszSource, pszDescription + " hr " + hr + " " + pszPath);
        public int LogEntryGuidHrPath(uint actType, string pszSource, string pszDescription, Guid guid, int hr, string pszPath) => LogEntry(actType, pszSource, pszDescription + " " + guid + " hr " + hr + " " + pszPath);

        public int RegisterProjectType(ref Guid rguidProjType, IVsProjectFactory pVsPF, out uint pdwCookie)
        {
            // Registering the same GUID again replaces its factory and issues a new cookie.
            ProjectTypes[rguidProjType] = pVsPF;
            registrations[pdwCookie = ++nextCookie] = rguidProjType;
            return VSConstants.S_OK;
        }

        /// <summary>
        /// An unknown cookie, or one whose entry was already removed, gives E_INVALIDARG.
        /// </summary>
        public int UnregisterProjectType(uint dwCookie) => registrations.TryGetValue(dwCookie, out var g) && ProjectTypes.Remove(g) ? VSConstants.S_OK : VSConstants.E_INVALIDARG;

        public int RegisterEditor(ref Guid rguidEditor, IVsEditorFactory pVsPF, out uint pdwCookie)
        {
            Editors[rguidEditor] = pVsPF;
            registrations[pdwCookie = ++nextCookie] = rguidEditor;
            return VSConstants.S_OK;
        }

        public int UnregisterEditor(uint dwCookie) => registrations.TryGetValue(dwCookie, out var g) && Editors.Remove(g) ? VSConstants.S_OK : VSConstants.E_INVALIDARG;

        public int CreatePane(ref Guid rguidPane, string pszPaneName, int fInitVisible, int fClearWithSolution)
        {
            // Creating a pane that already exists does nothing, so it keeps its name and text.
            if (!Panes.ContainsKey(rguidPane)) Panes[rguidPane] = new Pane { Name = pszPaneName };
            return VSConstants.S_OK;
        }

        public int DeletePane(ref Guid rguidPane) => Panes.Remove(rguidPane) ? VSConstants.S_OK : VSConstants.E_INVALIDARG;

        public int GetPane(ref Guid rguidPane, out IVsOutputWindowPane ppPane)
        {
            // A missing pane comes back as null with E_INVALIDARG.
            ppPane = Panes.TryGetValue(rguidPane, out var pane) ? pane : null;
            return ppPane == null ? VSConstants.E_INVALIDARG : VSConstants.S_OK;
        }

        /// <summary>An output pane that keeps its text.</summary>
        public class Pane : IVsOutputWindowPane
        {
            public string Name;
            public StringBuilder Text { get; } = new StringBuilder();
            public int Activate() => VSConstants.S_OK;
            public int Clear() { Text.Clear(); return VSConstants.S_OK; }
            public int FlushToTaskList() => VSConstants.S_OK;
            public int GetName(ref string pbstrPaneName) { pbstrPaneName = Name; return VSConstants.S_OK; }
            public int Hide() => VSConstants.S_OK;
            /// <summary>
            /// The lock keeps appends from several threads from interleaving within one string.
            /// </summary>
            public int OutputString(string pszOutputString) { lock (Text) Text.Append(pszOutputString); return VSConstants.S_OK; }
            /// <summary>
            /// The thread-safe form uses the same locked path. The task item forms keep only the
            /// output text.
            /// </summary>
            public int OutputStringThreadSafe(string pszOutputString) => OutputString(pszOutputString);
            public int OutputTaskItemString(string pszOutputString, VSTASKPRIORITY nPriority, VSTASKCATEGORY nCategory, string pszSubcategory, int nBitmap, string pszFilename, uint nLineNum, string pszTaskItemText) => OutputString(pszOutputString);
            public int OutputTaskItemStringEx(string pszOutputString, VSTASKPRIORITY nPriority, VSTASKCATEGORY nCategory, string pszSubcategory, int nBitmap, string pszFilename, uint nLineNum, string pszTaskItemText, string pszLookupKwd) => OutputString(pszOutputString);
            public int SetName(string pszPaneName) { Name = pszPaneName; return VSConstants.S_OK; }
        }

        /// <summary>Tells the advised sinks that a solution was opened.</summary>
        public void OpenSolution()
        {
            // The sinks are copied first, so a sink that unadvises during its callback does not
            // break the loop. Callers get a null reserved pointer and 0 for "new solution".
            foreach (var sink in SolutionSinks.Values.ToList()) sink.OnAfterOpenSolution(null, 0);
        }

        public int AdviseSolutionEvents(IVsSolutionEvents pSink, out uint pdwCookie)
        {
            SolutionSinks[pdwCookie = ++nextCookie] = pSink;
            return VSConstants.S_OK;
        }

        public int UnadviseSolutionEvents(uint dwCookie) => SolutionSinks.Remove(dwCookie) ? VSConstants.S_OK : VSConstants.E_INVALIDARG;

        public int GetProjectOfUniqueName(string pszUniqueName, out IVsHierarchy ppHierarchy)
        {
            // The lookup goes through the shared DTE's solution, so the project must have been
            // added there together with its hierarchy.
            ppHierarchy = Dte.Solution.HierarchyOf(pszUniqueName);
            return ppHierarchy == null ? VSConstants.E_INVALIDARG : VSConstants.S_OK;
        }

        // The rest of the solution is not asked for by the package.
        public int AddVirtualProject(IVsHierarchy pHierarchy, uint grfAddVPFlags) => VSConstants.E_NOTIMPL;
        public int AddVirtualProjectEx(IVsHierarchy pHierarchy, uint grfAddVPFlags, ref Guid rguidProjectID) => VSConstants.E_NOTIMPL;
        /// <summary>
        /// Out parameters are set to defaults because C# requires them to be assigned before
        /// returning.
        /// </summary>
        public int CanCreateNewProjectAtLocation(int fCreateNewSolution, string pszFullProjectFilePath, out int pfCanCreate) { pfCanCreate = 0; return VSConstants.E_NOTIMPL; }
        public int CloseSolutionElement(uint grfCloseOpts, IVsHierarchy pHier, uint docCookie) => VSConstants.E_NOTIMPL;
        public int CreateNewProjectViaDlg(string pszExpand, string pszSelect, uint dwReserved) => VSConstants.E_NOTIMPL;
        public int CreateProject(ref Guid rguidProjectType, string lpszMoniker, string lpszLocation, string lpszName, uint grfCreateFlags, ref Guid iidProject, out IntPtr ppProject) { ppProject = IntPtr.Zero; return VSConstants.E_NOTIMPL; }
        public int CreateSolution(string lpszLocation, string lpszName, uint grfCreateFlags) => VSConstants.E_NOTIMPL;
        public int GenerateNextDefaultProjectName(string pszBaseName, string pszLocation, out string pbstrProjectName) { pbstrProjectName = null; return VSConstants.E_NOTIMPL; }
        public int GenerateUniqueProjectName(string lpszRoot, out string pbstrProjectName) { pbstrProjectName = null; return VSConstants.E_NOTIMPL; }
        public int GetGuidOfProject(IVsHierarchy pHierarchy, out Guid pguidProjectID) { pguidProjectID = Guid.Empty; return VSConstants.E_NOTIMPL; }
        public int GetItemInfoOfProjref(string pszProjref, int propid, out object pvar) { pvar = null; return VSConstants.E_NOTIMPL; }
        public int GetItemOfProjref(string pszProjref, out IVsHierarchy ppHierarchy, out uint pitemid, out string pbstrUpdatedProjref, VSUPDATEPROJREFREASON[] puprUpdateReason) { ppHierarchy = null; pitemid = 0; pbstrUpdatedProjref = null; return VSConstants.E_NOTIMPL; }
        public int GetProjectEnum(uint grfEnumFlags, ref Guid rguidEnumOnlyThisType, out IEnumHierarchies ppenum) { ppenum = null; return VSConstants.E_NOTIMPL; }
        public int GetProjectFactory(uint dwReserved, Guid[] pguidProjectType, string pszMkProject, out IVsProjectFactory ppProjectFactory) { ppProjectFactory = null; return VSConstants.E_NOTIMPL; }
        public int GetProjectFilesInSolution(uint grfGetOpts, uint cProjects, string[] rgbstrProjectNames, out uint pcProjectsFetched) { pcProjectsFetched = 0; return VSConstants.E_NOTIMPL; }
        public int GetProjectInfoOfProjref(string pszProjref, int propid, out object pvar) { pvar = null; return VSConstants.E_NOTIMPL; }
        public int GetProjectOfGuid(ref Guid rguidProjectID, out IVsHierarchy ppHierarchy) { ppHierarchy = null; return VSConstants.E_NOTIMPL; }
        public int GetProjectOfProjref(string pszProjref, out IVsHierarchy ppHierarchy, out string pbstrUpdatedProjref, VSUPDATEPROJREFREASON[] puprUpdateReason) { ppHierarchy = null; pbstrUpdatedProjref = null; return VSConstants.E_NOTIMPL; }
        public int GetProjectTypeGuid(uint dwReserved, string pszMkProject, out Guid pguidProjectType) { pguidProjectType = Guid.Empty; return VSConstants.E_NOTIMPL; }
        public int GetProjrefOfItem(IVsHierarchy pHierarchy, uint itemid, out string pbstrProjref) { pbstrProjref = null; return VSConstants.E_NOTIMPL; }
        public int GetProjrefOfProject(IVsHierarchy pHierarchy, out string pbstrProjref) { pbstrProjref = null; return VSConstants.E_NOTIMPL; }
        public int GetProperty(int propid, out object pvar) { pvar = null; return VSConstants.E_NOTIMPL; }
        public int GetSolutionInfo(out string pbstrSolutionDirectory, out string pbstrSolutionFile, out string pbstrUserOptsFile) { pbstrSolutionDirectory = pbstrSolutionFile = pbstrUserOptsFile = null; return VSConstants.E_NOTIMPL; }
        public int GetUniqueNameOfProject(IVsHierarchy pHierarchy, out string pbstrUniqueName) { pbstrUniqueName = null; return VSConstants.E_NOTIMPL; }
        public int GetVirtualProjectFlags(IVsHierarchy pHierarchy, out uint pgrfAddVPFlags) { pgrfAddVPFlags = 0; return VSConstants.E_NOTIMPL; }
        public int OnAfterRenameProject(IVsProject pProject, string pszMkOldName, string pszMkNewName, uint dwReserved) => VSConstants.E_NOTIMPL;
        public int OpenSolutionFile(uint grfOpenOpts, string pszFilename) => VSConstants.E_NOTIMPL;
        public int OpenSolutionViaDlg(string pszStartDirectory, int fDefaultToAllProjectsFilter) => VSConstants.E_NOTIMPL;
        public int QueryEditSolutionFile(out uint pdwEditResult) { pdwEditResult = 0; return VSConstants.E_NOTIMPL; }
        public int QueryRenameProject(IVsProject pProject, string pszMkOldName, string pszMkNewName, uint dwReserved, out int pfRenameCanContinue) { pfRenameCanContinue = 0; return VSConstants.E_NOTIMPL; }
        public int RemoveVirtualProject(IVsHierarchy pHierarchy, uint grfRemoveVPFlags) => VSConstants.E_NOTIMPL;
        public int SaveSolutionElement(uint grfSaveOpts, IVsHierarchy pHier, uint docCookie) => VSConstants.E_NOTIMPL;
        public int SetProperty(int propid, object var) => VSConstants.E_NOTIMPL;
    }
}
