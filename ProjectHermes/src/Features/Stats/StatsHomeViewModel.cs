/*
 * Builds the stats home screen's list of per-event summaries for the selected child and routes a
 * tapped summary to its detail screen. LoadSummaries reads the selected child and active account
 * ids from preferences, asks the summary factory for twelve summaries at once, waits for all of
 * them, and publishes a sorted collection on the main thread. It runs once from Initialize and
 * again whenever one of the seven messages subscribed in RegisterMessageSubscriptions arrives.
 * UnregisterMessageSubscriptions removes those same seven, so the two calls are meant to be paired
 * by whoever owns this view model's lifetime.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ProjectHermes.Common.Representations.DailyChildEvent.SubEvents;
using ProjectHermes.Features.Children;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace ProjectHermes.Features.Stats
{
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows.Input;
    using Database;
    using Infrastructure.Messaging;
    using Login;
    using ProjectHermes.Common.Representations.DailyChildEvent.SubEvents;
    using ProjectHermes.Common.Representations.DailyGeneralEvent.SubEvents;
    using ProjectHermes.Features.Settings;
    using Services.Platform;
    using VelriVik.Common.TaskMonitor;
    using VelriVik.Mobile.Common.Shared.Infrastructure.MVVM;
    using SubEvents.Bath;
    using SubEvents.Bottle;
    using SubEvents.BreastFeed;
    using SubEvents.Diaper;
    using SubEvents.Feeding;
    using SubEvents.Medicine;
    using SubEvents.Pump;
    using SubEvents.Sleep;
    using SubEvents.Temperature;
    using Models;
    using ProjectHermes.Features.Stats.Percentiles;
    using ProjectHermes.Features.Stats.Percentiles.Models;

    public class StatsHomeViewModel : BaseViewModel
    {
        /// <summary>
        /// Produces one StatsSummary per event kind; LoadSummaries calls twelve of its methods in
        /// parallel.
        /// </summary>
        private readonly IStatsSummaryFactory _statsSummaryFactory;
        private readonly IMessagingCenter _messagingCenter;
        /// <summary>
        /// Supplies SelectedChildId and ActiveAccountId, read afresh on every load so a changed
        /// selection takes effect on the next reload.
        /// </summary>
        private readonly IPreferencesService _preferencesService;

        public StatsHomeViewModel(
            INavigationService navigationService,
            IStatsSummaryFactory statsSummaryFactory,
            IMessagingCenter messagingCenter,
            IPreferencesService preferencesService
        )
            : base(navigationService)
        {
            this._statsSummaryFactory = statsSummaryFactory;
            this._messagingCenter = messagingCenter;
            this._preferencesService = preferencesService;
        }

        /// <summary>
        /// Replaced wholesale on each load instead of mutated in place, so bindings see one
        /// property change per reload rather than per-item changes.
        /// </summary>
        ObservableCollection<StatsSummary> statsSummaries = new ObservableCollection<StatsSummary>();

        public ObservableCollection<StatsSummary> StatsSummaries
        {
            get => this.statsSummaries;
            set
            {
                // ObservableCollection does not override Equals, so this is a reference check and
                // any new collection raises a change.
                if (Equals(this.StatsSummaries, value)) return;

                this.statsSummaries = value;

                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Expression-bodied, so every read of the property creates a new command instance.
        /// </summary>
        [DoNotNotify]
        public ICommand AddChildCommand =>
            AwaitCommand.Create(() => this.NavigationService.NavigateTo<ManageChildViewModel>());

        [DoNotNotify]
        public ICommand ViewEventStatsCommand =>
            AwaitCommand.Create<Type>(this.ViewEventStats);
        
        /// <summary>
        /// Starts true so the screen is treated as having children until the first load decides
        /// otherwise.
        /// </summary>
        private bool _hasChildren = true;
        public bool HasChildren
        {
            get => this._hasChildren;
            set
            {
                if (this._hasChildren == value) return;

                this._hasChildren = value;

                RaisePropertyChanged();
            }
        }

        public override void Initialize(object data)
        {
            // The load task is started and not awaited, so Initialize returns before any summaries
            // exist.
            _ = TaskMonitor.Create(this.LoadSummaries());
        }

        public void RegisterMessageSubscriptions()
        {
            this._messagingCenter.Subscribe<DailyGeneralEventRepository, DailyGeneralEventsModifiedMessage>(this,
                "DailyGeneralEventsModified", async (repository, message) =>
                {
                    // ConfigureAwait(false) lets the continuation leave the UI thread;
                    // LoadSummaries itself moves the populated collection back onto the main
                    // thread.
                    await this.LoadSummaries().ConfigureAwait(false);
                });

            this._messagingCenter.Subscribe<PreferencesService>(this, "SelectedChildChanged",
                async service =>
                {
                    await this.LoadSummaries().ConfigureAwait(false);
                });

            this._messagingCenter.Subscribe<SettingsViewModel>(
                this,
                "ThemeChanged",
                async (viewModel) =>
                {
                    await this.LoadSummaries().ConfigureAwait(false);
                });

            this._messagingCenter.Subscribe<ProfileRepository>(
                this,
                "ProfileUpdated",
                async (service) =>
                {
                    await this.LoadSummaries().ConfigureAwait(false);
                });

            this._messagingCenter.Subscribe<LoginViewModel>(
                this,
                "LoginChanged",
                async (viewModel) =>
                {
                    await this.LoadSummaries().ConfigureAwait(false);
                });

            this._messagingCenter.Subscribe<ChildRepository>(
                this,
                "ChildrenModified",
                async (viewModel) =>
                {
                    await this.LoadSummaries().ConfigureAwait(false);
                });

            this._messagingCenter.Subscribe<DailyChildEventRepository, DailyChildEventsModifiedMessage>(this,
                "DailyChildEventsModified", async (repository, message) =>
                {
                    // Reloads only when the modified dates include the selected child, so an edit
                    // to another child's events leaves the list untouched.
                    if (message.ModifiedEventDates.ContainsKey(this._preferencesService.SelectedChildId))
                        await this.LoadSummaries();
                });
        }

        public void UnregisterMessageSubscriptions()
        {
            // Each Unsubscribe must repeat the sender type, argument type and message name of its
            // Subscribe call, or that subscription stays registered.
            this._messagingCenter.Unsubscribe<DailyGeneralEventRepository, DailyGeneralEventsModifiedMessage>(this,
                "DailyGeneralEventsModified");

            this._messagingCenter.Unsubscribe<PreferencesService>(this, "SelectedChildChanged");
            this._messagingCenter.Unsubscribe<SettingsViewModel>(this, "ThemeChanged");
            this._messagingCenter.Unsubscribe<ProfileRepository>(this, "ProfileUpdated");
            this._messagingCenter.Unsubscribe<LoginViewModel>(this, "LoginChanged");
            this._messagingCenter.Unsubscribe<DailyChildEventRepository, DailyChildEventsModifiedMessage>(
                this, "DailyChildEventsModified");
            this._messagingCenter.Unsubscribe<ChildRepository>(
                this, "ChildrenModified");
        }

        private async Task LoadSummaries()
        {
            // If the selected child is null or whitespace, HasChildren becomes false and the list
            // is emptied; no factory calls are made.
            string childId = this._preferencesService.SelectedChildId;
            string accountId = this._preferencesService.ActiveAccountId;

            this.HasChildren = !string.IsNullOrWhiteSpace(childId);

            if (!this.HasChildren)
            {
                // Unlike the populated branch, this assignment runs on whatever thread
                // LoadSummaries was called from.
                this.StatsSummaries = new ObservableCollection<StatsSummary>();

                return;
            }

            // All twelve calls start here, before any is awaited, so they run concurrently.
            // Weight, height and head circumference take both ids, pump takes only the account id,
            // and the rest take only the child id.
            List<Task<StatsSummary>> summaryTasks = new List<Task<StatsSummary>>
            {
                this._statsSummaryFactory.CreateForWeightEvent(childId, accountId),
                this._statsSummaryFactory.CreateForHeightEvent(childId, accountId),
                this._statsSummaryFactory.CreateForHeadCircumferenceEvent(childId, accountId),
                this._statsSummaryFactory.CreateForDiaperEvent(childId),
                this._statsSummaryFactory.CreateForBottleEvent(childId),
                this._statsSummaryFactory.CreateForBreastFeedEvent(childId),
                this._statsSummaryFactory.CreateForSleepEvent(childId),
                this._statsSummaryFactory.CreateForFeedingEvent(childId),
                this._statsSummaryFactory.CreateForPumpEvent(accountId),
                this._statsSummaryFactory.CreateForMedicineEvent(childId),
                this._statsSummaryFactory.CreateForTemperatureEvent(childId),
                this._statsSummaryFactory.CreateForBathEvent(childId)
            };

            // If any task faults, this await rethrows and the collection is not replaced, leaving
            // the previous summaries on screen.
            await Task.WhenAll(summaryTasks).ConfigureAwait(false);

            // The update is queued to the main thread, so LoadSummaries can complete before
            // StatsSummaries actually changes.
            MainThread.BeginInvokeOnMainThread(() =>
            {
                // Reading Result here does not block because every task already completed. Sorting
                // is by OrderGroup descending, then OrderValue descending, then event type name
                // ascending: with two summaries in group 2 valued 5 and 3, the 5 comes first, and
                // equal values fall back to name order, so BathEvent precedes DiaperEvent.
                this.StatsSummaries =
                    new ObservableCollection<StatsSummary>(summaryTasks
                                                           .Select((x) => x.Result)
                                                           .OrderByDescending((x) => x.OrderGroup)
                                                           .ThenByDescending((x) => x.OrderValue)
                                                           .ThenBy((x) => x.EventType.Name));
            });
        }

        /// <summary>
        /// Matches the exact Type passed as the command parameter; a null type or one not listed
        /// here returns without navigating.
        /// </summary>
        private async Task ViewEventStats(Type type)
        {
            if (type == null) return;

            if (type == typeof(DiaperEvent))
            {
                await this.NavigationService.NavigateTo<DiaperStatsViewModel>();
            }
            else if (type == typeof(BreastFeedEvent))
            {
                await this.NavigationService.NavigateTo<BreastFeedStatsViewModel>();
            }
            else if (type == typeof(SleepEvent))
            {
                await this.NavigationService.NavigateTo<SleepStatsViewModel>();
            }
            else if (type == typeof(BottleEvent))
            {
                await this.NavigationService.NavigateTo<BottleStatsViewModel>();
            }
            else if (type == typeof(ProjectHermes.Common.Representations.DailyChildEvent.SubEvents.FeedingEvent))
            {
                await this.NavigationService.NavigateTo<FeedingStatsViewModel>();
            }
            else if (type == typeof(MedicineEvent))
            {
                await this.NavigationService.NavigateTo<MedicineStatsViewModel>();
            }
            else if (type == typeof(TemperatureEvent))
            {
                await this.NavigationService.NavigateTo<TemperatureStatsViewModel>();
            }
            else if (type == typeof(BathEvent))
            {
                await this.NavigationService.NavigateTo<BathStatsViewModel>();
            }
            else if (type == typeof(PumpEvent))
            {
                await this.NavigationService.NavigateTo<PumpStatsViewModel>();
            }
            else if (type == typeof(WeightEvent))
            {
                // The three growth measurements share PercentileViewModel and differ only in the
                // PercentileCategory passed as navigation data.
                await this.NavigationService.NavigateTo<PercentileViewModel>(PercentileCategory.Weight);
            }
            else if (type == typeof(HeightEvent))
            {
                await this.NavigationService.NavigateTo<PercentileViewModel>(PercentileCategory.Height);
            }
            else if (type == typeof(HeadCircumferenceEvent))
            {
                await this.NavigationService.NavigateTo<PercentileViewModel>(PercentileCategory.HeadCircumference);
            }
        }
    }
}
