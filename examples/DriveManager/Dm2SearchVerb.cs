using System;
using System.IO;
using System.Linq;
using CalreTra.TcDriveManager;
using Microsoft.VisualStudio.Project;
using TwinCAT.DriveManager2.Automation;

namespace Examples.DriveManager
{
    /// <summary>
    /// Searches the drives of a drive manager project as a script does through the project's automation object
    /// (SearchDrives, GetErrorMessage, LookupDMTreeItem, the drive enumeration). The project and the TwinCAT
    /// project it links are copied to the out folder first; the solution holds the TwinCAT project. The search runs
    /// twice: first on the project node, whose error the scripting object would turn into 86 (Mono stops it at the
    /// first settings after the search), then through the scripting object (under the same master: the compare step).
    /// </summary>
    public class Dm2SearchVerb : IVerb
    {
        public string Name => "dm2search";
        public string Usage => "<project.tcdmproj> <linked.tsproj> <out dir> [EtherCAT master index] [item path]";

        public int Run(string[] args)
        {
            var shell = new VsShell();
            var project = Open(args[0], args[1], args[2], new Dm2Host(), Dm2PackageVerb.Load(shell));
            var automation = (ITcDriveManagerProj2)project.GetAutomationObject();
            try
            {
                long first = project.SearchDrives(args.Length > 3 ? int.Parse(args[3]) : 0);
                Console.WriteLine("SearchDrives " + first + ": " + automation.GetErrorMessage(first));
            }
            catch (TypeLoadException e)
            {
                Console.WriteLine("SearchDrives stopped: " + e.GetType().FullName + ": " + e.Message + " (" + e.StackTrace.Split(new[] { '\n' }, 2)[0].Trim() + ")");
            }
            Console.WriteLine("drives of the drive logic: " + string.Join(", ", project.DriveLogic.DMProj.DriveRefs.Select(d => d.Data.Name)));
            long result = automation.SearchDrives(args.Length > 3 ? int.Parse(args[3]) : 0);
            Console.WriteLine("SearchDrives again (compare step) " + result + ": " + automation.GetErrorMessage(result));
            foreach (EnvDTE.ProjectItem item in automation)
                Console.WriteLine("drive " + ((ITcDMTreeItem)item.Object).GetPathName() + " " + ((ITcDMTreeItem)item.Object).GetTcDMTreeItemType());
            for (HierarchyNode node = project.FirstChild; node != null; node = node.NextSibling) Console.WriteLine("node " + node.Caption + " " + node.Url);
            if (args.Length > 4) Console.WriteLine("lookup " + automation.LookupDMTreeItem(args[4])?.GetPathName());
            foreach (var pane in shell.Panes.Values) Console.Write(pane.Text);
            return 0;
        }

        /// <summary>The project and its linked TwinCAT project copied to the folder, opened with the solution holding the latter (and the package, which reports to its output pane).</summary>
        public static TcDriveManagerProjectNode Open(string tcdmproj, string tsproj, string outDir, Dm2Host host, TcDriveManagerPackage package = null)
        {
            Catalogue.Use(true);
            Directory.CreateDirectory(outDir);
            string dir = Path.GetDirectoryName(Path.GetFullPath(tcdmproj));
            foreach (var file in Directory.GetFiles(dir, "*.tcdmdrv")) File.Copy(file, Path.Combine(outDir, Path.GetFileName(file)), true);
            File.Copy(tcdmproj, Path.Combine(outDir, Path.GetFileName(tcdmproj)), true);
            File.Copy(tsproj, Path.Combine(outDir, Path.GetFileName(tsproj)), true);
            host.GetTcPrjSysMan14Object(Path.GetFullPath(Path.Combine(outDir, Path.GetFileName(tsproj))));
            var project = new TcDriveManagerProjectNode(package) { Solution = host };
            Guid iid = Guid.Empty;
            project.Load(Path.Combine(outDir, Path.GetFileName(tcdmproj)), null, null, 0, ref iid, out _);
            return project;
        }
    }
}
