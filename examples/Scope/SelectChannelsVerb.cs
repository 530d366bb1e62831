using System;
using System.Collections.Generic;
using System.Linq;
using TwinCAT.Measurement.Scope.Control;

namespace Examples.Scope
{
    /// <summary>
    /// The channel selection dialog (<see cref="SelectChannelsDialog"/>): its
    /// view model over a data file (analytics files or a CSV file) with the channels chosen before
    /// ticked; the verb plays the user: a container (or channel) clicked, then OK or Cancel. Prints
    /// the tree before and after and the channels the dialog returns.
    /// </summary>
    public class SelectChannelsVerb : IVerb
    {
        public string Name => "selectchannels";
        public string Usage => "<.tas file | analytics folder | .csv> <click:name | all> <ok|cancel> [chosen channel]...  (channel selection dialog)";

        public int Run(string[] args)
        {
            var vm = new SelectChannelsDialog_VM(args[0], args.Skip(3).ToList());
            vm.FinishView += (s, e) => Console.WriteLine("dialog ends: " + vm.ControlResult);
            Console.WriteLine("{0}: {1}", vm.PathType, vm.FilePath);
            Print(vm.Channels, "");
            if (args[1] == "all")
                vm.SelectAll();
            else
                Find(vm.Channels, args[1].Substring("click:".Length)).ClickCommand.Execute(null);
            Print(vm.Channels, "");
            (args[2] == "ok" ? vm.OkCommand : vm.CancelCommand).Execute(null);
            List<string> chosen = vm.ControlResult == System.Windows.Forms.DialogResult.OK ? vm.GetSelectedChannels() : args.Skip(3).ToList();
            Console.WriteLine("chosen: " + string.Join(", ", chosen));
            return 0;
        }

        private static void Print(IEnumerable<Channels_VM> channels, string indent)
        {
            foreach (var channel in channels)
            {
                Console.WriteLine("{0}[{1}] {2}", indent, channel.IsSelected == null ? "-" : channel.IsSelected.Value ? "x" : " ", channel.ShortName);
                Print(channel.SubSymbols, indent + "  ");
            }
        }

        private static Channels_VM Find(IEnumerable<Channels_VM> channels, string name) =>
            channels.FirstOrDefault(c => c.SymbolName == name || c.ShortName == name) ?? channels.Select(c => Find(c.SubSymbols, name)).FirstOrDefault(c => c != null);
    }
}
