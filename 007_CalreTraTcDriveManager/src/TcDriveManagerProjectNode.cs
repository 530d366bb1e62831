using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using CalreTra.TcDriveManagerLib;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Project;
using Microsoft.VisualStudio.Shell.Interop;
using TwinCAT.DriveManager2.Automation;

namespace CalreTra.TcDriveManager
{
    /// <summary>
    /// The drive manager project (.tcdmproj) in Solution Explorer: its drive files are drive nodes with
    /// their inverter channels below; all share one DriveLogic on the project's folder.
    /// </summary>
    [Guid("C9B3C2A1-6F0E-4F59-9A7B-5B1D0E4C8A31")]
    public class TcDriveManagerProjectNode : ProjectNode, ITcDriveManagerProjectNode, ITcDMNodeContainer, IVsSelectionEvents
    {
        public static bool SilentSearchDrives;
        public static int DefaultTwinCATProjetId;
        public static int DefaultEtherCATMasterId;

        private readonly ProjectPackage package;
        private readonly VsReporter reporter;
        private DriveLogic driveLogic;
        private uint selectionCookie;

        public TcDriveManagerProjectNode(ProjectPackage package)
        {
            this.package = package;
            reporter = new VsReporter(package);
        }

        public override Guid ProjectGuid => GuidList.guidTcDriveManagerProjectFactory;

        public override string ProjectType => "TcDriveManager2";

        public override bool CanFileNodesHaveChilds => true;

        public DriveLogic DriveLogic => driveLogic ?? (driveLogic = new DriveLogic(Solution ?? (Solution = new TcDM2DTEAdapter(Site?.GetService(typeof(EnvDTE.DTE)) as EnvDTE.DTE, package as TcDriveManagerPackage)), ProjectFolder, reporter));

        /// <summary>The solution the drive logic reaches the linked automation projects through (the package's DTE adapter unless set).</summary>
        public ITcDM2Solution Solution { get; set; }

        /// <summary>The TwinCAT 2 project file the drive project is linked to (project property Tc2ProjectPath).</summary>
        public string Tc2ProjectPath => GetProjectProperty("Tc2ProjectPath");

        /// <summary>The TwinCAT 3 project (.tsproj) of the solution, the first one when there are several.</summary>
        public EnvDTE.Project GetCurrentTC3Project()
        {
            var dte = Site?.GetService(typeof(EnvDTE.DTE)) as EnvDTE.DTE;
            if (dte?.Solution?.Projects == null) return null;
            foreach (EnvDTE.Project project in dte.Solution.Projects)
                if (project.FullName != null && project.FullName.EndsWith(".tsproj", StringComparison.OrdinalIgnoreCase)) return project;
            return null;
        }

        /// <summary>The hierarchy item selected last while the selection monitor is advised.</summary>
        public HierarchyNode SelectedNode { get; private set; }

        public HierarchyNode Node => this;

        public ITcDMNodeContainer GetNodeContainer() => this;

        public override FileNode CreateFileNode(ProjectElement item) =>
            string.Equals(Path.GetExtension(item.Include), ".tcdmdrv", StringComparison.OrdinalIgnoreCase)
                ? new DriveFileNode(this, item) : base.CreateFileNode(item);

        public override object GetAutomationObject() => automation ?? (automation = new OADriveManagerProject(this));
        private OADriveManagerProject automation;

        protected override ConfigProvider CreateConfigProvider() => new DriveManagerProjectConfigProvider(this);

        /// <summary>The drive or channel node at a path of captions separated by '^' (drive^channel).</summary>
        public ITcDMTreeItem LookupDMTreeItem(string pathname)
        {
            HierarchyNode node = this;
            foreach (string part in pathname.Split('^'))
            {
                node = Children(node).FirstOrDefault(c => string.Equals(c.Caption, part, StringComparison.OrdinalIgnoreCase));
                if (node == null) return null;
            }
            return node as ITcDMTreeItem;
        }

        /// <summary>
        /// Searches drives under the EtherCAT master (by its index) of the solution's TwinCAT project (the default
        /// one of the options), without asking for the master: a new project or master gives the drives found, the
        /// same master the drives of the compare step (what the search finds now). The first settings after the search
        /// follow (silent as the options say); the drive files are saved and become the drive nodes. Returns the error
        /// code as number.
        /// </summary>
        public long SearchDrives(int ethercatMasterId)
        {
            var controller = new PrjController(Site?.GetService(typeof(EnvDTE.DTE)) as EnvDTE.DTE, package as TcDriveManagerPackage);
            var tcPaths = DriveLogic.GetTcPathsInSolution();
            string tcPath = tcPaths != null && DefaultTwinCATProjetId < tcPaths.Count ? tcPaths[DefaultTwinCATProjetId] : null;
            DriveLogic found = controller.GetCompleteNewDriveLogic(DriveLogic, tcPath, ethercatMasterId, true, false, true, out _, out DMErrorCode error);
            var drives = found?.DMProj.DriveRefs;
            if (found == null && error == DMErrorCode.NoError)
            {
                var changes = controller.GetDefaultChanges(DriveLogic, tcPath, true);
                if (changes == null) return (long)DMErrorCode.SearchDrives_NoChangIsFound;
                reporter.OutputMessage(CalreTra.TcDriveManagerUI.ViewModels.ScanDeviceDrivesCompareViewModel.GetDifferenceReport(changes), "SearchDrives");
                drives = changes.Where(c => c.NewDrvRefType != null).Select(c => c.NewDrvRefType).ToList();
            }
            if (drives == null) return (long)error;
            foreach (var node in Children(this).OfType<DriveFileNode>().ToList()) node.Remove(false);
            DriveLogic.DMProj.DriveRefs.Clear();
            DriveLogic.DMProj.DriveRefs.AddRange(drives);
            controller.ShowFirstSettingsAfterScan(DriveLogic, SilentSearchDrives);
            DriveLogic.SaveProject(false);
            foreach (var drive in drives)
                AddItemNode(new ProjectElement(this, DMUtil.GetRelativePath(drive.FileName, ProjectFolder), "Content"));
            return (long)DMErrorCode.NoError;
        }

        /// <summary>The automation objects of the drive nodes.</summary>
        public IEnumerator GetEnumerator() => Children(this).OfType<ITcDMDriveNode>().Select(n => ((HierarchyNode)n).GetAutomationObject()).ToList().GetEnumerator();

        private static System.Collections.Generic.IEnumerable<HierarchyNode> Children(HierarchyNode node)
        {
            for (HierarchyNode c = node.FirstChild; c != null; c = c.NextSibling) yield return c;
        }

        public void AdviseSelectionMonitor()
        {
            if (selectionCookie == 0 && Site?.GetService(typeof(SVsShellMonitorSelection)) is IVsMonitorSelection monitor)
                monitor.AdviseSelectionEvents(this, out selectionCookie);
        }

        public void UnadviseSelectionMonitor()
        {
            if (selectionCookie != 0 && Site?.GetService(typeof(SVsShellMonitorSelection)) is IVsMonitorSelection monitor)
                monitor.UnadviseSelectionEvents(selectionCookie);
            selectionCookie = 0;
        }

        public int OnSelectionChanged(IVsHierarchy pHierOld, uint itemidOld, IVsMultiItemSelect pMISOld, ISelectionContainer pSCOld, IVsHierarchy pHierNew, uint itemidNew, IVsMultiItemSelect pMISNew, ISelectionContainer pSCNew)
        {
            SelectedNode = pHierNew == this ? NodeFromItemId(itemidNew) : null;
            return VSConstants.S_OK;
        }

        public int OnElementValueChanged(uint elementid, object varValueOld, object varValueNew) => VSConstants.S_OK;

        public int OnCmdUIContextChanged(uint dwCmdUICookie, int fActive) => VSConstants.S_OK;
    }
}
