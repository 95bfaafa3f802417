using System.Threading.Tasks;
using System.Collections.Generic;

namespace ProjectHermes.Features.Home.Summary.Models
{
    /// <summary>
    /// Builds the home screen summaries.
    /// </summary>
    public interface IEventSummaryFactory
    {
        /// <summary>
        /// Creates the DailySummary for the provided child.
        /// </summary>
        /// <param name="childId">The unique child id.</param>
        /// <returns>The population daily summary.</returns>
        Task<DailySummary> CreateDailySummary(string childId);
        
        /// <summary>
        /// Creates the ChildSummary for the provided child.
        /// </summary>
        /// <param name="childId">The unique child id.</param>
        /// <returns>The population child summary.</returns>
        Task<ChildSummary> CreateChildSummary(string childId);
        
        /// <summary>
        /// Creates a list of population in progress summaries.
        /// </summary>
        /// <param name="childId">The unique child id.</param>
        /// <returns>The population list of in progress summaries.</returns>
        Task<IList<InProgressEventSummary>> CreateInProgressSummary(string childId);

        /// <summary>
        /// Creates the event summary for a diaper event.
        /// </summary>
        Task<EventSummary> CreateForDiaperEvent(string childId);
        /// <summary>
        /// Pump summaries take an account id because pumping is a general event.
        /// </summary>
        Task<EventSummary> CreateForBottleEvent(string childId);
        Task<EventSummary> CreateForFeedingEvent(string childId);
        Task<EventSummary> CreateForMedicineEvent(string childId);
        Task<EventSummary> CreateForTemperatureEvent(string childId);
        /// <summary>
        /// Pumping is stored against the account rather than a child, so this is the only factory
        /// method taking an account id.
        /// </summary>
        Task<EventSummary> CreateForPumpEvent(string accountId);
        Task<EventSummary> CreateForBreastFeedEvent(string childId);
        Task<EventSummary> CreateForSleepingEvent(string childId);
        Task<EventSummary> CreateForHeadCircumferenceEvent(string childId);
        Task<EventSummary> CreateForBathEvent(string childId);
    }
}
