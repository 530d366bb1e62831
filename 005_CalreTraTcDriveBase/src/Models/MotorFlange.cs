/*
 * Builds motor flange models from a parameter set and judges whether a motor flange fits a gearbox
 * flange. CreateMotorFlange picks the quadratic or cylindrical subclass from the construction type
 * text and lets it read its own flange dimension through SetParameter. It then fills the shared
 * dimensions and returns null if a required one is missing. The static IsCompatible compares motor
 * against gearbox dimensions, including the gearbox thread's clearance rule and an optional shaft
 * shoulder check. Equality follows the gearbox models: runtime type first, then the subclass
 * overload adding its own dimension.
 */
using System;
using System.Linq;
using Privalix.TcDriveCommon.Unit;

namespace CalreTra.TcDriveBase.Models
{
    /// <summary>
    /// Unlike the gearbox models, every property has a public setter, so a caller may change a
    /// model after the factory built it.
    /// </summary>
    public abstract class MotorFlangeModel
    {
        protected MotorFlangeModel()
        {

        }

        /// <summary>
        /// Runs before the shared loop; both subclasses read Data from the found entry directly, so
        /// the set must contain the shape's dimension.
        /// </summary>
        protected abstract void SetParameter(FlangeParametersetType paramSet);

        /// <summary>
        /// Expects a FlangeConstructionType entry; its lowercased value must be exactly "quadratic"
        /// or "cylindrical", and anything else, such as "round", returns null.
        /// </summary>
        internal static MotorFlangeModel CreateMotorFlange(FlangeParametersetType paramSet)
        {
            var flangeType = paramSet.Parameter.FirstOrDefault((m) => (m.Name == MotorAddendumDataNameType.FlangeConstructionType)).Data.Value.ToLower();
            MotorFlangeModel model = null;

            if (flangeType == "quadratic")
            {
                model = new QuadraticMotorFlangeModel();
            }
            else if (flangeType == "cylindrical")
            {
                model = new CylindricalMotorFlangeModel();
            }

            if (model == null)
            {
                return null;
            }

            model.SetParameter(paramSet);

            // Later duplicate entries overwrite earlier ones; names not listed here are ignored.
            foreach (MotorAddendumParameterType actParameter in paramSet.Parameter)
            {
                switch (actParameter.Name)
                {
                    case MotorAddendumDataNameType.ShaftDiameter:
                        model.ShaftDiameter = UnitUtil.CreateMDDouble(actParameter.Data);
                        break;
                    case MotorAddendumDataNameType.ShaftLength:
                        model.ShaftLength = UnitUtil.CreateMDDouble(actParameter.Data);
                        break;
                    case MotorAddendumDataNameType.SpigotRingDiameter:
                        model.SpigotRingDiameter = UnitUtil.CreateMDDouble(actParameter.Data);
                        break;
                    case MotorAddendumDataNameType.SpigotRingDepth:
                        model.SpigotRingDepth = UnitUtil.CreateMDDouble(actParameter.Data);
                        break;
                    case MotorAddendumDataNameType.PitchCircleDiameter:
                        model.PitchCircleDiameter = UnitUtil.CreateMDDouble(actParameter.Data);
                        break;
                    case MotorAddendumDataNameType.BoreDiameter:
                        model.BoreDiameter = UnitUtil.CreateMDDouble(actParameter.Data);
                        break;
                    case MotorAddendumDataNameType.FlangeThickness:
                        model.FlangeThickness = UnitUtil.CreateMDDouble(actParameter.Data);
                        break;
                    case MotorAddendumDataNameType.ShaftShoulderDiameter:
                        model.ShaftShoulderDiameter = UnitUtil.CreateMDDouble(actParameter.Data);
                        break;
                    case MotorAddendumDataNameType.DistanceShaftFlange:
                        model.ShaftFlangeDistance = UnitUtil.CreateMDDouble(actParameter.Data);
                        break;
                }
            }

            bool retValue = true;

            // FlangeThickness, ShaftShoulderDiameter and ShaftFlangeDistance are optional and may
            // stay null.
            if (model.SpigotRingDepth == null || model.SpigotRingDiameter == null || model.PitchCircleDiameter == null
                || model.BoreDiameter == null || model.ShaftDiameter == null || model.ShaftLength == null)
            {
                retValue = false;
            }

            if (!retValue)
            {
                return null;
            }

            return model;
        }

        public MDDouble ShaftDiameter { get; set; }
        public MDDouble ShaftLength { get; set; }
        public MDDouble SpigotRingDiameter { get; set; }
        public MDDouble SpigotRingDepth { get; set; }
        public MDDouble PitchCircleDiameter { get; set; }
        public MDDouble BoreDiameter { get; set; }
        public MDDouble FlangeThickness { get; set; }
        public MDDouble ShaftShoulderDiameter { get; set; }
        public MDDouble ShaftFlangeDistance { get; set; }

        public bool IsCompatible(GearboxFlangeModel gearbox)
        {
            return IsCompatible(this, gearbox);
        }

        /// <summary>
        /// Each check is chained with &amp;&amp;, so after the first failure the remaining
        /// comparisons are not evaluated. The required values read here are those the two factories
        /// insist on, including the gearbox thread.
        /// </summary>
        public static bool IsCompatible(MotorFlangeModel motor, GearboxFlangeModel gearbox)
        {
            bool retValue = true;
            // Pitch circles must match exactly as doubles; any difference, however small, fails.
            retValue = retValue && motor.PitchCircleDiameter.ValueInSI == gearbox.PitchCircleDiameter.ValueInSI;
            // The motor's bore must be at least the fine clearance hole of the gearbox thread,
            // e.g. 8.4 mm for M8.
            retValue = retValue && gearbox.Thread.IsPossibleClearanceHole(motor.BoreDiameter);
            // The motor's spigot ring must fit inside the gearbox centre hole in depth and
            // diameter, and the motor shaft must be no longer and no thicker than the gearbox's.
            retValue = retValue && motor.SpigotRingDepth.ValueInSI <= gearbox.CenterHoleDepth.ValueInSI;
            retValue = retValue && motor.SpigotRingDiameter.ValueInSI <= gearbox.CenterHoleDiameter.ValueInSI;
            retValue = retValue && motor.ShaftLength.ValueInSI <= gearbox.ShaftLength.ValueInSI;
            retValue = retValue && motor.ShaftDiameter.ValueInSI <= gearbox.ShaftDiameter.ValueInSI;
            // check possible shaft shoulder interference
            if (motor.ShaftFlangeDistance != null && motor.ShaftShoulderDiameter != null
                && gearbox.ShaftShoulderLength != null && gearbox.ShaftShoulderDiameter != null
                && gearbox.CenterHoleDepth.ValueInSI < motor.ShaftLength.ValueInSI - motor.ShaftFlangeDistance.ValueInSI)
            {
                retValue = retValue && motor.ShaftLength.ValueInSI - motor.ShaftFlangeDistance.ValueInSI >= gearbox.ShaftShoulderLength.ValueInSI;
                retValue = retValue && motor.ShaftShoulderDiameter.ValueInSI > gearbox.ShaftShoulderDiameter.ValueInSI;
            }
            return retValue;
        }

        /// <summary>
        /// Weighted sum of SI values times 1000 with prime weights 2 to 23; optional values count
        /// as 0 when null, and the cast truncates. Subclasses add 31 or 37 times their flange
        /// dimension.
        /// </summary>
        public override int GetHashCode()
        {
            return (int)(2 * ShaftDiameter.ValueInSI * 1000.0 + 3 * ShaftLength.ValueInSI * 1000.0 + 5 * SpigotRingDiameter.ValueInSI * 1000.0 +
                7 * SpigotRingDepth.ValueInSI * 1000.0 + 11 * PitchCircleDiameter.ValueInSI * 1000.0 + 13 * BoreDiameter.ValueInSI * 1000.0 +
                17 * (FlangeThickness?.ValueInSI ?? 0.0) * 1000.0 + 19 * (ShaftShoulderDiameter?.ValueInSI ?? 0.0) * 1000.0 + 23 * (ShaftFlangeDistance?.ValueInSI ?? 0.0) * 1000.0);
        }

        /// <summary>
        /// Returns false for another runtime type, so quadratic and cylindrical motor flanges never
        /// compare equal; the typed overload compares the fields.
        /// </summary>
        public override bool Equals(object rhs)
        {
            if (rhs == null || GetType() != rhs.GetType())
            {
                return false;
            }
            return Equals(rhs as MotorFlangeModel);
        }

        /// <summary>
        /// Compares all nine shared dimensions, the optional ones included; subclasses call it
        /// through base.Equals.
        /// </summary>
        public virtual bool Equals(MotorFlangeModel rhs)
        {
            if (ReferenceEquals(this, rhs))
            {
                return true;
            }

            if (rhs is null)
            {
                return false;
            }

            return ShaftDiameter == rhs.ShaftDiameter && ShaftLength == rhs.ShaftLength && SpigotRingDiameter == rhs.SpigotRingDiameter &&
                SpigotRingDepth == rhs.SpigotRingDepth && PitchCircleDiameter == rhs.PitchCircleDiameter && BoreDiameter == rhs.BoreDiameter &&
                FlangeThickness == rhs.FlangeThickness && ShaftShoulderDiameter == rhs.ShaftShoulderDiameter && ShaftFlangeDistance == rhs.ShaftFlangeDistance;
        }

        public static bool operator ==(MotorFlangeModel lhs, MotorFlangeModel rhs)
        {
            if (lhs is null || rhs is null)
            {
                // The static object.Equals treats two nulls as equal and one null as unequal.
                return Equals(lhs, rhs);
            }
            // Equals(object) compares the runtime types and the subclass's own dimensions too.
            return lhs.Equals((object)rhs);
        }

        public static bool operator !=(MotorFlangeModel lhs, MotorFlangeModel rhs)
        {
            return !(lhs == rhs);
        }
    }

    /// <summary>
    /// Square motor flange with FlangeSideLength; the factory's null check does not cover this
    /// value, but SetParameter needs its entry present.
    /// </summary>
    public class QuadraticMotorFlangeModel : MotorFlangeModel
    {
        public QuadraticMotorFlangeModel() : base()
        {
        }

        protected override void SetParameter(FlangeParametersetType paramSet)
        {
            // Requires a FlangeSideLength entry in the set, since Data is read from the found
            // entry directly.
            MotorAddendumParameterType actParam = paramSet.Parameter.FirstOrDefault((m) => m.Name == MotorAddendumDataNameType.FlangeSideLength);
            FlangeSideLength = UnitUtil.CreateMDDouble(actParam.Data);
        }

        public MDDouble FlangeSideLength { get; set; }

        public override int GetHashCode()
        {
            return base.GetHashCode() + (int)(31 * FlangeSideLength.ValueInSI * 1000.0);
        }

        public override bool Equals(object rhs)
        {
            if (rhs == null || GetType() != rhs.GetType())
            {
                return false;
            }
            return Equals(rhs as QuadraticMotorFlangeModel);
        }

        /// <summary>
        /// Equal when the shared dimensions and the side length both match.
        /// </summary>
        public virtual bool Equals(QuadraticMotorFlangeModel rhs)
        {
            if (ReferenceEquals(this, rhs))
            {
                return true;
            }

            if (rhs is null)
            {
                return false;
            }

            return base.Equals(rhs as MotorFlangeModel) && FlangeSideLength == rhs.FlangeSideLength;
        }

        public static bool operator ==(QuadraticMotorFlangeModel lhs, QuadraticMotorFlangeModel rhs)
        {
            if (lhs is null || rhs is null)
            {
                return Equals(lhs, rhs);
            }
            return lhs.Equals(rhs);
        }

        public static bool operator !=(QuadraticMotorFlangeModel lhs, QuadraticMotorFlangeModel rhs)
        {
            return !(lhs == rhs);
        }
    }

    /// <summary>
    /// Round motor flange; FlangeDiameter is read, hashed with weight 37 and compared like the
    /// quadratic side length.
    /// </summary>
    public class CylindricalMotorFlangeModel : MotorFlangeModel
    {
        public CylindricalMotorFlangeModel() : base()
        {
        }

        protected override void SetParameter(FlangeParametersetType paramSet)
        {
            // Requires a FlangeDiameter entry in the set, since Data is read from the found entry
            // directly.
            MotorAddendumParameterType actParam = paramSet.Parameter.FirstOrDefault((m) => m.Name == MotorAddendumDataNameType.FlangeDiameter);
            FlangeDiameter = UnitUtil.CreateMDDouble(actParam.Data);
        }

        public MDDouble FlangeDiameter { get; set; }

        public override int GetHashCode()
        {
            return base.GetHashCode() + (int)(37 * FlangeDiameter.ValueInSI * 1000.0);
        }

        public override bool Equals(object rhs)
        {
            if (rhs == null || GetType() != rhs.GetType())
            {
                return false;
            }
            return Equals(rhs as CylindricalMotorFlangeModel);
        }

        public virtual bool Equals(CylindricalMotorFlangeModel rhs)
        {
            if (ReferenceEquals(this, rhs))
            {
                return true;
            }

            if (rhs is null)
            {
                return false;
            }

            return base.Equals(rhs as MotorFlangeModel) && FlangeDiameter == rhs.FlangeDiameter;
        }

        public static bool operator ==(CylindricalMotorFlangeModel lhs, CylindricalMotorFlangeModel rhs)
        {
            if (lhs is null || rhs is null)
            {
                return Equals(lhs, rhs);
            }
            return lhs.Equals(rhs);
        }

        public static bool operator !=(CylindricalMotorFlangeModel lhs, CylindricalMotorFlangeModel rhs)
        {
            return !(lhs == rhs);
        }
    }
}
