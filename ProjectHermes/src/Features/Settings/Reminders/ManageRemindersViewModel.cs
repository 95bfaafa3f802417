/*
 * Backs the page that edits one local reminder, either as a one-off date and time or as a
 * repeating interval. Initialize takes the reminder passed in, keeps an unedited clone, and splits
 * its one-off date into the separate date and time properties the page binds to. Saving recombines
 * them, validates, writes the reminder into the selected child's stored reminder list, reschedules
 * its notifications and navigates back with the edited reminder. Closing, the back button and
 * OnNavigatedBack hand back or restore the clone instead.
 */
using System;
using System.Linq;
using System.Windows.Input;
using System.Threading.Tasks;
using VelriVik.Common.Providers;
using VelriVik.Mobile.Common.Shared.Infrastructure.MVVM;
using Acr.UserDialogs;
using ProjectHermes.Database;
using ProjectHermes.Database.Entities.Notifications;
using ProjectHermes.Infrastructure.Notifications;
using Serilog;
using ProjectHermes.Resources;
using Xamarin.Forms.Internals;
using ProjectHermes.Services.Platform;

namespace ProjectHermes.Features.Settings.Reminders
{
    public class ManageRemindersViewModel : BasePageViewModel
    {
        private readonly IUserDialogs _userDialogs = null!;
        private readonly IChildReminderRepository _childReminderRepository = null!;
        private readonly IPreferencesService _preferencesService = null!;
        private readonly ILocalNotificationScheduler _localNotificationScheduler = null!;

        /// <summary>
        /// Unedited copy taken in Initialize; it is passed back on close and restored in
        /// OnNavigatedBack, because the edited reminder is the same instance the caller passed in.
        /// </summary>
        private LocalReminder _originalLocalReminder = new LocalReminder();
        private LocalReminder localReminder = new LocalReminder();
        private DateTime reminderDate = SystemTime.UtcNow.LocalDateTime.Date;
        /// <summary>
        /// The date's TimeOfDay is zero, so the time starts at midnight until SetupReminderDate
        /// sets it.
        /// </summary>
        private TimeSpan reminderTime = SystemTime.UtcNow.LocalDateTime.Date.TimeOfDay;
        public LocalReminder LocalReminder
        {
            get => localReminder;
            set
            {
                if (Equals(localReminder, value))
                    return;

                localReminder = value;
                RaisePropertyChanged(nameof(LocalReminder));
            }
        }

        public DateTime ReminderDate
        {
            get => reminderDate;
            set
            {
                if (DateTime.Equals(reminderDate, value))
                    return;

                reminderDate = value;
                RaisePropertyChanged(nameof(ReminderDate));
            }
        }

        public TimeSpan ReminderTime
        {
            get => reminderTime;
            set
            {
                if (TimeSpan.Equals(reminderTime, value))
                    return;

                reminderTime = value;
                RaisePropertyChanged(nameof(ReminderTime));
            }
        }

        /// <summary>
        /// Recomputed on each read as the local time two years ahead.
        /// </summary>
        public DateTime MaximumDate
        {
            get => SystemTime.UtcNow.LocalDateTime.AddYears(2);
        }

        [DoNotNotify]
        public ICommand CloseCommand => AwaitCommand.Create(() => NavigationService.NavigateBack(_originalLocalReminder, animated: true));

        [DoNotNotify]
        public ICommand SaveReminderCommand => AwaitCommand.Create(async () => await SaveReminder());

        public ManageRemindersViewModel(
            INavigationService navigationService,
            IUserDialogs userDialogs,
            IChildReminderRepository childReminderRepository,
            IPreferencesService preferencesService,
            ILocalNotificationScheduler localNotificationScheduler)
            : base(navigationService)
        {
            _userDialogs = userDialogs;
            _childReminderRepository = childReminderRepository;
            _preferencesService = preferencesService;
            _localNotificationScheduler = localNotificationScheduler;
        }

        public override void Initialize(object data)
        {
            if (data is LocalReminder currentReminder)
            {
                // Cloned before any edits, because SetupReminderDate and SaveReminder change the
                // passed instance itself.
                _originalLocalReminder = currentReminder.Clone();

                LocalReminder = currentReminder;
                // Only runs when a LocalReminder was passed; any other data leaves the defaults in
                // place.
                SetupReminderDate();
            }
        }

        public override Task OnNavigatedBack()
        {
            LocalReminder = _originalLocalReminder;
            return Task.CompletedTask;
        }

        /// <summary>
        /// The back button backs out as the close icon does, handing the kept clone back to the list.
        /// </summary>
        protected override bool OnAndroidBackButtonPressed()
        {
            CloseCommand.Execute(null);
            return true;
        }

        private async Task SaveReminder()
        {
            // The picked date at midnight plus the picked time, marked local so the offset comes
            // from the device zone; a date at midnight plus 09:30 gives 09:30 local on that day.
            // This is set before validation, so a rejected save still leaves the new date on the
            // reminder.
            LocalReminder.OnceOffDate = new DateTimeOffset(
                DateTime.SpecifyKind(
                    ReminderDate.Date + ReminderTime,
                    DateTimeKind.Local));

            if (!await IsValid())
                return;

            // Only the first stored record for the selected child is used.
            var reminderToUpdate = (await _childReminderRepository
                .Retrieve(x => x.ChildId == _preferencesService.SelectedChildId)
                .ConfigureAwait(false))
                .FirstOrDefault();

            if (reminderToUpdate is not null)
            {
                var reminderIndex = reminderToUpdate.LocalReminders
                    .IndexOf(x => x.SubEventType == LocalReminder.SubEventType);
                
                // The reminder is matched by SubEventType; if the child has no record or no
                // matching entry, nothing is saved or rescheduled, yet the navigation below still
                // returns the edited reminder.
                if(reminderIndex >= 0)
                {
                    reminderToUpdate.LocalReminders[reminderIndex] = LocalReminder;
                    await _childReminderRepository.CreateOrUpdate(reminderToUpdate).ConfigureAwait(false);
                    // Notifications for that sub-event are rescheduled only after the record has
                    // been written.
                    await _localNotificationScheduler.ScheduleForNewSubEvent(LocalReminder.SubEventType, _preferencesService.SelectedChildId, false, false);
                }
            }

            await NavigationService.NavigateBack(LocalReminder, animated: true);
        }

        private async Task<bool> IsValid()
        {
            // A one-off reminder must lie in the future; DateTimeOffset comparison uses the
            // instant, so the local offset does not affect the check against UTC now.
            if (!LocalReminder.IsRepeating &&
                LocalReminder.OnceOffDate < SystemTime.UtcNow)
            {
                await _userDialogs.AlertAsync(
                    MobileResources.ReminderDatePastDetails,
                    MobileResources.ReminderDatePastHeader,
                    MobileResources.Okay);
                return false;
            }

            // A repeating interval must be at least one minute: blank days, blank hours and 0
            // minutes convert to zero and are rejected, while 0 days, 0 hours and 1 minute pass.
            if (LocalReminder.IsRepeating &&
                LocalReminder.RepeatInterval <= TimeSpan.FromSeconds(59))
            {
                await _userDialogs.AlertAsync(
                    MobileResources.ReminderIntervalInvalidDetails,
                    MobileResources.ReminderIntervalInvalidHeader,
                    MobileResources.Okay);
                return false;
            }

            return true;
        }

        private void SetupReminderDate()
        {
            // A one-off date at or before now is replaced with tomorrow at 09:00 local time, which
            // is converted implicitly to a DateTimeOffset with the local offset.
            if (LocalReminder.OnceOffDate <= SystemTime.UtcNow)
            {
                var currentDate = DateTime.Now.AddDays(1);

                LocalReminder.OnceOffDate = new DateTime(
                    currentDate.Year,
                    currentDate.Month,
                    currentDate.Day,
                    hour: 9,
                    minute: 0,
                    second: 0,
                    DateTimeKind.Local);
            }

            // Split back into a local date and time of day for the separate pickers; SaveReminder
            // recombines them.
            ReminderDate = LocalReminder.OnceOffDate.ToLocalTime().Date;
            ReminderTime = LocalReminder.OnceOffDate.ToLocalTime().TimeOfDay;
        }
    }
}
