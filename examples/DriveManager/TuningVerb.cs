using System;
using System.Globalization;
using System.IO;
using System.Linq;
using CalreTra.TcDriveManagerLib;

namespace Examples.DriveManager
{
    /// <summary>
    /// Advanced tuning from a measured bode plot of the speed per torque (a CSV file of frequency;
    /// gain in dB; phase in degrees, at equal frequency steps): the mechanic structure identified,
    /// total inertia, resonances and the suggested speed controller gains.
    /// </summary>
    public class TuningVerb : IVerb
    {
        public string Name => "tuning";
        public string Usage => "<bode.csv> <motor inertia kgm2> [current Kp V/A] [current Tn s] [inductance H] [resistance Ohm]";

        public int Run(string[] args)
        {
            // Empty lines and lines starting with "#" are skipped. Each remaining line needs three
            // ";"-separated numbers with "." as the decimal point, whatever the machine's culture.
            var points = File.ReadAllLines(args[0]).Where(l => l.Length > 0 && !l.StartsWith("#"))
                .Select(l => l.Split(';').Select(v => double.Parse(v, CultureInfo.InvariantCulture)).ToArray())
                .Select(v => new BodePlotFrequencyResponse(v[0], v[1], v[2])).ToArray();
            // The step is taken from the first two points only, so the file needs at least two
            // points at equal steps. For example, 1.0 Hz and 1.5 Hz give a step of 0.5 Hz.
            var bode = new DMAdvancedTuningBodePlotModel(points[1].Frequency - points[0].Frequency, points.Length) { FrequencyReponse = points };
            // Argument i is parsed with the invariant culture, or the fallback is used when it is
            // not given.
            double Arg(int i, double fallback) => args.Length > i ? double.Parse(args[i], CultureInfo.InvariantCulture) : fallback;
            // Missing optional arguments fall back to Kp 20 V/A, Tn 0.001 s, 0.01 H and 5 Ohm. A
            // missing inertia becomes 0.
            var input = new DMAdvancedTuningInputModel
            {
                MotorInertiaMass = Arg(1, 0), KpI = Arg(2, 20), TnI = Arg(3, 0.001), MotorInductance = Arg(4, 0.01), MotorResistance = Arg(5, 5),
            };
            DMAdvancedTuningOutputModel output = DMAdvancedTuning.CalcCSharp(input, bode);
            Console.WriteLine("structure: " + output.IdentifiedStructure);
            Console.WriteLine("total inertia: " + output.TotalInertiaMass.ToString("G4", CultureInfo.InvariantCulture) + " kgm2");
            Console.WriteLine("resonances: " + string.Join(", ", new[] { output.Resonances.Antiresonance1, output.Resonances.Resonance1, output.Resonances.Antiresonance2, output.Resonances.Resonance2 }
                .Select(f => f.ToString("F1", CultureInfo.InvariantCulture))) + " Hz (anti-resonance, resonance, twice)");
            // Tn comes in seconds and is printed in milliseconds, so 0.0025 s shows as 2.5 ms.
            Console.WriteLine("speed controller: Kp " + output.SuggestedKp.ToString("G4", CultureInfo.InvariantCulture) + " Nm/(rad/s), Tn "
                + (output.SuggestedTn * 1000).ToString("G4", CultureInfo.InvariantCulture) + " ms, position Kv " + output.SuggestedKv.ToString("G4", CultureInfo.InvariantCulture) + " 1/s");
            return 0;
        }
    }
}
