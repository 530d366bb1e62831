/*
 * Holds a generic minimum/maximum pair with an emptiness flag and gives it value equality. Empty
 * ranges equal each other whatever they store, and non-empty ranges compare both bounds through
 * IComparable.CompareTo.
 */
namespace TwinCAT.Scope2.Charting.ChartingBase
{
    using System;

    public class Range<T>
        where T : IComparable, IConvertible
    {
        private T min;
        private T max;

        /// <summary>
        /// Set only by the constructors: true for the parameterless one, false for the bounded one.
        /// </summary>
        private bool empty = true;

        public Range()
        {
            this.empty = true;
            this.min = default(T);
            this.max = default(T);
        }

        /// <summary>
        /// The bounds are stored as given, without ordering them.
        /// </summary>
        public Range(T min, T max)
        {
            this.empty = false;
            this.min = min;
            this.max = max;
        }

        public T Min
        {
            get
            {
                return this.min;
            }
        }

        public T Max
        {
            get
            {
                return this.max;
            }
        }

        public bool Empty
        {
            get
            {
                return this.empty;
            }
        }

        public static bool operator !=(Range<T> range1, Range<T> range2)
        {
            // Checks run in a fixed order: two nulls are equal, one null differs, two empties are
            // equal, one empty differs. Only after that are min and max compared, so the stored
            // bounds of an empty range never matter.
            if ((object)range1 == null && (object)range2 == null)
                return false;
            if (((object)range1 == null) ^ ((object)range2 == null))
                return true;
            if ((range1.empty && range2.empty))
                return false;
            if (range1.empty ^ range2.empty)
                return true;
            return (range1.min.CompareTo(range2.min) != 0) || (range1.max.CompareTo(range2.max) != 0);
        }

        public static bool operator ==(Range<T> range1, Range<T> range2)
        {
            return !(range1 != range2);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            // Objects of type ValueRange are compared with ==; any other object falls back to
            // reference equality.
            if (obj is ValueRange)
                return this == (obj as Range<T>);
            return base.Equals(obj);
        }
    }
}
