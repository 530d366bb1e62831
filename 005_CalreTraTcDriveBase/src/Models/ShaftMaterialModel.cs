/*
 * Builds a shaft material record from a named parameter set and rates a solid round shaft against
 * its fatigue limits under radial force, axial force and torque applied at a lever distance.
 * CreateModel fills the four limits, and callers assign ShaftDiameter afterwards. Every
 * calculation needs the diameter and all four limits to be non-null. Each one reapplies the units
 * first, so that ValueInUnit reads consistently. Calculate gives the combined utilization, and the
 * two Allowed methods invert it for one force while the other loads stay fixed.
 */
using System;
using System.Linq;
using Privalix.TcDriveCommon.Unit;

namespace CalreTra.TcDriveBase.Models
{
    public class ShaftMaterialModel
    {
        #region member
        /// <summary>
        /// Backing field for the diameter, which can only be assigned while it is still null.
        /// </summary>
        private MDDouble shaftDiameter = null;
        #endregion

        #region property
        public string Name { get; private set; }
        public MDDouble ShaftCompressionTensionFatigueLimit { get; private set; }
        public MDDouble ShaftBendingFatigueLimit { get; private set; }
        public MDDouble ShaftTorsionFatigueLimit { get; private set; }
        public MDDouble ShaftShearFatigueLimit { get; private set; }
        /// <summary>
        /// Write-once: once a non-null diameter is stored, later assignments are ignored. Assigning
        /// null leaves the property open for another assignment.
        /// </summary>
        public MDDouble ShaftDiameter { get => shaftDiameter; set { if (shaftDiameter == null) { shaftDiameter = value; } } }
        #endregion

        #region constructor
        /// <summary>
        /// Private, so instances come only from CreateModel.
        /// </summary>
        private ShaftMaterialModel() { }
        #endregion

        #region create
        /// <summary>
        /// Matches parameters by name. Names not listed are ignored, a repeated name keeps its last
        /// value, and limits that are absent stay null.
        /// </summary>
        internal static ShaftMaterialModel CreateModel(ShaftMaterialParametersetType paramSet)
        {
            var result = new ShaftMaterialModel()
            {
                Name = paramSet.ShaftMaterial

            };
            foreach (var param in paramSet.Parameter)
            {
                switch (param.Name)
                {
                    case MotorAddendumDataNameType.ShaftCompressionTensionFatigueLimit:
                        result.ShaftCompressionTensionFatigueLimit = UnitUtil.CreateMDDouble(param.Data);
                        break;
                    case MotorAddendumDataNameType.ShaftBendingFatigueLimit:
                        result.ShaftBendingFatigueLimit = UnitUtil.CreateMDDouble(param.Data);
                        break;
                    case MotorAddendumDataNameType.ShaftTorsionFatigueLimit:
                        result.ShaftTorsionFatigueLimit = UnitUtil.CreateMDDouble(param.Data);
                        break;
                    case MotorAddendumDataNameType.ShaftShearFatigueLimit:
                        result.ShaftShearFatigueLimit = UnitUtil.CreateMDDouble(param.Data);
                        break;
                    default:
                        break;
                }
            }
            // The diameter is still null here, so only the limits get units. It gets its unit
            // later, when a calculation calls this method again.
            result.SetParameterUnits();
            return result;
        }
        #endregion
        #region ToString
        public override string ToString()
        {
            return $"Shaft material '{Name}'";
        }
        #endregion

        #region functions
        /// <summary>
        /// Safe to call repeatedly. It skips null values, which lets it run both before and after
        /// the diameter is known.
        /// </summary>
        private void SetParameterUnits()
        {
            if (ShaftDiameter != null)
            {
                ShaftDiameter.SetUnitWithInt(3u);
            }
            if (ShaftCompressionTensionFatigueLimit != null)
            {
                ShaftCompressionTensionFatigueLimit.SetUnitWithInt(2u);
            }
            if (ShaftBendingFatigueLimit != null)
            {
                ShaftBendingFatigueLimit.SetUnitWithInt(2u);
            }
            if(ShaftTorsionFatigueLimit != null)
            {
                ShaftTorsionFatigueLimit.SetUnitWithInt(2u);
            }
            if (ShaftShearFatigueLimit != null)
            {
                ShaftShearFatigueLimit.SetUnitWithInt(2u);
            }
        }

        /// <summary>
        /// Stresses for a solid circle. With d = 10, the area is 78.54, the bending modulus is
        /// 98.17 (πd³/32) and the polar modulus is 196.35 (πd³/16).
        /// </summary>
        private (double AxialForceStress, double BendingStress, double RadialForceStress, double TorsionalMomentStress) GetMechanicalStress(double Fr, double Fa, double T, double x)
        {
            SetParameterUnits();
            double d = ShaftDiameter.ValueInUnit;
            double sectionArea = 0.25 * Math.PI * d * d;
            double modulusOfSection = 0.125 * sectionArea * d;
            double polarmoduleOfSection = 0.25 * sectionArea * d;
            // convert Nm to Nmm
            double mBending = Fr * x * 1000;

            // Radial force is spread over the whole area as a simple shear stress.
            return (Fa / sectionArea, mBending / modulusOfSection, Fr / sectionArea, T / polarmoduleOfSection);
        }


        /// <summary>
        /// Result is sqrt((axial/limit + bending/limit)² + (shear/limit + torsion/limit)²). Ratios
        /// of 0.3 + 0.4 and 0.2 + 0.3 give sqrt(0.49 + 0.25) ≈ 0.86.
        /// </summary>
        public double Calculate(double Fr, double Fa, double T, double x)
        {
            var (axialStress, bendingStress, shearForceStress, torsionalMomentStress) = GetMechanicalStress(Fr, Fa, T, x);
            return Math.Sqrt(Math.Pow((axialStress / ShaftCompressionTensionFatigueLimit.ValueInUnit) +
            (bendingStress / ShaftBendingFatigueLimit.ValueInUnit), 2) +
            Math.Pow((shearForceStress / ShaftShearFatigueLimit.ValueInUnit) +
            (torsionalMomentStress / ShaftTorsionFatigueLimit.ValueInUnit), 2));
        }

        /// <summary>
        /// Bisects on Fr until Calculate matches the target utilization. The result rises with Fr,
        /// so halving the bracket converges.
        /// </summary>
        public double CalculateAllowedRadialForce(double utilization, double Fa, double T, double x)
        {
            SetParameterUnits();
            double d = ShaftDiameter.ValueInUnit;
            double modulusOfSection = 0.125 * 0.25 * Math.PI * d * d * d;
            double Frmin = 0;
            // Upper bound is the force whose bending stress alone equals twice the bending limit.
            // The lever is floored at 0.001 so that x = 0 does not divide by zero.
            double Frmax = 2 * ShaftBendingFatigueLimit.ValueInUnit * modulusOfSection / Math.Max(Math.Abs(x), 0.001) / 1000;
            double Frmid = (Frmin + Frmax) / 2;
            for (int i = 0; i < 100; i++)
            {
                double utilizationF1 = Calculate(Frmin, Fa, T, x);
                double utilizationF2 = Calculate(Frmid, Fa, T, x);
                double utilizationF3 = Calculate(Frmax, Fa, T, x);
                // Above the target, the answer lies in the lower half; otherwise it lies in the
                // upper half.
                if (utilizationF2 > utilization)
                {
                    Frmax = Frmid;
                }
                else
                {
                    Frmin = Frmid;
                }
                Frmid = (Frmin + Frmax) / 2;
                // Stops once the bracket is narrower than 0.001. Otherwise it gives up after 100
                // halvings and returns the current midpoint.
                if (Frmax - Frmin < 0.001)
                {
                    return Frmid;
                }
            }
            return Frmid;
        }

        /// <summary>
        /// Solves the Calculate formula for Fa in closed form, using Fa = 0 to get the other
        /// stresses.
        /// </summary>
        public double CalculateAllowedAxialForce(double utililzation, double Fr, double T, double x)
        {
            var (axialStress, bendingStress, shearForceStress, torsionalMomentStress) = GetMechanicalStress(Fr, 0, T, x);
            // For u = 1 and a shear-plus-torsion ratio of 0.6, this leaves 1 − 0.36 = 0.64.
            double result = Math.Pow(utililzation, 2) - Math.Pow((shearForceStress / ShaftShearFatigueLimit.ValueInUnit) +
            (torsionalMomentStress / ShaftTorsionFatigueLimit.ValueInUnit), 2);
            if(result < 0)
            {
                // Shear and torsion alone already exceed the target, so no axial force is allowed.
                return 0;
            }
            // Continuing the example, sqrt(0.64) = 0.8, and a bending ratio of 0.5 leaves an axial
            // ratio of 0.3.
            result = Math.Sqrt(result) - (bendingStress / ShaftBendingFatigueLimit.ValueInUnit);
            if(result < 0)
            {
                return 0;
            }
            // Converts the axial ratio back to a force: ratio × axial limit × section area.
            return result * ShaftCompressionTensionFatigueLimit.ValueInUnit * 0.25 * Math.PI * ShaftDiameter.ValueInUnit * ShaftDiameter.ValueInUnit;
        }
        #endregion

        #region compare
        public override int GetHashCode()
        {
            // Weighted sum of the same SI values that Equals compares, truncated to int, so equal
            // models hash equally. Name does not take part.
            return (int)(2 * ShaftCompressionTensionFatigueLimit.ValueInSI + 3 * ShaftBendingFatigueLimit.ValueInSI + 5 * ShaftTorsionFatigueLimit.ValueInSI + 7 * ShaftShearFatigueLimit.ValueInSI + 11 * (ShaftDiameter?.ValueInSI ?? 0) * 1000);
        }
        public override bool Equals(object rhs)
        {
            // Exact type match, so a derived instance never equals a base instance.
            if (rhs == null || GetType() != rhs.GetType())
            {
                return false;
            }
            return Equals(rhs as ShaftMaterialModel);

        }
        public virtual bool Equals(ShaftMaterialModel rhs)
        {
            if (ReferenceEquals(this, rhs))
            {
                return true;
            }
            if (rhs is null)
            {
                return false;
            }
            // Compares the SI values of the limits and the diameter, but not the Name. Two
            // diameters that are both null count as equal.
            return ShaftCompressionTensionFatigueLimit.ValueInSI == rhs.ShaftCompressionTensionFatigueLimit.ValueInSI
                && ShaftBendingFatigueLimit.ValueInSI == rhs.ShaftBendingFatigueLimit.ValueInSI
                && ShaftTorsionFatigueLimit.ValueInSI == rhs.ShaftTorsionFatigueLimit.ValueInSI
                && ShaftShearFatigueLimit.ValueInSI == rhs.ShaftShearFatigueLimit.ValueInSI
                && ShaftDiameter?.ValueInSI == rhs.ShaftDiameter?.ValueInSI;

        }
        public static bool operator ==(ShaftMaterialModel lhs, ShaftMaterialModel rhs)
        {
            if (lhs is null || rhs is null)
            {
                // Two nulls are equal; exactly one null is not.
                return object.Equals(lhs, rhs);
            }
            return lhs.Equals(rhs);
        }
        public static bool operator !=(ShaftMaterialModel lhs, ShaftMaterialModel rhs) => !(lhs == rhs);
        #endregion
    }
}
