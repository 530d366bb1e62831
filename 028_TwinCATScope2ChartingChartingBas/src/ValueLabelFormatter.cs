/*
 * Formats doubles for value labels with a fixed count of digit positions, switching to scientific
 * notation for very small or very large magnitudes. The constructor prebuilds custom numeric masks
 * for 3 to 19 digits. Format picks one from the value's integer digit count and answers only when
 * passed itself as the provider.
 */
using System;
using System.Collections.Generic;

namespace TwinCAT.Scope2.Charting.ChartingBase
{
    /// <summary>
    /// A Format provider for value labels
    /// </summary>
    public class ValueLabelFormatter : IFormatProvider, ICustomFormatter
    {
        private string[][] formatMasks;
        private string formatMask = "###################0.0##################";
        private const int minDigits = 3;
        private const int maxDigits = 20;

        public ValueLabelFormatter()
        {
            const int precDigits = maxDigits;

            formatMasks = new string[precDigits - minDigits][];
            for (int digits = minDigits; digits < precDigits; digits++)
            {
                int masks = digits;
                // The row for d digits holds d+1 masks: mask i has d digit positions with i+1 of
                // them before the point, and mask d is the scientific form.
                formatMasks[digits - minDigits] = new string[masks + 1];
                for (int i = 0; i < masks; i++)
                {
                    // The window slides one place left per i: for 6 digits, mask 0 is "0.0####"
                    // and mask 1 is "#0.0###".
                    formatMasks[digits - minDigits][i] = formatMask.Substring(precDigits - i - 1, masks + 1);
                }
                formatMasks[digits - minDigits][masks] = formatMasks[digits - minDigits][0] + "E+000";
            }
        }

        public object GetFormat(Type formatType)
        {
            if (formatType == typeof(ICustomFormatter))
                return this;

            return null;
        }

        public string Format(string format, object arg, IFormatProvider formatProvider)
        {
            if (!Equals(formatProvider))
                return null;

            int digits = 6;
            if (String.IsNullOrEmpty(format))
            {
                format = "G6";
            }
            if (arg is double)
            {
                // "G6" yields 6; a failed parse leaves 0, which is raised to 3, and 20 or more
                // becomes 19.
                int.TryParse(format.Remove(0, 1), out digits);
                if (digits < minDigits)
                    digits = minDigits;
                if (digits >= maxDigits)
                    digits = maxDigits - 1;

                string res;
                string fmask = formatMasks[digits - minDigits][digits];
                double dArg = (double)arg;
                int exponent = 0;

                if (dArg >= -double.Epsilon && dArg <= double.Epsilon)
                    fmask = "0.0";
                else
                {
                    fmask = formatMasks[digits - minDigits][digits];
                    double dec = 10.0;
                    // Below 0.1 in magnitude the scientific mask is used. Otherwise 1234.5 with 6
                    // digits stops at 10000 with exponent 3, and values of 10^digits or more
                    // exhaust the loop and also reach the scientific mask.
                    if (dArg > -0.1 && dArg < 0.1)
                        exponent = digits;
                    else
                        for (int i = 0; i < digits; i++)
                        {
                            if (dArg > -dec && dArg < dec)
                                break;

                            dec *= 10.0;
                            exponent++;
                        }

                    fmask = formatMasks[digits - minDigits][exponent];
                }

                res = dArg.ToString(fmask);

                // Puts the five-character exponent such as "E+012" on its own line.
                if (exponent == digits && res.Length >= 5)
                    res = res.Insert(res.Length - 5, Environment.NewLine);

                return res;
            }

            return arg.ToString();
        }
    }
}
