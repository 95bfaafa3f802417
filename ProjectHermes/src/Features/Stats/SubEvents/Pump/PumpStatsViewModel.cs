/*
 * Turns a list of pump events into the chart series and summary texts for the pump statistics
 * page. When the event data changes, a hook rebuilds three per-date series through the shared
 * chart factory: pump counts, left volumes and right volumes. It then derives the total count, the
 * average time between pumps and the per-side average volumes. The per-side averages read the
 * series just built, so the series must be assigned first. Volumes are converted to the user's
 * preferred unit, and the same unit's humanized name goes into the headers.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using ProjectHermes.Common.Representations.DailyGeneralEvent.SubEvents;
using ProjectHermes.Database;
using ProjectHermes.Features.Stats.SubEvents.Common;
using ProjectHermes.Features.Stats.SubEvents.Common.Factories;
using ProjectHermes.Features.Stats.SubEvents.Common.Models;
using ProjectHermes.Infrastructure.ExtensionMethods;
using ProjectHermes.Resources;
using ProjectHermes.Rest.Services;
using ProjectHermes.Services.Platform;
using Xamarin.Forms;
using Humanizer;
using Acr.UserDialogs;
using VelriVik.Mobile.Common.Shared.Infrastructure.MVVM;

namespace ProjectHermes.Features.Stats.SubEvents.Pump
{
    /// <summary>
    /// The base class supplies EventData, StartDate, EndDate, PreferencesService,
    /// ChartEventsFactory and the average-duration helper used below.
    /// </summary>
    public class PumpStatsViewModel : BaseStatsViewModel<PumpEvent>
    {
        public IList<ChartEvent> TotalPumpEvents
        {
            get => _totalPumpEvents;
            set
            {
                // List<T> does not override Equals, so this is a reference check and any newly
                // built list still raises a change notification.
                if (Equals(TotalPumpEvents, value))
                {
                    return;
                }
                _totalPumpEvents = value;
                RaisePropertyChanged(nameof(TotalPumpEvents));
            }
        }


        public IList<ChartEvent> LeftBreastAmounts
        {
            get => _leftBreastAmounts;
            set
            {
                if (Equals(LeftBreastAmounts, value))
                {
                    return;
                }
                _leftBreastAmounts = value;
                RaisePropertyChanged(nameof(LeftBreastAmounts));
            }
        }

        public IList<ChartEvent> RightBreastAmounts
        {
            get => _rightBreastAmounts;
            set
            {
                if (Equals(RightBreastAmounts, value))
                {
                    return;
                }
                _rightBreastAmounts = value;
                RaisePropertyChanged(nameof(RightBreastAmounts));
            }
        }

        public string TotalNumberOfPumps
        {
            get => _totalNumberOfPumps;
            set
            {
                // An ordinal comparison means that only a changed string raises PropertyChanged,
                // so reassigning the same text does not redraw the UI.
                if (string.Equals(_totalNumberOfPumps, value, StringComparison.Ordinal))
                {
                    return;
                }
                _totalNumberOfPumps = value;
                RaisePropertyChanged(nameof(TotalNumberOfPumps));
            }
        }

        public string AverageTimeBetweenPumps
        {
            get => _averageTimeBetweenPumps;
            set
            {
                if (string.Equals(_averageTimeBetweenPumps, value, StringComparison.Ordinal))
                {
                    return;
                }
                _averageTimeBetweenPumps = value;
                RaisePropertyChanged(nameof(AverageTimeBetweenPumps));
            }
        }


        public string AverageLeftBreastAmount
        {
            get => _averageLeftBreastAmount;
            set
            {
                if (string.Equals(_averageLeftBreastAmount, value, StringComparison.Ordinal))
                {
                    return;
                }
                _averageLeftBreastAmount = value;
                RaisePropertyChanged(nameof(AverageLeftBreastAmount));
            }
        }

        public string AverageRightBreastAmount
        {
            get => _averageRightBreastAmount;
            set
            {
                if (string.Equals(_averageRightBreastAmount, value, StringComparison.Ordinal))
                {
                    return;
                }
                _averageRightBreastAmount = value;
                RaisePropertyChanged(nameof(AverageRightBreastAmount));
            }
        }

        /// <summary>
        /// This is computed on every read and raises no change notification, so a unit change shows
        /// up only when the binding reads it again.
        /// </summary>
        public string PumpVolumeChartHeader => string.Format(MobileResources.StatsPumpVolumes, PreferencesService.UnitOfMeasureVolume.Humanize());

        public string AverageVolumeLeftBreastSubText {
            get {
                return  string.Format(MobileResources.StatsAverageVolumeLeftBreast, PreferencesService.UnitOfMeasureVolume.Humanize());
            }
        }

        public string AverageVolumeRightBreastSubText
        {
            get
            {
                return string.Format(MobileResources.StatsAverageVolumeRightBreast, PreferencesService.UnitOfMeasureVolume.Humanize());
            }
        }

        private IList<ChartEvent> _totalPumpEvents = new List<ChartEvent>();
        private IList<ChartEvent> _leftBreastAmounts = new List<ChartEvent>();
        private IList<ChartEvent> _rightBreastAmounts = new List<ChartEvent>();
        private string _totalNumberOfPumps = "";
        private string _averageTimeBetweenPumps = "";
        private string _averageLeftBreastAmount = "";
        private string _averageRightBreastAmount = "";

        /// <summary>
        /// All dependencies are forwarded to the base class, which takes the two repositories in a
        /// different order from this constructor's parameters.
        /// </summary>
        public PumpStatsViewModel(
            INavigationService navigationService,
            IUserDialogs userDialogs,
            IBlobSignatureApiService blobSignatureApiService,
            IDailyChildEventRepository dailyChildEventRepository, 
            IChildRepository childRepository, 
            IPreferencesService preferencesService, 
            IMessagingCenter messagingCenter,
            IChartEventsFactory chartEventsFactory, 
            IDailyGeneralEventRepository dailyGeneralEventRepository) : base(navigationService, userDialogs, blobSignatureApiService, dailyChildEventRepository, dailyGeneralEventRepository, childRepository, preferencesService, messagingCenter, chartEventsFactory)
        {
        }
        /// <summary>
        /// This runs after EventData changes. It replaces every series and summary string together,
        /// so the bound UI sees one consistent set of values.
        /// </summary>
        protected override void OnEventDataChanged()
        {
            // A null filter keeps every event, and each date group's data point is the number of
            // pumps in that group.
            TotalPumpEvents = new List<ChartEvent>(ChartEventsFactory.Create(EventData, null, events => events.Count(), StartDate, EndDate));
            // Events with no left-side amount are excluded. Each remaining date group becomes one
            // point equal to that day's summed left volume in the preferred unit.
            LeftBreastAmounts = new List<ChartEvent>(ChartEventsFactory.Create(EventData, x => x.LeftBreastAmount > 0, DetermineLeftVolumeDataPoint, StartDate, EndDate));
            RightBreastAmounts = new List<ChartEvent>(ChartEventsFactory.Create(EventData, x => x.RightBreastAmount > 0, DetermineRightVolumeDataPoint, StartDate, EndDate));
            // This counts every pump event, including events with zero volume on both sides, which
            // the volume series leave out.
            TotalNumberOfPumps = EventData.Count.ToString();
            // The base helper orders events by LoggedDate and measures gaps as the later
            // LoggedDate minus the earlier one.
            AverageTimeBetweenPumps = DetermineAverageDurationBetweenEvents(x => x.LoggedDate, (x, y) => x.LoggedDate - y.LoggedDate);
            // This averages the chart points, so it is an average per data point, not per pump.
            // Math.Max keeps an empty series from dividing by zero, and the result becomes 0. For
            // example, points 120 and 85 give 205 / 2 = 102.5. The result is rounded to one
            // decimal and formatted with the current culture's decimal separator.
            AverageLeftBreastAmount =
                Math.Round(
                        LeftBreastAmounts.Sum(x => x.Amount) /
                        Math.Max(1, LeftBreastAmounts.Count), 1)
                    .ToString(CultureInfo.CurrentCulture);
            AverageRightBreastAmount =
                Math.Round(
                        RightBreastAmounts.Sum(x => x.Amount) /
                        Math.Max(1, RightBreastAmounts.Count), 1)
                    .ToString(CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// This sums the raw left-breast amounts for one date group, then applies ToPreferredVolume
        /// with the user's volume unit and an argument of 2.
        /// </summary>
        private double DetermineLeftVolumeDataPoint(IGrouping<DateTime, PumpEvent> events)
        {
            return events.Sum(x => x.LeftBreastAmount).ToPreferredVolume(PreferencesService.UnitOfMeasureVolume,2);
        }

        /// <summary>
        /// This mirrors the left-side data point but uses RightBreastAmount, so both series use the
        /// same conversion.
        /// </summary>
        private double DetermineRightVolumeDataPoint(IGrouping<DateTime, PumpEvent> events)
        {
            return events.Sum(x => x.RightBreastAmount).ToPreferredVolume(PreferencesService.UnitOfMeasureVolume, 2);
        }
    }
}
