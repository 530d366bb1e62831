using System;
using System.Linq;
using System.Runtime.InteropServices;
using CalreTra.TcDriveManager;
using Microsoft.VisualStudio;

namespace Examples.DriveManager
{
    /// <summary>
    /// Opens the drive editor of a drive or channel node as Visual Studio asks the package's editor factory: the
    /// factory makes the node's document data (drive logic, drive reference and tree item) and the drive editor pane
    /// over it; sited as the shell sites a document view, the pane prints the page tree view model it holds.
    /// </summary>
    public class Dm2EditVerb : IVerb
    {
        public string Name => "dm2edit";
        public string Usage => "<project.tcdmproj> <drive[^channel]>";

        public int Run(string[] args)
        {
            var shell = new VsShell();
            Dm2PackageVerb.Load(shell);
            var project = Dm2PackageVerb.Open(shell, args[0]);
            var node = (Microsoft.VisualStudio.Project.HierarchyNode)project.LookupDMTreeItem(args[1]);
            var factory = (EditorFactory)shell.Editors[typeof(EditorFactory).GUID];
            int hr = factory.CreateEditorInstance(VSConstants.CEF_OPENFILE, node.Url, null, project, node.ID, IntPtr.Zero,
                out IntPtr view, out IntPtr docData, out _, out _, out _);
            var data = (DriveDocumentData)Marshal.GetObjectForIUnknown(docData);
            Console.WriteLine("editor " + hr + " view " + (view != IntPtr.Zero) + ": " + data.DrvRef?.Data?.Name + " " + data.IDrvTree.GetType().Name + " " + data.DrvRef?.FileName
                + " " + (data.DrvLogic == project.DriveLogic ? "the project's drive logic" : "another drive logic"));
            if (view != IntPtr.Zero)
                Print((DriveEditorPane)Marshal.GetObjectForIUnknown(view), shell);
            return 0;
        }

        /// <summary>Sites the pane (its Initialize builds the page tree) and prints the page tree view model with its pages.</summary>
        public static void Print(DriveEditorPane pane, VsShell shell)
        {
            ((Microsoft.VisualStudio.Shell.Interop.IVsWindowPane)pane).SetSite(shell);
            var vm = (CalreTra.TcDriveManagerUI.ViewModels.DMBaseViewModel)pane.Content?.GetType().GetProperty("DataContext")?.GetValue(pane.Content);
            Console.WriteLine("pane: " + (vm == null ? "no page tree" : vm.GetType().Name));
            foreach (object page in (vm?.GetType().GetProperty("PageViewModels")?.GetValue(vm) as System.Collections.IEnumerable) ?? new object[0])
                Console.WriteLine("  " + ((page as CalreTra.TcDriveManagerUI.ViewModels.DMBaseViewModel)?.Name ?? page.GetType().Name));
            vm?.StopDrvStatusChecker();
            // The pane reports what stopped it from building its page tree to the package's output pane.
            foreach (var line in shell.Panes.Values.SelectMany(p => p.Text.ToString().Split('\n')).Where(l => l.Contains("DriveEditorPane")))
                Console.WriteLine(line.Split(new[] { " at " }, StringSplitOptions.None)[0].Trim());
        }
    }
}
