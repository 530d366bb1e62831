/*
 * Represents a closed interval of ValueRangeItem bounds, or an empty interval with no bounds.
 * Every bound-taking constructor stores the smaller value as Min and the larger as Max, so callers
 * may pass them in either order. Equality operators compare by value, with all empty ranges equal.
 * GetExtreme merges ranges and items into their enclosing range, and the arithmetic operators
 * scale or shift both bounds into a new instance. Empty or null input yields an empty result
 * rather than an error, except for division by zero.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;

namespace TwinCAT.Scope2.Charting.ChartingBase
{
    /// <summary>
    /// Describes a range of ValueRangeItem values. Provides methods to
    /// perform common operations on regions.
    /// </summary>
    [TypeConverter(typeof(ValueRangeConverter))]
    public class ValueRange
    {
        ValueRangeItem _lower;
        ValueRangeItem _upper;
        /// <summary>
        /// True until a bounds constructor clears it; while set, _lower and _upper are left
        /// unassigned.
        /// </summary>
        bool empty = true;

        public ValueRange(double min, double max)
        {
            empty = false;
            // Swapping keeps Min <= Max: ValueRange(9, 2) stores 2 as Min and 9 as Max.
            if (min <= max)
            {
                _lower = new ValueRangeItem(min);
                _upper = new ValueRangeItem(max);
            }
            else
            {
                _upper = new ValueRangeItem(min);
                _lower = new ValueRangeItem(max);
            }
        }

        public ValueRange(long min, long max)
        {
            empty = false;
            if (min <= max)
            {
                _lower = new ValueRangeItem(min);
                _upper = new ValueRangeItem(max);
            }
            else
            {
                _upper = new ValueRangeItem(min);
                _lower = new ValueRangeItem(max);
            }
        }

        public ValueRange(ulong min, ulong max)
        {
            empty = false;
            if (min <= max)
            {
                _lower = new ValueRangeItem(min);
                _upper = new ValueRangeItem(max);
            }
            else
            {
                _upper = new ValueRangeItem(min);
                _lower = new ValueRangeItem(max);
            }
        }

        public ValueRange(ValueRangeItem min, ValueRangeItem max)
        {
            // An empty item on either side makes the whole range empty and skips assigning bounds.
            empty = min.IsEmpty || max.IsEmpty;
            if (empty)
                return;
            if (min <= max)
            {
                _lower = min;
                _upper = max;
            }
            else
            {
                _upper = min;
                _lower = max;
            }
        }

        public ValueRange(ValueRange vr)
            : this(vr.Min, vr.Max)
        {
        }

        public ValueRangeItem Min
        {
            get { return _lower; }
        }

        public ValueRangeItem Max
        {
            get { return _upper; }
        }

        public ValueRangeItem Difference
        {
            get { return _upper - _lower; }
        }

        public bool Empty
        {
            get { return empty; }
        }

        public ValueRange()
        {
            empty = true;
        }

        public static bool operator !=(ValueRange range1, ValueRange range2)
        {
            // The object casts make these reference tests, so the null checks do not re-enter the
            // overload.
            if (((object)range1) == null && ((object)range2) == null)
                return false;
            if (((object)range1) == null ^ ((object)range2) == null)
                return true;
            // Two empty ranges are equal whatever their fields hold; otherwise both bounds must
            // match under ValueRangeItem's operator.
            if (range1.empty && range2.empty)
                return false;
            if (range1.empty ^ range2.empty)
                return true;
            return (range1._lower != range2._lower) || (range1._upper != range2._upper);
        }

        public static bool operator ==(ValueRange range1, ValueRange range2)
        {
            return !(range1 != range2);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            return base.Equals(obj);
        }

        /// <summary>
        /// Gets the extreme ValueRange of a set of ValueRanges
        /// </summary>

        public static ValueRange GetExtreme(ValueRange Range1, ValueRange Range2)
        {
            // An empty side returns the other argument itself, not a copy. For [1,5] and [3,8] the
            // result is [1,8].
            if (Range1.Empty)
                return Range2;
            if (Range2.Empty)
                return Range1;

            return new ValueRange(
                Range1.Min < Range2.Min ? Range1.Min : Range2.Min,
                Range1.Max > Range2.Max ? Range1.Max : Range2.Max);
        }

        public static ValueRange GetExtreme(params ValueRange[] Ranges)
        {
            // The cast selects the IEnumerable overload; without it, the call would bind back to
            // this params method.
            return GetExtreme((IEnumerable<ValueRange>)Ranges);
        }

        public static ValueRange GetExtreme(ValueRange Range, ValueRangeItem Item)
        {
            // If both are empty, the result is an empty range, because the ValueRangeItem
            // constructor sees empty items.
            if (Range.Empty)
                return new ValueRange(Item, Item);

            if (Item.IsEmpty)
                return Range;

            return new ValueRange(
                Range.Min < Item ? Range.Min : Item,
                Range.Max > Item ? Range.Max : Item);
        }

        public static ValueRange GetExtreme(IEnumerable<ValueRange> Ranges)
        {
            // Starts empty so the first non-empty range is taken as is; an empty sequence returns
            // an empty range, and empty members are ignored.
            ValueRange range = new ValueRange();
            foreach (ValueRange v in Ranges)
            {
                range = GetExtreme(range, v);
            }
            return range;
        }

        /// <summary>
        /// Stretches the ValueRange by a factor.
        /// </summary>

        public static ValueRange operator *(ValueRange Range, double value)
        {
            // Range == null goes through the overloaded operator, which handles null. Scaling is
            // about zero, not the centre: [2,5] * 2 is [4,10] and [2,5] * -2 is [-10,-4].
            if (Range == null || Range.Empty) 
                return new ValueRange();

            ValueRangeItem vri = new ValueRangeItem(value);
            if (value < 0)
                return new ValueRange(Range.Max * vri, Range.Min * vri);
            return new ValueRange(Range.Min * vri, Range.Max * vri);
        }

        /// <summary>
        /// Shrinks the ValueRange by a factor.
        /// </summary>
        
        public static ValueRange operator /(ValueRange Range, double value)
        {
            // Checked first, so zero throws even for a null or empty range.
            if (value == 0)
                throw new DivideByZeroException();

            if (Range == null || Range.Empty) 
                return new ValueRange();
            
            ValueRangeItem vri = new ValueRangeItem(value);
            if (value < 0)
                return new ValueRange(Range.Max / vri, Range.Min / vri);
            return new ValueRange(Range.Min / vri, Range.Max / vri);
        }

        /// <summary>
        /// Shift a range by an amount
        /// </summary>

        public static ValueRange operator +(ValueRange Range, double value)
        {
            if (Range == null || Range.Empty) 
                return new ValueRange();
            
            ValueRangeItem vri = new ValueRangeItem(value);
            // Shifts both bounds by the same amount, so the width is unchanged: [2,5] + 3 is
            // [5,8].
            return new ValueRange(Range.Min + vri, Range.Max + vri);
        }

        /// <summary>
        /// Negative shift of a ValueRange
        /// </summary>
        
        public static ValueRange operator -(ValueRange Range, double value)
        {
            if (Range == null || Range.Empty) 
                return new ValueRange();
            
            ValueRangeItem vri = new ValueRangeItem(value);
            return new ValueRange(Range.Min - vri, Range.Max - vri);
        }

        public override string ToString()
        {
            return Empty ? "Empty" : String.Format("{0} => {1}", Min, Max);
        }
    }

}
