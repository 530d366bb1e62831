/*
 * Formats TimeSpan values, DateTime values and Windows FILETIME counts (100 ns ticks since 1601,
 * turned into local DateTime by DateTime.FromFileTime) into culture-dependent text, parses time
 * spans and dates back, and converts between FILETIME ticks, EtherCAT DC nanoseconds and PLC
 * seconds. The FILETIME overloads mostly forward to their DateTime counterparts. Most formatters
 * use the decimal separator read from the WinForms application culture, so formatting and
 * TryParseTimespan share one separator. Zero inputs usually give fixed placeholders instead of a
 * formatted 1601 date. Time-of-day zone shifts use one converter whose offset is captured when the
 * class is first used.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace TwinCAT.Scope2.Tools
{
    public static class TimeNDateConversions
    {
        #region Static Functions

        /// <summary>
        /// Rebuilt on every read with the current culture's time separator, so a colon culture
        /// gives "00:00:00".
        /// </summary>
        private static string NotInitializedTime
        {
            get { return "00" + CultureInfo.CurrentCulture.DateTimeFormat.TimeSeparator + "00" + CultureInfo.CurrentCulture.DateTimeFormat.TimeSeparator + "00"; }
        }

        /// <summary>
        /// Day, month and four-digit year order, whatever order the culture itself uses.
        /// </summary>
        private static string NotInitializedDate
        {
            get { return "00" + CultureInfo.CurrentCulture.DateTimeFormat.DateSeparator + "00" + CultureInfo.CurrentCulture.DateTimeFormat.DateSeparator + "0000"; }
        }

        private static string NotInitializedDateTime
        {
            get { return NotInitializedDate + " " + NotInitializedTime; }
        }

        private static string NotInitializedTimeHMSF
        {
            get { return NotInitializedTime + ",000"; }
        }

        /// <summary>
        /// Adds the microsecond group that DateToHMSFmy appends after the milliseconds.
        /// </summary>
        private static string NotInitializedTimeHMSFmy
        {
            get { return NotInitializedTimeHMSF + CultureInfo.CurrentCulture.DateTimeFormat.TimeSeparator + "000"; }
        }
        /// <summary>
        /// Prints only as many fields as the magnitude needs, with the largest field unpadded, the
        /// rest zero-padded and a unit suffix for that largest field: 1 h 2 min 3.5 s gives
        /// "1:02:03.500 h", 250 ms gives "250 ms". Ticks below one millisecond are dropped.
        /// </summary>
        public static string TimeStampToDHMS_DynMSMYSString(TimeSpan valSpan)
        {
            TimeSpan tspn;
            System.Text.StringBuilder tspnSB = new System.Text.StringBuilder();
            tspn = valSpan;

            //Check for negative time
            if (tspn.Ticks < 0)
            {
                tspnSB.Append("- ");
                // The rest works on the magnitude; Negate throws OverflowException for
                // TimeSpan.MinValue.
                tspn = tspn.Negate();
            }
            string unit = string.Empty;
            // 10000 ticks make a millisecond, so this is one day in ticks; the 60L literal makes
            // the product long, as 10000*1000*60*60 already exceeds int.
            if (tspn.Ticks >= 10000 * 1000 * 60L * 60 * 24)
            {
                tspnSB.Append(tspn.Days.ToString());
                unit = " d";
            }
            // Once days are shown, hours follow as a padded two-digit field; otherwise hours lead
            // only if at least one hour is present.
            if (tspn.Ticks >= 10000 * 1000 * 60L * 60 * 24)
            {
                tspnSB.Append(":");
                tspnSB.Append(tspn.Hours.ToString("D2"));
            }
            else if (tspn.Ticks >= 10000 * 1000 * 60L * 60)
            {
                tspnSB.Append(tspn.Hours.ToString());
                unit = " h";
            }
            if (tspn.Ticks >= 10000 * 1000 * 60L * 60)
            {
                tspnSB.Append(":");
                tspnSB.Append(tspn.Minutes.ToString("D2"));
            }
            else if (tspn.Ticks >= 10000 * 1000 * 60L)
            {
                tspnSB.Append(tspn.Minutes.ToString());
                unit = " m";
            }
            if (tspn.Ticks >= 10000 * 1000 * 60L)
            {
                tspnSB.Append(":");
                tspnSB.Append(tspn.Seconds.ToString("D2"));
            }
            else if (tspn.Ticks >= 10000 * 1000L)
            {
                tspnSB.Append(tspn.Seconds.ToString());
                unit = " s";
            }
            // A zero millisecond part adds no fraction, so a span under one millisecond, or zero,
            // yields only the sign or an empty string.
            if (tspn.Milliseconds > 0)
            {
                if (tspn.Ticks >= 10000 * 1000L)
                {
                    tspnSB.Append(".");
                    tspnSB.Append(tspn.Milliseconds.ToString("D3"));
                }
                else if (tspn.Ticks >= 10000L)
                {
                    tspnSB.Append(tspn.Milliseconds.ToString());
                    unit = " ms";
                }
            }
            tspnSB.Append(unit);
            return tspnSB.ToString();
        }

        /// <summary>
        /// Picks the largest nonzero unit and prints from there down to microseconds, all fields
        /// zero-padded and the fraction as milliseconds, a colon, then microseconds. Example:
        /// 623,456,780 ticks is 1 min 2 s 345 ms and 6780 leftover ticks, giving "01:02.345:678 m"
        /// with a '.' separator.
        /// </summary>
        public static string TimeStampToMinString(TimeSpan time)
        {
            if (time.Ticks >= 0)
            {
                if (time.TotalDays >= 1)
                {
                    // Ticks % 10000 is the part below one millisecond; dividing by 10 turns those
                    // 100 ns ticks into whole microseconds.
                    return string.Format("{0:D2}:{1:D2}:{2:D2}:{3:D2}{6}{4:D3}:{5:D3} d",
                        time.Days,
                        time.Hours,
                        time.Minutes,
                        time.Seconds,
                        time.Milliseconds,
                        ((time.Ticks % 10000) / 10),
                        DecimalSeperatorChar);
                }
                if (time.TotalHours >= 1)
                {
                    return string.Format("{0:D2}:{1:D2}:{2:D2}{5}{3:D3}:{4:D3} h",
                        time.Hours,
                        time.Minutes,
                        time.Seconds,
                        time.Milliseconds,
                        ((time.Ticks % 10000) / 10),
                        DecimalSeperatorChar);
                }
                if (time.TotalMinutes >= 1)
                {
                    return string.Format("{0:D2}:{1:D2}{4}{2:D3}:{3:D3} m",
                        time.Minutes,
                        time.Seconds,
                        time.Milliseconds,
                        ((time.Ticks % 10000) / 10),
                        DecimalSeperatorChar);
                }
                if (time.TotalSeconds >= 1)
                {
                    return string.Format("{0:D2}{3}{1:D3}:{2:D3} s",
                        time.Seconds,
                        time.Milliseconds,
                        ((time.Ticks % 10000) / 10),
                        DecimalSeperatorChar);
                }
                if (time.TotalMilliseconds >= 1)
                {
                    return string.Format("{0:D3}:{1:D3} ms",
                        time.Milliseconds,
                        ((time.Ticks % 10000) / 10));
                }
                // One to nine ticks give "000 µs".
                if (time.Ticks >= 1)
                {
                    return string.Format("{0:D3} µs", ((time.Ticks % 10000) / 10));
                }
            }
            else
            {
                // Every component of a negative TimeSpan is negative, so each is negated and the
                // sign is written once as a leading "-"; the unary minus binds before % and /.
                if (time.TotalDays <= -1)
                {
                    return string.Format("-{0:D2}:{1:D2}:{2:D2}:{3:D2}{6}{4:D3}:{5:D3} d",
                        -time.Days,
                        -time.Hours,
                        -time.Minutes,
                        -time.Seconds,
                        -time.Milliseconds,
                        -time.Ticks % 10000 / 10,
                        DecimalSeperatorChar);
                }
                if (time.TotalHours <= -1)
                {
                    return string.Format("-{0:D2}:{1:D2}:{2:D2}{5}{3:D3}:{4:D3} h",
                        -time.Hours,
                        -time.Minutes,
                        -time.Seconds,
                        -time.Milliseconds,
                        -time.Ticks % 10000 / 10,
                        DecimalSeperatorChar);
                }
                if (time.TotalMinutes <= -1)
                {
                    return string.Format("-{0:D2}:{1:D2}{4}{2:D3}:{3:D3} m",
                        -time.Minutes,
                        -time.Seconds,
                        -time.Milliseconds,
                        -time.Ticks % 10000 / 10,
                        DecimalSeperatorChar);
                }
                if (time.TotalSeconds <= -1)
                {
                    return string.Format("-{0:D2}{3}{1:D3}:{2:D3} s",
                        -time.Seconds,
                        -time.Milliseconds,
                        -time.Ticks % 10000 / 10,
                        DecimalSeperatorChar);
                }
                if (time.TotalMilliseconds <= -1)
                {
                    return string.Format("-{0:D3}:{1:D3} ms",
                        -time.Milliseconds,
                        -time.Ticks % 10000 / 10);
                }
                if (time.Ticks <= -1)
                {
                    return string.Format("-{0:D3} µs", -time.Ticks % 10000 / 10);
                }
            }
            // Reached only for exactly zero ticks.
            return "0";
        }

        /// <summary>
        /// Accepts "[days&lt;sep&gt;]h:m:s[&lt;sep&gt;fraction]" where &lt;sep&gt; is
        /// DecimalSeperatorChar and the fraction is "fff" or "fff:µµµ"; fewer time fields read as
        /// m:s or s. Example with '.': "1.02:03:04.500" gives 1 d 2 h 3 min 4 s 500 ms. A null
        /// string throws on Trim; an empty one fails parsing and returns false.
        /// </summary>
        public static bool TryParseTimespan(string tspn, out TimeSpan result)
        {
            int ha = 0;
            int ma = 0;
            int sa = 0, ms1 = 0, ms2 = 0;
            int hash = 0;
            // The sign comes only from a leading "-"; the parsed parts are taken as absolute
            // values when summed.
            bool negativeTimespan = tspn.Trim().StartsWith("-");
            result = new TimeSpan(0);
            // Splitting on the culture separator yields at most three parts: day count, h:m:s and
            // fraction.
            string[] strPart = tspn.Split(DecimalSeperatorChar);
            string hms = strPart[0];
            if (strPart.Length > 3)
                return false;

            if (strPart.Length > 1)
            {
                // A leading part without ':' followed by one with ':' means a day count.
                if (!strPart[0].Contains(":") && strPart[1].Contains(":"))
                {
                    if (!(int.TryParse(strPart[0], out hash)))
                        return false;
                    hms = strPart[1];
                    // Pads missing fields with ":0" so the h:m:s split below sees hours first:
                    // "2.5:30" becomes 2 days and "5:30:0".
                    while (hms.Split(':').Length < 3)
                        hms += ":0";
                }
                else
                {
                    hms = strPart[0];
                }

                // After a day count without a fraction, the last part is the h:m:s part itself.
                bool fraction = strPart.Length == 3 || hms == strPart[0];
                // A fraction without ':' is padded right, so "5" reads as 500 ms rather than 5 ms.
                if (fraction && !strPart[strPart.Length - 1].Contains(":"))
                {
                    strPart[strPart.Length - 1] = strPart[strPart.Length - 1].PadRight(3, '0');
                    if (!(int.TryParse(strPart[strPart.Length - 1], out ms1)))
                        return false;
                    ms1 *= (int)Math.Pow(10, 3 - strPart[strPart.Length - 1].Length);
                }
                else if (fraction)
                {
                    // A fraction with ':' holds milliseconds and microseconds; each is scaled to
                    // three digits, so "5:6" gives 500 ms and 600 µs.
                    string s1 = strPart[strPart.Length - 1].Split(':')[0];
                    string s2 = strPart[strPart.Length - 1].Split(':')[1];
                    if (!(int.TryParse(s1, out ms1)))
                        return false;
                    ms1 *= (int)Math.Pow(10, 3 - s1.Length);
                    if (!(int.TryParse(s2, out ms2)))
                        return false;
                    ms2 *= (int)Math.Pow(10, 3 - s2.Length);
                }
            }


            // Three fields are h:m:s, two are m:s and one is seconds alone.
            strPart = hms.Split(':');
            if (strPart.Length > 3)
                return false;
            if (strPart.Length == 0)
                return false;
            string strS = string.Empty;

            if (strPart.Length == 3)
            {
                if (!(int.TryParse(strPart[0], out ha)))
                    return false;
                if (!(int.TryParse(strPart[1], out ma)))
                    return false;
                strS = strPart[2];
            }
            if (strPart.Length == 2)
            {
                if (!(int.TryParse(strPart[0], out ma)))
                    return false;
                strS = strPart[1];
            }
            if (strPart.Length == 1)
            {
                strS = strPart[0];
            }

            // A '.' can only remain here when the culture separator is something else; the digits
            // after it are read unscaled as milliseconds, replacing any fraction found earlier.
            string[] ssplit = strS.Split('.');
            if (ssplit.Length == 1)
            {

                if (!(int.TryParse(ssplit[0], out sa)))
                    return false;
            }
            else if (ssplit.Length > 1)
            {
                if (!(int.TryParse(ssplit[0], out sa)))
                    return false;
                if (!(int.TryParse(ssplit[1], out ms1)))
                    return false;

            }
            // Tick factors per day, hour, minute, second, millisecond and microsecond; Math.Abs
            // drops a "-" parsed into the first numeric field so the sign is applied once below.
            long iresult = (Math.Abs(hash) * 864000000000L)
                         + (Math.Abs(ha) * 36000000000L)
                         + (Math.Abs(ma) * 600000000L)
                         + (Math.Abs(sa) * 10000000L)
                         + (Math.Abs(ms1) * 10000L)
                         + (Math.Abs(ms2) * 10);
            if (negativeTimespan)
            {
                iresult *= -1;
            }
            result = new TimeSpan(iresult);
            return true;
        }

        /// <summary>
        /// The PLC start time in FILETIME
        /// </summary>
        private const ulong PLCSTARTIME_IN_SYSTEMTIME = 116444736000000000;

        /// <summary>
        /// The factor of the Windows SystemTime to the PLC Time (time in seconds since 01.01.1970, the unix time)
        /// </summary>
        private const ulong SYSTEMTIME_TO_PLCTIME_FACTOR = 10000000;

        /// <summary>
        /// The EtherCAT distributed clock start time (01.01.2000) in FILETIME
        /// </summary>
        private const ulong ECAT_DCSTARTIME_IN_SYSTEMTIME = 125911584000000000;

        /// <summary>
        /// The factor of the Windows SystemTime to the  EtherCAT Distributed Clock Time
        /// </summary>
        private const ulong ECAT_SYSTEMTIME_TO_DCTIME_FACTOR = 100;

        /// <summary>
        /// Tries the culture's own parser first, then a day, month, year, hour, minute, second,
        /// millisecond reading for text carrying seconds fractions.
        /// </summary>
        public static bool TryParseDate(string date, out DateTime result)
        {
            if (DateTime.TryParse(
                date,
                CultureInfo.CurrentCulture.DateTimeFormat,
                DateTimeStyles.AllowLeadingWhite | DateTimeStyles.AllowTrailingWhite | DateTimeStyles.AllowInnerWhite | DateTimeStyles.AssumeLocal,
                out result))
                return true;

            //else parse value with seconds fractions
            result = default(DateTime);
            // Space, '.', ':' and '/' all separate fields, so "31.12.2020 23:59:59.5" yields seven
            // integers; missing trailing fields stay 0 and empty fields from doubled separators
            // fail.
            string[] dt = date.Split(" .:/".ToCharArray());
            int[] dtValue = new int[7];
            int ipos = 0;
            foreach (string s in dt)
            {
                // More than seven fields cannot be a date.
                if (ipos >= dtValue.Length)
                    return false;
                if (!int.TryParse(s, out dtValue[ipos]))
                    return false;
                if (dtValue[ipos] < 0)
                    return false;
                ipos++;
            }
            //Special prculiarity of milliseconds
            if (dtValue[6] > 0 && dtValue[6] < 100)
            {
                // Restores the fraction's place value: "5" and "45" become 500 and 450 ms, "05"
                // becomes 50 ms, and "005" stays 5 ms.
                char[] cs= dt[6].ToCharArray();
                if (cs[0] !='0')
                {
                    while (dtValue[6] < 100)
                        dtValue[6] *= 10;
                }
                else if (cs[1] != '0')
                {
                    while (dtValue[6] < 10)
                        dtValue[6] *= 10;
                }
            }
            // Years before 1601 are rejected, the first year FILETIME can express.
            if (dtValue[2] < 1601)
                return false;
            if (dtValue[1] > 12 || dtValue[1] == 0)
                return false;
            // Year and month are checked first because DaysInMonth throws on an out-of-range
            // month.
            if (dtValue[0] == 0 || dtValue[0] > DateTime.DaysInMonth(dtValue[2], dtValue[1]))
                return false;
            if (dtValue[3] > 23)
                return false;
            if (dtValue[4] > 59)
                return false;
            if (dtValue[5] > 59)
                return false;
            if (dtValue[6] > 999)
                return false;
            result = new DateTime(dtValue[2], dtValue[1], dtValue[0], dtValue[3], dtValue[4], dtValue[5],dtValue[6]);
            return true;

        }

        /// <summary>
        /// Day count is floor(TotalDays), printed with no padding or limit, then hh:mm:ss and
        /// milliseconds: 1 d 2 h 3 min 4.005 s gives "1.02:03:04.005" with '.'.
        /// </summary>
        public static string TimeToDHMSF(TimeSpan time)
        {
            if (time.Ticks >= 0)
            {
                return string.Format("{0:G}{5}{1:D2}:{2:D2}:{3:D2}{5}{4:D3}", (int)Math.Floor(time.TotalDays), time.Hours, time.Minutes, time.Seconds, time.Milliseconds, DecimalSeparatorString);
            }
            // For a negative span -TotalDays is positive, so floor gives the whole days; the other
            // fields are negated like the day count.
            return string.Format("-{0:G}{5}{1:D2}:{2:D2}:{3:D2}{5}{4:D3}", (int)Math.Floor(-time.TotalDays), -time.Hours, -time.Minutes, -time.Seconds, -time.Milliseconds, DecimalSeparatorString);
        }

        /// <summary>
        /// Same layout as TimeToDHMSF plus ":µµµ" from the ticks below one millisecond.
        /// </summary>
        public static string TimeToDHMSFmy(TimeSpan time)
        {
            if (time.Ticks >= 0)
            {
                return string.Format("{0:G}{6}{1:D2}:{2:D2}:{3:D2}{6}{4:D3}:{5:D3}",
                            (int)Math.Floor(time.TotalDays),
                            time.Hours,
                            time.Minutes,
                            time.Seconds,
                            time.Milliseconds,
                            time.Ticks % 10000 / 10,
                            DecimalSeparatorString);
            }
            else
            {
                return string.Format("-{0:G}{6}{1:D2}:{2:D2}:{3:D2}{6}{4:D3}:{5:D3}",
                            (int)Math.Floor(-time.TotalDays),
                            -time.Hours,
                            -time.Minutes,
                            -time.Seconds,
                            -time.Milliseconds,
                            -(time.Ticks % 10000) / 10,
                            DecimalSeparatorString);
            }
        }

        /// <summary>
        /// Creates a culture from the application culture's LCID on every read; if that constructor
        /// throws, the thread's current culture supplies the separator instead.
        /// </summary>
        public static string DecimalSeparatorString
        {
            get
            {
                System.Globalization.NumberFormatInfo numberFormatInfo = null;

                try
                {
                    numberFormatInfo = new CultureInfo(Application.CurrentCulture.LCID).NumberFormat;
                }
                catch
                {
                    numberFormatInfo = CultureInfo.CurrentCulture.NumberFormat;
                }

                return numberFormatInfo.NumberDecimalSeparator;
            }
        }

        /// <summary>
        /// Only the first character is used, as the Split separator in TryParseTimespan and in the
        /// format strings.
        /// </summary>
        public static char DecimalSeperatorChar
        {
            get
            {
                return DecimalSeparatorString.ToCharArray()[0];
            }
        }

        /// <summary>
        /// Shows the layout that TimeToDHMSF writes, with the same separator.
        /// </summary>
        public static string DefaultDHMSFString
        {
            get
            {
                return string.Format("[dd{0}hh:mm:ss{0}fff]", DecimalSeparatorString);
            }
        }

        public static string DefaultDHMSFmyString
        {
            get
            {
                return string.Format("[dd{0}hh:mm:ss{0}fff{0}µµµ]", DecimalSeparatorString);
            }
        }


        /// <summary>
        /// DateTime ticks cannot be negative, so only DateTime.MinValue gets the placeholder.
        /// </summary>
        public static string DateToHMSF(DateTime time)
        {
            if (time.Ticks <= 0)
                return NotInitializedTimeHMSF;
            //replace seconds with milliseconds
            return time.ToString(MsLongTimePattern);
        }

        /// <summary>
        /// Inserts milliseconds after the seconds of the culture's long time pattern; '.' is
        /// literal in a custom format, so this fraction always uses '.'. A pattern without "ss"
        /// gets no fraction.
        /// </summary>
        public static string MsLongTimePattern
        {
            get { return CultureInfo.CurrentCulture.DateTimeFormat.LongTimePattern.Replace("ss", "ss.fff"); }
        }

        public static string DateToHMSmsDMY(DateTime time)
        {
            return time.ToString(MsLongTimePattern  + " " + CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern,
                CultureInfo.CurrentCulture.DateTimeFormat);

        }


        /// <summary>
        /// A zero FILETIME gets the placeholder without fraction, unlike the DateTime overload.
        /// </summary>
        public static string DateToHMSF(long FileTime)
        {
            if (FileTime == 0)
                return NotInitializedTime;
            DateTime datum = DateTime.FromFileTime(FileTime);
            return DateToHMSF(datum);
        }


        /// <summary>
        /// Gets format and hour pattern for current culture
        /// </summary>
        /// <param name="designatorFormat">Designator format string</param>
        /// <param name="hourFormat">Hour format string (Single 'h')</param>
        /// <param name="fullHour">Gets a full hour format string.</param>
        public static void GetCurrentHourFormat(out string designatorFormat, out string hourFormat, bool fullHour = true)
        {
            designatorFormat = "";
            hourFormat = fullHour ? "HH" : "H";
            // A culture with an AM designator gets a 12-hour hour field and the " tt" designator;
            // otherwise hours are 24-hour.
            if (!String.IsNullOrEmpty(CultureInfo.CurrentCulture.DateTimeFormat.AMDesignator))
            {
                designatorFormat = " tt";
                hourFormat = fullHour ? "hh" : "h";
            }
        }

        /// <summary>
        /// Builds the pattern at run time; the microsecond digits are written into it as literal
        /// digits, since digits are not format specifiers. In en-US, 14:05:09 plus 123456 µs prints
        /// "02:05:09.123:456 PM".
        /// </summary>
        public static string DateToHMSFmy(DateTime time)
        {
            if (time.Ticks <= 0)
                return NotInitializedTimeHMSFmy;
            string designatorFormat;
            string hourFormat;
            GetCurrentHourFormat(out designatorFormat, out hourFormat);
            return time.ToString(hourFormat + CultureInfo.CurrentCulture.DateTimeFormat.TimeSeparator + "mm" + CultureInfo.CurrentCulture.DateTimeFormat.TimeSeparator +
                "ss" + DecimalSeparatorString + "fff" + CultureInfo.CurrentCulture.DateTimeFormat.TimeSeparator +
                ((time.Ticks % 10000) / 10).ToString("D3") + designatorFormat);
        }

        /// <summary>
        /// Zero returns the placeholder; any other FILETIME is converted to local time first.
        /// </summary>
        public static string DateToHMSFmy(long time)
        {
            if (time == 0)
                return NotInitializedTimeHMSFmy;
            DateTime datum = DateTime.FromFileTime(time);
            return DateToHMSFmy(datum);
        }

        public static string DateTimeDMYHMSFmy(long time)
        {
            return DateTimeDMYHMSFmy(DateTime.FromFileTime(time));
        }

        /// <summary>
        /// Short date, a space, then the DateToHMSFmy time.
        /// </summary>
        public static string DateTimeDMYHMSFmy(DateTime time)
        {
            if (time.Ticks <= 0)
                return NotInitializedDateTime;
            return time.ToString(CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern) + " " + DateToHMSFmy(time);
        }
        public static string DateToDMYHMSF(DateTime aT)
        {
            return aT.ToString(CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern+ " " + MsLongTimePattern,
                CultureInfo.CurrentCulture.DateTimeFormat);
        }


        /// <summary>
        /// Extension method on long; negative values are clamped to 0 because FromFileTime throws
        /// on them, so they print as the 1601 start in local time.
        /// </summary>
        public static string DateToDMYHMSF(this long FileTime)
        {
            if (FileTime < 0)
                FileTime = 0;
            
            DateTime datum = DateTime.FromFileTime(FileTime);
            return DateToDMYHMSF(datum);
        }
        public static string DateToDMY(long FileTime)
        {
            if (FileTime == 0)
                return NotInitializedDate;
            DateTime datum = DateTime.FromFileTime(FileTime);
            datum = datum.Date;
            return datum.ToString(CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern);
        }

        public static string DateToHMS(long FileTime)
        {
            if (FileTime == 0)
                return NotInitializedTime;
            DateTime datum = DateTime.FromFileTime(FileTime);
            return datum.ToString(CultureInfo.CurrentCulture.DateTimeFormat.LongTimePattern);
        }

        /// <summary>
        /// '/' in a custom pattern is the date separator specifier, so the culture's separator
        /// replaces it while the month-day-year order stays fixed.
        /// </summary>
        public static string DateToMDY(long FileTime)
        {
            if (FileTime == 0)
                return NotInitializedDate;
            DateTime datum = DateTime.FromFileTime(FileTime);
            return datum.ToString("MM/dd/yyyy", CultureInfo.CurrentCulture.DateTimeFormat);
        }

        public static string DateIntoRegex(string fullString, long dateTime)
        {
            return DateIntoRegex(fullString, DateTime.FromFileTime(dateTime));
        }
        /// <summary>
        /// The text inside the first brace pair is a DateTime custom format, and every occurrence
        /// of that braced text is replaced: "Trace_{HHmm}.csv" at 14:05 becomes "Trace_1405.csv". A
        /// second, different brace group stays as it is.
        /// </summary>
        public static string DateIntoRegex(string fullString, DateTime dateTime)
        {
            Match m = Regex.Match(fullString, @"\{([^}]*)\}");
            if (m.Success)
            {
                
                string time = dateTime.ToString(m.Value.Replace("{", "").Replace("}", ""));
                return fullString.Replace(m.Value, time);
            }
            return fullString;
        }

        /// <summary>
        /// The  time zone converter based upon on the current computer setup.
        /// </summary>
        private static readonly TimeZoneConverter CURRENT_TIME_ZONE_CONVERTER = new TimeZoneConverter(TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now));

        /// <summary>
        /// The converter's offset was read once at type initialization, so later offset changes
        /// such as daylight saving are not picked up.
        /// </summary>
        public static TimeSpan UtcTimeOfDayToCurrentTimezone(TimeSpan utcTimeOfDay)
        {
            return CURRENT_TIME_ZONE_CONVERTER.UtcTimeOfDayToTimezone(utcTimeOfDay);
        }

        public static TimeSpan CurrentTimezoneTimeOfDayToUtc(TimeSpan currentTimeZoneTimeOfDay)
        {
            return CURRENT_TIME_ZONE_CONVERTER.TimezoneTimeOfDayToUtc(currentTimeZoneTimeOfDay);
        }


        /// <summary>
        /// Subtracts the DC epoch FILETIME and turns 100 ns ticks into nanoseconds: one second
        /// after that epoch is 10,000,000 ticks and gives 1,000,000,000.
        /// </summary>
        public static ulong TcToDcTime(long tcTime)
        {
            return (ulong)((tcTime - (long)ECAT_DCSTARTIME_IN_SYSTEMTIME) * (long)ECAT_SYSTEMTIME_TO_DCTIME_FACTOR);
        }

        /// <summary>
        /// Inverse of TcToDcTime; integer division drops nanoseconds below one tick.
        /// </summary>
        public static long DcToTcTime(ulong ecTime)
        {
            return (long)(ecTime / ECAT_SYSTEMTIME_TO_DCTIME_FACTOR) + (long)ECAT_DCSTARTIME_IN_SYSTEMTIME;
        }

        // converts EtherCAT DC Time into a dynamic timestring (day included if necessary, optionally with the UTC offset added).
        private static string DcTimespanToDynamicDayString(long dcTime, bool addUTCOffset, string defaultPattern, string includeDayPattern)
        {
            bool negative;
            // TimeSpan custom format strings print no sign, so the magnitude is formatted and "-"
            // added in front.
            Absolute(ref dcTime, out negative);
            // DC nanoseconds divided by 100 give TimeSpan ticks.
            dcTime = DcToTcTimeSpan(dcTime);
            TimeSpan timespan = new TimeSpan(dcTime);
            if (addUTCOffset)
                timespan+=TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now);
            // Compares the span before any UTC offset: 90,000 s is 900,000,000,000 ticks, above
            // one day's 864,000,000,000, giving "01:01:00:00" with the day pattern.
            string pattern = dcTime > (TimeSpan.TicksPerDay) ? includeDayPattern : (defaultPattern);
            if (negative)
                return "-" + timespan.ToString(pattern);
            return timespan.ToString(pattern);  
        }

        public static string DcTimespanToDynamicDayString(long dcTime)
        {
            // Shows milliseconds below one day; the day pattern drops them.
            return DcTimespanToDynamicDayString(dcTime, false, @"hh\:mm\:ss\:fff", @"dd\:hh\:mm\:ss");
        }

        public static string DcTimeToDynamicDayString(long dcTime, bool addUTCOffset)
        {
            return DcTimespanToDynamicDayString(dcTime, addUTCOffset, @"hh\:mm\:ss", @"dd\:hh\:mm\:ss");
        }

        /// <summary>
        /// Lets the caller format a magnitude and restore the sign as text.
        /// </summary>
        private static void Absolute(ref long value, out bool wasNegative)
        {
            wasNegative = false;
            if (value < 0)
            {
                wasNegative = true;
                value = -value;
            }
        }

        /// <summary>
        /// Same computation as TcToDcTime.
        /// </summary>
        public static ulong TcTimeToDc(long tcTime)
        {
            return (ulong)((tcTime - (long)ECAT_DCSTARTIME_IN_SYSTEMTIME) * (long)ECAT_SYSTEMTIME_TO_DCTIME_FACTOR);
        }

        /// <summary>
        /// Converts a duration, not a point in time, so no epoch is involved; division truncates
        /// toward zero.
        /// </summary>
        public static long DcToTcTimeSpan(long ecTime)
        {
            return ((long)ecTime) / (long)ECAT_SYSTEMTIME_TO_DCTIME_FACTOR;
        }

        public static long TcToDcTimeSpan(long ecTime)
        {
            return ((long)ecTime) * (long)ECAT_SYSTEMTIME_TO_DCTIME_FACTOR;
        }

        /// <summary>
        /// Whole seconds since 1970: the 1970 FILETIME is subtracted and 10,000,000 ticks make one
        /// second, so the epoch plus 25,000,000 ticks gives 2.
        /// </summary>
        public static ulong TcToPlcTime(long tcTime)
        {
            return ((ulong)tcTime - PLCSTARTIME_IN_SYSTEMTIME) / SYSTEMTIME_TO_PLCTIME_FACTOR;
        }

        /// <summary>
        /// Inverse of TcToPlcTime; the seconds dropped below one second are not restored.
        /// </summary>
        public static long PlcToTcTime(ulong plcTime)
        {
            return (((long)plcTime) * ((long)SYSTEMTIME_TO_PLCTIME_FACTOR) + ((long)PLCSTARTIME_IN_SYSTEMTIME));
        }


        #endregion
    }
}
