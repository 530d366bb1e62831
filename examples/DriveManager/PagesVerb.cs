using System;
using System.Collections;
using System.Linq;
using CalreTra.TcDriveManagerLib;
using CalreTra.TcDriveManagerUI.ViewModels;

namespace Examples.DriveManager
{
    /// <summary>
    /// The page trees that the drive editor shows for a drive and for its first inverter channel
    /// (009's DeviceBaseViewModel and InverterChnPageViewModel) over a drive of a project taken
    /// offline, after the axis steps of the axis verb; prints each page and the parameters it shows.
    /// </summary>
    public class PagesVerb : IVerb
    {
        public string Name => "pages";
        public string Usage => "<project.tsproj> <ESI folder> <out dir> <drive index> [axis step...]";

        public int Run(string[] args)
        {
            Catalogue.Use(true);
            RegistryVerb.EnsureSeeded();
            var host = new Dm2Host();
            host.UseDescriptions(args[1], args[2]);
            var logic = host.OpenProject(System.IO.Path.GetFullPath(args[0]), System.IO.Path.GetFullPath(args[2]));
            var drvRef = logic.DMProj.DriveRefs[int.Parse(args[3])];
            var device = new DeviceBaseViewModel();
            device.Init(logic, drvRef.Data);
            Print(device, "");
            var channel = new InverterChnPageViewModel();
            channel.Init(logic, drvRef.Data.Inverter.Channels[0]);
            Print(channel, "");
            return 0;
        }

        private static void Print(object page, string indent)
        {
            var vm = page as DMBaseViewModel;
            Console.WriteLine(indent + (vm?.Name ?? page.GetType().Name) + " (" + page.GetType().Name + ")" + (page.GetType().GetProperty("Visibility")?.GetValue(page)?.ToString() == "Collapsed" ? " hidden" : ""));
            foreach (string list in new[] { "PageViewModels", "BasicSettingPageViewModels", "SubBasicSettingVMCol" })
                if (page.GetType().GetProperty(list)?.GetValue(page) is IEnumerable sub)
                    foreach (object p in sub)
                        Print(p, indent + "  ");
        }
    }
}
