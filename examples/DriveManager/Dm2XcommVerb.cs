using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;
using CalreTra.TcDriveManagerLib;

namespace Examples.DriveManager
{
    /// <summary>
    /// Cross communication and DC-link groups of a project's drives: the mains of the first drive
    /// (SetPowerSettings), the DC-link groups (UpdateDCLinks: each drive with infeed and the drives
    /// that follow it on EtherCAT), then the cross communication (SetEtherCATCrossCommunication);
    /// prints the groups, the start-up list of each box and the variable links in the tree.
    /// </summary>
    public class Dm2XcommVerb : IVerb
    {
        public string Name => "dm2xcomm";
        public string Usage => "<project.tsproj> <ESI folder> <out dir> [mains V] [mains type]";

        public int Run(string[] args)
        {
            Catalogue.Use(true);
            string tsproj = Path.GetFullPath(args[0]);
            var host = new Dm2Host();
            host.UseDescriptions(args[1], args[2]);
            DriveLogic logic = host.OpenProject(tsproj, Path.GetFullPath(args[2]));
            var supply = logic.DMProj.DriveRefs[0];
            if (args.Length > 4)
                Console.WriteLine("mains {0} V type {1}: {2}", args[3], args[4], new TcDM2ItemAutomationInterfaceHelper(logic, supply, supply.Data).SetPowerSettings(double.Parse(args[3]), int.Parse(args[4])));
            logic.UpdateDCLinks();
            foreach (var group in logic.DMProj.DCLinks)
                Console.WriteLine("DC-link group {0}: {1}", DMUtil.GetDriveRef(group).Data.Name,
                    string.Join(", ", (group.ContainerItems ?? new System.Collections.Generic.List<IDriveRefTypeContainer>()).Select(c => DMUtil.GetDriveRef(c).Data.Name)));
            logic.SetEtherCATCrossCommunication((DriveRefType)null);
            var sysman = logic.GetTcSysManager(tsproj);
            foreach (var drive in logic.DMProj.DriveRefs.Concat(logic.DMProj.DriveRefs.SelectMany(d => d.Items)).Distinct())
            {
                var item = XElement.Parse(sysman.LookupTreeItem(drive.Data.TcLink.IoItemPathName).ProduceXml());
                Console.WriteLine("{0} (physical address {1}), start-up list:", drive.Data.Name, drive.Data.TcLink.Info.PhysAddr);
                foreach (XElement cmd in item.XPathSelectElements("EtherCAT/Slave/Mailbox/CoE/InitCmds/InitCmd"))
                    Console.WriteLine("  {0:X4}:{1} {2} = {3}", int.Parse(cmd.Element("Index").Value), cmd.Element("SubIndex")?.Value, cmd.Element("Comment")?.Value, cmd.Element("Data")?.Value);
            }
            var links = XElement.Parse(((TCatSysManagerLib.TcSysManagerClass)host.GetTcPrjSysMan14Object(tsproj)).ProduceMappingInfo()).Elements("Link").ToList();
            foreach (XElement link in links)
                Console.WriteLine("link {0} <-> {1}", (string)link.Attribute("VarA"), (string)link.Attribute("VarB"));
            Dm2Host.CloseProject(logic);
            return logic.DMProj.DCLinks.Count > 0 && links.Count > 0 ? 0 : 2;
        }
    }
}
