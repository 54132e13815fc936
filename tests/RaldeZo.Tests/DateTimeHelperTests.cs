/*
 * Tests the date and time extensions, DateSpan and the fluent number-to-span extensions on fixed
 * dates and worked cases. Some cases read DateTime.Now or Today, so they depend on the clock at
 * run time; one also changes the thread culture and restores it.
 */
using System;
using System.Globalization;
using System.Threading;
using RaldeZo.FluentDateTime;
using Xunit;

namespace RaldeZo.Tests
{
    public class DateTimeHelperTests
    {
        [Fact]
        public void DateAndTimeHelpers()
        {
            var at = new DateTime(2024, 3, 5, 10, 8, 42, 500);
            // Clearing milliseconds truncates: the 500 ms are dropped, not rounded up.
            Assert.Equal(new DateTime(2024, 3, 5, 10, 8, 42), at.ClearMilliSeconds());
            Assert.Equal(new TimeSpan(0, 0, 1, 2), new TimeSpan(0, 0, 1, 2, 345).ClearMilliSeconds());
            Assert.Equal(new DateTime(2024, 3, 5, 10, 8, 0), at.ClearSecond());
            Assert.Equal(new TimeSpan(2, 30, 0), "2 ชั่วโมง 30 นาที".ToTimeSpan());
            // 3725 s = 3600 + 120 + 5, so one hour, two minutes and five seconds.
            Assert.Equal("1ชม. 2น. 5วิ", 3725.ToShortTimeString());
            Assert.Equal("1 ชั่วโมง 2 นาที 5 วินาที", 3725.ToLongTimeString());
            Assert.Equal("5 นาที", DateTime.Now.AddMinutes(-5).ToTimeRemainingString());
            Assert.Equal("5น.", DateTime.Now.AddMinutes(-5).ToTimeRemainingStringShort());
            // 10:08:42 is 8 min 42 s past 10:00, more than half of 15 minutes, so it goes up to
            // 10:15.
            Assert.Equal(new DateTime(2024, 3, 5, 10, 15, 0), at.ToThresholdTime(15));
            Assert.Equal("#03/05/2024#", DateTimeHelper.ToSQLDateString(at));
            var culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            // The # month/day/year form holds under de-DE too, whose own date separator is a dot;
            // the culture is restored so later tests don't inherit it.
            try { Assert.Equal("#03/05/2024#", DateTimeHelper.ToSQLDateString(at)); }
            finally { Thread.CurrentThread.CurrentCulture = culture; }
            Assert.Equal(TimeSpan.FromHours(2), at.Elapsed(at.AddHours(2)));
            // With no end given, Elapsed measures up to now.
            Assert.True(DateTime.Now.AddHours(-1).Elapsed() >= TimeSpan.FromHours(1));
            Assert.Equal(30, DateTime.Today.AddYears(-30).GetYearsOld());
            // 2020-01-01 to 2021-03-04 is one year, two months and three days; zero parts are left
            // out, as the two-year case shows.
            Assert.Equal("1 ปี 2 เดือน 3 วัน", new DateSpan(new DateTime(2020, 1, 1), new DateTime(2021, 3, 4)).ToStringInThaiWords());
            Assert.Equal("2 ปี", new DateSpan(DateTime.Today.AddYears(-2)).ToStringInThaiWords());
        }

        [Theory]
        [InlineData("01:30:00", 0, 1, 30, 0)]
        [InlineData("45 วินาที", 0, 0, 0, 45)]
        [InlineData("1 วัน 3 ช", 1, 3, 0, 0)]
        [InlineData("5 น 30 วิ", 0, 0, 5, 30)]
        [InlineData("ไม่มีเวลา", 0, 0, 0, 0)]
        [InlineData("", 0, 0, 0, 0)]
        public void ToTimeSpanReadsThaiUnits(string text, int days, int hours, int minutes, int seconds)
        {
            // Covers the clock form, full and short unit words, text with no numbers and empty
            // text, the last two giving zero.
            Assert.Equal(new TimeSpan(days, hours, minutes, seconds), text.ToTimeSpan());
        }

        [Fact]
        public void TimeStringsNameOnlyTheUnitsThatAreThere()
        {
            Assert.Equal("0น.", 0.ToShortTimeString());
            // Zero hours and minutes are left out between the day and the seconds.
            Assert.Equal("1ว. 5วิ", new TimeSpan(1, 0, 0, 5).ToShortTimeString());
            Assert.Equal("0 นาที", 0.ToLongTimeString());
            Assert.Equal("1 minute 1 second", 61.ToLongTimeString("en"));
            Assert.Equal("1 day 2 hours", 93600.ToLongTimeString("en"));
            // Zero still names a unit rather than returning empty; English units take a plural
            // only above one.
            Assert.Equal("0 minutes", 0.ToLongTimeString("en"));
            Assert.Equal("1 นาที 1 วินาที", 61.ToLongTimeString("th"));
        }

        [Fact]
        public void ThresholdTimeRoundsHalfDown()
        {
            var at = new DateTime(2024, 3, 5, 10, 7, 30);
            // 7 min 30 s is exactly half of 15 and rounds down to 10:00; a zero step returns the
            // time unchanged.
            Assert.Equal(new DateTime(2024, 3, 5, 10, 0, 0), at.ToThresholdTime(15));
            Assert.Equal(at, at.ToThresholdTime(0));
        }

        [Fact]
        public void YearsOldWaitsForTheBirthday()
        {
            // The thirtieth birthday falls tomorrow, so the age is still 29.
            Assert.Equal(29, DateTime.Today.AddYears(-30).AddDays(1).GetYearsOld());
        }

        [Theory]
        [InlineData("2020-11-15", "2021-02-10", 0, 2, 25)]
        [InlineData("2021-01-31", "2021-03-01", 0, 1, 1)]
        [InlineData("2020-03-15", "2021-03-10", 0, 11, 26)]
        [InlineData("2021-05-01", "2021-04-01", 0, 0, 0)]
        public void DateSpanBorrowsMonthsAndDays(string start, string end, int years, int months, int days)
        {
            var span = new DateSpan(DateTime.Parse(start), DateTime.Parse(end));
            // The expected values fit borrowing the start month's length: 15 Nov to 10 Feb is two
            // months and 30 − 15 + 10 = 25 days. An end before the start gives all zeros.
            Assert.Equal(new[] { years, months, days }, new[] { span.Years, span.Months, span.Days });
        }

        [Fact]
        public void DateSpanInWordsIsNeverEmpty()
        {
            // A start after today gives zero, still written as zero days; an exact month gives the
            // month alone.
            Assert.Equal("0 วัน", new DateSpan(DateTime.Today.AddDays(1)).ToStringInThaiWords());
            Assert.Equal("1 เดือน", new DateSpan(new DateTime(2021, 1, 1), new DateTime(2021, 2, 1)).ToStringInThaiWords());
        }

        [Fact]
        public void FluentTimeSpans()
        {
            Assert.Equal(2, 2.Years().Years);
            Assert.Equal(5, 5.Months().Months);
            Assert.Equal(TimeSpan.FromDays(21), 3.Weeks().TimeSpan);
            Assert.Equal(TimeSpan.FromDays(10.5), 1.5.Weeks().TimeSpan);
            Assert.Equal(TimeSpan.FromDays(2), 2.Days().TimeSpan);
            Assert.Equal(TimeSpan.FromHours(12), 0.5.Days().TimeSpan);
            Assert.Equal(TimeSpan.FromHours(3), 3.Hours().TimeSpan);
            Assert.Equal(new TimeSpan(1, 15, 0), 1.25.Hours().TimeSpan);
            Assert.Equal(TimeSpan.FromMinutes(90), 90.Minutes().TimeSpan);
            Assert.Equal(TimeSpan.FromSeconds(30), 0.5.Minutes().TimeSpan);
            Assert.Equal(TimeSpan.FromSeconds(30), 30.Seconds().TimeSpan);
            // Fractions round to the nearest millisecond: 0.6 ms gives 1 and 2.7 ms gives 3.
            Assert.Equal(TimeSpan.FromMilliseconds(1), 0.0006.Seconds().TimeSpan);
            Assert.Equal(TimeSpan.FromMilliseconds(250), 250.Milliseconds().TimeSpan);
            Assert.Equal(TimeSpan.FromMilliseconds(3), 2.7.Milliseconds().TimeSpan);
            // The int overload also counts ticks: 10000 ticks is 1 ms.
            Assert.Equal(TimeSpan.FromMilliseconds(1), 10000.Ticks().TimeSpan);
            Assert.Equal(TimeSpan.FromTicks(10), 10L.Ticks().TimeSpan);
            // Years and months stay counts, so their TimeSpan is zero.
            Assert.Equal(TimeSpan.Zero, 1.Years().TimeSpan);
        }
    }
}
