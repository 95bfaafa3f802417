/*
 * Keeps one DailyGeneralEvent document per account and day in LiteDB and answers date, sync and
 * sub-event queries over those documents. Every public method runs its work through a Polly
 * fallback policy wrapped around a retry policy from LiteDbPolicies, so retries run inside the
 * fallback. Each fallback is given the method's default result, such as the item, 0, an empty list
 * or a MinValue date. Writes go through BaseRepository and then publish a
 * "DailyGeneralEventsModified" message through Xamarin.Forms MessagingCenter, listing the dates
 * they touched. Sub-event queries use LiteDB SQL over the array chosen by DetermineColumnName and
 * keep only items and documents whose state is 0.
 */
using LiteDB;
using Polly;
using ProjectHermes.Common.Representations.DailyGeneralEvent;
using ProjectHermes.Common.Representations.DailyGeneralEvent.SubEvents;
using ProjectHermes.Infrastructure.Messaging;
using Serilog;
using VelriVik.Common.ExtensionMethods;
using VelriVik.Common.Providers;
using VelriVik.Database.LiteDB;
using VelriVik.Database.LiteDB.Infrastructure;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace ProjectHermes.Database
{
	/// <summary>
	/// Reads use either the BaseRepository Retrieve predicate, LiteCollection, or raw SQL on the
	/// database returned by LiteDbFactory; a null database or collection gives the empty result.
	/// </summary>
	public class DailyGeneralEventRepository : BaseRepository<DailyGeneralEvent>, IDailyGeneralEventRepository
	{
		public DailyGeneralEventRepository(ILiteDbFactory liteDbFactory) : base(liteDbFactory)
		{
		}

		public override Task<DailyGeneralEvent> CreateOrUpdate(DailyGeneralEvent item)
		{
			return LiteDbPolicies.CreateFallbackPolicy(item)
				.WrapAsync(LiteDbPolicies.CreateRetryPolicy())
				.ExecuteAsync(async () =>
		{
			// The change message is sent only after the base write completes, so subscribers that
			// re-read the day see the stored data.
			var response = await base.CreateOrUpdate(item).ConfigureAwait(false);

			MessagingCenter.Send(this, "DailyGeneralEventsModified",
				new DailyGeneralEventsModifiedMessage(new List<DateTime> { item.LoggedDate.Date }));

			// If the base call returns null, the caller still gets the item it passed in.
			return response ?? item;
		});
		}

		public override Task<int> CreateOrUpdate(IEnumerable<DailyGeneralEvent> items)
		{
			return LiteDbPolicies.CreateFallbackPolicy(0)
				.WrapAsync(LiteDbPolicies.CreateRetryPolicy())
				.ExecuteAsync(async () =>
				{
					// Materialising once means a lazy sequence is enumerated only one time, for
					// both the write and the list of dates in the message.
					var generalEvents = items.ToList();

					// An empty batch returns 0 without touching the database or sending a message.
					if (generalEvents.Any() is false)
					{
						return await Task.FromResult(0);
					}

					var response = await base.CreateOrUpdate(generalEvents).ConfigureAwait(false);

					MessagingCenter.Send(this, "DailyGeneralEventsModified",
						new DailyGeneralEventsModifiedMessage(generalEvents.Select(x => x.LoggedDate.Date).ToList()));

					return response;
				});
		}

		public async Task<IList<DailyGeneralEvent>> RetrieveEventsToSync(string accountId, DateTimeOffset lastSyncDate)
		{
			return await LiteDbPolicies.CreateFallbackPolicy(new List<DailyGeneralEvent>())
				.WrapAsync(LiteDbPolicies.CreateRetryPolicy())
				.ExecuteAsync(async () => (await base.Retrieve(x => x.UpdatedDate >= lastSyncDate && x.AccountId == accountId)
					.ConfigureAwait(false)).ToList());
		}

		public async Task<int> Delete(System.Linq.Expressions.Expression<Func<DailyGeneralEvent, bool>> deletePredicate)
		{
			return await LiteDbPolicies.CreateFallbackPolicy(0)
				.WrapAsync(LiteDbPolicies.CreateRetryPolicy())
				.ExecuteAsync(async () =>
				{
					var dbCollection = LiteDbFactory.RetrieveDatabaseInstance()?.GetCollection<DailyGeneralEvent>();

					// With no database instance, nothing is deleted and the count is 0.
					return dbCollection is null
						? 0
						: await dbCollection.DeleteManyAsync(deletePredicate);
				});
		}

		public Task<DateTime> GetMinimumLoggedDate(string accountId)
		{
			return LiteDbPolicies.CreateFallbackPolicy(DateTime.MinValue)
				.WrapAsync(LiteDbPolicies.CreateRetryPolicy())
				.ExecuteAsync(async () =>
				{
					// The account id goes in as the @accountId parameter, and the field name is
					// the camel-cased property name to match the stored document.
					var response = LiteDbFactory.RetrieveDatabaseInstance()?
					 .UnderlyingDatabase.Execute(
					 $"SELECT MIN(*.loggedDate) FROM DailyGeneralEvent WHERE $.{nameof(DailyGeneralEvent.AccountId).ToCamelCase()} = @accountId",
					 new BsonDocument { ["accountId"] = accountId })
					 ?.SingleOrDefault()?
					 .AsDocument;

					var bsonDate = RepositoryHelper.BsonDocumentToDate(response);

					return await Task.FromResult(bsonDate);
				});
		}

		public async Task<DateTimeOffset> RetrieveLastUpdatedDate()
		{
			return await LiteDbPolicies.CreateFallbackPolicy(DateTimeOffset.MinValue)
				.WrapAsync(LiteDbPolicies.CreateRetryPolicy())
				.ExecuteAsync(async () =>
			{
				// LiteCollection comes from the base class and may be null, which gives MinValue.
				if (LiteCollection is null)
				{
					return DateTimeOffset.MinValue;
				}

				// The count is checked first, so an empty collection returns MinValue instead of
				// calling MaxAsync on no rows.
				return await LiteCollection.CountAsync() > 0
					? await LiteCollection.MaxAsync(x => x.UpdatedDate)
					: DateTimeOffset.MinValue;
			});
		}

		public async Task<DailyGeneralEvent> RetrieveGeneralEvent(string accountId, DateTime eventDate)
		{
			return await LiteDbPolicies.CreateFallbackPolicy(new DailyGeneralEvent())
				.WrapAsync(LiteDbPolicies.CreateRetryPolicy())
				.ExecuteAsync(async () =>
				{
					// The lookup compares LoggedDate with eventDate.StartOfDay(), so it matches
					// only documents whose LoggedDate was stored as that same start-of-day value.
					var response = (await base.Retrieve(x => x.LoggedDate == eventDate.StartOfDay()
								   && x.AccountId == accountId)
							.ConfigureAwait(false))
							 ?.FirstOrDefault();

					if (response is null)
					{
						// A missing day is logged as an error, but the method still returns a
						// value rather than null.
						Log.Error(new Exception($"DailyGeneralEvent not found for day : {eventDate.Date} - {accountId}"), "DailyGeneralEventRepository - Day Not Found - {Date} {AccountId}",
							eventDate, accountId);

						// This new event is built in memory and not saved here; saving it is left
						// to the caller through CreateOrUpdate.
						return new DailyGeneralEvent(accountId, eventDate.Date, SystemTime.UtcNow, "");
					}

					return response;
				});
		}

		public async Task<IList<DailyGeneralEvent>> RetrieveGeneralEvents(string accountId, IList<DateTime> eventDates)
		{
			return await LiteDbPolicies.CreateFallbackPolicy(new List<DailyGeneralEvent>())
				.WrapAsync(LiteDbPolicies.CreateRetryPolicy())
				.ExecuteAsync(async () =>
				{
					// Distinct runs before StartOfDay, so 09:00 and 17:00 on one day survive as
					// two entries; this only repeats a value in the Contains list and does not
					// duplicate results.
					var startOfDayDates = eventDates.Distinct()
						.Select(x => x.StartOfDay())
						.ToList();

					return (await base.Retrieve(x => startOfDayDates.Contains(x.LoggedDate)
						&& x.AccountId == accountId)
						.ConfigureAwait(false))
						.ToList();
				});
		}

		public async Task<IList<DailyGeneralEvent>> RetrieveGeneralEvents(string accountId, DateTime startDate, DateTime endDate)
		{
			return await LiteDbPolicies.CreateFallbackPolicy(new List<DailyGeneralEvent>())
				.WrapAsync(LiteDbPolicies.CreateRetryPolicy())
				.ExecuteAsync(async () =>
				{
					// Both bounds are inclusive and normalised with StartOfDay, so a range from
					// one day to the same day returns that day's document.
					return (await base.Retrieve(x => x.LoggedDate >= startDate.StartOfDay()
							&& x.LoggedDate <= endDate.StartOfDay()
							&& x.AccountId == accountId)
						.ConfigureAwait(false))
						?.ToList() ?? new List<DailyGeneralEvent>();
				});
		}

		public Task<DateTime> RetrieveLastLoggedDate(string accountId)
		{
			return LiteDbPolicies.CreateFallbackPolicy(DateTime.MinValue)
				.WrapAsync(LiteDbPolicies.CreateRetryPolicy())
				.ExecuteAsync(() =>
				 {
					 // Execute runs synchronously, so Task.Run moves the SQL query onto the thread
					 // pool to give the policy a task.
					 return Task.Run(() =>
					 {
						 var response = LiteDbFactory.RetrieveDatabaseInstance()?
						 .UnderlyingDatabase.Execute($"SELECT MAX(*.loggedDate) FROM DailyGeneralEvent WHERE $.{nameof(DailyGeneralEvent.AccountId).ToCamelCase()} = @accountId",
							 new BsonDocument { ["accountId"] = accountId })
						 ?.SingleOrDefault()?
						 .AsDocument;

						 return RepositoryHelper.BsonDocumentToDate(response);
					 });
				 });
		}

		public async Task<List<DateTime>> RetrieveLoggedDates(string accountId)
		{
			return await LiteDbPolicies.CreateFallbackPolicy(new List<DateTime>())
			.WrapAsync(LiteDbPolicies.CreateRetryPolicy())
			.ExecuteAsync(async () =>
			{
				// A null collection gives an empty list instead of an exception.
				if (LiteCollection is null)
				{
					return new List<DateTime>();
				}

				// Only LoggedDate is projected, in the collection's own order, with no sorting
				// applied.
				return await LiteCollection.Query()
								.Where(x => x.AccountId == accountId)
								.Select(x => x.LoggedDate)
								.ToListAsync();
			});
		}

		public Task<DateTimeOffset> RetrieveLastCompletedSubEventDate<T>(string accountId)
		{
			// The type argument only selects the sub-event array through DetermineColumnName.
			return RetrieveLastSubEventDate(accountId, typeof(T));
		}

		public Task<DateTimeOffset> RetrieveLastSubEventDate(string accountId, Type type)
		{
			return LiteDbPolicies.CreateFallbackPolicy(DateTimeOffset.MinValue)
							.WrapAsync(LiteDbPolicies.CreateRetryPolicy())
							.ExecuteAsync(() =>
								 {
									 return Task.Run(() =>
									 {
										 // The MAX aggregate runs over the loggedDate values of
										 // state-0 sub-events, taken from the account's state-0
										 // documents that have at least one such sub-event.
										 var dbCommand = $"SELECT MAX(*.{DetermineColumnName(type)}[@.state = 0].loggedDate) " +
																		 $"FROM DailyGeneralEvent WHERE COUNT($.{DetermineColumnName(type)}[@.state = 0]) > 0 " +
																		$"AND $.{nameof(DailyGeneralEvent.AccountId).ToCamelCase()} = @accountId " +
																		"AND $.state = 0 " +
																		"ORDER BY $.loggedDate DESC LIMIT 1";
										 var response = LiteDbFactory.RetrieveDatabaseInstance()?
										 .UnderlyingDatabase.Execute(dbCommand, new BsonDocument { ["accountId"] = accountId })?
										 .SingleOrDefault()?
										 .AsDocument;

										 // No row, or a row without values, gives MinValue.
										 if (response is null || response.Values.Count == 0)
										 {
											 return DateTimeOffset.MinValue;
										 }

										 var bsonValue = response.Values.First();
										 // A first value that is not a date, for example a null
										 // when nothing matched, also gives MinValue.
										 return bsonValue.IsDateTime ? bsonValue.AsDateTime : DateTimeOffset.MinValue;
									 });
								 });
		}

		public Task<T> RetrieveLastSubEvent<T>(string accountId) where T : new()
		{
			return LiteDbPolicies.CreateFallbackPolicy(new T())
							.WrapAsync(LiteDbPolicies.CreateRetryPolicy())
							.ExecuteAsync(() =>
							{
								return Task.Run(() =>
								{
									var response = LiteDbFactory.RetrieveDatabaseInstance()?
									 .UnderlyingDatabase.Execute($"SELECT FIRST(SORT(*.{DetermineColumnName<T>()}[@.state = 0] => @.loggedDate, 'DESC')) FROM DailyGeneralEvent " +
											$"WHERE COUNT($.{DetermineColumnName<T>()}[@.state = 0]) > 0  " +
											$"AND $.{nameof(DailyGeneralEvent.AccountId).ToCamelCase()} = @accountId " +
											"AND $.state = 0 " +
											"ORDER BY $.loggedDate DESC LIMIT 1",
											new BsonDocument { ["accountId"] = accountId })?
									 .SingleOrDefault()?
									 .AsDocument;

									if (response is null || response.Values.Count == 0)
									{
										// On an empty result this returns default(T), which is
										// null for reference types, not the new T() held by the
										// fallback.
										return default;
									}

									return response.Values
									.Where(x => x.IsDocument)
									.Select(x => x.AsDocument)
									.Select(currentDocument => BsonMapper.Global.ToObject<T>(currentDocument))
								.FirstOrDefault();
								});
							});
		}

		public Task<List<T>> RetrieveFilteredSubEvents<T>(string accountId, int amount, int skip)
		{
			return LiteDbPolicies.CreateFallbackPolicy(new List<T>())
				.WrapAsync(LiteDbPolicies.CreateRetryPolicy())
				.ExecuteAsync(() =>
				{
					return Task.Run(() =>
					{
						var response = LiteDbFactory.RetrieveDatabaseInstance()?
						.UnderlyingDatabase.Execute($"SELECT $.{DetermineColumnName(typeof(T))}[@.state = 0] " +
										$"FROM {nameof(DailyGeneralEvent)} " +
										$"WHERE COUNT($.{DetermineColumnName(typeof(T))}[@.state = 0]) > 0 " +
										$"AND $.{nameof(DailyGeneralEvent.AccountId).ToCamelCase()} = @accountId " +
										"AND $.state = 0 " +
										"ORDER BY $.loggedDate DESC " +
										$"LIMIT {amount} OFFSET {skip}",
										new BsonDocument { ["accountId"] = accountId })?
						.ToList();

						return RepositoryHelper.DeserializeResults<T>(response);
					});
				});
		}

		public Task<List<T>> RetrieveFilteredSubEvents<T>(string accountId, DateTime startDate, DateTime endDate)
		{
			return LiteDbPolicies.CreateFallbackPolicy(new List<T>())
				.WrapAsync(LiteDbPolicies.CreateRetryPolicy())
				.ExecuteAsync(() =>
				{
					return Task.Run(() =>
					{
						var response = LiteDbFactory.RetrieveDatabaseInstance()?
						.UnderlyingDatabase.Execute($"SELECT SORT(*.{DetermineColumnName(typeof(T))}[@.state = 0] => @.loggedDate, 'DESC') FROM DailyGeneralEvent " +
								$"WHERE $.loggedDate >= {{\"$date\": \"{startDate.StartOfDay():o} \"}} AND " +
								$"$.loggedDate <= {{\"$date\": \"{endDate.StartOfDay():o} \"}} AND " +
								$"COUNT($.{DetermineColumnName(typeof(T))}[@.state = 0]) > 0 " +
								$"AND $.{nameof(DailyGeneralEvent.AccountId).ToCamelCase()} = @accountId " +
								"AND $.state = 0 " +
								"ORDER BY $.loggedDate DESC",
								new BsonDocument { ["accountId"] = accountId })?
						.ToList();

						return RepositoryHelper.DeserializeResults<T>(response);
					});
				});
		}

		public Task<List<T>> RetrieveAllSubEvents<T>(string accountId)
		{
			return LiteDbPolicies.CreateFallbackPolicy(new List<T>())
							.WrapAsync(LiteDbPolicies.CreateRetryPolicy())
			.ExecuteAsync(() =>
			{
				return Task.Run(() =>
				{
					var response = LiteDbFactory.RetrieveDatabaseInstance()?
					.UnderlyingDatabase.Execute($"SELECT SORT(*.{DetermineColumnName<T>()}[@.state = 0] => @.loggedDate, 'DESC') FROM DailyGeneralEvent " +
							$"WHERE COUNT($.{DetermineColumnName<T>()}[@.state = 0]) > 0 " +
							$"AND $.{nameof(DailyGeneralEvent.AccountId).ToCamelCase()} = @accountId " +
							"AND $.state = 0 " +
							"ORDER BY $.loggedDate DESC",
							new BsonDocument { ["accountId"] = accountId })?
					.ToList();

					return RepositoryHelper.DeserializeResults<T>(response);
				});
			});
		}

		public async Task<List<T>> RetrieveFilteredSubEvents<T>(string childId, IEnumerable<DateTime> dates)
		{
			return await LiteDbPolicies.CreateFallbackPolicy(new List<T>())
						.WrapAsync(LiteDbPolicies.CreateRetryPolicy())
						.ExecuteAsync(async () =>
			{
				// A blank id returns an empty list without running any query.
				if (string.IsNullOrWhiteSpace(childId))
				{
					return new List<T>();
				}

				var responseList = new List<T>();

				// One per-date query starts for each date, and they run concurrently; each of
				// those calls carries its own fallback and retry policies.
				var tasks = dates.Select(async eventDate =>
					await RetrieveFilteredSubEvents<T>(childId, eventDate)).ToList();

				await Task.WhenAll(tasks).ConfigureAwait(false);

				// Reading Result is safe here because WhenAll has already completed every task.
				// Results are appended in the order the dates were given, not sorted by date.
				foreach (var result in tasks)
				{
					responseList.AddRange(result.Result);
				}

				return responseList;
			});
		}

		public Task<List<T>> RetrieveFilteredSubEvents<T>(string accountId, DateTime date)
		{
			return LiteDbPolicies.CreateFallbackPolicy(new List<T>())
							.WrapAsync(LiteDbPolicies.CreateRetryPolicy())
							.ExecuteAsync(() =>
							{
								return Task.Run(() =>
								{
									var response = LiteDbFactory.RetrieveDatabaseInstance()?
									.UnderlyingDatabase.Execute($"SELECT $.{DetermineColumnName(typeof(T))}[@.state = 0] " +
										$"FROM {nameof(DailyGeneralEvent)} " +
										$"WHERE $.loggedDate = {{\"$date\": \"{date.StartOfDay():o} \"}} AND " +
										$"$.{nameof(DailyGeneralEvent.AccountId).ToCamelCase()} = @accountId " +
										"AND $.state = 0",
										new BsonDocument { ["accountId"] = accountId }).ToList();

									return RepositoryHelper.DeserializeResults<T>(response);
								});
							});
		}

		public Task<T> RetrieveSubEvent<T>(string dailyGeneralEventId, string subEventId) where T : class, new()
		{
			return LiteDbPolicies.CreateFallbackPolicy(new T())
							.WrapAsync(LiteDbPolicies.CreateRetryPolicy())
							.ExecuteAsync(() =>
							{
								return Task.Run(() =>
								{
									var response = LiteDbFactory.RetrieveDatabaseInstance()
									?.UnderlyingDatabase.Execute($"SELECT $.{DetermineColumnName<T>()}[@._id = @subEventId] FROM {nameof(DailyGeneralEvent)} WHERE _id = @dailyGeneralEventId",
										new BsonDocument { ["subEventId"] = subEventId, ["dailyGeneralEventId"] = dailyGeneralEventId })
									?.ToList();

									// If no sub-event matches, FirstOrDefault gives null because T
									// is a class.
									return RepositoryHelper.DeserializeResults<T>(response).FirstOrDefault();
								});
							});
		}

		public Task<int> CountSubEvent<T>(string accountId)
		{
			return LiteDbPolicies.CreateFallbackPolicy(0)
							.WrapAsync(LiteDbPolicies.CreateRetryPolicy())
							.ExecuteAsync(() =>
								 {
									 return Task.Run(() =>
									 {
										 var response = LiteDbFactory.RetrieveDatabaseInstance()?
										 .UnderlyingDatabase.Execute($"SELECT COUNT(*.{DetermineColumnName<T>()}[@.state = 0]) " +
										 $"FROM {nameof(DailyGeneralEvent)} WHERE $.{nameof(DailyGeneralEvent.AccountId).ToCamelCase()} = @accountId AND $.state = 0",
										 new BsonDocument { ["accountId"] = accountId })
										 ?.SingleOrDefault()?
										 .AsDocument;

										 if (response is null || response.Values.Count == 0)
										 {
											 return 0;
										 }

										 var bsonValue = response.Values.First();

										 // Any result that is not an Int32 is reported as 0.
										 return bsonValue.IsInt32 ? bsonValue.AsInt32 : 0;
									 });
								 });
		}

		private static string DetermineColumnName<T>()
		{
			return DetermineColumnName(typeof(T));
		}

		/// <summary>
		/// Only PumpEvent is mapped, to the camel-cased "pumps" array. Any other type throws, and
		/// because callers invoke this inside the policy-wrapped work, the exception is raised
		/// there rather than before the policies run.
		/// </summary>
		private static string DetermineColumnName(Type type)
		{
			if (type == typeof(PumpEvent))
			{
				return nameof(DailyGeneralEvent.Pumps).ToCamelCase();
			}

			throw new Exception($"Unable to determine Column Name for SubEvent - {type.Name}");
		}
	}
}
