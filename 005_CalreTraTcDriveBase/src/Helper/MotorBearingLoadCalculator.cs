using LinAlg = Privalix.TcDriveCommon.LinAlg;
using Privalix.TcDriveCommon.Unit;
using CalreTra.TcDriveBase.Models;
using System;
using System.Linq;
using System.Windows.Controls;

namespace CalreTra.TcDriveBase.Helper
{
    public class MotorBearingLoadCalculator
    {
        /// <summary>
        /// Constructor
        /// </summary>
        private MotorBearingLoadCalculator()
        {
        }

        /// <summary>
        /// Creates a calculator
        /// </summary>
        public static MotorBearingLoadCalculator CreateCalculator(RotaryMotorAddDataModel model, bool hasBrake)
        {
            MotorBearingLoadCalculator cal = new MotorBearingLoadCalculator();
            cal.MotorModel = model;
            cal.HasBrake = hasBrake;
            return cal;
        }

        /// <summary>
        /// Motor add data model
        /// </summary>
        public RotaryMotorAddDataModel MotorModel { get; private set; }

        /// <summary>
        /// Has brake
        /// </summary>
        public bool HasBrake { get; private set; }

        /// <summary>
        /// Get the max mechanical speed
        /// </summary>
        /// <returns>Max mech. speed</returns>
        public MDDouble GetMaxMechanicalSpeed()
        {
            return MotorModel.GetPmsmMotorDSModel(HasBrake).MaxMechanicalSpeed;
        }

        /// <summary>
        /// Get the motor configuration
        /// </summary>
        public MotorAddDataConfigEnum MotorAddDataConfig
        {
            get
            {
                if (!HasBrake)
                {
                    return MotorAddDataConfigEnum.PlainMotor;
                }
                return MotorAddDataConfigEnum.WithBrakeAndResolver;
            }
        }

        /// <summary>
        /// Get the bearing model on the motor A side
        /// </summary>
        /// <returns>Model</returns>
        public BearingModel GetBearingAside()
        {
            return GetBearing(MotorModel.BearingAKey);
        }

        /// <summary>
        /// Get the bearing model on the motor B side
        /// </summary>
        /// <returns>Model</returns>
        public BearingModel GetBearingBside()
        {
            return GetBearing(MotorModel.BearingBKey);
        }

        /// <summary>
        /// Get the bearing model from a key
        /// </summary>
        /// <param name="key">Bearing key</param>
        /// <returns>Model</returns>
        private BearingModel GetBearing(string key)
        {
            if (string.IsNullOrEmpty(key))
            {
                return null;
            }

            BearingModel bearingModel = null;
            MotorAddendaPoolExtra.Instance.BearingDict.TryGetValue(key, out bearingModel);
            return bearingModel;
        }

        /// <summary>
        /// Determines the maximum force on bearing A for a given load distance.
        /// </summary>
        /// <param name="x">Distance of the load application point</param>
        /// <returns>Stress force on bearing A</returns>
        public MDDouble GetMaxForceBearingA(MDDouble x)
        {
            var bearingA = GetBearingAside();
            if (bearingA == null)
            {
                return null;
            }
            var configuration = MotorAddDataConfig;
            var distanceBearingAtoS = MotorModel.GetDistanceBearingAtoShaft(configuration).ValueInSI;
            var distanceBearingAtoBearingB = MotorModel.GetDistanceBearingAtoBearingB(configuration).ValueInSI;

            // Largest radial load at the shaft for which bearing A stays within its static rating
            // C0. The load point sits at x/2 plus the A-to-shaft distance, and the lever is taken
            // relative to the bearing span. Example: C0 = 10000, x = 0.04, A-to-shaft = 0.02, span
            // = 0.1 gives 10000 / (2 * (1 + 0.4)) ≈ 3571.
            var Fr_A = bearingA.C0 / (2 * (1 + (x.ValueInSI / 2 + distanceBearingAtoS) / distanceBearingAtoBearingB));

            return Fr_A;
        }

        /// <summary>
        /// Determines the maximum forces on bearing B for a given load distance.
        /// </summary>
        /// <param name="x">Distance of the load application point</param>
        /// <returns>Stress forces on bearing B</returns>
        public (MDDouble maxFrB, MDDouble maxFaB) GetMaxForcesBearingB(MDDouble x)
        {
            var bearingB = GetBearingBside();
            if (bearingB == null)
            {
                return (null, null);
            }
            var configuration = MotorAddDataConfig;
            var distanceBearingAtoS = MotorModel.GetDistanceBearingAtoShaft(configuration).ValueInSI;
            var distanceBearingAtoBearingB = MotorModel.GetDistanceBearingAtoBearingB(configuration).ValueInSI;

            // Bearing B limit from the same lever: C0 * span / (2 * lever). With the numbers
            // above, 10000 * 0.1 / (2 * 0.04) = 12500. A zero lever (x = 0 and A-to-shaft = 0)
            // divides by zero.
            var Fr_B = bearingB.C0 * distanceBearingAtoBearingB / (2 * (x.ValueInSI / 2 + distanceBearingAtoS));
            // Axial load is carried by bearing B only, so its whole C0 is the axial limit. The
            // value is cloned so callers can change the returned value without touching the
            // bearing's rating.
            var Fa_B = bearingB.C0.Clone();
            return (Fr_B, Fa_B);
        }

        /// <summary>
        /// Determines the maximum stress forces for a given load distance
        /// </summary>
        /// <param name="x">Distance of the load application point</param>
        /// <returns>Maximum radial and axial force</returns>
        public (MDDouble maxFr, MDDouble maxFa) GetMaximalForces(MDDouble x)
        {
            var maxFrA = GetMaxForceBearingA(x);
            var maxFB = GetMaxForcesBearingB(x);
            // Both bearings must hold, so the smaller radial limit wins. If either bearing is
            // missing, its result is null and this line throws.
            return (new MDDouble(Math.Min(maxFrA.ValueInSI, maxFB.maxFrB.ValueInSI), new ForceUnit()), maxFB.maxFaB);
        }

        /// <summary>
        /// Calculates the lifetimes for a given omega, force and load point without unbalance.
        /// </summary>
        /// <param name="omega">Angular velocity</param>
        /// <param name="temp">Temperature</param>
        /// <param name="x">Distance of the load application point</param>
        /// <param name="Fr">Radial force into the motor shaft</param>
        /// <param name="Fa">Axial force into the motor shaft</param>
        /// <returns>Lifetime in hours</returns>
        public (MDDouble Median, MDDouble L1, MDDouble L10, MDDouble L50) Calculate(MDDouble omega, MDDouble temp, MDDouble x, MDDouble Fr, MDDouble Fa)
        {
            // Overload with one load set and no axial offset. D and the second force set are zero,
            // so there is no moment from axial force and no opposing loads.
            return Calculate(omega, temp, NullDistance, x, Fr, NullForce, Fa, NullForce, NullForce, NullForce);
        }

        /// <summary>
        /// Calculates the lifetimes for a given omega, force and load point.
        /// </summary>
        /// <param name="omega">Angular velocity</param>
        /// <param name="temp">Temperature</param>
        /// <param name="D">Diameter at which the axial forces act</param>
        /// <param name="x">Distance of the load application point</param>
        /// <param name="Fr1">Radial force1 in the first direction</param>
        /// <param name="Fu1">Radial force1 in the second direction</param>
        /// <param name="Fa1">Axial force1</param>
        /// <param name="Fr2">Radial force2 in the first direction</param>
        /// <param name="Fu2">Radial force2 in the second direction</param>
        /// <param name="Fa2">Axial force2</param>
        /// <returns>Lifetime in hours</returns>
        public (MDDouble Median, MDDouble L1, MDDouble L10, MDDouble L50) Calculate(MDDouble omega, MDDouble temp,
            MDDouble D, MDDouble x, MDDouble Fr1, MDDouble Fu1, MDDouble Fa1, MDDouble Fr2, MDDouble Fu2, MDDouble Fa2)
        {
            var configuration = MotorAddDataConfig;
            var distanceBearingAtoS = MotorModel.GetDistanceBearingAtoShaft(configuration);
            var distanceBearingAtoBearingB = MotorModel.GetDistanceBearingAtoBearingB(configuration);
            var bearingA = GetBearingAside();
            var bearingB = GetBearingBside();

            //Get addition forces due to offset.
            var Fr_z1 = (D / (2 * distanceBearingAtoBearingB) * (Fa1 + Fa2)) - ((x + distanceBearingAtoS) / distanceBearingAtoBearingB) * (Fr1 - Fr2);
            var Fu_z1 = ((x + distanceBearingAtoS) / distanceBearingAtoBearingB) * (Fu1 - Fu2);
            var Fa_z1 = Fa2 - Fa1;


            //Get the real forces on bearing.
            var Fr1_new = Fr1 - Fr2 - Fr_z1;
            // The order of subtraction in the second direction is opposite to the first. Any sign
            // change must be made in both places, or the combined static force changes.
            var Fu1_new = Fu2 - Fu1 - Fu_z1;

            //Get the static forces on bearing A
            var staticFr1 = Math.Sqrt(Fr1_new.ValueInSI * Fr1_new.ValueInSI + Fu1_new.ValueInSI * Fu1_new.ValueInSI);

            //Get the static forces on bearing B
            var staticFr2 = Math.Sqrt(Fr_z1.ValueInSI * Fr_z1.ValueInSI + Fu_z1.ValueInSI * Fu_z1.ValueInSI);

            // Bearing A carries no axial load here, so 0 is passed. All axial load goes to bearing
            // B below.
            var tempSummedUp = bearingA.CalculateLifetimes(staticFr1, 0, omega, temp);
            var lifetime = tempSummedUp.Item1;
            var lf1 = tempSummedUp.Item2;
            var l10 = tempSummedUp.Item3;
            var l50 = tempSummedUp.Item4;
            var tempSummedUp1 = bearingB.CalculateLifetimes(staticFr2, Fa_z1.ValueInSI, omega, temp);
            // The shorter-lived bearing limits the motor. Each life figure is lowered in place on
            // the values returned from bearing A, so those objects are changed.
            lifetime.ValueInSI = Math.Min(lifetime.ValueInSI, tempSummedUp1.Item1.ValueInSI);
            lf1.ValueInSI = Math.Min(lf1.ValueInSI, tempSummedUp1.Item2.ValueInSI);
            l10.ValueInSI = Math.Min(l10.ValueInSI, tempSummedUp1.Item3.ValueInSI);
            l50.ValueInSI = Math.Min(l50.ValueInSI, tempSummedUp1.Item4.ValueInSI);
            return (lifetime, lf1, l10, l50);
        }

        /// <summary>
        /// Calculates the allowed radial forces for a given lifetime and all possible speeds
        /// </summary>
        /// <param name="desiredLifetime">Lifetime</param>
        /// <param name="temp">Temperature</param>
        /// <param name="x">Length with attached load</param>
        /// <param name="Fa">Axial force</param>
        /// <param name="T">Torque</param>
        /// <param name="nrOfPoints">Nr of points</param>
        /// <returns>Forces</returns>
        public
            (
                LinAlg.Vector Omega,
                LinAlg.Vector MaxFr,
                LinAlg.Vector AgmaTest,
                LinAlg.Vector Din743Test
            )
            CalculateAllowedRadialForces(MDDouble desiredLifetime, MDDouble temp,
            MDDouble x, MDDouble Fa, MDDouble T, uint nrOfPoints = 100)
        {
            // The lifetime is changed in place to hours, because the bearing life calls below
            // compare against ValueInUnit. The caller's object is changed.
            desiredLifetime.SetUnitWithInt(2); //Convert to hours.

            var maxStress = MotorModel.GetShaftMaterial().CalculateAllowedRadialForce(1, Fa.ValueInSI, T.ValueInSI, x.ValueInSI);

            var maxFa = double.MaxValue;
            var flangeScrewingA = MotorModel.GetAFlangeScrewing();
            if (flangeScrewingA != null)
            {
                maxFa = flangeScrewingA.GetMaxAllowedRadialForce(MotorModel, HasBrake, FlangeType.A_FLANGE);
            }
            var maxFb = double.MaxValue;
            var flangeScrewingB = MotorModel.GetBFlangeScrewing();
            if (flangeScrewingB != null)
            {
                maxFb = flangeScrewingB.GetMaxAllowedRadialForce(MotorModel, HasBrake, FlangeType.B_FLANGE);
            }

            var maximalForces = GetMaximalForces(x);
            var Fr = maximalForces.maxFr;
            // The radial limit is capped by bearing static load, shaft material strength and both
            // flange screwings. A missing flange screwing stays at double.MaxValue, so it never
            // limits.
            Fr.ValueInSI = Math.Min(Math.Min(Fr.ValueInSI, maxStress), Math.Min(maxFa, maxFb));

            // The sweep starts at 1, not 0, probably because the bearing life calls are not meant
            // to take zero speed.
            var omega = LinAlg.Vector.linspace(1, GetMaxMechanicalSpeed().ValueInSI, nrOfPoints);
            var maxForce = new LinAlg.Vector(nrOfPoints, 0);
            var staticForce = new LinAlg.Vector(2, 0);
            // The two-point vectors form a flat line from 0 to the top speed at the static limit
            // Fr. They are returned in the test vector slots.
            staticForce[1] = omega.Last(); //Last omega
            var staticForce1 = new LinAlg.Vector(2, Fr.ValueInSI);

            //Get the bearings
            var bearingA = GetBearingAside();
            var bearingB = GetBearingBside();
            // Unit index 4 is used for speed, so ValueInUnit is passed in the unit the bearing
            // life calls expect.
            var temp_Omega = new MDDouble(1, new AngularSpeedUnit()); temp_Omega.SetUnitWithInt(4);
            var temp_minFr = new MDDouble(0, new ForceUnit());
            var temp_maxFr = new MDDouble(Math.Min(bearingA.GetMaximalRadialForce(desiredLifetime.ValueInUnit, temp_Omega.ValueInUnit), bearingB.GetMaximalRadialForce(desiredLifetime.ValueInUnit, temp_Omega.ValueInUnit)), new ForceUnit()); //Use the smaller value
            var temp_avgFr = new MDDouble((temp_minFr.ValueInSI + temp_maxFr.ValueInSI) / 2, new ForceUnit());
            var temp_LifetimeMin1 = Calculate(temp_Omega, temp, x, temp_minFr, Fa).L50; //Min Fr
            var temp_LifetimeAvg1 = Calculate(temp_Omega, temp, x, temp_avgFr, Fa).L50; //Avg Fr
            var temp_LifetimeMax1 = Calculate(temp_Omega, temp, x, temp_maxFr, Fa).L50; //Max Fr

            // The search needs the life at the lower force to be at least the target and the life
            // at the upper force to be at most the target. If the target is not between them,
            // maxForce is returned as all zeros.
            if (temp_LifetimeMin1.ValueInSI < desiredLifetime.ValueInSI || temp_LifetimeMax1.ValueInSI > desiredLifetime.ValueInSI)
            {
                return (omega, maxForce, staticForce, staticForce1);
            }

            //Calculate the forces at every omega.
            for (int i = 0; i < nrOfPoints; i++)
            {
                temp_Omega.ValueInSI = omega[i];
                // Bisection starts from 1 N, not 0, at each speed. The probe at line 277 used 0.
                temp_minFr.ValueInSI = 1;
                temp_maxFr.ValueInSI = Math.Min(bearingA.GetMaximalRadialForce(desiredLifetime.ValueInUnit, temp_Omega.ValueInUnit), bearingB.GetMaximalRadialForce(desiredLifetime.ValueInUnit, temp_Omega.ValueInUnit)); //Use the smaller value
                temp_avgFr.ValueInSI = (temp_maxFr.ValueInSI + temp_minFr.ValueInSI) / 2;

                // At most 100 halvings, stopping once the interval is narrower than 0.01 N. Life
                // falls as force rises, so too short a life moves the upper bound down.
                for (int k = 0; k < 100; k++)
                {
                    temp_LifetimeMin1 = Calculate(temp_Omega, temp, x, temp_minFr, Fa).L50; //Min Fr
                    var temp_LifetimeAvg = Calculate(temp_Omega, temp, x, temp_avgFr, Fa).L50; //Avg Fr
                    temp_LifetimeMax1 = Calculate(temp_Omega, temp, x, temp_maxFr, Fa).L50; //Max Fr

                    if (temp_LifetimeAvg.ValueInSI < desiredLifetime.ValueInSI)
                    {
                        temp_maxFr.ValueInSI = temp_avgFr.ValueInSI;
                    }
                    else
                    {
                        temp_minFr.ValueInSI = temp_avgFr.ValueInSI;
                    }
                    temp_avgFr.ValueInSI = (temp_maxFr.ValueInSI + temp_minFr.ValueInSI) / 2;
                    if (temp_maxFr.ValueInSI - temp_minFr.ValueInSI < 0.01)
                    {
                        break;
                    }
                }
                // The limit found from bearing life is capped by the static, material and flange
                // limit Fr.
                maxForce[i] = Math.Min(Fr.ValueInSI, temp_avgFr.ValueInSI);
            }

            return (omega, maxForce, staticForce, staticForce1);
        }


        /// <summary>
        /// Calculates the allowed axial forces for a given lifetime and all possible speeds
        /// </summary>
        /// <param name="desiredLifetime">Lifetime</param>
        /// <param name="temp">Temperature</param>
        /// <param name="x">Length with attached load</param>
        /// <param name="Fr">Radial force</param>
        /// <param name="T">Torque</param>
        /// <param name="nrOfPoints">Nr of points</param>
        /// <returns>Forces</returns>
        public
            (
                LinAlg.Vector Omega,
                LinAlg.Vector MaxFa,
                LinAlg.Vector AgmaTestFa,
                LinAlg.Vector Din743TestFa
            )
            CalculateAllowedAxialForces(MDDouble desiredLifetime, MDDouble temp,
            MDDouble x, MDDouble Fr, MDDouble T, uint nrOfPoints = 100)
        {
            desiredLifetime.SetUnitWithInt(2); //Convert to hours.

            //Calculate the max allowed axial force from the shaft material
            var maxStress = MotorModel.GetShaftMaterial().CalculateAllowedAxialForce(1, Fr.ValueInSI, T.ValueInSI, x.ValueInSI);

            //Calculate the max allowed axial force from the flange screws A and B
            var maxFA = double.MaxValue;
            var flangeScrewingA = MotorModel.GetAFlangeScrewing();
            if (flangeScrewingA != null)
            {
                maxFA = flangeScrewingA.GetMaxAllowedAxialForce(MotorModel, HasBrake, FlangeType.A_FLANGE);
            }
            var maxFB = double.MaxValue;
            var flangeScrewingB = MotorModel.GetBFlangeScrewing();
            if (flangeScrewingB != null)
            {
                maxFB = flangeScrewingB.GetMaxAllowedAxialForce(MotorModel, HasBrake, FlangeType.B_FLANGE);
            }

            //Calculate the max allowed axial force from the bearings
            MDDouble Fa = GetMaximalForces(x).maxFa;
            // The axial limit is capped in the same way by bearing B's C0, shaft material and
            // flange screwings.
            Fa.ValueInSI = Math.Min(Math.Min(Fa.ValueInSI, maxStress), Math.Min(maxFA, maxFB));

            // Unlike the radial sweep, this one starts at speed 0.
            var omega = LinAlg.Vector.linspace(0, GetMaxMechanicalSpeed().ValueInSI, nrOfPoints);
            var maxForce = new LinAlg.Vector(nrOfPoints, 0);
            var staticForce = new LinAlg.Vector(2, 0);
            staticForce[1] = omega.Last(); //Last omega
            var staticForce1 = new LinAlg.Vector(2, Fa.ValueInSI);

            //Get the bearings
            var bearingA = GetBearingAside();
            var bearingB = GetBearingBside();
            var temp_Omega = new MDDouble(1, new AngularSpeedUnit()); temp_Omega.SetUnitWithInt(4);
            // The axial bracket starts at 1 N, so the check below tests the life at 1 N, not at
            // zero load.
            var temp_minFa = new MDDouble(1, new ForceUnit());
            var temp_maxFa = new MDDouble(Math.Min(bearingA.GetMaximalAxialForce(desiredLifetime.ValueInUnit, temp_Omega.ValueInUnit), bearingB.GetMaximalAxialForce(desiredLifetime.ValueInUnit, temp_Omega.ValueInUnit)), new ForceUnit()); //Use the smaller value
            var temp_avgFa = new MDDouble((temp_minFa.ValueInSI + temp_maxFa.ValueInSI) / 2, new ForceUnit());
            var temp_LifetimeMin1 = Calculate(temp_Omega, temp, x, Fr, temp_minFa).L50; //Min Fa
            var temp_LifetimeAvg1 = Calculate(temp_Omega, temp, x, Fr, temp_avgFa).L50; //Avg Fa
            var temp_LifetimeMax1 = Calculate(temp_Omega, temp, x, Fr, temp_maxFa).L50; //Max Fa

            if (temp_LifetimeMin1.ValueInSI < desiredLifetime.ValueInSI || temp_LifetimeMax1.ValueInSI > desiredLifetime.ValueInSI)
            {
                return (omega, maxForce, staticForce, staticForce1);
            }

            //Calculate the forces at every omega.
            for (int i = 0; i < nrOfPoints; i++)
            {
                temp_Omega.ValueInSI = omega[i];
                temp_minFa.ValueInSI = 1;
                temp_maxFa.ValueInSI = Math.Min(bearingA.GetMaximalAxialForce(desiredLifetime.ValueInUnit, temp_Omega.ValueInUnit), bearingB.GetMaximalAxialForce(desiredLifetime.ValueInUnit, temp_Omega.ValueInUnit)); //Use the smaller value
                temp_avgFa.ValueInSI = (temp_maxFa.ValueInSI + temp_minFa.ValueInSI) / 2;

                for (int k = 0; k < 100; k++)
                {
                    temp_LifetimeMin1 = Calculate(temp_Omega, temp, x, Fr, temp_minFa).L50; //Min Fa
                    // The min and max lives are computed again on each pass but not used. Only the
                    // midpoint decides which way the search moves.
                    var temp_LifetimeAvg = Calculate(temp_Omega, temp, x, Fr, temp_avgFa).L50;
                    temp_LifetimeMax1 = Calculate(temp_Omega, temp, x, Fr, temp_maxFa).L50;

                    if (temp_LifetimeAvg.ValueInSI < desiredLifetime.ValueInSI)
                    {
                        temp_maxFa.ValueInSI = temp_avgFa.ValueInSI;
                    }
                    else
                    {
                        temp_minFa.ValueInSI = temp_avgFa.ValueInSI;
                    }
                    temp_avgFa.ValueInSI = (temp_maxFa.ValueInSI + temp_minFa.ValueInSI) / 2;
                    if (temp_maxFa.ValueInSI - temp_minFa.ValueInSI < 0.01)
                    {
                        break;
                    }
                }
                maxForce[i] = Math.Min(Fa.ValueInSI, temp_avgFa.ValueInSI);
            }

            return (omega, maxForce, staticForce, staticForce1);
        }

        /// <summary>
        /// Zero force
        /// </summary>
        private static MDDouble NullForce = new MDDouble(0, new ForceUnit());

        /// <summary>
        /// Zero distance
        /// </summary>
        private static MDDouble NullDistance = new MDDouble(0, new DistanceUnit());
    }

}
