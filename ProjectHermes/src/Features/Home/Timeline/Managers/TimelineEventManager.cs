/*
 * Gathers a child's daily entries and an account's general entries, for a date range or a list of
 * dates, into one list of timeline items per calendar day. Both public loaders read the selected
 * child and active account ids from the preferences service at call time, start the two repository
 * queries together, wait for both, and hand the results to one shared builder. The builder keys
 * days by the date part of each logged time, turns every Active entry into a timeline item through
 * the factory, and returns days newest first with each day's items newest first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ProjectHermes.Common.Representations.DailyChildEvent;
using ProjectHermes.Common.Representations.DailyGeneralEvent;
using ProjectHermes.Common.Representations.Enums;
using ProjectHermes.Database;
using ProjectHermes.Features.Home.Timeline.Common;
using ProjectHermes.Features.Home.Timeline.Models;
using ProjectHermes.Services.Platform;

namespace ProjectHermes.Features.Home.Timeline.Managers
{
    public class TimelineEventManager : ITimelineEventManager
    {
        private readonly IDailyGeneralEventRepository _dailyGeneralEventRepository;
        private readonly IDailyChildEventRepository _dailyChildEventRepository;
        /// <summary>
        /// The ids are read from this service on every load rather than copied here, so a change of
        /// selected child or account applies to the next call.
        /// </summary>
        private readonly IPreferencesService _preferencesService;
        private readonly ITimelineEventFactory _timelineEventFactory;

        public TimelineEventManager(IDailyGeneralEventRepository dailyGeneralEventRepository, IDailyChildEventRepository dailyChildEventRepository, IPreferencesService preferencesService, ITimelineEventFactory timelineEventFactory)
        {
            _dailyGeneralEventRepository = dailyGeneralEventRepository;
            _dailyChildEventRepository = dailyChildEventRepository;
            _preferencesService = preferencesService;
            _timelineEventFactory = timelineEventFactory;
        }

        /// <summary>
        /// Returns an empty dictionary without querying either repository when the child id or the
        /// account id is null, empty or whitespace. Note the differing argument orders: the child
        /// repository takes the range first and the id last, the general repository takes the id
        /// first.
        /// </summary>
        public async Task<IDictionary<DateTime, IList<TimelineEvent>>> LoadDailySummaries(DateTime startDate, DateTime endDate)
        {
            if (string.IsNullOrWhiteSpace(_preferencesService.SelectedChildId) || string.IsNullOrWhiteSpace(_preferencesService.ActiveAccountId))
            {
                return new Dictionary<DateTime, IList<TimelineEvent>>();
            }

            var childEventsTasks = _dailyChildEventRepository.RetrieveDailyEvents(startDate, endDate, _preferencesService.SelectedChildId);
            var generalEventsTasks = _dailyGeneralEventRepository.RetrieveGeneralEvents(_preferencesService.ActiveAccountId, startDate, endDate);

            // Both queries are already running, so they overlap. Awaiting WhenAll first means the
            // Result reads below never block, and if either task faults the exception surfaces
            // here and no partial timeline is built.
            await Task.WhenAll(childEventsTasks, generalEventsTasks).ConfigureAwait(false);

            return CreateTimelineEvents(childEventsTasks.Result, generalEventsTasks.Result);
        }

        /// <summary>
        /// Unlike the range overload, this one makes no blank-id check, so the ids reach both
        /// repositories as they are.
        /// </summary>
        public async Task<IDictionary<DateTime, IList<TimelineEvent>>> LoadDailySummaries(IList<DateTime> eventDates)
        {
            var childEventsTasks = _dailyChildEventRepository.RetrieveDailyEvents(eventDates, _preferencesService.SelectedChildId);
            var generalEventsTasks = _dailyGeneralEventRepository.RetrieveGeneralEvents(_preferencesService.ActiveAccountId, eventDates);

            await Task.WhenAll(childEventsTasks, generalEventsTasks).ConfigureAwait(false);

            return CreateTimelineEvents(childEventsTasks.Result, generalEventsTasks.Result);
        }

        /// <summary>
        /// Merges both sources into one map, so a day with both child entries and pumps gets a
        /// single combined list. For example, a bottle at 09:30 and a pump at 18:00 on the same day
        /// land under one key.
        /// </summary>
        private Dictionary<DateTime, IList<TimelineEvent>> CreateTimelineEvents(IEnumerable<DailyChildEvent> childEvents, IEnumerable<DailyGeneralEvent> generalEvents)
        {
            // A SortedDictionary keeps day keys ascending, which the Reverse at the end depends on
            // to produce newest-day-first order.
            var dailySummaries = new SortedDictionary<DateTime, IList<TimelineEvent>>();

            foreach (var e in childEvents)
            {
                // Date drops the time of day but keeps the DateTime's Kind, so no time-zone
                // conversion happens here. Entries are grouped by whatever calendar day the stored
                // value carries.
                var currentDate = e.LoggedDate.Date;

                // A day key is added even when none of its entries pass the Active filter, so a
                // date with only deleted entries still appears, with an empty list.
                if (!dailySummaries.ContainsKey(currentDate))
                {
                    dailySummaries.Add(currentDate, new List<TimelineEvent>());
                }

                // Only entries in the Active state become timeline items. Every category below
                // uses the same filter, so any new category should too.
                e.Bottles
                    .Where(x => x.State == RepresentationState.Active)
                    .ToList()
                    .ForEach(x =>
                    {
                        // The day's list is guaranteed to exist by the key check above, so this
                        // indexer cannot throw for a missing key.
                        dailySummaries[currentDate].Add(_timelineEventFactory.Create(x));
                    });

                e.Diapers
                    .Where(x => x.State == RepresentationState.Active)
                    .ToList()
                    .ForEach(x =>
                    {
                        dailySummaries[currentDate].Add(_timelineEventFactory.Create(x));
                    });

                e.Feedings
                    .Where(x => x.State == RepresentationState.Active)
                    .ToList()
                    .ForEach(x =>
                    {
                        dailySummaries[currentDate].Add(_timelineEventFactory.Create(x));
                    });

                e.BreastFeedings
                    .Where(x => x.State == RepresentationState.Active)
                    .ToList()
                    .ForEach(x =>
                    {
                        dailySummaries[currentDate].Add(_timelineEventFactory.Create(x));
                    });

                e.Sleeps
                    .Where(x => x.State == RepresentationState.Active)
                    .ToList()
                    .ForEach(x =>
                    {
                        dailySummaries[currentDate].Add(_timelineEventFactory.Create(x));
                    });

                e.Heights
                    .Where(x => x.State == RepresentationState.Active)
                    .ToList()
                    .ForEach(x =>
                    {
                        dailySummaries[currentDate].Add(_timelineEventFactory.Create(x));
                    });

                e.Medicines
                    .Where(x => x.State == RepresentationState.Active)
                    .ToList()
                    .ForEach(x =>
                    {
                        dailySummaries[currentDate].Add(_timelineEventFactory.Create(x));
                    });

                e.Temperatures
                    .Where(x => x.State == RepresentationState.Active)
                    .ToList()
                    .ForEach(x =>
                    {
                        dailySummaries[currentDate].Add(_timelineEventFactory.Create(x));
                    });

                e.Weights
                    .Where(x => x.State == RepresentationState.Active)
                    .ToList()
                    .ForEach(x =>
                    {
                        dailySummaries[currentDate].Add(_timelineEventFactory.Create(x));
                    });

                e.HeadCircumferences
                    .Where(x => x.State == RepresentationState.Active)
                    .ToList()
                    .ForEach(x =>
                    {
                        dailySummaries[currentDate].Add(_timelineEventFactory.Create(x));
                    });

                e.Baths
                    .Where(x => x.State == RepresentationState.Active)
                    .ToList()
                    .ForEach(x =>
                    {
                        dailySummaries[currentDate].Add(_timelineEventFactory.Create(x));
                    });
            }

            // General events run after all child events, so any day they share appends pumps to
            // the end of that day's list before the final sort.
            foreach (var e in generalEvents)
            {
                var currentDate = e.LoggedDate.Date;

                // As in the child loop, a day whose pumps are all inactive still gets a key with
                // an empty list.
                if (!dailySummaries.ContainsKey(currentDate))
                {
                    dailySummaries.Add(currentDate, new List<TimelineEvent>());
                }

                e.Pumps
                    .Where(x => x.State == RepresentationState.Active)
                    .ToList()
                    .ForEach(x =>
                    {
                        dailySummaries[currentDate].Add(_timelineEventFactory.Create(x));
                    });
            }

            // Reverse turns the ascending keys into descending ones, and keys are unique, so
            // ToDictionary cannot hit a duplicate. Within a day, items sort by EventTime
            // descending. For example, a bottle at 08:00, a pump at 10:15 and a sleep at 12:30
            // come out as 12:30, 10:15, 08:00. OrderByDescending is stable, so equal times keep
            // insertion order: child categories in the order above, then pumps.
            return dailySummaries
                .Reverse()
                .ToDictionary(
                    x => x.Key,
                    y => (IList<TimelineEvent>)y.Value
                        .OrderByDescending(x => x.EventTime)
                        .ToList());
        }
    }
}
