using System;
using System.IO;
using CalreTra.TcDriveManagerLib;
using Privalix.TcDriveManager2.ScopeAdapter;

namespace Examples.DriveManager
{
    /// <summary>
    /// Builds the scope view of the first drive channel's NC axis as the run motor page does: the
    /// adapter takes the chart wrapper, the axes and channels are read back and the configuration is
    /// saved to the given file (.tcscopex or .tcscope).
    /// </summary>
    public class ScopeViewVerb : IVerb
    {
        public string Name => "scopeview";
        public string Usage => "<project.tsproj> <out dir> <config file>";

        public int Run(string[] args)
        {
            Catalogue.Use(true);
            var logic = new Dm2Host().OpenProject(Path.GetFullPath(args[0]), Path.GetFullPath(args[1]));
            var channel = logic.DMProj.DriveRefs[0].Data.Inverter.Channels[0];
            var adapter = new ScopeViewAdapter();
            adapter.RefreshControlSettings(logic.GetTwinCATLogic(channel).GetNcScopeChartWrapper(channel));
            foreach (var axis in adapter.GetAxes())
            {
                Console.WriteLine(axis.Caption + (axis.IsEnabled ? "" : " (disabled)"));
                foreach (var c in axis.GetChannels())
                    Console.WriteLine(string.Format("  {0} {1}:{2} 0x{3:X}:0x{4:X} x{5}", c.Name, c.AmsNetId, c.TargetPort, c.IndexGroup, c.IndexOffset, c.ScaleFactor));
            }
            adapter.SaveConfig(Path.GetFullPath(args[2]));
            Console.WriteLine("saved " + args[2] + " (" + adapter.State + ")");
            return 0;
        }
    }
}
