/*
 * Builds drive-side gearbox flange models from a parameter set and describes metric threads, whose
 * size, lead and clearance holes come from a fixed table. CreateGearboxFlangeModel picks the
 * quadratic or cylindrical subclass from the construction type. It then lets the subclass read its
 * own flange dimension through SetParameter and fills the shared shaft, centre-hole, shoulder and
 * pitch-circle values and the thread. It returns null unless every required value is present.
 * Equality runs through Equals(object), which first matches runtime types and then dispatches to
 * the subclass overload; that overload adds its own dimension to the base comparison.
 * MotorFlangeModel.IsCompatible uses the thread's clearance-hole rule to judge whether a motor
 * bolts onto the flange.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Privalix.TcDriveCommon.Unit;

namespace CalreTra.TcDriveBase.Models
{
    /// <summary>
    /// Holds the dimensions common to both flange shapes; instances come from
    /// CreateGearboxFlangeModel, since the constructor is protected and every property setter is
    /// private.
    /// </summary>
    public abstract class GearboxFlangeModel
    {
        protected GearboxFlangeModel()
        {
        }

        /// <summary>
        /// Called by the factory before the shared loop, so the subclass reads its shape-specific
        /// dimension from the same parameter set; a missing entry leaves that dimension null, which
        /// the factory's final check then rejects.
        /// </summary>
        protected abstract void SetParameter(DriveSideFlangeParametersetType type);

        /// <summary>
        /// Expects an entry named FlangeConstructionType in paramSet.Parameter; its lowercased
        /// value is searched for digits to decide the shape. Returns null for an unknown shape or
        /// when a required value is missing.
        /// </summary>
        public static GearboxFlangeModel CreateGearboxFlangeModel(DriveSideFlangeParametersetType paramSet)
        {
            // Takes the first run of digits, e.g. "type1" yields "1"; a value with no digits
            // leaves the match unsuccessful.
            Match m = Regex.Match(paramSet.Parameter.FirstOrDefault((p) => p.Name == GearboxDataNameType.FlangeConstructionType).Data.Value.ToLower(),
                @"\d+");
            // Stays 0 when no digits were found, so such a value falls into the quadratic case
            // below. A digit run too large for an int makes int.Parse throw OverflowException.
            int flangeType = 0;

            if (m.Success)
            {
                flangeType = int.Parse(m.Value);
            }

            GearboxFlangeModel model = null;

            // Example: 0 gives a quadratic flange, 1 a cylindrical one, and 12 hits the default
            // branch and leaves model null.
            switch (flangeType)
            {
                case 0:
                    model = new QuadraticGearboxFlangeModel();
                    break;
                case 1:
                    model = new CylindricalGearboxFlangeModel();
                    break;
                default:
                    break;
            }

            if (model == null)
            {
                return null;
            }

            // Runs before the loop so the shape-specific dimension is in place for the validation
            // at the end.
            model.SetParameter(paramSet);

            string threadSize = "";
            MDDouble threadDepth = null;

            // Each matching entry overwrites the property, so with duplicate names the last one
            // wins; names not listed here are ignored.
            foreach (GearboxParameterType actParameter in paramSet.Parameter)
            {
                switch (actParameter.Name)
                {
                    case GearboxDataNameType.ShaftDiameterDriveSide:
                        model.ShaftDiameter = UnitUtil.CreateMDDouble(actParameter.Data);
                        break;
                    case GearboxDataNameType.ShaftLengthDriveSide:
                        model.ShaftLength = UnitUtil.CreateMDDouble(actParameter.Data);
                        break;
                    case GearboxDataNameType.CenterHoleDiameterDriveSide:
                        model.CenterHoleDiameter = UnitUtil.CreateMDDouble(actParameter.Data);
                        break;
                    case GearboxDataNameType.CenterHoleDepthDriveSide:
                        model.CenterHoleDepth = UnitUtil.CreateMDDouble(actParameter.Data);
                        break;
                    case GearboxDataNameType.ShaftShoulderLengthDriveSide:
                        model.ShaftShoulderLength = UnitUtil.CreateMDDouble(actParameter.Data);
                        break;
                    case GearboxDataNameType.ShaftShoulderDiameterDriveSide:
                        model.ShaftShoulderDiameter = UnitUtil.CreateMDDouble(actParameter.Data);
                        break;
                    case GearboxDataNameType.PitchCircleDiameterDriveSide:
                        model.PitchCircleDiameter = UnitUtil.CreateMDDouble(actParameter.Data);
                        break;
                    case GearboxDataNameType.ThreadSizeDriveSide:
                        // Kept as the raw string, e.g. "M8" or "M1,6", because MetricThread looks
                        // it up by name; it must use the same spelling as the table keys for the
                        // thread's table-backed getters to work.
                        threadSize = actParameter.Data.Value;
                        break;
                    case GearboxDataNameType.ThreadDepthDriveSide:
                        threadDepth = UnitUtil.CreateMDDouble(actParameter.Data);
                        break;
                }
            }

            // A thread is built only when both its name and its depth arrived; otherwise Thread
            // stays null and the check below rejects the model.
            if (!string.IsNullOrEmpty(threadSize) && threadDepth != null)
            {
                model.Thread = new MetricThread(threadSize, threadDepth);
            }

            bool retValue = true;

            // Shoulder length and shoulder diameter are not required here and may stay null; the
            // flange side length or diameter of the model's type is.
            if (model.Thread == null || model.PitchCircleDiameter == null
                || model.CenterHoleDepth == null || model.CenterHoleDiameter == null
                || model.ShaftDiameter == null || model.ShaftLength == null
                || model is QuadraticGearboxFlangeModel q && q.FlangeSideLength == null
                || model is CylindricalGearboxFlangeModel c && c.FlangeDiameter == null)
            {
                retValue = false;
            }

            // Any missing required value yields null rather than a partly filled model, so callers
            // only need a null check.
            if (!retValue)
            {
                return null;
            }

            return model;
        }

        public MDDouble ShaftDiameter { get; private set; }
        public MDDouble ShaftLength { get; private set; }
        public MDDouble CenterHoleDiameter { get; private set; }
        public MDDouble CenterHoleDepth { get; private set; }
        /// <summary>
        /// Shoulder length and diameter are optional; GetHashCode counts them as 0 when null, and
        /// the shoulder check in MotorFlangeModel.IsCompatible is skipped if either is null.
        /// </summary>
        public MDDouble ShaftShoulderLength { get; private set; }
        public MDDouble ShaftShoulderDiameter { get; private set; }
        public MDDouble PitchCircleDiameter { get; private set; }
        public MetricThread Thread { get; private set; }

        /// <summary>
        /// Delegates to the static MotorFlangeModel.IsCompatible so the check gives the same answer
        /// from either side.
        /// </summary>
        public bool IsCompatible(MotorFlangeModel motor)
        {
            return MotorFlangeModel.IsCompatible(motor, this);
        }

        /// <summary>
        /// Weighted sum of the SI values scaled by 1000, each dimension with its own prime factor,
        /// plus the thread's hash; the cast truncates toward zero. Example: a shaft diameter of
        /// 0.02 adds 2 × 0.02 × 1000 = 40. Subclasses add their flange dimension on top.
        /// </summary>
        public override int GetHashCode()
        {
            return Thread.GetHashCode() + (int)(2 * ShaftDiameter.ValueInSI * 1000.0 + 3 * ShaftLength.ValueInSI * 1000.0 +
                5 * CenterHoleDiameter.ValueInSI * 1000.0 + 7 * CenterHoleDepth.ValueInSI * 1000.0 + 11 * PitchCircleDiameter.ValueInSI * 1000.0 +
                13 * (ShaftShoulderDiameter?.ValueInSI ?? 0.0) * 1000.0 + 17 * (ShaftShoulderLength?.ValueInSI ?? 0.0) * 1000.0);
        }

        /// <summary>
        /// Returns false for objects of another runtime type, so a quadratic and a cylindrical
        /// flange with equal shared values never compare equal; the typed overload does the actual
        /// field comparison.
        /// </summary>
        public override bool Equals(object rhs)
        {
            if (rhs == null || GetType() != rhs.GetType())
            {
                return false;
            }
            return Equals(rhs as GearboxFlangeModel);
        }

        /// <summary>
        /// Compares only the shared dimensions and the thread; subclasses call it through
        /// base.Equals and add their own dimension.
        /// </summary>
        public virtual bool Equals(GearboxFlangeModel rhs)
        {
            if (ReferenceEquals(this, rhs))
            {
                return true;
            }

            if (rhs is null)
            {
                return false;
            }

            return ShaftDiameter == rhs.ShaftDiameter && ShaftLength == rhs.ShaftLength && CenterHoleDiameter == rhs.CenterHoleDiameter
                && CenterHoleDepth == rhs.CenterHoleDepth && PitchCircleDiameter == rhs.PitchCircleDiameter && Thread == rhs.Thread
                && ShaftShoulderDiameter == rhs.ShaftShoulderDiameter && ShaftShoulderLength == rhs.ShaftShoulderLength;
        }

        public static bool operator ==(GearboxFlangeModel lhs, GearboxFlangeModel rhs)
        {
            // The static object.Equals handles the null cases: two nulls are equal, one null
            // against an instance is not.
            if (lhs is null || rhs is null)
            {
                return Equals(lhs, rhs);
            }
            // Equals(object) compares the runtime types and the subclass's own dimensions too.
            return lhs.Equals((object)rhs);
        }

        public static bool operator !=(GearboxFlangeModel lhs, GearboxFlangeModel rhs)
        {
            return !(lhs == rhs);
        }
    }

    /// <summary>
    /// Square flange; adds the side length, read from the FlangeSideLengthDriveSide entry.
    /// </summary>
    public class QuadraticGearboxFlangeModel : GearboxFlangeModel
    {
        public QuadraticGearboxFlangeModel() : base()
        {
        }

        protected override void SetParameter(DriveSideFlangeParametersetType paramSet)
        {
            // FirstOrDefault takes the first matching entry; if none exists, FlangeSideLength
            // stays null and the factory rejects the model.
            GearboxParameterType actParam = paramSet.Parameter.FirstOrDefault((p) => p.Name == GearboxDataNameType.FlangeSideLengthDriveSide);
            FlangeSideLength = actParam == null ? null : UnitUtil.CreateMDDouble(actParam.Data);
        }

        public MDDouble FlangeSideLength { get; private set; }

        public override int GetHashCode()
        {
            // Extends the base hash with weight 19 for the side length.
            return base.GetHashCode() + (int)(19 * FlangeSideLength.ValueInSI * 1000.0);
        }

        public override bool Equals(object rhs)
        {
            if (rhs == null || GetType() != rhs.GetType())
            {
                return false;
            }
            return Equals(rhs as QuadraticGearboxFlangeModel);
        }

        /// <summary>
        /// Equal only if the shared dimensions and the side length both match.
        /// </summary>
        public virtual bool Equals(QuadraticGearboxFlangeModel rhs)
        {
            if (ReferenceEquals(this, rhs))
            {
                return true;
            }

            if (rhs is null)
            {
                return false;
            }

            return base.Equals(rhs as GearboxFlangeModel) && FlangeSideLength == rhs.FlangeSideLength;
        }

        /// <summary>
        /// Applies when both operands are statically typed as QuadraticGearboxFlangeModel and goes
        /// straight to the typed Equals overload.
        /// </summary>
        public static bool operator ==(QuadraticGearboxFlangeModel lhs, QuadraticGearboxFlangeModel rhs)
        {
            if (lhs is null || rhs is null)
            {
                return Equals(lhs, rhs);
            }
            return lhs.Equals(rhs);
        }

        public static bool operator !=(QuadraticGearboxFlangeModel lhs, QuadraticGearboxFlangeModel rhs)
        {
            return !(lhs == rhs);
        }
    }

    /// <summary>
    /// Round flange; its extra dimension FlangeDiameter comes from FlangeDiameterDriveSide and is
    /// read, hashed with weight 19 and compared the same way as the quadratic side length.
    /// </summary>
    public class CylindricalGearboxFlangeModel : GearboxFlangeModel
    {
        public CylindricalGearboxFlangeModel() : base()
        {
        }

        protected override void SetParameter(DriveSideFlangeParametersetType paramSet)
        {
            GearboxParameterType actParam = paramSet.Parameter.FirstOrDefault((p) => p.Name == GearboxDataNameType.FlangeDiameterDriveSide);
            FlangeDiameter = actParam == null ? null : UnitUtil.CreateMDDouble(actParam.Data);
        }

        public MDDouble FlangeDiameter { get; private set; }

        public override int GetHashCode()
        {
            return base.GetHashCode() + (int)(19 * FlangeDiameter.ValueInSI * 1000.0);
        }

        public override bool Equals(object rhs)
        {
            if (rhs == null || GetType() != rhs.GetType())
            {
                return false;
            }
            return Equals(rhs as CylindricalGearboxFlangeModel);
        }

        public virtual bool Equals(CylindricalGearboxFlangeModel rhs)
        {
            if (ReferenceEquals(this, rhs))
            {
                return true;
            }

            if (rhs is null)
            {
                return false;
            }

            return base.Equals(rhs as GearboxFlangeModel) && FlangeDiameter == rhs.FlangeDiameter;
        }

        public static bool operator ==(CylindricalGearboxFlangeModel lhs, CylindricalGearboxFlangeModel rhs)
        {
            if (lhs is null || rhs is null)
            {
                return Equals(lhs, rhs);
            }
            return lhs.Equals(rhs);
        }

        public static bool operator !=(CylindricalGearboxFlangeModel lhs, CylindricalGearboxFlangeModel rhs)
        {
            return !(lhs == rhs);
        }
    }

    /// <summary>
    /// Pairs a thread name with a depth; size, lead and clearance holes come from the static table
    /// keyed by that name, so the table-backed getters throw KeyNotFoundException for a name not in
    /// the table.
    /// </summary>
    public class MetricThread
    {
        private MDDouble depth;
        private string thread;

        /// <summary>
        /// Takes the depth as a plain number in millimetres, e.g. new MetricThread("M6", 10) means
        /// a 10 mm depth.
        /// </summary>
        public MetricThread(string thread, double depth) : this(thread, new MDDouble(depth, new DistanceUnit(DistanceUnit.DistanceUnitEnum.millimeter)))
        {
        }

        public MetricThread(string thread, MDDouble depth = null)
        {
            this.thread = thread;
            this.depth = depth;
        }

        public override string ToString()
        {
            // Prints the name and the depth's SI value times 1000, e.g. "M8" with an SI depth of
            // 0.012 gives "M8x12".
            return Thread + "x" + (depth.ValueInSI * 1000).ToString();
        }

        public MDDouble Depth
        {
            get { return depth; }
        }

        public string Thread
        {
            get { return thread; }
        }

        /// <summary>
        /// Shared table lookup used by CoreDiameter and ShoulderDiameter.
        /// </summary>
        private Definition AddDefinition
        {
            get
            {
                return definitions[thread];
            }
        }

        public MDDouble ClearanceHoleFine
        {
            get
            {
                return definitions[Thread].FineClearanceHole;
            }
        }

        public MDDouble ClearanceHoleMiddle
        {
            get
            {
                return definitions[Thread].MiddleClearanceHole;
            }
        }

        public MDDouble ClearanceHoleRough
        {
            get
            {
                return definitions[Thread].RoughClearanceHole;
            }
        }

        /// <summary>
        /// The hole fits when it is at least the fine clearance size, compared in SI values.
        /// Example: M8 has a fine clearance of 8.4 mm, so a 9 mm hole passes and an 8 mm one fails.
        /// </summary>
        public static bool IsPossibleClearanceHole(string thread, MDDouble holeDiameter)
        {
            return definitions[thread].FineClearanceHole.ValueInSI <= holeDiameter.ValueInSI;
        }

        public bool IsPossibleClearanceHole(MDDouble holeDiameter)
        {
            return IsPossibleClearanceHole(thread, holeDiameter);
        }

        /// <summary>
        /// Returns the first entry whose fine-to-rough range contains the diameter, inclusive at
        /// both ends, or null if none does. Example: 9 mm lies in M8's 8.4 to 10.0 range. Where
        /// ranges touch, as at 1.3 mm for M1 and M1,2, the entry met first in the dictionary's
        /// enumeration wins.
        /// </summary>
        public static string GetThreadFromClearanceHole(MDDouble diameter)
        {
            foreach (var kv in definitions)
            {
                if (kv.Value.FineClearanceHole.ValueInSI <= diameter.ValueInSI && kv.Value.RoughClearanceHole.ValueInSI >= diameter.ValueInSI)
                {
                    return kv.Key;
                }
            }

            return null;
        }

        public MDDouble Size
        {
            get
            {
                return definitions[Thread].Size;
            }
        }

        public MDDouble ThreadLead
        {
            get
            {
                return definitions[Thread].StandardThreadLead;
            }
        }

        /// <summary>
        /// Uses MDDouble arithmetic on the table values; for M10 (size 10 mm, lead 1.5 mm) this
        /// gives 10 − 1.2269 × 1.5 ≈ 8.16 mm.
        /// </summary>
        public MDDouble CoreDiameter
        {
            get
            {
                var currentDef = AddDefinition;
                return currentDef.Size - 1.2269 * currentDef.StandardThreadLead;
            }
        }

        /// <summary>
        /// Same form with factor 0.6495; for M10 this gives 10 − 0.6495 × 1.5 ≈ 9.03 mm.
        /// </summary>
        public MDDouble ShoulderDiameter
        {
            get
            {
                var currentDef = AddDefinition;
                return currentDef.Size - 0.6495 * currentDef.StandardThreadLead;
            }
        }

        /// <summary>
        /// One table row; every length in it is stored in millimetres.
        /// </summary>
        internal struct Definition
        {
            internal string Name;
            internal MDDouble Size;
            internal MDDouble FineClearanceHole;
            internal MDDouble MiddleClearanceHole;
            internal MDDouble RoughClearanceHole;
            internal MDDouble StandardThreadLead;

            /// <summary>
            /// f, m and r are the fine, middle and rough clearance holes and h the standard lead,
            /// all in millimetres.
            /// </summary>
            internal Definition(string name, double f, double m, double r, double h)
            {
                Name = name;
                // Parses the name after its leading letter with de-DE rules, where the comma is
                // the decimal separator, so "M1,6" gives 1.6 mm and "M10" gives 10 mm.
                Size = new MDDouble(double.Parse(name.Substring(1), System.Globalization.CultureInfo.GetCultureInfo("de-DE")), new DistanceUnit(DistanceUnit.DistanceUnitEnum.millimeter));
                FineClearanceHole = new MDDouble(f, new DistanceUnit(DistanceUnit.DistanceUnitEnum.millimeter));
                MiddleClearanceHole = new MDDouble(m, new DistanceUnit(DistanceUnit.DistanceUnitEnum.millimeter));
                RoughClearanceHole = new MDDouble(r, new DistanceUnit(DistanceUnit.DistanceUnitEnum.millimeter));
                StandardThreadLead = new MDDouble(h, new DistanceUnit(DistanceUnit.DistanceUnitEnum.millimeter));
            }
        }

        /// <summary>
        /// Each key must equal its Definition name, because lookups go by key while Size is parsed
        /// from the name; a dot spelling such as "M1.6" is not found.
        /// </summary>
        private static readonly Dictionary<string, MetricThread.Definition> definitions = new Dictionary<string, MetricThread.Definition>
        {
            { "M1", new MetricThread.Definition("M1", 1.1, 1.2, 1.3, 0.25) },
            { "M1,2", new MetricThread.Definition("M1,2", 1.3, 1.4, 1.5, 0.25) },
            { "M1,6", new MetricThread.Definition("M1,6", 1.7, 1.8, 2, 0.35) },
            { "M2", new MetricThread.Definition("M2", 2.2, 2.4, 2.6, 0.4) },
            { "M2,5", new MetricThread.Definition("M2,5", 2.7, 2.9, 3.1, 0.45) },
            { "M3", new MetricThread.Definition("M3", 3.2, 3.4, 3.6, 0.5) },
            { "M4", new MetricThread.Definition("M4", 4.3, 4.5, 4.8, 0.7) },
            { "M5", new MetricThread.Definition("M5", 5.3, 5.5, 5.8, 0.8) },
            { "M6", new MetricThread.Definition("M6", 6.4, 6.6, 7.0, 1.0) },
            { "M8", new MetricThread.Definition("M8", 8.4, 9.0, 10.0, 1.25) },
            { "M10", new MetricThread.Definition("M10", 10.5, 11.0, 12.0, 1.5) },
            { "M12", new MetricThread.Definition("M12", 13.0, 13.5, 14.5, 1.75) },
            { "M16", new MetricThread.Definition("M16", 17.0, 17.5, 18.5, 2) },
            { "M20", new MetricThread.Definition("M20", 21.0, 22.0, 24.0, 2.5) },
            { "M24", new MetricThread.Definition("M24", 25.0, 26.0, 28.0, 3) },
            { "M30", new MetricThread.Definition("M30", 31.0, 33.0, 35.0, 3.5) },
            { "M36", new MetricThread.Definition("M36", 37.0, 39.0, 42.0, 4) },
            { "M42", new MetricThread.Definition("M42", 43.0, 45.0, 48.0, 4.5) },
            { "M48", new MetricThread.Definition("M48", 50.0, 52.0, 56.0, 5.0) },
            { "M56", new MetricThread.Definition("M56", 58.0, 62.0, 66.0, 5.5) },
            { "M64", new MetricThread.Definition("M64", 66.0, 70.0, 74.0, 6.0) }
        };

        /// <summary>
        /// Twice the name's hash plus three times the SI depth scaled by 1000 and truncated.
        /// </summary>
        public override int GetHashCode()
        {
            return 2 * Thread.GetHashCode() + (int)(3 * Depth.ValueInSI * 1000.0);
        }

        public override bool Equals(object rhs)
        {
            if (rhs == null || GetType() != rhs.GetType())
            {
                return false;
            }
            return Equals(rhs as MetricThread);
        }

        /// <summary>
        /// Two threads are equal when name and depth match; the table values play no part.
        /// </summary>
        public virtual bool Equals(MetricThread rhs)
        {
            if (ReferenceEquals(this, rhs))
            {
                return true;
            }

            if (rhs is null)
            {
                return false;
            }

            return Depth == rhs.Depth && Thread == rhs.Thread;
        }

        public static bool operator ==(MetricThread lhs, MetricThread rhs)
        {
            if (lhs is null || rhs is null)
            {
                // The static object.Equals treats two nulls as equal and one null as unequal.
                return Equals(lhs, rhs);
            }
            return lhs.Equals(rhs);
        }

        public static bool operator !=(MetricThread lhs, MetricThread rhs)
        {
            return !(lhs == rhs);
        }
    }
}
