/*
 * Turns a start time into a short humanized elapsed-time string, choosing the unit by stepping
 * through thresholds from under a minute up to years. The span runs to endTime when one is given,
 * else to the current local time from SystemTime. The month and year cut-offs always compare the
 * start with the current time.
 */
using System;

using Humanizer;

using ProjectHermes.Resources;

using VelriVik.Common.ExtensionMethods;
using VelriVik.Common.Providers;

namespace ProjectHermes.Infrastructure.ExtensionMethods
{
    public static class DateTimeExtensionMethods
    {
        public static string ToReadableDuration(this DateTime startTime, DateTime? endTime = null, bool roundHours = false)
        {
            var duration = (endTime ?? SystemTime.UtcNow.LocalDateTime) - startTime;
            var startDateIsOlderThan1Month = SystemTime.UtcNow.LocalDateTime >= startTime.AddMonths(1);
            var startDateIsOlderThan1Year = SystemTime.UtcNow.LocalDateTime >= startTime.AddYears(1);
            var startDateIsOlderThan2Years = SystemTime.UtcNow.LocalDateTime >= startTime.AddYears(2);

            if (duration.TotalSeconds < 60)
            {
                // Under 60 seconds, including a start in the future (a negative duration), the
                // result is the Now resource text.
                return MobileResources.Now;
            }

            if (duration.TotalHours < 1)
            {
                return duration.Humanize(1, maxUnit: Humanizer.TimeUnit.Minute);
            }

            if (duration.TotalDays < 1)
            {
                if (roundHours)
                {
                    var roundedTimeSpan =  duration.RoundToNearestMinutes(15);
                    // Example: a span that rounds to 2h45m gives 2 + 45/60 = 2.75 hours for the
                    // HoursElapsed format.
                    var numHours = roundedTimeSpan.Hours + (double)roundedTimeSpan.Minutes / (double)60;
                    return string.Format(MobileResources.HoursElapsed, numHours);
                }

                return duration.Humanize(1, maxUnit: Humanizer.TimeUnit.Hour);
            }

            if (duration.TotalDays < 7)
            {
                return duration.Humanize(1, maxUnit: Humanizer.TimeUnit.Day);
            }

            if (!startDateIsOlderThan1Month)
            {
                return duration.Humanize(1, maxUnit: Humanizer.TimeUnit.Week);
            }

            if (!startDateIsOlderThan1Year)
            {
                return duration.Humanize(1, maxUnit: Humanizer.TimeUnit.Month);
            }

            if (!startDateIsOlderThan2Years)
            {
                // Between one and two years, precision 2 reports two units, such as years plus
                // months, so the remainder after the first year is kept.
                return duration.Humanize(2, maxUnit: Humanizer.TimeUnit.Year);
            }

            return duration.Humanize(1, maxUnit: Humanizer.TimeUnit.Year);
        }
    }
}
