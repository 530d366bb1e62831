/*
 * Wraps a boxed value type together with a declared TypeCode so that chart code can convert and
 * compare samples in one way. The IConvertible members hand the boxed value to System.Convert,
 * except ToType, which throws. CompareTo compares in the declared type when both sides share it
 * and falls back to doubles otherwise. The declared BaseType is stored as given and is not checked
 * against the runtime type of the boxed value. GetTypeCode reports the runtime type, so the two
 * can differ.
 */
using System;
using System.Diagnostics;

namespace TwinCAT.Scope2.Charting.ChartingBase
{
    /// <summary>
    /// The debugger shows the boxed value, not the declared type.
    /// </summary>
    [DebuggerDisplay("{Value}")]
    public class ChartValue : IChartValue, IConvertible, IComparable
    {
        #region c'tor

        /// <summary>
        /// Neither argument is validated. A null value only fails later, when a conversion,
        /// CompareTo or ToString touches it.
        /// </summary>
        public ChartValue(ValueType value, System.TypeCode baseType)
        {
            this.value = value;
            this.baseType = baseType;
        }

        #endregion

        #region public properties

        public ValueType Value
        {
            get { return value; }
        }

        public TypeCode BaseType
        {
            get { return baseType; }
        }


        #endregion

        #region private fields

        ValueType value;
        TypeCode baseType;

        #endregion


        #region IConvertible Members

        /// <summary>
        /// This comes from the runtime type of Value, not from BaseType. ChartValueCalculator
        /// switches on this code but gates masking on BaseType.
        /// </summary>
        public System.TypeCode GetTypeCode()
        {
            return Type.GetTypeCode(Value.GetType());
        }

        public bool ToBoolean(IFormatProvider provider)
        {
            return Convert.ToBoolean(Value, provider);
        }

        public byte ToByte(IFormatProvider provider)
        {
            return Convert.ToByte(Value, provider);
        }

        public char ToChar(IFormatProvider provider)
        {
            return Convert.ToChar(Value, provider);
        }

        public DateTime ToDateTime(IFormatProvider provider)
        {
            return Convert.ToDateTime(Value, provider);
        }

        public decimal ToDecimal(IFormatProvider provider)
        {
            return Convert.ToDecimal(Value, provider);
        }

        public double ToDouble(IFormatProvider provider)
        {
            return Convert.ToDouble(Value, provider);
        }

        public Int16 ToInt16(IFormatProvider provider)
        {
            return Convert.ToInt16(Value, provider);
        }

        public Int32 ToInt32(IFormatProvider provider)
        {
            return Convert.ToInt32(Value, provider);
        }

        public Int64 ToInt64(IFormatProvider provider)
        {
            return Convert.ToInt64(Value, provider);
        }

        public sbyte ToSByte(IFormatProvider provider)
        {
            return Convert.ToSByte(Value, provider);
        }

        public float ToSingle(IFormatProvider provider)
        {
            return Convert.ToSingle(Value, provider);
        }

        public string ToString(IFormatProvider provider)
        {
            return Convert.ToString(Value, provider);
        }

        /// <summary>
        /// Conversion to any target type other than the typed To... methods is not supported.
        /// </summary>
        public object ToType(Type conversionType, IFormatProvider provider)
        {
            throw new NotSupportedException();
        }

        public UInt16 ToUInt16(IFormatProvider provider)
        {
            return Convert.ToUInt16(Value, provider);
        }

        public uint ToUInt32(IFormatProvider provider)
        {
            return Convert.ToUInt32(Value, provider);
        }

        public UInt64 ToUInt64(IFormatProvider provider)
        {
            return Convert.ToUInt64(Value, provider);
        }
        #endregion

        #region IComparable Members

        /// <summary>
        /// obj must be a ChartValue, or the cast throws InvalidCastException; a null obj throws at
        /// a.BaseType. With equal BaseTypes, this.value is unboxed to exactly the type BaseType
        /// names, so the boxed runtime type must match it. The other value then goes to that type's
        /// CompareTo(object), which throws ArgumentException for any other boxed type.
        /// </summary>
        public int CompareTo(object obj)
        {
            ChartValue a = (ChartValue)obj;
            if (a.BaseType == BaseType)
            {
                switch (BaseType)
                {
                    case System.TypeCode.Boolean:
                        return ((Boolean)this.value).CompareTo(a.value);
                    case System.TypeCode.Byte:
                        return ((Byte)this.value).CompareTo(a.value);
                    case System.TypeCode.Char:
                        return ((Char)this.value).CompareTo(a.value);
                    case System.TypeCode.DateTime:
                        return ((System.DateTime)this.value).CompareTo(a.value);
                    case System.TypeCode.Decimal:
                        return ((Decimal)this.value).CompareTo(a.value);
                    case System.TypeCode.Single:
                        return ((Single)this.value).CompareTo(a.value);
                    case System.TypeCode.Double:
                        return ((Double)this.value).CompareTo(a.value);
                    case System.TypeCode.Int16:
                        return ((Int16)this.value).CompareTo(a.value);
                    case System.TypeCode.Int32:
                        return ((Int32)this.value).CompareTo(a.value);
                    case System.TypeCode.Int64:
                        return ((Int64)this.value).CompareTo(a.value);
                    case System.TypeCode.SByte:
                        return ((SByte)this.value).CompareTo(a.value);
                    case System.TypeCode.UInt16:
                        return ((UInt16)this.value).CompareTo(a.value);
                    case System.TypeCode.UInt32:
                        return ((UInt32)this.value).CompareTo(a.value);
                    case System.TypeCode.UInt64:
                        return ((UInt64)this.value).CompareTo(a.value);
                    // String, Object, DBNull and Empty have no typed comparison.
                    default:
                        throw new NotSupportedException();
                }
            }
            else
            {
                return this.ToDouble(null).CompareTo(a.ToDouble(null));
            }
        }

        #endregion

        /// <summary>
        /// Formats with the boxed type's own ToString and the current culture.
        /// </summary>
        public override string ToString()
        {
            return value.ToString();
        }
    }
}
