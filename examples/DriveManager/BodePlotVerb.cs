using System;
using System.Globalization;
using System.IO;
using System.Linq;
using CalreTra.TcDriveManagerLib;
using Privalix.TcDriveManager2.ScopeAdapter;

namespace Examples.DriveManager
{
    /// <summary>
    /// Hands a measured loop response to the autotuning Bode plot as the tuning page does, marks its
    /// crossover, prints bandwidth, gain and phase margins and exports the plot.
    /// </summary>
    public class BodePlotVerb : IVerb
    {
        public string Name => "bodeplot";
        public string Usage => "<response.csv (frequency;closed-loop gain dB;phase;open-loop gain dB;phase)> <out.xml>";

        public int Run(string[] args)
        {
            var response = new DMAutotuningBodePlotFrequencyResponseWrapper();
            foreach (var v in File.ReadAllLines(args[0]).Where(l => !l.StartsWith("#")).Select(l => l.Split(';').Select(x => double.Parse(x, CultureInfo.InvariantCulture)).ToArray()))
                response.SetBodePlotFrequencyResponse(v[0], v[1], v[2], v[3], v[4], 0, 0);
            var plot = new AutotuningBodePlotAdapter();
            plot.SetBodeRecordSet(response, Path.GetFileNameWithoutExtension(args[0]));
            var c = plot.DetectCharacteristics(0);
            Console.WriteLine("sets: {0}, points: {1}", plot.GetBodeSetCount(), plot.GetAutotuningBodePlotFrequencyResponseWrapper().FrequencyResponse.Count);
            Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "bandwidth: {0:0.0} Hz", c.Bandwidth));
            Console.WriteLine(c.GainMargin == null ? "gain margin: none" : string.Format(CultureInfo.InvariantCulture, "gain margin: {0:0.00} dB (phase {1:0.00} deg)", c.GainMargin.Item1, c.GainMargin.Item2));
            Console.WriteLine(c.PhaseMargin == null ? "phase margin: none" : string.Format(CultureInfo.InvariantCulture, "phase margin: {0:0.00} deg (gain {1:0.00} dB)", c.PhaseMargin.Item1, c.PhaseMargin.Item2));
            if (c.Bandwidth != null)
                plot.AddMarker(c.Bandwidth.Value, "Bandwidth");
            plot.Export(args[1]);
            Console.WriteLine("exported " + args[1]);
            return 0;
        }
    }
}
