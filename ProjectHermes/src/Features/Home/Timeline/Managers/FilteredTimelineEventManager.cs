/*
 * Loads one kind of logged sub-event for either the selected child or the active account and turns
 * it into timeline events grouped by local calendar day. Each public method resolves the parent
 * type of T, picks the matching repository and preferences id, and then passes the loaded list to
 * a CreateTimelineEvents overload. That overload uses DetermineEventDate to find each event's day
 * and CreateTimelineEvent to convert it through the factory. Both switches cover the same twelve
 * sub-event types and throw for anything else. Results are SortedDictionary instances, so days
 * come back in ascending order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ProjectHermes.Common.Helpers;
using ProjectHermes.Common.Representations.DailyChildEvent;
using ProjectHermes.Common.Representations.DailyChildEvent.SubEvents;
using ProjectHermes.Common.Representations.DailyGeneralEvent;
using ProjectHermes.Common.Representations.DailyGeneralEvent.SubEvents;
using ProjectHermes.Database;
using ProjectHermes.Features.Home.Timeline.Common;
using ProjectHermes.Features.Home.Timeline.Models;
using ProjectHermes.Services.Platform;

namespace ProjectHermes.Features.Home.Timeline.Managers
{
    public class FilteredTimelineEventManager : IFilteredTimelineEventManager
    {
        private readonly IDailyGeneralEventRepository _dailyGeneralEventRepository;
        private readonly IDailyChildEventRepository _dailyChildEventRepository;
        private readonly IPreferencesService _preferencesService;
        private readonly ITimelineEventFactory _timelineEventFactory;

        public FilteredTimelineEventManager(IDailyGeneralEventRepository dailyGeneralEventRepository, IDailyChildEventRepository dailyChildEventRepository, IPreferencesService preferencesService, ITimelineEventFactory timelineEventFactory)
        {
            _dailyGeneralEventRepository = dailyGeneralEventRepository;
            _dailyChildEventRepository = dailyChildEventRepository;
            _preferencesService = preferencesService;
            _timelineEventFactory = timelineEventFactory;
        }

        /// <summary>
        /// Paged form: amount and skip go straight to the repository, so paging and ordering are
        /// decided there. If T belongs to neither parent type, no query runs and an empty
        /// dictionary is returned.
        /// </summary>
        public async Task<IDictionary<DateTime, IList<TimelineEvent>>> LoadFilteredDailySummaries<T>(int amount, int skip)
        {
            var type = ParentTypeHelper.DetermineParentType<T>();
            List<T> events;

            // Child sub-events are looked up by SelectedChildId, while general sub-events are
            // looked up by ActiveAccountId.
            if (type == typeof(DailyChildEvent))
            {
                events = await _dailyChildEventRepository.RetrieveFilteredSubEvents<T>(_preferencesService.SelectedChildId, amount, skip).ConfigureAwait(false);
            }
            else if (type == typeof(DailyGeneralEvent))
            {
                events = await _dailyGeneralEventRepository.RetrieveFilteredSubEvents<T>(_preferencesService.ActiveAccountId, amount, skip).ConfigureAwait(false);
            }
            else
            {
                events = new List<T>();
            }
            
            return CreateTimelineEvents(events);
        }

        /// <summary>
        /// Date-based form: only the listed dates are queried, and the result has a key for every
        /// entry in eventDates, even when a day has no events.
        /// </summary>
        public async Task<IDictionary<DateTime, IList<TimelineEvent>>> LoadFilteredDailySummaries<T>(IList<DateTime> eventDates)
        {
            var type = ParentTypeHelper.DetermineParentType<T>();
            List<T> events;

            if (type == typeof(DailyChildEvent))
            {
                events = await _dailyChildEventRepository.RetrieveFilteredSubEvents<T>(_preferencesService.SelectedChildId, eventDates).ConfigureAwait(false);
            }
            else if (type == typeof(DailyGeneralEvent))
            {
                events = await _dailyGeneralEventRepository.RetrieveFilteredSubEvents<T>(_preferencesService.ActiveAccountId, eventDates).ConfigureAwait(false);
            }
            else
            {
                events = new List<T>();
            }

            return CreateTimelineEvents(events, eventDates);
        }

        /// <summary>
        /// Creates keys only for days that actually have events. For example, events at 09:00 and
        /// 21:00 local on the same day share one key at that day's midnight. Within a day, events
        /// keep the order the repository returned them in.
        /// </summary>
        private IDictionary<DateTime, IList<TimelineEvent>> CreateTimelineEvents<T>(IEnumerable<T> events)
        {
            var dict = new SortedDictionary<DateTime, IList<TimelineEvent>>();
            
            foreach (var subEvent in events)
            {
                var eventDate = DetermineEventDate(subEvent);
                
                if(!dict.ContainsKey(eventDate))
                    dict.Add(eventDate, new List<TimelineEvent>());
                
                 dict[eventDate].Add(CreateTimelineEvent(subEvent));
            }
            
            return dict;
        }

        /// <summary>
        /// Each date is matched with ==, so a date that carries a time of day never equals the
        /// midnight values from DetermineEventDate and gets an empty list. If a date appears twice
        /// in dates, its matches are appended again, so those events show up twice. Every date
        /// scans the whole event list.
        /// </summary>
        private IDictionary<DateTime, IList<TimelineEvent>> CreateTimelineEvents<T>(IList<T> events, IEnumerable<DateTime> dates)
        {
            var dict = new SortedDictionary<DateTime, IList<TimelineEvent>>();
            foreach (var currentDate in dates)
            {
                var list = events.Where(x => DetermineEventDate(x) == currentDate).Select(CreateTimelineEvent).ToList();
                
                if(!dict.ContainsKey(currentDate))
                    dict.Add(currentDate, list);
                else
                {
                    foreach (var timeLineEvent in list)
                    {
                        dict[currentDate].Add(timeLineEvent);
                    }
                }
            }

            return dict;
        }


        /// <summary>
        /// Any sub-event type not listed here throws. A new sub-event type needs a case both here
        /// and in DetermineEventDate, or loading it will fail.
        /// </summary>
        private TimelineEvent CreateTimelineEvent<T>(T currentEvent)
        {
            return currentEvent switch
            {
                DiaperEvent e => _timelineEventFactory.Create(e),
                BottleEvent e => _timelineEventFactory.Create(e),
                FeedingEvent e => _timelineEventFactory.Create(e),
                BreastFeedEvent e => _timelineEventFactory.Create(e),
                SleepEvent e => _timelineEventFactory.Create(e),
                HeightEvent e => _timelineEventFactory.Create(e),
                MedicineEvent e => _timelineEventFactory.Create(e),
                WeightEvent e => _timelineEventFactory.Create(e),
                TemperatureEvent e => _timelineEventFactory.Create(e),
                HeadCircumferenceEvent e => _timelineEventFactory.Create(e),
                BathEvent e => _timelineEventFactory.Create(e),
                
                PumpEvent e => _timelineEventFactory.Create(e),
                _ => throw new Exception($"Unable to create Timeline Event for type {currentEvent?.GetType()}")
            };
        }
        
        /// <summary>
        /// LocalDateTime converts LoggedDate to the device's time zone before truncating to
        /// midnight. For example, 23:30 at offset +00:00 on a device at +02:00 becomes 01:30 the
        /// next day, so the event is grouped under the following day.
        /// </summary>
        private static DateTime DetermineEventDate<T>(T currentEvent)
        {
            return currentEvent switch
            {
                DiaperEvent e => e.LoggedDate.LocalDateTime.Date,
                BottleEvent e => e.LoggedDate.LocalDateTime.Date,
                FeedingEvent e => e.LoggedDate.LocalDateTime.Date,
                BreastFeedEvent e => e.LoggedDate.LocalDateTime.Date,
                SleepEvent e => e.LoggedDate.LocalDateTime.Date,
                HeightEvent e => e.LoggedDate.LocalDateTime.Date,
                MedicineEvent e => e.LoggedDate.LocalDateTime.Date,
                WeightEvent e => e.LoggedDate.LocalDateTime.Date,
                TemperatureEvent e => e.LoggedDate.LocalDateTime.Date,
                HeadCircumferenceEvent e => e.LoggedDate.LocalDateTime.Date,
                BathEvent e => e.LoggedDate.LocalDateTime.Date,
                
                PumpEvent e => e.LoggedDate.LocalDateTime.Date,
                _ => throw new Exception($"Unable to determine Event Date for type {currentEvent?.GetType()}")
            };
        }
    }
}
