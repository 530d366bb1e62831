/*
 * Parses number text typed as decimal, hex with a "0x" prefix or binary with a "0b" prefix into
 * long, uint or ulong, writes numbers back as "0x" hex, turns image bytes into a Bitmap and reads
 * a little-endian int out of a byte array. The three parsers run the same steps: detect the
 * prefix, cut off digits beyond 16 hex or 64 binary characters from the left, then parse. Text
 * without a prefix is tried as decimal, then as binary when longer than 16 characters, and last as
 * hex. Only the long parser accepts a leading minus sign.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;

namespace TwinCAT.Measurement.Scope.API.Helper
{
    /// <summary>
    /// Helper class for type converter
    /// </summary>
    public static class ConvertHelper
    {
        /// <summary>
        /// try to parse the string value into a long value
        /// </summary>
        /// <param name="value"></param>
        /// <param name="result"></param>
        /// <returns></returns>
        public static bool TryParseStringToLong(string value, out long result)
        {
            // Starts at 0 so every failed path returns 0, which the sign step in the finally block
            // leaves at 0.
            result = 0;
            // Records a stripped minus sign; the finally block applies it after whichever return
            // is taken.
            bool Negative = false;
            // 16 is the number of hex digits in 64 bits; longer hex text is cut down to this.
            long MaxBitMask = 8 * 2; //one byte = 8 bit * 2 (hex char = bit)
            // 64 binary digits, the longest binary text kept.
            long MaxBitBitCount = MaxBitMask * 4; // one hex char = 4 bit
            // try/finally makes the sign flip run on every return path, including the early
            // returns inside the branches.
            try
            {
                if (!string.IsNullOrWhiteSpace(value))
                {
                    // Only one leading '-' is removed; the rest of the text is parsed as if
                    // positive.
                    if (value.StartsWith("-"))
                    {
                        Negative = true;
                        value = value.Remove(0, 1);
                    }
                    //we receive like this marker
                    string lowerValue = value.ToLower();
                    // Stays empty unless the text starts with "0", so neither prefix flag can be
                    // set without a leading zero.
                    string BitMaskIndicator = string.Empty;
                    if (lowerValue.StartsWith("0"))
                    {
                        // Drops the leading zero, e.g. "0x1f" becomes "x1f" and "0b101" becomes
                        // "b101".
                        BitMaskIndicator = lowerValue.Remove(0, 1);
                    }

                    // The letter after the zero picks the base: 'x' for hex, 'b' for binary; any
                    // other character leaves both flags false.
                    bool IsHex = BitMaskIndicator.StartsWith("x");
                    bool IsBit = BitMaskIndicator.StartsWith("b");
                    // Removes the prefix letter; for text that is only "0x" the indicator stays
                    // "x" and the hex parse fails.
                    if (BitMaskIndicator.Length > 1)
                    {
                        BitMaskIndicator = BitMaskIndicator.Remove(0, 1);
                    }

                    // On failure the hex branch falls through to the final return false.
                    if (IsHex)
                    {
                        //We need to remove char over the max bit length
                        if (BitMaskIndicator.Length > MaxBitMask)
                        {
                            // Keeps the rightmost 16 digits, e.g. a 17-digit value "1" followed by
                            // "23456789abcdef01" becomes "23456789abcdef01".
                            BitMaskIndicator = BitMaskIndicator.Remove(0, BitMaskIndicator.Length - (int)MaxBitMask);
                        }

                        // HexNumber parsing reads 16 digits as a two's-complement value, so
                        // "0xffffffffffffffff" gives -1, and "-0x1" ends as -1.
                        if (long.TryParse(BitMaskIndicator, NumberStyles.HexNumber, null, out result))
                        {
                            return true;
                        }
                    }
                    else if (IsBit)
                    {
                        // Keeps the rightmost 64 binary digits.
                        if (BitMaskIndicator.Length > MaxBitBitCount)
                        {
                            BitMaskIndicator = BitMaskIndicator.Remove(0, BitMaskIndicator.Length - (int)MaxBitBitCount);
                        }

                        try
                        {
                            // Convert.ToInt64 with base 2 throws on digits other than 0 and 1 or
                            // on empty text.
                            result = Convert.ToInt64(BitMaskIndicator, 2);
                            return true;
                        }
                        catch
                        {
                            // The failure falls through to the final return false.
                            result = 0;
                        }
                    }
                    else if (long.TryParse(lowerValue, out result))
                    {
                        return true;
                    }
                    else
                    {
                        // Text without a prefix that is longer than 16 characters and not a valid
                        // long is tried as binary, e.g. twenty 0s and 1s.
                        if (lowerValue.Length > MaxBitMask)
                        {
                            if (lowerValue.Length > MaxBitBitCount)
                            {
                                // Binary input longer than 64 digits keeps only its last 64.
                                lowerValue = lowerValue.Remove(0, lowerValue.Length - (int)MaxBitBitCount);
                            }

                            try
                            {
                                // Text with characters other than 0 and 1 throws here and goes on
                                // to the hex attempt.
                                result = Convert.ToInt64(lowerValue, 2);
                                return true;
                            }
                            catch
                            {
                                result = 0;
                            }
                        }

                        // Text still longer than 16 characters that is all decimal digits is a
                        // decimal number too large for long; it is rejected rather than read again
                        // as hex.
                        if (lowerValue.Length > MaxBitMask)
                        {
                            if (lowerValue.All(c => c >= '0' && c <= '9'))
                            {
                                result = 0;
                                return false;
                            }
                            // Other long text keeps its last 16 characters for the hex attempt.
                            lowerValue = lowerValue.Remove(0, lowerValue.Length - (int)MaxBitMask);
                        }

                        // Last attempt reads the text as hex without a prefix, so "ff" gives 255,
                        // while "10" was already taken as decimal 10 above.
                        if (long.TryParse(lowerValue, NumberStyles.HexNumber, null, out result))
                        {
                            return true;
                        }
                    }

                }

                // Reached on empty or whitespace text and on every failed branch.
                result = 0;
                return false;
            }
            finally
            {
                if (Negative)
                {
                    // Negates whatever is in result, so a failed parse still returns 0.
                    result *= -1;
                }
            }
        }

        /// <summary>
        /// try to parse a string value to a uint
        /// </summary>
        /// <param name="value"></param>
        /// <param name="result"></param>
        /// <returns></returns>
        public static bool TryParseStringToUint(string value, out uint result)
        {
            // Same limits as the long parser although a uint holds only 8 hex digits, so hex text
            // of 9 to 16 digits is not cut and uint.TryParse fails on it. There is no handling of
            // a minus sign here.
            long MaxBitMask = 8 * 2; //one byte = 8 bit * 2 (hex char = bit)
            long MaxBitBitCount = MaxBitMask * 4; // one hex char = 4 bit

            //8 bit each 2 char
            if (!string.IsNullOrWhiteSpace(value))
            {
                //we receive like this marker
                string lowerValue = value.ToLower();
                string BitMaskIndicator = string.Empty;
                // The prefix detection below repeats the steps of the long parser.
                if (lowerValue.StartsWith("0"))
                {
                    BitMaskIndicator = lowerValue.Remove(0, 1);
                }

                bool IsHex = BitMaskIndicator.StartsWith("x");
                bool IsBit = BitMaskIndicator.StartsWith("b");
                if (BitMaskIndicator.Length > 1)
                {
                    BitMaskIndicator = BitMaskIndicator.Remove(0, 1);
                }

                if (IsHex)
                {
                    //We need to remove char over the max bit length
                    if (BitMaskIndicator.Length > MaxBitMask)
                    {
                        BitMaskIndicator = BitMaskIndicator.Remove(0, BitMaskIndicator.Length - (int)MaxBitMask);
                    }

                    // A failed hex parse falls through to the final return false.
                    if (uint.TryParse(BitMaskIndicator, NumberStyles.HexNumber, null, out result))
                    {
                        return true;
                    }
                }
                else if (IsBit)
                {
                    if (BitMaskIndicator.Length > MaxBitBitCount)
                    {
                        BitMaskIndicator = BitMaskIndicator.Remove(0, BitMaskIndicator.Length - (int)MaxBitBitCount);
                    }

                    try
                    {
                        // Convert.ToUInt32 throws when more than 32 significant bits are given, as
                        // well as on non-binary characters.
                        result = Convert.ToUInt32(BitMaskIndicator, 2);
                        return true;
                    }
                    catch
                    {
                        // The binary branch returns false here directly instead of falling
                        // through.
                        result = 0;
                        return false;
                    }

                }
                else
                {
                    // Plain decimal is tried first, e.g. "4096".
                    if (uint.TryParse(lowerValue, out result))
                    {
                        return true;
                    }
                    // Unprefixed text longer than 16 characters is tried as binary, cut to its
                    // last 64 characters.
                    if (lowerValue.Length > MaxBitMask)
                    {
                        if (lowerValue.Length > MaxBitBitCount)
                        {
                            lowerValue = lowerValue.Remove(0, lowerValue.Length - (int)MaxBitBitCount);
                        }

                        try
                        {
                            result = Convert.ToUInt32(lowerValue, 2);
                            return true;
                        }
                        catch
                        {
                            // Non-binary or too-wide text continues to the decimal-length check
                            // and the hex attempt.
                            result = 0;
                        }
                    }
                    // All-digit text this long is a decimal out of uint range and is rejected.
                    if (lowerValue.Length > MaxBitMask)
                    {
                        if (lowerValue.All(c => c >= '0' && c <= '9'))
                        {
                            result = 0;
                            return false;
                        }
                        lowerValue = lowerValue.Remove(0, lowerValue.Length - (int)MaxBitMask);
                    }

                    // Last attempt reads the text as hex without a prefix.
                    if (uint.TryParse(lowerValue, NumberStyles.HexNumber, null, out result))
                    {
                        return true;
                    }
                }

            }

            // Reached on empty text and on every failed branch.
            result = 0;
            return false;
        }

        /// <summary>
        /// try to parse a string value to a ulong
        /// </summary>
        /// <param name="value"></param>
        /// <param name="result"></param>
        /// <returns></returns>
        public static bool TryParseStringToUlong(string value, out ulong result)
        {
            // Same steps as the uint parser with a 64-bit target, so 16 hex digits and 64 binary
            // digits fit without loss.
            long MaxBitMask = 8 * 2; //one byte = 8 bit * 2 (hex char = bit)
            long MaxBitBitCount = MaxBitMask * 4; // one hex char = 4 bit

            //8 bit each 2 char
            if (!string.IsNullOrWhiteSpace(value))
            {
                //we receive like this marker
                string lowerValue = value.ToLower();
                string BitMaskIndicator = string.Empty;
                if (lowerValue.StartsWith("0"))
                {
                    BitMaskIndicator = lowerValue.Remove(0, 1);
                }

                bool IsHex = BitMaskIndicator.StartsWith("x");
                bool IsBit = BitMaskIndicator.StartsWith("b");
                if (BitMaskIndicator.Length > 1)
                {
                    BitMaskIndicator = BitMaskIndicator.Remove(0, 1);
                }

                if (IsHex)
                {
                    //We need to remove char over the max bit length
                    if (BitMaskIndicator.Length > MaxBitMask)
                    {
                        BitMaskIndicator = BitMaskIndicator.Remove(0, BitMaskIndicator.Length - (int)MaxBitMask);
                    }

                    // Up to 16 hex digits always fit in a ulong, so failure here comes only from
                    // non-hex characters.
                    if (ulong.TryParse(BitMaskIndicator, NumberStyles.HexNumber, null, out result))
                    {
                        return true;
                    }
                }
                else if (IsBit)
                {
                    if (BitMaskIndicator.Length > MaxBitBitCount)
                    {
                        BitMaskIndicator = BitMaskIndicator.Remove(0, BitMaskIndicator.Length - (int)MaxBitBitCount);
                    }

                    try
                    {
                        // Throws on non-binary characters or empty text.
                        result = Convert.ToUInt64(BitMaskIndicator, 2);
                        return true;
                    }
                    catch
                    {
                        // Falls through to the final return false.
                        result = 0;
                    }

                }
                else
                {
                    // Plain decimal is tried first; a leading minus fails here and in every later
                    // step.
                    if (ulong.TryParse(lowerValue, out result))
                    {
                        return true;
                    }
                    // Unprefixed text longer than 16 characters is tried as binary.
                    if (lowerValue.Length > MaxBitMask)
                    {
                        if (lowerValue.Length > MaxBitBitCount)
                        {
                            lowerValue = lowerValue.Remove(0, lowerValue.Length - (int)MaxBitBitCount);
                        }

                        try
                        {
                            result = Convert.ToUInt64(lowerValue, 2);
                            return true;
                        }
                        catch
                        {
                            result = 0;
                        }
                    }
                    // All-digit text this long is a decimal that did not fit and is rejected.
                    if (lowerValue.Length > MaxBitMask)
                    {
                        if (lowerValue.All(c => c >= '0' && c <= '9'))
                        {
                            result = 0;
                            return false;
                        }
                        lowerValue = lowerValue.Remove(0, lowerValue.Length - (int)MaxBitMask);
                    }

                    // Last attempt reads the text as hex without a prefix.
                    if (ulong.TryParse(lowerValue, NumberStyles.HexNumber, null, out result))
                    {
                        return true;
                    }
                }

            }

            // Reached on empty text and on every failed branch.
            result = 0;
            return false;
        }

        /// <summary>
        /// parse a numeric value to a hex string
        /// </summary>
        /// <param name="value"></param>
        /// <param name="MinDigits">
        /// min amount of digits the result should have <br/>
        /// fills leading 0
        /// </param>
        /// <returns></returns>
        public static string ParseNumericToHexString(object value, int MinDigits = 1)
        {
            // The "X" format gives uppercase hex with no prefix for an integral value, e.g. 255
            // gives "FF".
            string result = string.Format("{0:X}", value);

            // Pads with leading zeros up to MinDigits: 255 with MinDigits 4 gives "00FF", returned
            // as "0x00FF".
            while (result.Length < MinDigits)
            {
                result = "0" + result;
            }

            return "0x" + result;
        }


        /// <summary>
        /// Returns null when the bytes cannot be turned into an image.
        /// </summary>
        public static Bitmap ConvertToBitmap(byte[] imageValues)
        {
            try
            {
                // Uses the registered Bitmap type converter to decode the byte array.
                return (Bitmap)TypeDescriptor.GetConverter(typeof(Bitmap)).ConvertFrom(imageValues);
            }
            catch
            {
                //unknown img type
            }
            // Any exception from the converter ends here with null.
            return null;
        }

        /// <summary>
        /// Reads length bytes from startValue as a little-endian number: each byte's hex is put in
        /// front, so later bytes weigh more. Example bytes 0x34, 0x12 with start 0 and length 2
        /// give "1234", i.e. 4660.
        /// </summary>
        internal static int ConvertByteArrayToInt(byte[] value, int startValue, int length)
        {
            string result = "";
            for (int i = startValue; i < startValue + length; i++)
            {
                // Used only to check whether the byte needs a padding zero.
                string element = value[i].ToString("x");
                result = value[i].ToString("x") + result;
                // Pads the digit just put in front, so byte 0x05 adds "05" and keeps every byte at
                // two digits.
                if (element.Length == 1) result = "0" + result;
            }

            // More than 4 bytes overflow and throw, length 0 gives empty text and throws, and a
            // fourth byte of 0x80 or more gives a negative int.
            return int.Parse(result, NumberStyles.HexNumber);
        }

    }
}
