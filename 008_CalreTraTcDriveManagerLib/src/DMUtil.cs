/*
 * Static helpers for a drive-configuration library: integer and significant-digit arithmetic,
 * big-endian byte-array bit shifts, numeric, enum and path conversions, tolerant comparison of
 * motor, feedback and brake-resistor parameters, validation and correction of current-to-torque or
 * current-to-force curves, and a few cached registry and file-version checks. The curve path runs
 * from ValidateMiCurve into GetModifiedMiOrFiCurve, which fits a cubic through
 * GetPolynome3OrderVerifyResult, and the DSParameterType IsAlmostSame reuses that correction when
 * two curves differ only in their fitted points. The IsAlmostSame overloads and
 * IsAlmostSameDataTable compare numbers the same way: round both values to significant digits and
 * demand equality, or round to decimal places and accept a difference that rounds to zero. Static
 * fields cache the registry and version lookups after their first call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Globalization;
using Privalix.TcDriveCommon.Unit;
using Privalix.TcDriveCommon.LinAlg;
using CalreTra.TcDriveBase;
using Privalix.TcDriveCommon;
using System.ComponentModel;
using System.Xml.Serialization;
using System.Reflection;
using CalreTra.TcDriveManagerLib.Culture;
using Microsoft.Win32;
using CalreTra.TcDriveBase.Models;
using System.Threading.Tasks;
using System.Text.RegularExpressions;

namespace CalreTra.TcDriveManagerLib
{
    /// <summary>
    /// Holds only static members, many of them extension methods on numbers, byte arrays, enums and
    /// parameter types, so they are called as if they were instance methods of those values.
    /// </summary>
    public static class DMUtil
    {
        #region Math Operations
        /// <summary>
        /// Greatest common divisor by repeated subtraction: the larger value is reduced by the
        /// smaller until one reaches zero. Example a=12, b=18: b becomes 6, a becomes 6, then b
        /// becomes 0, so 6 is returned. A zero b on entry returns a unchanged, and a zero a returns
        /// b.
        /// </summary>
        public static long Euklid(long a, long b)
        {
            // Without this guard a zero a would leave b unchanged on every pass of the loop below;
            // Euklid(0, 0) gives 0.
            if (a == 0)
                return b;
            while (b != 0)
            {
                // When a equals b the else branch sets b to zero, which ends the loop with the
                // common value left in a.
                if (a > b)
                    a = a - b;
                else
                    b = b - a;
            }
            return a;
        }

        /// <summary>
        /// Unsigned twin of the long overload with the same zero rules: Euklid(0, 7) is 7 and
        /// Euklid(7, 0) is 7.
        /// </summary>
        public static ulong Euklid(ulong a, ulong b)
        {
            if (a == 0)
                return b;
            while (b != 0)
            {
                if (a > b)
                    a = a - b;
                else
                    b = b - a;
            }
            return a;
        }

        /// <summary>
        /// Reduces the fraction a/b in place by their greatest common divisor, keeping both signs.
        /// Example a=12, b=-18: the divisor of 12 and 18 is 6, so a becomes 2 and b becomes -3.
        /// </summary>
        public static void CancellingOut(ref long a, ref long b)
        {
            // A magnitude of 1 means the pair is already in lowest terms, so the divisor search is
            // skipped. Magnitudes are passed because the subtraction loop in Euklid works on
            // non-negative values.
            if (System.Math.Abs(a) != 1 && System.Math.Abs(b) != 1)
            {
                long ggt = Euklid(System.Math.Abs(a), System.Math.Abs(b));
                // The divisor is zero only when both values are zero; this check leaves 0/0 as it
                // is instead of dividing by zero.
                if (ggt != 0)
                {
                    a = a / ggt;
                    b = b / ggt;
                }
            }
        }

        /// <summary>
        /// Unsigned version of the in-place reduction, e.g. 8/12 becomes 2/3; a value of 1 on
        /// either side skips the work.
        /// </summary>
        public static void CancellingOut(ref ulong a, ref ulong b)
        {
            if (a != 1 && b != 1)
            {
                ulong ggt = Euklid(a, b);
                // Zero only for 0/0, which is left as it is instead of dividing by zero.
                if (ggt != 0)
                {
                    a = a / ggt;
                    b = b / ggt;
                }
            }
        }
        /// <summary>
        /// Rounds either to significant digits or to decimal places, depending on magnitude. Values
        /// below 1/digits are scaled into [0.1, 1) and rounded there, so 0.012345 with 3 digits
        /// becomes 0.0123; larger values are rounded to digits places after the point, so 123.4567
        /// with 3 becomes 123.457. The small case uses decimal arithmetic, and Math.Round rounds
        /// midpoints to even by default.
        /// </summary>
        public static double RoundToSignificantDigits(this double d, int digits)
        {
            // Zero is answered directly; its logarithm is negative infinity, which would make the
            // scale below zero.
            if (d == 0)
                return 0;

            // With 3 digits the threshold is about 0.333: 0.0012345 becomes 0.00123, while
            // 2.0012345 is rounded to 2.001.
            if (System.Math.Abs(d) < 1.0 / digits)
            {
                // scale is the power of ten just above |d|: for 0.012345, Log10 is about -1.91,
                // floor gives -2, plus one gives -1, so scale is 0.1 and d/scale is 0.12345.
                decimal scale = (decimal)Math.Pow(10, System.Math.Floor(System.Math.Log10(Math.Abs(d))) + 1);
                return (double)(scale * Math.Round((decimal)d / scale, digits));
            }
            else
            {
                return Math.Round(d, digits);
            }
        }
        /// <summary>
        /// Remainder that is never negative for a positive modulo, unlike the % operator, which
        /// keeps the dividend's sign. Example value -30, modulo 360: -30 % 360 is -30, adding 360
        /// gives 330, and 330 % 360 stays 330; value 370 gives 10.
        /// </summary>
        public static double MODABS(double value, double modulo)
        {
            return (value % modulo + modulo) % modulo;
        }

        /// <summary>
        /// Cuts d to the given number of significant digits toward zero instead of rounding.
        /// Example 1234.56 with 2 digits: Log10 is about 3.09, floor 3, so scale is 10^(3+1-2) =
        /// 100; 12.3456 truncates to 12 and the result is 1200, while -1234.56 gives -1200.
        /// </summary>
        public static double TruncateToSignificantDigits(this double d, int digits)
        {
            // Zero is returned directly because its logarithm is undefined and the scale could not
            // be formed.
            if (d == 0)
                return 0;

            decimal scale = (decimal)Math.Pow(10, System.Math.Floor(System.Math.Log10(Math.Abs(d))) + 1 - digits);
            return (double)(scale * Math.Truncate((decimal)d / scale));
        }

        /// <summary>
        /// retrieve the lowword of uint value
        /// </summary>
        /// <param name="nValue"></param>
        /// <returns></returns>
        public static uint LowWord(this uint nValue)
        {
            // Keeps the lower 16 bits: 0x12345678 gives 0x5678.
            return (uint)((nValue) & 0xffff);
        }
        /// <summary>
        /// retrieve the hiword of uint value
        /// </summary>
        /// <param name="nValue"></param>
        /// <returns></returns>
        public static uint HighWord(this uint nValue)
        {
            // Moves the upper 16 bits down: 0x12345678 gives 0x1234.
            return (uint)(((nValue) >> 16) & 0xFFFF);
        }

        #endregion
        #region Binary Representation Operations
        /// <summary>
        /// Shifts the bits of a big-endian byte array (first byte most significant) left by n and
        /// grows it at the front by (7 + n) / 8 bytes so no bit is lost. It pairs the bits carried
        /// out of each byte, x &gt;&gt; (8 - n % 8), moved one slot toward the front when n % 8 is
        /// not zero, with the bits kept in each byte, x &lt;&lt; n % 8, followed by n / 8 zero
        /// bytes; both streams are joined by index and ORed. Example {0x81}, n = 1: carries {0x01,
        /// 0x00} at indexes -1 and 0, kept bits {0x02} at index 0, result {0x01, 0x02}, which is
        /// 0x102.
        /// </summary>
        public static byte[] ShiftLeft(this byte[] array, int n)
        {
            // The output has as many bytes as the first stream, array.Length + (7 + n) / 8; index
            // -1 has no partner in the second stream, and DefaultIfEmpty lets it through with
            // nothing ORed in. With n = 0 both shifts do nothing and a copy comes back; with n =
            // 8, {0x81} becomes {0x81, 0x00}.
            return array.Select(x => (byte)(x >> 8 - n % 8)).Concat(new byte[(7 + n) / 8]).Select((x, i) => new { x, i = i - (n % 8 != 0 ? 1 : 0) }).GroupJoin(array.Select(x => (byte)(x << n % 8)).Concat(new byte[n / 8]).Select((x, i) => new { x, i }), a => a.i, y => y.i, (x, yy) => new { x = x, yy = yy }).SelectMany(a => a.yy.DefaultIfEmpty(), (a, y) => (byte)(a.x.x | (y != null ? y.x : 0))).ToArray();
        }

        /// <summary>
        /// Moves the bit stream right by n without dropping bits: n / 8 zero bytes are prepended
        /// and the remaining shift is done as a left shift by (8 - n % 8) % 8, whose extra byte
        /// holds the bits pushed past the old end. Example {0x81}, n = 1: no zero bytes, a left
        /// shift by 7 gives {0x40, 0x80}, so 10000001 becomes 01000000 followed by 1 and seven
        /// zeros.
        /// </summary>
        public static byte[] ShiftRight(this byte[] array, int n)
        {
            return (new byte[n / 8]).Concat(array.ShiftLeft((8 - n % 8) % 8)).ToArray();
        }

        /// <summary>
        /// Masks the last byte in place so only its low nBitLength % 8 bits remain. Example
        /// nBitLength 12: four bits are kept, the mask is 0x0F and a last byte 0xAB becomes 0x0B.
        /// Only the last byte is touched; a bit length that is a multiple of eight, a null array or
        /// an empty array changes nothing.
        /// </summary>
        public static void Restrict(this byte[] bytes, int nBitLength)
        {
            int nRestAppendRow = nBitLength % 8;
            if (nRestAppendRow != 0 && bytes != null && bytes.Length > 0)
            {
                byte byLastByte = bytes.Last();
                byte restictValue = 0x00;
                // Builds the mask one bit at a time: for 3 remaining bits it goes 0x01, 0x03,
                // 0x07.
                for (int i = 0; i < nRestAppendRow; i++)
                {
                    restictValue = (byte)(restictValue | (1 << i));
                }
                byLastByte = (byte)(byLastByte & restictValue);
                bytes[bytes.Length - 1] = byLastByte;
            }
        }

        #endregion
        #region Get Or Convertion Operations
        /// <summary>
        /// Writes dval as an integer numerator over a power-of-ten denominator whose exponent is
        /// the number of decimal places its decimal form carries. Example 0.125: three places, so
        /// nDenom is 1000 and nNum is 125; the fraction is not reduced. An overflow in either
        /// checked cast ends as false, with nDenom possibly already overwritten.
        /// </summary>
        public static bool TryGetNumDenom(double dval, ref int nNum, ref int nDenom)
        {
            try
            {
                int nDigitals = 0; 
                if (TryGetDigits(dval, ref nDigitals))
                {
                    // Pow returns a double, so the checked cast turns a scale above 9 (10^10
                    // exceeds int.MaxValue) into an OverflowException that the catch turns into
                    // false.
                    nDenom = checked((int)Math.Pow(10, nDigitals));
                    // Rounding absorbs binary noise in the product: 0.29 * 100 is
                    // 28.999999999999996 as a double and becomes 29.
                    nNum = checked((int)System.Math.Round(dval * nDenom));                    
                    return true;
                }                
            }
            catch (Exception)
            {
            }
            return false;
        }
        /// <summary>
        /// Reads the decimal scale of dval: after conversion to decimal, the fourth element of
        /// GetBits holds the scale in bits 16 to 23 and the sign in bit 31, so clearing the sign
        /// and shifting by 16 leaves the count of decimal places, e.g. 2.5 gives 1 and 0.125 gives
        /// 3. The conversion throws for NaN, infinities and magnitudes beyond decimal range, which
        /// ends as false.
        /// </summary>
        public static bool TryGetDigits(double dval, ref int nDigitals)
        {
            try
            {
                int signMask = 0x7FFFFFFF;
                nDigitals = (decimal.GetBits((decimal)dval)[3] & signMask) >> 16;
                return true;
            }
            catch (Exception)
            {
            }
            return false;
        }
        #endregion
        #region Parameter or String Operations
        /// <summary>
        /// Convert the Number(decimal) to binary string representation
        /// </summary>
        /// <param name="valueObj">value, can only be byte, ushort, uint, ulong, sbyte, short, int or long</param>
        /// <param name="bitsize">bit length (the value will be convert to binary string in format "0xxxxxxxxx..." )</param>
        /// <param name="bBlank">show blank between all left bits due to nibbles, if yes, the result is in format "0xxx xxxx xxxx ..." )</param>
        /// <returns></returns>
        public static string DecimalToBinaryString(object valueObj, int bitsize, bool bBlank)
        {
            // Types outside both branches, such as float, decimal or null, produce an empty
            // string, as does a bitsize of zero or less.
            var conversion = new StringBuilder();
            const int nibbleBits = 4;
            if (valueObj is byte || valueObj is ushort || valueObj is uint || valueObj is ulong)
            {
                ulong value = System.Convert.ToUInt64(valueObj);
                if (bitsize > 0)
                {
                    // Walks from bit bitsize-1 down to bit 0, so the most significant bit prints
                    // first. Example (byte)5, bitsize 8, bBlank true: bits 7 to 4 print 0000, a
                    // blank follows index 4, then 0101, giving 0b0000 0101.
                    for (int index=bitsize-1; index >= 0; --index)
                    {
                        conversion.Append(((value >> index) & 1) == 1 ? '1' : '0');
                        // A blank follows each bit whose index is a multiple of four except bit 0,
                        // so groups of four are counted from the right: bitsize 6 prints two bits,
                        // a blank, then four bits.
                        if(bBlank && index % nibbleBits == 0) //blank
                        {
                            if(index>0)
                            conversion.Append(" ");
                        }
                    }
                    conversion.Insert(0, "0b");
                }                
            }
            if (valueObj is sbyte || valueObj is short || valueObj is int || valueObj is long)
            {
                // The signed value is shifted arithmetically, so a negative value prints ones in
                // the upper positions: (sbyte)-1 with bitsize 8 gives 0b11111111, and with bitsize
                // 12 twelve ones.
                long value = System.Convert.ToInt64(valueObj);
                if (bitsize > 0)
                {
                    for (int index = bitsize - 1; index >= 0; --index)
                    {
                        conversion.Append(((value >> index) & 1) == 1 ? '1' : '0');
                        if (bBlank && index % nibbleBits == 0) //blank
                        {
                            if (index > 0)
                                conversion.Append(" ");
                        }
                    }
                    conversion.Insert(0, "0b");
                }
            }
            return conversion.ToString();
        }

        /// <summary>
        /// Order-insensitive comparison of two string sequences. Two nulls are equal, and a null
        /// list equals a list whose entries are all null or empty, which includes an empty list.
        /// </summary>
        public static bool IsSameStringList(this IEnumerable<string> strsA, IEnumerable<string> strsB)
        {
            if (strsA == null && strsB == null)
                return true;
            if (strsA == null || strsB == null)
            {
                if (strsA != null)
                    return strsA.All(s => string.IsNullOrEmpty(s));
                if (strsB != null)
                    return strsB.All(s => string.IsNullOrEmpty(s));
                return false;
            }
            // Equal counts are required first; then the number of strsA entries that occur in
            // strsB must reach strsB's count. Example {"a","b"} against {"b","a"}: counts 2 and 2,
            // both entries are found, so the lists match.
            if(strsA.Count() != strsB.Count())
                return false;
            return strsA.Where(s=> strsB.Contains(s)).Count() == strsB.Count();            
        }

        /// <summary>
        /// Places the separator only between entries, so {"a","b"} gives "a;b", an empty array
        /// gives an empty string, and a null array gives null.
        /// </summary>
        public static string StringArrayToString(string[] strs, string seperator = ";" )
        {
            if(strs != null)
            {
                var sb = new StringBuilder();
                foreach(var s in strs)
                {
                    if (sb.Length > 0) 
                        sb.Append(seperator);
                    sb.Append(s);
                }
                return sb.ToString();
            }
            return null;
        }
        /// <summary>
        /// Converts a boxed number to T and returns null instead of throwing. Integer-to-integer
        /// conversion goes through the lowercase hex text of the source, so the bit pattern is
        /// reinterpreted: byte 200 becomes "c8" and parses as sbyte -56, short -1 becomes "ffff"
        /// and parses as int 65535. A pattern too wide for T fails to parse and gives null. float
        /// and double targets use Convert; other value types give null.
        /// </summary>
        internal static T? NumericConvertTo<T>(object sourceObj) where T:struct
        {
            try
            {
                if (sourceObj != null)
                {
                    // An exact type match is unboxed with no conversion.
                    if (sourceObj is T)
                        return (T)sourceObj;
                    if (IsInteger(typeof(T)))
                    {
                        if (IsInteger(sourceObj.GetType()))
                        {
                            object convert = ParseNumericHexString(GeNumerictHexString(sourceObj), typeof(T));
                            if (convert != null)
                                return (T)convert;
                        }
                        else
                        {
                            var nSource = (Int64)System.Convert.ToDouble(sourceObj);
                            object convert = ParseNumericHexString(GeNumerictHexString(nSource), typeof(T));
                            // A negative long has a 16-digit hex form that no narrower T can hold,
                            // so -2 fails the hex parse for int and Convert.ChangeType then gives
                            // -2 by value; for a target such as uint ChangeType throws and the
                            // result is null.
                            if (convert == null)
                                convert = System.Convert.ChangeType(nSource, typeof(T));
                            if (convert != null)
                                return (T)convert;
                        }
                    }
                    else
                    {
                        if (typeof(T) == typeof(float))
                            return (T)(object)System.Convert.ToSingle(sourceObj);
                        if (typeof(T) == typeof(double))
                            return (T)(object)System.Convert.ToDouble(sourceObj);
                    }
                }
            }
            catch (Exception )
            {                
            }
            return null;
        }      
        /// <summary>
        /// True only for the eight built-in integral types; char, bool and decimal do not count.
        /// </summary>
        internal static bool IsInteger(Type type)
        {
            return type == typeof(sbyte)
                || type == typeof(short)
                || type == typeof(int)
                || type == typeof(long)
                || type == typeof(byte)
                || type == typeof(ushort)
                || type == typeof(uint)
                || type == typeof(ulong);
        }
        /// <summary>
        /// Formats an integral value as lowercase hex of its two's-complement bits, e.g. (short)-2
        /// gives "fffe"; any other type gives null, and a null obj throws on GetType.
        /// </summary>
        internal static string GeNumerictHexString(object obj)
        {
            var t = obj.GetType();
            if (t == typeof(sbyte))
                return ((sbyte)obj).ToString("x");
            else if (t == typeof(short))
                return ((short)obj).ToString("x");
            else if (t == typeof(int))
                return ((int)obj).ToString("x");
            else if (t == typeof(long))
                return ((long)obj).ToString("x");
            else if (t == typeof(byte))
                return ((byte)obj).ToString("x");
            else if (t == typeof(ushort))
                return ((ushort)obj).ToString("x");
            else if (t == typeof(uint))
                return ((uint)obj).ToString("x");
            else if (t == typeof(ulong))
                return ((ulong)obj).ToString("x");
            return null;
        }
        /// <summary>
        /// Parses hex text into the requested integral type; HexNumber accepts no sign or prefix,
        /// so the text is read as raw bits and "ff" becomes sbyte -1. Empty text, an unsupported
        /// type or text too large for the type gives null.
        /// </summary>
        internal static object ParseNumericHexString(string hexString, Type type)
        {
            try
            {
                if (string.IsNullOrEmpty(hexString))
                    return null;
                if (type == typeof(sbyte))
                    return sbyte.Parse(hexString, System.Globalization.NumberStyles.HexNumber);
                else if (type == typeof(short))
                    return short.Parse(hexString, System.Globalization.NumberStyles.HexNumber);
                else if (type == typeof(int))
                    return int.Parse(hexString, System.Globalization.NumberStyles.HexNumber);
                else if (type == typeof(long))
                    return long.Parse(hexString, System.Globalization.NumberStyles.HexNumber);
                else if (type == typeof(byte))
                    return byte.Parse(hexString, System.Globalization.NumberStyles.HexNumber);
                else if (type == typeof(ushort))
                    return ushort.Parse(hexString, System.Globalization.NumberStyles.HexNumber);
                else if (type == typeof(uint))
                    return uint.Parse(hexString, System.Globalization.NumberStyles.HexNumber);
                else if (type == typeof(ulong))
                    return ulong.Parse(hexString, System.Globalization.NumberStyles.HexNumber);
            }
            catch (Exception )
            {                
            }
            return null;
        }
        /// <summary>
        /// Get <see cref="DriveRefType"/>, containing drive referece name, as name and deviceind
        /// </summary>
        /// <param name="container"></param>
        /// <returns></returns>
        public static DriveRefType GetDriveRef(this IDriveRefTypeContainer container)
        {
            // A container that is itself a DriveRefType is returned as such, an XCOMMItem yields
            // its DrvRef, and any other container, including null, yields null.
            DriveRefType driveRefType = null;
            if (container is DriveRefType)
                driveRefType = (DriveRefType)container;
            else if (container is XCOMMItem)
                driveRefType = (container as XCOMMItem).DrvRef;
            return driveRefType;
        }

        /// <summary>
        /// get the path relative to the folder
        /// </summary>
        /// <param name="filespec"></param>
        /// <param name="folder"></param>
        public static string GetRelativePath(string filespec, string folder)
        {
            // The input comes back unchanged when either path is empty, when filespec lies outside
            // both folder and its parent, or when Uri construction fails, for example on a path
            // that is not absolute.
            string relativePath = filespec;
            // Paths under the parent of folder are accepted too, giving results that start with
            // "..": C:\Proj\Motors\a.xml against folder C:\Proj\Data gives ..\Motors\a.xml. The
            // prefix test ignores case.
            if (!string.IsNullOrEmpty(filespec) && !string.IsNullOrEmpty(folder)
                 && (filespec.StartsWith(folder, StringComparison.OrdinalIgnoreCase)
                    || filespec.StartsWith(System.IO.Path.GetDirectoryName(folder), StringComparison.OrdinalIgnoreCase))//long path
                )
            {
                try
                {
                    Uri pathUri = new Uri(filespec);
                    // Without a trailing separator MakeRelativeUri treats the last segment of
                    // folder as a file name, so C:\Proj\Data\x.xml against C:\Proj\Data would give
                    // Data\x.xml instead of x.xml.
                    if (!folder.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()))
                    {
                        folder += System.IO.Path.DirectorySeparatorChar;
                    }
                    Uri folderUri = new Uri(folder);
                    // MakeRelativeUri returns forward slashes and percent escapes, so slashes
                    // become the platform separator and escapes such as %20 turn back into spaces.
                    relativePath = Uri.UnescapeDataString(folderUri.MakeRelativeUri(pathUri).ToString().Replace(System.IO.Path.AltDirectorySeparatorChar, System.IO.Path.DirectorySeparatorChar));
                }
                catch (Exception)
                {
                }
            }
            return relativePath;
        }

        /// <summary>
        /// concate Folder and Path
        /// </summary>
        /// <param name="relativePath"></param>
        /// <param name="folder"></param>
        public static string GetAbsolutePath(string relativePath, string folder)
        {
            // A rooted path is returned as given. Otherwise folder and path are combined and
            // passed through Uri, whose LocalPath resolves . and .. segments: folder C:\Proj\Data
            // with ..\Motors\a.xml gives C:\Proj\Motors\a.xml. If the combination is not an
            // absolute URI, for example with a relative folder, the exception is swallowed and
            // relativePath is returned.
            string absoluteFileName = relativePath;
            if (!System.IO.Path.IsPathRooted(relativePath))
            {
                try
                {
                    Uri baseUri = new Uri(System.IO.Path.Combine(folder, relativePath));
                    absoluteFileName = baseUri.LocalPath;
                }
                catch (Exception)
                {
                }
            }
            return absoluteFileName;
        }

        /// <summary>
        /// Returns the name an XmlEnumAttribute gives an enum member, reduced to the part after its
        /// first colon and trimmed, or ToString when the member has no such attribute.
        /// </summary>
        public static string GetXmlEnumName<T>(T enumerationValue) where T : struct
        {
            Type t = enumerationValue.GetType();
            // The struct constraint still admits non-enum types such as int, so the enum
            // requirement is checked at run time.
            if (!t.IsEnum)
            {
                throw new ArgumentException("EnumerationValue must be of Enum type", "enumerationValue");
            }

            // GetMember finds nothing for a combined flags value such as "A, B", so such values
            // fall through to ToString.
            MemberInfo[] memberInfo = t.GetMember(enumerationValue.ToString());
            if (memberInfo != null && memberInfo.Length > 0)
            {
                object[] _attributes = memberInfo[0].GetCustomAttributes(typeof(XmlEnumAttribute), false);
                if (_attributes != null && _attributes.Length > 0)
                {
                    var xmlEnumName = ((XmlEnumAttribute)_attributes[0]).Name;
                    var inStrPos = xmlEnumName.IndexOf(":");
                    // A prefix up to the first colon is stripped only when text follows it:
                    // "ns:Value " becomes "Value" after Trim, while a name ending in the colon is
                    // kept whole.
                    if (inStrPos != -1 && (inStrPos + 1 < xmlEnumName.Length))
                    {
                        xmlEnumName = xmlEnumName.Substring(inStrPos + 1);
                    }
                    return xmlEnumName.Trim();
                }

            }
            return enumerationValue.ToString();
        }
        /// <summary>
        /// Reads the DescriptionAttribute text of an enum member; null when the value has no named
        /// member or the member carries no such attribute.
        /// </summary>
        public static string GetDescription(this System.Enum value)
        {
            Type type = value.GetType();
            var name = System.Enum.GetName(type, value);
            if (name != null)
            {
                FieldInfo field = type.GetField(name);
                if (field != null)
                {
                    DescriptionAttribute attr =
                           Attribute.GetCustomAttribute(field,
                             typeof(DescriptionAttribute)) as DescriptionAttribute;
                    if (attr != null)
                    {
                        return attr.Description;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Supplies default temperature-to-resistance tables for four sensor kinds: each branch
        /// replaces both ref arrays with ten paired points, the temperature in degrees Celsius at
        /// index i and its resistance in ohms at the same index. New arrays are created on every
        /// call, so callers may change them. For any other kind the arrays are left as passed and
        /// false is returned.
        /// </summary>
        public static bool GetDefautlMotorTempSensorRTValues(TempSensorTypeEnum selTempSensorTypeEnum, ref double[] temperatures_Celsius, ref double[] resistances_Ohm)
        {
            if (selTempSensorTypeEnum == CalreTra.TcDriveManagerLib.TempSensorTypeEnum.Item3KTY83110)
            {
                temperatures_Celsius = new double[] { -30, 0, 20, 60, 80, 100, 125, 140, 160, 175 };
                resistances_Ohm = new double[] { 632, 820, 1039, 1288, 1472, 1670, 1937, 2107, 2346, 2535 };
                return true;
            }
            else if (selTempSensorTypeEnum == CalreTra.TcDriveManagerLib.TempSensorTypeEnum.Item4KTY84130)
            {
                temperatures_Celsius = new double[] { -29.5, 2.3, 31.4, 58, 82.3, 105, 125, 144, 161, 178 };
                resistances_Ohm = new double[] { 384, 512, 640, 768, 896, 1024, 1152, 1280, 1408, 1540 };
                return true;
            }
            else if (selTempSensorTypeEnum == CalreTra.TcDriveManagerLib.TempSensorTypeEnum.Item2Temperatureswitch)
            {
                temperatures_Celsius = new double[] { -25, 0, 25, 100, 120, 150, 155, 160, 165, 180 };
                resistances_Ohm = new double[] { 180, 181, 182, 183, 250, 600, 1300, 4000, 10000, 20000 };
                return true;
            }
            else if (selTempSensorTypeEnum == CalreTra.TcDriveManagerLib.TempSensorTypeEnum.Item5Pt1000)
            {
                temperatures_Celsius = new double[] { -50, 0, 20, 40, 70, 100, 110, 120, 150, 175 };
                resistances_Ohm = new double[] { 803, 1000, 1078, 1155, 1271, 1385, 1423, 1460, 1573, 1666 };
                return true;
            }
            return false;
        }

        /// <summary>
        /// Wraps the default table for a sensor kind into a TempSensorRT parameter with two real64
        /// tables, units taken from SynchronAcMotorModel.GetDefaultParameterTableUnits. The
        /// no-sensor kind and kinds without a default table give null.
        /// </summary>
        public static DSParameterType GetDefaultTempSensorRTDSParameterType(TempSensorTypeEnum selTempSensorTypeEnum)
        {
            if (selTempSensorTypeEnum != TempSensorTypeEnum.Item0noswitchorsensor)
            {
                double[] temperatures_Celsius = null, resistances_Ohm = null;
                if (GetDefautlMotorTempSensorRTValues(selTempSensorTypeEnum, ref temperatures_Celsius, ref resistances_Ohm))
                {
                    DSParameterType dsTempSensorRT = new DSParameterType() { Name = DataNameType.TempSensorRT };

                    var paraTableList = new List<ParameterTypeDataTable>();
                    var unitFracPair = SynchronAcMotorModel.GetDefaultParameterTableUnits(DataNameType.TempSensorRT);
                    // Index 0 builds the temperature table with the X unit fraction and index 1
                    // the resistance table with the Y unit fraction; the list order becomes the
                    // table order in DataTable.
                    for (int i = 0; i < 2; i++)
                    {
                        ParameterTypeDataTable datatable = new ParameterTypeDataTable();
                        paraTableList.Add(datatable);
                        datatable.type = DataTypeType.real64;
                        var unitFrac = i == 0 ? unitFracPair.X_Unit : unitFracPair.Y_Unit;
                        datatable.unitSiNumerator = unitFrac.Numerator;
                        datatable.unitSiDenominator = unitFrac.Denominator;
                        if (i == 0)
                            datatable.item = temperatures_Celsius;
                        else if (i == 1)
                            datatable.item = resistances_Ohm;
                    }
                    dsTempSensorRT.DataTable = paraTableList.ToArray();
                    return dsTempSensorRT;
                }
            }
            return null;
        }
        /// <summary>
        /// A parameter counts as empty when it is null, has neither Data nor DataTable, has Data
        /// with a null or empty Value, or when its first table has no items or only items whose
        /// magnitude is below double.Epsilon. The loop returns on the first table, so later tables
        /// are not examined, and a zero-length table array counts as empty.
        /// </summary>
        public static bool IsDataEmpty(DSParameterType dsPara)
        {
            if (dsPara != null)
            {
                if (dsPara.Data != null)
                {
                    return string.IsNullOrEmpty(dsPara.Data.Value);
                }
                else if (dsPara.DataTable != null)
                {
                    foreach(var dt in dsPara.DataTable)
                    {
                        if (dt.item != null)
                            return dt.item.All(d => Math.Abs(d) < double.Epsilon);
                        return true;
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// check if the parameter is almost the same as the compared one
        /// </summary>
        /// <param name="dsPara"></param>
        /// <param name="dsParaCompare"></param>
        /// <param name="nSignificantOrDecimalDigits">the significant digits used to compare if compare by decimal is false; otherwise, the decimal digits used to compare in compareDecimal case</param>
        /// <param name="ignorDataType"></param>
        /// <param name="ignorZeroTableItem"></param>
        /// <param name="compareStringPatternChar">if not null, the string will be compared by the pattern whose '.' char will be replaced by the string's match char.</param>
        /// <param name="compareDecimal">if true, the values rounded to n digits after the comma will be compared</param>
        /// <returns></returns>
        public static bool IsAlmostSame(this DSParameterType dsPara, DSParameterType dsParaCompare, int[] nSignificantOrDecimalDigits, bool ignorDataType = false, bool ignorZeroTableItem = false, char? compareStringPatternChar = null, bool compareDecimal = false)
        {
            // Starts as false, so any exception caught below, such as a Value that does not parse
            // or a digits array shorter than the table count, makes the parameters count as
            // different.
            bool bIsSame = false;
            try
            {
                if (dsParaCompare == null) return false;

                if (dsParaCompare.Name != dsPara.Name) //another drive                        
                {
                    return false;
                }
                if (dsPara.Data != null)
                {
                    if (dsParaCompare.Data == null)
                    {
                        return false;
                    }
                    // The data type may be ignored, but the unit prefix and the SI unit numerator
                    // and denominator must always match, so 1000 with prefix 0 and 1 with prefix 3
                    // count as different.
                    if (!ignorDataType && (dsPara.Data.type != dsParaCompare.Data.type))
                        return false;

                    if (dsPara.Data.unitPrefix != dsParaCompare.Data.unitPrefix)
                        return false;

                    if (dsPara.Data.unitSiDenominator != dsParaCompare.Data.unitSiDenominator)
                        return false;

                    if (dsPara.Data.unitSiNumerator != dsParaCompare.Data.unitSiNumerator)
                        return false;                    

                    if (dsPara.Data.type == DataTypeType.visibleString)
                    {
                        // With a pattern character, each occurrence of it in the compared value
                        // becomes the regex wildcard '.', so "AB??" with '?' matches "AB12"; other
                        // characters keep their regex meaning, and IsMatch finds the pattern
                        // anywhere in dsPara's value. Without a pattern, String.Compare checks
                        // exact equality case-sensitively under the current culture.
                        if (compareStringPatternChar != null)
                        {
                            string regExPatternStr = dsParaCompare.Data.Value.Replace(compareStringPatternChar.Value, '.');
                            return Regex.IsMatch(dsPara.Data.Value, regExPatternStr);
                        }
                        else                        
                            return String.Compare(dsPara.Data.Value, dsParaCompare.Data.Value, false) == 0;
                    }

                    // Numeric values are stored as invariant-culture text; text that does not
                    // parse throws and the catch yields false.
                    double dval = double.Parse(dsPara.Data.Value, System.Globalization.CultureInfo.InvariantCulture);
                    double dvalCompare = double.Parse(dsParaCompare.Data.Value, System.Globalization.CultureInfo.InvariantCulture);

                    if (compareDecimal)
                    {
                        // Decimal mode with d = nSignificantOrDecimalDigits[0]: equal when both
                        // round to the same value at d places, or when their difference rounds to
                        // zero at d places. Example d = 2: 1.004 and 1.006 round to 1.00 and 1.01,
                        // but the difference 0.002 rounds to 0.00, so they count as the same.
                        bIsSame = System.Math.Abs(System.Math.Round(dval, nSignificantOrDecimalDigits[0]) - System.Math.Round(dvalCompare, nSignificantOrDecimalDigits[0])) <= double.Epsilon;
                        if (!bIsSame)
                        {
                            // For kT a rounded difference up to 1 is accepted: 10.0 against 10.8
                            // gives 0.8 and counts as the same, 10.0 against 11.6 does not.
                            if (dsPara.Name == DataNameType.kT)
                                bIsSame = System.Math.Round(System.Math.Abs(dval - dvalCompare), nSignificantOrDecimalDigits[0]) <= 1;
                            else
                                bIsSame = System.Math.Round(System.Math.Abs(dval - dvalCompare), nSignificantOrDecimalDigits[0]) <= double.Epsilon;
                        }                            
                    }
                    else
                    {
                        // Significant-digit mode rounds both values with RoundToSignificantDigits
                        // and needs exact equality: with 3 digits, 0.012345 and 0.01234 both give
                        // 0.0123.
                        bIsSame = DMUtil.RoundToSignificantDigits(dval, nSignificantOrDecimalDigits[0]).CompareTo(DMUtil.RoundToSignificantDigits(dvalCompare, nSignificantOrDecimalDigits[0])) == 0;
                    }
                    return bIsSame;
                }
                else if (dsPara.DataTable != null)
                {
                    if (dsParaCompare.DataTable == null)
                    {
                        return false;
                    }
                    // Tables are compared pairwise by position, table i with its own digit count
                    // nSignificantOrDecimalDigits[i].
                    if (dsPara.DataTable.Length != dsParaCompare.DataTable.Length)
                    {
                        return false;
                    }
                    int nNotSameCount = 0;
                    for (int i = 0; i < dsPara.DataTable.Length; i++)
                    {
                        if (!IsAlmostSameDataTable(dsPara.DataTable[i], dsParaCompare.DataTable[i],nSignificantOrDecimalDigits[i], ignorZeroTableItem, compareDecimal))
                        {
                            nNotSameCount++;
                        }
                    }
                    // A table mismatch is tolerated only for the two current-dependent torque or
                    // force curves, where the torque or force table is compared again after a
                    // polynomial correction.
                    if (nNotSameCount > 0)
                    {
                        // The current table 0 must still match; only the torque or force table may
                        // differ before the correction is applied.
                        if ((dsPara.Name == DataNameType.MainCurrent1IdependMFCorve) || (dsPara.Name == DataNameType.MainCurrentIdependMFCorve))
                        {
                            //check if Current 0 are identical
                            if (!IsAlmostSameDataTable(dsPara.DataTable[0], dsParaCompare.DataTable[0], nSignificantOrDecimalDigits[0], ignorZeroTableItem, compareDecimal))
                            {
                                return false;
                            }
                            else //check if M0 /F0 polynome is identical
                            {
                                // For two-table curves, the side with more nonzero current and
                                // torque or force pairs is corrected by GetModifiedMiOrFiCurve and
                                // its table 1 is compared with the other side's table 1 using
                                // nSignificantOrDecimalDigits[1]. When the tables do not number
                                // exactly two, the matching current table alone leads to true.
                                if (dsPara.DataTable.Length == 2 && dsParaCompare.DataTable.Length == 2)
                                {
                                    var arrI_ori = new List<double>();
                                    var arrMF_ori = new List<double>();
                                    FillNorzeroArray(dsPara, arrI_ori, arrMF_ori);
                                    var arrI_comp = new List<double>();
                                    var arrMF_comp = new List<double>();
                                    FillNorzeroArray(dsParaCompare, arrI_comp, arrMF_comp);
                                    // A tie goes to the else branch, which corrects the compared
                                    // parameter instead of dsPara.
                                    if(arrI_ori.Count > arrI_comp.Count) { //polynome2 computed by polynome1
                                        var dpara = GetModifiedMiOrFiCurve(dsPara);
                                        if (!IsAlmostSameDataTable(dpara.DataTable[1], dsParaCompare.DataTable[1], nSignificantOrDecimalDigits[1], ignorZeroTableItem, compareDecimal))
                                            return false;
                                    }
                                    else
                                    {
                                        var dparaComp = GetModifiedMiOrFiCurve(dsParaCompare);
                                        if (!IsAlmostSameDataTable(dparaComp.DataTable[1], dsPara.DataTable[1], nSignificantOrDecimalDigits[1], ignorZeroTableItem, compareDecimal))
                                            return false;
                                    }
                                }
                            }
                        }
                        else
                            return false;
                    }
                    return true;
                }
            }
            catch (Exception )
            {
            }
            return bIsSame;
        }

        /// <summary>
        /// Works on the object returned by BaseTypeSerializer.Clone rather than on oriDSPara, fits
        /// a cubic to the curve with a zero point prepended, and replaces the torque or force items
        /// at indexes 1, 4 and 9 with the cubic's value at the current stored there, so both tables
        /// need at least ten items. An invalid fit leaves the values as they were; if the corrected
        /// points fail the second check, an exception with its message reaches the caller.
        /// </summary>
        internal static DSParameterType GetModifiedMiOrFiCurve(DSParameterType oriDSPara, Privalix.TcDriveCommon.ITcDriveReporter report = null)
        {
            try
            {
                DSParameterType dsPara = BaseTypeSerializer.Clone(oriDSPara);
                if (dsPara != null)
                {
                    // Prepending 0 to both tables anchors the fit at the origin: currents {I1..In}
                    // become {0, I1..In}, and the torque or force table is shifted the same way so
                    // the pairs stay aligned.
                    var arrIwithInitValue0 = new double[dsPara.DataTable[0].item.Length+1];//quick solution: add 0 at the first postion from function curve
                    Array.Copy(dsPara.DataTable[0].item, 0, arrIwithInitValue0, 1, dsPara.DataTable[0].item.Length);
                    var arrF_or_MWithInitValue0 = new double[dsPara.DataTable[1].item.Length + 1];//quick solution identical with above arrIwithInitValue0
                    Array.Copy(dsPara.DataTable[1].item, 0, arrF_or_MWithInitValue0, 1, dsPara.DataTable[1].item.Length);
                    var polynome3OrderVerifyResult = GetPolynome3OrderVerifyResult(arrIwithInitValue0, arrF_or_MWithInitValue0);

                    if (polynome3OrderVerifyResult.IsValid)
                    {
                        Polynome poly = polynome3OrderVerifyResult.Polynome3Degree;

                        if (poly != null)
                        {
                            // The corrected points are collected at indexes 1 to 3 of arrI and
                            // arrM_or_F, whose index 0 keeps the default 0, so the check below
                            // sees (0,0) and the three rewritten points.
                            int[] positonToModify = new[] { 1, 4, 9 };  //improvement: limit the change of the function curve     
                            var arrI = new double[4];
                            var arrM_or_F = new double[4];
                            int nStart = 1;
                            foreach (int i in positonToModify)
                            {
                                arrI[nStart] = dsPara.DataTable[0].item[i];                                
                                double y_old = dsPara.DataTable[1].item[i];
                                arrM_or_F[nStart] = poly.eval(arrI[nStart]);                                
                                dsPara.DataTable[1].item[i] = arrM_or_F[nStart];                                
                                nStart++;
                            }
                            // Fitting a cubic to these four points checks that the corrected curve
                            // still has no extremum inside the current range; a failure becomes an
                            // exception carrying the error text.
                            var bounedCheck = GetPolynome3OrderVerifyResult(arrI, arrM_or_F);
                            if (!bounedCheck.IsValid) //if validation error
                            {
                                throw new Exception(bounedCheck.ErrMessage);
                            }
                        }
                        else if(report != null)
                        {
                            report.OutputError(string.Format("The data in {0} is not valid.", oriDSPara.Name));
                        }
                    }
                }
                return dsPara;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Fits a third-degree polynomial to the points with Polynome.approximate and accepts it
        /// when its derivative has no root strictly between 0 and the largest current, so the curve
        /// has no extremum there. The result carries the polynomial, the flag and an Info or
        /// ErrMessage listing the coefficients from the cubic term down and, where roots were
        /// found, the smallest and largest current. A null fit leaves IsValid false with no
        /// message; an exception stores its text in ErrMessage.
        /// </summary>
        public static Polynome3DegreeVerifyResult GetPolynome3OrderVerifyResult(double[] arrI, double[] arrMorF)
        {
            var result = new Polynome3DegreeVerifyResult() { IsValid = false };
            try
            {
                //Calculate the polynomial of size 3: 
                Polynome polynom_3Degree_Coefficient = Polynome.approximate(new Vector(arrI), new Vector(arrMorF), 3);

                //get a polynome: y = a1*x1+a2*x2 + a3*x3 + a0, it returns null if the polynomial is always increasing                    
                if (polynom_3Degree_Coefficient != null)
                {
                    result.Polynome3Degree = polynom_3Degree_Coefficient; 
                    // Taking Coefficients[k] as the factor of x^k, the vector (c1, 2c2, 3c3) is
                    // the derivative c1 + 2c2x + 3c3x², so its roots are the fit's extrema.
                    Vector vRoots = new Polynome(new Vector(polynom_3Degree_Coefficient.Coefficients[1], (2 * polynom_3Degree_Coefficient.Coefficients[2]), (3 * polynom_3Degree_Coefficient.Coefficients[3]))).calcRoots();
                    
                    //should works even if only one zero
                    if (vRoots != null)
                    {
                        vRoots.sort(); //not sure if nesccceary to assume Root sorted or not, but add to make sure

                        bool bIsValidScope = false;
                        // A single derivative root passes when it lies at or below 0 or at or
                        // above the largest current.
                        if (vRoots.Count() == 1)// might be Doppelnullstelle
                        {
                            //that means the curve is always ascending and has at least one zero, but as extremal not (such as before, after extremum point).
                            bIsValidScope = vRoots[0] <= 0 || vRoots[0] >= arrI.Max();
                        }                        
                        else if (vRoots.Max() < 0 || vRoots.Min() > arrI.Max()) //function extramal both greater or smaller than 0 (all zeros weired outside of (0, maxArri)
                        {
                            // Two roots both below 0 or both above the largest current leave the
                            // range free of extrema: with largest current 10, roots -5 and -1
                            // pass.
                            bIsValidScope = true;
                        }
                        else
                        {
                            //lim value w.r.t I0 <= 0 value=M0; Iresult
                            bIsValidScope = (vRoots.Min() <= 0 && vRoots.Max() >= arrI.Max());   //function extramal in the scope between I0=0 and I0=max (at least one zero)
                        }

                        if (bIsValidScope)
                        {                            
                            result.IsValid = true;
                            result.Info = string.Format(Culture.Strings.The_polynome_y0x1x2x3_is_homog, polynom_3Degree_Coefficient.Coefficients[3], polynom_3Degree_Coefficient.Coefficients[2], polynom_3Degree_Coefficient.Coefficients[1], polynom_3Degree_Coefficient.Coefficients[0], arrI.Min(), arrI.Max());
                            return result;
                        }
                        else
                        {
                            result.IsValid = false;
                            result.ErrMessage = string.Format(Culture.Strings.The_polynome_y0x1x2x3_is_not_h, polynom_3Degree_Coefficient.Coefficients[3], polynom_3Degree_Coefficient.Coefficients[2], polynom_3Degree_Coefficient.Coefficients[1], polynom_3Degree_Coefficient.Coefficients[0], arrI.Min(), arrI.Max());
                            return result;
                        }
                    }
                    //added: also return true is the function curve is always ascending and do not find Nullstelle, as well as not equal to 0                    
                    //a function which is strictly monotonically increasing and whose value at the input value 0 is not equal to 0 is also a valid function curve
                    result.IsValid = true;
                    // This info format takes only the four coefficients, without the current
                    // range.
                    result.Info = string.Format(Culture.Strings.The_polynome_y0x1x2x3_is_homog_1, polynom_3Degree_Coefficient.Coefficients[3], polynom_3Degree_Coefficient.Coefficients[2], polynom_3Degree_Coefficient.Coefficients[1], polynom_3Degree_Coefficient.Coefficients[0]);
                    return result;
                }
            }
            catch (Exception ex)
            {
                result.ErrMessage = ex.ToString();
            }
            return result;
        }        

        /// <summary>
        /// validate the M/I or F/I curves of the parameter list
        /// </summary>
        /// <param name="databaseParameters"></param>
        /// <returns>modified dsparalist like peak value that Ri value limitation from 3 X max. current to max. current</returns>
        public static List<DSParameterType> ValidateMiCurve(List<DSParameterType> databaseParameters, Privalix.TcDriveCommon.ITcDriveReporter report = null)
        {
            // Any exception, including the bound-check failure thrown by GetModifiedMiOrFiCurve,
            // abandons the whole result: it is reported through report when one is given, and the
            // input list itself is returned.
            try
            {
                var result = new List<DSParameterType>();                

                foreach (DSParameterType dsPara in databaseParameters)
                {
                    // Parameters other than the two current-dependent curves are passed on as
                    // BaseTypeSerializer.Clone returns them; the curves are replaced by their
                    // corrected form, and a null correction result drops that curve from the list.
                    if (dsPara.Name != DataNameType.MainCurrent1IdependMFCorve && dsPara.Name != DataNameType.MainCurrentIdependMFCorve)
                    {
                        result.Add(BaseTypeSerializer.Clone(dsPara));
                    }
                    else
                    {
                        DSParameterType dsParaModified = GetModifiedMiOrFiCurve(dsPara, report);
                        if (dsParaModified != null)
                            result.Add(dsParaModified);
                    }                                            
                }

                return result;
            }
            catch(Exception ex)
            {
                report?.OutputMessage(ex.ToString());
            }
            return databaseParameters;
        }

        /// <summary>
        /// Checks current against torque (rotary) or force (linear) points: both arrays present, of
        /// equal length and with at least three points, no negative values, both strictly
        /// increasing from a prepended zero, and finally a cubic fit without an extremum in range.
        /// All failures found are joined into ErrMessage, one per line; an unexpected exception
        /// gives null.
        /// </summary>
        public static VerifyResult ValidateMiOrFiCurve(bool isRotary, double[] arrIwithout0, double[] arrMorFwithout0)
        {
            try
            {                
                if (arrIwithout0 == null || arrMorFwithout0 == null)
                    return new VerifyResult() { IsValid = false, ErrMessage = Culture.Strings.At_least_one_of_the_array_is_n };

                if (arrIwithout0.Length != arrMorFwithout0.Length)
                    return new VerifyResult() { IsValid = false, ErrMessage = Culture.Strings.The_both_array_size_has_to_be_ };
                //byte size 3 are neccessary to approximate the polynomyal 
                if (arrIwithout0.Length < 3)
                    return new VerifyResult() { IsValid = false, ErrMessage = Culture.Strings.The_both_array_size_should_not };

                // alway add an potition-0 to the beginning
                var arrI = new double[arrIwithout0.Length + 1];  //quick solution
                // The prepended zero makes the first point part of the rising checks, so a first
                // current of 0 fails at index 0. Reported indexes refer to these extended arrays:
                // index i is the step from entry i to entry i+1, with the zero as entry 0.
                Array.Copy(arrIwithout0, 0, arrI, 1, arrIwithout0.Length);

                var arrM_or_F = new double[arrMorFwithout0.Length + 1]; //quick solution: identical with above line
                Array.Copy(arrMorFwithout0, 0, arrM_or_F, 1, arrMorFwithout0.Length);

                //no negative Iresult Value allowd
                if (arrI.Any(p => p < 0) || arrM_or_F.Any(p => p < 0))
                    return new VerifyResult() { IsValid = false, ErrMessage = Culture.Strings.Negative_value_is_not_allowed };

                // Current I shall be increasing                
                string cErrI = string.Empty;
                for (int i = 0; i + 1 < arrI.Length; i++)
                {
                    // A step smaller than double.Epsilon, including an equal or falling value,
                    // fails. Example currents {1, 2, 2}: extended to {0, 1, 2, 2}, the step at
                    // index 2 is 0, so the message is formatted with 2.
                    if ((arrI[i + 1] - arrI[i]) < double.Epsilon)
                    {
                        cErrI = string.Format(Culture.Strings.Current_I0_has_to_be_increasing, i);
                        break;
                    }
                }

                // M0/F0 increasing                
                string cErrM_F = string.Empty;
                for(int i=0;i+1<arrM_or_F.Length;i++)
                {
                    if (arrM_or_F[i + 1] - arrM_or_F[i] < double.Epsilon)
                    {
                        cErrM_F = isRotary ? string.Format(Culture.Strings.Torque_M0_has_to_be_increasing, i): string.Format(Culture.Strings.Force_F0_has_to_be_increasing, i);                        
                        break;
                    }
                }
                
                //if no error now, check the polynome
                string cErrPolynome = string.Empty;
                // The polynomial is only fitted when both sequences rise, so its message never
                // appears together with a rising-order error.
                if (string.IsNullOrEmpty(cErrI) && string.IsNullOrEmpty(cErrM_F))
                {
                    var validateResult = GetPolynome3OrderVerifyResult(arrI, arrM_or_F);

                    if (!validateResult.IsValid)
                        cErrPolynome = validateResult.ErrMessage;
                }

                if (string.IsNullOrEmpty(cErrI) && string.IsNullOrEmpty(cErrM_F) && string.IsNullOrEmpty(cErrPolynome))
                {
                    return new VerifyResult() { IsValid = true };
                }
                else
                {
                    var sb = new StringBuilder();
                    if (!string.IsNullOrEmpty(cErrI))
                        sb.AppendLine(cErrI);
                    if (!string.IsNullOrEmpty(cErrM_F))
                        sb.AppendLine(cErrM_F);
                    if (!string.IsNullOrEmpty(cErrPolynome))
                        sb.AppendLine(cErrPolynome);

                    return new VerifyResult() { IsValid = false, ErrMessage = sb.ToString() };
                }                
            }
            catch
            {
                
            }
            return null;
        }

        /// <summary>
        /// Checks a current-to-Lq table: both arrays present, equal length, at least three points,
        /// no negatives, current strictly increasing and inductance never rising. No zero is
        /// prepended and no polynomial is fitted here, so reported indexes count from the first
        /// given entry.
        /// </summary>
        public static VerifyResult ValidateLqiCurve(double[] arrIwithout0, double[] arrLqithout0)
        {
            try
            {
                if (arrIwithout0 == null || arrLqithout0 == null)
                    return new VerifyResult() { IsValid = false, ErrMessage = Culture.Strings.At_least_one_of_the_array_is_n };            

                if (arrIwithout0.Length != arrLqithout0.Length)
                    return new VerifyResult() { IsValid = false, ErrMessage = Culture.Strings.The_both_array_size_has_to_be_ };

                if (arrIwithout0.Length < 3)
                    return new VerifyResult() { IsValid = false, ErrMessage = Culture.Strings.The_both_array_size_should_not };

                //no negative value allowd
                if (arrIwithout0.Any(p => p < 0) || arrLqithout0.Any(p => p<0))
                    return new VerifyResult() { IsValid = false, ErrMessage = Culture.Strings.Negative_value_is_not_allowed };

                // Current I shall be increasing
                string cErrI = string.Empty;
                for (int i = 0; i + 1 < arrIwithout0.Length; i++)
                {
                    if ((arrIwithout0[i + 1] - arrIwithout0[i]) < double.Epsilon)
                    {
                        cErrI = string.Format(Culture.Strings.Current_I0_has_to_be_increasing, i);
                        break;
                    }
                }

                // Lq0 decrease                
                string cErrLq = string.Empty;
                for (int i = 0; i + 1 < arrLqithout0.Length; i++)
                {
                    // Equal neighbours pass; only a rise above double.Epsilon fails. Example {5,
                    // 4, 4} passes, while {5, 4, 4.5} fails at index 1.
                    if (arrLqithout0[i + 1] - arrLqithout0[i] > double.Epsilon)
                    {
                        cErrLq = string.Format(Culture.Strings.Inductance_Lq0_has_to_be_decre, i);
                        break;
                    }
                }

                if (string.IsNullOrEmpty(cErrI) && string.IsNullOrEmpty(cErrLq))
                {
                    return new VerifyResult() { IsValid = true };
                }
                else
                {
                    var sb = new StringBuilder();
                    if (!string.IsNullOrEmpty(cErrI))
                        sb.AppendLine(cErrI);
                    if (!string.IsNullOrEmpty(cErrLq))
                        sb.AppendLine(cErrLq);

                    return new VerifyResult() { IsValid = false, ErrMessage = sb.ToString() };
                }         
            }
            catch
            {
            }
            return null;
        }

        /// <summary>
        /// Collects, in order, the point pairs of a two-table curve where both the current and the
        /// torque or force exceed double.Epsilon; IsAlmostSame compares the counts to pick the side
        /// to correct. Tables of different length add nothing.
        /// </summary>
        private static void FillNorzeroArray(DSParameterType dsPara, List<double> arrI, List<double> arrMF)
        {
            if (dsPara.DataTable[0].item?.Length == dsPara.DataTable[1].item?.Length)
            {
                for (int i = 0; i < dsPara.DataTable[1].item.Length; ++i)
                {
                    if (dsPara.DataTable[0].item[i] > double.Epsilon
                        && dsPara.DataTable[1].item[i] > double.Epsilon)//only the item != 0 will be filled, in general 
                    {
                        arrI.Add(dsPara.DataTable[0].item[i]);
                        arrMF.Add(dsPara.DataTable[1].item[i]);
                    }
                }
            }
        }

        /// <summary>
        /// check if the data table is almost the same as the compared one
        /// </summary>
        /// <param name="datatable"></param>
        /// <param name="datatabeleCompare"></param>
        /// <param name="nSignificantOrDecimalDigit"></param>
        /// <param name="ignorZeroTableItem"></param>
        /// <param name="compareDecimal">if true, the values rounded to n digits after the comma will be compared</param>
        /// <returns></returns>
        private static bool IsAlmostSameDataTable(this ParameterTypeDataTable datatable, ParameterTypeDataTable datatabeleCompare, int nSignificantOrDecimalDigit, bool ignorZeroTableItem, bool compareDecimal)
        {
            // A null compared table never matches, while two tables that both lack items do.
            if (datatabeleCompare == null)
                return false;

            var arrItem = datatable.item;
            var arrItemCompare = datatabeleCompare.item;
            if (arrItem == null && arrItemCompare == null)
                return true;
            if (arrItem == null || arrItemCompare == null)
                return false;

            if (arrItem.Length != arrItemCompare.Length)
                return false;

            for (int i = 0; i < arrItem.Length; i++)
            {
                double itemValue = arrItem[i];
                // With ignorZeroTableItem, a position where either side holds zero is skipped, so
                // zero padding on one side causes no mismatch: {1, 0, 3} matches {1, 2, 3}.
                if (ignorZeroTableItem && System.Math.Abs(itemValue) <= double.Epsilon)
                {
                    continue;
                }
                double itemValueCompar = arrItemCompare[i];
                if (ignorZeroTableItem && System.Math.Abs(itemValueCompar) <= double.Epsilon)
                {
                    continue;
                }
                bool bIsSame = false;
                if (compareDecimal)
                {
                    // Same decimal-place rule as the single-value comparison, without the kT
                    // tolerance.
                    bIsSame = System.Math.Abs(System.Math.Round(itemValue, nSignificantOrDecimalDigit) - System.Math.Round(itemValueCompar, nSignificantOrDecimalDigit)) <= double.Epsilon;
                    if (!bIsSame)
                    {
                        bIsSame = System.Math.Round(System.Math.Abs(itemValue - itemValueCompar), nSignificantOrDecimalDigit) <= double.Epsilon;
                    }
                }
                else
                {
                    bIsSame = DMUtil.RoundToSignificantDigits(itemValue, nSignificantOrDecimalDigit).CompareTo(DMUtil.RoundToSignificantDigits(itemValueCompar, nSignificantOrDecimalDigit)) == 0;
                }
                if (!bIsSame)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// check if the motor types are the same
        /// </summary>
        /// <param name="dmMotor_A"></param>
        /// <param name="dmMotor_B"></param>
        /// <returns></returns>
        public static bool IsSameDMMotorType(DMMotorType dmMotor_A, DMMotorType dmMotor_B)
        {
            // Both motors must be non-null and Equals each other; then each parameter of A needs a
            // same-named parameter in B that IsAlmostSame accepts at 3 significant digits, with
            // one digit count per table for up to two tables. Parameters present only in B are not
            // looked at.
            if (dmMotor_A != null && dmMotor_B != null)
            {
                if (dmMotor_A.Equals(dmMotor_B))
                {
                    foreach (DSParameterType dspara_A in dmMotor_A.DatabaseParameters)
                    {
                        var dspara_B = dmMotor_B.DatabaseParameters.FirstOrDefault(p => p.Name == dspara_A.Name);
                        if (dspara_B == null)
                            return false;
                        if (!dspara_A.IsAlmostSame(dspara_B, new int[] { 3, 3 }))
                            return false;
                    }
                    return true;
                }               
            }
            return false;
        }

        /// <summary>
        /// check if the external brake resistor types are the same
        /// </summary>
        /// <param name="dsBrake_A"></param>
        /// <param name="dsBrake_B"></param>
        /// <returns></returns>
        public static bool IsSameInfeedTypeExternalBrakeResistor(ExternalBrakeResistorType dsBrake_A, ExternalBrakeResistorType dsBrake_B)
        {
            // Same procedure as IsSameDMMotorType, using the brake-resistance overload of
            // IsAlmostSame on each parameter of A.
            if (dsBrake_A != null && dsBrake_B != null)
            {
                if (dsBrake_A.Equals(dsBrake_B))
                {
                    foreach (BrakeResistanceParameterType dspara_A in dsBrake_A.DatabaseParameters)
                    {
                        var dspara_B = dsBrake_B.DatabaseParameters.FirstOrDefault(p => p.Name == dspara_A.Name);
                        if (dspara_B == null)
                            return false;
                        if (!dspara_A.IsAlmostSame(dspara_B, new int[] { 3, 3 }))
                            return false;
                    }
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Check if the values of the brake resistance parameters are the same
        /// </summary>
        /// <param name="dsPara"></param>
        /// <param name="dsParaCompare"></param>
        /// <param name="nSignificantOrDecimalDigits"></param>
        /// <param name="ignorDataType"></param>
        /// <param name="ignorZeroTableItem"></param>
        /// <param name="compareDecimal"></param>
        /// <returns></returns>
        public static bool IsAlmostSame(this BrakeResistanceParameterType dsPara, BrakeResistanceParameterType dsParaCompare, int[] nSignificantOrDecimalDigits, bool ignorDataType = false, bool ignorZeroTableItem = false, bool compareDecimal = false)
        {
            try
            {
                if (dsParaCompare == null) return false;

                if (dsParaCompare.Name != dsPara.Name) //another drive                        
                {
                    return false;
                }
                // Single values go to the DataType overload and tables to the DataTableType array
                // overload; a parameter with neither, or any exception, gives false. There is no
                // string pattern option here.
                if (dsPara.Data != null)
                {
                    return dsPara.Data.IsAlmostSame(dsParaCompare.Data, nSignificantOrDecimalDigits, ignorDataType, ignorZeroTableItem, compareDecimal);
                }
                else if (dsPara.DataTable != null)
                {
                    return dsPara.DataTable.IsAlmostSame(dsParaCompare.DataTable, nSignificantOrDecimalDigits, ignorDataType, ignorZeroTableItem, compareDecimal);                    
                }
            }
            catch (Exception )
            {
            }
            return false;
        }


        /// <summary>
        /// check if the feedback types are the same, only for package <see cref="DMPackage_Type.Feedback"/>
        /// </summary>
        /// <param name="dmFeedback_A"></param>
        /// <param name="dmFeedback_B"></param>
        /// <returns></returns>
        public static bool IsSameDMFeedbackType(DMFeedbackType dmFeedback_A, DMFeedbackType dmFeedback_B)
        {
            // Same procedure as IsSameDMMotorType, comparing the FeedbackParameterType entries of
            // A against same-named entries of B.
            if (dmFeedback_A != null && dmFeedback_B != null)
            {
                if (dmFeedback_A.Equals(dmFeedback_B))
                {
                    foreach (FeedbackParameterType dspara_A in dmFeedback_A.DatabaseParameters)
                    {
                        var dspara_B = dmFeedback_B.DatabaseParameters.FirstOrDefault(p => p.Name == dspara_A.Name);
                        if (dspara_B == null)
                            return false;
                        if (!dspara_A.IsAlmostSame(dspara_B, new int[] { 3, 3 }))
                            return false;
                    }
                    return true;
                }

            }
            return false;
        }

        /// <summary>
        /// Check if the values of the feedback parameters are the same, only for <see cref="FeedbackParameterType"/>
        /// </summary>
        /// <param name="dsPara"></param>
        /// <param name="dsParaCompare"></param>
        /// <param name="nSignificantOrDecimalDigits"></param>
        /// <param name="ignorDataType"></param>
        /// <param name="ignorZeroTableItem"></param>
        /// <param name="compareDecimal"></param>
        /// <returns></returns>
        public static bool IsAlmostSame(this FeedbackParameterType dsPara, FeedbackParameterType dsParaCompare, int[] nSignificantOrDecimalDigits, bool ignorDataType = false, bool ignorZeroTableItem = false, bool compareDecimal = false)
        {
            try
            {
                if (dsParaCompare == null) return false;

                if (dsParaCompare.Name != dsPara.Name) //another drive                        
                {
                    return false;
                }
                // Dispatches like the brake-resistance overload: single values to the DataType
                // overload, tables to the DataTableType array overload.
                if (dsPara.Data != null)
                {
                    return dsPara.Data.IsAlmostSame(dsParaCompare.Data, nSignificantOrDecimalDigits, ignorDataType, ignorZeroTableItem, compareDecimal);
                }
                else if (dsPara.DataTable != null)
                {
                    return dsPara.DataTable.IsAlmostSame(dsParaCompare.DataTable, nSignificantOrDecimalDigits, ignorDataType, ignorZeroTableItem, compareDecimal);
                }
            }
            catch (Exception )
            {
            }
            return false;
        }

        public static bool IsAlmostSame(this DataType data, DataType dataCompare, int[] nSignificantOrDecimalDigits, bool ignorDataType = false, bool ignorZeroTableItem = false, bool compareDecimal = false)
        {
            try
            {

                // A null data gives false, as does a parse failure caught below. Strings must be
                // equal under current-culture rules, and numbers follow the decimal-place or
                // significant-digit rule of the DSParameterType overload, without its kT tolerance
                // or pattern matching.
                if (dataCompare == null) return false;
                if (data != null)
                {
                    bool bIsSame = false;
                    if (dataCompare == null)
                    {
                        return false;
                    }
                    // The type may be ignored, but the unit prefix and the SI numerator and
                    // denominator must match exactly.
                    if (!ignorDataType && (data.type != dataCompare.type))
                        return false;

                    if (data.unitPrefix != dataCompare.unitPrefix)
                        return false;

                    if (data.unitSiDenominator != dataCompare.unitSiDenominator)
                        return false;

                    if (data.unitSiNumerator != dataCompare.unitSiNumerator)
                        return false;

                    if (data.type == DataTypeType.visibleString)
                        return String.Compare(data.Value, dataCompare.Value, false) == 0;

                    double dval = double.Parse(data.Value, System.Globalization.CultureInfo.InvariantCulture);
                    double dvalCompare = double.Parse(dataCompare.Value, System.Globalization.CultureInfo.InvariantCulture);

                    if (compareDecimal)
                    {
                        bIsSame = System.Math.Abs(System.Math.Round(dval, nSignificantOrDecimalDigits[0]) - System.Math.Round(dvalCompare, nSignificantOrDecimalDigits[0])) <= double.Epsilon;
                        if (!bIsSame)
                            bIsSame = System.Math.Round(System.Math.Abs(dval - dvalCompare), nSignificantOrDecimalDigits[0]) <= double.Epsilon;
                    }
                    else
                    {
                        bIsSame = DMUtil.RoundToSignificantDigits(dval, nSignificantOrDecimalDigits[0]).CompareTo(DMUtil.RoundToSignificantDigits(dvalCompare, nSignificantOrDecimalDigits[0])) == 0;
                    }
                    return bIsSame;
                }
            }
            catch (Exception )
            {
            }
            return false;
        }

        public static bool IsAlmostSame(this DataTableType [] dataTableArr, DataTableType[] dataTableArrCompare, int[] nSignificantOrDecimalDigits, bool ignorDataType = false, bool ignorZeroTableItem = false, bool compareDecimal = false)
        {
            try
            {
                // Compares table arrays by position, always with nSignificantOrDecimalDigits[0]. A
                // compared array with fewer tables throws on indexing and ends as false; extra
                // compared tables are not visited, and a table whose itemAsDouble is null is
                // skipped without looking at its partner's items.
                if (dataTableArr != null)
                {
                    if (dataTableArrCompare == null)
                    {
                        return false;
                    }

                    bool bIsSame = false;
                    int nIndex = 0;
                    foreach(var dataTable in dataTableArr)
                    {                        
                        if(dataTableArrCompare[nIndex]== null)
                        {
                            return false;
                        }
                        var arrItem = dataTable.itemAsDouble;
                        if (arrItem != null)
                        {
                            var arrItemCompare = dataTableArrCompare[nIndex].itemAsDouble;
                            if (arrItemCompare == null)
                            {
                                return false;
                            }                            

                            if (arrItem.Length != arrItemCompare.Length)
                            {
                                return false;
                            }

                            for (int i = 0; i < arrItem.Length; i++)
                            {
                                double itemValue = arrItem[i];
                                // Only a zero on this side is skipped; a zero in the compared item
                                // still takes part.
                                if (ignorZeroTableItem && System.Math.Abs(itemValue) <= double.Epsilon)
                                {
                                    continue;
                                }
                                double itemValueCompar = arrItemCompare[i];
                               
                                if (compareDecimal)
                                {
                                    bIsSame = System.Math.Abs(System.Math.Round(itemValue, nSignificantOrDecimalDigits[0]) - System.Math.Round(itemValueCompar, nSignificantOrDecimalDigits[0])) <= double.Epsilon;
                                    if (!bIsSame)
                                    {
                                        bIsSame = System.Math.Round(System.Math.Abs(itemValue - itemValueCompar), nSignificantOrDecimalDigits[0]) <= double.Epsilon;
                                    }
                                }
                                else
                                {
                                    bIsSame = DMUtil.RoundToSignificantDigits(itemValue, nSignificantOrDecimalDigits[0]).CompareTo(DMUtil.RoundToSignificantDigits(itemValueCompar, nSignificantOrDecimalDigits[0])) == 0;
                                }
                                if (!bIsSame)
                                {
                                    return false;
                                }
                            }                                                       
                        }

                        ++nIndex;
                    }
                    return true;
                }
            }
            catch (Exception )
            {
            }
            return false;
        }
        /// <summary>
        /// get the double value with unit prefix
        /// </summary>
        /// <param name="dt"></param>
        /// <returns></returns>
        public static double? GetDoubleValue(this DataType dt)
        {
            // Accepts the single-value types (those before the first array type in DataTypeType),
            // other than STRING. The text is parsed with the invariant culture and scaled by
            // 10^unitPrefix, so "1.5" with prefix −3 gives 0.0015. Text that does not parse gives null.
            if (dt != null && dt.type != DataTypeType.visibleString && dt.type < DataTypeType.boolean1)
            {
                double val = 0;
                if (double.TryParse(dt.Value, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out val))
                {
                    if (dt.unitPrefix != 0)
                        val = val * System.Math.Pow(10, dt.unitPrefix);
                    
                    return val;
                }
            }
            return null;
        }

        /// <summary>
        /// get the double value with unit prefix
        /// </summary>
        /// <param name="dtTable"></param>
        /// <param name="nElement"></param>
        /// <returns></returns>
        public static double? GetDoubleValue(this DataTableType dtTable, int nElement)
        {
            // Accepts types ordered at or after int8 except PTR, parses item nElement with the
            // invariant culture and scales it by 10^unitPrefix, e.g. "250" with prefix -3 gives
            // 0.25. An nElement outside the items throws, since nothing here catches it.
            if (dtTable != null && dtTable.type >= DataTypeType.int8 && dtTable.type!=DataTypeType.PTR)
            {
                double val = 0;                
                if (double.TryParse(dtTable.item[nElement], System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out val))
                {
                    if (dtTable.unitPrefix != 0)
                        val = val * System.Math.Pow(10, dtTable.unitPrefix);

                    return val;
                }
            }
            return null;
        }

        /// <summary>
        /// get the double value with unit prefix, in drive
        /// </summary>
        /// <param name="dt"></param>
        /// <returns></returns>
        public static double? GetDoubleValue(this ParameterTypeData dt)
        {
            // Behaves like the DataType overload for the parameter-side data class, and gives null
            // for text that does not parse.
            if (dt != null && dt.type != DataTypeType.visibleString && dt.type < DataTypeType.boolean1)
            {
                double val = 0;
                if (double.TryParse(dt.Value, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out val))
                {
                    if (dt.unitPrefix != 0)
                        val = val * System.Math.Pow(10, dt.unitPrefix);

                    return val;
                }                
            }
            return null;
        }

        /// <summary>
        /// get the double value with unit prefix, in drive
        /// </summary>
        /// <param name="dtTable"></param>
        /// <param name="nElement"></param>
        /// <returns></returns>
        public static double? GetDoubleValue(this ParameterTypeDataTable dtTable, int nElement)
        {
            // Items are already doubles, so nothing is parsed; types int8, PTR, visibleString and
            // boolean give null and any other type scales item nElement by 10^unitPrefix, e.g. 1.5
            // with prefix 3 gives 1500.
            if (dtTable != null && dtTable.type != DataTypeType.int8 && dtTable.type != DataTypeType.PTR && dtTable.type != DataTypeType.visibleString && dtTable.type != DataTypeType.boolean)
            {
                double val = dtTable.item[nElement];
                if (dtTable.unitPrefix != 0)
                    val = val * System.Math.Pow(10, dtTable.unitPrefix);
                return val;
            }
            return null;
        }

        /// <summary>
        /// Calculate EMK from the F/M value
        /// </summary>
        /// <param name="dsparas"></param>
        /// <param name="dI">continouos current</param>
        /// <param name="isRotary"></param>
        /// <returns></returns>
        public static Double? CalEMKfromMFICurve(List<DSParameterType> dsparas, bool isRotary, double dI)
        {
            // A current at or below double.Epsilon cannot serve as divisor below, so null is
            // returned.
            if (dI <= double.Epsilon) return null;

            try { 
            // Rotary motors use the MainCurrentIdependMFCorve table and linear motors
            // MainCurrent1IdependMFCorve; the curve needs exactly two tables of equal, nonzero
            // length. Exceptions in the lookup, fit or evaluation end as null.
            var dsparaMiCurve = isRotary ? dsparas.FirstOrDefault(p => p.Name == DataNameType.MainCurrentIdependMFCorve) : dsparas.FirstOrDefault(p => p.Name == DataNameType.MainCurrent1IdependMFCorve);
            if (dsparaMiCurve != null && dsparaMiCurve.DataTable != null && dsparaMiCurve.DataTable.Length == 2)
            {
                int nLength_M_or_F = dsparaMiCurve.DataTable[0].item != null ? dsparaMiCurve.DataTable[0].item.Length : 0;
                int nLength_I = dsparaMiCurve.DataTable[1].item != null ? dsparaMiCurve.DataTable[1].item.Length : 0;
                if (nLength_M_or_F > 0 && nLength_M_or_F == nLength_I)
                {
                    var arrI = new List<double>();
                    var arrM_or_F = new List<double>();
                    // Each position with positive values in both tables becomes a point: the table
                    // 0 value goes into arrI and the table 1 value into arrM_or_F, both scaled by
                    // their unit prefix through GetDoubleValue.
                    for (int i=0; i< nLength_M_or_F; ++i)
                    {
                        var dM_or_F = dsparaMiCurve.DataTable[0].GetDoubleValue(i);
                        var dI_loop = dsparaMiCurve.DataTable[1].GetDoubleValue(i);
                        if (dM_or_F != null && dI_loop!=null
                            && dM_or_F > double.Epsilon
                            && dI_loop> double.Epsilon)
                        {
                            arrI.Add(dM_or_F.Value);
                            arrM_or_F.Add(dI_loop.Value);
                        }
                    }
                    if(arrI.Count >= 2)  //at least two element are needed to approximate
                    {
                        // The origin is added after the count check, so at least three points
                        // reach the cubic fit.
                        arrI.Insert(0, 0);
                        arrM_or_F.Insert(0, 0);
                        double Kemk = 0;
                        // The fitted curve is evaluated at dI and divided by dI and by √3: a fit
                        // value of 6 at dI = 2 gives 6 / 2 / 1.732 ≈ 1.732; for rotary motors the
                        // factor 2π/60 ≈ 0.1047 then gives about 0.181.
                        Kemk = Polynome.approximate(new Vector(arrI.ToArray()), new Vector(arrM_or_F.ToArray()),3).eval(dI) / dI / Math.Sqrt(3);
                        //It is because "Induced EMF" (BEMF) is measured in units of V/(rad/s). Therefore the M/F curve must first be converted from Nm (N) to rad/s.
                        if (isRotary)
                            Kemk = Kemk * 2 * Math.PI / 60.0;
                        return Kemk;
                    }
                }                
            }
            }catch(Exception)
            {
            }
            return null;
        }
        #endregion
        /// <summary>
        /// return the feedback capbility information for information
        /// </summary>
        /// <param name="fbModel"></param>
        /// <param name="curCulture"></param>
        /// <returns></returns>
        public static string GetFeedbackModelInfo(FeedbackModel fbModel, CultureInfo curCulture)
        {
            // Collects one formatted entry per known positive resolution value, each followed by
            // "; ", then removes the final separator, so two entries read "A; B" and none give an
            // empty string.
            var sb = new StringBuilder();
            if (fbModel.AbsolutePositionData != null)
            {
                if (fbModel.AbsolutePositionData.ResolutionMultiPos != null && fbModel.AbsolutePositionData.ResolutionMultiPos.ValueInSI > 0)
                {
                    sb.Append(string.Format(curCulture, Strings.Multi_turn_RESO_0_Bit + "; ", fbModel.AbsolutePositionData.ResolutionMultiPos.ValueInSI));
                }
                if (fbModel.AbsolutePositionData.ResolutionSinglePos != null && fbModel.AbsolutePositionData.ResolutionSinglePos.ValueInSI > 0)
                {
                    sb.Append(string.Format(curCulture, Strings.Single_turn_RESO_0_Bit + "; ", fbModel.AbsolutePositionData.ResolutionSinglePos.ValueInSI));
                }
                // The linear resolution is numerator over denominator when the denominator is
                // positive, otherwise the numerator alone; it is multiplied by 1e9 to show the SI
                // length in nanometres, so 5e-9 prints as 5.
                if (fbModel.AbsolutePositionData.LinearResolutionNumerator != null)
                {
                    var resolution = fbModel.AbsolutePositionData.LinearResolutionNumerator.ValueInSI;
                    if (fbModel.AbsolutePositionData.LinearResolutionDenominator != null)
                    {
                        double denominator = fbModel.AbsolutePositionData.LinearResolutionDenominator.ValueInSI;
                        if (denominator > 0)
                            resolution /= denominator;                        
                    }
                    if (resolution> double.Epsilon)
                    {
                        sb.Append(string.Format(curCulture, Strings.Digital_RESO_0_nmINC_1 + "; ", resolution * 1e+9));
                    }
                }
                if (fbModel.AbsolutePositionData.Resolver != null && fbModel.AbsolutePositionData.Resolver.NumberOfPoles != null && fbModel.AbsolutePositionData.Resolver.NumberOfPoles.ValueInSI > 0)
                {
                    // The pole count is cast to int for display, dropping any fraction.
                    sb.Append(string.Format(curCulture, Strings.Poles_0 + "; ", (int)fbModel.AbsolutePositionData.Resolver.NumberOfPoles.ValueInSI));
                }
            }
            if (fbModel.RelativePositionData != null)
            {
                if (fbModel.RelativePositionData.ResolutionPerRotation != null && fbModel.RelativePositionData.ResolutionPerRotation.ValueInSI > 0)
                {
                    sb.Append(string.Format(curCulture, Strings.Analog_RESO_0_sigturn + "; ", fbModel.RelativePositionData.ResolutionPerRotation.ValueInSI));
                }
                if (fbModel.RelativePositionData.LengthPerSignalPeriod != null && fbModel.RelativePositionData.LengthPerSignalPeriod.ValueInSI > 0)
                {
                    // The length per signal period is likewise multiplied by 1e9 to show it in
                    // nanometres.
                    var dResolutionInNanometerPerRotation = fbModel.RelativePositionData.LengthPerSignalPeriod.ValueInSI;
                    sb.Append(string.Format(curCulture, Strings.Analog_RESO_0_nmsig_period + "; ", dResolutionInNanometerPerRotation * 1e+9));
                }
            }
            if (sb.Length > 0)
            {
                var strInfo = sb.ToString();
                // LastIndexOf finds the separator appended after the final entry and removes it;
                // separators between entries stay.
                var pos = strInfo.LastIndexOf("; ");
                if (pos != -1)
                    strInfo = strInfo.Remove(pos, 2);
                return strInfo;
            }
            return string.Empty;
        }
        /// <summary>
        /// read the service exe path
        /// </summary>
        /// <param name="serviceName">service name</param>
        /// <param name="registryView">WOW64 or 32-bit</param>
        /// <param name="throwErrorIfNonExisting"></param>
        /// <returns></returns>
        public static string GetExecutablePathForService(string serviceName, RegistryView registryView, bool throwErrorIfNonExisting)
        {
            // Reads the service's ImagePath from its key under HKEY_LOCAL_MACHINE in the given
            // registry view. A missing service either throws ArgumentException or returns null,
            // depending on throwErrorIfNonExisting.
            string keyName = @"SYSTEM\CurrentControlSet\Services\" + serviceName;
            RegistryKey baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, registryView);
            RegistryKey key = baseKey.OpenSubKey(keyName);
            if (key == null)
            {
                if (throwErrorIfNonExisting)
                {
                    throw new ArgumentException("Non-existent service: " + serviceName, "serviceName");
                }
                else
                {
                    return null;
                }
            }
            string value = key.GetValue("ImagePath").ToString();
            key.Close();

            //Is likely to have arguments and be enclosed in ""
            if (value.StartsWith("\""))
            {
                // Takes the text inside the first pair of quotes and drops the arguments:
                // "C:\Svc\srv.exe" -run becomes C:\Svc\srv.exe. An unquoted ImagePath is kept
                // whole, arguments included.
                value = Regex.Match(value, "\"([^\"]+)\"").Groups[1].Value;
            }

            //Check Environment variables
            value = Environment.ExpandEnvironmentVariables(value);

            // Variables such as %SystemRoot% were expanded just before, so a path written with
            // them comes back absolute.
            return value;
        }

        /// <summary>
        /// Set once the first call finishes, whether the check succeeded or not, so later calls
        /// return the cached warning without touching the file system or registry.
        /// </summary>
        static bool bScopeViewVersionChecked = false;
        /// <summary>
        /// Cached warning text; stays null when the versions fit or the check failed.
        /// </summary>
        static string strheckAndGetScopeViewVersionWarning = null;

        /// <summary>
        /// check if the installed scope server is older than the scope view control, returns a warning in that case
        /// </summary>
        /// <returns></returns>
        public static string CheckAndGetScopeViewVersionWarning()
        {
            if (bScopeViewVersionChecked)
                return strheckAndGetScopeViewVersionWarning;

            try
            {
                // The control library is expected next to the executing assembly. A missing
                // service makes GetExecutablePathForService return null, which makes
                // GetVersionInfo throw, so the warning stays null.
                string scopeViewControlPath = new System.IO.DirectoryInfo(System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location)).FullName + "\\TwinCAT.Scope2.View.Control.dll";
                var scopeViewVersionInfo = System.Diagnostics.FileVersionInfo.GetVersionInfo(scopeViewControlPath);
                var scopeServerVersionInfo = System.Diagnostics.FileVersionInfo.GetVersionInfo(GetExecutablePathForService("TF3300 Scope Server", RegistryView.Default, false));
                // Only major, minor and build parts are compared, so a difference in the revision
                // part alone produces no warning.
                var scopeViewVersion = new Version(scopeViewVersionInfo.FileMajorPart, scopeViewVersionInfo.FileMinorPart, scopeViewVersionInfo.FileBuildPart);
                var scopeServerVersion = new Version(scopeServerVersionInfo.FileMajorPart, scopeServerVersionInfo.FileMinorPart, scopeServerVersionInfo.FileBuildPart);
                if (scopeServerVersion < scopeViewVersion)
                {
                    // The format argument is the FileVersionInfo object itself, so the message
                    // contains its ToString text.
                    strheckAndGetScopeViewVersionWarning = string.Format(Culture.Strings.Please_update_the_Scope_Sever_, scopeViewVersionInfo);
                }
            }
            catch (Exception)
            {
            }
            bScopeViewVersionChecked = true;
            return strheckAndGetScopeViewVersionWarning;
        }

        /// <summary>
        /// Registry location and value read by CheckIfIsDeveloper; the answer is cached in the two
        /// flags below.
        /// </summary>
        static readonly string DM2Registrypath = "Software\\Privalix\\TE5950";
        static readonly string userTypeValueType = "UserType";
        static readonly int nDevelopUserType = 256;
        static bool bCheckIfIsDeveloperDone = false;
        static bool bIsDeveloper = false;

        //check if the user is a Privalix developer
        public static bool CheckIfIsDeveloper()
        {
            if (bCheckIfIsDeveloperDone)
                return bIsDeveloper;

            try
            {
                using (var rkey = Registry.CurrentUser.OpenSubKey(DM2Registrypath))
                {
                    // A missing key leaves rkey null and a missing or non-integer value fails the
                    // cast; both throw, are swallowed, and leave the answer false.
                    bIsDeveloper = (int)rkey.GetValue(userTypeValueType) == nDevelopUserType;
                }
            }
            catch { }
            // The flag is set even after a failure, so later calls return the first answer even if
            // the registry changes.
            bCheckIfIsDeveloperDone = true;
            return bIsDeveloper;
        }


        /// <summary>
        /// Location and value name read by IsTc3InAdminMode, cached in the two flags below.
        /// </summary>
        static readonly string tc3SupperUserPath = "Software\\Privalix\\TwinCAT XAE\\On Startup";
        static readonly string superUserTypeValueType = "SysManSuperUser";
        static bool bCheckIfIsTc3InAdminModeDone = false;
        static bool isTc3InAdminMode = false;

        /// <summary>
        /// check if Tc3 is in Admin mode, which requires to also execute the DM2 with Admin mode
        /// </summary>
        /// <returns></returns>
        public static bool IsTc3InAdminMode()
        {
            if (bCheckIfIsTc3InAdminModeDone)
                return isTc3InAdminMode;
            try
            {
                using (var rkey = Registry.CurrentUser.OpenSubKey(tc3SupperUserPath))
                {
                    // Only an integer value of exactly 1 counts as admin mode; a missing key or
                    // value is swallowed and gives false, and the answer is cached like
                    // CheckIfIsDeveloper's.
                    isTc3InAdminMode = (int)rkey.GetValue(superUserTypeValueType) == 1;
                }
            }
            catch { }
            bCheckIfIsTc3InAdminModeDone = true;
            return isTc3InAdminMode;
        }

        #region Drive operations               
        /// <summary>
        /// Starts from the feedback's maximum continuous speed and, for rotary feedback on a known
        /// drive module, lowers it to the speed the drive's position-interface frequency limit
        /// allows, in revolutions per minute. The relative interface limit is tried first, the
        /// absolute one only when the first gave no limit. Non-rotary feedback or a null module
        /// returns the cloned speed untouched; a null feedback model returns null.
        /// </summary>
        internal static MDDouble GetDriveLimitedFeedbackMaxAllowedVelo(DriveModule drvModule, FeedbackModel fbModel)
        {
            MDDouble vel = null;

            if (fbModel != null)
            {
                vel = fbModel.MaxContinousOperationSpeed?.Clone();

                if (drvModule != null && fbModel.Kind == KindType.Item0Rotatory)
                {
                    double? velLimit = null;
                    MDDouble veloLimit = null;

                    // A frequency limit becomes a speed by dividing by the signal periods per
                    // revolution: 500 kHz with 2048 periods gives 500000 × 60 / 2048 ≈ 14648 rpm
                    // after rounding.
                    if (fbModel.RelativePositionInterface != RelativePositionInterfaceType.Item0Nointerface
                        && (drvModule.AxisMaxRelPosInterfaceFreqLimit != null)
                        && (drvModule.AxisMaxRelPosInterfaceFreqLimit.TryGetValue(fbModel.RelativePositionInterface, out veloLimit))
                        )
                    {
                        // A limit stored in a unit other than frequency is ignored.
                        if (veloLimit?.Unit is FrequencyUnit)
                        {
                            if (fbModel.RelativePositionData?.ResolutionPerRotation?.ValueInSI > double.Epsilon)
                            {
                                velLimit = (double)(Math.Round(veloLimit.ValueInSI * 60.0 / fbModel.RelativePositionData.ResolutionPerRotation.ValueInSI));
                            }
                        }
                    }
                    if (!velLimit.HasValue && drvModule.AxisMaxAbsPosInterfaceFreqLimit != null && drvModule.AxisMaxAbsPosInterfaceFreqLimit.TryGetValue(fbModel.AbsolutePositionInterface, out veloLimit))
                    {
                        if (veloLimit?.Unit is FrequencyUnit)
                        {
                            if (fbModel.AbsolutePositionInterface == AbsolutePositionInterfaceType.Item8Resolver)
                            {
                                // For a resolver the limit frequency is divided by NumberOfPoles /
                                // 2: 400 Hz with 4 poles gives 400 × 60 / 2 = 12000 rpm. Other
                                // absolute interfaces count one period per revolution, so 400 Hz
                                // gives 24000 rpm.
                                var dPolePairs = fbModel.AbsolutePositionData?.Resolver?.NumberOfPoles;
                                if(dPolePairs!=null && dPolePairs.ValueInSI > double.Epsilon)
                                {
                                    velLimit = (double)(Math.Round(veloLimit.ValueInSI * 60.0 / (dPolePairs.ValueInSI/2.0)));
                                }
                            }
                            else
                            {
                                velLimit = (double)(Math.Round(veloLimit.ValueInSI * 60.0));
                            }
                        }
                    }
                    // A known positive speed gets rpm as its unit so ValueInUnit can be compared
                    // with the rpm limit; Min keeps the lower, so 6000 rpm against a 14648 rpm
                    // limit stays 6000.
                    if (vel != null && vel.ValueInSI > double.Epsilon)
                    {
                        vel.Unit.UnitEnumByUint = (uint)AngularSpeedUnit.AngularSpeedUnitEnum.revolutionsPerMinute;
                        if (velLimit.HasValue && velLimit.Value > double.Epsilon)
                        {
                            vel.ValueInUnit = System.Math.Min(vel.ValueInUnit, velLimit.Value);
                        }
                    }
                    else if (velLimit.HasValue && velLimit.Value > double.Epsilon)
                    {
                        // Without a known speed the limit itself becomes the result, as a new rpm
                        // value.
                        vel = new MDDouble(default(double), new AngularSpeedUnit(AngularSpeedUnit.AngularSpeedUnitEnum.revolutionsPerMinute));
                        vel.ValueInUnit = velLimit.Value;
                    }
                }
            }
            return vel;
        }
        #endregion      

        /// <summary>
        /// convet the model of stepper motor to syn model
        /// </summary>
        /// <param name="rotStepperMotorModel"></param>
        /// <returns></returns>
        public static SynchronAcMotorModel ConvertToSychronAcMotorModel(RotaryStepperMotorModel rotStepperMotorModel)
        {
            // Maps a rotary stepper motor onto a synchronous rotary motor model. Resistance,
            // inductance, voltage constant, maximum speed and DC-link voltage are copied as
            // clones; a missing nominal current or standstill torque throws in the unguarded Clone
            // calls, which the catch turns into null.
            try
            {
                if (rotStepperMotorModel != null)
                {
                    SynchronAcMotorModel syncmotorModel = new SynchronAcMotorModel() { ConstructType = ConstrTypeType.SyncRot };
                    syncmotorModel.WindingResistancePh2Ph = rotStepperMotorModel.ResistancePh2Ph?.Clone();
                    syncmotorModel.WindingInductancePh2Ph = rotStepperMotorModel.InductancePh2Ph?.Clone();
                    // Pole pairs are a quarter of the steps per rotation: 200 steps give 50 pole
                    // pairs.
                    syncmotorModel.PolePairs = new MDDouble(rotStepperMotorModel.StepsPerRotation / 4, new ScalarUnit());
                    syncmotorModel.VoltageConstant = rotStepperMotorModel.VoltageConstant?.Clone();
                    // The torque constant is standstill torque per nominal current, e.g. 2 Nm at 4
                    // A gives 0.5 Nm/A.
                    syncmotorModel.TorqueForceConstant = rotStepperMotorModel.StandstillTorque?.Clone() / rotStepperMotorModel.NominalCurrent?.Clone();
                    // Continuous stall current and stall torque are set to 99.9 % of the nominal
                    // values, e.g. 4 A becomes 3.996 A.
                    syncmotorModel.ContinousStallCurrent = rotStepperMotorModel.NominalCurrent.Clone() * 0.999;
                    syncmotorModel.RmsCurrent = syncmotorModel.ContinousStallCurrent;
                    syncmotorModel.ContinousStallTorqueForce = rotStepperMotorModel.StandstillTorque.Clone() * 0.999;
                    // Peak current equals the full nominal current, just above the 99.9 %
                    // continuous value.
                    syncmotorModel.PeakCurrent = rotStepperMotorModel.NominalCurrent?.Clone();
                    syncmotorModel.MaxMechanicalSpeed = rotStepperMotorModel.MaxMechanicalSpeed?.Clone();
                    syncmotorModel.MaxDcLinkVoltage = rotStepperMotorModel.MaxDcLinkVoltage?.Clone();
                    return syncmotorModel;
                }
            }
            catch 
            {
            }
            return null;
        }
        /// <summary>
        /// A shared task that has already finished with result false, usable wherever a completed
        /// awaitable is needed.
        /// </summary>
        public static Task CompletedTask = Task.FromResult<bool>(false);

        /// <summary>Writes a message to the trace listeners.</summary>
        public static void WriteTrace(string message)
        {
            System.Diagnostics.Trace.WriteLine(message);
        }

        /// <summary>
        /// The highest speed the synchronous motor really reaches: its maximum mechanical speed,
        /// or the lower speed it reaches at the maximum mains voltage; null when neither is known.
        /// </summary>
        public static MDDouble GetSynchronAcMotorRealMaxMechnicalSpeed(SynchronAcMotorModel motorModel)
        {
            MDDouble maxSpeed = motorModel?.MaxMechanicalSpeed;
            MDDouble umainSpeed = motorModel?.RmsSpeedAtMaxRmsUmain;
            // Example: a maximum of 6000 rpm with 4500 rpm at maximum mains voltage gives 4500; a
            // mains-voltage speed that is 0, missing or not below 6000 gives 6000; with no maximum
            // speed the mains-voltage speed is returned as it is.
            if (maxSpeed == null || (umainSpeed != null && umainSpeed.ValueInSI > double.Epsilon && umainSpeed.ValueInSI < maxSpeed.ValueInSI))
                return umainSpeed;
            return maxSpeed;
        }


    }
}
