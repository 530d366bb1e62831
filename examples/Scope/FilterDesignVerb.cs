using System;
using System.Globalization;
using System.Linq;
using System.Numerics;
using TwinCAT.Measurement.FilterDesigner;

namespace Examples.Scope
{
    /// <summary>
    /// Designs a filter with a filter set of the Filter Designer, as its property grid does, and prints the
    /// biquads (G b0 b1 b2 a0 a1 a2), the polynomial and SOS sizes and the gain at the band edges.
    /// </summary>
    public class FilterDesignVerb : IVerb
    {
        public string Name => "filter-design";
        public string Usage => "<Butterworth|Chebyshev> <LowPass|HighPass|BandPass|BandStop> <order> <cut-off Hz> <sample rate Hz> [bandwidth Hz] [ripple dB] [FixedPoint32Bit|FloatingPoint64Bit]";

        public int Run(string[] args)
        {
            var set = Design(args);
            Console.WriteLine("{0} {1}, order {2}, cut-off {3} Hz, bandwidth {4} Hz, ripple {5} dB at {6} Hz, {7}",
                set.FilterName, set.FilterType, set.Order, set.CutOff, set.Bandwidth, set.PassBandRipple, set.SampleRate, set.Precision);
            double[] q = set.TotalBiquad_Float;
            for (int i = 0; i < q.Length / 6; i++)
                Console.WriteLine("biquad {0}: {1}", i + 1, string.Join(" ", new[] { q[i * 6], q[i * 6 + 1], q[i * 6 + 2], q[i * 6 + 3], 1, q[i * 6 + 4], q[i * 6 + 5] }.Select(v => v.ToString("R", CultureInfo.InvariantCulture))));
            Console.WriteLine("B: {0} coefficients, A: {1} coefficients, SOS: {2} values", set.NumCoeffB.Length, set.DenCoeffA.Length, set.CoeffSos.Length);
            var edges = set.FilterType == FilterType.BandPass || set.FilterType == FilterType.BandStop ? new[] { set.CutOff, set.CutOff + set.Bandwidth } : new[] { set.CutOff };
            foreach (double f in edges)
                Console.WriteLine("gain at {0} Hz: {1:F3} dB", f, GainDb(set, f));
            return 0;
        }

        /// <summary>A filter set with the design of the arguments, set through its properties.</summary>
        public static FilterDesignerFilterSet Design(string[] args)
        {
            var set = new FilterDesignerFilterSet();
            set.SampleRate = Number(args[4]);
            set.FilterName = (FilterName)Enum.Parse(typeof(FilterName), args[0]);
            set.FilterType = (FilterType)Enum.Parse(typeof(FilterType), args[1]);
            set.CutOff = Number(args[3]);
            if (args.Length > 5) set.Bandwidth = Number(args[5]);
            if (args.Length > 6) set.PassBandRipple = Number(args[6]);
            if (args.Length > 7) set.Precision = (EPrecision)Enum.Parse(typeof(EPrecision), args[7]);
            set.Order = int.Parse(args[2]);
            return set;
        }

        /// <summary>Gain in dB at f of the set's biquads (6 values a section: G b0 b1 b2 a1 a2, a0 = 1).</summary>
        public static double GainDb(FilterDesignerFilterSetCoeff set, double f)
        {
            double[] q = set.TotalBiquad_Float;
            Complex h = 1, zi = Complex.FromPolarCoordinates(1, -2 * Math.PI * f / set.SampleRate);
            for (int i = 0; i < q.Length / 6; i++)
                h *= q[i * 6] * (q[i * 6 + 1] + zi * (q[i * 6 + 2] + zi * q[i * 6 + 3])) / (1 + zi * (q[i * 6 + 4] + zi * q[i * 6 + 5]));
            return 20 * Math.Log10(h.Magnitude);
        }

        private static double Number(string s) => double.Parse(s, CultureInfo.InvariantCulture);
    }
}
