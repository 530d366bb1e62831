using System;
using System.IO;
using CalreTra.TcDriveManager;

namespace Examples.DriveManager
{
    /// <summary>
    /// The project property page of a drive manager project that the package's project factory opened, as
    /// Visual Studio shows it: it binds the project, which names the TwinCAT 2 project file (Tc2ProjectPath) when
    /// one is given, and shows the file and the TwinCAT version.
    /// </summary>
    public class Dm2PropertiesVerb : IVerb
    {
        public string Name => "dm2props";
        public string Usage => "<project.tcdmproj> [TwinCAT 2 project file]";

        public int Run(string[] args)
        {
            var shell = new VsShell();
            Dm2PackageVerb.Load(shell);
            var project = Dm2PackageVerb.Open(shell, args[0]);
            if (args.Length > 1) project.SetProjectProperty("Tc2ProjectPath", Path.GetFullPath(args[1]));
            var page = new ProjPropertyPage();
            page.SetObjects(1, new object[] { project.NodeProperties });
            Console.WriteLine("property page " + page.Name + ": " + page.TwinCATVersion + " " + page.TwinCATProjectFile);
            return 0;
        }
    }
}
