using ProjectHermes.Common.Representations.Child;
using ProjectHermes.Features.Home.Timeline.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ProjectHermes.Features.Home.Timeline.Managers
{
    /// <summary>
    /// Filtering is by sub event type, with paging by amount and skip or by explicit dates.
    /// </summary>
    public interface IFilteredTimelineEventManager
    {
        /// <summary>
        /// Loads the filtered daily summaries for a child.
        /// The list will be filtered based on the type.
        /// </summary>
        /// <typeparam name="T">The type used to filter the list.</typeparam>
        /// <param name="amount">The amount of items to retrieve.</param>
        /// <param name="skip">The amount of items to skip.</param>
        /// <returns>The dictionary of date keys and a list of events.</returns>
        Task<IDictionary<DateTime, IList<TimelineEvent>>> LoadFilteredDailySummaries<T>(int amount, int skip);

        /// <summary>
        /// Loads the filtered daily summaries for a child.
        /// The list will be filtered by the type and the provided event dates.
        /// </summary>
        /// <typeparam name="T">The type used to filter the list.</typeparam>
        /// <param name="eventDates">The list of dates to filter on.</param>
        /// <returns>The dictionary of date keys and a list of events.</returns>
        Task<IDictionary<DateTime, IList<TimelineEvent>>> LoadFilteredDailySummaries<T>(IList<DateTime> eventDates);
    }
}
