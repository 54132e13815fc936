/*
 * Extension methods that trim DateTime and TimeSpan precision, parse Thai duration text into a
 * TimeSpan, format TimeSpans with Thai or English unit words, round times to minute thresholds,
 * and measure elapsed time and age; DateSpan splits an interval into calendar years, months and
 * days. The int-second overloads build a TimeSpan and hand it to the TimeSpan formatters, so they
 * share the same rules for skipping zero parts.
 */
using System;
using System.Text.RegularExpressions;

namespace RaldeZo
{
    public static class DateTimeHelper
    {
        #region ClearMilliSeconds

        public static TimeSpan ClearMilliSeconds(this TimeSpan ts)
        {
            // Only the Milliseconds component is removed, so ticks below one millisecond stay:
            // 1.2345678 s loses 234 ms and becomes 1.0005678 s.
            TimeSpan tsMilliSeconds = TimeSpan.FromMilliseconds(ts.Milliseconds);
            return ts.Subtract(tsMilliSeconds);
        }

        public static DateTime ClearMilliSeconds(this DateTime dt)
        {
            return dt.AddMilliseconds(-dt.Millisecond);
        }

        #endregion
        #region ClearSecond

        public static DateTime ClearSecond(this DateTime dt)
        {
            // Subtracts seconds and milliseconds together, so 10:15:42.300 becomes 10:15:00, with
            // sub-millisecond ticks kept.
            return dt.AddMilliseconds(-((dt.Second * 1000) + dt.Millisecond));
        }

        #endregion
        #region ToTimeRemainingString

        public static string ToTimeRemainingString(this DateTime dt)
        {
            // Measures from dt up to now, so a dt 90 seconds ago gives "1 นาที 30 วินาที"; a dt in
            // the future gives a negative span.
            var tsRemaining = DateTime.Now.Subtract(dt);
            TimeSpan ts = tsRemaining.Subtract(TimeSpan.FromMilliseconds(tsRemaining.Milliseconds));
            return ts.ToLongTimeString();
        }

        public static string ToTimeRemainingStringShort(this DateTime dt)
        {
            var tsRemaining = DateTime.Now.Subtract(dt);
            TimeSpan ts = tsRemaining.Subtract(TimeSpan.FromMilliseconds(tsRemaining.Milliseconds));
            return ts.ToShortTimeString();
        }

        #endregion
        #region ToTimeSpan

        /// <summary>
        /// Null or empty gives zero; TimeSpan.TryParse is tried first, so "01:30:00" is an hour and
        /// a half and a bare "5" is five days.
        /// </summary>
        public static TimeSpan ToTimeSpan(this string str)
        {
            if (str == null || str.Length == 0)
                return TimeSpan.Zero;

            int days = 0, hours = 0, minutes = 0, seconds = 0;
            TimeSpan ts;
            if (TimeSpan.TryParse(str, out ts)) // กรณี parse เป็นเวลาได้
            {
                return ts;
            }

            // Seconds-only text is caught here because the general pattern below would read "30วิ"
            // or "30 วินาที" as 30 days, since its day unit "ว" matches the first letter of "วิ".
            Regex miniRegex = new Regex(@"^([0-9]{1,2})\s?(วินาที|วิ)");
            if (miniRegex.IsMatch(str))
            {
                seconds = Convert.ToInt32(miniRegex.Match(str).Groups[1].Value);
            }

            else
            {
                // Groups 1, 4, 7 and 10 are the optional day, hour, minute and second parts, with
                // their digits in groups 2, 5, 8 and 11; "2ช 15น" gives 2 hours and 15 minutes.
                // The pattern isn't anchored and every part is optional, so text that doesn't
                // start with a recognised part matches empty at its start and gives zero.
                Regex rg = new Regex(@"(([0-9]{1,2})\s?(วัน|ว))?\s?(([0-9]{1,3})\s?(ชั่วโมง|ช))?\s?(([0-9]{1,3})\s?(นาที|น))?\s?(([0-9]{1,2})\s?(วินาที|วิ))?\s?");
                Match match = rg.Match(str);
                if (match.Groups[1].Success)
                {
                    days = Convert.ToInt32(match.Groups[2].Value);
                }
                if (match.Groups[4].Success)
                {
                    hours = Convert.ToInt32(match.Groups[5].Value);
                }
                if (match.Groups[7].Success)
                {
                    minutes = Convert.ToInt32(match.Groups[8].Value);
                }
                if (match.Groups[10].Success)
                {
                    seconds = Convert.ToInt32(match.Groups[11].Value);
                }
            }

            return new TimeSpan(days, hours, minutes, seconds);
        }

        #endregion
        #region ToTimeString

        /// <summary>
        /// 3725 seconds becomes 1 hour 2 minutes 5 seconds, shown as "1ชม. 2น. 5วิ".
        /// </summary>
        public static string ToShortTimeString(this int durationInSeconds)
        {
            TimeSpan ts = new TimeSpan(0, 0, 0, durationInSeconds);
            return ts.ToShortTimeString();
        }

        public static string ToLongTimeString(this int durationInSeconds)
        {
            var ts = new TimeSpan(0, 0, 0, durationInSeconds);
            return ts.ToLongTimeString();
        }

        public static string ToLongTimeString(this int durationInSeconds, string language)
        {
            var ts = new TimeSpan(0, 0, 0, durationInSeconds);
            return ts.ToLongTimeString(language);
        }

        /// <summary>
        /// Zero parts are left out, and minutes are written only when nonzero or when the span is
        /// under one whole second with nothing else written, so a zero span gives "0น.".
        /// </summary>
        public static string ToShortTimeString(this TimeSpan ts)
        {
            var strShortTimeString = string.Empty;
            if (!ts.Days.Equals(0))
                strShortTimeString += string.Format("{0}ว. ", ts.Days);

            if (!ts.Hours.Equals(0))
                strShortTimeString += string.Format("{0}ชม. ", ts.Hours);

            if (!ts.Minutes.Equals(0) || (((int)ts.TotalSeconds == 0) && strShortTimeString == String.Empty))
                strShortTimeString += string.Format("{0}น. ", ts.Minutes);

            if (!ts.Seconds.Equals(0))
                strShortTimeString += string.Format("{0}วิ", ts.Seconds);

            if (strShortTimeString != string.Empty)
                return strShortTimeString.Trim();
            else
                return ("0น.");
        }

        public static string ToLongTimeString(this TimeSpan ts)
        {
            string strLongTimeString = string.Empty;
            if (!ts.Days.Equals(0))
                strLongTimeString += string.Format("{0} วัน ", ts.Days);

            if (!ts.Hours.Equals(0))
                strLongTimeString += string.Format("{0} ชั่วโมง ", ts.Hours);

            // Unlike the short form, this test needs TotalSeconds exactly zero, so a 500 ms span
            // writes no part and falls to the final "0 นาที".
            if (!ts.Minutes.Equals(0) || ((ts.TotalSeconds == 0) && strLongTimeString == String.Empty))
                strLongTimeString += string.Format("{0} นาที ", ts.Minutes);

            if (!ts.Seconds.Equals(0))
                strLongTimeString += string.Format("{0} วินาที", ts.Seconds);

            if (strLongTimeString != string.Empty)
                return strLongTimeString.Trim();
            else
                return ("0 นาที");
        }

        public static string ToLongTimeString(this TimeSpan ts, string language)
        {
            string strLongTimeString = string.Empty;
            // Only the exact string "th" selects Thai words; any other value gives English, where
            // a count of 1 takes the singular, e.g. 1 day 2 hours gives "1 day 2 hours".
            bool isThai = language == "th";
            string seconds = isThai ? "วินาที" : "seconds";
            string minutes = isThai ? "นาที" : "minutes";
            string hours = isThai ? "ชั่วโมง" : "hours";
            string days = isThai ? "วัน" : "days";


            if (!ts.Days.Equals(0))
            {
                if (ts.Days == 1 && !isThai)
                    days = "day";

                strLongTimeString += string.Format("{0} {1} ", ts.Days, days);
            }

            if (!ts.Hours.Equals(0))
            {
                if (ts.Hours == 1 && !isThai)
                    hours = "hour";

                strLongTimeString += string.Format("{0} {1} ", ts.Hours, hours);
            }

            if (!ts.Minutes.Equals(0) || ((ts.TotalSeconds == 0) && strLongTimeString == String.Empty))
            {
                if (ts.Minutes == 1 && !isThai)
                    minutes = "minute";

                strLongTimeString += string.Format("{0} {1} ", ts.Minutes, minutes);
            }

            if (!ts.Seconds.Equals(0))
            {
                if (ts.Seconds == 1 && !isThai)
                    seconds = "second";
                strLongTimeString += string.Format("{0} {1}", ts.Seconds, seconds);
            }

            if (strLongTimeString != string.Empty)
                return strLongTimeString.Trim();
            else
                return string.Format("0 {0}", minutes);
        }


        #endregion
        #region ToThresholdTime

        /// <summary>
        /// Rounds to the nearest multiple of thresHold minutes counted from the start of the hour,
        /// clearing seconds and milliseconds; with 15, 10:08:30 has mod 8, above 15 / 2 = 7, and
        /// moves forward 900000 - 510000 = 390000 ms to 10:15:00, while 10:07:59 has mod 7 and
        /// moves back to 10:00:00.
        /// </summary>
        public static DateTime ToThresholdTime(this DateTime dt, int thresHold)
        {
            if (thresHold == 0)
                return dt;
            var mod = dt.Minute % thresHold;
            if (mod > (thresHold / 2)) // underlap
                return dt.AddMilliseconds(CalculateUnderlapTime(dt, thresHold, mod));
            else // overlap
                return dt.AddMilliseconds(-CalculateOverlapTime(dt, mod));
        }

        private static int CalculateOverlapTime(DateTime dt, int mod)
        {
            return (mod * 60 * 1000) + (dt.Second * 1000) + dt.Millisecond;
        }

        private static int CalculateUnderlapTime(DateTime dt, int threshold, int mod)
        {
            var diff = (mod * 60 * 1000) + (dt.Second * 1000) + dt.Millisecond;
            return (threshold * 60 * 1000) - diff;
        }

        public static string ToSQLDateString(DateTime DateTime)
        {
            // Gives a date in #MM/dd/yyyy# form, with "/" whatever the culture's date separator.
            return "#" + DateTime.ToString("MM'/'dd'/'") + DateTime.Year.ToString() + "#";
        }

        #endregion
        #region Elapsed

        /// <summary>
        /// Ticks are subtracted directly, so DateTimeKind isn't taken into account and a later
        /// datetime gives a negative span.
        /// </summary>
        public static TimeSpan Elapsed(this DateTime datetime)
        {
            return TimeSpan.FromTicks(DateTime.Now.Ticks - datetime.Ticks);
        }

        public static TimeSpan Elapsed(this DateTime datetimeFrom, DateTime datetimeTo)
        {
            return TimeSpan.FromTicks(datetimeTo.Ticks - datetimeFrom.Ticks);
        }

        #endregion
        #region GetYearsOld

        /// <summary>
        /// Counts whole years: if this year's anniversary is still ahead, one is taken off, so
        /// someone turning 24 tomorrow gets 23; AddYears clamps a leap-day birth to 28 February in
        /// other years.
        /// </summary>
        public static int GetYearsOld(this DateTime datetime)
        {
            DateTime now = DateTime.Now;
            int iResult = now.Year - datetime.Year;
            if (now < datetime.AddYears(iResult))
            {
                iResult--;
            }
            return iResult;

        }
        #endregion
    }

    #region DateSpan
    
    /// <summary>
    /// Counts full calendar years, months and days from a start date, borrowing a year when the end
    /// month is earlier and a month when the end day is earlier.
    /// </summary>
    public class DateSpan
    {
        /// <summary>
        /// Start and end date parts plus the computed totals; the end parts stay zero when the
        /// start is not before the end.
        /// </summary>
        int sDay;
        int eDay;
        int sMonth;
        int eMonth;
        int sYear;
        int eYear;
        int tDays;
        int tMonths;
        int tYears;

        public int Years { get { return tYears; } }
        public int Months { get { return tMonths; } }
        public int Days { get { return tDays; } }

        public DateSpan(DateTime startDate)
        {
            sDay = startDate.Day;
            sMonth = startDate.Month;
            sYear = startDate.Year;

            DateTime today = DateTime.Today;
            // Compares against today's midnight, so any start time today or later gives all zeros.
            if (startDate >= today) //future time then return zeros
            {
                tYears = 0;
                tMonths = 0;
                tDays = 0;
                return;
            }

            eDay = today.Day;
            eMonth = today.Month;
            eYear = today.Year;

            tYears = eYear - sYear;

            if (eMonth >= sMonth)
            {
                tMonths = eMonth - sMonth;
            }
            else
            {
                // Borrowing a year: start in November and end in February gives years - 1 and (12
                // - 11) + 2 = 3 months.
                tYears--;
                tMonths = (12 - sMonth) + eMonth;
            }
            if (eDay >= sDay)
            {
                tDays = eDay - sDay;
            }
            else
            {
                // With no month to borrow, a year is taken: start on the 20th of May and end on
                // the 10th of May a year later gives 0 years, 11 months and 31 - 20 + 10 = 21
                // days.
                if (tMonths == 0)
                {
                    tYears--;
                    tMonths = 12;
                }
                tMonths--;

                // Borrowed days use the length of the start's month: from the 15th of November to
                // the 10th of February gives 30 - 15 + 10 = 25 days and 2 months.
                tDays = DateTime.DaysInMonth(sYear, sMonth) - sDay + eDay;
            }
        }

        /// <summary>
        /// A null endDate means DateTime.Now, including its time of day, which the comparison below
        /// uses although the counts use only date parts.
        /// </summary>
        public DateSpan(DateTime startDate, DateTime? endDate)
        {
            sDay = startDate.Day;
            sMonth = startDate.Month;
            sYear = startDate.Year;
            DateTime tempEndDate;
            if (!endDate.HasValue) //endDate is null
                tempEndDate = DateTime.Now;
            else
                tempEndDate = endDate.Value;

            if (startDate >= tempEndDate) //future time then return zeros
            {
                tYears = 0;
                tMonths = 0;
                tDays = 0;
                return;
            }

            eDay = tempEndDate.Day;
            eMonth = tempEndDate.Month;
            eYear = tempEndDate.Year;

            tYears = eYear - sYear;

            if (eMonth >= sMonth)
            {
                tMonths = eMonth - sMonth;
            }
            else
            {
                tYears--;
                tMonths = (12 - sMonth) + eMonth;
            }
            if (eDay >= sDay)
            {
                tDays = eDay - sDay;
            }
            else
            {
                if (tMonths == 0)
                {
                    tYears--;
                    tMonths = 12;
                }
                tMonths--;

                tDays = DateTime.DaysInMonth(sYear, sMonth) - sDay + eDay;
            }
        }

        public string ToStringInThaiWords()
        {
            string result = "";

            if (Years > 0)
                result += string.Format("{0} ปี ", Years);

            if (Months > 0)
                result += string.Format("{0} เดือน ", Months);

            // Zero years and months are left out, and days are written when nonzero or when
            // nothing else was, so a zero span gives "0 วัน".
            if (Days > 0 || result.Length == 0)
                result += string.Format("{0} วัน", Days);

            return result.TrimEnd();
        }

       
    }
    #endregion
}
