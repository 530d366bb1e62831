using System;
using System.Globalization;
using TwinCAT.Scope2.Charting.ChartingBase;

namespace Examples.Scope
{
    /// <summary>
    /// Scales a data range to a nice axis range, linearly with a number of divisions and a
    /// precision, logarithmically in decades, or synchronized to a partner axis so both show one
    /// unit with the same number of pixels.
    /// </summary>
    public class AutoscaleVerb : IVerb
    {
        public string Name => "autoscale";
        public string Usage => "<min> <max> linear <divisions> <precision> | log <decades> | sync <pixels> <partner min> <partner max> <partner pixels>";

        public int Run(string[] args)
        {
            var range = new ValueRange(D(args[0]), D(args[1]));
            ValueRange result;
            int divisions = 0;
            switch (args[2])
            {
                case "linear":
                    divisions = int.Parse(args[3]);
                    result = ScaleAutomat.Scale(range, divisions, int.Parse(args[4]), 1f);
                    break;
                case "log":
                    divisions = int.Parse(args[3]);
                    result = ScaleAutomat.ScaleLogarithmic(range, ref divisions);
                    break;
                case "sync":
                    result = ScaleAutomat.ScaleXYSynchronized(range, int.Parse(args[3]), new ValueRange(D(args[4]), D(args[5])), int.Parse(args[6]), 1.0);
                    break;
                default:
                    Console.Error.WriteLine("unknown mode " + args[2]);
                    return 1;
            }
            Console.WriteLine(result.Min.ExplicitDouble.ToString(CultureInfo.InvariantCulture) + " .. " + result.Max.ExplicitDouble.ToString(CultureInfo.InvariantCulture)
                + (divisions > 0 ? ", " + divisions + " divisions" : ""));
            return 0;
        }

        private static double D(string text)
        {
            return double.Parse(text, CultureInfo.InvariantCulture);
        }
    }
}
