/*
 * Each struct adapts one sample type (bool, the integer widths, float, double or DateTime) to
 * ICalculator<T>. For each sample it can produce a float chart coordinate, a log-axis coordinate
 * or a display string. The linear position is (masked value × scaleFactor − min) × factor, where
 * min is either a ValueRangeItem or a plain double. The log position applies the same min/factor
 * mapping to log10 of the magnitude of value × scaleFactor + offset. Integer types cut bitMask
 * down to their own width before ANDing, while float, double and DateTime ignore it. long and
 * ulong switch to decimal arithmetic in some overloads, and no struct has fields, so an instance
 * carries no state between calls.
 */
namespace TwinCAT.Scope2.Charting.ChartingBase
{
    using System;

    /// <summary>
    /// A bool is treated as 1 for true and 0 for false, then goes through the same scale, mask and
    /// min/factor arithmetic as the integer calculators.
    /// </summary>
    public struct boolCalculator : ICalculator<bool>
    {
        /// <summary>
        /// Linear position with min as a ValueRangeItem: the 0/1 value is scaled, min is subtracted
        /// through ValueRangeItem's operators, and the difference is multiplied by factor. Example:
        /// true, scaleFactor 5, min 1, factor 10 gives (5 - 1) * 10 = 40.
        /// </summary>
        public float TransformValue(bool value, double factor, ValueRangeItem min, double scaleFactor)
        {
            return (float)((new ValueRangeItem((value == true ? 1 : 0) * scaleFactor) - min) * factor);
        }

        public float TransformValue(bool value, double factor, ValueRangeItem min, double scaleFactor, ulong bitMask)
        {
            // The AND runs on 0 or 1, so only bit 0 of the mask matters; any even mask turns true
            // into 0 before scaling.
            return (float)((new ValueRangeItem(((value == true ? 1 : 0) & (short)bitMask) * scaleFactor) - min) * factor);
        }

        /// <summary>
        /// Same mapping computed entirely in double, with Convert.ToSingle narrowing the result to
        /// float.
        /// </summary>
        public float TransformValue(bool value, double factor, double min, double scaleFactor)
        {
            return Convert.ToSingle(((value == true ? 1 : 0) * scaleFactor - min) * factor);
        }

        public float TransformValue(bool value, double factor, double min, double scaleFactor, ulong bitMask)
        {
            // As in the ValueRangeItem overload, only bit 0 of the mask decides whether true
            // counts as 1.
            return Convert.ToSingle((((value == true ? 1 : 0) & (short)bitMask) * scaleFactor - min) * factor);
        }

        /// <summary>
        /// The log position uses scaleFactor for true and 0 for false. Zero is placed as if log10
        /// were -324 and is not run through the log formula.
        /// </summary>
        public float TransformLogValue(bool value, double factor, double min, double scaleFactor, double offset, ulong bitMask)
        {
            // offset and bitMask are not read here; for true, only the sign and size of
            // scaleFactor matter.
            double result = value ? scaleFactor : 0;

            // A negative scaleFactor is made positive, but the short cast drops the fraction: -2.5
            // becomes 2, and -0.4 becomes 0 and then takes the zero branch.
            if (result < 0)
                result = (short)(-result);
            if (result == 0)
                return Convert.ToSingle((-324 - min) * factor);

            // Example: scaleFactor 100, min 0, factor 2 places true at log10(100) * 2 = 4.
            return Convert.ToSingle((Math.Log10(result) - min) * factor);
        }

        public string BuildTransformedValueString(bool value, double scaleFactor, double offset, ulong bitMask, string format = "G", bool isLog = false)
        {

            // Text value: 0/1 masked by bit 0 of the mask, scaled, then offset. Example: true,
            // mask 1, scaleFactor 2, offset 8, isLog gives log10(10) = 1 and the string "1".
            double result = ((value == true ? 1 : 0) & (short)bitMask) * scaleFactor + offset;

            if (isLog)
            {
                // The log is taken of the magnitude, so -100 and 100 both print as 2.
                if (result < 0)
                    result = -result;
                // Zero has no logarithm, so it is shown as -324, the same value TransformLogValue
                // uses. That is below log10 of the smallest positive double (about -323.3), so
                // zero sorts below every nonzero value.
                if (result == 0)
                    result = -324;
                else
                    result = Math.Log10(result);
            }

            // double.ToString(format) uses the current culture, so the decimal separator follows
            // the thread's culture settings.
            return result.ToString(format);
        }

        /// <summary>
        /// Both bool values count as valid samples.
        /// </summary>
        public bool CheckValidity(bool value)
        {
            return true;
        }

        public bool MaskValue(bool value, ulong bitMask)
        {
            // Only the lowest mask bit is tested: an odd mask keeps true, an even mask forces
            // false.
            return (value & ((bitMask % 2) != 0));
        }

        public bool Default
        {
            get { return false; }
        }

        public TypeCode TypeCode
        {
            get
            {
                throw new NotImplementedException();
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Range items hold true as 1 and false as 0, matching the 0/1 used by the transforms.
        /// </summary>
        public ValueRangeItem ToValueRangeItem(bool value)
        {
            return new ValueRangeItem(value == true ? 1 : 0);
        }
    }

    /// <summary>
    /// Signed 16-bit samples. (short)bitMask keeps only the low 16 bits of the mask; in an
    /// unchecked context a mask of 0xFFFF casts to -1 and passes every bit of the value.
    /// </summary>
    public struct shortCalculator : ICalculator<short>
    {
        /// <summary>
        /// value * scaleFactor promotes the short to double before the ValueRangeItem is built, so
        /// the product cannot overflow an integer type.
        /// </summary>
        public float TransformValue(short value, double factor, ValueRangeItem min, double scaleFactor)
        {
            return (float)((new ValueRangeItem(value * scaleFactor) - min) * factor);
        }

        public float TransformValue(short value, double factor, ValueRangeItem min, double scaleFactor, ulong bitMask)
        {
            // The AND runs on int after sign extension of both sides, so masking a negative value
            // can make it positive. Example: -1 & (short)0xFF gives 255.
            return (float)((new ValueRangeItem((value & (short)bitMask) * scaleFactor) - min) * factor);
        }

        public float TransformValue(short value, double factor, double min, double scaleFactor)
        {
            return Convert.ToSingle((value * scaleFactor - min) * factor);
        }

        public float TransformValue(short value, double factor, double min, double scaleFactor, ulong bitMask)
        {
            return Convert.ToSingle(((value & (short)bitMask) * scaleFactor - min) * factor);
        }

        public float TransformLogValue(short value, double factor, double min, double scaleFactor, double offset, ulong bitMask)
        {
            // Unlike TransformValue, offset is added before the min/factor mapping. Example: value
            // 9, scaleFactor 1, offset 1, min 0, factor 3 gives log10(10) * 3 = 3.
            double result = value * scaleFactor + offset;

            if (result < 0)
                result = -result;
            // A zero sum lands at -324 on the log axis, below any nonzero value, instead of the
            // negative infinity Math.Log10(0) would return.
            if (result == 0)
                return Convert.ToSingle((-324 - min) * factor);

            return Convert.ToSingle((Math.Log10(result) - min) * factor);
        }

        public string BuildTransformedValueString(short value, double scaleFactor, double offset, ulong bitMask, string format = "G", bool isLog = false)
        {

            // Masked, scaled and offset value; with isLog the magnitude is replaced by its log10,
            // and zero is shown as -324.
            double result = (value & (short)bitMask) * scaleFactor + offset;

            if (isLog)
            {
                if (result < 0)
                    result = -result;
                if (result == 0)
                    result = -324;
                else
                    result = Math.Log10(result);
            }

            return result.ToString(format);
        }

        public bool CheckValidity(short value)
        {
            return true;
        }

        public short MaskValue(short value, ulong bitMask)
        {
            // The cast back to short loses nothing, because the AND of two sign-extended shorts is
            // itself a sign-extended short.
            return (short)(value & (short)bitMask);
        }

        public short Default
        {
            get { return 0; }
        }

        public TypeCode TypeCode
        {
            get
            {
                throw new NotImplementedException();
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public ValueRangeItem ToValueRangeItem(short value)
        {
            // The short is widened and stored as is; no scale, offset or mask is applied.
            return new ValueRangeItem(value);
        }
    }

    /// <summary>
    /// Same scheme as shortCalculator, but with an unsigned mask cast: (ushort)bitMask keeps the
    /// low 16 bits, so 0x100FF becomes 0xFF.
    /// </summary>
    public struct ushortCalculator : ICalculator<ushort>
    {
        public float TransformValue(ushort value, double factor, ValueRangeItem min, double scaleFactor)
        {
            return (float)((new ValueRangeItem(value * scaleFactor) - min) * factor);
        }

        public float TransformValue(ushort value, double factor, ValueRangeItem min, double scaleFactor, ulong bitMask)
        {
            // Both operands promote to non-negative ints, so the masked value stays in 0..65535
            // before scaling.
            return (float)((new ValueRangeItem((value & (ushort)bitMask) * scaleFactor) - min) * factor);
        }

        public float TransformValue(ushort value, double factor, double min, double scaleFactor)
        {
            return Convert.ToSingle((value * scaleFactor - min) * factor);
        }

        public float TransformValue(ushort value, double factor, double min, double scaleFactor, ulong bitMask)
        {
            return Convert.ToSingle(((value & (ushort)bitMask) * scaleFactor - min) * factor);
        }

        public float TransformLogValue(ushort value, double factor, double min, double scaleFactor, double offset, ulong bitMask)
        {
            // An offset can push the sum below zero; in that case its magnitude is used, so -5 and
            // 5 share one position.
            double result = (value & (ushort)bitMask) * scaleFactor + offset;

            if (result < 0)
                result = -result;
            if (result == 0)
                return Convert.ToSingle((-324 - min) * factor);

            return Convert.ToSingle((Math.Log10(result) - min) * factor);
        }

        public string BuildTransformedValueString(ushort value, double scaleFactor, double offset, ulong bitMask, string format = "G", bool isLog = false)
        {

            double result = (value & (ushort)bitMask) * scaleFactor + offset;

            if (isLog)
            {
                if (result < 0)
                    result = -result;
                if (result == 0)
                    result = -324;
                else
                    result = Math.Log10(result);
            }

            return result.ToString(format);
        }

        public bool CheckValidity(ushort value)
        {
            return true;
        }

        public ushort MaskValue(ushort value, ulong bitMask)
        {
            // The cast back is lossless, since an AND of two ushort values fits in 16 bits.
            return (ushort)(value & (ushort)bitMask);
        }

        public ushort Default
        {
            get { return 0; }
        }

        public TypeCode TypeCode
        {
            get
            {
                throw new NotImplementedException();
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public ValueRangeItem ToValueRangeItem(ushort value)
        {
            // Stored raw, without mask or scaling.
            return new ValueRangeItem(value);
        }
    }

    /// <summary>
    /// Unsigned 8-bit samples. (byte)bitMask keeps only the low 8 bits of the mask, so mask bits
    /// above bit 7 never affect a result.
    /// </summary>
    public struct byteCalculator : ICalculator<byte>
    {
        public float TransformValue(byte value, double factor, ValueRangeItem min, double scaleFactor)
        {
            return (float)((new ValueRangeItem(value * scaleFactor) - min) * factor);
        }

        public float TransformValue(byte value, double factor, ValueRangeItem min, double scaleFactor, ulong bitMask)
        {
            // Example: value 0xAB, bitMask 0x0F, scaleFactor 1, min 0, factor 1 gives 0x0B = 11.
            return (float)((new ValueRangeItem((value & (byte)bitMask) * scaleFactor) - min) * factor);
        }

        public float TransformValue(byte value, double factor, double min, double scaleFactor)
        {
            return Convert.ToSingle((value * scaleFactor - min) * factor);
        }

        public float TransformValue(byte value, double factor, double min, double scaleFactor, ulong bitMask)
        {
            return Convert.ToSingle(((value & (byte)bitMask) * scaleFactor - min) * factor);
        }

        public float TransformLogValue(byte value, double factor, double min, double scaleFactor, double offset, ulong bitMask)
        {
            // Example: value 100, mask 0xFF, scaleFactor 1, offset 0, min 1, factor 50 gives
            // (log10(100) - 1) * 50 = 50.
            double result = (value & (byte)bitMask) * scaleFactor + offset;

            if (result < 0)
                result = -result;
            if (result == 0)
                return Convert.ToSingle((-324 - min) * factor);

            return Convert.ToSingle((Math.Log10(result) - min) * factor);
        }

        public string BuildTransformedValueString(byte value, double scaleFactor, double offset, ulong bitMask, string format = "G", bool isLog = false)
        {

            double result = (value & (byte)bitMask) * scaleFactor + offset;

            if (isLog)
            {
                if (result < 0)
                    result = -result;
                if (result == 0)
                    result = -324;
                else
                    result = Math.Log10(result);
            }

            return result.ToString(format);
        }

        public bool CheckValidity(byte value)
        {
            return true;
        }

        public byte MaskValue(byte value, ulong bitMask)
        {
            // The cast back to byte is lossless, since an AND of two bytes stays within 0..255.
            return (byte)(value & (byte)bitMask);
        }

        public byte Default
        {
            get { return 0; }
        }

        public TypeCode TypeCode
        {
            get
            {
                throw new NotImplementedException();
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public ValueRangeItem ToValueRangeItem(byte value)
        {
            return new ValueRangeItem(value);
        }
    }

    /// <summary>
    /// Signed 8-bit samples. (sbyte)bitMask keeps the low 8 bits and reads them as signed, so 0xFF
    /// becomes -1 and passes every bit of the value.
    /// </summary>
    public struct sbyteCalculator : ICalculator<sbyte>
    {
        public float TransformValue(sbyte value, double factor, ValueRangeItem min, double scaleFactor)
        {
            return (float)((new ValueRangeItem(value * scaleFactor) - min) * factor);
        }

        public float TransformValue(sbyte value, double factor, ValueRangeItem min, double scaleFactor, ulong bitMask)
        {
            // Both sides are sign-extended to int first. Example: -2 & 0x7F gives 126, so masking
            // can turn a negative sample positive.
            return (float)((new ValueRangeItem((value & (sbyte)bitMask) * scaleFactor) - min) * factor);
        }

        public float TransformValue(sbyte value, double factor, double min, double scaleFactor)
        {
            return Convert.ToSingle((value * scaleFactor - min) * factor);
        }

        public float TransformValue(sbyte value, double factor, double min, double scaleFactor, ulong bitMask)
        {
            return Convert.ToSingle(((value & (sbyte)bitMask) * scaleFactor - min) * factor);
        }

        public float TransformLogValue(sbyte value, double factor, double min, double scaleFactor, double offset, ulong bitMask)
        {
            double result = (value & (sbyte)bitMask) * scaleFactor + offset;

            // The magnitude is taken after offset, so sums of -10 and 10 map to the same log
            // position.
            if (result < 0)
                result = -result;
            if (result == 0)
                return Convert.ToSingle((-324 - min) * factor);

            return Convert.ToSingle((Math.Log10(result) - min) * factor);
        }

        public string BuildTransformedValueString(sbyte value, double scaleFactor, double offset, ulong bitMask, string format = "G", bool isLog = false)
        {

            double result = (value & (sbyte)bitMask) * scaleFactor + offset;

            if (isLog)
            {
                if (result < 0)
                    result = -result;
                if (result == 0)
                    result = -324;
                else
                    result = Math.Log10(result);
            }

            return result.ToString(format);
        }

        public bool CheckValidity(sbyte value)
        {
            return true;
        }

        public sbyte MaskValue(sbyte value, ulong bitMask)
        {
            // The AND of two sign-extended sbytes fits back into sbyte without loss.
            return (sbyte)(value & (sbyte)bitMask);
        }

        public sbyte Default
        {
            get { return 0; }
        }

        public TypeCode TypeCode
        {
            get
            {
                throw new NotImplementedException();
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public ValueRangeItem ToValueRangeItem(sbyte value)
        {
            return new ValueRangeItem(value);
        }
    }

    /// <summary>
    /// Signed 32-bit samples. (int)bitMask keeps the low 32 bits, so 0xFFFFFFFF becomes -1 and
    /// leaves the value unchanged.
    /// </summary>
    public struct intCalculator : ICalculator<int>
    {
        public float TransformValue(int value, double factor, ValueRangeItem min, double scaleFactor)
        {
            // value * scaleFactor is done in double, which represents every int exactly, so no
            // precision is lost before scaling.
            return (float)((new ValueRangeItem(value * scaleFactor) - min) * factor);
        }

        public float TransformValue(int value, double factor, ValueRangeItem min, double scaleFactor, ulong bitMask)
        {
            return (float)((new ValueRangeItem((value & (int)bitMask) * scaleFactor) - min) * factor);
        }

        public float TransformValue(int value, double factor, double min, double scaleFactor)
        {
            return Convert.ToSingle((value * scaleFactor - min) * factor);
        }

        public float TransformValue(int value, double factor, double min, double scaleFactor, ulong bitMask)
        {
            return Convert.ToSingle(((value & (int)bitMask) * scaleFactor - min) * factor);
        }

        public float TransformLogValue(int value, double factor, double min, double scaleFactor, double offset, ulong bitMask)
        {
            // Example: value 100, mask with all low 32 bits set, scaleFactor 1, offset 0 gives 100
            // and log10 2; with min 1 and factor 10 the position is 10.
            double result = (value & (int)bitMask) * scaleFactor + offset;

            if (result < 0)
                result = -result;
            if (result == 0)
                return Convert.ToSingle((-324 - min) * factor);

            return Convert.ToSingle((Math.Log10(result) - min) * factor);
        }

        public string BuildTransformedValueString(int value, double scaleFactor, double offset, ulong bitMask, string format = "G", bool isLog = false)
        {

            double result = (value & (int)bitMask) * scaleFactor + offset;

            if (isLog)
            {
                if (result < 0)
                    result = -result;
                if (result == 0)
                    result = -324;
                else
                    result = Math.Log10(result);
            }

            return result.ToString(format);
        }

        public bool CheckValidity(int value)
        {
            return true;
        }

        public int MaskValue(int value, ulong bitMask)
        {
            return value & (int)bitMask;
        }

        public int Default
        {
            get { return 0; }
        }

        public TypeCode TypeCode
        {
            get
            {
                throw new NotImplementedException();
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public ValueRangeItem ToValueRangeItem(int value)
        {
            return new ValueRangeItem(value);
        }
    }

    /// <summary>
    /// Unsigned 32-bit samples. value &amp; (uint)bitMask stays unsigned, so masked values range
    /// 0..4294967295, and each converts to double exactly.
    /// </summary>
    public struct uintCalculator : ICalculator<uint>
    {
        public float TransformValue(uint value, double factor, ValueRangeItem min, double scaleFactor)
        {
            return (float)((new ValueRangeItem(value * scaleFactor) - min) * factor);
        }

        public float TransformValue(uint value, double factor, ValueRangeItem min, double scaleFactor, ulong bitMask)
        {
            return (float)((new ValueRangeItem((value & (uint)bitMask) * scaleFactor) - min) * factor);
        }

        public float TransformValue(uint value, double factor, double min, double scaleFactor)
        {
            return Convert.ToSingle((value * scaleFactor - min) * factor);
        }

        public float TransformValue(uint value, double factor, double min, double scaleFactor, ulong bitMask)
        {
            return Convert.ToSingle(((value & (uint)bitMask) * scaleFactor - min) * factor);
        }

        public float TransformLogValue(uint value, double factor, double min, double scaleFactor, double offset, ulong bitMask)
        {
            double result = (value & (uint)bitMask) * scaleFactor + offset;

            if (result < 0)
                result = -result;
            if (result == 0)
                return Convert.ToSingle((-324 - min) * factor);

            return Convert.ToSingle((Math.Log10(result) - min) * factor);
        }

        public string BuildTransformedValueString(uint value, double scaleFactor, double offset, ulong bitMask, string format = "G", bool isLog = false)
        {

            double result = (value & (uint)bitMask) * scaleFactor + offset;

            if (isLog)
            {
                if (result < 0)
                    result = -result;
                if (result == 0)
                    result = -324;
                else
                    result = Math.Log10(result);
            }

            return result.ToString(format);
        }

        public bool CheckValidity(uint value)
        {
            return true;
        }

        public uint MaskValue(uint value, ulong bitMask)
        {
            return value & (uint)bitMask;
        }

        public uint Default
        {
            get { return 0; }
        }

        public TypeCode TypeCode
        {
            get
            {
                throw new NotImplementedException();
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public ValueRangeItem ToValueRangeItem(uint value)
        {
            return new ValueRangeItem(value);
        }
    }

    /// <summary>
    /// Signed 64-bit samples. A double holds integers exactly only up to 2^53, so the
    /// ValueRangeItem overloads skip value * scaleFactor when scaleFactor is 1 and pass the long
    /// itself.
    /// </summary>
    public struct longCalculator : ICalculator<long>
    {
        public float TransformValue(long value, double factor, ValueRangeItem min, double scaleFactor)
        {
            if (scaleFactor == 1)
            {
                // no scaling, so use explicit decimal without deviation
                return Convert.ToSingle(((new ValueRangeItem(value)) - min).ExplicitDecimal * Convert.ToDecimal(factor));
            }

            // With any other scaleFactor the long goes through double first, so values above 2^53
            // are rounded before scaling. For example, 2^53 + 1 becomes 2^53.
            return Convert.ToSingle(((new ValueRangeItem(value * scaleFactor)) - min).ExplicitDecimal * Convert.ToDecimal(factor));
        }

        public float TransformValue(long value, double factor, ValueRangeItem min, double scaleFactor, ulong bitMask)
        {
            if (scaleFactor == 1)
            {
                // no scaling, so use explicit decimal without deviation
                return Convert.ToSingle(((new ValueRangeItem(value & (long)bitMask)) - min).ExplicitDecimal * Convert.ToDecimal(factor));
            }

            return Convert.ToSingle(((new ValueRangeItem((value & (long)bitMask) * scaleFactor)) - min).ExplicitDecimal * Convert.ToDecimal(factor));
        }

        public float TransformValue(long value, double factor, double min, double scaleFactor)
        {
            // This overload stays in double throughout; realValue is the long converted to double.
            double realValue = value;

            // Skipping the multiply does not change the result, since x * 1 equals x in double.
            if (scaleFactor == 1)
            {
                return Convert.ToSingle((realValue - min) * factor);
            }

            return Convert.ToSingle((realValue * scaleFactor - min) * factor);
        }

        public float TransformValue(long value, double factor, double min, double scaleFactor, ulong bitMask)
        {
            // Computed in decimal: the masked long times the decimal scaleFactor, minus min, times
            // factor. Convert.ToDecimal throws OverflowException for NaN, infinity or magnitudes
            // beyond decimal's range in any of the three doubles.
            return Convert.ToSingle(((value & (long)bitMask) * Convert.ToDecimal(scaleFactor) - Convert.ToDecimal(min)) * Convert.ToDecimal(factor));
        }

        public float TransformLogValue(long value, double factor, double min, double scaleFactor, double offset, ulong bitMask)
        {
            // The log path stays in double, unlike the decimal linear overloads.
            double result = (value & (long)bitMask) * scaleFactor + offset;

            if (result < 0)
                result = -result;
            if (result == 0)
                return Convert.ToSingle((-324 - min) * factor);

            return Convert.ToSingle((Math.Log10(result) - min) * factor);
        }

        public string BuildTransformedValueString(long value, double scaleFactor, double offset, ulong bitMask, string format = "G", bool isLog = false)
        {

            double result = (value & (long)bitMask) * scaleFactor + offset;

            if (isLog)
            {
                if (result < 0)
                    result = -result;
                if (result == 0)
                    result = -324;
                else
                    result = Math.Log10(result);
            }

            return result.ToString(format);
        }

        public bool CheckValidity(long value)
        {
            return true;
        }

        public long MaskValue(long value, ulong bitMask)
        {
            // (long)bitMask reads all 64 mask bits as signed, so ulong.MaxValue becomes -1 and
            // keeps the value whole.
            return value & (long)bitMask;
        }

        public long Default
        {
            get { return 0; }
        }

        public TypeCode TypeCode
        {
            get
            {
                throw new NotImplementedException();
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public ValueRangeItem ToValueRangeItem(long value)
        {
            // The long is passed without a double conversion.
            return new ValueRangeItem(value);
        }
    }

    /// <summary>
    /// Unsigned 64-bit samples, with the same exact path for scaleFactor 1 as longCalculator; the
    /// mask needs no cast here.
    /// </summary>
    public struct ulongCalculator : ICalculator<ulong>
    {
        public float TransformValue(ulong value, double factor, ValueRangeItem min, double scaleFactor)
        {
            if (scaleFactor == 1)
            {
                return Convert.ToSingle((new ValueRangeItem(value) - min).ExplicitDecimal * Convert.ToDecimal(factor));
            }
            
            // value * scaleFactor converts the ulong to double, so values above 2^53 are rounded.
            return Convert.ToSingle((new ValueRangeItem(value * scaleFactor) - min).ExplicitDecimal * Convert.ToDecimal(factor));
        }

        public float TransformValue(ulong value, double factor, ValueRangeItem min, double scaleFactor, ulong bitMask)
        {
            if (scaleFactor == 1)
            {
                return Convert.ToSingle((new ValueRangeItem(value & bitMask) - min).ExplicitDecimal * Convert.ToDecimal(factor));
            }

            // When scaling, new Decimal holds every ulong exactly, and min is read as
            // ExplicitDecimal, so the whole expression stays in decimal before the final narrowing
            // to float.
            return Convert.ToSingle((new Decimal((value & bitMask)) * Convert.ToDecimal(scaleFactor) - min.ExplicitDecimal) * Convert.ToDecimal(factor));
        }

        public float TransformValue(ulong value, double factor, double min, double scaleFactor)
        {
            // Pure double path, with neither mask nor decimal step.
            return Convert.ToSingle((value * scaleFactor - min) * factor);
        }

        public float TransformValue(ulong value, double factor, double min, double scaleFactor, ulong bitMask)
        {
            // The same decimal formula as the long overload. Convert.ToDecimal throws
            // OverflowException on NaN, infinity or out-of-range min, factor or scaleFactor.
            return Convert.ToSingle(((value & bitMask) * Convert.ToDecimal(scaleFactor) - Convert.ToDecimal(min)) * Convert.ToDecimal(factor));
        }

        public float TransformLogValue(ulong value, double factor, double min, double scaleFactor, double offset, ulong bitMask)
        {
            double result = (value & bitMask) * scaleFactor + offset;

            if (result < 0)
                result = -result;
            if (result == 0)
                return Convert.ToSingle((-324 - min) * factor);

            return Convert.ToSingle((Math.Log10(result) - min) * factor);
        }

        public string BuildTransformedValueString(ulong value, double scaleFactor, double offset, ulong bitMask, string format = "G", bool isLog = false)
        {

            double result = (value & bitMask) * scaleFactor + offset;

            if (isLog)
            {
                if (result < 0)
                    result = -result;
                if (result == 0)
                    result = -324;
                else
                    result = Math.Log10(result);
            }

            return result.ToString(format);
        }

        public bool CheckValidity(ulong value)
        {
            return true;
        }

        public ulong MaskValue(ulong value, ulong bitMask)
        {
            return value & bitMask;
        }

        public ulong Default
        {
            get { return 0; }
        }

        public TypeCode TypeCode
        {
            get
            {
                throw new NotImplementedException();
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public ValueRangeItem ToValueRangeItem(ulong value)
        {
            return new ValueRangeItem(value);
        }
    }

    /// <summary>
    /// Floating samples ignore bitMask everywhere: the masked overloads match the unmasked ones,
    /// and MaskValue returns the value unchanged.
    /// </summary>
    public struct floatCalculator : ICalculator<float>
    {
        public float TransformValue(float value, double factor, ValueRangeItem min, double scaleFactor)
        {
            // The float is widened to double before scaling, so the product is a double.
            return (float)((new ValueRangeItem(value * scaleFactor) - min) * factor);
        }

        public float TransformValue(float value, double factor, ValueRangeItem min, double scaleFactor, ulong bitMask)
        {
            return (float)((new ValueRangeItem(value * scaleFactor) - min) * factor);
        }

        public float TransformValue(float value, double factor, double min, double scaleFactor)
        {
            return Convert.ToSingle((value * scaleFactor - min) * factor);
        }

        public float TransformValue(float value, double factor, double min, double scaleFactor, ulong bitMask)
        {
            return Convert.ToSingle((value * scaleFactor - min) * factor);
        }

        public float TransformLogValue(float value, double factor, double min, double scaleFactor, double offset, ulong bitMask)
        {
            // Example: value 0.01f, scaleFactor 1, offset 0, min -3, factor 1 gives roughly
            // log10(0.01) + 3 = 1; 0.01f widens to a double slightly off 0.01, so the result is
            // not exactly 1.
            double result = value * scaleFactor + offset;

            if (result < 0)
                result = -result;
            if (result == 0)
                return Convert.ToSingle((-324 - min) * factor);

            return Convert.ToSingle((Math.Log10(result) - min) * factor);
        }

        public string BuildTransformedValueString(float value, double scaleFactor, double offset, ulong bitMask, string format = "G", bool isLog = false)
        {
            double result = value * scaleFactor + offset;

            if (isLog)
            {
                if (result < 0)
                    result = -result;
                if (result == 0)
                    result = -324;
                else
                    result = Math.Log10(result);
            }

            return result.ToString(format);
        }

        public bool CheckValidity(float value)
        {
            // Infinity and NaN are rejected; every finite value, including negative zero, is
            // valid.
            if (Single.IsInfinity(value))
                return false;
            else if (Single.IsNaN(value))
                return false;

            return true;
        }

        public float MaskValue(float value, ulong bitMask)
        {
            return value;
        }

        public float Default
        {
            get { return 0; }
        }

        public TypeCode TypeCode
        {
            get
            {
                throw new NotImplementedException();
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public ValueRangeItem ToValueRangeItem(float value)
        {
            return new ValueRangeItem(value);
        }
    }

    /// <summary>
    /// The same rules as floatCalculator, without the widening step: bitMask is ignored and only
    /// finite values pass CheckValidity.
    /// </summary>
    public struct doubleCalculator : ICalculator<double>
    {
        public float TransformValue(double value, double factor, ValueRangeItem min, double scaleFactor)
        {
            return (float)((new ValueRangeItem(value * scaleFactor) - min) * factor);
        }

        public float TransformValue(double value, double factor, ValueRangeItem min, double scaleFactor, ulong bitMask)
        {
            return (float)((new ValueRangeItem(value * scaleFactor) - min) * factor);
        }

        public float TransformValue(double value, double factor, double min, double scaleFactor)
        {
            return Convert.ToSingle((value * scaleFactor - min) * factor);
        }

        public float TransformValue(double value, double factor, double min, double scaleFactor, ulong bitMask)
        {
            return Convert.ToSingle((value * scaleFactor - min) * factor);
        }

        public float TransformLogValue(double value, double factor, double min, double scaleFactor, double offset, ulong bitMask)
        {
            // Example: value -50, scaleFactor 2, offset 0 gives -100, magnitude 100 and log10 2.
            double result = value * scaleFactor + offset;

            if (result < 0)
                result = -result;
            if (result == 0)
                return Convert.ToSingle((-324 - min) * factor);

            return Convert.ToSingle((Math.Log10(result) - min) * factor);
        }

        public string BuildTransformedValueString(double value, double scaleFactor, double offset, ulong bitMask, string format = "G", bool isLog = false)
        {
            double result = value * scaleFactor + offset;

            if (isLog)
            {
                if (result < 0)
                    result = -result;
                if (result == 0)
                    result = -324;
                else
                    result = Math.Log10(result);
            }

            return result.ToString(format);
        }

        public bool CheckValidity(double value)
        {
            if (Double.IsInfinity(value))
                return false;
            else if (Double.IsNaN(value))
                return false;

            return true;
        }

        public double MaskValue(double value, ulong bitMask)
        {
            return value;
        }

        public double Default
        {
            get { return 0; }
        }

        public TypeCode TypeCode
        {
            get
            {
                throw new NotImplementedException();
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public ValueRangeItem ToValueRangeItem(double value)
        {
            return new ValueRangeItem(value);
        }
    }

    /// <summary>
    /// DateTime samples are handled through their Ticks count of 100-nanosecond units, and bitMask
    /// is ignored in every method.
    /// </summary>
    public struct timeCalculator : ICalculator<DateTime>
    {
        public float TransformValue(DateTime value, double factor, ValueRangeItem min, double scaleFactor)
        {
            // scaleFactor 1 passes the long tick count directly instead of multiplying it into a
            // double. Ticks of any date after about year 29 exceed 2^53, so the double product
            // would be rounded.
            if (scaleFactor == 1)
            {
                return (float)((new ValueRangeItem(value.Ticks) - min) * factor);
            }

            return (float)((new ValueRangeItem(value.Ticks * scaleFactor) - min) * factor);
        }

        public float TransformValue(DateTime value, double factor, ValueRangeItem min, double scaleFactor, ulong bitMask)
        {
            if (scaleFactor == 1)
            {
                return (float)((new ValueRangeItem(value.Ticks) - min) * factor);
            }

            return (float)((new ValueRangeItem(value.Ticks * scaleFactor) - min) * factor);
        }

        public float TransformValue(DateTime value, double factor, double min, double scaleFactor)
        {
            // Ticks are converted to double, so for tick counts between 2^59 and 2^60 the values
            // are spaced 128 ticks apart.
            return Convert.ToSingle((value.Ticks * scaleFactor - min) * factor);
        }

        public float TransformValue(DateTime value, double factor, double min, double scaleFactor, ulong bitMask)
        {
            return Convert.ToSingle((value.Ticks * scaleFactor - min) * factor);
        }

        public float TransformLogValue(DateTime value, double factor, double min, double scaleFactor, double offset, ulong bitMask)
        {
            // Offset is added to the ticks before scaling, unlike the numeric calculators, which
            // scale first. Example: ticks 100, offset 10, scaleFactor 2 gives 220, where scaling
            // first would give 210.
            double result = (value.Ticks + offset) * scaleFactor;

            if (result < 0)
                result = -result;
            if (result == 0)
                return Convert.ToSingle((-324 - min) * factor);

            return Convert.ToSingle((Math.Log10(result) - min) * factor);
        }

        public string BuildTransformedValueString(DateTime value, double scaleFactor, double offset, ulong bitMask, string format = "G", bool isLog = false)
        {
            // Formats the DateTime itself; scaleFactor, offset, bitMask and isLog are not used,
            // and the default "G" gives the culture's short date plus long time pattern.
            return value.ToString(format);
        }

        public bool CheckValidity(DateTime value)
        {
            return true;
        }

        public DateTime MaskValue(DateTime value, ulong bitMask)
        {
            return value;
        }

        public DateTime Default
        {
            // default(DateTime) equals DateTime.MinValue, whose Ticks are 0.
            get { return default(DateTime); }
        }

        public TypeCode TypeCode
        {
            get
            {
                throw new NotImplementedException();
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public ValueRangeItem ToValueRangeItem(DateTime value)
        {
            // Ticks feed the range item, matching the tick-based coordinates of TransformValue.
            return new ValueRangeItem(value.Ticks);
        }
    }
}
