using System;
using System.Globalization;
using Privalix.TcDriveCommon.Unit;
using CalreTra.TcDriveBase.Helper;
using CalreTra.TcDriveBase.Models;

namespace Examples.DriveManager
{
    /// <summary>
    /// The mechanical limits of a rotary motor of the catalogue: its maximal mechanical speed, the
    /// radial and axial forces its bearings carry at a load point, the bearing lifetimes under a
    /// load, and the radial force allowed over the speed for a lifetime.
    /// </summary>
    public class BearingsVerb : IVerb
    {
        public string Name => "bearings";
        public string Usage => "<motor addendum order code> <brake|nobrake> <load point mm> [speed rpm] [radial N] [axial N] [temperature C] [lifetime h]";

        public int Run(string[] args)
        {
            Catalogue.Use(true);
            // The as cast turns a non-rotary model into null, so such a model exits with 2 just
            // like an unknown order code.
            var motor = MotorAddendaPoolExtra.Instance.LookupFromOrderCode(args[0]) as RotaryMotorAddDataModel;
            if (motor == null)
            {
                Console.WriteLine("no rotary motor {0}", args[0]);
                return 2;
            }
            // The optional arguments are positional, so giving a later one requires the earlier
            // ones. A missing one takes the fallback, and parsing uses '.' as the decimal
            // separator.
            double Arg(int i, double fallback) => args.Length > i ? double.Parse(args[i], CultureInfo.InvariantCulture) : fallback;
            var calculator = MotorBearingLoadCalculator.CreateCalculator(motor, args[1] == "brake");
            // The load point is converted from mm to m, so 25 mm becomes 0.025.
            var x = Quantity(Arg(2, 0) / 1000, new DistanceUnit());
            // rad/s is converted to rpm by multiplying by 30/π, so 314.16 rad/s becomes 3000 rpm.
            Console.WriteLine("maximal mechanical speed: {0} rpm", CurvesVerb.Fmt(calculator.GetMaxMechanicalSpeed().ValueInSI * 30 / Math.PI));
            Console.WriteLine("bearings: A {0}, B {1}", calculator.GetBearingAside(), calculator.GetBearingBside());
            Console.WriteLine("maximal radial force on bearing A: {0} N", CurvesVerb.Fmt(calculator.GetMaxForceBearingA(x).ValueInSI));
            var b = calculator.GetMaxForcesBearingB(x);
            Console.WriteLine("maximal forces on bearing B: radial {0} N, axial {1} N", CurvesVerb.Fmt(b.maxFrB.ValueInSI), CurvesVerb.Fmt(b.maxFaB.ValueInSI));
            // rpm is converted to rad/s by multiplying by π/30, so the default 3000 rpm becomes
            // 314.16 rad/s.
            var omega = Quantity(Arg(3, 3000) * Math.PI / 30, new AngularSpeedUnit());
            var temp = Quantity(Arg(6, 40), new TemperatureUnit());
            var lives = calculator.Calculate(omega, temp, x, Quantity(Arg(4, 200), new ForceUnit()), Quantity(Arg(5, 50), new ForceUnit()));
            Console.WriteLine("lifetimes at {0} rpm: median {1} h, L1 {2} h, L10 {3} h, L50 {4} h", CurvesVerb.Fmt(Arg(3, 3000)),
                Hours(lives.Median), Hours(lives.L1), Hours(lives.L10), Hours(lives.L50));
            // The lifetime is converted from hours to seconds, so the default 20000 h becomes
            // 72,000,000 s.
            var allowed = calculator.CalculateAllowedRadialForces(Quantity(Arg(7, 20000) * 3600, new TimeUnit()), temp, x,
                Quantity(Arg(5, 50), new ForceUnit()), Quantity(1, new TorqueUnit()), 5);
            for (int i = 0; i < allowed.Omega.Length; i++)
                Console.WriteLine("allowed radial force at {0} rpm: {1} N", CurvesVerb.Fmt(allowed.Omega[i] * 30 / Math.PI), CurvesVerb.Fmt(allowed.MaxFr[i]));
            return 0;
        }

        private static MDDouble Quantity(double valueInSI, Unit unit)
        {
            // The unit's value of 0 is only a placeholder, since ValueInSI is overwritten right
            // away.
            return new MDDouble(0, unit) { ValueInSI = valueInSI };
        }

        private static string Hours(MDDouble time)
        {
            // Seconds are converted to hours, so 7200 s prints as 2.
            return CurvesVerb.Fmt(time.ValueInSI / 3600);
        }
    }
}
