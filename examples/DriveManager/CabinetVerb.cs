using System;
using System.Globalization;
using System.Linq;
using Privalix.TcDriveCommon.Unit;
using CalreTra.TcDriveBase;
using CalreTra.TcDriveBase.Helper;
using CalreTra.TcDriveBase.Models;

namespace Examples.DriveManager
{
    /// <summary>
    /// Electrical sizing with a drive of the catalogue at a supply: whether the supply is allowed,
    /// the channel currents the drive gives, the power loss it leaves in the cabinet, and which
    /// motors of the catalogue it can drive.
    /// </summary>
    public class CabinetVerb : IVerb
    {
        public string Name => "cabinet";
        public string Usage => "<drive order code> <PHASE_1_DC|PHASE_1_AC|PHASE_3_AC> <mains voltage V> <infeed power W> <axis current A> [PWM frequency Hz]";

        public int Run(string[] args)
        {
            Catalogue.Use(true);
            var drive = DrivePoolExtra.Instance.LookupFromOrderCode(args[0]);
            if (drive == null)
            {
                Console.WriteLine("no drive {0}", args[0]);
                return 2;
            }
            // Arg throws for a missing argument and expects '.' decimals.
            double Arg(int i) => double.Parse(args[i], CultureInfo.InvariantCulture);
            // Enum.Parse is case-sensitive and throws for a name that is not a MainSupplyType
            // member.
            var supply = (MainSupplyType)Enum.Parse(typeof(MainSupplyType), args[1]);
            var umain = new MDDouble(Arg(2), new VoltageUnit());
            // When the PWM frequency is omitted it stays null in every current and loss query.
            var pwm = args.Length > 5 ? new MDDouble(Arg(5), new FrequencyUnit()) : null;
            var group = DriveGroup.GetDriveGroup(drive.DriveGroupIdx);
            // The supply is checked twice: the group takes the plain SI voltage and the infeed
            // takes the quantity.
            Console.WriteLine("{0} ({1}, group {2}): supply allowed by the group {3}, by the infeed {4}", drive.GeneralOrderCode, drive.DeviceType,
                group.Name, group.IsAllowedSupply(supply, umain.ValueInSI), drive.InfeedModule.IsAllowedSupply(umain, supply));
            var cont = drive.AxisModule.ContCurrentConfig;
            // A null list of possible currents prints as nothing, and a null current prints as
            // "none".
            Console.WriteLine("channel current: continuous {0} A (of {1}), peak {2} A",
                Amps(cont.GetCurrent(supply, umain, null, -1, pwm)), string.Join(", ", cont.GetPossibleCurrent(supply, umain, null, -1, pwm)?.Select(Amps) ?? new string[0]),
                Amps(drive.AxisModule.PeakCurrentConfig.GetCurrent(supply, umain, null, -1, pwm)));
            var loss = drive.CabinetPowerLossCalculator.GetPowerLoss(new MDDouble(Arg(3), new PowerUnit()), new MDDouble(Arg(4), new CurrentUnit()), supply, umain, pwm);
            Console.WriteLine("power loss in the cabinet: {0} W", CurvesVerb.Fmt(loss.ValueInSI));
            foreach (var motor in MotorAddendaPoolExtra.Instance.ModelList)
            {
                // Only PMSM addenda can be checked with IsPossibleMotor, so every other motor
                // prints false.
                var pmsm = motor as RotaryPmsmAddDataModel;
                Console.WriteLine("motor {0}: connectable {1}, possible {2}", motor.GeneralOrderCode, group.CanConnectMotor(motor),
                    pmsm != null && pmsm.IsPossibleMotor(false, true, drive.AxisModule.AllowedFeedbacks, PrivalixMotorShaft.SmoothShaft,
                        HygienicDesignEnum.NoHygienicDesign, umain.ValueInSI, false));
            }
            return 0;
        }

        private static string Amps(MDDouble current)
        {
            return current == null ? "none" : CurvesVerb.Fmt(current.ValueInSI);
        }
    }
}
