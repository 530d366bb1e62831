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
            var channelData = drvRef.Data.Inverter.Channels[0];
            // The steps go to the logic of the drive that the pages use.
            TwinCATLogic tcLogic = logic.GetTwinCATLogic(drvRef.Data);
            var drive = new TcDM2ItemAutomationInterfaceHelper(logic, drvRef, drvRef.Data);
            var axis = new TcDM2ItemAutomationInterfaceHelper(logic, drvRef, channelData);
            foreach (string[] step in args.Skip(4).Select(a => a.Split(':')))
                Console.WriteLine(string.Join(":", step) + " -> " + AxisVerb.Step(drive, axis, tcLogic, step));
            var device = new DeviceBaseViewModel();
            device.Init(logic, drvRef.Data);
            Refresh(device);
            Print(device, "");
            var channel = new InverterChnPageViewModel();
            channel.Init(logic, channelData);
            Refresh(channel);
            Print(channel, "");
            device.StopDrvStatusChecker();
            channel.StopDrvStatusChecker();
            tcLogic.Dispose();
            return 0;
        }

        /// <summary>Shows every page once, as the editor does when the user opens it, so that each reads its values.</summary>
        private static void Refresh(object page)
        {
            try
            {
                (page as DMBaseViewModel)?.RefreshView().Wait();
            }
            catch (AggregateException e)
            {
                Console.WriteLine((page as DMBaseViewModel)?.Name + ": " + e.GetBaseException().GetType().Name + " " + e.GetBaseException().StackTrace?.Split('\n')[0].Trim());
            }
            foreach (object p in SubPages(page))
                Refresh(p);
        }

        /// <summary>A page and all the pages under it.</summary>
        public static System.Collections.Generic.IEnumerable<object> All(object page) => new[] { page }.Concat(SubPages(page).SelectMany(All));

        private static System.Collections.Generic.IEnumerable<object> SubPages(object page) =>
            new[] { "PageViewModels", "BasicSettingPageViewModels", "SubBasicSettingVMCol" }
                .SelectMany(list => (page.GetType().GetProperty(list)?.GetValue(page) as IEnumerable ?? new object[0]).Cast<object>());

        private static void Print(object page, string indent)
        {
            var vm = page as DMBaseViewModel;
            Console.WriteLine(indent + (vm?.Name ?? page.GetType().Name) + " (" + page.GetType().Name + ")" + (page.GetType().GetProperty("Visibility")?.GetValue(page)?.ToString() == "Collapsed" ? " hidden" : "")
                + (string.IsNullOrEmpty(vm?.PageInfo) ? "" : ": " + vm.PageInfo.Replace("\r", "").Replace("\n", "; ")));
            // The values a page shows: its summary, or the mains and the NC scaling of the power and scaling pages.
            foreach (string value in new[] { "Summary", "SelectedMotor", "Umain", "SelectedMainVoltage", "NCInfo", "MotorMaxSpeedForNc" })
                if (page.GetType().GetProperty(value)?.GetValue(page) is object shown && shown.ToString() != "")
                    Console.WriteLine(indent + "  " + value + " = " + (shown.GetType().GetProperty("Name")?.GetValue(shown) ?? shown).ToString().Replace("\r", "").Replace("\n", "; "));
            foreach (object p in SubPages(page))
                Print(p, indent + "  ");
        }
    }
}
