/*
 * Drives the screen for logging or editing one sleep event, described by a start (a local date and
 * a time of day), an end, a duration in seconds and an in-progress flag. Changing the start or the
 * end recomputes Duration from the stored end. Setting Duration moves the stored end to start plus
 * duration and refreshes the end pickers. While the view is showing, a loop adds one second a
 * second to an in-progress sleep and stops when the view disappears. The base class calls the Add,
 * Update and Delete overrides to change the day's event record.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using ProjectHermes.Common.Representations.DailyChildEvent.SubEvents;
using ProjectHermes.Common.Representations.Profile;
using ProjectHermes.Features.Common;
using ProjectHermes.Features.SubEvents.Common;
using ProjectHermes.Infrastructure.Notifications;
using ProjectHermes.Resources;
using ProjectHermes.Rest.Services;
using ProjectHermes.Services.Platform;
using ProjectHermes.Services.Reviews;
using ProjectHermes.Services.Sync;
using ProjectHermes.Database;
using VelriVik.Common.Providers;
using VelriVik.Common.TaskMonitor;
using VelriVik.Mobile.Common.Shared.Infrastructure.MVVM;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ProjectHermes.Common.Representations.Child;
using VelriVik.Mobile.InAppPurchase.Common;
using Color = Xamarin.Forms.Color;

namespace ProjectHermes.Features.SubEvents.Sleep
{
    public partial class ManageSleepView 
    {        
	    }

    public class ManageSleepViewModel : BaseChildEventViewModel<SleepEvent>
    {
        /// <summary>
        /// Full end moment. The EndDate setter replaces only its date and the EndTime setter only
        /// its time of day, each keeping the other part from here.
        /// </summary>
        private DateTimeOffset _endDate;
        private DateTime _loggedDate;
        private TimeSpan _loggedTime;
        private bool _isInProgress;
        private int _duration;
        /// <summary>
        /// Static, so every instance shares it. RefreshDurations replaces it on each start and
        /// ViewIsDisappearing cancels it, which stops the running tick loop.
        /// </summary>
        private static CancellationTokenSource _updateDurationCancellationTokenSource = new CancellationTokenSource();

        /// <summary>
        /// Initializes a new instance of the <see cref="ManageSleepViewModel"/> class.
        /// </summary>
        /// <param name="navigationService">The navigation service.</param>
        /// <param name="userDialogs">The user dialog instance.</param>
        /// <param name="blobSignatureApiService">blob signature api service</param>
        /// <param name="dailyChildEventRepository">daily child event repository.</param>
        /// <param name="preferencesService">preferences service.</param>
        /// <param name="childRepository">child repository.</param>
        /// <param name="profileRepository">profile repository.</param>
        /// <param name="localNotificationScheduler">local notification scheduler</param>
        /// <param name="clientSyncService">client sync service</param>
        /// <param name="reviewService">review service</param>
        public ManageSleepViewModel(
            INavigationService navigationService,
            IUserDialogs userDialogs,
            IBlobSignatureApiService blobSignatureApiService,
            IDailyChildEventRepository dailyChildEventRepository,
            IPreferencesService preferencesService,
            IChildRepository childRepository,
            IProfileRepository profileRepository,
            ILocalNotificationScheduler localNotificationScheduler,
            IClientSyncService clientSyncService,
            IReviewService reviewService,
            IMessagingCenter messagingCenter) : base(navigationService,
            userDialogs,
            blobSignatureApiService,
            dailyChildEventRepository,
            preferencesService,
            childRepository,
            profileRepository,
            localNotificationScheduler,
            clientSyncService,
            reviewService,
            messagingCenter)
        {
            // A new sleep starts at the current local date and time of day, held in two separate
            // fields.
            _loggedDate = SystemTime.UtcNow.ToLocalTime().Date;
            _loggedTime = SystemTime.UtcNow.ToLocalTime().TimeOfDay;
        }

        protected override void ViewIsAppearing(object sender, EventArgs e)
        {
            // Starts the tick loop without awaiting it; the loop ends only when the shared token
            // source is cancelled.
            TaskMonitor.Create(RefreshDurations());
        }

        protected override void ViewIsDisappearing(object sender, EventArgs e)
        {
            // Cancelling makes the pending Task.Delay throw TaskCanceledException, which
            // RefreshDurations catches to end quietly.
            _updateDurationCancellationTokenSource?.Cancel();
        }

        protected override void InitializeNewEvent()
        {
            // Drops the seconds, so 14:37:52 becomes 14:37:00. The end is then set equal to the
            // start, which gives a new sleep no length.
            LoggedTime = new TimeSpan(LoggedTime.Hours, LoggedTime.Minutes, 0);
            _endDate = LoggedDateAndTime;
        }

        protected override void InitializeExistingEvent(SleepEvent existingEvent)
        {
            Notes = existingEvent.Notes;
            LoggedDate = existingEvent.LoggedDate.LocalDateTime.Date;
            LoggedTime = existingEvent.LoggedDate.LocalDateTime.TimeOfDay;
            Images = new ObservableCollection<string>(existingEvent.Images);
            // A stored StartTime also counts as in progress, even when the flag itself is false.
            IsInProgress = existingEvent.IsInProgress || existingEvent.StartTime.HasValue;
            // An in-progress sleep's length is the seconds from its start to now. For example, a
            // start at 10:00:00 UTC and a time now of 10:05:30 give 330. A finished sleep keeps
            // its stored duration.
            Duration = IsInProgress
                ? (int) (SystemTime.UtcNow - existingEvent.LoggedDate).TotalSeconds
                : existingEvent.Duration;
            // Set after Duration because the Duration setter derives _endDate from the start
            // fields; this line fixes it to the event's own start plus the duration.
            _endDate = existingEvent.LoggedDate.AddSeconds(Duration);
        }

        protected override void UpdateLoggedDates()
        {
            // With no saved event the start fields keep their current values.
            if (ExistingEvent != null)
            {
                LoggedDate = ExistingEvent.LoggedDate.LocalDateTime.Date;
                LoggedTime = ExistingEvent.LoggedDate.LocalDateTime.TimeOfDay;
            }
        }

        protected override void AddEvent(
            ProjectHermes.Common.Representations.DailyChildEvent.DailyChildEvent dailyChildEvent,
            Profile profile)
        {
            // The author name comes from the profile, and the start, flag, duration, notes and
            // images come from the current screen state.
            var sleepEvent =
                new SleepEvent(LoggedDateAndTime, IsInProgress, Duration, Notes, Images, profile.FullName);

            dailyChildEvent.AddSleep(sleepEvent);

            // Later DeleteEvent and UpdateEvent calls use this event's Id.
            ExistingEvent = sleepEvent;
        }

        protected override void DeleteEvent(
            ProjectHermes.Common.Representations.DailyChildEvent.DailyChildEvent dailyChildEvent,
            Profile profile)
        {
            if (ExistingEvent != null)
            {
                dailyChildEvent.DeleteSleep(ExistingEvent.Id, profile.FullName);
                // Also drops any local notification scheduled for this sleep, keyed by the child
                // and the event Id.
                LocalNotificationScheduler.CancelNotification<SleepEvent>(SelectedChild.ChildId, ExistingEvent.Id);
            }
        }

        protected override void UpdateEvent(
            ProjectHermes.Common.Representations.DailyChildEvent.DailyChildEvent dailyChildEvent,
            Profile profile)
        {
            // Needs ExistingEvent to be set; it overwrites the stored flag, duration, start, notes
            // and images.
            dailyChildEvent.UpdateSleep(ExistingEvent.Id, IsInProgress, Duration, LoggedDateAndTime, Notes, Images, 
                profile.FullName);
        }

        /// <summary>
        /// DateTime.MinValue stands for having no saved event.
        /// </summary>
        protected override DateTime DetermineExistingEventDate => ExistingEvent?.LoggedDate.LocalDateTime ?? DateTime.MinValue;

        protected override string LastEventAgoText => MobileResources.LastSleepAgo;

        protected override string LastEventNowText => MobileResources.LastSleepNow;

        protected override Task<bool> DeleteConfirmation => UserDialog.ConfirmAsync(
            MobileResources.ConfirmDeletingSleep,
            MobileResources.DeleteSleepTitle,
            MobileResources.Okay,
            MobileResources.Cancel);

        public DateTime EndDate
        {
            // Derived from start plus duration rather than from _endDate. A 23:30 start with 3600
            // seconds ends on the next day.
            get => LoggedDateAndTime.AddSeconds(Duration).Date;
            set
            {
                if (EndDate == value)
                    return;

                // Parse endDate value and attach the end date to the time
                var endDateTime = DateTime.SpecifyKind(value.Date + _endDate.LocalDateTime.TimeOfDay, DateTimeKind.Local);

                // An end before the start shows an alert and leaves _endDate and Duration as they
                // were.
                if (endDateTime < LoggedDateAndTime)
                {
                    UserDialog.Alert(MobileResources.InvalidEndDateDetails, MobileResources.InvalidEndDateHeader,
                        MobileResources.Okay);
                }
                else
                {
                    _endDate = endDateTime;
                    RecalculateDuration();
                }

                // Refresh the UI as the duration may have been invalid
                RaisePropertyChanged();
            }
        }

        public TimeSpan EndTime
        {
            get => LoggedDateAndTime.AddSeconds(Duration).TimeOfDay;
            set
            {
                if (EndTime == value)
                    return;

                // Parse endTime value and attach the end date to the time
                var endDateTime = DateTime.SpecifyKind(_endDate.LocalDateTime.Date + value, DateTimeKind.Local);

                if (endDateTime < LoggedDateAndTime)
                {
                    UserDialog.Alert(MobileResources.InvalidEndDateDetails, MobileResources.InvalidEndDateHeader,
                        MobileResources.Okay);
                }
                else
                {
                    _endDate = endDateTime;
                    RecalculateDuration();
                }

                // Refresh the UI as the duration may have been invalid
                RaisePropertyChanged();
            }
        }

        public bool IsInProgress
        {
            get => _isInProgress;
            set
            {
                // To avoid processing the same event twice
                if (Equals(_isInProgress, value))
                    return;

                _isInProgress = value;
                // ChangeSleepStatusCommand returns a new command on each read, so the binding must
                // be told to read it again when the state changes.
                RaisePropertyChanged(nameof(ChangeSleepStatusCommand));
                RaisePropertyChanged(nameof(IsInProgress));
            }
        }

        public override DateTime LoggedDate
        {
            get => _loggedDate;
            set
            {
                if (Equals(_loggedDate, value))
                    return;

                _loggedDate = value;
                RaisePropertyChanged();

                // recalculate the duration
                RecalculateDuration();
            }
        }

        public override TimeSpan LoggedTime
        {
            get => _loggedTime;
            set
            {
                if (Equals(_loggedTime, value))
                    return;

                // Same rule as LoggedDate: the end stays put and the duration follows.
                _loggedTime = value;
                RaisePropertyChanged();

                // recalculate the duration
                RecalculateDuration();
            }
        }

        public int Duration
        {
            get => _duration;
            set
            {
                if (_duration == value)
                    return;

                _duration = value;
                // The end follows the duration, so each tick of the loop also moves EndDate and
                // EndTime, which get notified here.
                _endDate = LoggedDateAndTime.AddSeconds(value);
                RaisePropertyChanged(nameof(EndDate));
                RaisePropertyChanged(nameof(EndTime));
                RaisePropertyChanged(nameof(ChangeSleepStatusCommand));
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Read fresh each time; IsInProgress and Duration raise a change for this name so the
        /// bound button picks up a new instance.
        /// </summary>
        [DoNotNotify]
        public ICommand ChangeSleepStatusCommand => AwaitCommand.Create(ChangeSleepStatus, null);

        private void ChangeSleepStatus()
        {
            // Flips the state and then saves at once, updating when editing and creating
            // otherwise.
            IsInProgress = !IsInProgress;

            // Resuming an existing sleep measures from its start to now. With a start at 21:00 and
            // now at 21:45 that is 2700 seconds. A duration of zero is left unchanged.
            if (IsInProgress && Duration > 0)
                Duration = (int)(SystemTime.UtcNow - LoggedDateAndTime).TotalSeconds;

            if (IsEditing)
                UpdateEvent();
            else
                CreateEvent();
        }

        private async Task RefreshDurations()
        {
            try
            {
                // Brings an in-progress saved sleep up to date with the time that passed while the
                // view was hidden, before the ticking starts.
                if (ExistingEvent != null && IsInProgress)
                {
                    Duration = (int) (SystemTime.UtcNow - ExistingEvent.LoggedDate).TotalSeconds;
                }

                // Cancels any loop from an earlier appearance before making a fresh source.
                // Otherwise two loops would each add a second per tick.
                _updateDurationCancellationTokenSource.Cancel();
                _updateDurationCancellationTokenSource = new CancellationTokenSource();

                while (true)
                {
                    // While not in progress the loop keeps waiting without changing Duration, so
                    // resuming needs no restart.
                    if (IsInProgress)
                        Duration++;

                    await Task.Delay(TimeSpan.FromSeconds(1), _updateDurationCancellationTokenSource.Token);
                }
            }
            catch (TaskCanceledException)
            {
                // Do nothing, the user has navigated elsewhere
            }
        }

        private void RecalculateDuration()
        {
            // Only a strictly later end changes Duration. An end equal to or before the start
            // leaves the old value, so Duration never turns negative here.
            if (_endDate > LoggedDateAndTime)
                Duration = (int) (_endDate - LoggedDateAndTime).TotalSeconds;
        }
    }
}
