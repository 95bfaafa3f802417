/*
 * Builds the StatsSummary values shown on a stats screen, each pairing an event type with a
 * display value and a resource label. Most child event kinds get a total count from the child
 * event repository, keyed by child id. Pumping is counted from the general event repository, keyed
 * by account id. Weight, height and head circumference instead load the child's measurements and
 * the account's active children at the same time, and summarise the child's percentile range.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using ProjectHermes.Common.Representations.DailyChildEvent.SubEvents;
using ProjectHermes.Database;
using ProjectHermes.Features.Stats.Percentiles.Models;
using ProjectHermes.Features.Stats.Percentiles.Services;
using ProjectHermes.Resources;
using MobileResources = ProjectHermes.Resources.MobileResources;

namespace ProjectHermes.Features.Stats.Models
{
    /// <summary>
    /// Holds no state beyond the four injected dependencies, so one instance can serve any number
    /// of children and accounts.
    /// </summary>
    public class StatsSummaryFactory : IStatsSummaryFactory
    {
        /// <summary>
        /// Queries events recorded against a single child, so the count methods below pass a child
        /// id.
        /// </summary>
        private readonly IDailyChildEventRepository _dailyChildEventRepository;
        /// <summary>
        /// Queries events recorded against an account rather than a child, so only the pump summary
        /// uses it.
        /// </summary>
        private readonly IDailyGeneralEventRepository _dailyGeneralEventRepository;
        /// <summary>
        /// Loads growth measurements and turns them into the percentile range text used by the
        /// three growth summaries.
        /// </summary>
        private readonly IPercentileService _percentileService;
        /// <summary>
        /// Supplies the child record that the percentile calculation needs alongside the
        /// measurements.
        /// </summary>
        private readonly IChildRepository _childRepository;

        public StatsSummaryFactory(IDailyChildEventRepository dailyChildEventRepository,
            IDailyGeneralEventRepository dailyGeneralEventRepository, IPercentileService percentileService,
            IChildRepository childRepository)
        {
            _dailyChildEventRepository = dailyChildEventRepository;
            _dailyGeneralEventRepository = dailyGeneralEventRepository;
            _percentileService = percentileService;
            _childRepository = childRepository;
        }

        /// <summary>
        /// Every count summary follows this shape: count one sub-event type for the child, then
        /// show the number with the StatsTotal label. For example, a count of 12 becomes the value
        /// "12".
        /// </summary>
        public async Task<StatsSummary> CreateForDiaperEvent(string childId)
        {
            // ConfigureAwait(false) lets the rest of the method run off the caller's
            // synchronization context, so nothing after the await may touch UI objects.
            var count = await _dailyChildEventRepository.CountSubEvent<DiaperEvent>(childId)
                .ConfigureAwait(false);

            return new StatsSummary(typeof(DiaperEvent), count.ToString(), MobileResources.StatsTotal);
        }

        public async Task<StatsSummary> CreateForBottleEvent(string childId)
        {
            var count = await _dailyChildEventRepository.CountSubEvent<BottleEvent>(childId)
                .ConfigureAwait(false);

            return new StatsSummary(typeof(BottleEvent), count.ToString(), MobileResources.StatsTotal);
        }

        public async Task<StatsSummary> CreateForBreastFeedEvent(string childId)
        {
            var count = await _dailyChildEventRepository.CountSubEvent<BreastFeedEvent>(childId)
                .ConfigureAwait(false);

            return new StatsSummary(typeof(BreastFeedEvent), count.ToString(), MobileResources.StatsTotal);
        }

        public async Task<StatsSummary> CreateForSleepEvent(string childId)
        {
            var count = await _dailyChildEventRepository.CountSubEvent<SleepEvent>(childId)
                .ConfigureAwait(false);

            return new StatsSummary(typeof(SleepEvent), count.ToString(), MobileResources.StatsTotal);
        }

        public async Task<StatsSummary> CreateForFeedingEvent(string childId)
        {
            var count = await _dailyChildEventRepository.CountSubEvent<FeedingEvent>(childId)
                .ConfigureAwait(false);

            return new StatsSummary(typeof(FeedingEvent), count.ToString(), MobileResources.StatsTotal);
        }

        public async Task<StatsSummary> CreateForMedicineEvent(string childId)
        {
            var count = await _dailyChildEventRepository.CountSubEvent<MedicineEvent>(childId)
                .ConfigureAwait(false);

            return new StatsSummary(typeof(MedicineEvent), count.ToString(), MobileResources.StatsTotal);
        }

        public async Task<StatsSummary> CreateForTemperatureEvent(string childId)
        {
            var count = await _dailyChildEventRepository.CountSubEvent<TemperatureEvent>(childId)
                .ConfigureAwait(false);

            return new StatsSummary(typeof(TemperatureEvent), count.ToString(), MobileResources.StatsTotal);
        }

        public async Task<StatsSummary> CreateForBathEvent(string childId)
        {
            var count = await _dailyChildEventRepository.CountSubEvent<BathEvent>(childId)
                .ConfigureAwait(false);

            return new StatsSummary(typeof(BathEvent), count.ToString(), MobileResources.StatsTotal);
        }

        /// <summary>
        /// The parameter is an account id, not a child id, because pump events are stored as
        /// general account events.
        /// </summary>
        public async Task<StatsSummary> CreateForPumpEvent(string accountId)
        {
            // Fully qualified because PumpEvent lives in the DailyGeneralEvent sub-event
            // namespace, which this file does not import. The imported namespace holds only the
            // child sub-events.
            var count = await _dailyGeneralEventRepository.CountSubEvent<ProjectHermes.Common.Representations.DailyGeneralEvent.SubEvents.PumpEvent>(accountId)
                .ConfigureAwait(false);

            return new StatsSummary(typeof(ProjectHermes.Common.Representations.DailyGeneralEvent.SubEvents.PumpEvent), count.ToString(), MobileResources.StatsTotal);
        }

        /// <summary>
        /// Weight, height and head circumference share this method body, and only the
        /// PercentileCategory and the event type differ. A change to one should be made to all
        /// three.
        /// </summary>
        public async Task<StatsSummary> CreateForWeightEvent(string childId, string accountId)
        {
            // Both tasks start before either is awaited, so the children lookup and the
            // measurement load run concurrently.
            var childrenTask = _childRepository.RetrieveActiveChildrenForAccount(accountId);
            var childData = _percentileService.LoadChildData(PercentileCategory.Weight, childId);
            
            // If either task faults, awaiting WhenAll rethrows and no summary is built. Once it
            // completes, reading Result below cannot block.
            await Task.WhenAll(childrenTask, childData).ConfigureAwait(false);

            // Only the account's active children are searched. A child id that is missing or
            // inactive leaves child null, and that null is passed straight to
            // DeterminePercentileRange.
            var child = childrenTask.Result.FirstOrDefault(x => x.ChildId == childId);
            
            // ToList turns the loaded measurements into a list before they are handed to the
            // service.
            string percentileRange = _percentileService.DeterminePercentileRange(child, PercentileCategory.Weight, 
                childData.Result.ToList());

            // The Percentile label replaces StatsTotal, because the value is a range description
            // rather than a count.
            return new StatsSummary(typeof(WeightEvent), percentileRange,
                MobileResources.Percentile);
        }

        /// <summary>
        /// Same flow as the weight summary, using the Height category and HeightEvent.
        /// </summary>
        public async Task<StatsSummary> CreateForHeightEvent(string childId, string accountId)
        {
            var childrenTask = _childRepository.RetrieveActiveChildrenForAccount(accountId);
            var childData = _percentileService.LoadChildData(PercentileCategory.Height, childId);
            
            await Task.WhenAll(childrenTask, childData).ConfigureAwait(false);

            var child = childrenTask.Result.FirstOrDefault(x => x.ChildId == childId);
            
            string percentileRange = _percentileService.DeterminePercentileRange(child, PercentileCategory.Height, 
                childData.Result.ToList());

            return new StatsSummary(typeof(HeightEvent), percentileRange,
                MobileResources.Percentile);
        }

        /// <summary>
        /// Same flow as the weight summary, using the HeadCircumference category and
        /// HeadCircumferenceEvent.
        /// </summary>
        public async Task<StatsSummary> CreateForHeadCircumferenceEvent(string childId, string accountId)
        {
            var childrenTask = _childRepository.RetrieveActiveChildrenForAccount(accountId);
            var childData = _percentileService.LoadChildData(PercentileCategory.HeadCircumference, childId);
            
            await Task.WhenAll(childrenTask, childData).ConfigureAwait(false);

            var child = childrenTask.Result.FirstOrDefault(x => x.ChildId == childId);
            
            string percentileRange = _percentileService.DeterminePercentileRange(child, PercentileCategory.HeadCircumference, 
                childData.Result.ToList());

            return new StatsSummary(typeof(HeadCircumferenceEvent), percentileRange,
                MobileResources.Percentile);
        }
    }
}
