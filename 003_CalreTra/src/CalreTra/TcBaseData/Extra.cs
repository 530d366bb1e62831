/*
 * Extension and helper methods for a device-description data model. Numeric text is read either as
 * decimal or as hex with a "#x" or "0x" prefix. The methods turn such text, boolean text and
 * zero-padded byte buffers into values, and pick a display name by culture id with a fallback.
 * They also format superscript exponents and a scaling formula, compare doubles with a tolerance,
 * and check bounds. A chain of structural comparisons runs slot → module → PDO array → PDO → entry
 * array → entry, with every numeric field compared through IsSameHexDecString. All methods are
 * static and share no state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace CalreTra.TcBaseData
{
    /// <summary>
    /// Summary for Extra
    /// </summary>
    public static class Extra
    {
        /// <summary>Culture id of US English, the fallback language of names.</summary>
        public const int LCID_us_English = 1033;

        /// <summary>
        /// Parses decimal or prefixed hex text into an int and returns 0 when parsing fails,
        /// because TryParse leaves its out value at 0 on failure. For example, "#x10" and "0x10"
        /// give 16, "42" gives 42 and "abc" gives 0. The prefix test ignores case. The input must
        /// not be null.
        /// </summary>
        public static int ParseHexDecStringToInt(this string hexdecStr)
        {
            int result = 0;
            if (hexdecStr.StartsWith("#x", true, System.Globalization.CultureInfo.InvariantCulture) ||
                hexdecStr.StartsWith("0x", true, System.Globalization.CultureInfo.InvariantCulture) ||
                hexdecStr.StartsWith("0X", true, System.Globalization.CultureInfo.InvariantCulture))
            {
                // Drops the two-character prefix. The HexNumber style allows no sign, and eight
                // hex digits fill all 32 bits, so "0xFFFFFFFF" gives -1.
                int.TryParse(hexdecStr.Substring(2, hexdecStr.Length - 2), System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture, out result);
            }
            else
            {
                // Text without a prefix is read with the default integer style and the current
                // culture, so a leading sign is allowed here.
                int.TryParse(hexdecStr, out result);
            }
            return result;
        }

        /// <summary>
        /// Same rules as ParseHexDecStringToInt, widened to 64 bits and unsigned.
        /// GetFormulaForDisplayValue uses it to read a unit code whose high byte must survive.
        /// Failures give 0.
        /// </summary>
        public static ulong ParseHexDecStringToUlong(this string hexdecStr)
        {
            ulong result = 0;
            if (hexdecStr.StartsWith("#x", true, System.Globalization.CultureInfo.InvariantCulture) ||
                hexdecStr.StartsWith("0x", true, System.Globalization.CultureInfo.InvariantCulture) ||
                hexdecStr.StartsWith("0X", true, System.Globalization.CultureInfo.InvariantCulture))
            {
                ulong.TryParse(hexdecStr.Substring(2, hexdecStr.Length - 2), System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture, out result);
            }
            else
            {
                ulong.TryParse(hexdecStr, out result);
            }
            return result;
        }

        /// <summary>
        /// Same rules as ParseHexDecStringToInt for an unsigned 32-bit result. A negative decimal
        /// or a failed parse gives 0.
        /// </summary>
        public static uint ParseHexDecStringToUint(this string hexdecStr)
        {
            uint result = 0;
            if (hexdecStr.StartsWith("#x", true, System.Globalization.CultureInfo.InvariantCulture) ||
                hexdecStr.StartsWith("0x", true, System.Globalization.CultureInfo.InvariantCulture) ||
                hexdecStr.StartsWith("0X", true, System.Globalization.CultureInfo.InvariantCulture))
            {
                uint.TryParse(hexdecStr.Substring(2, hexdecStr.Length - 2), System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture, out result);
            }
            else
            {
                uint.TryParse(hexdecStr, out result);
            }
            return result;
        }

        /// <summary>
        /// Parses into the type the caller names at run time and returns the value boxed. This
        /// method uses Parse rather than TryParse, so malformed or out-of-range text throws instead
        /// of giving 0. A type not listed below gives null.
        /// </summary>
        public static object ParseHexDecStringToDataType(this string hexdecStr, Type dataType)
        {
            System.Globalization.NumberStyles style = System.Globalization.NumberStyles.Integer;
            System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.InvariantCulture;
            string strNumber = hexdecStr;
            if (hexdecStr.StartsWith("#x", true, System.Globalization.CultureInfo.InvariantCulture) ||
                hexdecStr.StartsWith("0x", true, System.Globalization.CultureInfo.InvariantCulture) ||
                hexdecStr.StartsWith("0X", true, System.Globalization.CultureInfo.InvariantCulture))
            {
                // From here on, strNumber carries no prefix and style switches to hex for all
                // integral branches.
                strNumber = hexdecStr.Substring(2, hexdecStr.Length - 2);
                style = System.Globalization.NumberStyles.HexNumber;
            }

            object result = null;
            if (dataType == typeof(bool))
            {
                // Booleans are read as an integer first, so any non-zero number is true: "1" or
                // "0x2" give true and "0" gives false.
                result = Convert.ToBoolean(int.Parse(strNumber, style, culture));
            }
            else if (dataType == typeof(Byte))
            {
                result = byte.Parse(strNumber, style, culture);
            }
            else if (dataType == typeof(SByte))
            {
                result = sbyte.Parse(strNumber, style, culture);
            }
            else if (dataType == typeof(UInt16))
            {
                result = ushort.Parse(strNumber, style, culture);
            }
            else if (dataType == typeof(Int16))
            {
                result = short.Parse(strNumber, style, culture);
            }
            else if (dataType == typeof(UInt32))
            {
                result = uint.Parse(strNumber, style, culture);
            }
            else if (dataType == typeof(Int32))
            {
                result = int.Parse(strNumber, style, culture);
            }
            else if (dataType == typeof(UInt64))
            {
                result = ulong.Parse(strNumber, style, culture);
            }
            else if (dataType == typeof(Int64))
            {
                result = long.Parse(strNumber, style, culture);
            }
            else if (dataType == typeof(float))
            {
                // Floating-point branches ignore the style chosen above. They use NumberStyles.Any
                // with the invariant culture, so a decimal point, an exponent and thousands
                // separators are accepted.
                result = float.Parse(strNumber, System.Globalization.NumberStyles.Any, culture);
            }
            else if (dataType == typeof(double))
            {
                result = double.Parse(strNumber, System.Globalization.NumberStyles.Any, culture);
            }
            else if (dataType == typeof(string))
            {
                // Returns the text itself, minus any hex prefix: "0xAB" gives "AB".
                result = strNumber;
            }

            return result;
        }

        /// <summary>
        /// Accepts "true" or "false" in any case. Otherwise it reads an integer and treats only
        /// values above zero as true: "2" gives true, while "0", "-1" and "yes" give false.
        /// </summary>
        public static bool ParseStringToBool(this string boolStr)
        {
            bool boolValue = false;
            if (boolStr.ToLower() == "true" || boolStr.ToLower() == "false")
            {
                boolValue = bool.Parse(boolStr);
            }
            else
            {
                int intValue = 0;
                if (int.TryParse(boolStr, out intValue))
                {
                    boolValue = intValue > 0;
                }
            }
            return boolValue;
        }

        /// <summary>
        /// ConvertByteArrayToString
        /// </summary>
        public static String ConvertByteArrayToString(this byte[] byteArr, Encoding encoding)
        {
            // Reads the array as a zero-terminated buffer. Only the bytes before the first 0 are
            // decoded, so {0x41, 0x42, 0x00, 0x43} gives "AB" in an ASCII-compatible encoding. A
            // null array, an empty array or a leading 0 gives String.Empty.
            if (byteArr != null)
            {
                int arrayLength = 0;
                // The loop body is empty; the condition alone advances arrayLength to the first
                // zero byte or to the end.
                for (; (arrayLength < byteArr.Length) && (byteArr[arrayLength] != 0); arrayLength++)
                {

                }
                if (arrayLength > 0)
                {
                    byte[] newByteArr = new byte[arrayLength];
                    Array.Copy(byteArr, 0, newByteArr, 0, arrayLength);
                    return encoding.GetString(newByteArr);
                }
            }
            return String.Empty;
        }

        /// <summary>
        /// ConvertHexBinaryStringToByteArr
        /// </summary>
        public static byte[] ConvertHexBinaryStringToByteArr(this string Input)
        {
            // Null or empty input gives null rather than an empty array.
            byte[] outByteArr = null;
            if (!String.IsNullOrEmpty(Input))
            {
                // Removes spaces and then reads every two characters as one hex byte, so "0A FF"
                // gives {0x0A, 0xFF}. The digit count must be even, because an odd count makes the
                // last Substring run past the end and throw. A non-hex character makes
                // Convert.ToByte throw.
                string hexArrStr = Input.Replace(" ", "");
                outByteArr = Enumerable.Range(0, hexArrStr.Length).Where(x => x % 2 == 0).Select(x => Convert.ToByte(hexArrStr.Substring(x, 2), 16)).ToArray();
            }
            return outByteArr;
        }

        /// <summary>
        /// Besides null and zero length, an array made only of zero bytes also counts as empty: {0,
        /// 0, 0} gives true and {0, 1} gives false.
        /// </summary>
        public static bool IsNullOrEmpty(this byte[] byteArr)
        {
            bool isNullOrEmpty = (byteArr == null || byteArr.Length == 0);
            if (!isNullOrEmpty)
            {
                int zeroCount = 0;
                foreach (byte b in byteArr)
                {
                    if (b == 0)
                    {
                        zeroCount++;
                    }
                }
                isNullOrEmpty = zeroCount == byteArr.Length;
            }
            return isNullOrEmpty;
        }

        /// <summary>
        /// GetCultureNameType
        /// </summary>
        public static NameType GetCultureNameType(this NameType[] names, int cultureId)
        {
            // Chooses a name in three steps. First it takes the entry whose LcId equals cultureId,
            // then the US English entry, then the first entry of any kind. LcId can be decimal or
            // hex, so "1033" and "#x0409" both match 1033. Entries with an empty LcId are skipped
            // in the first two steps but can still be returned by the third. A null or empty array
            // gives null.
            NameType nameType = null;
            if (names != null)
            {
                nameType = names.FirstOrDefault(n => !String.IsNullOrEmpty(n.LcId) && ParseHexDecStringToInt(n.LcId) == cultureId);
                if (nameType == null)
                {
                    nameType = names.FirstOrDefault(n => !String.IsNullOrEmpty(n.LcId) && ParseHexDecStringToInt(n.LcId) == LCID_us_English);
                    if (nameType == null)
                    {
                        nameType = names.FirstOrDefault();
                    }
                }
            }
            return nameType;
        }

        /// <summary>
        /// CloneNameTypes
        /// </summary>
        public static NameType[] CloneNameTypes(this NameType[] names)
        {
            // A null or empty array gives null, not an empty array. Each element must be non-null,
            // since each one is cloned through NameType.Clone.
            if (names != null && names.Length > 0)
            {
                NameType[] cloneNameTypes = new NameType[names.Length];
                for (int i = 0; i < names.Length; i++)
                {
                    cloneNameTypes[i] = names[i].Clone();
                }
                return cloneNameTypes;
            }
            return null;
        }

        /// <summary>
        /// GetCultureName
        /// </summary>
        public static String GetCultureName(this NameType[] names, int cultureId)
        {
            // Uses the same culture fallback as GetCultureNameType and returns String.Empty when
            // no entry exists.
            NameType nameType = GetCultureNameType(names, cultureId);
            return nameType != null ? nameType.Value : String.Empty;
        }

        public static string ToSuperscriptNumber(this long nVal)
        {
            // The catch only rethrows, so exceptions reach the caller unchanged. One of them is
            // the OverflowException that Math.Abs raises for long.MinValue.
            try
            {
                long absVal = Math.Abs(nVal);
                StringBuilder strBuilder = new StringBuilder();
                System.Collections.Generic.Stack<byte> outStack = new System.Collections.Generic.Stack<byte>();

                // Peels off decimal digits from least to most significant. The do-while runs at
                // least once, so 0 still yields one digit.
                do
                {
                    byte nByte = (byte)(absVal % 10);
                    outStack.Push(nByte);
                    absVal = absVal / 10;
                } while (absVal != 0);

                // Popping the stack reverses the order, so digits come out most significant first.
                // For example, 305 is pushed as 5, 0, 3 and written "³⁰⁵".
                while (outStack.Count > 0)
                {
                    byte nByte = outStack.Pop();
                    // Zero has its own if statement. The else-if chain below starts over and
                    // matches nothing for 0, so exactly one glyph is appended per digit.
                    if (nByte == 0)
                        strBuilder.Append("⁰");
                    if (nByte == 1)
                        strBuilder.Append("¹");
                    else if (nByte == 2)
                        strBuilder.Append("²");
                    else if (nByte == 3)
                        strBuilder.Append("³");
                    else if (nByte == 4)
                        strBuilder.Append("⁴");
                    else if (nByte == 5)
                        strBuilder.Append("⁵");
                    else if (nByte == 6)
                        strBuilder.Append("⁶");
                    else if (nByte == 7)
                        strBuilder.Append("⁷");
                    else if (nByte == 8)
                        strBuilder.Append("⁸");
                    else if (nByte == 9)
                        strBuilder.Append("⁹");
                }

                // The sign is added last, in front of the digits, so -12 gives "⁻¹²".
                if (nVal < 0)
                {
                    strBuilder.Insert(0, "⁻");
                }

                return strBuilder.ToString();
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Compares two doubles by their distance in representable values (units in the last place)
        /// rather than by an absolute difference. For doubles of the same sign, the 64-bit patterns
        /// are ordered like the values, so their integer difference counts the doubles between
        /// them. With the default of 5 units, 1.0 and the next larger double (bit difference 1)
        /// count as equal.
        /// </summary>
        public static bool HasMinimalDifference(this double value1, double value2, int units = 5)
        {
            Int64 iValue1 = BitConverter.DoubleToInt64Bits(value1);
            Int64 iValue2 = BitConverter.DoubleToInt64Bits(value2);

            // The arithmetic shift by 63 leaves 0 for a clear sign bit and -1 for a set one. When
            // the signs differ, the bit distance means nothing, so only exact equality counts.
            // That still lets +0.0 and -0.0 match.
            if ((iValue1 >> 63) != (iValue2 >> 63))
            {
                if (value1 == value2)
                {
                    return true;
                }
                return false;
            }

            if (Math.Abs(iValue1 - iValue2) <= units)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Relative tolerance of 1e-15 times the larger magnitude. For x = 1000 the tolerance is
        /// 1e-12, so 1000 and 1000 + 1e-13 are equal. When both values are 0 the tolerance is 0 and
        /// they still match. For 0 against 1e-300 the tolerance is about 1e-315, so they differ.
        /// </summary>
        public static bool AboutEqual(this double x, double y)
        {
            double epsilon = Math.Max(Math.Abs(x), Math.Abs(y)) * 1E-15;
            return Math.Abs(x - y) <= epsilon;
        }

        /// <summary>
        /// Inclusive range check in which a null bound leaves that side open. Only min = 0, max =
        /// 10 and target = 10 passes, while 11 fails.
        /// </summary>
        public static bool CheckValueBonds(object targetValue, object minValue, object maxValue, Type valueType)
        {
            bool result = false;
            if (valueType == typeof(double))
            {
                // For double and float, targetValue must be boxed as exactly that type for the
                // unboxing cast. CompareTo(object) also expects the bounds to be boxed as the same
                // type and throws ArgumentException otherwise.
                double targetValueDbl = (double)targetValue;
                bool rangeMinCheck = minValue == null || targetValueDbl.CompareTo(minValue) >= 0;
                bool rangeMaxCheck = maxValue == null || targetValueDbl.CompareTo(maxValue) <= 0;
                result = rangeMinCheck && rangeMaxCheck;
            }
            else if (valueType == typeof(float))
            {
                float targetValueDbl = (float)targetValue;
                bool rangeMinCheck = minValue == null || targetValueDbl.CompareTo(minValue) >= 0;
                bool rangeMaxCheck = maxValue == null || targetValueDbl.CompareTo(maxValue) <= 0;
                result = rangeMinCheck && rangeMaxCheck;
            }
            else
            {
                // Every other type is converted to decimal first. This lets bounds and target of
                // different integral types be compared, such as a byte target against int bounds.
                decimal targetValueNum = Convert.ToDecimal(targetValue);
                // underFlowFlag is true when the target is not below the minimum; overFlowFlag
                // below is true when it is not above the maximum.
                bool underFlowFlag = minValue == null;
                if (!underFlowFlag)
                {
                    decimal decimalMinValue = Convert.ToDecimal(minValue);
                    underFlowFlag = targetValueNum >= decimalMinValue;
                }
                bool overFlowFlag = maxValue == null;
                if (!overFlowFlag)
                {
                    decimal decimalMaxValue = Convert.ToDecimal(maxValue);
                    overFlowFlag = targetValueNum <= decimalMaxValue;
                }
                result = underFlowFlag && overFlowFlag;
            }
            return result;
        }

        public static string GetFormulaForDisplayValue(this ProfileTypeScalingEntry scalingEntry, System.Globalization.CultureInfo culture)
        {
            // Builds a readable formula only when Factor is null. Linear takes precedence over
            // Quadratic. The "f(x) = " prefix and any power of ten are added only when TargetUnit
            // is set, so without a unit the bare formula is returned. A non-null Factor, or no
            // matching form, gives null.
            string outString = null;
            try
            {
                if (scalingEntry != null)
                {
                    if (scalingEntry.Factor == null)
                    {
                        if (scalingEntry.Linear != null)
                        {
                            double mValue = 0;
                            double cValue = 0;
                            if (scalingEntry.Linear.Function != null)
                            {
                                mValue = (double)scalingEntry.Linear.Function.Gradient;
                                cValue = (double)scalingEntry.Linear.Function.Offset;
                                outString = string.Format(culture, "{0} * x + {1}", mValue, cValue);
                            }
                            else if (scalingEntry.Linear.TwoPoints != null && 
                                scalingEntry.Linear.TwoPoints.ValueB_X != scalingEntry.Linear.TwoPoints.ValueA_X)
                            {
                                // Placeholders follow the two-point form Ay + (x - Ax) * (By - Ay)
                                // / (Bx - Ax). With A(0, 10) and B(100, 20) this gives "10 + (x -
                                // 0) * (20 - 10) / (100 - 0)". The test that the two X values
                                // differ keeps the shown divisor from being zero.
                                outString = string.Format(culture, "{0} + (x - {1}) * ({4} - {5}) / ({2} - {3})",
                                    scalingEntry.Linear.TwoPoints.ValueA_Y, scalingEntry.Linear.TwoPoints.ValueA_X,
                                    scalingEntry.Linear.TwoPoints.ValueB_X, scalingEntry.Linear.TwoPoints.ValueA_X,
                                    scalingEntry.Linear.TwoPoints.ValueB_Y, scalingEntry.Linear.TwoPoints.ValueA_Y);
                            }

                        }
                        else if (scalingEntry.Quadratic != null)
                        {
                            if (scalingEntry.Quadratic.StandardForm != null)
                            {
                                double coefficientX2 = (double)scalingEntry.Quadratic.StandardForm.CoefficientX2;
                                double coefficientX1 = (double)scalingEntry.Quadratic.StandardForm.CoefficientX1;
                                double coefficientX0 = (double)scalingEntry.Quadratic.StandardForm.CoefficientX0;
                                outString = string.Format(culture, "{0} * x² + {1} * x + {2}", coefficientX2, coefficientX1, coefficientX0);
                            }
                        }
                    }

                    if (!String.IsNullOrEmpty(scalingEntry.TargetUnit))
                    {
                        ulong targetUnitValue = scalingEntry.TargetUnit.ParseHexDecStringToUlong();
                        // Keeps bits 16 to 31 of the unit code, then bits 8 to 15 of that, which
                        // together select bits 24 to 31 as the exponent byte.
                        byte exponentByte = (byte)((ushort)((targetUnitValue >> 16) & 0xFFFF) >> 8 & 0xFF);
                        long exponent = 0;
                        // Bytes from 0xEE to 0xFF are read as negative exponents, byte minus 256,
                        // so 0xFD gives -3. Every other byte leaves the exponent at 0, and then no
                        // power of ten is written. For example, with a Function of 2 * x + 0 and
                        // TargetUnit "#xFD000000", the result is "f(x) = (2 * x + 0) * 10⁻³".
                        if (exponentByte >= 0xEE)
                        {
                            exponent = exponentByte  - 0xFF - 1;
                        }
                        if (!string.IsNullOrEmpty(outString))
                        {
                            if (exponent != 0)
                            {
                                string exponentStr = ToSuperscriptNumber(exponent);
                                outString = string.Format(culture, "f(x) = ({0}) * 10{1}", outString, exponentStr);
                            }
                            else
                            {
                                outString = string.Format(culture, "f(x) = {0}", outString);
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            // Exceptions raised above are swallowed, so the caller gets whatever outString held at
            // that point: null, or a formula without the unit suffix.
            return outString;
        }

        public static bool IsSameHexDecString(string strA, string strB)
        {
            // Two empty or null strings are equal, and exactly one empty string makes them differ.
            // Otherwise both are compared as numbers, so "0x10" equals "16". Text that fails to
            // parse counts as 0.
            if (String.IsNullOrEmpty(strA) && String.IsNullOrEmpty(strB))
            {
                return true;
            }
            if (String.IsNullOrEmpty(strA) && !String.IsNullOrEmpty(strB))
            {
                return false;
            }
            if (!String.IsNullOrEmpty(strA) && String.IsNullOrEmpty(strB))
            {
                return false;
            }
            int intValA = strA.ParseHexDecStringToInt();
            int intValB = strB.ParseHexDecStringToInt();

            return intValA == intValB;
        }

        public static bool IsSameHexDecStringArr(string[] strsA, string[] strsB)
        {
            // Null only equals null, and lengths must agree. Each A element needs some B element
            // with the same numeric value, so order does not matter and matches are not counted
            // one-to-one. For example, {"1", "1", "2"} equals {"1", "2", "2"}.
            if (strsA == null && strsB == null)
            {
                return true;
            }
            if (strsA != null && strsB == null)
            {
                return false;
            }
            if (strsA == null && strsB != null)
            {
                return false;
            }
            if (strsA.Length != strsB.Length)
            {
                return false;
            }
            for (int i = 0; i < strsA.Length; i++)
            {
                string valueStrSideA = strsA[i];
                if (strsB.FirstOrDefault(s => s.ParseHexDecStringToInt() == valueStrSideA.ParseHexDecStringToInt()) == null)
                {
                    return false;
                }
            }
            return true;
        }

        public static bool IsSameNameTypes(NameType[] nameTypesA, NameType[] nameTypesB)
        {
            // Same presence-based, order-free matching as IsSameHexDecStringArr. Element equality
            // is left to NameType.Equals.
            if (nameTypesA == null && nameTypesB == null)
            {
                return true;
            }
            if (nameTypesA != null && nameTypesB == null)
            {
                return false;
            }
            if (nameTypesA == null && nameTypesB != null)
            {
                return false;
            }
            if (nameTypesA.Length != nameTypesB.Length)
            {
                return false;
            }
            for (int i = 0; i < nameTypesA.Length; i++)
            {
                NameType ntA = nameTypesA[i];
                if (nameTypesB.FirstOrDefault(ntB => ntB.Equals(ntA)) == null)
                {
                    return false;
                }
            }
            return true;
        }

        public static bool IsSameModule(EtherCATSlaveSlotModuleType etherCATSlaveSlotModuleTypeA,
            EtherCATSlaveSlotModuleType etherCATSlaveSlotModuleTypeB)
        {
            // Two modules match when their idents are numerically equal, their names are equal
            // ignoring case (current culture), and their Tx and Rx PDO arrays match.
            if (etherCATSlaveSlotModuleTypeA == null && etherCATSlaveSlotModuleTypeB == null)
            {
                return true;
            }
            if (etherCATSlaveSlotModuleTypeA != null && etherCATSlaveSlotModuleTypeB == null)
            {
                return false;
            }
            if (etherCATSlaveSlotModuleTypeA == null && etherCATSlaveSlotModuleTypeB != null)
            {
                return false;
            }
            if (!IsSameHexDecString(etherCATSlaveSlotModuleTypeA.ModuleIdent,
                etherCATSlaveSlotModuleTypeB.ModuleIdent))
            {
                return false;
            }
            if (String.Compare(etherCATSlaveSlotModuleTypeA.Name,
                etherCATSlaveSlotModuleTypeB.Name, true) != 0)
            {
                return false;
            }
            if (!IsSamePdoArr(etherCATSlaveSlotModuleTypeA.TxPdo,
                etherCATSlaveSlotModuleTypeB.TxPdo))
            {
                return false;
            }
            if (!IsSamePdoArr(etherCATSlaveSlotModuleTypeA.RxPdo,
                etherCATSlaveSlotModuleTypeB.RxPdo))
            {
                return false;
            }
            return true;
        }
        public static bool IsSamePdoArr(EtherCATSlavePdoType[] pdosA, EtherCATSlavePdoType[] pdosB)
        {
            // Order-free matching of PDO arrays: equal lengths, and every PDO in A has some PDO in
            // B for which IsSamePdo holds.
            if (pdosA == null && pdosB == null)
            {
                return true;
            }
            if (pdosA != null && pdosB == null)
            {
                return false;
            }
            if (pdosA == null && pdosB != null)
            {
                return false;
            }
            if (pdosA.Length != pdosB.Length)
            {
                return false;
            }
            foreach (EtherCATSlavePdoType pdoA in pdosA)
            {
                if (pdosB.FirstOrDefault(pdoB => IsSamePdo(pdoA, pdoB)) == null)
                {
                    return false;
                }
            }
            return true;
        }

        public static bool IsSamePdo(EtherCATSlavePdoType pdoA, EtherCATSlavePdoType pdoB)
        {
            // PDOs match on sync manager and unit fields, names, index and entries. Returning
            // early on the first difference avoids walking the nested entry lists.
            if (pdoA == null && pdoB == null)
            {
                return true;
            }
            if (pdoA != null && pdoB == null)
            {
                return false;
            }
            if (pdoA == null && pdoB != null)
            {
                return false;
            }
            // The same object is trivially equal, which skips the deeper field comparison.
            if (pdoA == pdoB)
            {
                return true;
            }
            if (pdoA.Sm != pdoB.Sm)
            {
                return false;
            }
            if (pdoA.Su != pdoB.Su)
            {
                return false;
            }
            if (!IsSameNameTypes(pdoA.Name, pdoB.Name))
            {
                return false;
            }
            if (!IsSamePdoTypeIndex(pdoA.Index, pdoB.Index))
            {
                return false;
            }
            if (!IsSamePdoEntryArr(pdoA.Entry, pdoB.Entry))
            {
                return false;
            }

            return true;
        }

        public static bool IsSamePdoEntryArr(List<EtherCATSlavePdoEntryType> entryListA,
            List<EtherCATSlavePdoEntryType> entryListB)
        {
            // Entry lists match by equal count and by each entry in A having some entry in B for
            // which IsSamePdoEntry holds, in any order.
            if (entryListA == null && entryListB == null)
            {
                return true;
            }
            if (entryListA != null && entryListB == null)
            {
                return false;
            }
            if (entryListA == null && entryListB != null)
            {
                return false;
            }
            if (entryListA.Count != entryListB.Count)
            {
                return false;
            }
            foreach (EtherCATSlavePdoEntryType entryA in entryListA)
            {
                if (entryListB.FirstOrDefault(entryB => IsSamePdoEntry(entryA, entryB)) == null)
                {
                    return false;
                }
            }
            return true;
        }

        public static bool IsSamePdoEntry(PdoTypeEntry entryA, PdoTypeEntry entryB)
        {
            // Entries match on the fixed flag, index, sub-index (numeric), bit length, names and
            // data type. The || chain stops at the first difference.
            if (entryA == null && entryB == null)
            {
                return true;
            }
            if (entryA != null && entryB == null)
            {
                return false;
            }
            if (entryA == null && entryB != null)
            {
                return false;
            }
            if (entryA == entryB)
            {
                return true;
            }

            if (entryA.Fixed != entryB.Fixed ||
                !IsSameEntryIndex(entryA.Index, entryB.Index) ||
                !IsSameHexDecString(entryA.SubIndex, entryB.SubIndex) ||
                entryA.BitLen != entryB.BitLen ||
                !IsSameNameTypes(entryA.Name, entryB.Name) ||
                !IsSameEntryDataType(entryA.DataType, entryB.DataType))
            {
                return false;
            }

            return true;
        }

        public static bool IsSameEntryDataType(EntryTypeDataType entryTypeDataTypeA, EntryTypeDataType entryTypeDataTypeB)
        {
            // Two data types are equal when both are null, when they are the same object, or when
            // their Value fields compare equal with !=.
            if (entryTypeDataTypeA == null && entryTypeDataTypeB == null)
            {
                return true;
            }
            if (entryTypeDataTypeA != null && entryTypeDataTypeB == null)
            {
                return false;
            }
            if (entryTypeDataTypeA == null && entryTypeDataTypeB != null)
            {
                return false;
            }
            if (entryTypeDataTypeA == entryTypeDataTypeB)
            {
                return true;
            }
            if (entryTypeDataTypeA.Value != entryTypeDataTypeB.Value)
            {
                return false;
            }

            return true;
        }

        public static bool IsSameEntryIndex(EntryTypeIndex entryTypeIndexA, EntryTypeIndex entryTypeIndexB)
        {
            // Indexes match on both slot-dependency flags and on the numeric value of the index
            // text.
            if (entryTypeIndexA == null && entryTypeIndexB == null)
            {
                return true;
            }
            if (entryTypeIndexA != null && entryTypeIndexB == null)
            {
                return false;
            }
            if (entryTypeIndexA == null && entryTypeIndexB != null)
            {
                return false;
            }
            if (entryTypeIndexA == entryTypeIndexB)
            {
                return true;
            }
            if (entryTypeIndexA.DependOnSlot != entryTypeIndexB.DependOnSlot ||
                entryTypeIndexA.DependOnSlotGroup != entryTypeIndexB.DependOnSlotGroup ||
                !IsSameHexDecString(entryTypeIndexA.Value, entryTypeIndexB.Value))
            {
                return false;
            }

            return true;
        }

        public static bool IsSamePdoTypeIndex(PdoTypeIndex pdoTypeIndexA, PdoTypeIndex pdoTypeIndexB)
        {
            // Same rule as IsSameEntryIndex, applied to a PDO index.
            if (pdoTypeIndexA == null && pdoTypeIndexB == null)
            {
                return true;
            }
            if (pdoTypeIndexA != null && pdoTypeIndexB == null)
            {
                return false;
            }
            if (pdoTypeIndexA == null && pdoTypeIndexB != null)
            {
                return false;
            }
            if (pdoTypeIndexA == pdoTypeIndexB)
            {
                return true;
            }
            if (pdoTypeIndexA.DependOnSlot != pdoTypeIndexB.DependOnSlot ||
                pdoTypeIndexA.DependOnSlotGroup != pdoTypeIndexB.DependOnSlotGroup ||
                !IsSameHexDecString(pdoTypeIndexA.Value, pdoTypeIndexB.Value))
            {
                return false;
            }

            return true;
        }

        public static bool IsSameEtherCATSlaveSlot(EtherCATSlaveSlot slotA, EtherCATSlaveSlot slotB)
        {
            // Slots match when every numeric setting is numerically equal, the MDP channel is
            // equal, and the names, the module ident array and the module match. The module ident
            // array is compared in any order, and the module through the whole IsSameModule chain.
            if (slotA == null && slotB == null)
            {
                return true;
            }
            if (slotA != null && slotB == null)
            {
                return false;
            }
            if (slotA == null && slotB != null)
            {
                return false;
            }
            if (slotA == slotB)
            {
                return true;
            }
            if (!IsSameHexDecString(slotA.SlotGroup, slotB.SlotGroup) ||
                !IsSameHexDecString(slotA.MinInstances, slotB.MinInstances) ||
                !IsSameHexDecString(slotA.MaxInstances, slotB.MaxInstances) ||
                !IsSameHexDecString(slotA.SlotPdoIncrement, slotB.SlotPdoIncrement) ||
                !IsSameHexDecString(slotA.SlotIndexIncrement, slotB.SlotIndexIncrement) ||
                !IsSameHexDecString(slotA.SlotGroupIndexIncrement, slotB.SlotGroupIndexIncrement) ||
                slotA.MdpChannel != slotB.MdpChannel ||
                !IsSameNameTypes(slotA.Name, slotB.Name) ||
                !IsSameHexDecStringArr(slotA.ModuleIdent, slotB.ModuleIdent) ||
                !IsSameModule(slotA.Module, slotB.Module))
            {
                return false;
            }

            return true;
        }
    }
}
