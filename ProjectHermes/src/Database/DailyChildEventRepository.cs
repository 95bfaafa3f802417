/*
 * Stores and queries per-child, per-day event records in LiteDB, where each record holds arrays of
 * typed sub-events such as diapers, sleeps or bottles. Each method that touches the database runs
 * its work through a retry policy. All of them except DeleteEventsForChild also nest that retry
 * inside a fallback policy built with a default result. The two CreateOrUpdate overrides save
 * through the base repository and then publish a DailyChildEventsModified message that maps each
 * child id to the affected dates. Queries either pass a lambda to the base Retrieve or run LiteDB
 * SQL strings on the underlying database. In those strings, DetermineColumnName turns a sub-event
 * type into its array field name, and shared filters keep only records whose state is Active.
 */
#nullable enable
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using System.Threading.Tasks;

using LiteDB;
using LiteDB.Async;
using Polly;
using ProjectHermes.Common.Representations.Enums;
using ProjectHermes.Common.Representations.DailyChildEvent;
using ProjectHermes.Common.Representations.DailyChildEvent.SubEvents;
using ProjectHermes.Infrastructure.Messaging;
using Serilog;
using VelriVik.Common.Representations;
using VelriVik.Database.LiteDB;
using VelriVik.Database.LiteDB.Infrastructure;
using Xamarin.Forms;

using static VelriVik.Common.ExtensionMethods.DateTimeExtensionMethods;
using static VelriVik.Common.ExtensionMethods.StringExtensionMethods;

namespace ProjectHermes.Database
{
    /// <summary>
    /// LiteDbFactory, LiteCollection and Retrieve are not declared here, so they come from
    /// BaseRepository and are shared by every method below.
    /// </summary>
    public class DailyChildEventRepository : BaseRepository<DailyChildEvent>, IDailyChildEventRepository
    {
        #region Construction
        /// <summary>
        /// The factory is handed to the base class; the raw SQL queries below reach the database
        /// through LiteDbFactory.RetrieveDatabaseInstance().
        /// </summary>
        public DailyChildEventRepository(ILiteDbFactory liteDbFactory) : base(liteDbFactory) { }
        #endregion

        #region Command Methods
        // NOTE: No records get deleted for typical operations. Simply marked as deleted.
        public override async Task<DailyChildEvent?> CreateOrUpdate(DailyChildEvent item)
        {
            // The incoming item is passed to the fallback policy.
            // fallbackPolicy.WrapAsync(retryPolicy) makes the fallback the outer policy, so it
            // only sees failures that outlast the retries.
            var fallbackPolicy = LiteDbPolicies.CreateFallbackPolicy<DailyChildEvent?>(item);
            var retryPolicy = LiteDbPolicies.CreateRetryPolicy(3, 150);

            return await fallbackPolicy
                .WrapAsync(retryPolicy)
                .ExecuteAsync(async () =>
                {
                    // Calls the base save explicitly; calling CreateOrUpdate without base here
                    // would dispatch back to this override and recurse.
                    var updatedDailyChildEvent = await base.CreateOrUpdate(item)
                                                           .ConfigureAwait(false);

                    // Sent only after the save returns, with one entry mapping the child id to a
                    // single-item list holding the date part of LoggedDate. For example, an event
                    // logged at 14:30 on some day is reported as midnight of that day. Because
                    // this runs inside the retried delegate, a throw from Send repeats the save
                    // too.
                    MessagingCenter.Send(this, "DailyChildEventsModified", new DailyChildEventsModifiedMessage(new Dictionary<string, List<DateTime>> { [item.ChildId] = new List<DateTime> { item.LoggedDate.Date } }));
                    
                    // If the base save yields null, the caller still receives the item that was
                    // passed in.
                    return updatedDailyChildEvent ?? item;
                })
                .ConfigureAwait(false);
        }

        public override async Task<int> CreateOrUpdate(IEnumerable<DailyChildEvent> items)
        {
            // The fallback value for the batch save is a count of zero.
            var fallbackPolicy = LiteDbPolicies.CreateFallbackPolicy(0);
            var retryPolicy = LiteDbPolicies.CreateRetryPolicy(3, 150);

            return await fallbackPolicy
                .WrapAsync(retryPolicy)
                .ExecuteAsync(async () =>
                {
                    // Materialised once, so Any, the save and the grouping in one attempt all work
                    // on the same list. Each retry enumerates items again.
                    var childEvents = items.ToList();
                    // An empty input returns 0 without touching the database or publishing a
                    // message.
                    if (!childEvents.Any())
                    {
                        return await Task.FromResult(0);
                    }

                    var updateCount = await base.CreateOrUpdate(childEvents)
                                                .ConfigureAwait(false);

                    // Groups the dates by child id. For example, events for child A on days 1 and
                    // 2 and for child B on day 1 give {A: [day1, day2], B: [day1]}. Unlike the
                    // single-item overload, the full LoggedDate is sent rather than its Date part,
                    // and repeated dates stay in the lists.
                    var event_group = childEvents.GroupBy(x => x.ChildId, x => x.LoggedDate)
                                                 .ToDictionary(x => x.Key, x => x.ToList());
                    MessagingCenter.Send<DailyChildEventRepository, DailyChildEventsModifiedMessage>(this, "DailyChildEventsModified", new DailyChildEventsModifiedMessage(event_group));
                    
                    return updateCount;
                });
        }

        public async Task DeleteEventsForChild(string childId, string userName)
        {
            // Only a retry policy is used here, so a failure that survives the retries reaches the
            // caller as an exception rather than a default value.
            var retryPolicy = LiteDbPolicies.CreateRetryPolicy(3, 150);

            // NOTE: No records get deleted for typical operations. Simply marked as deleted.
            await retryPolicy.ExecuteAsync(async () =>
            {
                // A blank or whitespace child id ends the call without querying or saving
                // anything.
                if (string.IsNullOrWhiteSpace(childId))
                {
                    return;
                }

                // There is no state filter, so records already marked deleted are fetched and
                // marked again. A null result from Retrieve is treated as no events.
                var eventsForChild = (await Retrieve(x => x.ChildId == childId)
                                        .ConfigureAwait(false))?.ToList() ?? new List<DailyChildEvent>();
                foreach (var childEvent in eventsForChild)
                {
                    // Delete(userName) only changes each record in memory; nothing is persisted
                    // until the save below.
                    childEvent.Delete(userName);
                }

                // Saves through the base class rather than this class's override, so no
                // DailyChildEventsModified message is published for these changes. A child with no
                // events saves an empty list.
                await base.CreateOrUpdate(eventsForChild)
                    .ConfigureAwait(false);
            });
        }
        #endregion

        #region Query Methods
        /// <summary>
        /// Returns records updated at or after lastSyncDate for any of the given children. There is
        /// no state filter, so records marked deleted are included as well.
        /// </summary>
        public async Task<IList<DailyChildEvent>> RetrieveEventsToSync(IList<string> childrenIds, DateTimeOffset lastSyncDate)
        {
            var fallbackPolicy = LiteDbPolicies.CreateFallbackPolicy(new List<DailyChildEvent>());
            var retryPolicy = LiteDbPolicies.CreateRetryPolicy(3, 150);

            return await fallbackPolicy
                .WrapAsync(retryPolicy)
                .ExecuteAsync(async () =>
                {
                    // Only the date filter goes to the database. The child filter runs in memory
                    // afterwards, so recent records for every child are loaded first. An empty
                    // childrenIds list yields an empty result.
                    var dailyChildEvents = (await Retrieve(x => x.UpdatedDate >= lastSyncDate)
                                                .ConfigureAwait(false))?.ToList() ?? new List<DailyChildEvent>();
                    return dailyChildEvents.Where(x => childrenIds.Contains(x.ChildId))
                                           .ToList();
                });
        }

        public async Task<IList<DailyChildEvent>> RetrieveDailyEvents(IList<DateTime> eventDates, string childId)
        {
            var fallbackPolicy = LiteDbPolicies.CreateFallbackPolicy(new List<DailyChildEvent>());
            var retryPolicy = LiteDbPolicies.CreateRetryPolicy(3, 150);

            return await fallbackPolicy
                .WrapAsync(retryPolicy)
                .ExecuteAsync(async () =>
                {
                    // A blank child id returns an empty list before any query runs.
                    if (string.IsNullOrWhiteSpace(childId))
                    {
                        return new List<DailyChildEvent>();
                    }

                    // Duplicates are removed before normalising to the start of the UTC day, so
                    // two different times on the same day both survive as equal values; Contains
                    // is unaffected by this. Matching is by exact equality, so a stored LoggedDate
                    // must equal one of these normalised values for its record to be returned.
                    var startOfDayDates = eventDates.Distinct()
                                                    .Select(x => x.StartOfDay(DateTimeKind.Utc))
                                                    .ToList();
                    return (await Retrieve(x => x.ChildId == childId && startOfDayDates.Contains(x.LoggedDate))
                                                .ConfigureAwait(false))?.ToList() ?? new List<DailyChildEvent>();
                });
        }

        /// <summary>
        /// The fallback is a new empty DailyChildEvent, so after failed retries the caller gets an
        /// object, not null.
        /// </summary>
        public async Task<DailyChildEvent> RetrieveDailyEvent(DateTime eventDate, string childId)
        {
            var fallbackPolicy = LiteDbPolicies.CreateFallbackPolicy(new DailyChildEvent());
            var retryPolicy = LiteDbPolicies.CreateRetryPolicy(3, 150);

            return await fallbackPolicy
                .WrapAsync(retryPolicy)
                .ExecuteAsync(async () =>
                {
                    // The date is normalised the same way as in the list overload and compared for
                    // equality. childId is not checked for blank here, unlike in the overloads
                    // around it.
                    var events = await Retrieve(x => x.LoggedDate == eventDate.StartOfDay(DateTimeKind.Utc) && x.ChildId == childId)
                                     .ConfigureAwait(false);
                    // When several records match, only the first one returned is used.
                    var childEvent = events?.FirstOrDefault();
                    if (childEvent == null)
                    {
                        // A missing day is logged as an error, and a new DailyChildEvent is
                        // returned without being saved. It is built from eventDate.Date rather
                        // than the UTC start-of-day value used in the lookup, with an empty string
                        // as its third argument.
                        Log.Error(new Exception($"DailyChildEvent not found for day : {eventDate.Date} and ChildId {childId}"), "DailyChildEventRepository - Day Not Found - {Date}", eventDate);
                        return new DailyChildEvent(childId, eventDate.Date, "");
                    }

                    return childEvent;
                });
        }

        public async Task<IList<DailyChildEvent>> RetrieveDailyEvents(DateTime startDate, DateTime endDate, string childId)
        {
            var fallbackPolicy = LiteDbPolicies.CreateFallbackPolicy(new List<DailyChildEvent>());
            var retryPolicy = LiteDbPolicies.CreateRetryPolicy(3, 150);

            return await fallbackPolicy
                .WrapAsync(retryPolicy)
                .ExecuteAsync(async () =>
                {
                    // A blank child id returns an empty list before querying.
                    if (string.IsNullOrWhiteSpace(childId))
                    {
                        return new List<DailyChildEvent>();
                    }

                    // Both bounds are normalised to the UTC start of day and are inclusive. With
                    // start on day 1 and end on day 3, records logged at the start of days 1, 2
                    // and 3 match, while a LoggedDate later than the start of day 3 would fall
                    // outside the range.
                    return (await Retrieve(x => x.ChildId == childId && x.LoggedDate >= startDate.StartOfDay(DateTimeKind.Utc) && x.LoggedDate <= endDate.StartOfDay(DateTimeKind.Utc)))?.ToList() ?? new List<DailyChildEvent>();
                });
        }

        public Task<DateTimeOffset> RetrieveLastCompletedSubEventDate<T>(string childId)
        {
            // Maps the generic argument to the Type overload, which holds the policies and the
            // query.
            return RetrieveLastCompletedSubEventDate(typeof(T), childId);
        }

        public Task<DateTime> RetrieveLastLoggedDate(string childId)
        {
            // The fallback value is DateTime.MinValue, matching what a caller sees when nothing
            // could be read.
            var fallbackPolicy = LiteDbPolicies.CreateFallbackPolicy(DateTime.MinValue);
            var retryPolicy = LiteDbPolicies.CreateRetryPolicy(3, 150);

            return fallbackPolicy
                .WrapAsync(retryPolicy)
                .ExecuteAsync(() => Task.Run(() =>
                {
                    // *.loggedDate gathers loggedDate across every matching record and MAX takes
                    // the latest. childId is bound as the @childId parameter rather than pasted
                    // into the text. There is no state filter, so records marked deleted also
                    // count.
                    var query = $"SELECT MAX(*.loggedDate) " +
                                $"FROM {nameof(DailyChildEvent)} " +
                                $"WHERE childId = @childId";
                    var parameters = new BsonDocument { ["childId"] = childId };

                    // If the database instance is null or the query yields no row, result is null
                    // and is passed to BsonDocumentToDate as such.
                    var result = this.LiteDbFactory.RetrieveDatabaseInstance()?
                                                   .UnderlyingDatabase.Execute(query, parameters)?
                                                   .SingleOrDefault()?
                                                   .AsDocument;

                    return RepositoryHelper.BsonDocumentToDate(result, false);
                }));
        }

        public Task<List<DateTime>> RetrieveLoggedDates(string childId)
        {
            var fallbackPolicy = LiteDbPolicies.CreateFallbackPolicy(new List<DateTime>());
            var retryPolicy = LiteDbPolicies.CreateRetryPolicy(3, 150);

            return fallbackPolicy
                .WrapAsync(retryPolicy)
                .ExecuteAsync(() =>
                {
                    // A null collection gives an empty list before any query.
                    if (LiteCollection == null)
                    {
                        return Task.FromResult(new List<DateTime>());
                    }

                    // Returns one LoggedDate per stored record for the child, including records
                    // marked deleted, in whatever order the query yields them.
                    return LiteCollection!.Query()
                                         .Where(x => x.ChildId == childId)
                                         .Select(x => x.LoggedDate)
                                         .ToListAsync();
                });
        }

        public Task<DateTimeOffset> RetrieveLastUpdatedDate()
        {
            // MinValue is the fallback here as well as the result for an empty or missing
            // collection, so callers cannot tell these cases apart.
            var fallbackPolicy = LiteDbPolicies.CreateFallbackPolicy(DateTimeOffset.MinValue);
            var retryPolicy = LiteDbPolicies.CreateRetryPolicy(3, 150);

            return fallbackPolicy
                .WrapAsync(retryPolicy)
                .ExecuteAsync(async () =>
                {
                    if (LiteCollection == null)
                    {
                        return DateTimeOffset.MinValue;
                    }

                    // Counts first, so an empty collection returns MinValue without calling
                    // MaxAsync. The maximum is taken over every child's records, deleted ones
                    // included.
                    return await LiteCollection.CountAsync() > 0
                        ? await LiteCollection.MaxAsync(x => x.UpdatedDate)
                        : DateTimeOffset.MinValue;
                });
        }

        public Task<DateTimeOffset> RetrieveLastCompletedSubEventDate(Type type, string childId)
        {
            var fallbackPolicy = LiteDbPolicies.CreateFallbackPolicy(DateTimeOffset.MinValue);
            var retryPolicy = LiteDbPolicies.CreateRetryPolicy(3, 150);

            return fallbackPolicy
                .WrapAsync(retryPolicy)
                .ExecuteAsync(() => Task.Run(() =>
                {
                    // DetermineColumnName throws for an unmapped type. That happens inside the
                    // policies, so whether a fallback value comes back depends on which exceptions
                    // they handle.
                    var columnName = DetermineColumnName(type);

                    // The breastfeeding and sleep queries are identical. The selected entries must
                    // be active and not in progress, and the parent record must be active with at
                    // least one active entry and at least one entry that is not in progress. ORDER
                    // BY $.loggedDate DESC LIMIT 1 keeps only the newest such record, so MAX takes
                    // the latest loggedDate among that one day's matching entries. The default
                    // case drops the in-progress tests. State is pasted in as the enum's integer,
                    // so stored state fields must hold that number.
                    var query = type switch
                    {
                        Type breastFeedType when breastFeedType == typeof(BreastFeedEvent) =>
                            $"SELECT MAX(*.{columnName}[@.state = {(int)RepresentationState.Active} AND @.{nameof(IInProgressEvent.IsInProgress).ToCamelCase()} = false].loggedDate) " +
                            $"FROM {nameof(DailyChildEvent)} " +
                            $"WHERE childId = @childId AND " +
                            $"COUNT($.{columnName}[@.state = {(int)RepresentationState.Active}]) > 0 AND " +
                            $"COUNT($.{columnName}[@.{nameof(IInProgressEvent.IsInProgress).ToCamelCase()} = false]) > 0 AND " +
                            $"$.state = {(int)RepresentationState.Active} " +
                            $"ORDER BY $.loggedDate DESC LIMIT 1",
                        
                        // NOTE: Must specifically skip since any in-progress sleeps with an active state will be included.
                        Type sleepEvent when sleepEvent == typeof(SleepEvent) =>
                            $"SELECT MAX(*.{columnName}[@.state = {(int)RepresentationState.Active} AND @.{nameof(IInProgressEvent.IsInProgress).ToCamelCase()} = false].loggedDate) " +
                            $"FROM {nameof(DailyChildEvent)} " +
                            $"WHERE childId = @childId AND " +
                            $"COUNT($.{columnName}[@.state = {(int)RepresentationState.Active}]) > 0 AND " +
                            $"COUNT($.{columnName}[@.{nameof(IInProgressEvent.IsInProgress).ToCamelCase()} = false]) > 0 AND " +
                            $"$.state = {(int)RepresentationState.Active} " +
                            $"ORDER BY $.loggedDate DESC LIMIT 1",

                        // NOTE: For all other collection sub-events, the max value can be fetched solely by matching dailychildevents with at least one sub-event and then taking a max of the matching subevents date properties.
                        _ =>
                            $"SELECT MAX(*.{columnName}[@.state = {(int)RepresentationState.Active}].loggedDate) " +
                            $"FROM {nameof(DailyChildEvent)} " +
                            $"WHERE childId = @childId AND " +
                            $"COUNT($.{columnName}[@.state = {(int)RepresentationState.Active}]) > 0 AND " +
                            $"$.state = {(int)RepresentationState.Active} " +
                            $"ORDER BY $.loggedDate DESC LIMIT 1",
                    };
                    // Only childId is a bound parameter; the column name and state numbers are
                    // already part of the query text.
                    var parameters = new BsonDocument { ["childId"] = childId };

                    var result = this.LiteDbFactory.RetrieveDatabaseInstance()?
                                                   .UnderlyingDatabase.Execute(query, parameters)?
                                                   .SingleOrDefault()?
                                                   .AsDocument;
                    
                    // A null database, no qualifying day or an empty row all give MinValue.
                    if (result == null || result.Values.Count == 0)
                    {
                        return DateTimeOffset.MinValue;
                    }

                    var firstValue = result.Values.First();

                    // A non-date value, such as MAX over no entries, gives MinValue. A DateTime
                    // converts implicitly to DateTimeOffset, taking a zero offset only when its
                    // Kind is Utc and the local offset otherwise.
                    return firstValue.IsDateTime ? firstValue.AsDateTime : DateTimeOffset.MinValue;
                }));
        }

        public Task<List<DailyChildEvent>> RetrieveDailyEventsWithInProgressSubEvents(string childId)
        {
            var fallbackPolicy = LiteDbPolicies.CreateFallbackPolicy(new List<DailyChildEvent>());
            var retryPolicy = LiteDbPolicies.CreateRetryPolicy(3, 150);

            return fallbackPolicy
                .WrapAsync(retryPolicy)
                .ExecuteAsync(() => Task.Run(() =>
                {
                    // Selects whole records for the child where breastfeedings or sleeps have both
                    // an active entry and an in-progress entry, and the record itself is active.
                    // The two counts in each pair may be met by different entries of the same
                    // array.
                    var query = $"SELECT $ " +
                                $"FROM {nameof(DailyChildEvent)} " +
                                $"WHERE childId = @childId " +
                                $"AND ((" +
                                    $"COUNT($.{DetermineColumnName(typeof(BreastFeedEvent))}[@.state = {(int)RepresentationState.Active}]) > 0 AND " +
                                    $"COUNT($.{DetermineColumnName(typeof(BreastFeedEvent))}[@.{nameof(IInProgressEvent.IsInProgress).ToCamelCase()} = true]) > 0) " +
                                $"OR (" +
                                    $"COUNT($.{DetermineColumnName(typeof(SleepEvent))}[@.state = {(int)RepresentationState.Active}]) > 0 AND " +
                                    $"COUNT($.{DetermineColumnName(typeof(SleepEvent))}[@.{nameof(IInProgressEvent.IsInProgress).ToCamelCase()} = true]) > 0)) " +
                                $"AND $.state = {(int)RepresentationState.Active}";
                    var parameters = new BsonDocument { ["childId"] = childId };

                    var result = this.LiteDbFactory.RetrieveDatabaseInstance()?
                                                   .UnderlyingDatabase.Execute(query, parameters)?
                                                   .ToList();
                    
                    // Each row is mapped back to a DailyChildEvent with BsonMapper.Global; a null
                    // database gives an empty list.
                    return result?.Select(x => x.AsDocument)
                                  .Select(x => BsonMapper.Global.ToObject<DailyChildEvent>(x))
                                  .ToList() ?? new List<DailyChildEvent>();
                }));
        }

        public Task<T> RetrieveLastCompletedSubEvent<T>(string childId) where T : new()
        {
            // The fallback is built from a new T, which is why T must have a parameterless
            // constructor.
            var fallbackPolicy = LiteDbPolicies.CreateFallbackPolicy(new T());
            var retryPolicy = LiteDbPolicies.CreateRetryPolicy(3, 150);

            return fallbackPolicy
                .WrapAsync(retryPolicy)
                .ExecuteAsync(() => Task.Run(() =>
                {
                    var columnName = DetermineColumnName<T>();

                    // FIRST(SORT(... => @.loggedDate, 'DESC')) picks the newest matching entry
                    // from the newest active record that has any active entry. For breastfeedings
                    // and sleeps the chosen entry must also not be in progress, but the WHERE
                    // clause only asks for an active entry.
                    var query = typeof(T) switch
                    {
                        Type breastFeedType when breastFeedType == typeof(BreastFeedEvent) =>
                            $"SELECT FIRST(SORT(*.{columnName}[@.state = {(int)RepresentationState.Active} AND @.{nameof(IInProgressEvent.IsInProgress).ToCamelCase()} = false] => @.loggedDate, 'DESC')) " +
                            $"FROM {nameof(DailyChildEvent)} WHERE childId = @childId AND " +
                            $"COUNT($.{columnName}[@.state = {(int)RepresentationState.Active}]) > 0 AND " +
                            $"$.state = {(int)RepresentationState.Active} " +
                            $"ORDER BY $.loggedDate DESC LIMIT 1",

                        // NOTE: Must specifically skip InProgress Sleeps.
                        Type sleepEvent when sleepEvent == typeof(SleepEvent) =>
                            $"SELECT FIRST(SORT(*.{columnName}[@.state = {(int)RepresentationState.Active} AND @.{nameof(IInProgressEvent.IsInProgress).ToCamelCase()} = false] => @.loggedDate, 'DESC')) " +
                            $"FROM {nameof(DailyChildEvent)} WHERE childId = @childId AND " +
                            $"COUNT($.{columnName}[@.state = {(int)RepresentationState.Active}]) > 0 AND " +
                            $"$.state = {(int)RepresentationState.Active} " +
                            $"ORDER BY $.loggedDate DESC LIMIT 1",

                        _ =>
                            $"SELECT FIRST(SORT(*.{columnName}[@.state = {(int)RepresentationState.Active}] => @.loggedDate, 'DESC')) " +
                            $"FROM {nameof(DailyChildEvent)} WHERE childId = @childId AND " +
                            $"COUNT($.{columnName}[@.state = {(int)RepresentationState.Active}]) > 0 AND " +
                            $"$.state = {(int)RepresentationState.Active} " +
                            $"ORDER BY $.loggedDate DESC LIMIT 1",
                    };
                    var parameters = new BsonDocument { ["childId"] = childId };

                    var result = this.LiteDbFactory.RetrieveDatabaseInstance()?
                                                   .UnderlyingDatabase.Execute(query, parameters)?
                                                   .SingleOrDefault()?
                                                   .AsDocument;                    

                    // No database, no qualifying record or an empty row returns a new T.
                    if (result == null || result.Values.Count == 0)
                    {
                        return new T();
                    }

                    // Only a document value is deserialised. If the value is not a document,
                    // FirstOrDefault yields default(T), which is null for reference types, rather
                    // than the new T() returned above.
                    return result.Values
                                 .Where(x => x.IsDocument)
                                 .Select(x => x.AsDocument)
                                 .Select(currentDocument => BsonMapper.Global.ToObject<T>(currentDocument))
                                 .FirstOrDefault();
                }));
        }

        public Task<List<T>> RetrieveFilteredSubEvents<T>(string childId, int amount, int skip)
        {
            var fallbackPolicy = LiteDbPolicies.CreateFallbackPolicy(new List<T>());
            var retryPolicy = LiteDbPolicies.CreateRetryPolicy(3, 150);

            return fallbackPolicy
                .WrapAsync(retryPolicy)
                .ExecuteAsync(() => Task.Run(() =>
                {
                    // LIMIT and OFFSET page over day records, not sub-events. With amount 7 and
                    // skip 7, the active entries of the 8th to 14th newest qualifying days are
                    // returned, so the number of sub-events varies. Entries within a day keep
                    // their stored order, and amount and skip are written straight into the query
                    // text.
                    var query = @$"SELECT $.{DetermineColumnName<T>()}[@.state = {(int)RepresentationState.Active}] FROM {nameof(DailyChildEvent)} " +
                                $"WHERE childId = @childId AND " +
                                $"COUNT($.{DetermineColumnName<T>()}[@.state = {(int)RepresentationState.Active}]) > 0 AND " +
                                $"$.state = {(int)RepresentationState.Active} " +
                                $"ORDER BY $.loggedDate DESC " +
                                $"LIMIT {amount} OFFSET {skip}";
                    var parameters = new BsonDocument { ["childId"] = childId };

                    var result = this.LiteDbFactory.RetrieveDatabaseInstance()?
                                                   .UnderlyingDatabase.Execute(query, parameters)?
                                                   .ToList();

                    return RepositoryHelper.DeserializeResults<T>(result);
                }));
        }

        public Task<List<T>> RetrieveAllSubEvents<T>(string childId)
        {
            var fallbackPolicy = LiteDbPolicies.CreateFallbackPolicy(new List<T>());
            var retryPolicy = LiteDbPolicies.CreateRetryPolicy(3, 150);

            return fallbackPolicy
                .WrapAsync(retryPolicy)
                .ExecuteAsync(() => Task.Run(() =>
                {
                    // Unlike the paged overload, entries are sorted by their own loggedDate within
                    // each day, and the days themselves come newest first.
                    var query = $"SELECT SORT(*.{DetermineColumnName<T>()}[@.state = {(int)RepresentationState.Active}] => @.loggedDate, 'DESC') " +
                                $"FROM {nameof(DailyChildEvent)} " +
                                $"WHERE childId = @childId AND " +
                                $"COUNT($.{DetermineColumnName<T>()}[@.state = {(int)RepresentationState.Active}]) > 0 AND " +
                                $"$.state = {(int)RepresentationState.Active} " +
                                $"ORDER BY $.loggedDate DESC";
                    var parameters = new BsonDocument { ["childId"] = childId };

                    var result = this.LiteDbFactory.RetrieveDatabaseInstance()?
                                                   .UnderlyingDatabase.Execute(query, parameters)?
                                                   .ToList();

                    return RepositoryHelper.DeserializeResults<T>(result);
                }));
        }

        public Task<int> CountSubEvent<T>(string childId)
        {
            var fallbackPolicy = LiteDbPolicies.CreateFallbackPolicy(0);
            var retryPolicy = LiteDbPolicies.CreateRetryPolicy(3, 150);

            return fallbackPolicy
                .WrapAsync(retryPolicy)
                .ExecuteAsync(() => Task.Run(() =>
                {
                    var type = typeof(T);

                    // COUNT over *.column flattens the filtered arrays of every active record for
                    // the child into one total. Breastfeedings and sleeps count only entries that
                    // are not in progress, while other types count every active entry.
                    var query = type switch
                    {
                        Type breastFeedType when breastFeedType == typeof(BreastFeedEvent) =>
                            $"SELECT COUNT(*.{DetermineColumnName<T>()}[@.state = {(int)RepresentationState.Active} AND @.{nameof(IInProgressEvent.IsInProgress).ToCamelCase()} = false]) " +
                            $"FROM {nameof(DailyChildEvent)} " +
                            $"WHERE childId = @childId AND $.state = {(int)RepresentationState.Active}",

                        // NOTE: Must specifically skip InProgress Sleeps.
                        Type sleepEvent when sleepEvent == typeof(SleepEvent) =>
                            $"SELECT COUNT(*.{DetermineColumnName<T>()}[@.state = {(int)RepresentationState.Active} AND @.{nameof(IInProgressEvent.IsInProgress).ToCamelCase()} = false]) " +
                            $"FROM {nameof(DailyChildEvent)} " +
                            $"WHERE childId = @childId AND $.state = {(int)RepresentationState.Active}",

                        _ =>
                            $"SELECT COUNT(*.{DetermineColumnName<T>()}[@.state = {(int)RepresentationState.Active}]) " +
                            $"FROM {nameof(DailyChildEvent)} " +
                            $"WHERE childId = @childId AND $.state = {(int)RepresentationState.Active}",
                    };
                    var parameters = new BsonDocument { ["childId"] = childId };

                    var result = this.LiteDbFactory.RetrieveDatabaseInstance()?
                                                   .UnderlyingDatabase.Execute(query, parameters)?
                                                   .SingleOrDefault()?
                                                   .AsDocument;

                    // No database or no row gives a count of zero.
                    if (result == null || result.Values.Count == 0)
                    {
                        return 0;
                    }

                    var firstValue = result.Values.First();

                    // A result that is not an Int32 also gives 0.
                    return firstValue.IsInt32 ? firstValue.AsInt32 : 0;
                }));
        }

        /// <summary>
        /// Runs the single-date overload once per date concurrently, and each of those calls has
        /// its own retry and fallback policies.
        /// </summary>
        public Task<List<T>> RetrieveFilteredSubEvents<T>(string childId, IEnumerable<DateTime> dates)
        {
            var fallbackPolicy = LiteDbPolicies.CreateFallbackPolicy(new List<T>());
            var retryPolicy = LiteDbPolicies.CreateRetryPolicy(3, 150);

            return fallbackPolicy
                .WrapAsync(retryPolicy)
                .ExecuteAsync(() => Task.Run(async () =>
                {
                    // A blank child id returns an empty list without starting any per-date query.
                    if (string.IsNullOrWhiteSpace(childId))
                    {
                        return new List<T>();
                    }

                    var subEventResults = new List<T>();
                    // ToList starts every per-date query at once. Results are appended in the
                    // order of dates, so repeated dates give repeated sub-events.
                    var subEventsTaskPerDate = dates.Select(eventDate => RetrieveFilteredSubEvents<T>(childId, eventDate))
                                                    .ToList();
                    
                    await Task.WhenAll(subEventsTaskPerDate)
                              .ConfigureAwait(false);

                    foreach (var subEventTask in subEventsTaskPerDate)
                    {
                        // Reading Result does not block here, because WhenAll has already
                        // completed every task.
                        subEventResults.AddRange(subEventTask.Result);
                    }

                    return subEventResults;
                }));
        }

        // Designed to fetch subevents for the entire viewable date range, sorted by descending date.
        public Task<List<T>> RetrieveFilteredSubEvents<T>(string childId, DateTime startDate, DateTime endDate)
        {
            var fallbackPolicy = LiteDbPolicies.CreateFallbackPolicy(new List<T>());
            var retryPolicy = LiteDbPolicies.CreateRetryPolicy(3, 150);

            return fallbackPolicy
                .WrapAsync(retryPolicy)
                .ExecuteAsync(() => Task.Run(() =>
                {
                    var query = new StringBuilder();

                    // Entries are sorted by their own loggedDate within each day, and days are
                    // ordered newest first.
                    query.Append($"SELECT SORT(*.{DetermineColumnName<T>()}[@.state = {(int)RepresentationState.Active}] => @.loggedDate, 'DESC') " +
                                 $"FROM {nameof(DailyChildEvent)} ");
                    // The bounds are written into the query as LiteDB $date JSON literals in
                    // round-trip ("o") format. Both are inclusive start-of-day UTC values, as in
                    // the range overload of RetrieveDailyEvents.
                    query.Append($"WHERE $.loggedDate >= {{\"$date\": \"{startDate.StartOfDay(DateTimeKind.Utc):o} \"}} AND ");
                    query.Append($"$.loggedDate <= {{\"$date\": \"{endDate.StartOfDay(DateTimeKind.Utc):o} \"}} AND ");
                    query.Append($"childId = @childId AND ");
                    query.Append($"COUNT($.{DetermineColumnName<T>()}[@.state = {(int)RepresentationState.Active}]) > 0 AND ");
                    query.Append($"$.state = {(int)RepresentationState.Active} " +
                                 $"ORDER BY $.loggedDate DESC");
                    // childId stays a bound parameter even though the dates are inlined.
                    var parameters = new BsonDocument { ["childId"] = childId };

                    var result = this.LiteDbFactory.RetrieveDatabaseInstance()?
                                                   .UnderlyingDatabase.Execute(query.ToString(), parameters)?
                                                   .ToList();

                    return RepositoryHelper.DeserializeResults<T>(result);
                }));
        }

        public Task<List<T>> RetrieveFilteredSubEvents<T>(string childId, DateTime date)
        {
            var fallbackPolicy = LiteDbPolicies.CreateFallbackPolicy(new List<T>());
            var retryPolicy = LiteDbPolicies.CreateRetryPolicy(3, 150);

            return fallbackPolicy
                .WrapAsync(retryPolicy)
                .ExecuteAsync(() => Task.Run(() =>
                {
                    // Matches records logged at the start of the given UTC day. There is no COUNT
                    // check, so a matching day with no active entries still yields a row whose
                    // array is empty.
                    var query = @$"SELECT $.{DetermineColumnName<T>()}[@.state = {(int)RepresentationState.Active}] FROM {nameof(DailyChildEvent)} " +
                                $"WHERE $.loggedDate = {{\"$date\": \"{date.StartOfDay(DateTimeKind.Utc):o} \"}} AND " +
                                $"childId = @childId AND $.state = {(int)RepresentationState.Active}";
                    var parameters = new BsonDocument { ["childId"] = childId };

                    var result = this.LiteDbFactory.RetrieveDatabaseInstance()?
                                                   .UnderlyingDatabase.Execute(query, parameters)?
                                                   .ToList();

                    return RepositoryHelper.DeserializeResults<T>(result);
                }));
        }

        public Task<T?> RetrieveSubEvent<T>(string dailyChildEventId, string subEventId) where T : class, new()
        {
            var fallbackPolicy = LiteDbPolicies.CreateFallbackPolicy(new T());
            var retryPolicy = LiteDbPolicies.CreateRetryPolicy(3, 150);

            return fallbackPolicy
                .WrapAsync(retryPolicy)
                .ExecuteAsync(() => Task.Run(() =>
                {
                    // Selects from the record with _id dailyChildEventId the entries whose _id
                    // equals subEventId. There is no state filter, so an entry marked deleted is
                    // returned too.
                    var query = $"SELECT $.{DetermineColumnName<T>()}[@._id = @subEventId] " +
                                $"FROM {nameof(DailyChildEvent)} " +
                                $"WHERE _id = @dailyChildEventId";
                    var parameters = new BsonDocument
                    {
                        ["subEventId"] = subEventId,
                        ["dailyChildEventId"] = dailyChildEventId
                    };

                    var result = this.LiteDbFactory.RetrieveDatabaseInstance()?
                                                   .UnderlyingDatabase.Execute(query, parameters)?
                                                   .ToList();

                    // FirstOrDefault gives null when no entry matches.
                    return RepositoryHelper.DeserializeResults<T>(result)
                                           .FirstOrDefault();
                }));
        }

        public Task<List<T>> RetrieveInProgressSubEvents<T>(string childId)
        {
            var fallbackPolicy = LiteDbPolicies.CreateFallbackPolicy(new List<T>());
            var retryPolicy = LiteDbPolicies.CreateRetryPolicy(3, 150);

            return fallbackPolicy
                .WrapAsync(retryPolicy)
                .ExecuteAsync(() => Task.Run(() =>
                {
                    // The WHERE count tests only the in-progress flag, while the selected entries
                    // must also be active. A record whose only in-progress entries are inactive
                    // therefore still yields a row with an empty array. Records come newest first.
                    var query = $"SELECT $.{DetermineColumnName<T>()}[@.{nameof(IInProgressEvent.IsInProgress).ToCamelCase()} = true AND @.state = {(int)RepresentationState.Active}] " +
                                $"FROM {nameof(DailyChildEvent)} " +
                                $"WHERE childId = @childId AND " +
                                $"COUNT($.{DetermineColumnName<T>()}[@.{nameof(IInProgressEvent.IsInProgress).ToCamelCase()} = true]) > 0 AND " +
                                $"$.state = {(int)RepresentationState.Active} " +
                                $"ORDER BY $.loggedDate DESC";
                    var parameters = new BsonDocument { ["childId"] = childId };

                    var result = this.LiteDbFactory.RetrieveDatabaseInstance()?
                                                   .UnderlyingDatabase.Execute(query, parameters)?
                                                   .ToList();

                    return RepositoryHelper.DeserializeResults<T>(result);
                }));
        }
        #endregion

        #region Column Name
        static string DetermineColumnName<T>()
        {
            // Lets the generic query methods share the Type-based mapping.
            return DetermineColumnName(typeof(T));
        }

        /// <summary>
        /// Maps each sub-event type to the camel-cased name of its array property on
        /// DailyChildEvent, which the queries use as a document field name; SleepEvent, for
        /// example, gives Sleeps after ToCamelCase. Eleven types are mapped; any other type reaches
        /// the throw, and every query above that uses a column name fails for it.
        /// </summary>
        static string DetermineColumnName(Type type)
        {
            if (type != null)
            {
                if (type == typeof(DiaperEvent)) return nameof(DailyChildEvent.Diapers).ToCamelCase();
                else if (type == typeof(BottleEvent)) return nameof(DailyChildEvent.Bottles).ToCamelCase();
                else if (type == typeof(FeedingEvent)) return nameof(DailyChildEvent.Feedings).ToCamelCase();
                else if (type == typeof(BreastFeedEvent)) return nameof(DailyChildEvent.BreastFeedings).ToCamelCase();
                else if (type == typeof(SleepEvent)) return nameof(DailyChildEvent.Sleeps).ToCamelCase();
                else if (type == typeof(HeightEvent)) return nameof(DailyChildEvent.Heights).ToCamelCase();
                else if (type == typeof(HeadCircumferenceEvent)) return nameof(DailyChildEvent.HeadCircumferences).ToCamelCase();
                else if (type == typeof(BathEvent)) return nameof(DailyChildEvent.Baths).ToCamelCase();
                else if (type == typeof(MedicineEvent)) return nameof(DailyChildEvent.Medicines).ToCamelCase();
                else if (type == typeof(WeightEvent)) return nameof(DailyChildEvent.Weights).ToCamelCase();
                else if (type == typeof(TemperatureEvent)) return nameof(DailyChildEvent.Temperatures).ToCamelCase();
            }

            throw new Exception("Unable to determine Column Name for SubEvent - " + type.Name);
        }
        #endregion
    }
}
