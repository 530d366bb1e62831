using System;
using System.IO;
using CalreTra.TcDriveManagerLib;
using EtherCATMailboxGateway;

namespace Examples.DriveManager
{
    /// <summary>
    /// Scans a TwinCAT project (the XAE stand-in's configuration, .tsproj) or an ENI file (.xml, read
    /// with the mailbox gateway stand-in seeded from a mailbox file) for the drive manager's drives:
    /// prints the EtherCAT masters and the drive references found under each.
    /// </summary>
    public class ScanVerb : IVerb
    {
        public string Name => "dm2scan";
        public string Usage => "<project.tsproj | eni.xml mailbox.txt>";

        public int Run(string[] args)
        {
            var settings = MailboxFile.Settings();
            settings.ESIFilesFolder = Path.GetDirectoryName(Path.GetFullPath(args[0]));
            using (GatewayDevice device = args.Length > 1 ? MailboxFile.Start(args[1], settings) : null)
            {
                Catalogue.Use(true);
                var logic = new DriveLogic(new XaeSolution(), Path.GetTempPath(), null) { MbxGatewaySettings = settings };
                var masters = logic.GetEtherCATMasters(args[0]);
                foreach (TcSmTreeItem master in masters)
                {
                    Console.WriteLine("master " + master.PathName);
                    foreach (DriveRefType drive in logic.GetDriveRefsFromTwinCATEtherCATMaster(args[0], master, false))
                        Console.WriteLine("  drive {0}: {1} ({2}), {3}", drive.Id, drive.Data.Name, drive.Data.ProductRevision, drive.Data.TcLink?.IoItemPathName);
                }
                return masters.Count > 0 ? 0 : 2;
            }
        }
    }
}
