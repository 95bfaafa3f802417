using ProjectHermes.Common.Representations.DailyGeneralEvent;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;
using VelriVik.Database.LiteDB;

namespace ProjectHermes.Database
{
    /// <summary>
    /// General events belong to an account rather than to a child, for example pumping; there is
    /// one DailyGeneralEvent per account per date.
    /// </summary>
    public interface IDailyGeneralEventRepository : IRepository<DailyGeneralEvent>
    {
        /// <summary>
        /// Gets the oldest date that there has been a logged event for.
        /// </summary>
        /// <param name="accountId">The unique id for the account.</param>
        /// <returns>The date.</returns>
        Task<DateTime> GetMinimumLoggedDate(string accountId);

        /// <summary>
        /// Retrieves the <see cref="DailyGeneralEvent"/> for a given date and account id.
        /// </summary>
        /// <param name="accountId">The unique account id.</param>
        /// <param name="eventDate">The date of the event.</param>
        /// <returns>The <see cref="DailyGeneralEvent"/>.</returns>
        Task<DailyGeneralEvent> RetrieveGeneralEvent(string accountId, DateTime eventDate);

        /// <summary>
        /// Retrieves a list of <see cref="DailyGeneralEvent"/>  for an account for the provided event dates.
        /// </summary>
        /// <param name="accountId">The unique account id.</param>
        /// <param name="eventDates">A list of event dates</param>
        Task<IList<DailyGeneralEvent>> RetrieveGeneralEvents(string accountId, IList<DateTime> eventDates);

        /// <summary>
        /// Retrieves a list of <see cref="DailyGeneralEvent"/>  for an account between two event dates (inclusive).
        /// </summary>
        /// <param name="accountId">The account id.</param>
        /// <param name="startDate">The event start date.</param>
        /// <param name="endDate">The event end date.</param>
        /// <returns>A list of DailyGeneralEvents</returns>
        Task<IList<DailyGeneralEvent>> RetrieveGeneralEvents(string accountId, DateTime startDate, DateTime endDate);

        /// <summary>
        /// Retrieves the date of the last sub event that of the given type that was logged.
        /// </summary>
        /// <param name="accountId">The account id to retrieve sub events for.</param>
        /// <typeparam name="T">The type of sub event to retrieve.</typeparam>
        /// <returns>The date of the last logged sub event.</returns>
        Task<DateTimeOffset> RetrieveLastCompletedSubEventDate<T>(string accountId);

        /// <summary>
        /// Retrieves the date of the last sub event that of the given type that was logged.
        /// </summary>
        /// <param name="accountId">The account id to retrieve sub events for.</param>
        /// <param name="type">The type of sub event to retrieve.</param>
        /// <returns>The date of the last logged sub event.</returns>
        Task<DateTimeOffset> RetrieveLastSubEventDate(string accountId, Type type);

        /// <summary>
        /// Retrieves the last logged sub event.
        /// </summary>
        /// <param name="accountId">The account id to retrieve sub events for.</param>
        /// <typeparam name="T">The sub event type to retrieve.</typeparam>
        /// <returns>The sub event.</returns>
        Task<T> RetrieveLastSubEvent<T>(string accountId) where T : new();

        /// <summary>
        /// Retrieves a list of sub events, for  a given account id and list of sub event types.
        /// </summary>
        /// <typeparam name="T">The sub event type to retrieve sub events for.</typeparam>
        /// <param name="amount">The amount of items to retrieve for paging.</param>
        /// <param name="skip">The amount of items to skip when retrieving.</param>
        /// <param name="accountId">The account id.</param>
        /// <returns>A list of sub events.</returns>
        Task<List<T>> RetrieveFilteredSubEvents<T>(string accountId, int amount, int skip);

        /// <summary>
        /// Retrieves a list of sub events, for a given account id and sub event types, constrained by a start date and end date.
        /// </summary>
        /// <param name="accountId">The account id.</param>
        /// <param name="startDate">The date time to start the retrieval from.</param>
        /// <param name="endDate">The date time to end the retrieval.</param>
        /// <typeparam name="T">The sub event type to retrieve sub events for.</typeparam>
        /// <returns>A list of sub events.</returns>
        Task<List<T>> RetrieveFilteredSubEvents<T>(string accountId, DateTime startDate, DateTime endDate);

        /// <summary>
        /// Retrieves a list of sub events, for a given account id and list of sub event types, for the provided date.
        /// </summary>
        /// <param name="accountId">The account id.</param>
        /// <param name="date">The date to retrieve the sub events for.</param>
        /// <typeparam name="T">The sub event type to retrieve sub events for.</typeparam>
        /// <returns>A list of sub events.</returns>
        Task<List<T>> RetrieveFilteredSubEvents<T>(string accountId, DateTime date);

        /// <summary>
        /// Retrieves a list of sub events, for a given account id and sub event types, for the provided dates.
        /// </summary>
        /// <param name="accountId">The account id.</param>
        /// <param name="dates">The dates to retrieve the sub events for.</param>
        /// <typeparam name="T">The sub event type to retrieve sub events for.</typeparam>
        /// <returns>A list of sub events.</returns>
        Task<List<T>> RetrieveFilteredSubEvents<T>(string accountId, IEnumerable<DateTime> dates);

        /// <summary>
        /// Retrieves a sub event based on the unique id of the daily general event and the unique id of the sub event.
        /// </summary>
        /// <param name="dailyGeneralEventId">The unique id of the daily general event the sub event is attached to.</param>
        /// <param name="subEventId">The unique id of the sub event.</param>
        /// <typeparam name="T">The type of sub event to retrieve.</typeparam>
        /// <returns>The sub event that matches the specified unique id.</returns>
        Task<T> RetrieveSubEvent<T>(string dailyGeneralEventId, string subEventId) where T : class, new();

        /// <summary>
        /// Deletes all daily general events that match the delete predicate.
        /// </summary>
        /// <param name="deletePredicate">The predicate used to delete items from the database.</param>
        /// <returns>The number of items deleted from the database.</returns>
        Task<int> Delete(Expression<Func<DailyGeneralEvent, bool>> deletePredicate);

        /// <summary>
        /// Retrieves the last logged date for a given account.
        /// </summary>
        /// <param name="accountId">The account's unique id.</param>
        /// <returns>The last logged date.</returns>
        Task<DateTime> RetrieveLastLoggedDate(string accountId);

        /// <summary>
        /// Retrieves the last updated date from the database.
        /// </summary>
        /// <returns>The last updated date.</returns>
        Task<DateTimeOffset> RetrieveLastUpdatedDate();

        /// <summary>
        /// Retrieves the count of the number of SubEvents that exist for a given account.
        /// </summary>
        /// <param name="accountId">The account's unique id.</param>
        /// <typeparam name="T">The Subevent Type to count.</typeparam>
        /// <returns>The number of SubEvents</returns>
        Task<int> CountSubEvent<T>(string accountId);

        /// <summary>
        /// Retrieves a list of <see cref="DailyGeneralEvent"/> instances that need to be synchronised, based on the account Id
        /// and the date of the last synchronisation.
        /// </summary>
        /// <param name="accountId">The account id</param>
        /// <param name="lastSyncDate">The date of the last sync</param>
        /// <returns>The list of <see cref="DailyGeneralEvent"/>.</returns>
        Task<IList<DailyGeneralEvent>> RetrieveEventsToSync(string accountId, DateTimeOffset lastSyncDate);

        /// <summary>
        /// Retrieves all unique dates that events have been logged on.
        /// </summary>
        /// <param name="accountId">The unique id for the account.</param>
        /// <returns>A list of dates.</returns>
        Task<List<DateTime>> RetrieveLoggedDates(string accountId);
    }
}
