/*
 * Extension methods that turn text into an int or a bool, returning 0 or false instead of throwing
 * when the text does not parse.
 */
using System;
using System.Globalization;
using System.Windows.Forms;

namespace Tc2AIWrapper
{
    public static class MyExtensions
    {
        public static int ParseHexDecStringToInt(this string hexdecStr)
        {
            int result = 0;

            // A "#x" or "0x" prefix in any letter case selects hex parsing, so "0x1F" gives 31.
            if (hexdecStr.StartsWith("#x", true, CultureInfo.InvariantCulture) || hexdecStr.StartsWith("0x", true, CultureInfo.InvariantCulture) || hexdecStr.StartsWith("0X", true, CultureInfo.InvariantCulture))
            {
                int.TryParse(hexdecStr.Substring(2, hexdecStr.Length - 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out result);
            }
            else
            {
                // Decimal text is parsed with the current culture, and a failed TryParse leaves
                // result at 0.
                int.TryParse(hexdecStr, out result);
            }

            return result;
        }

        public static bool ParseStringToBool(this string boolStr)
        {
            bool result = false;

            if (boolStr.ToLower() == "true" || boolStr.ToLower() == "false")
            {
                result = bool.Parse(boolStr);
            }
            else
            {
                int intRes = 0;
                // Any positive integer counts as true, so "2" gives true, while "0", "-1" or
                // unparsable text give false.
                if (int.TryParse(boolStr, out intRes))
                {
                    result = intRes > 0 ? true : false;
                }
            }

            return result;
        }
    }
}
