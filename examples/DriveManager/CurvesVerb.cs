using System;
using System.Globalization;
using System.Linq;
using Privalix.TcDriveCommon.LinAlg;
using Privalix.TcDriveCommon.Unit;
using CalreTra.TcDriveBase;
using CalreTra.TcDriveBase.Helper;

namespace Examples.DriveManager
{
    /// <summary>
    /// The speed-torque boundary curves of a motor of the catalogue at a mains voltage: the
    /// continuous (nominal) curve and the maximal curve, and with a drive of the catalogue its
    /// current limits as torque. The calculator works in SI (rad/s, Nm); speeds are printed in rpm.
    /// </summary>
    public class CurvesVerb : IVerb
    {
        public string Name => "curves";
        public string Usage => "<motor order code> <mains voltage V> [<drive order code> <supply PHASE_1_AC|PHASE_3_AC>] [points]";

        public int Run(string[] args)
        {
            Catalogue.Use(true);
            var motor = MotorPoolExtra.Instance.LookupSynchronACMotor(args[0]);
            if (motor == null)
            {
                Console.WriteLine("no synchronous motor {0}", args[0]);
                return 2;
            }
            var umain = new MDDouble(double.Parse(args[1], CultureInfo.InvariantCulture), new VoltageUnit());
            // An odd argument count means the last argument is the point count. "M 400" gives 8
            // points, "M 400 10" gives 10, "M 400 D PHASE_3_AC" gives 8, and "M 400 D PHASE_3_AC
            // 10" gives 10.
            uint points = args.Length % 2 == 1 ? uint.Parse(args[args.Length - 1]) : 8;
            var calculator = PMSM_CharacteristicCalculator.CreateCharacteristicCalculator(motor, umain);
            Console.WriteLine("{0} at {1} V (speed rpm:torque Nm)", motor.OrderCode, Fmt(umain.ValueInSI));
            // The drive order code and the supply are only read together, once at least four
            // arguments are given.
            if (args.Length >= 4)
            {
                var drive = DrivePoolExtra.Instance.LookupFromOrderCode(args[2]);
                var supply = (MainSupplyType)Enum.Parse(typeof(MainSupplyType), args[3]);
                // The drive's continuous and peak currents at this supply and voltage become the
                // nominal and maximal limits for the calculator.
                var nom = drive.AxisModule.ContCurrentConfig.GetCurrent(supply, umain);
                var max = drive.AxisModule.PeakCurrentConfig.GetCurrent(supply, umain);
                var driveCurves = calculator.CalcBoundaryCurvesOutForce(nom, max, points);
                Console.WriteLine("drive {0}: {1} A continuous, {2} A peak", drive.GeneralOrderCode, Fmt(nom.ValueInSI), Fmt(max.ValueInSI));
                Print("nominal", driveCurves.NominalCurve);
                Print("maximal", driveCurves.MaximalCurve);
                // Only the first entry of each drive current curve is printed.
                Print("drive nominal current", driveCurves.NominalCurrent[0]);
                Print("drive maximal current", driveCurves.MaximalCurrent[0]);
            }
            else
            {
                var curves = calculator.CalcBoundaryCurvesOutForce(points);
                Print("nominal", curves.NominalCurve);
                Print("maximal", curves.MaximalCurve);
            }
            return 0;
        }

        private static void Print(string what, Tuple<Vector, Vector> curve)
        {
            // Zip pairs speeds with torques and stops at the shorter vector. Speeds go from rad/s
            // to rpm, so 104.72 rad/s prints as 1000.
            Console.WriteLine("{0}: {1}", what, string.Join(" ", curve.Item1.Zip(curve.Item2, (x, y) => Fmt(x * 30 / Math.PI) + ":" + Fmt(y))));
        }

        /// <summary>
        /// Prints at most three decimals with no trailing zeros and '.' as separator, so 2.5 gives
        /// "2.5" and 1.23456 gives "1.235".
        /// </summary>
        internal static string Fmt(double x) => x.ToString("0.###", CultureInfo.InvariantCulture);
    }
}
