/*
 * Maps ChartValue samples to float drawing coordinates. A value may be bit-masked, is multiplied
 * by a scale factor, can have an offset added, has a minimum subtracted and is multiplied by a
 * pixel factor; logarithmic axes take log10 before the minimum. Masking only happens when the mask
 * is not ulong.MaxValue and CanUseBitMask accepts the value's BaseType. CalcBitmaskValues feeds
 * the masked linear and logarithmic transforms. BuildTransformedValueString and MaskValue repeat
 * the masking through Int64 or UInt64 for text and for masked values.
 */
using System;

namespace TwinCAT.Scope2.Charting.ChartingBase
{
    public struct ChartValueCalculator : ICalculator<ChartValue>
    {
        /// <summary>
        /// Only the Default property reads this.
        /// </summary>
        private TypeCode typeCode;

        public TypeCode TypeCode
        {
            get { return typeCode; }
            set { typeCode = value; }
        }

        #region ICalculator Members

        /// <summary>
        /// The subtraction and the multiply by factor use ValueRangeItem's operators, and only the
        /// result is cast to float. Neither masking nor offset is applied here.
        /// </summary>
        public float TransformValue(ChartValue value, double factor, ValueRangeItem min, double scaleFactor)
        {
            // When scaleFactor is 1, the multiply is skipped and the double goes straight into
            // ValueRangeItem.
            if (scaleFactor == 1) return (float)(((new ValueRangeItem(Convert.ToDouble(value.Value)) - min) * factor));
            return (float)((new ValueRangeItem(Convert.ToDouble(value.Value) * scaleFactor) - min) * factor);
        }

        /// <summary>
        /// A bitMask of ulong.MaxValue means "no mask", and the value then passes through as a
        /// double. After masking, the value is scaled and then the offset is added, so the result is
        /// masked * scaleFactor + offset. For example, (0x0F &amp; 0x3C) = 12, and 12 * 2 + 1 = 25.
        /// </summary>
        private ValueRangeItem CalcBitmaskValues(ChartValue value, double scaleFactor, ulong bitMask, double offset = 0)
        {
            ValueRangeItem retVal;
            // A mask is only applied to integer or Boolean base types; everything else passes
            // through unmasked.
            if ((bitMask != ulong.MaxValue) && ((this.CanUseBitMask(value))))
            {
                // Each case trims the mask to the width of the runtime type before the AND. For
                // example, a Byte 0xF3 with mask 0x1F0 uses 0xF0 and yields 0xF0.
                switch (value.GetTypeCode())
                {
                    case TypeCode.Boolean:
                        // A Boolean yields 1 only if the value is true and the low byte of the
                        // mask is nonzero; otherwise it yields 0.
                        retVal = new ValueRangeItem((Convert.ToInt64(value.ToBoolean(null) & Convert.ToBoolean(bitMask & byte.MaxValue))));
                        break;
                    case TypeCode.Byte:
                        retVal = new ValueRangeItem((Convert.ToInt64(value.ToByte(null) & (bitMask & byte.MaxValue))));
                        break;
                    case TypeCode.SByte:
                        retVal = new ValueRangeItem((Convert.ToInt64(value.ToSByte(null) & (sbyte)(bitMask & byte.MaxValue))));
                        break;
                    case TypeCode.Int16:
                        retVal = new ValueRangeItem((Convert.ToInt64(value.ToInt16(null) & (short)(bitMask & ushort.MaxValue))));
                        break;
                    case TypeCode.UInt16:
                        retVal = new ValueRangeItem((Convert.ToUInt64(value.ToUInt16(null) & (bitMask & ushort.MaxValue))));
                        break;
                    case TypeCode.Int32:
                        retVal = new ValueRangeItem((Convert.ToInt64(value.ToInt32(null) & (int)(bitMask & uint.MaxValue))));
                        break;
                    case TypeCode.UInt32:
                        retVal = new ValueRangeItem((Convert.ToUInt64(value.ToUInt32(null) & (bitMask & uint.MaxValue))));
                        break;
                    case TypeCode.UInt64:
                        retVal = new ValueRangeItem((Convert.ToUInt64(value.ToUInt64(null) & (bitMask & ulong.MaxValue))));
                        break;
                    default:
                        // Int64 ends up here. The sign bit is kept when the mask includes it, so a
                        // masked Int64 can be negative.
                        retVal = new ValueRangeItem((Convert.ToInt64(value.ToInt64(null) & ((long)bitMask))));
                        break;
                }
            }
            else
            {
                // This path covers no mask, or a non-integer base type: the value becomes a plain
                // double.
                retVal = new ValueRangeItem(Convert.ToDouble(value.Value));
            }
            // Scaling is skipped when it would change nothing. Here the offset is added after the
            // multiply, as BuildTransformedValueString does.
            if (scaleFactor != 1 || offset != 0)
            {
                retVal = new ValueRangeItem(retVal.ExplicitDouble * scaleFactor + offset);
            }

            return retVal;
        }

        /// <summary>
        /// Masks and scales without an offset, subtracts min in ValueRangeItem form, then
        /// multiplies the double by factor.
        /// </summary>
        public float TransformValue(ChartValue value, double factor, ValueRangeItem min, double scaleFactor, ulong bitMask)
        {
            ValueRangeItem calculatedValue = CalcBitmaskValues(value, scaleFactor, bitMask);

            calculatedValue = calculatedValue - min;
            return (float)(calculatedValue.ExplicitDouble * factor);
        }

        /// <summary>
        /// Pure double arithmetic with no mask. For example, value 10, scaleFactor 2, min 5 and
        /// factor 0.5 give (20 - 5) * 0.5 = 7.5.
        /// </summary>
        public float TransformValue(ChartValue value, double factor, double min, double scaleFactor)
        {
            return (float) (((Convert.ToDouble(value.Value) * scaleFactor - min) * factor));
        }

        public float TransformValue(ChartValue value, double factor, double min, double scaleFactor, ulong bitMask)
        {
            // Wraps min in a ValueRangeItem so the masked overload can do the work.
            return TransformValue(value, factor, new ValueRangeItem(min), scaleFactor, bitMask);
        }

        /// <summary>
        /// Here min and the result are on the log10 scale. The masked, scaled and offset value is
        /// narrowed to float, made positive, and then passed to log10. For example, 1000 with min 0
        /// and factor 10 gives 3 * 10 = 30.
        /// </summary>
        public float TransformLogValue(ChartValue value, double factor, double min, double scaleFactor, double offset, ulong bitMask)
        {
            float calculatedValue = (float)CalcBitmaskValues(value, scaleFactor, bitMask, offset).ExplicitDouble;
            if (calculatedValue < 0) calculatedValue = -calculatedValue;
            // log10 of zero is not finite, so zero is mapped to the exponent -324 instead.
            if (calculatedValue == 0) return (float)((-324 - min) * factor);
            return (float)((Math.Log10(calculatedValue) - min) * factor);
        }

        /// <summary>
        /// The format and isLog arguments only affect the masked path. An unmasked value is scaled,
        /// offset and formatted with the default double ToString.
        /// </summary>
        public string BuildTransformedValueString(ChartValue value, double scaleFactor, double offset, ulong bitMask, string format = "G", bool isLog = false)
        {
            if (bitMask != ulong.MaxValue && CanUseBitMask(value))
            {
                double transformedDouble;
                if (value.GetTypeCode() == TypeCode.UInt64)
                {
                    // A UInt64 is masked as ulong because ToInt64 throws OverflowException above
                    // long.MaxValue.
                    transformedDouble = (value.ToUInt64(null) & bitMask) * scaleFactor + offset;
                }
                else
                {
                    // A negative value is sign-extended before masking. For example, Int16 -1 with
                    // mask 0xFF gives 255, and 255 * 2 + 1 = 511.
                    transformedDouble = (value.ToInt64(null) & ((long)bitMask)) * scaleFactor + offset;
                }
                if (isLog)
                {
                    // The log form mirrors TransformLogValue: the absolute value is used, and zero
                    // becomes -324.
                    if (transformedDouble < 0) transformedDouble = -transformedDouble;
                    if (transformedDouble == 0) transformedDouble = -324;
                    else transformedDouble = Math.Log10(transformedDouble);
                }
                return transformedDouble.ToString(format);
            }
            return (Convert.ToDouble(value.Value) * scaleFactor + offset).ToString();
        }

        public bool CheckValidity(ChartValue value)
        {
            // Every value is accepted.
            return true;
        }

        /// <summary>
        /// The masked result boxes a long or a ulong but keeps the original runtime type code as
        /// its BaseType. After masking, Value's runtime type and BaseType can therefore differ.
        /// </summary>
        public ChartValue MaskValue(ChartValue value, ulong bitMask)
        {
            if (bitMask != ulong.MaxValue && CanUseBitMask(value))
            {
                if ((value.GetTypeCode()) == TypeCode.UInt64)
                    return new ChartValue(value.ToUInt64(null) & bitMask, value.GetTypeCode());

                return new ChartValue(value.ToInt64(null) & ((long)bitMask), value.GetTypeCode());
            }
            // Unmasked input is returned as the same instance, not a copy.
            return value;
        }

        /// <summary>
        /// Builds the zero or default value for the type named by TypeCode. DBNull, Object and
        /// String throw NotSupportedException. Any code outside the handled cases returns null.
        /// </summary>
        public ChartValue Default
        {
            get
            {
                switch (typeCode)
                {
                    case System.TypeCode.Boolean:
                        return new ChartValue(false, typeCode);

                    case System.TypeCode.Byte:
                        return new ChartValue((Byte)0, typeCode);

                    case System.TypeCode.Char:
                        return new ChartValue('\0', typeCode);

                    case System.TypeCode.DBNull:
                        throw new NotSupportedException();

                    case System.TypeCode.DateTime:
                        return new ChartValue(default(DateTime), typeCode);

                    case System.TypeCode.Decimal:
                        return new ChartValue(Decimal.Zero, typeCode);

                    case System.TypeCode.Double:
                        return new ChartValue((Double)0, typeCode);

                    // Empty shares the Int16 case, so an unset TypeCode gives an Int16 zero tagged
                    // Empty.
                    case System.TypeCode.Empty:
                    case System.TypeCode.Int16:
                        return new ChartValue((Int16)0, typeCode);

                    case System.TypeCode.Int32:
                        return new ChartValue((Int32)0, typeCode);

                    case System.TypeCode.Int64:
                        return new ChartValue((Int64)0, typeCode);

                    case System.TypeCode.Object:
                        throw new NotSupportedException();

                    case System.TypeCode.SByte:
                        return new ChartValue((SByte)0, typeCode);

                    case System.TypeCode.Single:
                        return new ChartValue((Single)0, typeCode);

                    case System.TypeCode.String:
                        throw new NotSupportedException();

                    case System.TypeCode.UInt16:
                        return new ChartValue((UInt16)0, typeCode);

                    case System.TypeCode.UInt32:
                        return new ChartValue((UInt32)0, typeCode);

                    case TypeCode.UInt64:
                        return new ChartValue((UInt64)0, typeCode);

                    default:
                        return null;
                }

            }
        }

        /// <summary>
        /// Checks the declared BaseType, not the runtime type. Only the signed and unsigned integer
        /// types and Boolean qualify; Char, Single, Double, Decimal and DateTime do not.
        /// </summary>
        public bool CanUseBitMask(ChartValue value)
        {
            return ((value.BaseType == TypeCode.Boolean) || (value.BaseType == TypeCode.Int16) || (value.BaseType == TypeCode.Int32) || (value.BaseType == TypeCode.Int64) || (value.BaseType == TypeCode.UInt16) || (value.BaseType == TypeCode.UInt32) || (value.BaseType == TypeCode.UInt64) || (value.BaseType == TypeCode.SByte) || (value.BaseType == TypeCode.Byte));
        }

        public ValueRangeItem ToValueRangeItem(ChartValue value)
        {
            // A plain double conversion with no mask or scale.
            return (new ValueRangeItem(Convert.ToDouble(value.Value)));
        }

        #endregion
    }
}
