using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using CalreTra.TcDriveManager;
using CalreTra.TcDriveManagerLib;
using CalreTra.TcDriveManagerUI.ViewModels;
using Privalix.TcDriveCommon.Systems;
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
        public string Usage => "(<project.tcdmproj> <drive[^channel]> | <project.tsproj> <ESI folder> <out dir>) [autoupload|upload|download ...]";

        public int Run(string[] args)
        {
            var shell = new VsShell();
            var package = Dm2PackageVerb.Load(shell);
            if (args[0].EndsWith(".tsproj"))
                using (var online = new Dm2Online(args[0], args[1], args[2]))
                {
                    // the channel editor of the project's first drive, taken online on the drive stand-in
                    var drive = (CalreTra.TcDriveManagerLib.TcDMDrive)online.DriveRef.Data;
                    var pane = new DriveEditorPane(package, new DriveDocumentData(package, online.Logic, online.DriveRef, drive.Inverter.Channels[0]));
                    Print(pane, shell);
                    Console.WriteLine(drive.Name + ": online " + drive.Status.IsDriveOnline);
                    var vm = (DMBaseWithPagesViewModel)pane.Content.GetType().GetProperty("DataContext").GetValue(pane.Content);
                    var watched = new List<CoEDataItem>();
                    foreach (string step in args.Skip(3))
                    {
                        string[] set = step.Split('=');
                        var page = vm.PageViewModels.OfType<DMBaseViewModel>().FirstOrDefault(p => p.Name == step);
                        if (page != null)
                            vm.CurrentPageViewModel = page; // the page picked in the editor's navigator
                        else if (set.Length == 2)
                        {
                            // "drive:index:sub=value" changes the object on the drive stand-in, "index:sub=value" the set value in the page
                            var item = online.Find(set[0].Replace("drive:", ""));
                            watched.Remove(item);
                            watched.Add(item);
                            if (set[0].StartsWith("drive:"))
                                online.Devices.Drive.Write(DriveDevices.Sdo, (uint)(item.Index << 16 | (item.SubIndex ?? 0)), Bytes(item, set[1]));
                            else
                                Para(vm, item).SetValue = set[1];
                        }
                        else
                            Console.WriteLine(Command(pane, step));
                        foreach (var item in page == null && set.Length == 1 ? watched : new List<CoEDataItem>())
                            Console.WriteLine("  {0}: page act {1} set {2}, drive {3}", item.GetObjectIndexString(), Para(vm, item)?.ActValue, Para(vm, item)?.SetValue,
                                MailboxFile.Hex(online.Devices.Drive.Read(DriveDevices.Sdo, (uint)(item.Index << 16 | (item.SubIndex ?? 0)), (item.BitSize + 7) / 8)));
                    }
                    return 0;
                }
            var project = Dm2PackageVerb.Open(shell, args[0]);
            var node = (Microsoft.VisualStudio.Project.HierarchyNode)project.LookupDMTreeItem(args[1]);
            var factory = (EditorFactory)shell.Editors[typeof(EditorFactory).GUID];
            int hr = factory.CreateEditorInstance(VSConstants.CEF_OPENFILE, node.Url, null, project, node.ID, IntPtr.Zero,
                out IntPtr view, out IntPtr docData, out _, out _, out _);
            var data = (DriveDocumentData)Marshal.GetObjectForIUnknown(docData);
            Console.WriteLine("editor " + hr + " view " + (view != IntPtr.Zero) + ": " + data.DrvRef?.Data?.Name + " " + data.IDrvTree.GetType().Name + " " + data.DrvRef?.FileName
                + " " + (data.DrvLogic == project.DriveLogic ? "the project's drive logic" : "another drive logic"));
            if (view != IntPtr.Zero)
            {
                var pane = (DriveEditorPane)Marshal.GetObjectForIUnknown(view);
                Print(pane, shell);
                foreach (string step in args.Skip(2))
                    Console.WriteLine(Command(pane, step));
            }
            return 0;
        }

        /// <summary>
        /// Runs a command of the pane's menu (autoupload 5121, upload 5122, download 5123) as the shell does: it asks
        /// its status, then executes it if enabled; the result names its state and the questions the pane asked.
        /// </summary>
        public static string Command(DriveEditorPane pane, string step)
        {
            var target = (Microsoft.VisualStudio.OLE.Interop.IOleCommandTarget)pane;
            Guid group = new Guid("23ccca6f-6db7-47e8-b714-3eb5cb1eafd2"); // the package's command set (.vsct)
            var cmd = new[] { new Microsoft.VisualStudio.OLE.Interop.OLECMD { cmdID = (uint)(5121 + Array.IndexOf(new[] { "autoupload", "upload", "download" }, step)) } };
            int hr = target.QueryStatus(ref group, 1, cmd, IntPtr.Zero);
            WpfShells.EnsureApplication();
            WpfShells.TakeShown();
            // The shell executes only an enabled command (OLECMDF_ENABLED): the pane enables them while the drive is online.
            if ((cmd[0].cmdf & 2) == 0)
                return step + " " + cmd[0].cmdID + ": status " + hr + " flags " + cmd[0].cmdf + ", disabled: the drive is offline";
            // The handlers go on after Exec returns (async): the shell's UI thread runs them to their end before the next command.
            int exec = ShellUiThread.Run(() => target.Exec(ref group, cmd[0].cmdID, 0, IntPtr.Zero, IntPtr.Zero));
            var vm = (CalreTra.TcDriveManagerUI.ViewModels.DMBaseViewModel)pane.Content?.GetType().GetProperty("DataContext")?.GetValue(pane.Content);
            return step + " " + cmd[0].cmdID + ": status " + hr + " flags " + cmd[0].cmdf + ", exec " + exec + ", auto upload " + vm?.IsAutoUpload
                + string.Concat(WpfShells.TakeShown().Select(s => "; asked " + s));
        }

        /// <summary>The bytes of a value of the item, as the drive keeps them.</summary>
        private static byte[] Bytes(CoEDataItem item, string value)
        {
            var copy = (CoEDataItem)item.Clone(null);
            copy.SetDisplayValue(WhichValue.SetValue, value, CultureInfo.InvariantCulture);
            return copy.GetBinaryArrFromValue(WhichValue.SetValue);
        }

        /// <summary>The row of the item in the parameter list of the page shown (the Advanced page), null elsewhere.</summary>
        private static ParaViewModel Para(DMBaseWithPagesViewModel vm, CoEDataItem item)
        {
            var rows = ((vm.CurrentPageViewModel as ConnectivityViewModel)?.CurrentPageViewModel as ParameterlistViewModel)?.ParaViewModelItems.ToList() ?? new List<ParaViewModel>();
            for (int i = 0; i < rows.Count; i++)
                if (rows[i].ParaData == item)
                    return rows[i];
                else
                    rows.AddRange(rows[i].ParaViewModelItems);
            return null;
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
