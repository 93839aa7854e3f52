/*
 * Static, stateless date and time helpers: picking the earlier or later time, building offsets,
 * formatting ISO 8601 and SQL literal text, parsing JSON timestamps into UTC, and calendar
 * arithmetic over days, weeks, months and years. Each method stands alone; only the ISO pattern is
 * shared.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace CyveTor.Client.Win.Migrator.Infrastructure
{
    public static class DateTimeHelper
    {
        /// <summary>
        /// FFFFFFF drops trailing zero fraction digits (and the dot when all are zero), and K
        /// writes the offset, such as +02:00.
        /// </summary>
        private const string Iso8601Format = "yyyy'-'MM'-'dd'T'HH':'mm':'ss.FFFFFFFK";

        /// <summary>
        /// Comparison uses ticks only, ignoring Kind; on a tie the first argument is returned.
        /// </summary>
        public static DateTime GetMinTime(DateTime time1, DateTime time2) => time1 <= time2 ? time1 : time2;
        public static DateTime GetMaxTime(DateTime time1, DateTime time2) => time1 >= time2 ? time1 : time2;
        /// <summary>
        /// The offset is local minus UTC, so local 14:00 with UTC 12:00 gives +02:00; the
        /// constructor throws if the difference is not whole minutes or exceeds 14 hours.
        /// </summary>
        public static DateTimeOffset CreateDateTimeOffset(DateTime localTime, DateTime utcTime) => new DateTimeOffset(localTime, localTime - utcTime);

        public static string FormatIso8601(this DateTimeOffset time) => time.ToString(Iso8601Format, CultureInfo.InvariantCulture);
        public static string ToSqlString(this DateTime time) => ((DateTime?)time).ToSqlString();
        public static string ToSqlString(this DateTime? time)
        {
            if (!time.HasValue)
                throw new ArgumentNullException(nameof(time));

            // Year-first text with milliseconds orders and compares as the times do, whatever the
            // machine's regional settings.
            return String.Format(CultureInfo.InvariantCulture, "'{0:yyyy-MM-dd HH:mm:ss.fff}'", time);
        }
        public static string ToSqlString(this DateTimeOffset time) => ((DateTimeOffset?)time).ToSqlString();
        public static string ToSqlString(this DateTimeOffset? time)
        {
            if (!time.HasValue)
                throw new ArgumentNullException(nameof(time));

            return String.Format(CultureInfo.InvariantCulture, "'{0:yyyy-MM-dd HH:mm:ss.fffffff zzz}'", time);
        }

        /// <summary>
        /// The strict round-trip "o" pattern is tried first, then a general invariant parse; text
        /// without a zone is taken as UTC and the result is converted to UTC, and unparseable text
        /// throws.
        /// </summary>
        public static DateTime ParseJsonDateTime(this string time) => DateTime.TryParseExact(time, "o", CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out var result) ? result : DateTime.Parse(time, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal);
        public static DateTimeOffset ParseJsonDateTimeOffset(this string time) => DateTimeOffset.TryParseExact(time, "o", CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out var result) ? result : DateTimeOffset.Parse(time, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal);

        /// <summary>
        /// Returns the part of [startTime, endTime] falling on the date's calendar day. For
        /// example, 22:00 on that day to 03:00 the next day gives 2 hours, and a range missing the
        /// day gives a negative span.
        /// </summary>
        public static TimeSpan GetDateDuration(this DateTime date, DateTime startTime, DateTime endTime)
        {
            date = date.Date;
            var from = date > startTime ? date : startTime;
            var to = date.AddDays(1) < endTime ? date.AddDays(1) : endTime;

            return to - from;
        }

        public static IEnumerable<DateTime> GetDatesBetween(DateTime start, DateTime end, DayOfWeek[] daysOfWeek)
        {
            // Both end dates are included and times of day are ignored; a start after the end
            // yields nothing.
            for (var day = start.Date; day <= end.Date; day = day.AddDays(1))
            {
                // A null array means every weekday is kept.
                if (daysOfWeek != null)
                {
                    if (!daysOfWeek.Contains(day.DayOfWeek))
                        continue;
                }

                yield return day;
            }
        }

        public static DateTime GetWeekFirstDate(this DateTime date, DayOfWeek firstDayOfWeek)
        {
            // Adding 7 keeps the difference non-negative: Sunday (0) with a Monday start gives (7
            // - 1) % 7 = 6 days back.
            var diff = (7 + (date.DayOfWeek - firstDayOfWeek)) % 7;
            return date.AddDays(-1 * diff).Date;
        }

        public static DateTime GetMonthFirstDate(this DateTime date) => new DateTime(date.Year, date.Month, 1);
        /// <summary>
        /// The new DateTime has Unspecified kind, so the implicit conversion uses the machine's
        /// local offset, not the input's offset.
        /// </summary>
        public static DateTimeOffset GetMonthFirstDate(this DateTimeOffset date) => new DateTime(date.Year, date.Month, 1);
        public static DateTime GetYearFirstDate(this DateTime date) => new DateTime(date.Year, 1, 1);
    }
}
