/*
 * Handles adding, editing and deleting a diaper-change entry on a child's daily record. Two toggle
 * properties record whether the diaper was wet and whether it was dirty. The class overrides hooks
 * of BaseChildEventViewModel that receive the day's event record and the current profile. When
 * saving, DetermineDiaperState merges the toggles into one DiaperState. When an existing entry is
 * opened, InitializeExistingEvent copies its notes, local date and time, state flags and images
 * into the bound properties, so later updates start from the stored values.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using Humanizer;
using ProjectHermes.Common.Representations.DailyChildEvent.SubEvents;
using ProjectHermes.Common.Representations.Enums;
using ProjectHermes.Database;
using ProjectHermes.Features.SubEvents.Common;
using ProjectHermes.Infrastructure.Notifications;
using ProjectHermes.Resources;
using ProjectHermes.Rest.Services;
using ProjectHermes.Services.Platform;
using ProjectHermes.Services.Reviews;
using ProjectHermes.Services.Sync;
using VelriVik.Mobile.Common.Shared.Infrastructure.MVVM;
using Xamarin.Forms;
using AwaitCommand = VelriVik.Mobile.Common.Shared.Infrastructure.MVVM.AwaitCommand;
namespace ProjectHermes.Features.SubEvents.Diaper
{
    public class ManageDiaperViewModel : BaseChildEventViewModel<DiaperEvent>
    {
        public bool IsWetDiaperSelected
        {
            get => _isWetDiaperSelected;
            set
            {
                // The equality guard skips notifications when a binding writes back the same
                // value.
                if (_isWetDiaperSelected == value) return;
                _isWetDiaperSelected = value;
                // The SelectWeeCommand getter calls AwaitCommand.Create on every read, so raising
                // its change makes bindings read it again.
                RaisePropertyChanged(nameof(SelectWeeCommand));
                RaisePropertyChanged(nameof(IsWetDiaperSelected));
            }
        }

        /// <summary>
        /// Defaults to true, so a new entry is saved as Wet unless the user changes the toggles.
        /// </summary>
        private bool _isWetDiaperSelected = true;
        public bool IsDirtyDiaperSelected
        {
            get => _isDirtyDiaperSelected;
            set
            {
                if (_isDirtyDiaperSelected == value) return;
                _isDirtyDiaperSelected = value;
                RaisePropertyChanged(nameof(SelectPooCommand));
                RaisePropertyChanged(nameof(IsDirtyDiaperSelected));
            }
        }

        private bool _isDirtyDiaperSelected;
        /// <summary>
        /// Change notifications for these commands are raised by hand from the toggle setters.
        /// </summary>
        [DoNotNotify]
        public ICommand SelectWeeCommand => AwaitCommand.Create(() =>
        {
            // Each tap flips the toggle, so the value always differs and the setter's guard always
            // lets it through.
            IsWetDiaperSelected = !IsWetDiaperSelected;
        });
        [DoNotNotify]
        public ICommand SelectPooCommand => AwaitCommand.Create(() =>
        {
            IsDirtyDiaperSelected = !IsDirtyDiaperSelected;
        });
        public ManageDiaperViewModel(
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
            IMessagingCenter messagingCenter) 
                : base(
                    navigationService,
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
        }

        protected override void InitializeExistingEvent(DiaperEvent existingEvent)
        {
            Notes = existingEvent.Notes;
            // The stored DateTimeOffset is shown in local time and split into date and time parts.
            // For example, 23:30 UTC seen from UTC+2 gives the next day's date and 01:30.
            LoggedDate = existingEvent.LoggedDate.LocalDateTime.Date;
            LoggedTime = existingEvent.LoggedDate.LocalDateTime.TimeOfDay;

            // HasFlag checks bits, so a stored Wet | Dirty turns on both toggles.
            IsWetDiaperSelected = existingEvent.DiaperState.HasFlag(DiaperState.Wet);
            IsDirtyDiaperSelected = existingEvent.DiaperState.HasFlag(DiaperState.Dirty);

            // The constructor copies the stored list into a new collection, so adding or removing
            // images here leaves existingEvent.Images as it was.
            Images = new System.Collections.ObjectModel.ObservableCollection<string>(existingEvent.Images);
        }

        protected override void UpdateLoggedDates()
        {
            // For a new entry there is no stored date, so LoggedDate and LoggedTime keep their
            // current values.
            if (ExistingEvent != null)
            {
                LoggedDate = ExistingEvent.LoggedDate.LocalDateTime.Date;
                LoggedTime = ExistingEvent.LoggedDate.LocalDateTime.TimeOfDay;
            }
        }

        protected override void AddEvent(ProjectHermes.Common.Representations.DailyChildEvent.DailyChildEvent dailyChildEvent, ProjectHermes.Common.Representations.Profile.Profile profile)
        {
            // Builds the entry from the current toggles, the combined date and time, notes and
            // images, and records the profile's FullName with it.
            dailyChildEvent.AddDiaper(
                new DiaperEvent(
                    DetermineDiaperState(),
                    LoggedDateAndTime,
                    Notes,
                    Images,
                    profile.FullName));
        }

        protected override void DeleteEvent(ProjectHermes.Common.Representations.DailyChildEvent.DailyChildEvent dailyChildEvent, ProjectHermes.Common.Representations.Profile.Profile profile)
        {
            // When the entry was never saved, there is nothing to remove and the call does
            // nothing.
            if (ExistingEvent != null)
                dailyChildEvent.DeleteDiaper(ExistingEvent.Id, profile.FullName);
        }

        protected override void UpdateEvent(ProjectHermes.Common.Representations.DailyChildEvent.DailyChildEvent dailyChildEvent, ProjectHermes.Common.Representations.Profile.Profile profile)
        {
            // The stored Id is kept and all other fields are taken again from the current form,
            // including a freshly derived state.
            dailyChildEvent.UpdateDiaper(
                ExistingEvent.Id,
                DetermineDiaperState(),
                LoggedDateAndTime,
                Notes,
                Images,
                profile.FullName);
        }

        /// <summary>
        /// Falls back to DateTime.MinValue when no entry is being edited.
        /// </summary>
        protected override DateTime DetermineExistingEventDate => ExistingEvent?.LoggedDate.LocalDateTime ?? DateTime.MinValue;
        protected override string LastEventAgoText => MobileResources.LastDiaperChangeAgo;
        protected override string LastEventNowText => MobileResources.LastDiaperChangeNow;
        /// <summary>
        /// The dialog is shown each time this property is read. It completes with true when the
        /// user picks Okay.
        /// </summary>
        protected override Task<bool> DeleteConfirmation => UserDialog.ConfirmAsync(
            MobileResources.ConfirmDeletingDiaper,
                MobileResources.DeleteDiaperTitle,
                MobileResources.Okay,
                MobileResources.Cancel);
        /// <summary>
        /// Both toggles off gives DiaperState.Dry, which is passed on as it is. Both on gives
        /// Wet | Dirty.
        /// </summary>
        private DiaperState DetermineDiaperState()
        {
            var diaperState = DiaperState.Dry;
            // The combined case is checked first. With Wet on and Dirty off, the first two
            // branches fail and the third sets Wet.
            if (IsDirtyDiaperSelected && IsWetDiaperSelected)
            {
                diaperState = DiaperState.Wet | DiaperState.Dirty;
            }
            else if (IsDirtyDiaperSelected)
            {
                diaperState = DiaperState.Dirty;
            }
            else if (IsWetDiaperSelected)
            {
                diaperState = DiaperState.Wet;
            }

            return diaperState;
        }
    }
}
