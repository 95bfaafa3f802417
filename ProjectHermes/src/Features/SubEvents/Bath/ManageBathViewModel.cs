/*
 * Backs the screen for logging a bath on a child's daily event. It adds a washed-hair flag to the
 * notes, date, time and images held by BaseChildEventViewModel. It loads these from an existing
 * bath and writes them back through AddBath, UpdateBath or DeleteBath on a DailyChildEvent,
 * passing the acting profile's full name with each change. Deletion is preceded by a confirm
 * dialog.
 */
using Acr.UserDialogs;
using ProjectHermes.Common.Representations.DailyChildEvent.SubEvents;
using ProjectHermes.Services.Reviews;
using ProjectHermes.Services.Sync;
using ProjectHermes.Infrastructure.Notifications;
using ProjectHermes.Database;
using ProjectHermes.Features.SubEvents.Common;
using ProjectHermes.Rest.Services;
using ProjectHermes.Services.Platform;
using VelriVik.Mobile.Common.Shared.Infrastructure.MVVM;
using System;
using System.Windows.Input;
using Xamarin.Forms;
using ProjectHermes.Common.Representations.DailyChildEvent;

namespace ProjectHermes.Features.SubEvents.Bath
{
    public class ManageBathViewModel : BaseChildEventViewModel<BathEvent>
    {
        #region Properties

        private bool washedHair;
        public bool WashedHair {
            get { return washedHair;  }
            set {
                // Returning early on an unchanged value keeps repeated sets from raising change
                // notifications.
                if (washedHair == value) return;
                washedHair = value;
                // The command property builds a new command on each read, so notifying its name
                // makes bindings fetch a fresh instance alongside the flag change.
                RaisePropertyChanged($"{nameof(WashedHairCommand)}");
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Excluded from automatic notification because the WashedHair setter raises it by hand.
        /// </summary>
        [DoNotNotify]
        public ICommand WashedHairCommand => AwaitCommand.Create(() => WashedHair = !WashedHair);

        #endregion

        #region Constructor

        public ManageBathViewModel(INavigationService navigationService, IUserDialogs userDialogs, IBlobSignatureApiService blobSignatureApiService, IDailyChildEventRepository dailyChildEventRepository, IPreferencesService preferencesService, IChildRepository childRepository, IProfileRepository profileRepository, ILocalNotificationScheduler localNotificationScheduler, IClientSyncService clientSyncService, IReviewService reviewService, IMessagingCenter messagingCenter) : base(navigationService, userDialogs, blobSignatureApiService, dailyChildEventRepository, preferencesService, childRepository, profileRepository, localNotificationScheduler, clientSyncService, reviewService, messagingCenter){}

        #endregion

        #region Overrides

        /// <summary>
        /// The single logged DateTimeOffset is split into a local date and a local time of day. For
        /// example, a bath logged at 19:45 local becomes that day at midnight plus 19:45. Images
        /// are copied into a new observable collection, so later adds or removals on the screen
        /// leave the event's own list untouched.
        /// </summary>
        protected override void InitializeExistingEvent(BathEvent existingEvent)
        {
            Notes = existingEvent.Notes;
            LoggedDate = existingEvent.LoggedDate.LocalDateTime.Date;
            LoggedTime = existingEvent.LoggedDate.LocalDateTime.TimeOfDay;
            WashedHair = existingEvent.WashedHair;
            Images = new System.Collections.ObjectModel.ObservableCollection<string>(existingEvent.Images);
        }

        /// <summary>
        /// Only an event being edited has its date and time reset from the stored value. A new
        /// entry keeps whatever LoggedDate and LoggedTime already hold.
        /// </summary>
        protected override void UpdateLoggedDates()
        {
            if (ExistingEvent is {} eventRepresentation)
            {
                LoggedDate = eventRepresentation.LoggedDate.LocalDateTime.Date;
                LoggedTime = eventRepresentation.LoggedDate.LocalDateTime.TimeOfDay;
            }
        }

        protected override void AddEvent(global::ProjectHermes.Common.Representations.DailyChildEvent.DailyChildEvent dailyChildEvent, global::ProjectHermes.Common.Representations.Profile.Profile profile)
        {
            // The new bath takes the screen's current values, with the combined LoggedDateAndTime
            // as its timestamp.
            dailyChildEvent.AddBath(new BathEvent(WashedHair, LoggedDateAndTime, Notes, Images, profile.FullName));
        }

        protected override void DeleteEvent(global::ProjectHermes.Common.Representations.DailyChildEvent.DailyChildEvent dailyChildEvent, global::ProjectHermes.Common.Representations.Profile.Profile profile)
        {
            // Without an existing event there is nothing to remove, so the call does nothing.
            if(ExistingEvent is {} eventRepresentation)
                dailyChildEvent.DeleteBath(eventRepresentation.Id, profile.FullName);
        }

        protected override void UpdateEvent(global::ProjectHermes.Common.Representations.DailyChildEvent.DailyChildEvent dailyChildEvent, global::ProjectHermes.Common.Representations.Profile.Profile profile)
        {
            dailyChildEvent.UpdateBath(ExistingEvent.Id, WashedHair, LoggedDateAndTime, Notes, Images, profile.FullName);
        }

        /// <summary>
        /// DateTime.MinValue is the result when no event is being edited.
        /// </summary>
        protected override DateTime DetermineExistingEventDate => ExistingEvent?.LoggedDate.LocalDateTime ?? DateTime.MinValue;
        
        protected override string LastEventAgoText => Resources.MobileResources.LastBathAgo;

        protected override string LastEventNowText => Resources.MobileResources.LastBathChangeNow;

        /// <summary>
        /// Each read opens a new dialog, and the task yields true only when the user picks Okay.
        /// </summary>
        protected override System.Threading.Tasks.Task<bool> DeleteConfirmation =>
            UserDialog.ConfirmAsync(Resources.MobileResources.ConfirmDeletingBath, Resources.MobileResources.DeleteBathTitle, Resources.MobileResources.Okay, Resources.MobileResources.Cancel);

        #endregion
    }
}
