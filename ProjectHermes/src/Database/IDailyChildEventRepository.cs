using ProjectHermes.Common.Representations.DailyChildEvent;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using VelriVik.Database.LiteDB;

namespace ProjectHermes.Database
{
    /// <summary>
    /// Child events are grouped into one DailyChildEvent per child per date, and sub events such as
    /// feeds or sleeps sit inside it.
    /// </summary>
    public interface IDailyChildEventRepository : IRepository<DailyChildEvent>
    {
        /// <summary>
        /// Deletes all DailyChildEvents and the SubEvents associated with the child's id.
        /// </summary>
        /// <param name="childId">The unique id for the child.</param>
        /// <param name="userName">The username of the user performing the delete.</param>
        /// <returns>An empty task.</returns>
        Task DeleteEventsForChild(string childId, string userName);

        /// <summary>
        /// Retrieves the DailyChildEvents for the specified child and event date.
        /// </summary>
        /// <param name="eventDate">The date the DailyChildEvents are for.</param>
        /// <param name="childId">The unique id for the child.</param>
        /// <returns>A list of <see cref="DailyChildEvent"/>.</returns>
        Task<DailyChildEvent> RetrieveDailyEvent(DateTime eventDate, string childId);

        /// <summary>
        /// Retrieves a list of DailyChildEvents for the child and the specified event dates.
        /// </summary>
        /// <param name="eventDates">A list of dates to retrieve the DailyChildEvents for.</param>
        /// <param name="childId">The child's unique id.</param>
        /// <returns>A list of <see cref="DailyChildEvent"/></returns>
        Task<IList<DailyChildEvent>> RetrieveDailyEvents(IList<DateTime> eventDates, string childId);

        /// <summary>
        /// Retrieves a list of DailyChildEvents for the child between two event dates (inclusive).
        /// </summary>
        /// <param name="startDate">The event start date</param>
        /// <param name="endDate">The event end date</param>
        /// <param name="childId">The child's unique id</param>
        /// <returns>A list of <see cref="DailyChildEvent"/></returns>
        Task<IList<DailyChildEvent>> RetrieveDailyEvents(DateTime startDate, DateTime endDate, string childId);

        /// <summary>
        /// Retrieves the last date the specified SubEvent within a DailyChildEvent was performed.
        /// </summary>
        /// <typeparam name="T">The Type of SubEvent to retrieve the date for</typeparam>
        /// <param name="childId">The child's unique id</param>
        /// <returns>The date the SubEvent was last completed</returns>
        Task<DateTimeOffset> RetrieveLastCompletedSubEventDate<T>(string childId);

        /// <summary>
        /// Retrieves the last date the specified SubEvent within a DailyChildEvent was performed.
        /// </summary>
        /// <param name="type">The Type of SubEvent to retrieve the date for</param>
        /// <param name="childId">The child's unique id</param>
        /// <returns>The date the SubEvent was last completed</returns>
        Task<DateTimeOffset> RetrieveLastCompletedSubEventDate(Type type, string childId);

        /// <summary>
        /// Retrieves the last SubEvent of the specified type that was performed.
        /// </summary>
        /// <typeparam name="T">The Type of SubEvent to retrieve</typeparam>
        /// <param name="childId">The child's unique id</param>
        /// <returns>The last SubEvent performed</returns>
        Task<T> RetrieveLastCompletedSubEvent<T>(string childId) where T : new();

        /// <summary>
        /// Retrieves a SubEvent for the given DailyChildEvent and SubEvent Id.
        /// </summary>
        /// <typeparam name="T">The SubEvent Type to retrieve</typeparam>
        /// <param name="dailyChildEventId">The unique id for the DailyChildEvent the SubEvent is attached to</param>
        /// <param name="subEventId">The unique id for the SubEvent</param>
        /// <returns>The SubEvent</returns>
        Task<T> RetrieveSubEvent<T>(string dailyChildEventId, string subEventId) where T : class, new();

        /// <summary>
        /// Retrieves a list of SubEvents, based on their date and the child they are attached to.
        /// Paging is taken into account when retrieving the data, based on the amount and skip provided.
        /// The dates are sorted in descending order.
        /// </summary>
        /// <typeparam name="T">The SubEvent Type to retrieve.</typeparam>
        /// <param name="childId">The child's unique id.</param>
        /// <param name="amount">The amount of dates to retrieve.</param>
        /// <param name="skip">The amount of dates to skip.</param>
        /// <returns>A list of SubEvents.</returns>
        Task<List<T>> RetrieveFilteredSubEvents<T>(string childId, int amount, int skip);

        /// <summary>
        /// Retrieves a list of SubEvents, based on their date range and the child they are attached to.
        /// The dates are sorted in descending order.
        /// </summary>
        /// <typeparam name="T">The SubEvent Type to retrieve.</typeparam>
        /// <param name="childId">The child's unique id.</param>
        /// <param name="startDate">The date to start retrieving SubEvents.</param>
        /// <param name="endDate">The date to stop retrieving SubEvents.</param>
        /// <returns>A list of SubEvents</returns>
        Task<List<T>> RetrieveFilteredSubEvents<T>(string childId, DateTime startDate, DateTime endDate);

        /// <summary>
        /// Retrieves a list of SubEvents, based on a date and the child they are attached to.
        /// The dates are sorted in descending order.
        /// </summary>
        /// <typeparam name="T">The SubEvent Type to retrieve.</typeparam>
        /// <param name="childId">The child's unique id.</param>
        /// <param name="date">The specific date to retrieve.</param>
        /// <returns>A list of SubEvents</returns>
        Task<List<T>> RetrieveFilteredSubEvents<T>(string childId, DateTime date);

        /// <summary>
        /// Retrieves a list of SubEvents, based on a list of dates and the child they are attached to.
        /// The dates are sorted in descending order.
        /// </summary>
        /// <typeparam name="T">The SubEvent Type to retrieve.</typeparam>
        /// <param name="childId">The child's unique id.</param>
        /// <param name="dates">The list of dates to retrieve.</param>
        /// <returns>A list of SubEvents</returns>
        Task<List<T>> RetrieveFilteredSubEvents<T>(string childId, IEnumerable<DateTime> dates);

        /// <summary>
        /// Retrieves all SubEvents, for a given child.
        /// The dates are sorted in descending order.
        /// </summary>
        /// <typeparam name="T">The SubEvent Type to retrieve.</typeparam>
        /// <param name="childId">The child's unique id.</param>
        /// <returns>A list of SubEvents</returns>
        Task<List<T>> RetrieveAllSubEvents<T>(string childId);

        /// <summary>
        /// Retrieves the last logged date for a given child.
        /// </summary>
        /// <param name="childId">The child's unique id.</param>
        /// <returns>The last logged date.</returns>
        Task<DateTime> RetrieveLastLoggedDate(string childId);

        /// <summary>
        /// Retrieves the last updated date from the database.
        /// </summary>
        /// <returns>The last updated date.</returns>
        Task<DateTimeOffset> RetrieveLastUpdatedDate();

        /// <summary>
        /// Retrieves the count of the number of SubEvents that exist for a given child.
        /// </summary>
        /// <param name="childId">The child's unique id.</param>
        /// <typeparam name="T">The Subevent Type to count.</typeparam>
        /// <returns>The number of SubEvents</returns>
        Task<int> CountSubEvent<T>(string childId);

        /// <summary>
        /// Retrieves a list of <see cref="DailyChildEvent"/> instances that need to be synchronised, based on a list of child Ids
        /// and the date of the last synchronisation.
        /// </summary>
        /// <param name="childrenIds">The list of child ids</param>
        /// <param name="lastSyncDate">The date of the last sync</param>
        /// <returns>The list of <see cref="DailyChildEvent"/>.</returns>
        Task<IList<DailyChildEvent>> RetrieveEventsToSync(IList<string> childrenIds, DateTimeOffset lastSyncDate);

        /// <summary>
        /// Retrieves all the SubEvents, of the given type, that are in progress, allowing the user to restore their
        /// in progress logging session.
        /// </summary>
        /// <typeparam name="T">The SubEvent Type to retrieve.</typeparam>
        /// <param name="childId">The child's unique id.</param>
        /// <returns>A list of SubEvents</returns>
        Task<List<T>> RetrieveInProgressSubEvents<T>(string childId);

        /// <summary>
        /// Retrieves all <see cref="DailyChildEvent"/>s, that contain a SubEvent which is in progress.
        /// This assists in allowing the user to restore their in-progress logging session.
        /// </summary>
        /// <param name="childId">The unique id for the child.</param>
        /// <returns>A list of <see cref="DailyChildEvent"/>s.</returns>
        Task<List<DailyChildEvent>> RetrieveDailyEventsWithInProgressSubEvents(string childId);

        /// <summary>
        /// Retrieves all unique dates that events have been logged on.
        /// </summary>
        /// <param name="childId">The unique id for the child.</param>
        /// <returns>A list of dates.</returns>
        Task<List<DateTime>> RetrieveLoggedDates(string childId);
    }
}
