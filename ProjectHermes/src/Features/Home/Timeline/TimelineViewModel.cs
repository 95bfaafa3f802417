/*
 * Drives the home timeline screen by building one empty TimelineDailySummary for each day from the
 * earliest logged date through today, then filling those days with events loaded from the timeline
 * event manager. Messages about changed child or general events reload only the affected days,
 * while theme, login, selected-child and profile changes rebuild the whole list.
 * RegisterMessageSubscriptions and UnregisterMessageSubscriptions are meant to be called in pairs.
 * Both ways of picking a day only send a "ScrollToTimelineDate" message and never change
 * CurrentDayIndex themselves.
 */
using Acr.UserDialogs;
using ProjectHermes.Database;
using ProjectHermes.Features.Children;
using ProjectHermes.Features.Home.Timeline.Managers;
using ProjectHermes.Features.Home.Timeline.Messages;
using ProjectHermes.Features.Home.Timeline.Models;
using ProjectHermes.Features.Login;
using ProjectHermes.Features.Settings;
using ProjectHermes.Infrastructure;
using ProjectHermes.Infrastructure.ExtensionMethods;
using ProjectHermes.Infrastructure.Messaging;
using ProjectHermes.Services.Platform;
using Serilog;
using VelriVik.Common.ExtensionMethods;
using VelriVik.Common.Providers;
using VelriVik.Common.TaskMonitor;
using VelriVik.Mobile.Common.Shared.Infrastructure.MVVM;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace ProjectHermes.Features.Home.Timeline
{
    public class TimelineViewModel : BaseViewModel
    {
        private readonly IUserDialogs _userDialogs;
        private readonly ITimelineEventManager _timelineEventManager;
        private readonly IMessagingCenter _messagingCenter;
        private readonly IPreferencesService _preferencesService;
        private readonly IDailyGeneralEventRepository _generalEventRepository;

        /// <summary>
        /// Earliest logged date from the last full reload; it bounds both the day list and the date
        /// picker, and keeps its default value until ReloadAllData reaches the repository.
        /// </summary>
        private DateTime _minimumDate;

        public TimelineViewModel(INavigationService navigationService,
                                 IUserDialogs userDialogs,
                                 ITimelineEventManager timelineEventManager,
                                 IMessagingCenter messagingCenter,
                                 IPreferencesService preferencesService,
                                 IDailyGeneralEventRepository generalEventRepository) : base(navigationService)
        {
            this._userDialogs = userDialogs;
            this._timelineEventManager = timelineEventManager;
            this._messagingCenter = messagingCenter;
            this._preferencesService = preferencesService;
            this._generalEventRepository = generalEventRepository;

            // Starts the first full load through TaskMonitor, since a constructor can't await it.
            TaskMonitor.Create(async () =>
            {
                await ReloadAllData();
            });
        }

        private ObservableCollection<TimelineDailySummary> _dailySummaries = new ObservableCollection<TimelineDailySummary>();
        public ObservableCollection<TimelineDailySummary> DailySummaries
        {
            get
            {
                return _dailySummaries;
            }
            set
            {
                if (Equals(_dailySummaries, value))
                {
                    return;
                }

                _dailySummaries = value;
                RaisePropertyChanged(nameof(DailySummaries));
            }
        }

        private int _currentDayIndex;
        /// <summary>
        /// Index into DailySummaries of the day shown; a full reload sets it to the last entry, the
        /// newest day.
        /// </summary>
        public int CurrentDayIndex
        {
            get
            {
                return _currentDayIndex;
            }
            set
            {
                if (_currentDayIndex == value)
                {
                    return;
                }

                _currentDayIndex = value;
                RaisePropertyChanged(nameof(CurrentDayIndex));
                Log.Logger.Information("TimeLineViewModel - Current Index set to {Index}", _currentDayIndex);
            }
        }

        /// <summary>
        /// Starts true so the no-children state isn't shown before ReloadAllData has checked the
        /// selected child.
        /// </summary>
        private bool _hasChildren = true;
        public bool HasChildren
        {
            get
            {
                return _hasChildren;
            }
            set
            {
                if (_hasChildren == value)
                {
                    return;
                }

                _hasChildren = value;
                RaisePropertyChanged(nameof(HasChildren));
            }
        }

        /// <summary>
        /// Expression-bodied, so each read of these command properties builds a new command.
        /// </summary>
        [DoNotNotify]
        public ICommand ViewTimelineEventCommand => AwaitCommand.Create<object>(ViewTimelineEvent);

        /// <summary>
        /// Only broadcasts the chosen date; whatever subscribes to "ScrollToTimelineDate" does the
        /// scrolling.
        /// </summary>
        [DoNotNotify]
        public ICommand ScrollToDateCommand => AwaitCommand.Create<DateTime>((date) =>
        {
            Log.Logger.Information("Timeline View - Scroll To Date Tapped");
            _messagingCenter.Send(this, "ScrollToTimelineDate", new ScrollToTimelineDateMessage(date));
        });

        [DoNotNotify]
        public ICommand ShowDatePopupCommand => AwaitCommand.Create(ShowDatePopup);

        [DoNotNotify]
        public ICommand AddChildCommand => AwaitCommand.Create(() => NavigationService.NavigateTo<ManageChildViewModel>());

        /// <summary>
        /// Handlers use ConfigureAwait(false), so reloads may continue off the UI thread;
        /// AddDailySummaries moves the updates back onto the main thread.
        /// </summary>
        public void RegisterMessageSubscriptions()
        {
            _messagingCenter.Subscribe<DailyChildEventRepository, DailyChildEventsModifiedMessage>(this, "DailyChildEventsModified", async (repository, message) =>
            {
                await ReloadSpecificDailySummaries(message.ModifiedEventDates).ConfigureAwait(false);
            });
            _messagingCenter.Subscribe<DailyGeneralEventRepository, DailyGeneralEventsModifiedMessage>(this, "DailyGeneralEventsModified", async (repository, message) =>
            {
                await ReloadSpecificDailySummaries(message.ModifiedEventDates).ConfigureAwait(false);
            });
            _messagingCenter.Subscribe<SettingsViewModel>(this, "ThemeChanged", async (viewModel) =>
            {
                await ReloadAllData().ConfigureAwait(false);
            });
            _messagingCenter.Subscribe<LoginViewModel>(this, "LoginChanged", async (viewModel) =>
            {
                await ReloadAllData().ConfigureAwait(false);
            });
            _messagingCenter.Subscribe<PreferencesService>(this, "SelectedChildChanged", async (model) =>
            {
                await ReloadAllData().ConfigureAwait(false);
            });
            _messagingCenter.Subscribe<ProfileRepository>(this, "ProfileUpdated", async (service) =>
            {
                await ReloadAllData().ConfigureAwait(false);
            });
        }

        /// <summary>
        /// Each call must match a Subscribe above by sender type, message type and name, or that
        /// handler stays registered.
        /// </summary>
        public void UnregisterMessageSubscriptions()
        {
            _messagingCenter.Unsubscribe<DailyChildEventRepository, DailyChildEventsModifiedMessage>(this, "DailyChildEventsModified");
            _messagingCenter.Unsubscribe<DailyGeneralEventRepository, DailyGeneralEventsModifiedMessage>(this, "DailyGeneralEventsModified");
            _messagingCenter.Unsubscribe<PreferencesService>(this, "SelectedChildChanged");
            _messagingCenter.Unsubscribe<SettingsViewModel>(this, "ThemeChanged");
            _messagingCenter.Unsubscribe<LoginViewModel>(this, "LoginChanged");
            _messagingCenter.Unsubscribe<ProfileRepository>(this, "ProfileUpdated");
        }

        /// <summary>
        /// Returns early and leaves the list unchanged when no child is selected, so the view can
        /// show its no-children state.
        /// </summary>
        private async Task ReloadAllData()
        {
            HasChildren = !string.IsNullOrWhiteSpace(_preferencesService.SelectedChildId);
            if (!HasChildren)
            {
                return;
            }

            _minimumDate = await _generalEventRepository.GetMinimumLoggedDate(_preferencesService.ActiveAccountId);

            var currentDate = _minimumDate;

            var timelineDailySummaries = new List<TimelineDailySummary>();
            // A do-while, so at least one day is added even if the minimum date is after today.
            // With the minimum on the 1st at midnight and today the 3rd, it adds the 1st, 2nd and
            // 3rd, giving three entries.
            do
            {
                timelineDailySummaries.Add(new TimelineDailySummary(currentDate.Date, new List<TimelineEvent>()));
                currentDate = currentDate.AddDays(1);
            }
            while (currentDate <= SystemTime.UtcNow.LocalDateTime.Date);

            // Replacing the whole collection raises one change for DailySummaries instead of one
            // per added day.
            DailySummaries = new ObservableCollection<TimelineDailySummary>(timelineDailySummaries);
            // Points at the last entry, the newest day; in the example above that is index 2.
            CurrentDayIndex = DailySummaries.Count - 1;

            // Events arrive after the empty days are shown; the range starts one day before the
            // minimum date, and AddDailySummaries skips any returned day not in the list.
            var dailySummaries = await _timelineEventManager.LoadDailySummaries(_minimumDate.AddDays(-1), SystemTime.UtcNow.LocalDateTime.Date);
            AddDailySummaries(dailySummaries);
        }

        private void AddDailySummaries(IDictionary<DateTime, IList<TimelineEvent>> dailySummaries)
        {
            // Posts the update to the main thread without waiting, because bound objects change
            // and callers may be on a worker thread after ConfigureAwait(false); the method
            // returns before the update runs.
            MainThread.BeginInvokeOnMainThread(() =>
            {
                foreach (var currentDailySummary in dailySummaries)
                {
                    // Matches by calendar day, ignoring time of day; returned days outside
                    // DailySummaries are skipped.
                    var dailySummary = DailySummaries.FirstOrDefault(x => x.Date.Date == currentDailySummary.Key.Date);
                    if (dailySummary is not null)
                    {
                        // The TimelineEvents setter doesn't sort, so a descending copy is made
                        // here; assigning through the setter also raises HasTimelineEvents.
                        dailySummary.TimelineEvents = new List<TimelineEvent>(currentDailySummary.Value.OrderByDescending(x => x.EventTime));
                    }
                }
            });
        }

        private async Task ReloadSpecificDailySummaries(IList<DateTime> eventDates)
        {
            var dailySummaries = await _timelineEventManager.LoadDailySummaries(eventDates).ConfigureAwait(false);
            AddDailySummaries(dailySummaries);
        }

        /// <summary>
        /// Keyed by child id; dates for other children are ignored, so only changes for the
        /// selected child reload anything.
        /// </summary>
        private async Task ReloadSpecificDailySummaries(IDictionary<string, List<DateTime>> eventDates)
        {
            if (eventDates.ContainsKey(_preferencesService.SelectedChildId))
            {
                var dailySummaries = await _timelineEventManager.LoadDailySummaries(eventDates[_preferencesService.SelectedChildId]).ConfigureAwait(false);
                AddDailySummaries(dailySummaries);
            }
        }

        private async Task ViewTimelineEvent(object timelineEvent)
        {
            if (timelineEvent is null)
            {
                return;
            }

            await NavigationService.NavigateToExistingSubEvent(timelineEvent);
            // Logs only after navigation completes, with the runtime type name of the passed item.
            Log.Logger.Information("Timeline View - View Event - {EventType}", timelineEvent.GetType().Name);
        }

        private async Task ShowDatePopup()
        {
            // Limits the picker to the span the day list covers, from the earliest logged date to
            // today.
            var result = await _userDialogs.DatePromptAsync(new DatePromptConfig
            {
                IsCancellable = true,
                MinimumDate = _minimumDate.Date,
                MaximumDate = SystemTime.UtcNow.LocalDateTime.Date,
                iOSPickerStyle = iOSPickerStyle.Compact,
            });

            // Cancelling leaves Ok false, so no message is sent; the time part is dropped before
            // sending.
            if (result.Ok)
            {
                _messagingCenter.Send(this, "ScrollToTimelineDate", new ScrollToTimelineDateMessage(result.SelectedDate.Date));
            }
        }
    }
}
