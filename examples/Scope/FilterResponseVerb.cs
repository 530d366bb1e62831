using System;
using System.Globalization;
using System.IO;
using System.Linq;
using TwinCAT.Measurement.FilterDesigner;

namespace Examples.Scope
{
    /// <summary>
    /// The Bode data of a set of biquads: a coefficient set of the Filter Designer with the biquads of a file
    /// (one section a line: G b0 b1 b2 a1 a2), on a linear or logarithmic frequency axis.
    /// </summary>
    public class FilterResponseVerb : IVerb
    {
        public string Name => "filter-response";
        public string Usage => "<coefficients.txt> <sample rate Hz> <Linear|Logarithmic> <normalized|dB> <points>  (a section a line: G b0 b1 b2 a1 a2)";

        public int Run(string[] args)
        {
            var set = new FilterDesignerFilterSetCoeff();
            set.SampleRate = double.Parse(args[1], CultureInfo.InvariantCulture);
            set.XAxisScale = (EXAxisScale)Enum.Parse(typeof(EXAxisScale), args[2]);
            set.MagnitudeMode = (EMagnitudeMode)Enum.Parse(typeof(EMagnitudeMode), args[3]);
            set.SupportPoints = int.Parse(args[4]);
            set.TotalBiquad_Float = ReadCoefficients(args[0]);
            Console.WriteLine("frequency [Hz]; gain; phase [deg]");
            foreach (FilterDesignerResultValue v in set.Values)
                Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "{0:G6}; {1:G6}; {2:F2}", v.Frequency, v.Gain, v.Phase));
            return 0;
        }

        public static double[] ReadCoefficients(string path) =>
            File.ReadAllText(path).Split(new[] { ' ', '\t', '\r', '\n', ';' }, StringSplitOptions.RemoveEmptyEntries).Select(s => double.Parse(s, CultureInfo.InvariantCulture)).ToArray();
    }
}
