using System;
using System.Globalization;
using System.Linq;
using Privalix.TcDriveCommon.LinAlg;
using CalreTra.TcDriveBase.Helper;
using CalreTra.TcDriveBase.Util;

namespace Examples.DriveManager
{
    /// <summary>
    /// Fits the two-term Foster thermal model of a brake resistor to its overload curve (the
    /// overload factor over the duty cycle of a base time), from the catalogue or given as
    /// duty:factor pairs, and evaluates it: the model's overload factor 1/f(t) beside the curve,
    /// and with a catalogue resistor its peak power at a DC link voltage.
    /// </summary>
    public class FosterVerb : IVerb
    {
        public string Name => "foster";
        public string Usage => "<brake resistor order code | duty:factor,duty:factor,...> [base time s] [DC link voltage V]";

        public int Run(string[] args)
        {
            Catalogue.Use(true);
            double baseTime = args.Length > 1 ? double.Parse(args[1], CultureInfo.InvariantCulture) : 120;
            CharacteristicCurve curve;
            BrakeResistanceFosterModel model;
            var resistor = args[0].Contains(':') ? null : BrakeResistancePoolExtra.Instance.LookupFromOrderCode(args[0]);
            if (resistor != null)
            {
                curve = resistor.OverloadFactors;
                model = resistor.FosterModel;
                baseTime = resistor.OverloadBaseTime?.ValueInSI ?? baseTime;
            }
            else if (!args[0].Contains(':'))
            {
                Console.WriteLine("no brake resistor {0} in the catalogue", args[0]);
                return 2;
            }
            else
            {
                var pairs = args[0].Split(',').Select(p => p.Split(':').Select(v => double.Parse(v, CultureInfo.InvariantCulture)).ToArray()).ToArray();
                curve = new CharacteristicCurve((Vector)pairs.Select(p => p[0]).ToArray(), (Vector)pairs.Select(p => p[1]).ToArray());
                model = BrakeResistanceFosterModel.CreateFosterModel(curve, baseTime);
            }
            if (model == null)
            {
                Console.WriteLine("no model fits");
                return 2;
            }
            Console.WriteLine("K = {0}, T1 = {1} s, T2 = {2} s, squared error {3}", Fmt(model.K), Fmt(model.T1), Fmt(model.T2), Fmt(model.QuadraticError));
            for (int i = 0; i < curve.x.Length; i++)
            {
                double t = curve.x[i] * baseTime;
                Console.WriteLine("duty {0} (t = {1} s): curve {2}, model {3}", Fmt(curve.x[i]), Fmt(t), Fmt(curve.y[i]), Fmt(1 / model.Eval(t)));
            }
            if (resistor != null && args.Length > 2)
            {
                double dcLink = double.Parse(args[2], CultureInfo.InvariantCulture);
                foreach (var duty in curve.x)
                    Console.WriteLine("peak power at duty {0} and {1} V: {2} W", Fmt(duty), Fmt(dcLink), Fmt(resistor.getPeakPower(duty, dcLink).ValueInSI));
            }
            return 0;
        }

        private static string Fmt(double x) => x.ToString("0.####", CultureInfo.InvariantCulture);
    }
}
