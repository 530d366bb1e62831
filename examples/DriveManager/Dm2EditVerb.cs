using System;
using System.Runtime.InteropServices;
using CalreTra.TcDriveManager;
using Microsoft.VisualStudio;

namespace Examples.DriveManager
{
    /// <summary>
    /// Opens the drive editor of a drive or channel node as Visual Studio asks the package's editor factory: the
    /// factory makes the node's document data (drive logic, drive reference and tree item). The editor pane over
    /// 009's views is not built yet, so no view comes back.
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
            return 0;
        }
    }
}
