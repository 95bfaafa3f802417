/*
 * Formats a span as humanized text, using two units under a day or from a year up, and one unit in
 * between.
 */
using System;

using Humanizer;

namespace ProjectHermes.Infrastructure.ExtensionMethods
{
    public static class TimeSpanExtensionMethods
    {
        /// <summary>
        /// A fixed 365-day year ignores leap days, so any span of 365 days or more switches to
        /// year-based output.
        /// </summary>
        private const int NumberDaysInYear = 365;

        public static string ToReadableDuration(this TimeSpan duration)
        {
            if (duration.TotalHours < 1)
            {
                return duration.Humanize(2, maxUnit: Humanizer.TimeUnit.Minute);
            }

            if (duration.TotalDays < 1)
            {
                return duration.Humanize(2, maxUnit: Humanizer.TimeUnit.Hour);
            }

            if (duration.TotalDays < 7)
            {
                return duration.Humanize(1, maxUnit: Humanizer.TimeUnit.Day);
            }

            if (duration.TotalDays < NumberDaysInYear)
            {
                return duration.Humanize(1, maxUnit: Humanizer.TimeUnit.Week);
            }

            return duration.Humanize(2, maxUnit: Humanizer.TimeUnit.Year);
        }
    }
}
