/*
 * Produces a StatsSummary for each kind of logged event, with one method per event type.
 */
using System.Threading.Tasks;

namespace ProjectHermes.Features.Stats.Models
{
    public interface IStatsSummaryFactory
    {
        Task<StatsSummary> CreateForDiaperEvent(string childId);
        Task<StatsSummary> CreateForBottleEvent(string childId);
        Task<StatsSummary> CreateForBreastFeedEvent(string childId);
        Task<StatsSummary> CreateForSleepEvent(string childId);
        Task<StatsSummary> CreateForFeedingEvent(string childId);
        Task<StatsSummary> CreateForMedicineEvent(string childId);
        Task<StatsSummary> CreateForTemperatureEvent(string childId);
        Task<StatsSummary> CreateForBathEvent(string childId);
        /// <summary>
        /// Pump statistics are keyed by the account id rather than a child id.
        /// </summary>
        Task<StatsSummary> CreateForPumpEvent(string accountId);
        /// <summary>
        /// The weight, height and head-circumference methods take both a child id and an account
        /// id.
        /// </summary>
        Task<StatsSummary> CreateForWeightEvent(string childId, string accountId);
        Task<StatsSummary> CreateForHeightEvent(string childId, string accountId);
        Task<StatsSummary> CreateForHeadCircumferenceEvent(string childId, string accountId);
    }
}
