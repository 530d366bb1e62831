/*
 * Holds the screw data of a motor flange joint and derives from it, together with motor data, the
 * largest radial and axial forces the screwed joint allows. CreateModel fills an instance from a
 * parameter set, and the properties are only read after that. Calc converts the thread, screw and
 * material values into common units and works out the compliances, the usable preload and the
 * force lost to settling and to torque transmission. It then chooses the radial and axial limits
 * by flange type and motor order code. The two getters each run Calc and take one element of its
 * tuple.
 */
using Privalix.TcDriveCommon.Unit;
using System;

namespace CalreTra.TcDriveBase.Models
{
    public class FlangeScrewingModel
    {
        /// <summary>
        /// Internal, so code outside the assembly gets instances only through CreateModel.
        /// </summary>
        internal FlangeScrewingModel()
        {
        }

        /// <summary>
        /// Matches each parameter by name and sets the related property, so any value missing from
        /// the set leaves its property null or zero.
        /// </summary>
        internal static FlangeScrewingModel CreateModel(FlangeScrewingParametersetType paramSet)
        {
            FlangeScrewingModel retVal = new FlangeScrewingModel();
            retVal.Name = paramSet.Screwing;

            string sThread = null;
            MDDouble nominalDiameter = null;

            // Unknown parameter names are skipped, and if a name appears more than once, the last
            // value wins.
            foreach (MotorAddendumParameterType parameter in paramSet.Parameter)
            {
                switch (parameter.Name)
                {
                    case MotorAddendumDataNameType.FlangeScrewingNrScrews:
                        // int.Parse throws on text that is not an integer, and that aborts the
                        // whole model build.
                        retVal.NrScrews = (uint)int.Parse(parameter.Data.Value);
                        break;
                    case MotorAddendumDataNameType.FlangeScrewingMetricThread:
                        sThread = parameter.Data.Value;
                        break;
                    case MotorAddendumDataNameType.FlangeScrewingScrewLength:
                        // The screw-length value is kept in nominalDiameter and passed with the
                        // thread text to the MetricThread constructor.
                        nominalDiameter = UnitUtil.CreateMDDouble(parameter.Data);
                        break;
                    case MotorAddendumDataNameType.FlangeScrewingPitchDiameter:
                        retVal.PitchDiameter = UnitUtil.CreateMDDouble(parameter.Data);
                        break;
                    case MotorAddendumDataNameType.FlangeScrewingScrewHeadDiameter:
                        retVal.HeadDiameter = UnitUtil.CreateMDDouble(parameter.Data);
                        break;
                    case MotorAddendumDataNameType.FlangeScrewingEmoduleScrew:
                        retVal.EModuleScrew = UnitUtil.CreateMDDouble(parameter.Data);
                        break;
                    case MotorAddendumDataNameType.FlangeScrewingEmoduleParts:
                        retVal.EModuleParts = UnitUtil.CreateMDDouble(parameter.Data);
                        break;
                    case MotorAddendumDataNameType.FlangeScrewingScrewStrength:
                        retVal.Strength = UnitUtil.CreateMDDouble(parameter.Data);
                        break;
                    case MotorAddendumDataNameType.FlangeScrewingClampingLength:
                        retVal.ClampingLength = UnitUtil.CreateMDDouble(parameter.Data);
                        break;
                }
            }
            // MetricThread is built only when both the thread text and that length were found, and
            // otherwise stays null.
            if (sThread != null && nominalDiameter != null)
            {
                retVal.MetricThread = new MetricThread(sThread, nominalDiameter);
            }
            return retVal;
        }

        public string Name { get; private set; }
        public uint NrScrews { get; private set; }
        public MetricThread MetricThread { get; private set; }
        public MDDouble PitchDiameter { get; private set; }
        public MDDouble HeadDiameter { get; private set; }
        public MDDouble EModuleScrew { get; private set; }
        public MDDouble EModuleParts { get; private set; }
        public MDDouble Strength { get; private set; }
        public MDDouble ClampingLength { get; private set; }

        /// <summary>
        /// return f_B from formulas
        /// </summary>
        public double GetMaxAllowedRadialForce(RotaryMotorAddDataModel mot, bool withBrake, FlangeType flange)
        {
            var forces = Calc(mot, withBrake, flange);
            var fB = forces.Item1;
            return fB;
        }

        /// <summary>
        /// return f_A from formulas
        /// </summary>
        public double GetMaxAllowedAxialForce(RotaryMotorAddDataModel mot, bool withBrake, FlangeType flange)
        {
            var forces = Calc(mot, withBrake, flange);
            var fA = forces.Item2;
            return fA;
        }

        /// <summary>
        /// Requires MetricThread and every MDDouble property to be set, because each one is read
        /// without a null check.
        /// </summary>
        public (double, double) Calc(RotaryMotorAddDataModel mot, bool withBrake, FlangeType flange)
        {
            /* calculation of maximum allowable radial and axial forces for flange connections */

            MetricThread.Size.SetUnitWithInt(3u);                                                   // = d
            // Each value's unit is set just before ValueInUnit is read, so all lengths share one
            // unit and both moduli and the strength share another. The order matters: ValueInUnit
            // reads in whatever unit the object holds at that moment.
            double dNom = MetricThread.Size.ValueInUnit;
            MetricThread.CoreDiameter.SetUnitWithInt(3u);                                           // = d3
            double dBolt = MetricThread.CoreDiameter.ValueInUnit;
            MetricThread.ShoulderDiameter.SetUnitWithInt(3u);                                       // = d2
            double dShoulderDiameter = MetricThread.ShoulderDiameter.ValueInUnit;
            MetricThread.ThreadLead.SetUnitWithInt(3u);                                             // = P
            double threadLead = MetricThread.ThreadLead.ValueInUnit;
            HeadDiameter.SetUnitWithInt(3u);                                                        // = da
            double diameterHead = HeadDiameter.ValueInUnit;
            MetricThread.ClearanceHoleMiddle.SetUnitWithInt(3u);                                    // = dh
            double dh = MetricThread.ClearanceHoleMiddle.ValueInUnit;
            ClampingLength.SetUnitWithInt(3u);                                                      // = lk
            double clampLength = ClampingLength.ValueInUnit;
            EModuleScrew.SetUnitWithInt(2u);                                                        // = Es
            double EModuleS = EModuleScrew.ValueInUnit;
            EModuleParts.SetUnitWithInt(2u);                                                        // = Ep
            double EModuleP = EModuleParts.ValueInUnit;
            Strength.SetUnitWithInt(2u);                                                            // = sigma_B
            double rmN = Strength.ValueInUnit;
            // AllowedSettling is static and shared by all instances, and its unit set here is the
            // one read for delta_Csb below.
            AllowedSettling.SetUnitWithInt(3u);
            // This sets the unit used by PitchDiameter.ValueInUnit in the radial tilt term, while
            // FVZ reads ValueInSI instead.
            PitchDiameter.SetUnitWithInt(3u);


            // Circle areas from diameters, for example d = 10 gives π/4·100 ≈ 78.54.
            double sectionNom = (Math.PI / 4) * (dNom * dNom);
            double sectionBolt = (Math.PI / 4) * (dBolt * dBolt);                                   // = As
            // Ring area between the head and the clearance hole, for example head 16 and hole 10.5
            // give π/4·(256 − 110.25) ≈ 114.47.
            double sectionNomHead = (Math.PI / 4) * (diameterHead * diameterHead - dh * dh);        // = AK
            // Mean of the core and shoulder diameters, for example 8.16 and 9.03 give 8.595.
            double dshoulder_form = (dBolt + dShoulderDiameter) / 2;
            // Screw compliance as a sum of length/(modulus·area) terms. The first three terms use
            // the screw modulus and the last uses the parts modulus.
            double kN = (1 / EModuleS) * 0.5 * dNom / sectionNom + (1 / EModuleS) * clampLength / sectionBolt
              + 0.5 / EModuleS * dNom / sectionBolt + (1 / EModuleP) * dNom / 3 / sectionNom;

            // Strength times the area of dshoulder_form, reduced by the square-root term that
            // grows with thread lead and mu_complete.
            double fvm = 0.9 * rmN * Math.PI / 4 * dshoulder_form * dshoulder_form /
              Math.Sqrt(1 + 3 * Math.Pow(3 / dshoulder_form * (0.159 * threadLead + 0.577 * mu_complete * dShoulderDiameter), 2));
            // Compliance of the clamped parts, using the ring area under the head.
            double l_Km = clampLength / EModuleP / sectionNomHead;
            // Equals l_Km/(kN + l_Km), which lies between 0 and 1 for positive compliances, so 1 −
            // delta_Cs is kN/(kN + l_Km).
            double delta_Cs = 1 * l_Km / (kN + l_Km);
            // Settling length divided by the total compliance, giving the preload lost to
            // settling.
            double delta_Csb = AllowedSettling.ValueInUnit / (kN + l_Km);
            double TassemblySetting = 0;
            // Selects the brake or basic configuration for the bearing-distance lookups below.
            MotorAddDataConfigEnum add = withBrake ? MotorAddDataConfigEnum.Brake : MotorAddDataConfigEnum.Basic;
            var motorModel = mot.GetPmsmMotorDSModel(withBrake);
            // The A flange is loaded with peak torque. Other flanges use the holding brake torque
            // when a brake is fitted and the continuous stall torque otherwise.
            if (flange == FlangeType.A_FLANGE)
            {
                TassemblySetting = motorModel.PeakTorqueForce.ValueInSI;                            // [Tassembly Setting] = [Nm]
            }
            else
            {
                TassemblySetting = withBrake ? motorModel.HoldingBrakeTorque.ValueInSI :         // [Tassembly Setting] = [Nm]
                  motorModel.ContinousStallTorqueForce.ValueInSI;
            }
            // Screw force used up by transmitting the torque by friction on the pitch circle. For
            // example, 10 Nm, a 0.1 m pitch diameter, mu_T 0.2 and 4 screws give 20/0.08 = 250 N.
            // With zero screws the division gives infinity or NaN.
            double FVZ = 2 * TassemblySetting / (PitchDiameter.ValueInSI * mu_T * NrScrews);        // [FVZ] = N
            double deltaFA = 0;
            double deltaFB = 0;
            // The shaft length and the bearing distances form the lever arm shaftLength/2 +
            // distanceBearingAtoShaft used by the radial terms.
            var shaftLength = mot.GetFlange().ShaftLength;
            shaftLength.SetUnitWithInt(3u);
            var distanceBearingAtoShaft = mot.GetDistanceBearingAtoShaft(add);
            distanceBearingAtoShaft.SetUnitWithInt(3u);
            var distanceBearingAtoBearingB = mot.GetDistanceBearingAtoBearingB(add);
            distanceBearingAtoBearingB.SetUnitWithInt(3u);
            #region motor flange specific calculations

            if (flange == FlangeType.A_FLANGE)
            {
                // These order-code prefixes skip the screw calculation for the radial limit.
                if (mot.GeneralOrderCode.StartsWith("AM801") ||
                    mot.GeneralOrderCode.StartsWith("AM811") ||
                    mot.GeneralOrderCode.StartsWith("AM87") ||
                    mot.GeneralOrderCode.StartsWith("AM88"))
                {
                    // no limit reached from the screws
                    deltaFB = 1e5;
                }
                else
                {
                    // The smaller of the friction slip limit and the tilt limit. The tilt limit
                    // scales the preload margin by half the pitch diameter over the lever arm. A
                    // negative margin is not clamped and gives a negative limit.
                    deltaFB = Math.Min((fvm / kA - delta_Csb - FVZ) * mu_T * NrScrews, ((fvm / kA - delta_Csb - FVZ) / (1 - delta_Cs)) * NrScrews / 2 * PitchDiameter.ValueInUnit / (shaftLength.ValueInUnit / 2 + distanceBearingAtoShaft.ValueInUnit));
                }

                if (mot.GeneralOrderCode.StartsWith("AM801") ||
                    mot.GeneralOrderCode.StartsWith("AM811") ||
                    mot.GeneralOrderCode.StartsWith("AM87"))
                {
                    // no limit reached from the screws
                    deltaFA = 1e5;
                }
                else
                {
                    // For this prefix the axial limit leaves out FVZ and the division by 1 −
                    // delta_Cs and uses the friction factor instead.
                    if (mot.GeneralOrderCode.StartsWith("AM88"))
                    {
                        deltaFA = (fvm / kA - delta_Csb) * mu_T * NrScrews;
                    }
                    else
                    {
                        deltaFA = ((fvm / kA - delta_Csb - FVZ) / (1 - delta_Cs)) * NrScrews;        // considering reduced preload due to delta_Cs
                    }
                }
            }
            else
            {
                if (mot.GeneralOrderCode.StartsWith("AM88"))
                {
                    deltaFB = 10000;
                }
                else
                {
                    // Slip limit scaled by the bearing spacing over the lever arm, so a longer
                    // shaft lowers the allowed radial force.
                    deltaFB = distanceBearingAtoBearingB.ValueInUnit * (fvm / kA - delta_Csb - FVZ) * mu_T / (shaftLength.ValueInUnit / 2 + distanceBearingAtoShaft.ValueInUnit) * NrScrews;
                }

                if (mot.GeneralOrderCode.StartsWith("AM88"))
                {
                    deltaFA = (fvm / kA - delta_Csb) * mu_T * NrScrews;
                }
                else
                {
                    deltaFA = (fvm / kA - delta_Csb - FVZ) / (1 - delta_Cs) * NrScrews;              // considering reduced preload due to delta_Cs
                }
            }

            #endregion
            // Radial limit first and axial second, the order the two getters rely on.
            return (deltaFB, deltaFA);
        }

        /// <summary>
        /// Weighted sum of the numeric data, with lengths scaled by 1000 before the double is cast
        /// to int. It throws if any MDDouble property is null.
        /// </summary>
        public override int GetHashCode()
        {
            return (int)(2 * NrScrews
                + (MetricThread?.GetHashCode() ?? 0)
                + 3 * PitchDiameter.ValueInSI * 1000
                + 5 * HeadDiameter.ValueInSI * 1000
                + 7 * ClampingLength.ValueInSI * 1000
                + 11 * EModuleScrew.ValueInSI
                + 13 * EModuleParts.ValueInSI
                + 17 * Strength.ValueInSI);
        }

        public override bool Equals(object rhs)
        {
            // Requires the exact same runtime type, so a subclass instance never equals a base
            // instance.
            if (rhs == null || GetType() != rhs.GetType())
            {
                return false;
            }
            return Equals(rhs as FlangeScrewingModel);
        }

        public virtual bool Equals(FlangeScrewingModel rhs)
        {
            if (ReferenceEquals(this, rhs))
            {
                return true;
            }
            if (rhs is null)
            {
                return false;
            }

            // Name is not compared, and a null MetricThread on both sides counts as equal. Doubles
            // are compared exactly.
            return NrScrews == rhs.NrScrews
                && MetricThread?.Thread == rhs.MetricThread?.Thread
                && MetricThread?.Depth.ValueInSI == rhs.MetricThread?.Depth.ValueInSI
                && PitchDiameter.ValueInSI == rhs.PitchDiameter.ValueInSI
                && HeadDiameter.ValueInSI == rhs.HeadDiameter.ValueInSI
                && ClampingLength.ValueInSI == rhs.ClampingLength.ValueInSI
                && EModuleScrew.ValueInSI == rhs.EModuleScrew.ValueInSI
                && EModuleParts.ValueInSI == rhs.EModuleParts.ValueInSI
                && Strength.ValueInSI == rhs.Strength.ValueInSI;
        }

        public static bool operator ==(FlangeScrewingModel lhs, FlangeScrewingModel rhs)
        {
            // A null side goes to object.Equals, which is true only when both are null. This keeps
            // the typed Equals from being called on null.
            if ((lhs is null) || (rhs is null))
                return Equals(lhs, rhs);
            return lhs.Equals(rhs);
        }

        public static bool operator !=(FlangeScrewingModel lhs, FlangeScrewingModel rhs)
        {
            return !(lhs == rhs);
        }

        /// <summary>
        /// mu_complete enters the preload formula, mu_T is the friction factor for FVZ and the slip
        /// limits, and kA divides the preload to give the usable value fvm/kA.
        /// </summary>
        static readonly double mu_complete = 0.08;
        static readonly double mu_T = 0.2;
        static readonly MDDouble AllowedSettling = new MDDouble(14.5, new DistanceUnit(DistanceUnit.DistanceUnitEnum.micrometer));
        static readonly double kA = 1.5;
    }
}
