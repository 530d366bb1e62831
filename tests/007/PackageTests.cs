using System;
using System.ComponentModel.Design;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using System.Runtime.InteropServices;
using CalreTra.TcDriveManager;
using CalreTra.TcDriveManagerUI.ViewModels;
using Examples.DriveManager;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Project;
using TwinCAT.DriveManager2.Automation;
using Xunit;

namespace Tests.DriveProject
{
    /// <summary>The drive manager package loaded by a shell as Visual Studio loads it, and what it registers.</summary>
    [Collection("Drive base catalogue")]
    public class PackageTests
    {
        private static readonly string ProjectFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "dm2", "drives.tcdmproj");

        [Fact]
        public void InitializeRegistersTheFactoriesCommandsOutputPaneAndSolutionEvents()
        {
            var shell = new VsShell();
            var package = Dm2PackageVerb.Load(shell);

            Assert.IsType<TcDriveManagerProjectFactory>(shell.ProjectTypes[typeof(TcDriveManagerProjectFactory).GUID]);
            Assert.IsType<EditorFactory>(shell.Editors[typeof(EditorFactory).GUID]);
            Assert.Equal("TwinCAT Drive Manager 2", Assert.Single(shell.Panes).Value.Name);
            var commands = (IMenuCommandService)((IServiceProvider)package).GetService(typeof(IMenuCommandService));
            Assert.NotNull(commands.FindCommand(new CommandID(Dm2PackageVerb.CommandSet, 256)));
            Assert.IsAssignableFrom<Microsoft.VisualStudio.Shell.OleMenuCommand>(commands.FindCommand(new CommandID(Dm2PackageVerb.CommandSet, 5376)));
            bool loaded = false;
            package.LoadSolutionCompleted += (s, e) => loaded = true;
            shell.OpenSolution();
            Assert.True(loaded);

            var project = Dm2PackageVerb.Open(shell, ProjectFile);
            Assert.Same(shell, project.Site);
            Assert.Equal("Drive 1 (AX8206)", project.FirstChild.Caption);
        }

        [Fact]
        public void TheScriptingObjectLooksUpAndEnumeratesTheDrivesAndNamesErrors()
        {
            var shell = new VsShell();
            Dm2PackageVerb.Load(shell);
            var automation = (ITcDriveManagerProj2)Dm2PackageVerb.Open(shell, ProjectFile).GetAutomationObject();

            var channel = automation.LookupDMTreeItem("drive 1 (ax8206)^Channel A");
            Assert.Equal(TcDMTreeItemType.TCDMTITDRIVEINVERTCHANNEL, channel.GetTcDMTreeItemType());
            Assert.Null(automation.LookupDMTreeItem("Drive 1 (AX8206)^Channel B"));
            var drives = automation.Cast<EnvDTE.ProjectItem>().Select(i => (ITcDMTreeItem)i.Object).ToList();
            Assert.Equal(TcDMTreeItemType.TCDMTITCOMBINEDAXISDRIVE, drives[0].GetTcDMTreeItemType());
            Assert.Equal(TcDMTreeItemType.TCDMTITUNKNOWN, drives[1].GetTcDMTreeItemType());
            Assert.Equal("TIID^Device 1 (EtherCAT)^Drive 1 (AX8206)", drives[0].GetPathName());
            Assert.Equal("No supported drives are found in the selected EtherCAT master in the TwinCAT project.", automation.GetErrorMessage(84));
        }

        [Fact]
        public void SearchDrivesTakesTheDrivesOfTheLinkedMasterAndReportsTheCompareStep()
        {
            var shell = new VsShell();
            string dir = Path.Combine(Path.GetTempPath(), "dm2search-" + Guid.NewGuid().ToString("N"));
            var project = Dm2SearchVerb.Open(ProjectFile, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "dm2", "project.tsproj"), dir, new Dm2Host(), Dm2PackageVerb.Load(shell));
            var automation = (ITcDriveManagerProj2)project.GetAutomationObject();

            // The run-time WPF stand-ins lack SystemParameters: the search stops at the first settings after it
            var stop = Assert.Throws<TypeLoadException>(() => project.SearchDrives(0));
            Assert.Contains("SystemParameters", stop.Message);
            Assert.Contains("PrjController.ShowFirstSettingsAfterScan", stop.StackTrace);
            Assert.Equal(new[] { "Drive 1 (AX8206)", "Drive 2 (AX8206)" }, project.DriveLogic.DMProj.DriveRefs.Select(d => d.Data.Name));
            string output = Assert.Single(shell.Panes).Value.Text.ToString();
            Assert.Contains("Message (SearchDrives): Drive 2 (AX8206) is New; ", output);
            Assert.Contains("Terminal is Deleted", output);
            Assert.DoesNotContain("Drive 1 (AX8206) is", output);
            Assert.Equal(85L, automation.SearchDrives(0));
        }

        [Fact]
        public void TheEditorFactoryMakesTheDocumentDataOfTheNodeAndWantsAnOpenFileRequest()
        {
            var shell = new VsShell();
            Dm2PackageVerb.Load(shell);
            var project = Dm2PackageVerb.Open(shell, ProjectFile);
            var channel = (InverterChannelNode)project.LookupDMTreeItem("Drive 1 (AX8206)^Channel A");
            var factory = (EditorFactory)shell.Editors[typeof(EditorFactory).GUID];

            Assert.Equal(VSConstants.E_INVALIDARG, factory.CreateEditorInstance(0, channel.Url, null, project, channel.ID, IntPtr.Zero, out _, out _, out _, out _, out _));
            Assert.Equal(VSConstants.S_OK, factory.CreateEditorInstance(VSConstants.CEF_OPENFILE, channel.Url, null, project, channel.ID, IntPtr.Zero, out _, out IntPtr docData, out _, out _, out _));
            var data = (DriveDocumentData)Marshal.GetObjectForIUnknown(docData);
            Assert.Same(project.DriveLogic, data.DrvLogic);
            Assert.Same(channel.Channel, data.IDrvTree);
            Assert.Same(((DriveFileNode)channel.Parent).Drive, data.DrvRef.Data);
        }

        [Fact]
        public void TheDriveEditorPaneHoldsTheDevicePagesForTheDriveAndTheChannelPagesForTheChannel()
        {
            var shell = new VsShell();
            Dm2PackageVerb.Load(shell);
            var project = Dm2PackageVerb.Open(shell, ProjectFile);
            var factory = (EditorFactory)shell.Editors[typeof(EditorFactory).GUID];
            foreach (var (path, pages) in new[] { ("Drive 1 (AX8206)", typeof(DeviceBaseViewModel)), ("Drive 1 (AX8206)^Channel A", typeof(InverterChnPageViewModel)) })
            {
                var node = (HierarchyNode)project.LookupDMTreeItem(path);
                factory.CreateEditorInstance(VSConstants.CEF_OPENFILE, node.Url, null, project, node.ID, IntPtr.Zero, out IntPtr view, out _, out _, out _, out _);
                var pane = (DriveEditorPane)Marshal.GetObjectForIUnknown(view);
                ((Microsoft.VisualStudio.Shell.Interop.IVsWindowPane)pane).SetSite(shell);
                var vm = pane.Content.GetType().GetProperty("DataContext").GetValue(pane.Content);
                Assert.IsType(pages, vm);
                ((DMBaseViewModel)vm).StopDrvStatusChecker();
                Assert.Null(pane.Window); // a WPF view: the shell hosts Content, there is no Forms window
            }
        }

        [Fact]
        public void UploadBringsAValueChangedOnTheDriveIntoTheEditorAndDownloadTakesAnEditedValueToTheDrive()
        {
            // The example in a process of its own: the shell's application and its UI thread are one a process.
            string dir = AppDomain.CurrentDomain.BaseDirectory, data = Path.Combine(dir, "data", "dm2"), output = Path.Combine(Path.GetTempPath(), "dm2edit-" + Guid.NewGuid().ToString("N"));
            var start = new System.Diagnostics.ProcessStartInfo(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName,
                string.Join(" ", new[] { Path.Combine(dir, "DriveManager.exe"), "dm2edit", Path.Combine(data, "plant.tsproj"), Path.Combine(data, "esi"), output }.Select(a => "\"" + a + "\""))
                + " Advanced drive:0x6075=2.5 upload 0x6075=3.25 download") { UseShellExecute = false, RedirectStandardOutput = true };
            using (var run = System.Diagnostics.Process.Start(start))
            {
                var lines = run.StandardOutput.ReadToEnd().Split('\n').Select(l => l.TrimEnd()).ToList();
                run.WaitForExit();

                Assert.Equal(0, run.ExitCode);
                Assert.Equal("  0x6075: page act 2.5 set 0, drive 00 00 20 40", lines[lines.FindIndex(l => l.StartsWith("upload 5122: status 0 flags 3, exec 0")) + 1]);
                Assert.Equal("  0x6075: page act 2.5 set 3.25, drive 00 00 50 40", lines[lines.FindIndex(l => l.StartsWith("download 5123: status 0 flags 3, exec 0")) + 1]);
            }
        }

        [Fact]
        public void TheOptionsPageSavesItsValuesAndThePackageTakesThemIntoTheDefaultsOfAProjectItOpens()
        {
            var shell = new VsShell();
            Dm2PackageVerb.Load(shell);
            var page = new DriveManagerOptionsPage { DefaultLoadMoveStyle = Privalix.TcDriveCommon.Unit.MoveStyle.Rotary, SilentSearchDrives = true, DefaultEtherCATMasterId = 3 };
            page.DefaultRotatoryFeedConstantValueUnit.FeedConstant = 180;
            page.DefaultRotatoryFeedConstantValueUnit.FeedConstantUnit = "Degree";
            var before = (CalreTra.TcDriveManagerLib.DriveLogic.DefaultLoadMoveStyle, CalreTra.TcDriveManagerLib.DriveLogic.DefaultRotatoryFeedConstantValueUnit, TcDriveManagerProjectNode.SilentSearchDrives, TcDriveManagerProjectNode.DefaultEtherCATMasterId);
            try
            {
                page.SaveSettingsToStorage();
                var loaded = new DriveManagerOptionsPage();
                loaded.LoadSettingsFromStorage();
                Assert.Equal(3, loaded.DefaultEtherCATMasterId);
                Assert.NotNull(Dm2PackageVerb.Open(shell, ProjectFile).DriveLogic);

                Assert.Equal(Privalix.TcDriveCommon.Unit.MoveStyle.Rotary, CalreTra.TcDriveManagerLib.DriveLogic.DefaultLoadMoveStyle);
                Assert.Equal("180 Degree", CalreTra.TcDriveManagerLib.DriveLogic.DefaultRotatoryFeedConstantValueUnit.ToString());
                Assert.True(TcDriveManagerProjectNode.SilentSearchDrives);
                Assert.Equal(3, TcDriveManagerProjectNode.DefaultEtherCATMasterId);
            }
            finally
            {
                // the options of this user and the defaults of the process as they were
                Microsoft.Win32.Registry.CurrentUser.DeleteSubKeyTree(@"Software\Privalix\TE5950\Options", false);
                (CalreTra.TcDriveManagerLib.DriveLogic.DefaultLoadMoveStyle, CalreTra.TcDriveManagerLib.DriveLogic.DefaultRotatoryFeedConstantValueUnit, TcDriveManagerProjectNode.SilentSearchDrives, TcDriveManagerProjectNode.DefaultEtherCATMasterId) = before;
            }
        }

        [Fact]
        public void ThePropertyPageShowsTheTwinCAT2ProjectOnlyWhenItsFileExists()
        {
            var shell = new VsShell();
            Dm2PackageVerb.Load(shell);
            var project = Dm2PackageVerb.Open(shell, ProjectFile);
            var page = new ProjPropertyPage();

            project.SetProjectProperty("Tc2ProjectPath", Path.Combine(project.ProjectFolder, "missing.tsm"));
            page.SetObjects(1, new object[] { project.NodeProperties });
            Assert.Equal(CalreTra.TcDriveManagerLib.TwinCATVersion.Unknown, page.TwinCATVersion);
            project.SetProjectProperty("Tc2ProjectPath", ProjectFile);
            page.SetObjects(1, new object[] { project.NodeProperties });
            Assert.Equal(CalreTra.TcDriveManagerLib.TwinCATVersion.V2x, page.TwinCATVersion);
            Assert.Equal(ProjectFile, page.TwinCATProjectFile);
        }

        [Fact]
        public void IconsArePlacedMergedAndReadBackAndVariantAssembliesResolve()
        {
            var small = IconHelper.setIconPosition(SystemIcons.Information, 50, 50, 50);
            Assert.Equal(0, small.ToBitmap().GetPixel(0, 0).A);
            Assert.NotEqual(0, small.ToBitmap().GetPixel(12, 12).A);
            var back = IconHelper.bytesToIcon(IconHelper.iconToBytes(IconHelper.mergeIcons(SystemIcons.Warning, small)));
            Assert.Equal(16, back.Width);

            string root = Path.Combine(Path.GetTempPath(), "dm2variants-" + Guid.NewGuid().ToString("N"));
            var name = new AssemblyName("DriveVariantTest") { Version = new Version(2, 1, 0, 7) };
            string folder = Path.Combine(root, "AssemblyVariants", name.Name, "V2.1.0.7");
            Directory.CreateDirectory(folder);
            AppDomain.CurrentDomain.DefineDynamicAssembly(name, AssemblyBuilderAccess.Save, folder).Save(name.Name + ".dll");
            AssemblyResolverBase.CreateInstance(root);
            Assert.Equal(Path.Combine(folder, name.Name + ".dll"), Assembly.Load(name.FullName).Location);
        }
    }
}
