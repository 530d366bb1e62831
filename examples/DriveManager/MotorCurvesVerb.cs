using System;
using System.Globalization;
using System.Linq;
using CalreTra.TcDriveBase;
using CalreTra.TcDriveBase.Helper;
using CalreTra.TcMotionDesignerUI.Helper;
using Privalix.TcDriveCommon.LinAlg;
using Privalix.TcDriveCommon.Unit;

namespace Examples.DriveManager
{
    /// <summary>
    /// The drive manager UI's characteristic curves of a motor of the catalogue (009's
    /// CharacteristicCurveCalc): its maximal curve and its boundary curves at a mains voltage, and the
    /// safety factors of operating points (speed rpm:torque Nm) against the nominal and maximal curve.
    /// </summary>
    public class MotorCurvesVerb : IVerb
    {
        public string Name => "motor-curves";
        public string Usage => "<motor order code> <mains voltage V> [<rpm:Nm>...]";

        public int Run(string[] args)
        {
            // The catalogue must be loaded before the motor lookup.
            Catalogue.Use(true);
            var motor = MotorPoolExtra.Instance.LookupSynchronACMotor(args[0]);
            if (motor == null)
            {
                Console.WriteLine("no synchronous motor {0}", args[0]);
                return 2;
            }
            // The mains voltage is given in V. ValueInSI prints it back in V.
            var umain = new MDDouble(double.Parse(args[1], CultureInfo.InvariantCulture), new VoltageUnit());
            Console.WriteLine("{0} at {1} V (speed rpm:torque Nm)", motor.OrderCode, CurvesVerb.Fmt(umain.ValueInSI));
            Print("maximal characteristic", CharacteristicCurveCalc.motorMaximalCharacteristicCurve(motor, umain, false, 8));
            var bounds = CharacteristicCurveCalc.motorBoundaryCurves(motor, umain, false, 8);
            Print("boundary nominal", bounds.NominalCurve);
            Print("boundary maximal", bounds.MaximalCurve);
            var safety = CharacteristicCurveCalc.motorSafetyFactorCalculator(motor, umain);
            foreach (var point in args.Skip(2))
            {
                var parts = point.Split(':');
                // Converts rpm to rad/s by multiplying by π/30. For example, 3000 rpm becomes
                // 314.16 rad/s.
                double rads = double.Parse(parts[0], CultureInfo.InvariantCulture) * Math.PI / 30;
                double torque = double.Parse(parts[1], CultureInfo.InvariantCulture);
                // Both safety factors take speed in rad/s and torque in Nm.
                Console.WriteLine("{0}: nominal safety factor {1}, maximal safety factor {2}", point,
                    CurvesVerb.Fmt(safety.calcNomSafetyFactors(rads, torque)), CurvesVerb.Fmt(safety.calcMaxSafetyFactors(rads, torque)));
            }
            return 0;
        }

        private static void Print(string what, Tuple<Vector, Vector> curve)
        {
            // Curve speeds are in rad/s and are printed in rpm (×30/π). Zip stops at the shorter
            // of the two vectors.
            Console.WriteLine("{0}: {1}", what, string.Join(" ", curve.Item1.Zip(curve.Item2, (x, y) => CurvesVerb.Fmt(x * 30 / Math.PI) + ":" + CurvesVerb.Fmt(y))));
        }
    }
}
