using System;

using System.Globalization;
using System.Windows.Forms;

namespace TwinCAT.Scope2.Charting.ChartingBase.Tools
{
    /// <summary>
    /// This class provides methods to convert time values into
    /// DateTime values and to convert TimeSpan values into
    /// a string representation.
    /// </summary>
    internal static class TimeNDateConversions
    {
        #region methods
        /// <summary>
        /// Tries to parse a string representing a time duration into
        /// a TimeSpan structure. The string should be formatted in form:
        /// DD_DecimalSign_HH:MM:SS_DecimalSign_FFF[:UUU]
        /// The elements HH:MM:SS accept leading zeros to be skipped.
        /// The leading DD has no fixed length.
        /// </summary>
        /// <param name="tspn">A string representing a time duration.</param>
        /// <param name="result">A TimeSpan representation of the
        /// time duration.</param>
        /// <returns>True if the string could be successfully parsed,
        /// false otherwise.</returns>
        public static bool TryParseTimespan(string tspn, out TimeSpan result)
        {
            int nh = 0;

            int d, h,m, s, ms, us;
            us = ms = s = m = h = d = nh;


            result = new TimeSpan(0);
            // Splitting on the culture's decimal separator gives at most three parts: days, clock
            // time and fraction.
            string[] sa = tspn.Split(DecimalSeperatorChar);

            string temp;
            temp = sa[0];
            if (sa.Length > 3)
                return false;
            if (sa.Length > 1)
            {
                // A day count is taken only when the first part has no colon and the second has
                // one, as in "3,12:30"; otherwise the first part is the clock time and the last
                // part the fraction.
                if (!sa[0].Contains(":") && sa[1].Contains(":"))
                {
                    if (!int.TryParse(sa[0], out d))
                        return false;
                    temp = sa[1];
                    // Missing fields are appended as ":0", so "12" becomes "12:0:0" and is read as
                    // hours, not seconds.
                    for (int i = temp.Split(':').Length; i < 3; i++)
                        temp += ":0";
                }
                else
                {
                    temp = sa[0];
                }
                // A last part without a colon is a millisecond fraction; with a colon it is
                // "milliseconds:microseconds", and only the first two colon fields are read.
                if (sa.Length == 2 && temp != sa[0])
                    ms = 0; // "D,HH:MM:SS" carries no fraction part
                else if (!sa[sa.Length - 1].Contains(":"))
                {
                    sa[sa.Length - 1] = sa[sa.Length - 1].PadRight(3, '0');
                    if (!int.TryParse(sa[sa.Length - 1], out ms))
                        return false;
                    // A fraction shorter than three digits is scaled up to milliseconds, so "5"
                    // counts as 500 ms and "05" as 50 ms; after the padding above it is always at
                    // least three digits, and longer text leaves the factor below one.
                    ms *= (int)Math.Pow(10, 3 - sa[sa.Length - 1].Length); //skip leading zeros
                }
                else
                {
                    string ups = sa[sa.Length - 1].Split(':')[0];
                    string uss = sa[sa.Length - 1].Split(':')[1];

                    if (!int.TryParse(ups, out ms))
                        return false;
                    // Each part of a "FFF:UUU" fraction is scaled like a decimal fraction: "2:5"
                    // gives 200 ms and 500 µs.
                    ms *= (int)Math.Pow(10, 3 - ups.Length); //skip leading zeros
                    if (!int.TryParse(uss, out us))
                        return false;
                    us *= (int)Math.Pow(10, 3 - uss.Length); //skip leading zeros

                }
            }
            sa = temp.Split(':');

            if (sa.Length > 3)
                return false;
            if (sa.Length == 0)
                return false;
            if (sa.Length > 2)
            {
                if (!int.TryParse(sa[0], out h))
                    return false;
                if (!int.TryParse(sa[1], out m))
                    return false;
                if (!int.TryParse(sa[2], out s))
                    return false;

                // Ticks are 100 ns: one minute is 600000000 ticks, one second 10000000, one
                // millisecond 10000, one microsecond 10. Days, hours and minutes are added as long
                // so large day counts do not overflow int.
                long t = (((long)d * 24 + h) * 60 + m) * 600000000L;
                // For "1,02:03:04,005:006" the total is 93784005006 µs, that is 937840050060
                // ticks.
                t = t + s * 10000000L + ms * 10000L + us * 10L;
                result = new TimeSpan(t);
                return true;
            }
            if (sa.Length == 2)
            {
                if (!int.TryParse(sa[0], out m))
                    return false;
                if (!int.TryParse(sa[1], out s))
                    return false;
                long t = (((long)d * 24 + h) * 60 + m) * 600000000L;
                t = t + s * 10000000L + ms * 10000L + us * 10L;
                result = new TimeSpan(t);
                return true;
            }
            // A single field is read as seconds, so "90" gives 1 minute 30 seconds; field values
            // are not range checked.
            if (sa.Length == 1)
            {
                if (!int.TryParse(sa[0], out s))
                    return false;
                long t = (((long)d * 24 + h) * 60 + m) * 600000000L;
                t = t + s * 10000000L + ms * 10000L + us * 10L;
                result = new TimeSpan(t);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Tries to parse a string representing a date into
        /// a DateTime structure. The string should be of form:
        /// dd.mm.yyyy hh:mm:ss.fff
        /// </summary>
        /// <param name="date">A string representing a date.</param>
        /// <param name="result">A DateTime representation of the
        /// date.</param>
        /// <returns>True if the string could be successfully parsed,
        /// false otherwise.</returns>
        public static bool TryParseDate(string date, out DateTime result)
        {
            result = new DateTime();
            // Space, dot and colon all split, so "dd.mm.yyyy hh:mm:ss.fff" yields day, month,
            // year, hour, minute, second and fraction in that order; more than seven fields
            // are rejected.
            string[] sa = date.Split(" .:".ToCharArray());
            int[] nums = new int[7];
            int i = 0;
            foreach (string s in sa)
            {
                if (i >= nums.Length)
                    return false;
                if (!int.TryParse(s, out nums[i]))
                    return false;
                if (nums[i] < 0) return false;
                i++;
            }
            // The fraction is scaled to milliseconds from its digits, so ".5" gives 500 and ".05"
            // gives 50; zero stays zero.
            if (sa.Length > 6 && sa[6].Length < 3)
                nums[6] *= (int)Math.Pow(10, 3 - sa[6].Length);

            // Years before 1601 are rejected, which matches the start of the Windows file time
            // range.
            if (nums[2] < 1601)                           //wrong year
                return false;
            if (nums[1] > 12 || nums[1] == 0)             //wrong month
                return false;
            // The day check uses the actual month length, so 29.02 is accepted only in leap years.
            if (nums[0] == 0 || nums[0] > DateTime.DaysInMonth(nums[2], nums[1]))
                return false;                             //day of month wrong     
            if (nums[3] > 23)                             //hours too large 
                return false;
            if (nums[4] > 59)                             //minutes too large
                return false;
            if (nums[5] > 59)                             //seconds too large
                return false;
            if (nums[6] > 999)                            //milliseconds too large
                return false;

            result = new DateTime(nums[2], nums[1], nums[0], nums[3], nums[4], nums[5], nums[6]);

            return true;
        }
        #endregion


        /// <summary>
        /// Converts a <see cref="TimeSpan"/> structure into a string of form:
        /// DD_DecimalSep_HH:MM:SS_DecimalSep_FFF
        /// </summary>
        /// <param name="time">The value to convert.	</param>
        /// <returns>A string representation of the value.</returns>
        public static string TimeToDHMSF(TimeSpan time)
        {
            if (time.Ticks >= 0)
                return string.Format("{0:G}{5}{1:D2}:{2:D2}:{3:D2}{5}{4:D3}",
                    (int)(Math.Floor(time.TotalDays)),
                        time.Hours, time.Minutes, time.Seconds,
                            time.Milliseconds, DecimalSeparatorString);            
            else
                return string.Format("-{0:G}{5}{1:D2}:{2:D2}:{3:D2}{5}{4:D3}",
                    (int)(Math.Floor(-time.TotalDays)),
                        -time.Hours, -time.Minutes, -time.Seconds,
                                -time.Milliseconds, DecimalSeparatorString);

        }

        /// <summary>
        /// Converts a <see cref="TimeSpan"/> structure into a string of form:
        /// DD_DecimalSep_HH:MM:SS_DecimalSep_FFF:UUU
        /// </summary>
        /// <param name="time">The value to convert.	</param>
        /// <returns>A string representation of the value.</returns>
        public static string TimeToDHMSFmy(TimeSpan time)
        {
            if (time.Ticks >= 0)
                return string.Format("{0:G}{6}{1:D2}:{2:D2}:{3:D2}{6}{4:D3}:{5:D3}",
                         (int)(Math.Floor(time.TotalDays)),
                             time.Hours, time.Minutes, time.Seconds,
                                     time.Milliseconds,  (time.Ticks % 10000)/10 , DecimalSeparatorString);
            else
                return string.Format("-{0:G}{6}{1:D2}:{2:D2}:{3:D2}{6}{4:D3}:{5:D3}",
                        (int)(Math.Floor(-time.TotalDays)),
                            -time.Hours, -time.Minutes, -time.Seconds,
                                  -time.Milliseconds, -(time.Ticks % 10000)/10, DecimalSeparatorString);

        }

        /// <summary>
        /// Gets the decimal seperator string of the current system
        /// culture.
        /// </summary>
        public static string DecimalSeparatorString
        {
            get
            {
                NumberFormatInfo nf = null;
                try
                {
                    // The culture is rebuilt from the LCID, and if that throws the thread culture
                    // is used instead.
                    nf = new System.Globalization.CultureInfo(Application.CurrentCulture.LCID).NumberFormat;
                }
                catch
                {
                    nf = System.Globalization.CultureInfo.CurrentCulture.NumberFormat;
                }
                return nf.NumberDecimalSeparator;
            }
        }

        /// <summary>
        /// Gets the decimal seperator character of the current system
        /// culture.
        /// </summary>
        public static char DecimalSeperatorChar
        {
            get
            {
                // Only the first character of the separator is used for parsing.
                return DecimalSeparatorString.ToCharArray()[0];
            }
        }

        /// <summary>
        /// Gets the default string for time span displaying.
        /// </summary>
        public static string DefaultDHMSFString
        {
            get
            {
                return string.Format("[dd{0}hh:mm:ss{0}fff]", DecimalSeparatorString);
            }
        }
        /// <summary>
        /// Gets the default string for time span displaying with microseconds.
        /// </summary>
        public static string DefaultDHMSFmyString
        {
            get
            {
                // The microsecond field is shown after the decimal separator here, while the
                // formatters join it with a colon.
                return string.Format("[dd{0}hh:mm:ss{0}fff{0}µµµ]", DecimalSeparatorString);
            }
        }

        /// <summary> 
        /// Converts a <see cref="DateTime"/> structure into a string of form:
        /// hh:mm:ss_DecimalSep_fff
        /// </summary>
        /// <param name="time">A DateTime representation of
        /// the time.</param>
        /// <returns>A string of form hh:mm:ss_DecimalSep_fff</returns>
        public static string DateToHMSF(DateTime time)
        {
            // DateTime ticks are never negative, so the first branch is the one taken.
            if (time.Ticks >= 0)
                return string.Format("{0:D2}:{1:D2}:{2:D2}{4}{3:D3}", time.Hour,
                    time.Minute, time.Second, time.Millisecond, DecimalSeparatorString);
            else
                return string.Format("-{0:D2}:{1:D2}:{2:D2}{4}{3:D3}", -time.Hour,
                    -time.Minute, -time.Second, -time.Millisecond, DecimalSeparatorString);
        }
        public static string DateToHMSF(long FileTime)
        {
            // FromFileTime converts the UTC file time to local time before formatting.
            return DateToHMSF(DateTime.FromFileTime(FileTime));
        }
        /// <summary> 
        /// Converts a <see cref="DateTime"/> structure into a string of form:
        /// hh:mm:ss_DecimalSep_fff:uuu
        /// </summary>
        /// <param name="time">A DateTime representation of
        /// the time.</param>
        /// <returns>A string of form hh:mm:ss_DecimalSep_fff:uuu</returns>
        public static string DateToHMSFmy(DateTime time)
        {
            if (time.Ticks >= 0)
                return string.Format("{0:D2}:{1:D2}:{2:D2}{5}{3:D3}:{4:D3}", time.Hour,
                    time.Minute, time.Second, time.Millisecond, (time.Ticks % 10000)/10, DecimalSeparatorString);
            else
                return string.Format("-{0:D2}:{1:D2}:{2:D2}{5}{3:D3}:{4:D3}", -time.Hour,
                    -time.Minute, -time.Second, -time.Millisecond, -(time.Ticks % 10000)/10, DecimalSeparatorString);
        }
        /// <summary> 
        /// Converts a <see cref="DateTime"/> structure into a string of form:
        /// hh:mm:ss_DecimalSep_fff:uuu dd.MM.yyyy
        /// </summary>
        /// <param name="time">A DateTime representation of
        /// the time.</param>
        /// <returns>A string of form hh:mm:ss_DecimalSep_fff:uuu dd.MM.yyyy</returns>
        public static string DateToHMSFmy_Date(DateTime time)
        {
            return DateToHMSFmy(time) + time.ToString(" dd.MM.yyyy");
        }
        public static string DateToHMSFmy_Date(long time)
        {
            return DateToHMSFmy_Date(DateTime.FromFileTime(time));
        }

        public static string DateToDMYHMSF(long FileTime)
        {
            // The slashes in the format take the culture's date separator.
            return DateTime.FromFileTime(FileTime).ToString("dd/MM/yyyy HH:mm:ss.fff");
        }

        public static string DateToDMY(long FileTime)
        {
            DateTime dt = DateTime.FromFileTime(FileTime);
            // The time of day is dropped; the format prints only the date.
            dt = dt.Date;
            return dt.ToString("dd/MM/yyyy");
        }
        /// <summary>
        /// Converts a time represented by a int64 to a string in format HH:MM:SS
        /// </summary>
        /// <param name="FileTime">The time as a Windows file time.</param>
        /// <returns>The converted string</returns>
        public static string DateToHMS(long FileTime)
        {
            return DateTime.FromFileTime(FileTime).ToString("HH:mm:ss");
        }

        public static string DateToMDY(long FileTime)
        {
            return DateTime.FromFileTime(FileTime).ToString("MM/dd/yyyy");
        }
    }
}
