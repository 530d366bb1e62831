using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using CalreTra.TcDriveManagerUI.ViewModels;

namespace Examples.DriveManager
{
    /// <summary>
    /// Export of a drive's message list to a text file (009's DMDiagMessageColViewModel): the first drive of a
    /// project online on the stand-in drive, which logs the messages given (as `dm2diag` does); the page tree
    /// of its channel A, its diagnosis page "Error code and message" refreshed as when it is opened, then its
    /// export, the file dialog answering with `<out dir>/messages.txt`; prints the message box and the file.
    /// </summary>
    public class DiagExportVerb : IVerb
    {
        public string Name => "diag-export";
        public string Usage => "<project.tsproj> <ESI folder> <out dir> diag:<text id>:<channel>:<type>:<s>...";

        public int Run(string[] args)
        {
            WpfShells.EnsureApplication();
            using (var online = new Dm2Online(args[0], args[1], args[2]))
            {
                Dm2DiagVerb.Log(online, args.Skip(3));
                string file = Export(online, Path.Combine(Path.GetFullPath(args[2]), "messages.txt"));
                WpfShells.TakeShown().ForEach(Console.WriteLine);
                if (!File.Exists(file))
                    return 2;
                Console.Write(File.ReadAllText(file));
                return 0;
            }
        }

        /// <summary>The export of the channel's message list, as its page's export button runs it; returns the file.</summary>
        public static string Export(Dm2Online online, string file)
        {
            var channel = new InverterChnPageViewModel();
            channel.Init(online.Logic, online.DriveRef.Data.Inverter.Channels[0]);
            var page = PagesVerb.All(channel).OfType<DriveErrorCodeMessageViewModel>().First();
            // the user opens the page: each page above it shows the page under it
            for (DMBaseViewModel vm = page; vm.ParentVM != null; vm = vm.ParentVM)
                if (vm.ParentVM is DMBaseWithPagesViewModel parent)
                    parent.CurrentPageViewModel = vm;
            page.RefreshView().Wait();
            Console.WriteLine("{0}: {1}", page.Name, page.Summary);
            WpfShells.AnswerFileDialogs(file);
            // the button's command (ExportCommand) runs this method without awaiting it
            ((Task)typeof(DiagnosticBaseViewModel).GetMethod("Export", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .Invoke(page.SelectedDiagMesssageColVM, null)).Wait();
            channel.StopDrvStatusChecker();
            return file;
        }
    }
}
