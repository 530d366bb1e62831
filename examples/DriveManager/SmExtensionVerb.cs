using System;
using System.Globalization;
using TCatSysManagerLib;
using TcDriveManagerSmExt;

namespace Examples.DriveManager
{
    /// <summary>
    /// Plays XAE for the tree-item extension of 011: opens the configuration, initialises the
    /// extension with the box (Init3, with the EtherCAT cache file as special file 201 when one is
    /// given), then asks it for each offered device (vendor:product:revision[:serial], hex) whether
    /// it may replace the box; an offered device written "=..." changes the box's type (ChangeTypeTo).
    /// </summary>
    public class SmExtensionVerb : IVerb
    {
        public string Name => "smext";
        public string Usage => "<config.xml> <box path> [cache=<Tc3 EtherCAT cache.xml>] [=]<vendor:product:revision[:serial]>...";

        public int Run(string[] args)
        {
            var sysMan = new TcSysManagerClass();
            sysMan.OpenConfiguration(args[0]);
            var extension = new TcSmExtension();
            int first = 2;
            if (args.Length > 2 && args[2].StartsWith("cache="))
            {
                sysMan.SetSpecialFolderOrFilePath(201, args[2].Substring(6));
                first = 3;
            }
            var box = sysMan.LookupTreeItem(args[1]);
            var item = XaeComObject.Create((m, a) => box.ProduceXml((bool)a[0]), "ITcSmTreeItem", "ITcSmExtensionOwner");
            var host = XaeComObject.Create((m, a) => sysMan.GetSpecialFolderOrFilePath((uint)a[0], a[1]), "ITcSysManager2", "ITcSysManager5", "ITcSysManagerFileFolder");
            typeof(TcSmExtension).GetMethod("Init3").Invoke(extension, new[] { item, host });
            for (int i = first; i < args.Length; i++)
            {
                var n = Array.ConvertAll(args[i].TrimStart('=').Split(':'), s => int.Parse(s, NumberStyles.HexNumber));
                int serial = n.Length > 3 ? n[3] : 0;
                if (args[i].StartsWith("="))
                    Console.WriteLine("change type to {0}: {1}", args[i].Substring(1), extension.ChangeTypeTo(n[0], n[1], n[2], serial));
                else
                    Console.WriteLine("{0}: {1}", args[i], extension.IsCompatibleWith(n[0], n[1], n[2], serial, false) == 0 ? "compatible" : "not compatible");
            }
            return 0;
        }
    }
}
