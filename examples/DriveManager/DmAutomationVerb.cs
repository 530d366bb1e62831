using System;
using System.Globalization;
using System.IO;
using System.Linq;
using TCatSysManagerLib;
using TwinCAT.DriveManager2.Automation;

namespace Examples.DriveManager
{
    /// <summary>
    /// Plays a script over the automation object of 012: hands it the XAE stand-in's system manager
    /// with the configuration, searches the drives (under the EtherCAT master of the index given),
    /// prints the drive tree with the item types, then runs each step "path|Method|arg|..." on the
    /// item that LookupDMTreeItem finds, calling the method by name as a script does ("@file" passes
    /// the file's text), and prints the returned code with its error text. "esi=<folder>|<out dir>"
    /// first builds XAE's EtherCAT cache of the folder's device descriptions in the out folder and has
    /// the system manager report it (its special file 201).
    /// </summary>
    public class DmAutomationVerb : IVerb
    {
        public string Name => "dmauto";
        public string Usage => "<config.xml> <EtherCAT master index> [esi=<ESI folder>|<out dir>] [\"<item path>|<method>|<arg>|...\"]...  (e.g. \"...|LoadMotor|AM8031-wDyz|10|mm|0.1|0\")";

        public int Run(string[] args)
        {
            Catalogue.Use(true);
            var sysMan = new TcSysManagerClass();
            sysMan.OpenConfiguration(args[0]);
            if (args.Length > 2 && args[2].StartsWith("esi="))
            {
                var host = new Dm2Host();
                host.UseDescriptions(args[2].Substring(4).Split('|')[0], args[2].Split('|')[1]);
                sysMan.SetSpecialFolderOrFilePath(201, host.EtherCATCache);
            }
            var dm = new TcDriveManagerStandalone();
            dm.SetSystemManager(sysMan);
            var project = dm.DriveManagerProject;
            long code = project.SearchDrives(int.Parse(args[1]));
            Console.WriteLine("SearchDrives: {0} {1}", code, project.GetErrorMessage(code));
            foreach (ITcDMTreeItem item in project)
                Print(item, "  ");
            foreach (var step in args.Skip(2).Where(a => !a.StartsWith("esi=")))
            {
                var parts = step.Split('|');
                var item = project.LookupDMTreeItem(parts[0]);
                if (item == null)
                {
                    Console.WriteLine("{0}: no such item", parts[0]);
                    continue;
                }
                var method = item.GetType().GetMethod(parts[1]);
                var p = method.GetParameters();
                parts = parts.Select(a => a.StartsWith("@") ? File.ReadAllText(a.Substring(1)) : a).ToArray();
                var values = p.Select((x, i) => i + 2 < parts.Length
                    ? Convert.ChangeType(parts[i + 2], x.ParameterType == typeof(object) ? typeof(double) : x.ParameterType, CultureInfo.InvariantCulture)
                    : x.DefaultValue).ToArray();
                code = (long)method.Invoke(item, values);
                Console.WriteLine("{0} {1}: {2} {3}", parts[1], parts[0], code, item.GetErrorMessage(code));
            }
            // A script host ends its process with the script, and with it the drive logic's ADS worker.
            Environment.Exit(0);
            return 0;
        }

        private static void Print(ITcDMTreeItem item, string indent)
        {
            Console.WriteLine("{0}{1} ({2})", indent, item.GetPathName(), item.GetTcDMTreeItemType());
            if (item is ITcDMTreeItem2 children)
                foreach (ITcDMTreeItem child in children)
                    Print(child, indent + "  ");
        }
    }
}
