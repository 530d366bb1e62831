using System;
using System.IO;
using System.Linq;
using CalreTra.TcDriveManager;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Project;
using Microsoft.VisualStudio.Shell.Interop;
using TCatSysManagerLib;
using TwinCAT.DriveManager2.Automation;

namespace Examples.DriveManager
{
    /// <summary>
    /// "Go to linked item" as Visual Studio runs it: a solution holds the TwinCAT project (XAE's project over the
    /// XAE stand-in) and the drive manager project (opened by the package's factory), both copied to the out folder;
    /// the drives are searched (linked to the TwinCAT project), an item is selected in Solution Explorer (dm2:drive^channel
    /// or xae:tree item path), the package's dynamic commands 5457-5462 are queried and the ones named are run, each
    /// from that selection (the shell queries the commands when it shows the context menu).
    /// </summary>
    public class Dm2JumpVerb : IVerb
    {
        public string Name => "dm2jump";
        public string Usage => "<project.tcdmproj> <linked.tsproj> <out dir> <dm2:drive^channel | xae:item path> [command id ...]";

        public int Run(string[] args)
        {
            var shell = new VsShell();
            var package = Dm2PackageVerb.Load(shell);
            var project = OpenSolution(shell, args[0], args[1], args[2], out XaeVsProject xae);
            Console.WriteLine("SearchDrives " + ((ITcDriveManagerProj2)project.GetAutomationObject()).SearchDrives(0));
            Select(shell, project, xae, args[3]);
            Console.WriteLine("selected " + Selection(shell, project, xae));
            foreach (var cmd in Query(package))
                Console.WriteLine("command " + cmd.cmdID + ((cmd.cmdf & (uint)OLECMDF.OLECMDF_ENABLED) != 0 ? " enabled" : " hidden"));
            foreach (string id in args.Skip(4))
            {
                Select(shell, project, xae, args[3]);
                Query(package);
                Guid set = Dm2PackageVerb.CommandSet;
                int hr = ((IOleCommandTarget)package).Exec(ref set, uint.Parse(id), 0, IntPtr.Zero, IntPtr.Zero);
                Console.WriteLine("run " + id + " " + hr + ": selected " + Selection(shell, project, xae));
            }
            foreach (var command in xae.Commands) Console.WriteLine("XAE command " + command.Item3 + " on " + xae.ItemOf(command.Item1)?.PathName);
            foreach (var pane in shell.Panes.Values) Console.Write(pane.Text);
            return 0;
        }

        /// <summary>The TwinCAT project and the drive project copied to the folder and opened in the solution.</summary>
        public static TcDriveManagerProjectNode OpenSolution(VsShell shell, string tcdmproj, string tsproj, string outDir, out XaeVsProject xae)
        {
            Catalogue.Use(true);
            Directory.CreateDirectory(outDir);
            foreach (var file in Directory.GetFiles(Path.GetDirectoryName(Path.GetFullPath(tcdmproj)), "*.tcdmdrv").Append(tcdmproj).Append(tsproj))
                File.Copy(file, Path.Combine(outDir, Path.GetFileName(file)), true);
            var solution = VsShell.Dte.Solution;
            solution.Create(Path.GetFullPath(outDir), "Plant");
            var sysManager = new TcSysManagerClass();
            sysManager.OpenConfiguration(Path.GetFullPath(Path.Combine(outDir, Path.GetFileName(tsproj))));
            xae = new XaeVsProject(Path.GetFullPath(Path.Combine(outDir, Path.GetFileName(tsproj))), sysManager, VsShell.Dte);
            solution.Add(xae, xae);
            var project = Dm2PackageVerb.Open(shell, Path.GetFullPath(Path.Combine(outDir, Path.GetFileName(tcdmproj))));
            solution.Add((EnvDTE.Project)project.GetAutomationObject(), project);
            shell.OpenSolution();
            return project;
        }

        /// <summary>Selects the drive manager node (dm2:) or the XAE tree item (xae:) in Solution Explorer.</summary>
        public static void Select(VsShell shell, TcDriveManagerProjectNode project, XaeVsProject xae, string item)
        {
            string path = item.Substring(4);
            if (item.StartsWith("dm2:"))
                shell.Explorer.ExpandItem(project, ((HierarchyNode)project.LookupDMTreeItem(path)).ID, EXPANDFLAGS.EXPF_SelectItem);
            else
                shell.Explorer.ExpandItem(xae, ((ITcSmTreeItem5)((ITcSysManager)xae.Object).LookupTreeItem(path)).TreeItemId, EXPANDFLAGS.EXPF_SelectItem);
        }

        /// <summary>The project and the item selected in Solution Explorer.</summary>
        public static string Selection(VsShell shell, TcDriveManagerProjectNode project, XaeVsProject xae) =>
            shell.Explorer.SelectedHierarchy == xae ? xae.Name + " " + xae.ItemOf(shell.Explorer.SelectedItem)?.PathName
            : project.Caption + " " + project.NodeFromItemId(shell.Explorer.SelectedItem)?.Caption;

        /// <summary>The status of the jump commands, as the shell asks for it when it shows the context menu.</summary>
        public static OLECMD[] Query(TcDriveManagerPackage package)
        {
            Guid set = Dm2PackageVerb.CommandSet;
            return Enumerable.Range(5457, 6).Select(id =>
            {
                var cmd = new[] { new OLECMD { cmdID = (uint)id } };
                ErrorHandler.ThrowOnFailure(((IOleCommandTarget)package).QueryStatus(ref set, 1, cmd, IntPtr.Zero));
                return cmd[0];
            }).ToArray();
        }
    }
}
