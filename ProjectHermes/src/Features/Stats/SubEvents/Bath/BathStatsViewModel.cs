/*
 * Turns the bath events held by the base statistics view model into chart series and display
 * totals. When the base reports a change to EventData, OnEventDataChanged asks the chart events
 * factory for three series over the current StartDate to EndDate range: baths without a hair wash,
 * baths with one, and all baths. It also recomputes two text totals. Each result goes into a
 * property that raises a change notification when the new value differs from the stored one, so
 * bound charts and labels refresh.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

using ProjectHermes.Database;
using ProjectHermes.Features.Common.Profile;
using ProjectHermes.Features.Stats.SubEvents.Common;
using ProjectHermes.Features.Stats.SubEvents.Common.Factories;
using ProjectHermes.Features.Stats.SubEvents.Common.Models;
using ProjectHermes.Resources;
using ProjectHermes.Rest.Services;
using ProjectHermes.Services.Platform;

using Acr.UserDialogs;

using Microsoft.AppCenter.Analytics;

using ProjectHermes.Common.Representations.DailyChildEvent.SubEvents;

using Sharpnado.MaterialFrame;

using Syncfusion.SfChart.XForms;

using VelriVik.Mobile.Common.Shared.Infrastructure.MVVM;

using Xamarin.CommunityToolkit.Effects;
using Xamarin.Forms;

namespace ProjectHermes.Features.Stats.SubEvents.Bath
{
    public class BathStatsViewModel : BaseStatsViewModel<BathEvent>
    {
        /// <summary>
        /// These start as empty lists and empty strings, so bindings read no data before the first
        /// recompute.
        /// </summary>
        private System.Collections.Generic.IList<ProjectHermes.Features.Stats.SubEvents.Common.Models.ChartEvent> _baths = new List<ChartEvent>();
        private System.Collections.Generic.IList<ProjectHermes.Features.Stats.SubEvents.Common.Models.ChartEvent> _bathsWithHairWashes = new List<ChartEvent>();
        private System.Collections.Generic.IList<ProjectHermes.Features.Stats.SubEvents.Common.Models.ChartEvent> _allBathEvents = new List<ChartEvent>();
        private string _totalNumberOfBaths = "";
        private string _totalNumberOfHairWashes = "";

        /// <summary>
        /// The base takes the general event repository before the child repository, so the
        /// arguments are passed in a different order from this signature. Keep that mapping when
        /// changing parameters.
        /// </summary>
        public BathStatsViewModel(
            INavigationService navigationService,
            IUserDialogs userDialogs,
            IBlobSignatureApiService blobSignatureApiService,
            IDailyChildEventRepository dailyChildEventRepository,
            IChildRepository childRepository,
            IPreferencesService preferencesService,
            IMessagingCenter messagingCenter,
            IChartEventsFactory chartEventsFactory,
            IDailyGeneralEventRepository dailyGeneralEventRepository)
            : base(navigationService, userDialogs, blobSignatureApiService, dailyChildEventRepository, dailyGeneralEventRepository, childRepository, preferencesService, messagingCenter, chartEventsFactory)
        {
        }

        /// <summary>
        /// Replaces all five bound properties on every call. It relies on StartDate and EndDate
        /// already being set when EventData changes.
        /// </summary>
        protected override void OnEventDataChanged()
        {
            // The first two filters are complementary on WashedHair, while the third call passes
            // no filter. Wrapping each result in a new List gives the setter a fresh reference to
            // compare against.
            Baths =
                new List<ChartEvent>(
                    ChartEventsFactory.Create(
                        EventData,
                        filter: x => !x.WashedHair,
                        startDate: StartDate,
                        endDate: EndDate));
            BathsWithHairWashes =
                new List<ChartEvent>(
                    ChartEventsFactory.Create(
                        EventData,
                        filter: x => x.WashedHair,
                        startDate: StartDate,
                        endDate: EndDate));
            AllBathEvents =
                new List<ChartEvent>(
                    ChartEventsFactory.Create(
                        EventData,
                        filter: null,
                        startDate: StartDate,
                        endDate: EndDate));
            // Counts every entry in EventData with no WashedHair or date filter. It can therefore
            // differ from the chart series, which the factory builds using the date range.
            TotalNumberOfBaths = EventData.Count.ToString();
            // Sums Amount across the hair-wash series. For example, series amounts of 2, 0 and 1
            // give "3".
            TotalNumberOfHairWashes = BathsWithHairWashes.Sum(x => x.Amount).ToString(CultureInfo.CurrentCulture);
        }

        public System.Collections.Generic.IList<ProjectHermes.Features.Stats.SubEvents.Common.Models.ChartEvent> Baths
        {
            get => _baths;
            set
            {
                // For the new List instances built on each recompute, this is a reference
                // comparison. Every recompute therefore notifies, even when the contents are
                // unchanged.
                if (Equals(Baths, value))
                {
                    return;
                }

                _baths = value;
                RaisePropertyChanged(nameof(Baths));
            }
        }

        public System.Collections.Generic.IList<ProjectHermes.Features.Stats.SubEvents.Common.Models.ChartEvent> BathsWithHairWashes
        {
            get => _bathsWithHairWashes;
            set
            {
                if (Equals(BathsWithHairWashes, value))
                {
                    return;
                }

                _bathsWithHairWashes = value;
                RaisePropertyChanged(nameof(BathsWithHairWashes));
            }
        }

        public System.Collections.Generic.IList<ProjectHermes.Features.Stats.SubEvents.Common.Models.ChartEvent> AllBathEvents
        {
            get => _allBathEvents;
            set
            {
                if (Equals(AllBathEvents, value))
                {
                    return;
                }

                _allBathEvents = value;
                RaisePropertyChanged(nameof(AllBathEvents));
            }
        }

        public string TotalNumberOfBaths
        {
            get => _totalNumberOfBaths;
            set
            {
                // The ordinal string comparison means a recompute that yields the same total text
                // raises no notification.
                if (string.Equals(TotalNumberOfBaths, value, StringComparison.Ordinal))
                {
                    return;
                }

                _totalNumberOfBaths = value;
                RaisePropertyChanged(nameof(TotalNumberOfBaths));
            }
        }

        public string TotalNumberOfHairWashes
        {
            get => _totalNumberOfHairWashes;
            set
            {
                if (string.Equals(TotalNumberOfHairWashes, value, StringComparison.Ordinal))
                {
                    return;
                }

                _totalNumberOfHairWashes = value;
                RaisePropertyChanged(nameof(TotalNumberOfHairWashes));
            }
        }
    }
}
