/*
 * Turns sleep events into statistics for display. OnEventDataChanged recomputes everything from
 * EventData, StartDate and EndDate: two chart series (completed sleeps per bucket, and hours slept
 * per bucket), a count, an average gap and an average duration. Each property raises a change
 * notification only when its value differs. The order inside OnEventDataChanged matters, because
 * the average duration is read back from SleepDurations after that series is rebuilt.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Acr.UserDialogs;
using ProjectHermes.Common.Representations.DailyChildEvent.SubEvents;
using ProjectHermes.Database;
using ProjectHermes.Features.Stats.SubEvents.Common;
using ProjectHermes.Features.Stats.SubEvents.Common.Factories;
using ProjectHermes.Features.Stats.SubEvents.Common.Models;
using ProjectHermes.Rest.Services;
using ProjectHermes.Services.Platform;
using VelriVik.Mobile.Common.Shared.Infrastructure.MVVM;
using Xamarin.Forms;

namespace ProjectHermes.Features.Stats.SubEvents.Sleep
{
    public class SleepStatsViewModel : BaseStatsViewModel<SleepEvent>
    {
        /// <summary>
        /// Both chart series start as empty lists, so bindings see a non-null collection before the
        /// first recompute.
        /// </summary>
        private IList<ChartEvent> totalSleepEvents = new List<ChartEvent>();
        private IList<ChartEvent> sleepDurations = new List<ChartEvent>();
        private string totalNumberOfSleeps = "";
        private string averageTimeBetweenSleeps = "";
        private string averageSleepDuration = "";

        public IList<ChartEvent> TotalSleepEvents
        {
            get => totalSleepEvents;
            set
            {
                // List<T> does not override Equals, so this is a reference check; each recompute
                // assigns a new list and therefore always notifies.
                if (Equals(TotalSleepEvents, value))
                    return;

                totalSleepEvents = value;
                RaisePropertyChanged(nameof(TotalSleepEvents));
            }
        }

        public IList<ChartEvent> SleepDurations
        {
            get => sleepDurations;
            set
            {
                if (Equals(SleepDurations, value))
                    return;

                sleepDurations = value;
                RaisePropertyChanged(nameof(SleepDurations));
            }
        }

        public string TotalNumberOfSleeps
        {
            get => totalNumberOfSleeps;
            set
            {
                // Ordinal comparison skips the notification when the formatted text is
                // character-for-character unchanged.
                if (string.Equals(totalNumberOfSleeps, value, StringComparison.Ordinal))
                    return;

                totalNumberOfSleeps = value;
                RaisePropertyChanged(nameof(TotalNumberOfSleeps));
            }
        }

        public string AverageTimeBetweenSleeps
        {
            get => averageTimeBetweenSleeps;
            set
            {
                if (string.Equals(averageTimeBetweenSleeps, value, StringComparison.Ordinal))
                    return;

                averageTimeBetweenSleeps = value;
                RaisePropertyChanged(nameof(AverageTimeBetweenSleeps));
            }
        }

        public string AverageSleepDuration
        {
            get => averageSleepDuration;
            set
            {
                if (string.Equals(averageSleepDuration, value, StringComparison.Ordinal))
                    return;

                averageSleepDuration = value;
                RaisePropertyChanged(nameof(AverageSleepDuration));
            }
        }

        /// <summary>
        /// Holds no state of its own; every dependency goes straight to the base class.
        /// </summary>
        public SleepStatsViewModel(INavigationService navigationService, IUserDialogs userDialogs, IBlobSignatureApiService blobSignatureApiService, IDailyChildEventRepository dailyChildEventRepository, IChildRepository childRepository, IPreferencesService preferencesService, IMessagingCenter messagingCenter, IChartEventsFactory chartEventsFactory, IDailyGeneralEventRepository dailyGeneralEventRepository) : base(navigationService, userDialogs, blobSignatureApiService, dailyChildEventRepository, dailyGeneralEventRepository, childRepository, preferencesService, messagingCenter, chartEventsFactory)
        {
        }

        protected override void OnEventDataChanged()
        {
            // Only events whose IsInProgress is false are counted, matching the filter used for
            // both chart series.
            var total = EventData.Count(x => !x.IsInProgress);
            TotalSleepEvents = new List<ChartEvent>(ChartEventsFactory.Create(EventData, x => !x.IsInProgress, events => events.Count(), StartDate, EndDate));
            // Duration is in seconds and is converted to hours rounded to two decimals per bucket,
            // e.g. 5400 + 1800 seconds gives 2 hours.
            SleepDurations = new List<ChartEvent>(ChartEventsFactory.Create(EventData, x => !x.IsInProgress, events => Math.Round(events.Sum(x => x.Duration) / 3600d, 2), StartDate, EndDate));
            TotalNumberOfSleeps = total.ToString();
            // The gap is measured from the end of the earlier sleep y (its logged start plus
            // Duration in seconds) to the start of the later sleep x, not start to start, so sleep
            // length is excluded from the gap.
            AverageTimeBetweenSleeps = DetermineAverageDurationBetweenEvents(x => x.LoggedDate, (x, y) => x.LoggedDate - (y.LoggedDate + TimeSpan.FromSeconds(y.Duration)));
            // Sums the per-bucket hours built above and divides by the completed count, rounded to
            // one decimal, e.g. 3.5 hours over 2 sleeps gives 1.75, then 1.8. Math.Max keeps an
            // empty set from dividing by zero, so the result is 0.
            AverageSleepDuration = (Math.Round(SleepDurations.Sum(x => x.Amount) / Math.Max(1, total), 1)).ToString(CultureInfo.CurrentCulture);
        }
    }
}
