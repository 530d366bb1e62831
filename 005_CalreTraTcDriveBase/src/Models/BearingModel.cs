using System;
using Privalix.TcDriveCommon.Unit;

namespace CalreTra.TcDriveBase.Models
{
    /// <summary>
    /// A motor bearing (deep groove ball bearing) of a motor addendum's bearing parameter set, with
    /// its rating life after ISO 281: the basic rating life L10 = (C/P)³ · 10⁶ revolutions, the
    /// life modification factor a1 for the reliability and the factor aISO for the lubrication
    /// (viscosity ratio κ) and the fatigue limit load Cu at normal cleanliness (ec = 0.5).
    /// </summary>
    public class BearingModel
    {
        /// <summary>Contamination factor for normal cleanliness.</summary>
        private const double ContaminationFactor = 0.5;
        /// <summary>Equivalent load of a deep groove ball bearing: P = Fr up to Fa/Fr = e, else X·Fr + Y·Fa.</summary>
        private const double LimitE = 0.3, FactorX = 0.56, FactorY = 1.5;

        private BearingModel() { }

        public string Name { get; private set; }
        public MDDouble InnerDiameter { get; private set; }
        public MDDouble OuterDiameter { get; private set; }
        public MDDouble Thickness { get; private set; }
        /// <summary>Dynamic load rating C.</summary>
        public MDDouble DynamicLoadRating { get; private set; }
        /// <summary>Static load rating C0.</summary>
        public MDDouble C0 { get; private set; }
        /// <summary>Fatigue limit load Cu.</summary>
        public MDDouble FatigueLimitLoad { get; private set; }
        /// <summary>Kinematic viscosity of the lubrication at 40 °C.</summary>
        public MDDouble LubricationViscosity { get; private set; }
        public double ViscosityTempFactor { get; private set; } = 1;
        public double ViscosityTempExponent { get; private set; }

        internal static BearingModel CreateBearingModel(BearingParametersetType paramSet)
        {
            var result = new BearingModel() { Name = paramSet.BearingType };
            foreach (var param in paramSet.Parameter ?? new MotorAddendumParameterType[0])
            {
                switch (param.Name)
                {
                    case MotorAddendumDataNameType.BearingInnerDiameter: result.InnerDiameter = UnitUtil.CreateMDDouble(param.Data); break;
                    case MotorAddendumDataNameType.BearingOuterDiameter: result.OuterDiameter = UnitUtil.CreateMDDouble(param.Data); break;
                    case MotorAddendumDataNameType.BearingThickness: result.Thickness = UnitUtil.CreateMDDouble(param.Data); break;
                    case MotorAddendumDataNameType.BearingDynamicLoadRating: result.DynamicLoadRating = UnitUtil.CreateMDDouble(param.Data); break;
                    case MotorAddendumDataNameType.BearingStaticLoadRating: result.C0 = UnitUtil.CreateMDDouble(param.Data); break;
                    case MotorAddendumDataNameType.BearingFatigueLimitLoad: result.FatigueLimitLoad = UnitUtil.CreateMDDouble(param.Data); break;
                    case MotorAddendumDataNameType.BearingLubricationViscosity: result.LubricationViscosity = UnitUtil.CreateMDDouble(param.Data); break;
                    case MotorAddendumDataNameType.BearingLubricationViscosityTempFactor: result.ViscosityTempFactor = UnitUtil.CreateMDDouble(param.Data).ValueInSI; break;
                    case MotorAddendumDataNameType.BearingLubricationViscosityTempExponent: result.ViscosityTempExponent = UnitUtil.CreateMDDouble(param.Data).ValueInSI; break;
                }
            }
            return result;
        }

        public override string ToString()
        {
            return $"Bearing '{Name}'";
        }

        /// <summary>Dynamic equivalent load P [N] of a radial and an axial load [N].</summary>
        public static double EquivalentLoad(double Fr, double Fa)
        {
            Fr = Math.Abs(Fr);
            Fa = Math.Abs(Fa);
            return Fa <= LimitE * Fr ? Fr : FactorX * Fr + FactorY * Fa;
        }

        /// <summary>Life modification factor for a reliability in percent (ISO 281): 0.25 at 99 %, 1 at 90 %.</summary>
        public static double ReliabilityFactor(double reliability)
        {
            return 0.95 * Math.Pow(Math.Log(100 / reliability) / Math.Log(100 / 90.0), 2.0 / 3.0) + 0.05;
        }

        /// <summary>Basic rating life in hours at the load P [N] and the speed [rpm].</summary>
        private double BasicLifeHours(double P, double rpm)
        {
            return Math.Pow(DynamicLoadRating.ValueInSI / P, 3) * 1e6 / (60 * Math.Abs(rpm));
        }

        /// <summary>
        /// Viscosity of the lubrication [mm²/s] at a temperature [°C]: the viscosity at 40 °C times
        /// the temperature factor and (40 °C / T) to the temperature exponent.
        /// </summary>
        public double GetViscosity(double temperature)
        {
            return LubricationViscosity.ValueInSI * 1e6 * ViscosityTempFactor * Math.Pow(40 / temperature, ViscosityTempExponent);
        }

        /// <summary>Life modification factor aISO of a ball bearing (capped at 50) at the load P [N], speed [rpm] and temperature [°C].</summary>
        public double GetLifeModificationFactor(double P, double rpm, double temperature)
        {
            double dm = (InnerDiameter.ValueInSI + OuterDiameter.ValueInSI) / 2 * 1000;
            double n = Math.Max(Math.Abs(rpm), 1);
            double ratedViscosity = n < 1000 ? 45000 * Math.Pow(n, -0.83) / Math.Sqrt(dm) : 4500 / Math.Sqrt(n * dm);
            double kappa = Math.Min(Math.Max(GetViscosity(temperature) / ratedViscosity, 0.1), 4);
            double lubrication = kappa < 0.4 ? 2.5671 - 2.2649 / Math.Pow(kappa, 0.054381)
                : kappa < 1 ? 2.5671 - 1.9987 / Math.Pow(kappa, 0.19087)
                : 2.5671 - 1.9987 / Math.Pow(kappa, 0.071739);
            double basis = 1 - Math.Pow(lubrication, 0.83) * Math.Pow(ContaminationFactor * FatigueLimitLoad.ValueInSI / P, 1.0 / 3);
            return basis <= 0 ? 50 : Math.Min(0.1 * Math.Pow(basis, -9.3), 50);
        }

        /// <summary>
        /// Lifetimes of the bearing at a radial and an axial load [N], a speed and a temperature:
        /// the median life under the operating conditions (aISO, 50 % reliability) and the basic
        /// rating lives L1, L10 and L50 (99, 90 and 50 % reliability).
        /// </summary>
        public Tuple<MDDouble, MDDouble, MDDouble, MDDouble> CalculateLifetimes(double Fr, double Fa, MDDouble omega, MDDouble temp)
        {
            var rpm = new MDDouble(omega);
            rpm.SetUnitWithInt(AngularSpeedUnit.Enum_revolutionsPerMinute);
            double P = EquivalentLoad(Fr, Fa);
            double l10 = BasicLifeHours(P, rpm.ValueInUnit);
            double aIso = P > 0 ? GetLifeModificationFactor(P, rpm.ValueInUnit, temp.ValueInSI) : 50;
            return Tuple.Create(Hours(ReliabilityFactor(50) * aIso * l10), Hours(ReliabilityFactor(99) * l10), Hours(l10), Hours(ReliabilityFactor(50) * l10));
        }

        /// <summary>
        /// The radial load [N] at which even the longest life (aISO at its cap, 50 % reliability)
        /// stays within the given lifetime [h] at the given speed [rpm]: an upper bound of the
        /// radial load the bearing carries for that lifetime.
        /// </summary>
        public double GetMaximalRadialForce(double lifetimeHours, double rpm)
        {
            return DynamicLoadRating.ValueInSI * Math.Pow(ReliabilityFactor(50) * 50 * 1e6 / (60 * Math.Abs(rpm) * lifetimeHours), 1.0 / 3);
        }

        /// <summary>The same bound for an axial load alone (P = Y·Fa).</summary>
        public double GetMaximalAxialForce(double lifetimeHours, double rpm)
        {
            return GetMaximalRadialForce(lifetimeHours, rpm) / FactorY;
        }

        private static MDDouble Hours(double hours)
        {
            return new MDDouble(hours, new TimeUnit(TimeUnit.TimeUnitEnum.hour));
        }
    }
}
