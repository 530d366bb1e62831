using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using CalreTra.TcDriveManagerLib;

namespace Examples.DriveManager
{
    /// <summary>
    /// Makes a drive manager project from the drives of a TwinCAT 3 project's EtherCAT master, saves
    /// a .tcdmdrv file per drive, loads each back, saves a loaded drive as a copy and zips the project.
    /// </summary>
    public class ProjectVerb : IVerb
    {
        public string Name => "project";
        public string Usage => "<project.tsproj> <out dir> <archive.zip>";

        public int Run(string[] args)
        {
            Catalogue.Use(true);
            string tsproj = Path.GetFullPath(args[0]), dir = Path.GetFullPath(args[1]);
            var host = new Dm2Host();
            var logic = host.OpenProject(tsproj, dir);
            logic.SaveProject(false);
            foreach (var drvRef in logic.DMProj.DriveRefs)
            {
                TcDMDrive loaded = logic.LoadTcDMDrive(drvRef.FileName);
                Console.WriteLine(Path.GetFileName(drvRef.FileName) + ": " + loaded.Name + ", " + loaded.OrderCode + ", "
                    + loaded.ProductRevision + ", channels " + (loaded.Inverter?.Channels?.Count ?? 0) + ", " + loaded.TcLink?.IoItemPathName);
            }
            string copy = Path.Combine(dir, "copy.tcdmdrv");
            logic.SaveTcDMDrive(logic.LoadTcDMDrive(logic.DMProj.DriveRefs[0].FileName), copy, false);
            Console.WriteLine("copy: " + logic.LoadTcDMDrive(copy).Name);
            File.Delete(args[2]);
            using (var archive = ZipFile.Open(args[2], ZipArchiveMode.Create))
                logic.SaveProjectToArchive(dir, archive);
            using (var archive = ZipFile.OpenRead(args[2]))
                Console.WriteLine("archive: " + string.Join(", ", archive.Entries.Select(e => e.FullName + " " + e.Length)));
            return 0;
        }
    }
}
