using ProjectHermes.Features.Home.Timeline.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ProjectHermes.Features.Home.Timeline.Managers
{
    /// <summary>
    /// Results are keyed by date, with the events for that date under each key.
    /// </summary>
    public interface ITimelineEventManager
    {
        /// <summary>
        /// Loads the daily summaries between two dates (inclusive).
        /// </summary>
        /// <param name="startDate">The start date to retrieve daily events from.</param>
        /// <param name="endDate">The end date to retrieve events from.</param>
        /// <returns>The dictionary of date keys and a list of events.</returns>
        Task<IDictionary<DateTime, IList<TimelineEvent>>> LoadDailySummaries(DateTime startDate, DateTime endDate);

        /// <summary>
        /// Loads the daily summaries for the provided dates.
        /// </summary>
        /// <param name="eventDates">The list of dates to retrieve events for.</param>
        /// <returns>The dictionary of date keys and a list of events.</returns>
        Task<IDictionary<DateTime, IList<TimelineEvent>>> LoadDailySummaries(IList<DateTime> eventDates);
    }
}
