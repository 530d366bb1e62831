using System;
using System.IO;
using System.Linq;
using CalreTra.TcDriveManagerLib;

namespace Examples.DriveManager
{
    /// <summary>
    /// Prints the scope channel sets that the drive manager offers for each channel of a project's
    /// drives: the drive's process data and the linked NC axis, with their axes, scales and channels.
    /// </summary>
    public class ScopeVerb : IVerb
    {
        public string Name => "scope";
        public string Usage => "<project.tsproj> <out dir> [ESI folder]";

        public int Run(string[] args)
        {
            Catalogue.Use(true);
            string tsproj = Path.GetFullPath(args[0]);
            var host = new Dm2Host();
            // Descriptions are loaded only when the optional ESI folder is given.
            if (args.Length > 2)
                host.UseDescriptions(args[2], args[1]);
            var logic = host.OpenProject(tsproj, Path.GetFullPath(args[1]));
            foreach (var drvRef in logic.DMProj.DriveRefs)
            {
                foreach (var channel in drvRef.Data.Inverter.Channels)
                {
                    TwinCATLogic tcLogic = logic.GetTwinCATLogic(channel);
                    // The drive chart is awaited synchronously through Result; the NC chart is
                    // returned directly. Either may be null, and Print skips a null chart.
                    Print(drvRef.Data.Name, tcLogic.GetDriveScopeChartWrapper(channel).Result);
                    Print(drvRef.Data.Name, tcLogic.GetNcScopeChartWrapper(channel));
                }
            }
            // The project is closed only after every channel of every drive has been printed.
            Dm2Host.CloseProject(logic);
            return 0;
        }

        private static void Print(string drive, DMScopeChartWrapper chart)
        {
            if (chart == null)
                return;
            Console.WriteLine(drive + " channel " + chart.ChannelNr + ": " + chart.Name);
            foreach (var axis in chart.Axes)
                Console.WriteLine("  " + axis.Caption + ": scales " + string.Join(", ", axis.AvailableScales.Select(s => s.Caption + " " + s.ScaleFactor + " " + s.UnitNumerator + "/" + s.UnitDenominator))
                    + "; channels " + string.Join(", ", axis.Channels.Select(c => c.Name + " " + (c.Entry == null ? string.Format("{0}:{1}:0x{2:X}:0x{3:X}", c.AmsNetId, c.TargetPort, c.IndexGroup, c.IndexOffset)
                        : string.Format("'{0}' #x{1:X4}:{2} IG 0x{3:X} IO 0x{4:X} {5} {6} bytes", c.SymbolName, CalreTra.TcBaseData.Extra.ParseHexDecStringToInt(c.Entry.Index.Value), c.Entry.SubIndex, c.IndexGroup, c.IndexOffset, c.DataType, c.VariableSize)))));
        }
    }
}
