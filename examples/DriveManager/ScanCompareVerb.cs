using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CalreTra.TcDriveManagerLib;
using CalreTra.TcDriveManagerUI.ViewModels;

namespace Examples.DriveManager
{
    /// <summary>
    /// Compares the drives scanned under the first EtherCAT master of a TwinCAT project with the drives
    /// of the drive manager project (here the drives scanned from a second project), as the project
    /// controller (007) does through 009's ScanDeviceDrivesCompareViewModel: prints the difference report
    /// and the merged drive references.
    /// </summary>
    public class ScanCompareVerb : IVerb
    {
        public string Name => "scan-compare";
        public string Usage => "<scanned.tsproj> <project drives.tsproj>";

        public int Run(string[] args)
        {
            Catalogue.Use(true);
            var logic = new DriveLogic(new XaeSolution(), Path.GetTempPath(), null) { MbxGatewaySettings = MailboxFile.Settings() };
            List<DriveRefType> Scan(string path) => logic.GetDriveRefsFromTwinCATEtherCATMaster(path, logic.GetEtherCATMasters(path)[0], false);
            var compare = new ScanDeviceDrivesCompareViewModel(Path.GetTempPath(), Scan(args[0]), Scan(args[1]));
            Console.WriteLine("difference: " + compare.HasDifference);
            Console.Write(ScanDeviceDrivesCompareViewModel.GetDifferenceReport(compare.CompareItemVMs));
            foreach (DriveRefType drive in compare.GetMergedDriveRefs())
                Console.WriteLine("merged {0}: {1}", drive.Id, drive.Data?.Name);
            return compare.HasDifference ? 1 : 0;
        }
    }
}
