using System;
using System.Globalization;
using System.IO;
using System.Linq;
using TwinCAT.Measurement.FilterDesigner;

namespace Examples.Scope
{
    /// <summary>
    /// Cascades filter sets in a result set of the Filter Designer: each argument is a file of biquads
    /// (G b0 b1 b2 a1 a2 a line, at the sample rate given first) or a design "name,type,order,cut-off,sample
    /// rate[,bandwidth[,ripple]]". Prints each member's coefficients in 32-bit fixed point and back, then the
    /// cascade's gain at the frequencies asked.
    /// </summary>
    public class FilterCascadeVerb : IVerb
    {
        public string Name => "filter-cascade";
        public string Usage => "<sample rate Hz> <frequencies Hz, comma separated> <coefficients.txt | Butterworth,LowPass,4,100,1000>...";

        public int Run(string[] args)
        {
            var result = new FilterDesignerFilterSetResult();
            foreach (string member in args.Skip(2))
            {
                FilterDesignerFilterSetCoeff set;
                if (File.Exists(member))
                    set = new FilterDesignerFilterSetCoeff { SampleRate = double.Parse(args[0], CultureInfo.InvariantCulture), TotalBiquad_Float = FilterResponseVerb.ReadCoefficients(member) };
                else
                    set = FilterDesignVerb.Design(member.Split(','));
                set.XAxisScale = EXAxisScale.Linear;
                set.SupportPoints = 1000;
                int[] fixedPoint = FixedPoint.FloatToFixed(set.TotalBiquad_Float);
                Console.WriteLine(member + ": " + FixedPoint.DoulbeArrToBiquadListIIR(set.TotalBiquad_Float).Count + " biquads");
                Console.WriteLine("  fixed point: " + string.Join(" ", fixedPoint));
                Console.WriteLine("  back:        " + string.Join(" ", FixedPoint.FixedToFloat(fixedPoint).Select(v => v.ToString("G9", CultureInfo.InvariantCulture))));
                result.AddMember(set);
            }
            Console.WriteLine("cascade of " + result.SubMemberList.Count + " sets, " + result.Values.Count + " points below the lowest Nyquist frequency");
            foreach (string f in args[1].Split(','))
            {
                double frequency = double.Parse(f, CultureInfo.InvariantCulture);
                FilterDesignerResultValue v = result.Values.OrderBy(p => Math.Abs(p.Frequency - frequency)).First();
                Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "{0:F1} Hz: gain {1:F4} ({2:F2} dB), phase {3:F1} deg", v.Frequency, v.Gain, 20 * Math.Log10(v.Gain), v.Phase));
            }
            return 0;
        }
    }
}
