using System;
using System.Collections.Generic;
using System.Linq;

namespace RalneLin.Common
{
    /// <summary>
    /// <see cref="DateTime"/> and <see cref="DateTimeOffset"/> extensions
    /// </summary>
    public static class DateTimeExtensions
    {
        /// <summary>
        /// The unix epoch
        /// </summary>
        private static readonly DateTimeOffset _unixEpoch = new DateTimeOffset(1970, 1, 1, 0, 0, 0, 0, TimeSpan.Zero);

        /// <summary>
        /// Converts to unixtimestamp.
        /// </summary>
        /// <param name="date">The date.</param>
        public static long ToUnixTimestamp(this DateTime date)
        {
            // A local time is converted to UTC first, an unspecified one counts as UTC; integer
            // division drops partial seconds toward zero.
            var utc = date.Kind == DateTimeKind.Local ? date.ToUniversalTime() : date;
            return (utc.Ticks - _unixEpoch.UtcTicks) / TimeSpan.TicksPerSecond;
        }

        /// <summary>
        /// Converts to unixtimestamp.
        /// </summary>
        /// <param name="date">The date.</param>
        public static long ToUnixSecondsTimestamp(this DateTimeOffset date)
        {
            // UTC ticks, so the offset is taken into account.
            return (date.UtcTicks - _unixEpoch.UtcTicks)/TimeSpan.TicksPerSecond;
        }

        /// <summary>
        /// Dates range.
        /// </summary>
        public static IEnumerable<DateTime> DateRange(DateTime start, int count, TimeSpan increment)
        {
            // Item i is start plus increment added i times, so count 3 with one hour gives start,
            // +1h, +2h; count zero yields nothing.
            return Enumerable.Repeat(start, count)
                             .Select((date, times) => {
                                 if (times == 0) {
                                     return date;
                                 } else {
                                     // Aggregate without a seed needs at least one element, which
                                     // the times == 0 branch above guarantees.
                                     var addTime = Enumerable
                                         .Repeat(increment, times)
                                         .Aggregate((x, y) => x + y);
                                     return date.Add(addTime);
                                 }
                             });
        }

    }
}
