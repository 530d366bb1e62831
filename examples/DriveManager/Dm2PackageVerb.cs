using System;
using System.ComponentModel.Design;
using System.Runtime.InteropServices;
using CalreTra.TcDriveManager;
using Microsoft.VisualStudio.Project;
using Microsoft.VisualStudio.Shell.Interop;

namespace Examples.DriveManager
{
    /// <summary>
    /// Loads the drive manager package as Visual Studio does: the shell sites the package (which makes the shell the
    /// package framework's global provider, logged in the activity log, and initializes the package), then the
    /// solution opens and, with a project file, the registered project factory opens it. Prints what was registered.
    /// </summary>
    public class Dm2PackageVerb : IVerb
    {
        public string Name => "dm2package";
        public string Usage => "[project.tcdmproj]";

        /// <summary>The drive manager's command set (of its command table).</summary>
        public static readonly Guid CommandSet = new Guid("23ccca6f-6db7-47e8-b714-3eb5cb1eafd2");

        public int Run(string[] args)
        {
            var shell = new VsShell();
            var package = Load(shell);
            foreach (var type in shell.ProjectTypes) Console.WriteLine("project factory " + type.Key + " " + type.Value.GetType().Name);
            foreach (var editor in shell.Editors) Console.WriteLine("editor factory " + editor.Key + " " + editor.Value.GetType().Name);
            foreach (var pane in shell.Panes) Console.WriteLine("output pane " + pane.Key + " " + pane.Value.Name);
            var commands = (IMenuCommandService)((IServiceProvider)package).GetService(typeof(IMenuCommandService));
            foreach (int id in new[] { 256, 257, 5376 })
                Console.WriteLine("command " + id + " " + commands.FindCommand(new CommandID(CommandSet, id))?.GetType().Name);
            Console.WriteLine("solution event sinks " + shell.SolutionSinks.Count);
            foreach (string entry in shell.Log) Console.WriteLine("activity log " + entry);
            package.LoadSolutionCompleted += (s, e) => Console.WriteLine("solution loaded");
            shell.OpenSolution();
            if (args.Length > 0)
            {
                var project = Open(shell, args[0]);
                Console.WriteLine("project " + project.Caption + " sited " + (project.Site == shell));
                for (HierarchyNode node = project.FirstChild; node != null; node = node.NextSibling) Console.WriteLine("  " + node.Caption);
            }
            return 0;
        }

        /// <summary>The package sited on the shell (and so initialized).</summary>
        public static TcDriveManagerPackage Load(VsShell shell)
        {
            var package = new TcDriveManagerPackage();
            Marshal.ThrowExceptionForHR(((IVsPackage)package).SetSite(shell));
            return package;
        }

        /// <summary>The project opened by the project factory that the package registered.</summary>
        public static TcDriveManagerProjectNode Open(VsShell shell, string file)
        {
            Guid iid = typeof(IVsHierarchy).GUID;
            Marshal.ThrowExceptionForHR(shell.ProjectTypes[typeof(TcDriveManagerProjectFactory).GUID].CreateProject(file, null, null, 0, ref iid, out IntPtr unknown, out _));
            return (TcDriveManagerProjectNode)Marshal.GetObjectForIUnknown(unknown);
        }
    }
}
