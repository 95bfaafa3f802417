/*
 * Declares one Create overload per sub-event type, each turning a list of events plus a start and
 * end date into a list of ChartEvent points. Callers pass a predicate that picks which events
 * count. The bottle, sleep, breast-feed and pump overloads also take amountFunc, which reduces
 * each group of events sharing a DateTime key to one double. That lets the caller decide whether a
 * group plots as a sum, a count or some other total.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ProjectHermes.Common.Representations.DailyChildEvent.SubEvents;
using ProjectHermes.Common.Representations.DailyGeneralEvent.SubEvents;
using ProjectHermes.Features.Stats.SubEvents.Common.Models;

namespace ProjectHermes.Features.Stats.SubEvents.Common.Factories
{
    public interface IChartEventsFactory
    {
        IList<ChartEvent> Create(IList<DiaperEvent> diaperEvents, Func<DiaperEvent, bool> filter, DateTime startDate, DateTime endDate);

        IList<ChartEvent> Create(IList<BottleEvent> bottleEvents, Func<BottleEvent, bool> filter, Func<IGrouping<DateTime, BottleEvent>, double> amountFunc, DateTime startDate, DateTime endDate);

        IList<ChartEvent> Create(IList<SleepEvent> sleepEvents, Func<SleepEvent, bool> filter, Func<IGrouping<DateTime, SleepEvent>, double> amountFunc, DateTime startDate, DateTime endDate);

        IList<ChartEvent> Create(IList<BreastFeedEvent> breastFeedEvents, Func<BreastFeedEvent, bool> filter, Func<IGrouping<DateTime, BreastFeedEvent>, double> amountFunc, DateTime startDate, DateTime endDate);
        
        IList<ChartEvent> Create(IList<FeedingEvent> feedingEvents, Func<FeedingEvent, bool> filter, DateTime startDate, DateTime endDate);

        IList<ChartEvent> Create(IList<MedicineEvent> medicineEvents, Func<MedicineEvent, bool> filter, DateTime startDate, DateTime endDate);

        /// <summary>
        /// Temperature is the only overload with neither a filter nor an amountFunc.
        /// </summary>
        IList<ChartEvent> Create(IList<TemperatureEvent> temperatureEvents, DateTime startDate, DateTime endDate);

        IList<ChartEvent> Create(IList<BathEvent> bathEvents, Func<BathEvent, bool> filter, DateTime startDate, DateTime endDate);

        IList<ChartEvent> Create(IList<PumpEvent> pumpEvents, Func<PumpEvent, bool> filter, Func<IGrouping<DateTime, PumpEvent>, double> amountFunc, DateTime startDate, DateTime endDate);
    }
}
