/*
 * Runs the reminder settings page for the active account. Construction starts two background
 * tasks: one loads the account's active children and their reminder records, and the other fetches
 * a read signature for profile blobs into SASToken. Loading fetches each reminder's last event
 * date in its own background task. It then selects a child on the main thread and shows that
 * child's reminders sorted by sub-event name. While the view is visible, a selected-child message
 * swaps the shown list, and a reminder returned from the manage page replaces its entry. On
 * disappearing, the shown list is saved back to the preferred child's record, and each reminder's
 * notification is scheduled or cancelled.
 */
using ProjectHermes.Database;
using ProjectHermes.Database.Entities.Notifications;
using ProjectHermes.Infrastructure.Notifications;
using ProjectHermes.Rest.Services;
using ProjectHermes.Services.Platform;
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
using Xamarin.Forms.Internals;
using ProjectHermes.Common.Helpers;
using ProjectHermes.Common.Representations.DailyGeneralEvent;
using ProjectHermes.Common.Representations.DailyChildEvent;
using ProjectHermes.Common.Messages.Enums;
using ProjectHermes.Common.Representations.Child;

namespace ProjectHermes.Features.Settings.Reminders
{
    public class ListRemindersViewModel : BasePageViewModel
    {
        #region Services
        private readonly IChildReminderRepository _childReminderRepository;
        private readonly IChildRepository _childRepository;
        private readonly IMessagingCenter _messagingCenter;
        private readonly IPreferencesService _preferencesService;
        private readonly IDailyChildEventRepository _dailyChildEventRepository;
        private readonly IDailyGeneralEventRepository _dailyGeneralEventRepository;
        private readonly ILocalNotificationScheduler _localNotificationScheduler;
        #endregion

        #region Properties
        /// <summary>
        /// Holds the reminder record of every loaded child. LocalReminders is rebuilt from it when
        /// the selected child changes. It starts empty, so a child change before loading finishes
        /// yields an empty list.
        /// </summary>
        IList<ChildReminder> _childReminders = new List<ChildReminder>();
        #endregion

        #region Bindable Properties
        ObservableCollection<ProjectHermes.Common.Representations.Child.Child> _Children = new ObservableCollection<ProjectHermes.Common.Representations.Child.Child>();
        public ObservableCollection<ProjectHermes.Common.Representations.Child.Child> Children
        {
            get => _Children;
            set
            {
                if (Equals(Children, value))
                {
                    return;
                }

                _Children = value;
                RaisePropertyChanged(nameof(Children));
            }
        }

        /// <summary>
        /// Starts as an empty Child rather than null, so ChangeReminders can read
        /// SelectedChild.ChildId before any children are loaded.
        /// </summary>
        ProjectHermes.Common.Representations.Child.Child _SelectedChild = new ProjectHermes.Common.Representations.Child.Child();
        public ProjectHermes.Common.Representations.Child.Child SelectedChild
        {
            get => _SelectedChild;
            set
            {
                if (Equals(_SelectedChild, value))
                {
                    return;
                }

                _SelectedChild = value;
                RaisePropertyChanged(nameof(SelectedChild));
            }
        }

        ObservableCollection<LocalReminder> _localReminders = new ObservableCollection<LocalReminder>();
        public ObservableCollection<LocalReminder> LocalReminders
        {
            get => _localReminders;
            set
            {
                if (Equals(LocalReminders, value))
                {
                    return;
                }

                _localReminders = value;
                RaisePropertyChanged(nameof(LocalReminders));
            }
        }

        string _sasToken = "";
        public string SASToken
        {
            get => _sasToken;
            set
            {
                // Ordinal comparison means an identical token raises no change notification.
                if (string.Equals(_sasToken, value, StringComparison.Ordinal))
                {
                    return;
                }

                _sasToken = value;
                RaisePropertyChanged(nameof(SASToken));
            }
        }
        #endregion

        #region Commands
        [DoNotNotify]
        public ICommand ManageReminderCommand => AwaitCommand.Create(async (LocalReminder reminder) =>
        {
            await NavigationService.NavigateToModal<ManageRemindersViewModel>(reminder, true);
        });
        #endregion

        #region Constructor
        public ListRemindersViewModel(
            INavigationService navigationService,
            IChildReminderRepository childReminderRepository,
            IChildRepository childRepository,
            IBlobSignatureApiService blobSignatureApiService,
            IMessagingCenter messagingCenter,
            IPreferencesService preferencesService,
            IDailyChildEventRepository dailyChildEventRepository,
            IDailyGeneralEventRepository dailyGeneralEventRepository,
            ILocalNotificationScheduler localNotificationScheduler) : base(navigationService)
        {
            _childReminderRepository = childReminderRepository;
            _childRepository = childRepository;
            _messagingCenter = messagingCenter;
            _preferencesService = preferencesService;
            _dailyChildEventRepository = dailyChildEventRepository;
            _dailyGeneralEventRepository = dailyGeneralEventRepository;
            _localNotificationScheduler = localNotificationScheduler;

            // Neither task is awaited, so the constructor returns before children, reminders or
            // the token exist. The two tasks run independently and either may finish first.
            TaskMonitor.Create(async () => await LoadReminders().ConfigureAwait(false));
            TaskMonitor.Create(async () =>
            {
                var token = await blobSignatureApiService.GetBlobReadAccessSignature(BlobContainerType.Profile);
                SASToken = token;
            });
        }
        #endregion

        #region Private
        async Task LoadReminders()
        {
            // Children are fetched first because their IDs select which reminder records are
            // retrieved.
            var children = await _childRepository.RetrieveActiveChildrenForAccount(_preferencesService.ActiveAccountId).ConfigureAwait(false);
            var childReminders = await _childReminderRepository.RetrieveForChildren(children.Select(x => x.ChildId).ToList()).ConfigureAwait(false);

            // Cached here because ChangeReminders and ViewIsDisappearing both work from this
            // field, not from the displayed collection.
            _childReminders = childReminders;

            // Returns at once. The dates are written later onto these same LocalReminder objects,
            // which the list below also holds.
            PopulateLastEventDates(_childReminders);

            // After ConfigureAwait(false) this code may be off the UI thread, so bound properties
            // are set through the main thread.
            MainThread.BeginInvokeOnMainThread(() =>
            {
                Children = new ObservableCollection<ProjectHermes.Common.Representations.Child.Child>(children);
                // Prefers the child stored in preferences and falls back to the first loaded
                // child.
                SelectedChild = Children.FirstOrDefault(x => x.ChildId == _preferencesService.SelectedChildId) ?? Children.FirstOrDefault();
                // If the selected child has no reminder record, an empty list is shown. This path
                // sorts by SubEventName, while ChangeReminders keeps stored order.
                LocalReminders = new ObservableCollection<LocalReminder>(_childReminders.FirstOrDefault(x => x.ChildId == SelectedChild.ChildId)?.LocalReminders.OrderBy(x => x.SubEventName).ToList() ?? new List<LocalReminder>());
            });
        }

        /// <summary>
        /// Starts one unawaited task per reminder. For example, two children with three reminders
        /// each start six lookups that may finish in any order.
        /// </summary>
        private void PopulateLastEventDates(IList<ChildReminder> childReminders)
        {
            foreach (var currentChildReminder in childReminders)
            {
                foreach (var currentReminder in currentChildReminder.LocalReminders)
                {
                    TaskMonitor.Create(async () =>
                    {
                        DateTimeOffset lastSubEventDate;

                        // The sub-event's parent type picks the source. Child events are looked up
                        // by child ID, while general events are looked up by account ID only. So
                        // general-event reminders of different children get the same date.
                        var parentType = ParentTypeHelper.DetermineParentType(currentReminder.SubEventType);
                        if (parentType == typeof(DailyChildEvent))
                        {
                            lastSubEventDate = await _dailyChildEventRepository.RetrieveLastCompletedSubEventDate(currentReminder.SubEventType, currentChildReminder.ChildId).ConfigureAwait(false);
                        }
                        else if (parentType == typeof(DailyGeneralEvent))
                        {
                            lastSubEventDate = await _dailyGeneralEventRepository.RetrieveLastSubEventDate(_preferencesService.ActiveAccountId, currentReminder.SubEventType).ConfigureAwait(false);
                        }
                        else
                        {
                            // Thrown inside the monitored task, so it does not reach the caller,
                            // and this reminder's LastEventDate is left unchanged.
                            throw new Exception($"Unable to Determine Parent Type for Type - {currentReminder.SubEventType}");
                        }

                        MainThread.BeginInvokeOnMainThread(() =>
                        {
                            // Set on the main thread because the reminder object may already be
                            // shown in the bound list.
                            currentReminder.LastEventDate = lastSubEventDate;
                        });
                    });
                }
            }
        }

        /// <summary>
        /// Runs when the selected-child message arrives while the page is visible.
        /// </summary>
        private void ChangeReminders()
        {
            // If the preferred ID matches no loaded child, the current SelectedChild is kept.
            SelectedChild = Children.FirstOrDefault(x => x.ChildId == _preferencesService.SelectedChildId) ?? SelectedChild;
            // A child without a record gets an empty list.
            LocalReminders = new ObservableCollection<LocalReminder>(_childReminders.FirstOrDefault(x => x.ChildId == SelectedChild.ChildId)?.LocalReminders ?? new List<LocalReminder>());
        }
        #endregion

        #region Event Handlers
        #region Pop Navigation Handling
        /// <summary>
        /// Only the displayed collection is changed here. The cached record picks up the edit when
        /// ViewIsDisappearing writes the collection back.
        /// </summary>
        public override Task OnNavigatedBackTo(object result)
        {
            if (result is LocalReminder localReminderSetting)
            {
                // Matches by SubEventType, so each type is assumed to appear at most once per
                // child. An unmatched result is ignored.
                var selectedIndex = LocalReminders.IndexOf(x => x.SubEventType == localReminderSetting.SubEventType);
                if (selectedIndex >= 0)
                {
                    // Replacing by index keeps the item's position, and the ObservableCollection
                    // reports it as one replacement.
                    LocalReminders[selectedIndex] = localReminderSetting;
                }
            }

            return Task.CompletedTask;
        }
        #endregion

        #region View Lifecycle Events Handling
        protected override void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);
            // Subscribes on every appearance and is paired with the unsubscribe on disappearance,
            // so handlers do not pile up.
            _messagingCenter.Subscribe<PreferencesService>(this, Constants.Messages.SelectedChildChanged, (service) =>
            {
                ChangeReminders();
            });
        }

        /// <summary>
        /// Saving and scheduling continue after the awaits, so they may finish after the page has
        /// gone.
        /// </summary>
        protected override async void ViewIsDisappearing(object sender, EventArgs e)
        {
            base.ViewIsDisappearing(sender, e);
            _messagingCenter.Unsubscribe<PreferencesService>(this, Constants.Messages.SelectedChildChanged);

            // Looks up by the stored preference ID, not SelectedChild. If no loaded record
            // matches, nothing is saved or scheduled.
            var childReminder = _childReminders.FirstOrDefault(x => x.ChildId == _preferencesService.SelectedChildId);
            if (childReminder != null)
            {
                // Assigns the displayed collection itself, so the record and the list now share
                // one object.
                childReminder.LocalReminders = LocalReminders;
                // Saved before notifications are touched, so scheduling reads the updated settings
                // order-wise after persistence.
                await _childReminderRepository.CreateOrUpdate(childReminder).ConfigureAwait(false);

                // A reminder switched on schedules its notification; one switched off cancels it.
                foreach (var localReminder in childReminder.LocalReminders)
                {
                    // Reminders are handled one at a time. Each scheduling call is awaited before
                    // the next, while cancelling is synchronous.
                    if (localReminder.IsEnabled)
                        await _localNotificationScheduler.ScheduleForNewSubEvent(localReminder.SubEventType, childReminder.ChildId).ConfigureAwait(false);
                    else
                        _localNotificationScheduler.CancelNotification(localReminder.SubEventType, childReminder.ChildId);
                }
            }
        }
        #endregion
        #endregion
    }
}
