using System;

namespace VelriVik.Common.ExtensionMethods
{
    public static class DateTimeExtensionMethods
    {
        /// <summary>
        /// The same calendar date at 00:00 with the given kind, UTC by default. The time is cut, not
        /// converted, so the day never shifts.
        /// </summary>
        public static DateTime StartOfDay(this DateTime date, DateTimeKind kind = DateTimeKind.Utc)
        {
            return DateTime.SpecifyKind(date.Date, kind);
        }

        /// <summary>
        /// The last moment of the value's UTC day.
        /// </summary>
        public static DateTimeOffset EndOfDay(this DateTimeOffset value)
        {
            return new DateTimeOffset(value.UtcDateTime.Date.AddDays(1).AddTicks(-1), TimeSpan.Zero);
        }

        /// <summary>
        /// Rounds to the nearest multiple of the given minutes, a midpoint rounding up: with 15,
        /// 2h 50m gives 2h 45m and 7m 30s gives 15m.
        /// </summary>
        public static TimeSpan RoundToNearestMinutes(this TimeSpan value, int minutes)
        {
            return TimeSpan.FromMinutes(Math.Round(value.TotalMinutes / minutes, MidpointRounding.AwayFromZero) * minutes);
        }
    }
}
