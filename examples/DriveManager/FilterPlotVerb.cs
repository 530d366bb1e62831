using System;
using System.Globalization;
using System.Linq;
using CalreTra.TcDriveManagerLib;
using CalreTra.TcDriveManagerUI.ViewModels;

namespace Examples.DriveManager
{
    /// <summary>
    /// Gain (dB) and phase (degrees) of a torque command value filter over frequency, through the
    /// formulas of 009's controller filter page (ControllerFilterViewModel), at the page's cycle time 1 us.
    /// </summary>
    public class FilterPlotVerb : IVerb
    {
        public string Name => "filter-plot";
        public string Usage => "<filter type> <low pass Hz> <low pass damping> <high pass Hz> <high pass damping> <f Hz>...";

        public int Run(string[] args)
        {
            var inv = CultureInfo.InvariantCulture;
            var filter = new ControllerFilter
            {
                FilterType = (ControllerFilterType)Enum.Parse(typeof(ControllerFilterType), args[0]),
                LowPassFrequency = double.Parse(args[1], inv), LowPassDamping = double.Parse(args[2], inv),
                HighPassFrequency = double.Parse(args[3], inv), HighPassDamping = double.Parse(args[4], inv),
            };
            var coefficients = filter.GetIRRFilter2OrderCoefficientsSet(0.000001, 1073741824);
            var page = new ControllerFilterViewModel();
            Console.WriteLine("{0}: {1}", page.Name, filter.FilterType);
            foreach (double f in args.Skip(5).Select(a => double.Parse(a, inv)))
                Console.WriteLine(string.Format(inv, "{0} Hz: {1:0.###} dB, {2:0.###} deg", f,
                    page.GetFinalGainIndb(f, 0.000001, coefficients), page.GetFinalPhaseInDegree(f, 0.000001, coefficients)));
            return 0;
        }
    }
}
