using System;
using System.IO;
using System.Xml.Linq;
using CalreTra.TcDriveManagerLib;

namespace Examples.DriveManager
{
    /// <summary>
    /// Creates an NC axis in a TwinCAT project's NC task and links an NC axis to channel A of the
    /// project's first drive, then prints the axis definition that the link wrote into the tree.
    /// </summary>
    public class NcAxisVerb : IVerb
    {
        public string Name => "dm2ncaxis";
        public string Usage => "<project.tsproj> <new axis name> <axis path to link, e.g. \"TINC^NC-Task 1^Axes^Axis 1\">";

        public int Run(string[] args)
        {
            Catalogue.Use(true);
            string project = Path.GetFullPath(args[0]);
            var logic = new DriveLogic(new XaeSolution(), Path.GetDirectoryName(project), null);
            TcDMDrive drive = logic.GetDriveRefsFromTwinCATEtherCATMaster(project, logic.GetEtherCATMasters(project)[0], false)[0].Data;
            var nc = new NcCncMcConfig(logic.GetTcSysManager(project), null);
            Console.WriteLine("NC {0}, created {1}", nc.HasNC, nc.NewNcCncMcAxis(args[1], NcCncMcAxisType.NC, null)?.PathName);
            nc.LinkNcCncMcAxis(args[2], drive.TcLink.IoItemPathName, 0, EcProtocolType.CoE_DS402);
            var axis = XElement.Parse(logic.GetTcSysManager(project).LookupTreeItem(args[2]).ProduceXml());
            Console.WriteLine(axis.Element("NcAxisDef"));
            return axis.Element("NcAxisDef")?.Element("IoItem") != null ? 0 : 2;
        }
    }
}
