/*
 * View model for a timeline page that shows one event type, grouped by day. Initialize picks the
 * event Type, sets the header and loads the first page of day summaries from the lazily created
 * manager. LoadAdditionalFilteredSummaries then pages further using a running skip count. Message
 * subscriptions made while the page is shown reload changed dates or restart from scratch when the
 * selected child changes. Every load ends in ProcessFilteredSummaries, which merges the returned
 * date-to-events dictionary into FilteredSummaries on the main thread and recomputes HasNoItems.
 */
using ProjectHermes.Database;
using ProjectHermes.Features.Home.Timeline.Managers;
using ProjectHermes.Features.Home.Timeline.Messages;
using ProjectHermes.Features.Home.Timeline.Models;
using ProjectHermes.Infrastructure;
using ProjectHermes.Infrastructure.ExtensionMethods;
using ProjectHermes.Infrastructure.Messaging;
using ProjectHermes.Resources;
using ProjectHermes.Rest.Services;
using ProjectHermes.Services.Platform;
using Serilog;
using VelriVik.Common;
using VelriVik.Common.Collections;
using VelriVik.Common.ExtensionMethods;
using VelriVik.Common.TaskMonitor;
using VelriVik.Mobile.Common.Shared.Infrastructure.MVVM;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Essentials;
using ProjectHermes.Common.Representations.Child;
using ProjectHermes.Common.Representations.DailyChildEvent.SubEvents;
using ProjectHermes.Common.Representations.DailyGeneralEvent.SubEvents;
using ProjectHermes.Common.Messages.Enums;

namespace ProjectHermes.Features.Home.Timeline
{
    public class FilteredTimelineViewModel : BasePageViewModel
    {
        /// <summary>
        /// Lazy, so the manager is only built when the first load reads .Value.
        /// </summary>
        private readonly Lazy<IFilteredTimelineEventManager> _filteredTimelineEventManager;
        private readonly IMessagingCenter _messagingCenter;
        private readonly IPreferencesService _preferencesService;

        /// <summary>
        /// First argument of every paged LoadFilteredDailySummaries call, passed alongside
        /// _currentSkipAmount.
        /// </summary>
        private const int NumberDaysToLoad = 90;
        /// <summary>
        /// Assigned to RemainingItemsThreshold while more pages may exist. -1 is used once a page
        /// comes back empty, following the Xamarin.Forms convention that -1 disables the threshold.
        /// </summary>
        private const int ThresholdAmount = 10;

        /// <summary>
        /// Running count of day entries already loaded, used as the skip for the next page. It
        /// grows by the number of dictionary keys returned, so a first page with 12 days makes the
        /// next call skip 12. Reset to 0 when the selected child changes.
        /// </summary>
        private int _currentSkipAmount;
        /// <summary>
        /// Set just before navigating to an event. While it is set, the disappear/appear pair keeps
        /// the existing subscriptions, so edits made on the detail page still reach this list.
        /// </summary>
        private bool _isViewingEvent;
        /// <summary>
        /// Checked before waiting on the semaphore, so repeated threshold triggers return at once
        /// instead of queueing extra page loads.
        /// </summary>
        private bool _isLoadingMoreEvents;

        /// <summary>
        /// Used when Initialize is not given a Type.
        /// </summary>
        private Type _currentEventType = typeof(DiaperEvent);

        /// <summary>
        /// Single-slot gate that serializes paged loads so two pages cannot read and advance
        /// _currentSkipAmount at once. Only LoadAdditionalFilteredSummaries takes it.
        /// </summary>
        private readonly SemaphoreSlim _semaphoreSlim = new SemaphoreSlim(1, 1);

        #region Properties
        /// <summary>
        /// Replaced wholesale on child change and when every day ends up empty. Otherwise it is
        /// edited in place by ProcessFilteredSummaries.
        /// </summary>
        private ObservableRangeCollection<FilteredTimelineDailySummary> filteredSummaries = new ObservableRangeCollection<FilteredTimelineDailySummary>();
        public ObservableRangeCollection<FilteredTimelineDailySummary> FilteredSummaries
        {
            get => filteredSummaries;
            set
            {
                if (Equals(FilteredSummaries, value)) return;

                filteredSummaries = value;
                RaisePropertyChanged(nameof(FilteredSummaries));
            }
        }

        private ObservableCollection<Child> children = new ObservableCollection<Child>();
        public ObservableCollection<Child> Children
        {
            get => children;
            set
            {
                if (Equals(Children, value)) return;

                children = value;
                RaisePropertyChanged(nameof(Children));
            }
        }

        /// <summary>
        /// Holds an empty Child until the constructor's background task resolves the real
        /// selection.
        /// </summary>
        private Child selectedChild = new Child();
        public Child SelectedChild
        {
            get => selectedChild;
            set
            {
                if (Equals(selectedChild, value)) return;

                selectedChild = value;
                RaisePropertyChanged(nameof(SelectedChild));
            }
        }

        private string header = "";
        public string Header
        {
            get => header;
            set
            {
                if (string.Equals(header, value, StringComparison.Ordinal)) return;

                header = value;
                RaisePropertyChanged(nameof(Header));
            }
        }

        /// <summary>
        /// Read signature for the Profile blob container, fetched once in the constructor.
        /// </summary>
        private string sasToken = "";
        public string SASToken
        {
            get => sasToken;
            set
            {
                if (string.Equals(sasToken, value, StringComparison.Ordinal)) return;

                sasToken = value;
                RaisePropertyChanged(nameof(SASToken));
            }
        }

        /// <summary>
        /// Starts at -1, so paging stays off until the first load finishes and sets
        /// ThresholdAmount.
        /// </summary>
        private int remainingItemsThreshold = -1;
        public int RemainingItemsThreshold
        {
            get => remainingItemsThreshold;
            set
            {
                if (remainingItemsThreshold == value) return;

                remainingItemsThreshold = value;
                RaisePropertyChanged(nameof(RemainingItemsThreshold));
            }
        }

        /// <summary>
        /// Cleared before each full load and recomputed at the end of ProcessFilteredSummaries.
        /// </summary>
        private bool hasNoItems;
        public bool HasNoItems
        {
            get => hasNoItems;
            set
            {
                if (hasNoItems == value) return;

                hasNoItems = value;
                RaisePropertyChanged(nameof(HasNoItems));
            }
        }

        /// <summary>
        /// Expression-bodied, so each read of the property calls AwaitCommand.Create again.
        /// </summary>
        [DoNotNotify]
        public ICommand ViewTimelineEventCommand => AwaitCommand.Create<object>(ViewTimelineEvent);

        [DoNotNotify]
        public ICommand ScrollToDateCommand => AwaitCommand.Create<DateTime>(date =>
        {
            // The view model does not scroll itself. It publishes the date, and the
            // ScrollToTimelineDate subscriber performs the scroll.
            _messagingCenter.Send(this, "ScrollToTimelineDate", new ScrollToTimelineDateMessage(date));
        });

        [DoNotNotify]
        public ICommand LoadAdditionalFilteredSummariesCommand => AwaitCommand.Create(LoadAdditionalFilteredSummaries);
        #endregion

        public FilteredTimelineViewModel(INavigationService navigationService,
            Lazy<IFilteredTimelineEventManager> filteredTimelineEventManager,
            IMessagingCenter messagingCenter,
            IPreferencesService preferencesService,
            IChildRepository childRepository,
            IBlobSignatureApiService blobSignatureApiService) : base(navigationService)
        {
            _filteredTimelineEventManager = filteredTimelineEventManager;
            _messagingCenter = messagingCenter;
            _preferencesService = preferencesService;

            // Both TaskMonitor tasks run in the background, so the constructor returns before
            // SASToken, Children and SelectedChild are filled.
            TaskMonitor.Create(async () => SASToken = await blobSignatureApiService.GetBlobReadAccessSignature(BlobContainerType.Profile));
            TaskMonitor.Create(async () =>
            {
                Children = new ObservableCollection<Child>(await childRepository.RetrieveActiveChildrenForAccount(_preferencesService.ActiveAccountId));
                // Falls back to the first active child when the stored id is not among them. The
                // result is null when the account has no active children.
                SelectedChild = Children.FirstOrDefault(x => x.ChildId == _preferencesService.SelectedChildId) ?? Children.FirstOrDefault();
            });
        }

        public override void Initialize(object data)
        {
            // Non-Type data leaves the DiaperEvent default in place.
            if (data is Type type)
                _currentEventType = type;

            // Throws for a type outside the twelve supported ones, before any load starts.
            UpdateHeader();

            TaskMonitor.Create(async () =>
            {
                HasNoItems = false;
                await LoadFilteredSummaries();
                // Paging is enabled only after the first page has been requested and merged.
                RemainingItemsThreshold = ThresholdAmount;
            });
        }

        protected override void ViewIsAppearing(object sender, EventArgs e)
        {
            // Skipped when returning from an event detail page, because ViewIsDisappearing left
            // those subscriptions in place.
            if (!_isViewingEvent)
            {
                // The type of ModifiedEventDates decides which ReloadFilteredSummaries overload
                // runs. The dictionary form only acts on the selected child's dates.
                _messagingCenter.Subscribe<DailyChildEventRepository, DailyChildEventsModifiedMessage>(this, "DailyChildEventsModified", async (DailyChildEventRepository repository, DailyChildEventsModifiedMessage message) =>
                {
                    await ReloadFilteredSummaries(message.ModifiedEventDates).ConfigureAwait(false);
                });

                _messagingCenter.Subscribe<DailyGeneralEventRepository, DailyGeneralEventsModifiedMessage>(this, "DailyGeneralEventsModified", async (DailyGeneralEventRepository repository, DailyGeneralEventsModifiedMessage message) =>
                {
                    await ReloadFilteredSummaries(message.ModifiedEventDates).ConfigureAwait(false);
                });

                // A child change restarts the list from the beginning rather than merging into the
                // previous child's days.
                _messagingCenter.Subscribe<PreferencesService>(this, "SelectedChildChanged", async model =>
                {
                    HasNoItems = false;
                    SelectedChild = Children.FirstOrDefault(x => x.ChildId == _preferencesService.SelectedChildId) ?? Children.FirstOrDefault();

                    // Must be reset before the load below, or the new child's first days would be
                    // skipped.
                    _currentSkipAmount = 0;

                    // A fresh collection keeps the previous child's summaries out of the merge in
                    // ProcessFilteredSummaries.
                    FilteredSummaries = new ObservableRangeCollection<FilteredTimelineDailySummary>();

                    await LoadFilteredSummaries().ConfigureAwait(false);
                    RemainingItemsThreshold = ThresholdAmount;
                });
            }

            // Cleared after each appearance, so the next disappearance unsubscribes unless another
            // event is opened first.
            _isViewingEvent = false;
        }

        protected override void ViewIsDisappearing(object sender, EventArgs e)
        {
            // Keeps subscriptions while an event detail page covers this one.
            if (!_isViewingEvent)
            {
                _messagingCenter.Unsubscribe<DailyChildEventRepository, DailyChildEventsModifiedMessage>(this, "DailyChildEventsModified");
                _messagingCenter.Unsubscribe<DailyGeneralEventRepository, DailyGeneralEventsModifiedMessage>(this, "DailyGeneralEventsModified");
                _messagingCenter.Unsubscribe<PreferencesService>(this, "SelectedChildChanged");
            }
        }

        /// <summary>
        /// Dispatches the runtime Type to the matching generic manager call with the current skip.
        /// The result maps days to their events, and an unsupported type throws.
        /// ConfigureAwait(false) lets the continuation leave the UI thread, which is why
        /// ProcessFilteredSummaries marshals back to the main thread.
        /// </summary>
        private async Task<IDictionary<DateTime, IList<TimelineEvent>>> LoadFilteredSummaries()
        {
            var filteredSummaries = _currentEventType switch
            {
                _ when _currentEventType == typeof(DiaperEvent) => await _filteredTimelineEventManager.Value.LoadFilteredDailySummaries<DiaperEvent>(NumberDaysToLoad, _currentSkipAmount).ConfigureAwait(false),
                _ when _currentEventType == typeof(BottleEvent) => await _filteredTimelineEventManager.Value.LoadFilteredDailySummaries<BottleEvent>(NumberDaysToLoad, _currentSkipAmount).ConfigureAwait(false),
                _ when _currentEventType == typeof(FeedingEvent) => await _filteredTimelineEventManager.Value.LoadFilteredDailySummaries<FeedingEvent>(NumberDaysToLoad, _currentSkipAmount).ConfigureAwait(false),
                _ when _currentEventType == typeof(BreastFeedEvent) => await _filteredTimelineEventManager.Value.LoadFilteredDailySummaries<BreastFeedEvent>(NumberDaysToLoad, _currentSkipAmount).ConfigureAwait(false),
                _ when _currentEventType == typeof(SleepEvent) => await _filteredTimelineEventManager.Value.LoadFilteredDailySummaries<SleepEvent>(NumberDaysToLoad, _currentSkipAmount).ConfigureAwait(false),
                _ when _currentEventType == typeof(HeightEvent) => await _filteredTimelineEventManager.Value.LoadFilteredDailySummaries<HeightEvent>(NumberDaysToLoad, _currentSkipAmount).ConfigureAwait(false),
                _ when _currentEventType == typeof(MedicineEvent) => await _filteredTimelineEventManager.Value.LoadFilteredDailySummaries<MedicineEvent>(NumberDaysToLoad, _currentSkipAmount).ConfigureAwait(false),
                _ when _currentEventType == typeof(WeightEvent) => await _filteredTimelineEventManager.Value.LoadFilteredDailySummaries<WeightEvent>(NumberDaysToLoad, _currentSkipAmount).ConfigureAwait(false),
                _ when _currentEventType == typeof(TemperatureEvent) => await _filteredTimelineEventManager.Value.LoadFilteredDailySummaries<TemperatureEvent>(NumberDaysToLoad, _currentSkipAmount).ConfigureAwait(false),
                _ when _currentEventType == typeof(HeadCircumferenceEvent) => await _filteredTimelineEventManager.Value.LoadFilteredDailySummaries<HeadCircumferenceEvent>(NumberDaysToLoad, _currentSkipAmount).ConfigureAwait(false),
                _ when _currentEventType == typeof(BathEvent) => await _filteredTimelineEventManager.Value.LoadFilteredDailySummaries<BathEvent>(NumberDaysToLoad, _currentSkipAmount).ConfigureAwait(false),
                _ when _currentEventType == typeof(PumpEvent) => await _filteredTimelineEventManager.Value.LoadFilteredDailySummaries<PumpEvent>(NumberDaysToLoad, _currentSkipAmount).ConfigureAwait(false),
                _ => throw new Exception($"Unable to Load Filtered Summaries for Type {_currentEventType}"),
            };

            ProcessFilteredSummaries(filteredSummaries);

            // Counts days (dictionary keys), not events. A page of 5 days holding 40 events
            // advances the skip by 5.
            _currentSkipAmount += filteredSummaries.Count;

            return filteredSummaries;
        }

        private async Task LoadAdditionalFilteredSummaries()
        {
            if (_isLoadingMoreEvents)
                return;

            // The flag check above happens before this wait. The flag is set only after the
            // semaphore is held.
            await _semaphoreSlim.WaitAsync();

            try
            {
                _isLoadingMoreEvents = true;

                var filteredSummaries = await LoadFilteredSummaries();

                // A non-empty page keeps paging on with 10. A null or empty page sets -1, which
                // stops further threshold loads.
                RemainingItemsThreshold = (filteredSummaries?.IsNullOrEmpty() ?? true) is false ? ThresholdAmount : -1;
            }
            finally
            {
                // Release and flag reset sit in finally so a failed load still lets the next page
                // attempt run.
                _semaphoreSlim.Release();
                _isLoadingMoreEvents = false;
            }
        }

        private void UpdateHeader()
        {
            // Maps the same twelve types as the loaders to localized header strings.
            Header = _currentEventType switch
            {
                _ when _currentEventType == typeof(DiaperEvent) => MobileResources.FilteredTimelineDiaper,
                _ when _currentEventType == typeof(BottleEvent) => MobileResources.FilteredTimelineBottle,
                _ when _currentEventType == typeof(FeedingEvent) => MobileResources.FilteredTimelineFeeding,
                _ when _currentEventType == typeof(BreastFeedEvent) => MobileResources.FilteredTimelineBreastFeeds,
                _ when _currentEventType == typeof(SleepEvent) => MobileResources.FilteredTimelineSleeps,
                _ when _currentEventType == typeof(HeightEvent) => MobileResources.FilteredTimelineHeight,
                _ when _currentEventType == typeof(MedicineEvent) => MobileResources.FilteredTimelineMedicine,
                _ when _currentEventType == typeof(WeightEvent) => MobileResources.FilteredTimelineWeight,
                _ when _currentEventType == typeof(TemperatureEvent) => MobileResources.FilteredTimelineTemperature,
                _ when _currentEventType == typeof(HeadCircumferenceEvent) => MobileResources.FilteredTimelineHeadCircumference,
                _ when _currentEventType == typeof(BathEvent) => MobileResources.FilteredTimelineBath,
                _ when _currentEventType == typeof(PumpEvent) => MobileResources.FilteredTimelinePump,
                _ => throw new Exception($"Unable to Load Filtered Header for Type {_currentEventType}"),
            };
        }

        private void ProcessFilteredSummaries(IDictionary<DateTime, IList<TimelineEvent>> filteredSummaries)
        {
            // Newest day first. The ordering is deferred and only evaluated inside the main-thread
            // callback.
            var orderedSummaries = filteredSummaries.OrderByDescending(x => x.Key);

            // The merge touches the bound collection, so all of it runs on the main thread. The
            // load methods may have continued on a background thread.
            MainThread.BeginInvokeOnMainThread(() =>
            {
                //Duplicated the Collection to prevent any changes while modifying
                var duplicatedSummaries = new List<FilteredTimelineDailySummary>(FilteredSummaries.ToList());

                // Only set when a day not already in the list was added. Updates to existing days
                // need no collection change, because the copy shares the same summary objects.
                bool addAdditionalItem = false;

                foreach (var (date, events) in orderedSummaries)
                {
                    // Matched by calendar date only, ignoring time of day.
                    var summary = duplicatedSummaries.FirstOrDefault(x => x.Date.Date == date.Date);

                    if (summary is not null)
                    {
                        // This summary object is also in FilteredSummaries, so replacing Events
                        // updates the visible day directly, newest event first.
                        summary.Events = new List<TimelineEvent>(events.OrderByDescending(x => x.EventTime));
                    }
                    else
                    {
                        // AddSorted places the new day by the summary's own ordering within the
                        // copy.
                        duplicatedSummaries.AddSorted(new FilteredTimelineDailySummary(date.Date, events));

                        addAdditionalItem = true;
                    }
                }

                // Days that are empty in the live list are dropped from the copy, and the next
                // line then drops any other empty days.
                duplicatedSummaries.RemoveAll(FilteredSummaries.Where(x => x.Events.Count == 0).ToList());

                duplicatedSummaries = duplicatedSummaries.Where(x => x.Events.Count > 0).ToList();

                // ToList snapshots the empty days so the live collection is not modified while it
                // is being enumerated.
                foreach (var emptySummary in FilteredSummaries.Where(x => x.Events.Count == 0).ToList())
                    FilteredSummaries.Remove(emptySummary);

                // When nothing is left, a new empty collection replaces the bound one.
                if (duplicatedSummaries.Count == 0)
                    FilteredSummaries = new ObservableRangeCollection<FilteredTimelineDailySummary>();

                //Add the collection of daily summaries to the list causing the UI to update
                if (addAdditionalItem)
                {
                    // On first fill the whole copy becomes the list. After that days not yet
                    // present are inserted at their sorted position, and days after the last
                    // present one are appended with a Reset notification so the view redraws in full.
                    if (FilteredSummaries.IsNullOrEmpty())
                        FilteredSummaries = new ObservableRangeCollection<FilteredTimelineDailySummary>(duplicatedSummaries);
                    else
                    {
                        // Position in the copy of the last day already displayed. Example: copy
                        // [D5, D4 new, D3, D2 new], live [D5, D3]. Here lastExistingIndex is 2,
                        // the loop inserts D4 at index 1, and AddRange appends D2. If no day is
                        // present the index is -1, so the loop is skipped and the whole copy is
                        // appended.
                        var lastExistingIndex = duplicatedSummaries.FindLastIndex(x => FilteredSummaries.Contains(x));
                        for (var i = 0; i < lastExistingIndex; i++)
                        {
                            if (!FilteredSummaries.Contains(duplicatedSummaries[i]))
                                FilteredSummaries.Insert(i, duplicatedSummaries[i]);
                        }
                        FilteredSummaries.AddRange(duplicatedSummaries.Skip(lastExistingIndex + 1).ToList(), NotifyCollectionChangedAction.Reset);
                    }
                }

                //Set whether there are any list items so we can show the actual list or a placeholder
                HasNoItems = FilteredSummaries.IsNullOrEmpty() || FilteredSummaries.All(x => x.Events.IsNullOrEmpty());
            });
        }

        /// <summary>
        /// Reloads only the given dates and leaves _currentSkipAmount unchanged, so paging
        /// continues from the same point.
        /// </summary>
        private async Task ReloadFilteredSummaries(IList<DateTime> eventDates)
        {
            var filteredSummaries = _currentEventType switch
            {
                _ when _currentEventType == typeof(DiaperEvent) => await _filteredTimelineEventManager.Value.LoadFilteredDailySummaries<DiaperEvent>(eventDates),
                _ when _currentEventType == typeof(BottleEvent) => await _filteredTimelineEventManager.Value.LoadFilteredDailySummaries<BottleEvent>(eventDates),
                _ when _currentEventType == typeof(FeedingEvent) => await _filteredTimelineEventManager.Value.LoadFilteredDailySummaries<FeedingEvent>(eventDates),
                _ when _currentEventType == typeof(BreastFeedEvent) => await _filteredTimelineEventManager.Value.LoadFilteredDailySummaries<BreastFeedEvent>(eventDates),
                _ when _currentEventType == typeof(SleepEvent) => await _filteredTimelineEventManager.Value.LoadFilteredDailySummaries<SleepEvent>(eventDates),
                _ when _currentEventType == typeof(HeightEvent) => await _filteredTimelineEventManager.Value.LoadFilteredDailySummaries<HeightEvent>(eventDates),
                _ when _currentEventType == typeof(MedicineEvent) => await _filteredTimelineEventManager.Value.LoadFilteredDailySummaries<MedicineEvent>(eventDates),
                _ when _currentEventType == typeof(WeightEvent) => await _filteredTimelineEventManager.Value.LoadFilteredDailySummaries<WeightEvent>(eventDates),
                _ when _currentEventType == typeof(TemperatureEvent) => await _filteredTimelineEventManager.Value.LoadFilteredDailySummaries<TemperatureEvent>(eventDates),
                _ when _currentEventType == typeof(HeadCircumferenceEvent) => await _filteredTimelineEventManager.Value.LoadFilteredDailySummaries<HeadCircumferenceEvent>(eventDates),
                _ when _currentEventType == typeof(BathEvent) => await _filteredTimelineEventManager.Value.LoadFilteredDailySummaries<BathEvent>(eventDates),
                _ when _currentEventType == typeof(PumpEvent) => await _filteredTimelineEventManager.Value.LoadFilteredDailySummaries<PumpEvent>(eventDates),
                _ => throw new Exception($"Unable to Load Filtered Summaries for Type {_currentEventType}"),
            };

            ProcessFilteredSummaries(filteredSummaries);
        }

        /// <summary>
        /// The dictionary is keyed by child id. Changes for children other than the selected one
        /// are ignored.
        /// </summary>
        private async Task ReloadFilteredSummaries(IDictionary<string, List<DateTime>> eventDates)
        {
            if (eventDates.ContainsKey(_preferencesService.SelectedChildId))
                await ReloadFilteredSummaries(eventDates[_preferencesService.SelectedChildId]).ConfigureAwait(false);
        }

        private async Task ViewTimelineEvent(object timelineEvent)
        {
            // Set before navigating so the disappearing handler keeps this page's subscriptions.
            _isViewingEvent = true;

            await NavigationService.NavigateToExistingSubEvent(timelineEvent);

            // Logged after navigation returns, using only the event's runtime type name.
            Log.Logger.Information("Filtered Timeline View - View Event - {EventType}", timelineEvent.GetType().Name);
        }
    }
}
