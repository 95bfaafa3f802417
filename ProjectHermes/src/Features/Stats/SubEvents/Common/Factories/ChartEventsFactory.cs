/*
 * Turns lists of logged events into chart points, one per local calendar day over a date range.
 * Each Create overload optionally filters its event type, groups events by the local date of
 * LoggedDate, and reduces each group either to a count or to a value from the caller's amount
 * function. The temperature overload instead keeps every reading as its own point, converted to
 * the user's preferred unit. Every overload then hands its points to FillInEmptyDays, which pads
 * days that have no data and sorts by date, so charts receive a continuous series.
 */
using ProjectHermes.Features.Stats.SubEvents.Common.Models;
using ProjectHermes.Services.Platform;
using System;
using System.Collections.Generic;
using System.Linq;
using ProjectHermes.Infrastructure.ExtensionMethods;
using ProjectHermes.Common.Representations;
using ProjectHermes.Common.Representations.DailyChildEvent.SubEvents;
using ProjectHermes.Common.Representations.DailyGeneralEvent.SubEvents;
using ProjectHermes.Common.Representations.Enums;

namespace ProjectHermes.Features.Stats.SubEvents.Common.Factories
{
    public class ChartEventsFactory : IChartEventsFactory
    {
        /// <summary>
        /// Read only by the temperature overload, which needs the user's temperature unit.
        /// </summary>
        private readonly IPreferencesService _preferencesService;

        public ChartEventsFactory(IPreferencesService preferencesService)
        {
            _preferencesService = preferencesService;
        }

        /// <summary>
        /// Counts the events that pass the filter on each local day. The filter is applied without
        /// a null check here, unlike the other overloads, so callers must pass one.
        /// </summary>
        public IList<ChartEvent> Create(IList<DiaperEvent> diaperEvents, Func<DiaperEvent, bool> filter, DateTime startDate, DateTime endDate)
        {
            var filteredEvents = diaperEvents
                        .Where(filter)
                        .GroupBy(x => x.LoggedDate.LocalDateTime.Date)
                        .Select(group => new
                        {
                            date = group.Key,
                            count = group.Count()
                        })
                        .Select(currentFilteredEvent =>
                            new ChartEvent(currentFilteredEvent.date, currentFilteredEvent.count)
                        )
                        .ToList();

            // ToList produced a fresh List above, so FillInEmptyDays can append to it without
            // touching the caller's list.
            return FillInEmptyDays(filteredEvents, startDate, endDate);
        }

        /// <summary>
        /// Reduces each day's bottle events through amountFunc, which receives the whole group
        /// keyed by its local date; a null filter keeps every event.
        /// </summary>
        public IList<ChartEvent> Create(IList<BottleEvent> bottleEvents, Func<BottleEvent, bool>? filter, Func<IGrouping<DateTime, BottleEvent>, double> amountFunc, DateTime startDate, DateTime endDate)
        {
            IList<BottleEvent> filteredBottleEvents = bottleEvents;
            if (filter is not null)
            {
                // Materialized once so grouping runs over a fixed list; without a filter the
                // caller's list is grouped directly but never modified, because the points go into
                // a new list.
                filteredBottleEvents = bottleEvents.Where(filter).ToList();
            }

            var filteredEvents = filteredBottleEvents
                        .GroupBy(x => x.LoggedDate.LocalDateTime.Date)
                        .Select(group => new
                        {
                            date = group.Key,
                            amount = amountFunc.Invoke(group)
                        })
                        .Select(currentFilteredEvent =>
                            new ChartEvent(currentFilteredEvent.date, currentFilteredEvent.amount)
                        )
                        .ToList();

            return FillInEmptyDays(filteredEvents, startDate, endDate);
        }

        /// <summary>
        /// Same pipeline as the bottle overload, applied to breast-feed events.
        /// </summary>
        public IList<ChartEvent> Create(IList<BreastFeedEvent> breastFeedEvents, Func<BreastFeedEvent, bool>? filter, Func<IGrouping<DateTime, BreastFeedEvent>, double> amountFunc, DateTime startDate, DateTime endDate)
        {
            IList<BreastFeedEvent> filteredBreastFeedEvents = breastFeedEvents;
            if (filter is not null)
            {
                filteredBreastFeedEvents = breastFeedEvents.Where(filter).ToList();
            }

            var filteredEvents = filteredBreastFeedEvents
                        .GroupBy(x => x.LoggedDate.LocalDateTime.Date)
                        .Select(group => new
                        {
                            date = group.Key,
                            amount = amountFunc.Invoke(group)
                        })
                        .Select(currentFilteredEvent =>
                            new ChartEvent(currentFilteredEvent.date, currentFilteredEvent.amount)
                        )
                        .ToList();

            return FillInEmptyDays(filteredEvents, startDate, endDate);
        }

        /// <summary>
        /// Same pipeline as the bottle overload, applied to sleep events.
        /// </summary>
        public IList<ChartEvent> Create(IList<SleepEvent> sleepEvents, Func<SleepEvent, bool>? filter, Func<IGrouping<DateTime, SleepEvent>, double> amountFunc, DateTime startDate, DateTime endDate)
        {
            IList<SleepEvent> filteredSleepEvents = sleepEvents;
            if (filter is not null)
            {
                filteredSleepEvents = sleepEvents.Where(filter).ToList();
            }

            var filteredEvents = filteredSleepEvents
                        .GroupBy(x => x.LoggedDate.LocalDateTime.Date)
                        .Select(group => new
                        {
                            date = group.Key,
                            amount = amountFunc.Invoke(group)
                        })
                        .Select(currentFilteredEvent =>
                            new ChartEvent(currentFilteredEvent.date, currentFilteredEvent.amount)
                        )
                        .ToList();

            return FillInEmptyDays(filteredEvents, startDate, endDate);
        }

        /// <summary>
        /// Counts feeding events per local day instead of using an amount function; a null filter
        /// keeps every event.
        /// </summary>
        public IList<ChartEvent> Create(IList<FeedingEvent> feedingEvents, Func<FeedingEvent, bool>? filter, DateTime startDate, DateTime endDate)
        {
            IList<FeedingEvent> filteredFeedingEvents = feedingEvents;
            if (filter is not null)
            {
                filteredFeedingEvents = feedingEvents.Where(filter).ToList();
            }

            var chartEvents = filteredFeedingEvents
                            .GroupBy(x => x.LoggedDate.LocalDateTime.Date)
                            .Select(group => new
                            {
                                date = group.Key,
                                count = group.Count()
                            })
                            .Select(currentGroupedEvent =>
                                new ChartEvent(currentGroupedEvent.date, currentGroupedEvent.count)
                            )
                            .ToList();

            return FillInEmptyDays(chartEvents, startDate, endDate);
        }

        /// <summary>
        /// Counts medicine events per local day; a null filter keeps every event.
        /// </summary>
        public IList<ChartEvent> Create(IList<MedicineEvent> medicineEvents, Func<MedicineEvent, bool>? filter, DateTime startDate, DateTime endDate)
        {
            IList<MedicineEvent> filteredMedicineEvents = medicineEvents;
            if (filter is not null)
            {
                filteredMedicineEvents = medicineEvents.Where(filter).ToList();
            }

            var chartEvents = filteredMedicineEvents
                            .GroupBy(x => x.LoggedDate.LocalDateTime.Date)
                            .Select(group => new
                            {
                                date = group.Key,
                                count = group.Count()
                            })
                            .Select(currentGroupedEvent =>
                                new ChartEvent(currentGroupedEvent.date, currentGroupedEvent.count)
                            )
                            .ToList();

            return FillInEmptyDays(chartEvents, startDate, endDate);
        }

        /// <summary>
        /// Counts bath events per local day; a null filter keeps every event.
        /// </summary>
        public IList<ChartEvent> Create(IList<BathEvent> bathEvents, Func<BathEvent, bool>? filter, DateTime startDate, DateTime endDate)
        {
            IList<BathEvent> filteredEvents = bathEvents;
            if (filter is not null)
            {
                filteredEvents = bathEvents.Where(filter).ToList();
            }

            var chartEvents = filteredEvents
                            .GroupBy(x => x.LoggedDate.LocalDateTime.Date)
                            .Select(group => new
                            {
                                date = group.Key,
                                count = group.Count()
                            })
                            .Select(currentGroupedEvent =>
                                new ChartEvent(currentGroupedEvent.date, currentGroupedEvent.count)
                            )
                            .ToList();

            return FillInEmptyDays(chartEvents, startDate, endDate);
        }

        /// <summary>
        /// Plots each temperature reading as its own point at its full local time, with no grouping
        /// or filtering, converted to the unit chosen in preferences.
        /// </summary>
        public IList<ChartEvent> Create(IList<TemperatureEvent> temperatureEvents, DateTime startDate, DateTime endDate)
        {
            var chartEvents = temperatureEvents
                            .Select(currentFilteredEvent =>
                            {
                                return new ChartEvent(currentFilteredEvent.LoggedDate.LocalDateTime, currentFilteredEvent.Temperature.ToPreferredTemperature(_preferencesService.UnitOfMeasureTemperature));
                            })
                            .ToList();

            // Days with no reading are padded with 95 for Fahrenheit, 35 for Celsius and 0 for any
            // other unit, rather than the 0 the other overloads use.
            var fillInAmount = _preferencesService.UnitOfMeasureTemperature switch
            {
                UnitOfMeasureTemperature.Fahrenheit => 95,
                UnitOfMeasureTemperature.Celsius => 35,
                _ => 0
            };

            // FillInEmptyDays compares only calendar dates, so a day with several readings keeps
            // all of them and gets no filler point.
            return FillInEmptyDays(chartEvents, startDate, endDate, fillInAmount);
        }

        /// <summary>
        /// Same pipeline as the bottle overload, applied to pump events.
        /// </summary>
        public IList<ChartEvent> Create(IList<PumpEvent> pumpEvents, Func<PumpEvent, bool>? filter, Func<IGrouping<DateTime, PumpEvent>, double> amountFunc, DateTime startDate, DateTime endDate)
        {
            IList<PumpEvent> filteredPumpEvents = pumpEvents;
            if (filter is not null)
            {
                filteredPumpEvents = pumpEvents.Where(filter).ToList();
            }

            var filteredEvents = filteredPumpEvents
                        .GroupBy(x => x.LoggedDate.LocalDateTime.Date)
                        .Select(group => new
                        {
                            date = group.Key,
                            amount = amountFunc.Invoke(group)
                        })
                        .Select(currentFilteredEvent =>
                            new ChartEvent(currentFilteredEvent.date, currentFilteredEvent.amount)
                        )
                        .ToList();

            return FillInEmptyDays(filteredEvents, startDate, endDate);
        }

        /// <summary>
        /// Appends a point with the given amount for every day from startDate through endDate that
        /// has no point yet, then returns a new list ordered by date. The passed list is changed in
        /// place before sorting. For example, points on day 1 and day 3 with a range from day 1 to
        /// day 4 at midnight give day 1, day 2 (filler), day 3 and day 4 (filler). If startDate is
        /// after endDate, nothing is added.
        /// </summary>
        private static IList<ChartEvent> FillInEmptyDays(IList<ChartEvent> chartEvents, DateTime startDate, DateTime endDate, double amount = 0)
        {
            DateTime currentDate = startDate;
            // The comparison includes the time of day. With startDate at 10:00 and endDate at
            // 09:00 of the last day, that last day is never visited.
            while (currentDate <= endDate)
            {
                // Any scans all points for each day, so the cost grows with days times points.
                if (!chartEvents.Any(x => x.Date.Date == currentDate.Date))
                {
                    // Filler points carry startDate's time of day, since currentDate only ever
                    // moves by whole days.
                    chartEvents.Add(new ChartEvent(currentDate, amount));
                }
                currentDate = currentDate.AddDays(1);
            }

            // OrderBy is stable, so readings sharing a timestamp keep their input order.
            return chartEvents.OrderBy(x => x.Date).ToList();
        }
    }
}
