/*
 * Holds one read-only value per supply kind and returns the one matching a MainSupplyType, with
 * value equality. The indexer maps single-phase DC, single-phase AC and three-phase AC to the
 * first, second and third slot, and equality compares all three slots.
 */
namespace CalreTra.TcDriveBase.Models
{
    using System;
    using System.Collections.Generic;

    internal class DriveTuple<T>
    {
        readonly T Item1;
        readonly T Item2;
        readonly T Item3;

        internal DriveTuple(T x1 = default, T x2 = default, T x3 = default)
        {
            Item1 = x1;
            Item2 = x2;
            Item3 = x3;
        }
        /// <summary>
        /// A one-argument call binds here rather than to the optional-parameter constructor, so
        /// that value fills all three slots.
        /// </summary>
        internal DriveTuple(T x1)
        {
            Item1 = x1;
            Item2 = x1;
            Item3 = x1;
        }
        internal T this[MainSupplyType x]
        {
            get
            {
                if (x == MainSupplyType.PHASE_1_DC) return this.Item1;
                if (x == MainSupplyType.PHASE_1_AC) return this.Item2;
                // Any other supply value falls through to default(T) rather than throwing.
                if (x == MainSupplyType.PHASE_3_AC) return this.Item3;
                else return default(T);
            }
        }

        public override string ToString()
        {
            return Item1.ToString() + " | " + Item2.ToString() + " | " + Item3.ToString();
        }
        public override int GetHashCode()
        {
            return Item1.GetHashCode() * 3 + Item2.GetHashCode() * 5 + Item3.GetHashCode() * 7;
        }
        public override bool Equals(object rhs)
        {
            if (rhs == null || GetType() != rhs.GetType()) return false;
            return Equals(rhs as DriveTuple<T>);
        }
        public bool Equals(DriveTuple<T> rhs)
        {
            if (object.ReferenceEquals(this, rhs)) return true;
            if (Object.ReferenceEquals(rhs, null)) return false;
            // Comparer<T>.Default needs T to implement IComparable or IComparable<T>; otherwise
            // Compare throws ArgumentException.
            return Comparer<T>.Default.Compare(Item1, rhs.Item1) == 0 && Comparer<T>.Default.Compare(Item2, rhs.Item2) == 0 && Comparer<T>.Default.Compare(Item3, rhs.Item3) == 0;
        }
        public static bool operator ==(DriveTuple<T> lhs, DriveTuple<T> rhs)
        {
            // When either side is null, object.Equals returns true only if both are null.
            if (Object.ReferenceEquals(lhs, null) ||
                Object.ReferenceEquals(rhs, null))
                return object.Equals(lhs, rhs);

            return lhs.Equals(rhs);
        }
        public static bool operator !=(DriveTuple<T> lhs, DriveTuple<T> rhs)
        {
            return !(lhs == rhs);
        }
    }
}
