/*
 * Builds display-ready summaries of logged care events from two repositories, turning raw counts,
 * amounts, durations and measurements into strings in the user's preferred units. The daily
 * summary combines one child's daily event for the current local time with the active account's
 * general event. The child summary takes the last completed height, weight and head circumference.
 * The in-progress list gathers unfinished breast feeds and sleeps, and one method per event type
 * reports the last entry with its date. Missing events fall back to zero, empty strings or
 * DateTimeOffset.MinValue rather than null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ProjectHermes.Common.Representations.DailyChildEvent.SubEvents;
using ProjectHermes.Common.Representations.DailyGeneralEvent.SubEvents;
using ProjectHermes.Database;
using ProjectHermes.Infrastructure.ExtensionMethods;
using ProjectHermes.Resources;
using ProjectHermes.Services.Platform;
using VelriVik.Common.Providers;

namespace ProjectHermes.Features.Home.Summary.Models
{
	/// <summary>
	/// Fields are readonly and set once by the constructor, so no state carries between calls. Each
	/// method starts its own repository reads, waits for them and builds a new result.
	/// </summary>
	public class EventSummaryFactory : IEventSummaryFactory
	{
		private readonly IDailyChildEventRepository _dailyChildEventRepository;
		private readonly IDailyGeneralEventRepository _dailyGeneralEventRepository;
		/// <summary>
		/// Preferences supply the active account id for general events and the units used for
		/// volume, temperature, weight and length formatting.
		/// </summary>
		private readonly IPreferencesService _preferencesService;

		public EventSummaryFactory(
			IDailyChildEventRepository dailyChildEventRepository,
			IDailyGeneralEventRepository dailyGeneralEventRepository,
			IPreferencesService preferencesService)
		{
			this._dailyChildEventRepository = dailyChildEventRepository;
			this._dailyGeneralEventRepository = dailyGeneralEventRepository;
			this._preferencesService = preferencesService;
		}

		public async Task<DailySummary> CreateDailySummary(string childId)
		{
			// Both reads are keyed on the current time converted to local time. SystemTime is read
			// separately for each of the two calls.
			var childEventTask = this._dailyChildEventRepository.RetrieveDailyEvent(SystemTime.UtcNow.LocalDateTime, childId);
			var generalEventTask = this._dailyGeneralEventRepository.RetrieveGeneralEvent(_preferencesService.ActiveAccountId, SystemTime.UtcNow.LocalDateTime);

			// Both tasks are started before the await so the reads overlap. After WhenAll, every
			// .Result below is already complete and does not block. If either read faults, WhenAll
			// rethrows and no summary is built.
			await Task.WhenAll(generalEventTask, childEventTask).ConfigureAwait(false);

			// Only entries in the Active state count toward any total; wet and dirty are flags,
			// so a nappy that is both counts in each sub-total.
			int diaperCount = childEventTask.Result.Diapers.Count(x => x.State == ProjectHermes.Common.Representations.Enums.RepresentationState.Active);
			int wetDiaperCount = childEventTask.Result.Diapers.Count(x => x.State == ProjectHermes.Common.Representations.Enums.RepresentationState.Active && x.DiaperState.HasFlag(ProjectHermes.Common.Representations.Enums.DiaperState.Wet));
			int dirtyDiaperCount = childEventTask.Result.Diapers.Count(x => x.State == ProjectHermes.Common.Representations.Enums.RepresentationState.Active && x.DiaperState.HasFlag(ProjectHermes.Common.Representations.Enums.DiaperState.Dirty));

			int bottleCount = childEventTask.Result.Bottles.Count(x => x.State == ProjectHermes.Common.Representations.Enums.RepresentationState.Active);
			// With no active bottles the sum is 0, which is still formatted in the preferred
			// volume unit, so the text is never empty.
			string bottleVolume = childEventTask.Result.Bottles
				.Where(x => x.State == ProjectHermes.Common.Representations.Enums.RepresentationState.Active).Sum(x => x.AmountDrunk)
				.ToPreferredFormattedVolume(_preferencesService.UnitOfMeasureVolume);

			int feedingCount = childEventTask.Result.Feedings.Count(x => x.State == ProjectHermes.Common.Representations.Enums.RepresentationState.Active);
			int medicineCount = childEventTask.Result.Medicines.Count(x => x.State == ProjectHermes.Common.Representations.Enums.RepresentationState.Active);
			int bathCount = childEventTask.Result.Baths.Count(x => x.State == ProjectHermes.Common.Representations.Enums.RepresentationState.Active);
			int temperatureCount = childEventTask.Result.Temperatures.Count(x => x.State == ProjectHermes.Common.Representations.Enums.RepresentationState.Active);
			// DefaultIfEmpty stops Average from throwing on an empty sequence. With no active
			// readings it yields one null, which maps to 0, so the average is 0. With readings
			// 37.0 and 38.0 the average is 37.5, which is then formatted and inserted into the
			// resource template.
			string averageTemperature = string.Format(MobileResources.EventSummaryTemperatureAverage,
				childEventTask.Result.Temperatures.Where(x => x.State == ProjectHermes.Common.Representations.Enums.RepresentationState.Active)
					.DefaultIfEmpty().Average(x => x?.Temperature ?? 0).ToPreferredFormattedTemperature(_preferencesService.UnitOfMeasureTemperature));
			// Breast feeds and sleeps still in progress are left out of both the count and the
			// duration, so these totals cover only finished sessions.
			int breastFeedCount = childEventTask.Result.BreastFeedings.Count(x => x.State == ProjectHermes.Common.Representations.Enums.RepresentationState.Active && x.IsInProgress == false);
			// Durations are summed as seconds and shown as hh:mm:ss. For example, left 600 plus
			// right 900 gives 1500 seconds, shown as 00:25:00. The hh field is the hours component
			// of the TimeSpan, so whole days do not appear in the text.
			string breastFeedDuration = TimeSpan.FromSeconds(childEventTask.Result.BreastFeedings
				.Where(x => x.State == ProjectHermes.Common.Representations.Enums.RepresentationState.Active && x.IsInProgress == false)
				.Sum(x => x.LeftBreastDuration + x.RightBreastDuration)).ToString(@"hh\:mm\:ss");
			int sleepCount = childEventTask.Result.Sleeps.Count(x => x.State == ProjectHermes.Common.Representations.Enums.RepresentationState.Active && x.IsInProgress == false);
			string sleepDuration = TimeSpan.FromSeconds(childEventTask.Result.Sleeps
				.Where(x => x.State == ProjectHermes.Common.Representations.Enums.RepresentationState.Active && x.IsInProgress == false).Sum(x => x.Duration)).ToString(@"hh\:mm\:ss");

			// Pumps come from the account-wide general event rather than the child's event. Each
			// active pump contributes its left plus right amount to the volume.
			int pumpCount = generalEventTask.Result.Pumps.Count(x => x.State == ProjectHermes.Common.Representations.Enums.RepresentationState.Active);
			string pumpVolume = generalEventTask.Result.Pumps.Where(x => x.State == ProjectHermes.Common.Representations.Enums.RepresentationState.Active)
				.Sum(x => x.LeftBreastAmount + x.RightBreastAmount).ToPreferredFormattedVolume(_preferencesService.UnitOfMeasureVolume);

			// Arguments are positional and must follow the DailySummary constructor order: pump
			// values come before breast feed values, and the bath count comes last.
			return new DailySummary(diaperCount, wetDiaperCount, dirtyDiaperCount, bottleCount, bottleVolume, feedingCount, medicineCount, temperatureCount, averageTemperature, pumpCount, pumpVolume, breastFeedCount, breastFeedDuration, sleepCount, sleepDuration, bathCount);
		}

		public async Task<ChildSummary> CreateChildSummary(string childId)
		{
			// The three last-completed reads run concurrently. Any of them may yield null when
			// nothing has been logged.
			var heightEventTask = this._dailyChildEventRepository.RetrieveLastCompletedSubEvent<HeightEvent>(childId);
			var weightEventTask = this._dailyChildEventRepository.RetrieveLastCompletedSubEvent<WeightEvent>(childId);
			var hcEventTask = this._dailyChildEventRepository.RetrieveLastCompletedSubEvent<HeadCircumferenceEvent>(childId);

			await Task.WhenAll(heightEventTask, weightEventTask, hcEventTask).ConfigureAwait(false);

			// A measurement string is empty when there is no event or its value is zero or less.
			// On a null result the lifted comparison null > 0 is false. Dates are converted to
			// local time in short date form, or are empty when there is no event.
			return new ChildSummary(weightEventTask.Result?.Weight > 0 ? weightEventTask.Result?.Weight.ToPreferredFormattedWeight(_preferencesService.UnitOfMeasureWeight) : "",
				heightEventTask.Result?.Height > 0 ? heightEventTask.Result?.Height.ToPreferredFormattedLength(_preferencesService.UnitOfMeasureLength) : "",
				hcEventTask.Result?.HeadCircumference > 0 ?
					hcEventTask.Result?.HeadCircumference.ToPreferredFormattedLength(_preferencesService.UnitOfMeasureLength) : "",
				weightEventTask.Result?.LoggedDate.LocalDateTime.ToShortDateString() ?? "",
				heightEventTask.Result?.LoggedDate.LocalDateTime.ToShortDateString() ?? "",
				hcEventTask.Result?.LoggedDate.LocalDateTime.ToShortDateString() ?? "");
		}

		public async Task<IList<InProgressEventSummary>> CreateInProgressSummary(string childId)
		{
			var inProgressBreastFeedsTask =
				this._dailyChildEventRepository.RetrieveInProgressSubEvents<BreastFeedEvent>(childId);
			var inProgressSleepingTask = this._dailyChildEventRepository.RetrieveInProgressSubEvents<SleepEvent>(childId);

			await Task.WhenAll(inProgressBreastFeedsTask, inProgressSleepingTask).ConfigureAwait(false);

			// Breast feeds are added before sleeps, so the returned list is grouped in that order.
			// Within each group the repository's order is kept, and an empty list is returned when
			// neither kind is in progress.
			var summaries = new List<InProgressEventSummary>();
			summaries.AddRange(inProgressBreastFeedsTask.Result
				.Select(x => new InProgressEventSummary(x)));
			summaries.AddRange(inProgressSleepingTask.Result
				.Select(x => new InProgressEventSummary(x)));

			return summaries;
		}

		public async Task<EventSummary> CreateForDiaperEvent(string childId)
		{
			var lastDiaperEvent = await this._dailyChildEventRepository
				.RetrieveLastCompletedSubEvent<DiaperEvent>(childId).ConfigureAwait(false);

			// A missing event is reported with DateTimeOffset.MinValue, a fallback that every
			// CreateFor method below repeats.
			var date = lastDiaperEvent?.LoggedDate ?? DateTimeOffset.MinValue;

			// The data text stays empty when no diaper event exists. Otherwise it starts as a
			// default string and is replaced according to the flags.
			string data = "";
			if (lastDiaperEvent != null)
			{
				data = "\ue905";
				// The combined check must run first, because a nappy that is both wet and dirty
				// would otherwise match the dirty-only branch. If neither flag is set, the default
				// string assigned above remains.
				if (lastDiaperEvent.DiaperState.HasFlag(ProjectHermes.Common.Representations.Enums.DiaperState.Dirty) && lastDiaperEvent.DiaperState.HasFlag(ProjectHermes.Common.Representations.Enums.DiaperState.Wet))
				{
					data = "\ue907 \ue906";
				}
				else if (lastDiaperEvent.DiaperState.HasFlag(ProjectHermes.Common.Representations.Enums.DiaperState.Dirty))
				{
					data = "\ue906";
				}
				else if (lastDiaperEvent.DiaperState.HasFlag(ProjectHermes.Common.Representations.Enums.DiaperState.Wet))
				{
					data = "\ue907";
				}
			}

			// The second argument is fixed for this event type and does not depend on the flags or
			// on whether an event exists.
			return new EventSummary(typeof(DiaperEvent), "\ue905", date, data);
		}

		public async Task<EventSummary> CreateForBottleEvent(string childId)
		{
			var lastBottleEvent = await this._dailyChildEventRepository
				.RetrieveLastCompletedSubEvent<BottleEvent>(childId).ConfigureAwait(false);

			var date = lastBottleEvent?.LoggedDate ?? DateTimeOffset.MinValue;

			// With no bottle event the amount falls back to 0 and is still formatted in the
			// preferred unit, so the data text is never empty.
			string data = (lastBottleEvent?.AmountDrunk ?? 0).ToPreferredFormattedVolume(this._preferencesService.UnitOfMeasureVolume);

			return new EventSummary(typeof(BottleEvent), "\ue900", date, data);
		}

		public async Task<EventSummary> CreateForBreastFeedEvent(string childId)
		{
			var lastBreastFeedEvent = await this._dailyChildEventRepository
				.RetrieveLastCompletedSubEvent<BreastFeedEvent>(childId).ConfigureAwait(false);

			var date = lastBreastFeedEvent?.LoggedDate ?? DateTimeOffset.MinValue;

			// Each side falls back to 0 on its own. Left 300 plus right 120 gives 420 seconds,
			// shown after the fixed prefix as 00:07:00.
			string data = $"\ue92d {TimeSpan.FromSeconds((lastBreastFeedEvent?.LeftBreastDuration ?? 0) + (lastBreastFeedEvent?.RightBreastDuration ?? 0)).ToString(@"hh\:mm\:ss")}";

			return new EventSummary(typeof(BreastFeedEvent), "\ue921", date, data);
		}

		public async Task<EventSummary> CreateForSleepingEvent(string childId)
		{
			var lastSleepEvent = await this._dailyChildEventRepository
				.RetrieveLastCompletedSubEvent<SleepEvent>(childId).ConfigureAwait(false);

			var date = lastSleepEvent?.LoggedDate ?? DateTimeOffset.MinValue;

			// A missing sleep gives 0 seconds, so the text reads the prefix followed by 00:00:00
			// rather than being empty.
			string data = $"\ue92d {TimeSpan.FromSeconds(lastSleepEvent?.Duration ?? 0).ToString(@"hh\:mm\:ss")}";

			return new EventSummary(typeof(SleepEvent), "\ue90c", date, data);
		}

		public async Task<EventSummary> CreateForFeedingEvent(string childId)
		{
			var lastFeedEvent = await this._dailyChildEventRepository
				.RetrieveLastCompletedSubEvent<FeedingEvent>(childId).ConfigureAwait(false);

			var date = lastFeedEvent?.LoggedDate ?? DateTimeOffset.MinValue;

			// Only the date is reported for feedings; the data text is always empty.
			return new EventSummary(typeof(FeedingEvent), "\ue909", date, "");
		}

		public async Task<EventSummary> CreateForMedicineEvent(string childId)
		{
			var lastMedicineEvent = await this._dailyChildEventRepository
				.RetrieveLastCompletedSubEvent<MedicineEvent>(childId).ConfigureAwait(false);

			var date = lastMedicineEvent?.LoggedDate ?? DateTimeOffset.MinValue;

			return new EventSummary(typeof(MedicineEvent), "\ue90b", date, "");
		}

		public async Task<EventSummary> CreateForTemperatureEvent(string childId)
		{
			var lastTemperatureEvent = await this._dailyChildEventRepository
				.RetrieveLastCompletedSubEvent<TemperatureEvent>(childId).ConfigureAwait(false);

			var date = lastTemperatureEvent?.LoggedDate ?? DateTimeOffset.MinValue;

			// A missing event formats a temperature of 0 in the preferred unit instead of leaving
			// the text empty.
			var data = (lastTemperatureEvent?.Temperature ?? 0).ToPreferredFormattedTemperature(_preferencesService.UnitOfMeasureTemperature);

			return new EventSummary(typeof(TemperatureEvent), "\ue904", date, data);
		}

		public async Task<EventSummary> CreateForHeadCircumferenceEvent(string childId)
		{
			var lastHCEvent = await this._dailyChildEventRepository
				.RetrieveLastCompletedSubEvent<HeadCircumferenceEvent>(childId).ConfigureAwait(false);

			var date = lastHCEvent?.LoggedDate ?? DateTimeOffset.MinValue;

			// Head circumference is formatted with the length unit, the same unit used for height
			// in the child summary.
			var data = (lastHCEvent?.HeadCircumference ?? 0).ToPreferredFormattedLength(_preferencesService.UnitOfMeasureLength);

			return new EventSummary(typeof(HeadCircumferenceEvent), "\uE91D", date, data);
		}

		public async Task<EventSummary> CreateForBathEvent(string childId)
		{
			var lastBathEvent = await this._dailyChildEventRepository.RetrieveLastCompletedSubEvent<BathEvent>(childId).ConfigureAwait(false);

			var date = lastBathEvent?.LoggedDate ?? DateTimeOffset.MinValue;

			// Like feedings and medicines, baths report only the date and an empty data string.
			return new EventSummary(typeof(BathEvent), "\ue90d", date, "");
		}

		/// <summary>
		/// Unlike the child-event methods, this one is keyed on an account id and calls
		/// RetrieveLastSubEvent rather than the completed-only retrieval.
		/// </summary>
		public async Task<EventSummary> CreateForPumpEvent(string accountId)
		{
			var lastPumpEvent = await this._dailyGeneralEventRepository
				.RetrieveLastSubEvent<PumpEvent>(accountId).ConfigureAwait(false);

			var date = lastPumpEvent?.LoggedDate ?? DateTimeOffset.MinValue;

			// Left and right amounts each default to 0, so a missing pump formats as a zero
			// volume. For example, 60 plus 45 gives 105 before unit formatting.
			string data = ((lastPumpEvent?.LeftBreastAmount ?? 0) + (lastPumpEvent?.RightBreastAmount ?? 0))
				.ToPreferredFormattedVolume(_preferencesService.UnitOfMeasureVolume);

			return new EventSummary(typeof(PumpEvent), "\ue908", date, data);
		}
	}
}
