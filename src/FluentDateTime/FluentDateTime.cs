using System;

namespace RaldeZo.FluentDateTime
{
    /// <summary>
    /// Each method wraps a number in a FluentTimeSpan. Fixed-length units are stored in TimeSpan.
    /// Years and months get their own properties, since neither has a fixed length in days.
    /// </summary>
    public static class NumberExtensions
    {
        /// <summary>
        /// Gets a <see cref="FluentTimeSpan" /> denoting <paramref name="years" /> years.
        /// </summary>
        /// <param name="years">Years to include in the <see cref="FluentTimeSpan" /></param>
        /// <returns>The <see cref="FluentTimeSpan" /> width of <paramref name="years" /></returns>
        public static FluentTimeSpan Years (this int years)
        {
            // The count is kept as a number of years and is not turned into days here. For
            // example, 1.Years() does not assign TimeSpan at all.
            return new FluentTimeSpan () {Years = years};
        }

        /// <summary>
        /// Gets a <see cref="FluentTimeSpan" /> denoting <paramref name="months" /> months.
        /// </summary>
        /// <param name="months">Months to include in the <see cref="FluentTimeSpan" /></param>
        /// <returns>The <see cref="FluentTimeSpan" /> width of <paramref name="months" /></returns>
        public static FluentTimeSpan Months (this int months)
        {
            // As with Years, the month count is kept whole and TimeSpan is not assigned, because a
            // month runs 28 to 31 days.
            return new FluentTimeSpan () {Months = months};
        }

        /// <summary>
        /// Gets a <see cref="TimeSpan" /> denoting <paramref name="weeks" /> weeks, using a definition of 7 days per week.
        /// </summary>
        /// <param name="weeks">Weeks to include in the <see cref="TimeSpan" /></param>
        /// <returns>The <see cref="TimeSpan" /> width of <paramref name="weeks" /> using weeks of 7 days</returns>
        public static FluentTimeSpan Weeks (this int weeks)
        {
            // weeks * 7 is worked out as an int before it is passed on, so 3.Weeks() is
            // FromDays(21). FromDays throws OverflowException beyond TimeSpan's range of about
            // 10.6 million days, which is roughly 1.5 million weeks.
            return new FluentTimeSpan () {TimeSpan = TimeSpan.FromDays(weeks * 7)};
        }

        /// <summary>
        /// Gets a <see cref="TimeSpan" /> denoting <paramref name="weeks" /> weeks, using a definition of 7 days per week.
        /// </summary>
        /// <param name="weeks">Weeks to include in the <see cref="TimeSpan" /></param>
        /// <returns>The <see cref="TimeSpan" /> width of <paramref name="weeks" /> using weeks of 7 days</returns>
        public static FluentTimeSpan Weeks (this double weeks)
        {
            // Fractional weeks are allowed: 1.5.Weeks() is FromDays(10.5), which is 10 days 12
            // hours. On .NET Framework the double From* methods round to the nearest millisecond,
            // and NaN throws ArgumentException.
            return new FluentTimeSpan () {TimeSpan = TimeSpan.FromDays(weeks * 7)};
        }

        /// <summary>
        /// Gets a <see cref="TimeSpan" /> denoting <paramref name="days" /> days.
        /// </summary>
        /// <param name="days">Days to include in the <see cref="TimeSpan" /></param>
        /// <returns>The <see cref="TimeSpan" /> width of <paramref name="days" /></returns>
        public static FluentTimeSpan Days (this int days)
        {
            // The int widens to double, and whole days convert exactly, so no rounding happens.
            return new FluentTimeSpan () {TimeSpan = TimeSpan.FromDays(days)};
        }

        /// <summary>
        /// Gets a <see cref="TimeSpan" /> denoting <paramref name="days" /> days.
        /// </summary>
        /// <param name="days">Days to include in the <see cref="TimeSpan" /></param>
        /// <returns>The <see cref="TimeSpan" /> width of <paramref name="days" /></returns>
        public static FluentTimeSpan Days (this double days)
        {
            // The result is rounded to the nearest millisecond. 0.5.Days() is exactly 12 hours,
            // but any fraction finer than a millisecond is lost.
            return new FluentTimeSpan () {TimeSpan = TimeSpan.FromDays(days)};
        }

        /// <summary>
        /// Gets a <see cref="TimeSpan" /> denoting <paramref name="hours" /> hours.
        /// </summary>
        /// <param name="hours">Hours to include in the <see cref="TimeSpan" /></param>
        /// <returns>The <see cref="TimeSpan" /> width of <paramref name="hours" /></returns>
        public static FluentTimeSpan Hours (this int hours)
        {
            return new FluentTimeSpan () {TimeSpan = TimeSpan.FromHours(hours)};
        }

        /// <summary>
        /// Gets a <see cref="TimeSpan" /> denoting <paramref name="hours" /> hours.
        /// </summary>
        /// <param name="hours">Hours to include in the <see cref="TimeSpan" /></param>
        /// <returns>The <see cref="TimeSpan" /> width of <paramref name="hours" /></returns>
        public static FluentTimeSpan Hours (this double hours)
        {
            // 1.25.Hours() is 1 hour 15 minutes. Any part smaller than a millisecond is rounded
            // away.
            return new FluentTimeSpan () {TimeSpan = TimeSpan.FromHours(hours)};
        }

        /// <summary>
        /// Gets a <see cref="TimeSpan" /> denoting <paramref name="minutes" /> minutes.
        /// </summary>
        /// <param name="minutes">Minutes to include in the <see cref="TimeSpan" /></param>
        /// <returns>The <see cref="TimeSpan" /> width of <paramref name="minutes" /></returns>
        public static FluentTimeSpan Minutes (this int minutes)
        {
            return new FluentTimeSpan () {TimeSpan = TimeSpan.FromMinutes(minutes)};
        }

        /// <summary>
        /// Gets a <see cref="TimeSpan" /> denoting <paramref name="minutes" /> minutes.
        /// </summary>
        /// <param name="minutes">Minutes to include in the <see cref="TimeSpan" /></param>
        /// <returns>The <see cref="TimeSpan" /> width of <paramref name="minutes" /></returns>
        public static FluentTimeSpan Minutes (this double minutes)
        {
            return new FluentTimeSpan () {TimeSpan = TimeSpan.FromMinutes(minutes)};
        }

        /// <summary>
        /// Gets a <see cref="TimeSpan" /> denoting <paramref name="seconds" /> seconds.
        /// </summary>
        /// <param name="seconds">Seconds to include in the <see cref="TimeSpan" /></param>
        /// <returns>The <see cref="TimeSpan" /> width of <paramref name="seconds" /></returns>
        public static FluentTimeSpan Seconds (this int seconds)
        {
            return new FluentTimeSpan () {TimeSpan = TimeSpan.FromSeconds(seconds)};
        }

        /// <summary>
        /// Gets a <see cref="TimeSpan" /> denoting <paramref name="seconds" /> seconds.
        /// </summary>
        /// <param name="seconds">Seconds to include in the <see cref="TimeSpan" /></param>
        /// <returns>The <see cref="TimeSpan" /> width of <paramref name="seconds" /></returns>
        public static FluentTimeSpan Seconds (this double seconds)
        {
            // 0.0004.Seconds() is 0.4 ms and rounds to TimeSpan.Zero, while 0.0006.Seconds()
            // becomes 1 ms.
            return new FluentTimeSpan () {TimeSpan = TimeSpan.FromSeconds(seconds)};
        }

        /// <summary>
        /// Gets a <see cref="TimeSpan" /> denoting <paramref name="milliseconds" /> milliseconds.
        /// </summary>
        /// <param name="milliseconds">Milliseconds to include in the <see cref="TimeSpan" /></param>
        /// <returns>The <see cref="TimeSpan" /> width of <paramref name="milliseconds" /></returns>
        public static FluentTimeSpan Milliseconds (this int milliseconds)
        {
            return new FluentTimeSpan () {TimeSpan = TimeSpan.FromMilliseconds(milliseconds)};
        }

        /// <summary>
        /// Gets a <see cref="TimeSpan" /> denoting <paramref name="milliseconds" /> milliseconds.
        /// </summary>
        /// <param name="milliseconds">Milliseconds to include in the <see cref="TimeSpan" /></param>
        /// <returns>The <see cref="TimeSpan" /> width of <paramref name="milliseconds" /></returns>
        public static FluentTimeSpan Milliseconds (this double milliseconds)
        {
            // Only whole milliseconds survive: 2.7.Milliseconds() gives 3 ms, not 2.7 ms. Use
            // Ticks for finer spans.
            return new FluentTimeSpan () {TimeSpan = TimeSpan.FromMilliseconds(milliseconds)};
        }

        /// <summary>
        /// Gets a <see cref="TimeSpan" /> denoting <paramref name="ticks" /> ticks.
        /// </summary>
        /// <param name="ticks">Ticks to include in this span; each tick is 100 nanoseconds</param>
        /// <returns>The <see cref="TimeSpan" /> width of <paramref name="ticks" /></returns>
        public static FluentTimeSpan Ticks (this int ticks)
        {
            // FromTicks takes the count as it is, with no rounding, so this is the finest unit.
            // 10,000 ticks make 1 ms.
            return new FluentTimeSpan () {TimeSpan = TimeSpan.FromTicks(ticks)};
        }

        /// <summary>
        /// Gets a <see cref="TimeSpan" /> denoting <paramref name="ticks" /> ticks.
        /// </summary>
        /// <param name="ticks">Ticks to include in this span; each tick is 100 nanoseconds</param>
        /// <returns>The <see cref="TimeSpan" /> width of <paramref name="ticks" /></returns>
        public static FluentTimeSpan Ticks (this long ticks)
        {
            // The long overload reaches the full TimeSpan range. int ticks top out at about 214.7
            // seconds.
            return new FluentTimeSpan () {TimeSpan = TimeSpan.FromTicks(ticks)};
        }
    }

    /// <summary>
    /// Determines the time interval (for use while rounding) to which values will be rounded.
    /// </summary>
    public enum RoundTo
    {
        /// <summary>
        /// Values are implicitly 0 to 3, ordered from the finest interval to the coarsest.
        /// </summary>
        Second,
        Minute,
        Hour,
        Day,
    }
}
