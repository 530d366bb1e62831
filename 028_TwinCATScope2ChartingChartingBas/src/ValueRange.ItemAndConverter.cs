/*
 * Holds one number of kind double, long or ulong behind a type tag, so that comparisons and
 * arithmetic across those kinds do not first turn everything into double. Each binary operator
 * dispatches first on the right operand's tag and then on the left's, and builds its result
 * through the constructors, so a double result that is a whole number inside the long range comes
 * back tagged Long. A default instance is tagged Empty: comparisons give it fixed answers, while
 * arithmetic returns Empty or throws depending on which side it is on. ValueRangeConverter lets
 * the property grid and designer serialization write a ValueRange as "min; max" text or as a
 * constructor call, and parse such text back.
 */
using System;
using System.Linq;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Reflection;

namespace TwinCAT.Scope2.Charting.ChartingBase
{
    /// <summary>
    /// Only the field that matches _valType holds the value, and the constructors zero the other
    /// fields; Equals depends on that, because it compares every field.
    /// </summary>
    public struct ValueRangeItem
    {
        double _valueD;
        long _valueL;
        ulong _valueUL;
        /// <summary>
        /// Empty is 0, so default(ValueRangeItem) and new ValueRangeItem() are Empty without any
        /// constructor running, and no constructor ever sets Empty itself.
        /// </summary>
        enum RangeType { Empty = 0, Double = 1, Long = 2, Ulong = 3}
        RangeType _valType ;
        /// <summary>
        /// Whole numbers strictly inside the long range are stored as Long, so 3.0 becomes Long 3,
        /// while 2.5, NaN, the infinities and values at or beyond the long limits stay Double.
        /// </summary>
        public ValueRangeItem(double val)
        {
            if (val > long.MinValue && val < long.MaxValue && (val % 1) == 0)
            {
                _valType = RangeType.Long;
                _valueD = 0;
                _valueL = (long)val;
            }
            else
            {
                _valType = RangeType.Double;
                _valueD = val;
                _valueL = 0;
            }
            _valueUL = 0;
        }

        public ValueRangeItem(long val)
        {
            _valType = RangeType.Long;
            _valueL = val;
            _valueD = 0;
            _valueUL = 0;
        }
        /// <summary>
        /// A ulong keeps its own tag, so values above long.MaxValue are held exactly instead of
        /// being rounded to double.
        /// </summary>
        public ValueRangeItem(ulong val)
        {
            _valType = RangeType.Ulong;
            _valueUL = val;
            _valueD = 0;
            _valueL = 0;
        }
        /// <summary>
        /// True only for default instances, which includes the Empty results that some operators
        /// return; SetZero does not change the tag.
        /// </summary>
        public bool IsEmpty => (_valType == RangeType.Empty);
        /// <summary>
        /// Widens the stored field to double, so longs and ulongs beyond 2^53 can lose their low
        /// digits; Empty reads as 0.0.
        /// </summary>
        public double ExplicitDouble
        {
            get
            {
                switch (_valType)
                {
                    case RangeType.Double: return _valueD;
                    case RangeType.Long : return _valueL;
                    case RangeType.Ulong: return _valueUL;
                }
                return 0.0;
            }
        }
        /// <summary>
        /// A Double is truncated toward zero, so 2.9 gives 2; Empty reads as 0.
        /// </summary>
        public long ExplicitLong
        {
            get
            {
                switch (_valType)
                {
                    case RangeType.Double: return (long)_valueD;
                    case RangeType.Long: return _valueL;
                    case RangeType.Ulong: return (long)_valueUL;
                }
                return 0;

            }
        }
        /// <summary>
        /// Empty reads as decimal zero; converting a NaN or infinite double to decimal throws
        /// OverflowException.
        /// </summary>
        public decimal ExplicitDecimal
        {
            get
            {
                switch (_valType)
                {
                    case RangeType.Double: return (decimal)_valueD;
                    case RangeType.Long: return (decimal)_valueL;
                    case RangeType.Ulong: return (decimal)_valueUL;
                }
                return decimal.Zero;

            }
        }


        /// <summary>
        /// A Double goes back through the double constructor, a negative Long is negated, a Ulong
        /// is copied unchanged, and Empty stays Empty.
        /// </summary>
        public ValueRangeItem Abs
        {
            get
            {
                switch (_valType)
                {
                    case RangeType.Double: return new ValueRangeItem(Math.Abs(_valueD));
                    case RangeType.Long: return new ValueRangeItem((_valueL<0)?-_valueL:_valueL) ;
                    case RangeType.Ulong: return new ValueRangeItem(_valueUL);
                }
                return this;

            }
        }
        /// <summary>
        /// A Ulong is cast to long before negation, so its result is tagged Long, e.g. 7UL gives
        /// Long -7; Empty is returned as it is.
        /// </summary>
        public ValueRangeItem Negative
        {
            get
            {
                switch (_valType)
                {
                    case RangeType.Double: return new ValueRangeItem(-_valueD);
                    case RangeType.Long: return new ValueRangeItem(-_valueL);
                    case RangeType.Ulong: return new ValueRangeItem(-((long)_valueUL));
                }
                return this;

            }
        }
        /// <summary>
        /// Clears all three value fields but keeps _valType, so a Double becomes 0.0 and an Empty
        /// stays Empty; as a mutating struct method it changes only the variable it is called on,
        /// not copies of it.
        /// </summary>
        internal void SetZero()
        {
            _valueD = 0.0;
            _valueL = 0;
            _valueUL = 0;
        }
        /// <summary>
        /// Formats the stored field with the current culture, so 2.5 may print as "2,5"; Empty
        /// prints the word Empty.
        /// </summary>
        public override string ToString()
        {
            if (IsEmpty)
                return "Empty";
            switch (_valType)
            {
                case RangeType.Double:
                    return _valueD.ToString();
                case RangeType.Long:
                    return _valueL.ToString();
                case RangeType.Ulong:
                    return _valueUL.ToString();
            }
            return base.ToString();
        }

        /// <summary>
        /// Returns a negative, zero or positive result for any two typed values, choosing how to
        /// compare from the pair of tags so that longs and ulongs are compared exactly where
        /// possible; if either side is Empty the switches fall through and the result is -2.
        /// </summary>
        public int Compare(ValueRangeItem v2)
        {
            switch (v2._valType)
            {
                case RangeType.Double:
                    switch (_valType)
                    {
                        case RangeType.Double:
                            return _valueD.CompareTo(v2._valueD);
                        case RangeType.Long:
                            // A double that is a whole number inside the long range is compared as
                            // a long, so large longs are not rounded to double; otherwise both
                            // sides are compared as doubles, e.g. Long 5 against Double 5.5
                            // compares 5.0 with 5.5 and gives -1.
                            return ((v2._valueD > long.MinValue) && (v2._valueD < long.MaxValue) && (v2._valueD % 1 == 0))
                                 ? _valueL.CompareTo((long)v2._valueD)
                                 : ExplicitDouble.CompareTo(v2._valueD);
                        case RangeType.Ulong:
                            // The same idea for a ulong: a whole, non-negative double below
                            // ulong.MaxValue is cast to ulong, and anything else is compared as
                            // double.
                            return ((v2._valueD >= 0) && (v2._valueD < ulong.MaxValue) && (v2._valueD % 1 == 0))
                                 ? _valueUL.CompareTo((ulong)v2._valueD)
                                 : ExplicitDouble.CompareTo(v2._valueD);
                    }
                    break;
                case RangeType.Long:
                    switch (_valType)
                    {
                        case RangeType.Double:
                            return _valueD.CompareTo((double)v2._valueL);
                        case RangeType.Long:
                            return _valueL.CompareTo(v2._valueL);
                        case RangeType.Ulong:
                            // A negative long is smaller than every ulong, so the answer is 1
                            // without a cast; otherwise both sides are compared as ulong.
                            return (v2._valueL < 0) ? 1 : _valueUL.CompareTo((ulong)v2._valueL);
                    }
                    break;
                case RangeType.Ulong:
                    switch (_valType)
                    {
                        case RangeType.Double:
                            return _valueD.CompareTo((double)v2._valueUL);
                        case RangeType.Long:
                            return _valueL.CompareTo((long)v2._valueUL);
                        case RangeType.Ulong:
                            return _valueUL.CompareTo(v2._valueUL);
                    }
                    break;
            }
            return -2;
        }
        /// <summary>
        /// Uses ValueType's field-by-field equality, so unlike == it also compares tags: Ulong 5
        /// and Long 5 are == because Compare gives 0, but they are not Equals.
        /// </summary>
        public override bool Equals(object obj)
        {
            return base.Equals(obj);
        }
        /// <summary>
        /// Hashes the fields as ValueType does, so it agrees with Equals, not with ==.
        /// </summary>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
        /// <summary>
        /// Goes through Compare, so two Empty items are not == because Compare gives -2, and != is
        /// true for them.
        /// </summary>
        public static bool operator ==(ValueRangeItem v1, ValueRangeItem v2) { return v1.Compare(v2) == 0; }
        public static bool operator !=(ValueRangeItem v1, ValueRangeItem v2) { return v1.Compare(v2) != 0; }
        /// <summary>
        /// Two Empty items go to the double overload with 0.0, where Compare gives -2, so the
        /// result is true; Empty on the left alone gives false, and Empty on the right alone gives
        /// true.
        /// </summary>
        public static bool operator <=(ValueRangeItem v1, ValueRangeItem v2)
        {

            if ((v1._valType == RangeType.Empty) && (v2._valType == RangeType.Empty))
                return v1 <= v2.ExplicitDouble;
            if (v1._valType == RangeType.Empty)
                return false;
            if (v2._valType == RangeType.Empty)
                return true;
            return v1.Compare(v2) <= 0;
        }
        /// <summary>
        /// For two Empty items the double overload gives false here, because -2 &gt;= 0 fails; the
        /// one-sided Empty cases answer as in &lt;=.
        /// </summary>
        public static bool operator >=(ValueRangeItem v1, ValueRangeItem v2)
        {

            if ((v1._valType == RangeType.Empty) && (v2._valType == RangeType.Empty))
                return v1 >= v2.ExplicitDouble;
            if (v1._valType == RangeType.Empty)
                return false;
            if (v2._valType == RangeType.Empty)
                return true;
            return v1.Compare(v2) >= 0;
        }
        /// <summary>
        /// For two Empty items this gives true, because -2 &lt; 0; Empty on the left alone gives
        /// false, and Empty on the right alone gives true.
        /// </summary>
        public static bool operator <(ValueRangeItem v1, ValueRangeItem v2)
        {

            if ((v1._valType == RangeType.Empty) && (v2._valType == RangeType.Empty))
                return v1 < v2.ExplicitDouble;
            if (v1._valType == RangeType.Empty)
                return false;
            if (v2._valType == RangeType.Empty)
                return true;
            return v1.Compare(v2) < 0;
        }
        /// <summary>
        /// For two Empty items this gives false, because -2 &gt; 0 fails; the one-sided Empty cases
        /// answer as in &lt;.
        /// </summary>
        public static bool operator >(ValueRangeItem v1, ValueRangeItem v2)
        {

            if ((v1._valType == RangeType.Empty) && (v2._valType == RangeType.Empty))
                return v1 > v2.ExplicitDouble;
            if (v1._valType == RangeType.Empty)
                return false;
            if (v2._valType == RangeType.Empty)
                return true;
            return v1.Compare(v2) > 0;
        }
        /// <summary>
        /// The double passes through the double constructor, so 4.0 is compared as Long 4; there is
        /// no Empty check, so an Empty left side gets -2 from Compare, which makes &lt; and &lt;=
        /// true and &gt; and &gt;= false.
        /// </summary>
        public static bool operator <=(ValueRangeItem v1, double val)
        {
            ValueRangeItem v2 = new ValueRangeItem(val);
            return v1.Compare(v2) <= 0;
        }
        public static bool operator >=(ValueRangeItem v1, double val)
        {
            ValueRangeItem v2 = new ValueRangeItem(val);
            return v1.Compare(v2) >= 0;
        }
        public static bool operator <(ValueRangeItem v1, double val)
        {
            ValueRangeItem v2 = new ValueRangeItem(val);
            return v1.Compare(v2) < 0;
        }
        public static bool operator >(ValueRangeItem v1, double val)
        {
            ValueRangeItem v2 = new ValueRangeItem(val);
            return v1.Compare(v2) > 0;
        }
        // Same methods for long var
        public static bool operator <=(ValueRangeItem v1, long val)
        {
            ValueRangeItem v2 = new ValueRangeItem(val);
            return v1.Compare(v2) <= 0;
        }
        public static bool operator >=(ValueRangeItem v1, long val)
        {
            ValueRangeItem v2 = new ValueRangeItem(val);
            return v1.Compare(v2) >= 0;
        }
        public static bool operator <(ValueRangeItem v1, long val)
        {
            ValueRangeItem v2 = new ValueRangeItem(val);
            return v1.Compare(v2) < 0;
        }
        public static bool operator >(ValueRangeItem v1, long val)
        {
            ValueRangeItem v2 = new ValueRangeItem(val);
            return v1.Compare(v2) > 0;
        }
        // Same methods for ulong var
        public static bool operator <=(ValueRangeItem v1, ulong val)
        {
            // The ulong keeps its Ulong tag, so values above long.MaxValue compare exactly against
            // a Ulong item.
            ValueRangeItem v2 = new ValueRangeItem(val);
            return v1.Compare(v2) <= 0;
        }
        public static bool operator >=(ValueRangeItem v1, ulong val)
        {
            ValueRangeItem v2 = new ValueRangeItem(val);
            return v1.Compare(v2) >= 0;
        }
        public static bool operator <(ValueRangeItem v1, ulong val)
        {
            ValueRangeItem v2 = new ValueRangeItem(val);
            return v1.Compare(v2) < 0;
        }
        public static bool operator >(ValueRangeItem v1, ulong val)
        {
            ValueRangeItem v2 = new ValueRangeItem(val);
            return v1.Compare(v2) > 0;
        }
        /// <summary>
        /// A Double on either side gives a double difference that goes back through the double
        /// constructor, and two longs give a long. Mixed long and ulong cases work on magnitudes,
        /// so a result that turns negative comes back as Long. Empty on the right returns Empty;
        /// Empty on the left with a typed right side falls through to InvalidCastException.
        /// </summary>
        public static ValueRangeItem operator -(ValueRangeItem v1, ValueRangeItem v2)
        {
            switch (v2._valType)
            {
                case RangeType.Double:
                    switch (v1._valType)
                    {
                        case RangeType.Double: return new ValueRangeItem(v1._valueD - v2._valueD);
                        case RangeType.Long: return new ValueRangeItem(v1._valueL - v2._valueD);
                        case RangeType.Ulong: return new ValueRangeItem(v1._valueUL - v2._valueD);
                    }
                    break;
                case RangeType.Long:
                    switch (v1._valType)
                    {
                        case RangeType.Double: return new ValueRangeItem(v1._valueD - v2._valueL);
                        case RangeType.Long: return new ValueRangeItem(v1._valueL - v2._valueL);
                        case RangeType.Ulong:
                            // Ulong minus a non-negative long: 3UL - 5L sets v to 5, 3 is not
                            // greater, so the result is Long -(5 - 3) = -2; equal values give Long
                            // 0.
                            if (v2._valueL >= 0)
                            {
                                ulong v = (ulong)v2._valueL;
                                return (v1._valueUL > v)
                                    ? new ValueRangeItem(v1._valueUL - v)
                                    : new ValueRangeItem(-(long)(v - v1._valueUL));
                            }
                            // Subtracting a negative long adds its magnitude, so 3UL - (-2L) gives
                            // Ulong 5.
                            ulong vpos = (ulong)-v2._valueL;
                            return new ValueRangeItem(v1._valueUL + vpos);
                    }
                    break;
                case RangeType.Ulong:
                    switch (v1._valType)
                    {
                        case RangeType.Double: return new ValueRangeItem(v1._valueD - v2._valueUL);
                        case RangeType.Long:
                            // A non-negative long minus a ulong mirrors the case above: 7L - 4UL
                            // gives Ulong 3, and 4L - 7UL gives Long -3.
                            if (v1._valueL >= 0)
                            {
                                ulong v = (ulong)v1._valueL;
                                return (v > v2._valueUL)
                                    ? new ValueRangeItem(v - v2._valueUL)
                                    : new ValueRangeItem(-(long)(v2._valueUL - v));
                            }
                            // A negative long minus a ulong adds the two magnitudes, so -3L - 4UL
                            // gives 7 and then Long -7; a magnitude past long.MaxValue does not
                            // fit a long, so it is returned as a negative double.
                            ulong vneg = (ulong)(-v1._valueL) + v2._valueUL;
                            if (vneg > long.MaxValue)
                                return new ValueRangeItem(-(double)vneg);
                            return new ValueRangeItem(-(long)vneg);
                        case RangeType.Ulong:
                            // The result stays Ulong when it is not negative; otherwise it is the
                            // negated difference as Long, so 2UL - 5UL gives Long -3.
                            return (v1._valueUL >= v2._valueUL)
                                ? new ValueRangeItem(v1._valueUL - v2._valueUL)
                                : new ValueRangeItem(-(long)(v2._valueUL - v1._valueUL));
                    }
                    break;
                default: return new ValueRangeItem();
            }
            // Reached only when the left side is Empty and the right side is typed.
            throw new InvalidCastException();
        }
        /// <summary>
        /// A Double on either side divides as double. Integer pairs use integer division, which
        /// truncates toward zero (7L / 2L gives Long 3) and throws DivideByZeroException for a zero
        /// divisor. Empty is handled as in operator -.
        /// </summary>
        public static ValueRangeItem operator /(ValueRangeItem v1, ValueRangeItem v2)
        {
            switch (v2._valType)
            {
                case RangeType.Double:
                    switch (v1._valType)
                    {
                        case RangeType.Double: return new ValueRangeItem(v1._valueD / v2._valueD);
                        case RangeType.Long: return new ValueRangeItem(v1._valueL / v2._valueD);
                        case RangeType.Ulong: return new ValueRangeItem(v1._valueUL / v2._valueD);
                    }
                    break;
                case RangeType.Long:
                    switch (v1._valType)
                    {
                        case RangeType.Double: return new ValueRangeItem(v1._valueD / v2._valueL);
                        case RangeType.Long: return new ValueRangeItem(v1._valueL / v2._valueL);
                        case RangeType.Ulong:
                            // A positive long divisor divides as ulong; a zero or negative divisor
                            // casts the dividend to long and divides as long, so 6UL / -2L gives
                            // Long -3.
                            if (v2._valueL > 0)
                                return new ValueRangeItem(v1._valueUL / (ulong)v2._valueL);
                            return new ValueRangeItem((long)v1._valueUL / v2._valueL);
                    }
                    break;
                case RangeType.Ulong:
                    switch (v1._valType)
                    {
                        case RangeType.Double: return new ValueRangeItem(v1._valueD / v2._valueUL);
                        case RangeType.Long:
                            // A positive long dividend divides as ulong; zero or a negative value
                            // divides as long with the ulong cast to long, so -6L / 3UL gives Long
                            // -2.
                            if (v1._valueL > 0)
                                return new ValueRangeItem((ulong)v1._valueL / v2._valueUL);
                            return new ValueRangeItem(v1._valueL / (long)v2._valueUL);
                        case RangeType.Ulong: return new ValueRangeItem(v1._valueUL / v2._valueUL);
                    }
                    break;
                default:
                    return new ValueRangeItem();
            }
            throw new InvalidCastException();
        }
        /// <summary>
        /// Returns a plain double instead of an item; Empty gives NaN.
        /// </summary>
        public static double operator /(ValueRangeItem v1, double v2)
        {
            switch (v1._valType)
            {
                case RangeType.Double: return (v1._valueD / v2);
                case RangeType.Long: return (v1._valueL / v2);
                case RangeType.Ulong: return (v1._valueUL / v2);
            }
            return double.NaN;
        }
        /// <summary>
        /// A Long item gives an exact integer quotient when the division is even and a double
        /// otherwise: Long 6 / 2 gives 3, and Long 7 / 2 gives 3.5. For Long and Ulong items a zero
        /// divisor throws DivideByZeroException in the remainder test.
        /// </summary>
        public static double operator /(ValueRangeItem v1, long v2)
        {
            switch (v1._valType)
            {
                case RangeType.Double: return (v1._valueD / v2);
                case RangeType.Long:
                    if ((v1._valueL % v2) != 0)
                        return ((double)v1.ExplicitDouble / v2);
                    return (v1._valueL / v2);
                case RangeType.Ulong:
                    // The remainder test uses the value cast to long; when the remainder is zero,
                    // the ulong magnitude is divided and negated for a negative divisor, so Ulong
                    // 9 / -3 gives -3.0.
                    if ((v1.ExplicitLong % v2) != 0)
                        return ((double)v1.ExplicitDouble / v2);
                    if (v2 > 0)
                        return (v1._valueUL / (ulong)v2);
                    return -(double)(v1._valueUL / (ulong)(-v2));
            }
            return double.NaN;
        }
        /// <summary>
        /// Follows the same plan as the long overload: Long -8 / 4UL has no remainder, so 8 is
        /// divided by 4 and negated to -2.0, while Long 7 / 2UL gives 3.5.
        /// </summary>
        public static double operator /(ValueRangeItem v1, ulong v2)
        {
            switch (v1._valType)
            {
                case RangeType.Double: return (v1._valueD / v2);
                case RangeType.Long:
                    if (v1._valueL % (long)v2 != 0)
                        return ((double)v1.ExplicitDouble / v2);
                    if (v1._valueL > 0)
                        return ((ulong)v1._valueL / v2);
                    return -(double)((ulong)(-v1._valueL) / v2);
                case RangeType.Ulong:
                    if ((v1._valueUL % v2) != 0)
                        return (v1.ExplicitDouble / v2);
                    return (v1._valueUL / v2);
            }
            return double.NaN;
        }
        /// <summary>
        /// A Double on either side multiplies as double and goes back through the double
        /// constructor, and integer pairs multiply as integers. Mixed long and ulong pairs use
        /// ulong arithmetic when the signed side is positive and long arithmetic otherwise, so 3UL
        /// * -2L gives Long -6. Empty is handled as in operator -.
        /// </summary>
        public static ValueRangeItem operator *(ValueRangeItem v1, ValueRangeItem v2)
        {
            switch (v2._valType)
            {
                case RangeType.Double:
                    switch (v1._valType)
                    {
                        case RangeType.Double: return new ValueRangeItem(v1._valueD * v2._valueD);
                        case RangeType.Long: return new ValueRangeItem(v1._valueL * v2._valueD);
                        case RangeType.Ulong: return new ValueRangeItem(v1._valueUL * v2._valueD);
                    }
                    break;
                case RangeType.Long:
                    switch (v1._valType)
                    {
                        case RangeType.Double: return new ValueRangeItem(v1._valueD * v2._valueL);
                        case RangeType.Long: return new ValueRangeItem(v1._valueL * v2._valueL);
                        case RangeType.Ulong:
                            if (v2._valueL > 0)
                                return new ValueRangeItem(v1._valueUL * (ulong)v2._valueL);
                            return new ValueRangeItem((long)v1._valueUL * v2._valueL);
                    }
                    break;
                case RangeType.Ulong:
                    switch (v1._valType)
                    {
                        case RangeType.Double: return new ValueRangeItem(v1._valueD * v2._valueUL);
                        case RangeType.Long:
                            if (v1._valueL > 0)
                                return new ValueRangeItem((ulong)v1._valueL * v2._valueUL);
                            return new ValueRangeItem(v1._valueL * (long)v2._valueUL);
                        case RangeType.Ulong: return new ValueRangeItem(v1._valueUL * v2._valueUL);
                    }
                    break;
                default:
                    return new ValueRangeItem();
            }
            throw new InvalidCastException();
        }
        /// <summary>
        /// Returns a plain double; Empty gives NaN.
        /// </summary>
        public static double operator *(ValueRangeItem v1, double v2)
        {
            switch (v1._valType)
            {
                case RangeType.Double: return (v1._valueD * v2);
                case RangeType.Long: return (v1._valueL * v2);
                case RangeType.Ulong: return (v1._valueUL * v2);
            }
            return double.NaN;
        }
        /// <summary>
        /// A Ulong item is multiplied after a cast to long; a factor that is not positive is
        /// multiplied by its magnitude and the result negated, so Ulong 3 * -2 gives -6.0.
        /// </summary>
        public static double operator *(ValueRangeItem v1, long v2)
        {
            switch (v1._valType)
            {
                case RangeType.Double: return (v1._valueD * v2);
                case RangeType.Long: return (v1._valueL * v2);
                case RangeType.Ulong:
                    if (v2 > 0)
                        return (ulong)((long)v1._valueUL * v2);
                    return -(double)((ulong)((long)v1._valueUL * -v2));
            }
            return double.NaN;
        }
        /// <summary>
        /// A positive Long item multiplies as long and the product is cast to ulong; otherwise the
        /// magnitude is multiplied and the result negated, so Long -4 * 3UL gives -12.0.
        /// </summary>
        public static double operator *(ValueRangeItem v1, ulong v2)
        {
            switch (v1._valType)
            {
                case RangeType.Double: return (v1._valueD * v2);
                case RangeType.Long:
                    if (v1._valueL > 0)
                        return (ulong)(v1._valueL * (long)v2);
                    return -(double)((ulong)(-v1._valueL * (long)v2));
                case RangeType.Ulong: return (v1._valueUL * v2);
            }
            return double.NaN;
        }

        /// <summary>
        /// Uses the same dispatch as operator -: Empty on the right returns Empty, and Empty on the
        /// left with a typed right side throws InvalidCastException.
        /// </summary>
        public static ValueRangeItem operator +(ValueRangeItem v1, ValueRangeItem v2)
        {
            switch (v2._valType)
            {
                case RangeType.Double:
                    switch (v1._valType)
                    {
                        case RangeType.Double: return new ValueRangeItem(v1._valueD + v2._valueD);
                        case RangeType.Long: return new ValueRangeItem(v1._valueL + v2._valueD);
                        case RangeType.Ulong: return new ValueRangeItem(v1._valueUL + v2._valueD);
                    }
                    break;
                case RangeType.Long:
                    switch (v1._valType)
                    {
                        case RangeType.Double: return new ValueRangeItem(v1._valueD + v2._valueL);
                        case RangeType.Long: return new ValueRangeItem(v1._valueL + v2._valueL);
                        case RangeType.Ulong:
                            // Ulong plus long: a positive long adds as ulong. Otherwise its
                            // magnitude is subtracted while it is smaller than the ulong, which
                            // keeps Ulong; else the sum is taken as a long. So 5UL + (-3L) gives
                            // Ulong 2, and 3UL + (-5L) gives Long -2.
                            if (v2._valueL > 0)
                                return new ValueRangeItem(v1._valueUL + (ulong)v2._valueL);
                            ulong vpos = (ulong)(-v2._valueL);
                            if (vpos < v1._valueUL)
                                return new ValueRangeItem(v1._valueUL - vpos);
                            return new ValueRangeItem((long)v1._valueUL + v2._valueL);
                    }
                    break;
                case RangeType.Ulong:
                    switch (v1._valType)
                    {
                        case RangeType.Double: return new ValueRangeItem(v1._valueD + v2._valueUL);
                        case RangeType.Long:
                            // Long plus ulong is the mirror case: -3L + 5UL gives Ulong 2, and -5L
                            // + 3UL gives Long -2.
                            if (v1._valueL > 0)
                                return new ValueRangeItem((ulong)v1._valueL + v2._valueUL);
                            ulong vneg = (ulong)(-v1._valueL);
                            if (vneg < v2._valueUL)
                                return new ValueRangeItem(v2._valueUL-vneg);
                            return new ValueRangeItem(v1._valueL + (long)v2._valueUL);
                        case RangeType.Ulong: return new ValueRangeItem(v1._valueUL + v2._valueUL);
                    }
                    break;
                default:
                    return new ValueRangeItem();
            }
            throw new InvalidCastException();
        }
    }
    /// <summary>
    /// Parses "min;max" text into a ValueRange, and writes a ValueRange out as "min; max" text or
    /// as an InstanceDescriptor for its (double, double) constructor, which designer code
    /// serialization uses.
    /// </summary>
    public class ValueRangeConverter : ExpandableObjectConverter
    {
        public override bool CanConvertFrom(System.ComponentModel.ITypeDescriptorContext context, Type sourceType)
        {
            if (sourceType == typeof(string))
            {
                return true;
            }
            return base.CanConvertFrom(context, sourceType);
        }

        /// <summary>
        /// Offering InstanceDescriptor lets designer serialization emit a constructor call for the
        /// value.
        /// </summary>
        public override Boolean CanConvertTo(System.ComponentModel.ITypeDescriptorContext context, Type destType)
        {
            if (destType == typeof(InstanceDescriptor) || destType == typeof(string))
            {
                return true;
            }
            return base.CanConvertTo(context, destType);
        }

        /// <summary>
        /// Malformed text gives a default ValueRange instead of an exception: the wrong number of
        /// parts returns early, and the catch swallows any parse failure.
        /// </summary>
        public override Object ConvertFrom(System.ComponentModel.ITypeDescriptorContext context,
           System.Globalization.CultureInfo info, Object value)
        {
            if (value is string)
            {
                string text = (string)value;
                try
                {
                    // Empty entries are dropped, so "0;;10" still yields two parts, while "5" or
                    // "1;2;3" falls back to the default.
                    string[] parts = text.Split(new char[] { ';' }, System.StringSplitOptions.RemoveEmptyEntries);
                    if (parts.Length != 2)
                    {
                        return new ValueRange();
                    }
                    // Double.Parse is called without the culture passed in, so it reads the
                    // current thread culture; it allows leading and trailing spaces, so the " 10"
                    // that comes from ConvertTo's "; " separator parses.
                    Double min = Double.Parse(parts[0]);
                    Double max = Double.Parse(parts[1]);
                    return new ValueRange(min, max);
                }
                catch
                {
                    return new ValueRange();
                }
            }
            else
            {
                return base.ConvertFrom(context, info, value);
            }
        }

        public override Object ConvertTo(System.ComponentModel.ITypeDescriptorContext context,
           System.Globalization.CultureInfo info, Object value, Type destType)
        {

            // The cast expects a ValueRange and throws InvalidCastException for anything else;
            // String.Format uses the current culture, the same one ConvertFrom parses with, so "0;
            // 10" round-trips.
            if (destType == typeof(string))
            {
                ValueRange vr = (ValueRange)value;
                return String.Format("{0}; {1}", vr.Min, vr.Max);
            }

            if (destType == typeof(InstanceDescriptor))
            {
                ValueRange vr = (ValueRange)value;
                Type vrType = typeof(ValueRange);
                // Looks up the public constructor that takes two doubles; the descriptor stores it
                // with Min and Max as arguments, so the designer can rebuild the range by calling
                // it.
                ConstructorInfo constructor = vrType.GetConstructor(new Type[] { typeof(double), typeof(double) });
                return new InstanceDescriptor(constructor, new object[] { vr.Min, vr.Max });
            }

            // Other target types go to ExpandableObjectConverter, which also supplies the
            // expandable sub-properties shown in a property grid.
            return base.ConvertTo(context, info, value, destType);
        }

    }
}
