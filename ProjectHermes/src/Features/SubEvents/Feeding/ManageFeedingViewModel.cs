/*
 * Backs the screen for adding, editing and deleting a feeding entry for the selected child,
 * filling in the feeding-specific parts of BaseChildEventViewModel<FeedingEvent>. The constructor
 * attaches a non-empty rule to Food and starts a background load of the child's stored feeding
 * events, whose food names become the Suggestions list. The overrides copy an event being edited
 * into the form and apply the form to a DailyChildEvent as an add, update or delete, stamped with
 * the acting profile's full name.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using ProjectHermes.Common.Representations.DailyChildEvent.SubEvents;
using ProjectHermes.Common.Representations.Profile;
using ProjectHermes.Database;
using ProjectHermes.Features.SubEvents.Common;
using ProjectHermes.Infrastructure.Notifications;
using ProjectHermes.Resources;
using ProjectHermes.Rest.Services;
using ProjectHermes.Services.Platform;
using ProjectHermes.Services.Reviews;
using ProjectHermes.Services.Sync;
using VelriVik.Common.TaskMonitor;
using VelriVik.Mobile.Common.Shared.Infrastructure.MVVM;
using VelriVik.Mobile.Common.Shared.Infrastructure.Validation;
using VelriVik.Mobile.Common.Shared.Infrastructure.Validation.Rules;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace ProjectHermes.Features.SubEvents.Feeding
{
    public class ManageFeedingViewModel : BaseChildEventViewModel<FeedingEvent>
    {
        #region Constructors

        public ManageFeedingViewModel(INavigationService navigationService,
                                      IUserDialogs userDialogs,
                                      IBlobSignatureApiService blobSignatureApiService,
                                      IDailyChildEventRepository dailyChildEventRepository,
                                      IPreferencesService preferencesService,
                                      IChildRepository childRepository,
                                      IProfileRepository profileRepository,
                                      ILocalNotificationScheduler localNotificationScheduler,
                                      IClientSyncService clientSyncService,
                                      IReviewService reviewService,
                                      IMessagingCenter messagingCenter) : base(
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
            // The rule is added to the ValidatableObject created by the field initializer, so it
            // only applies while that instance stays in Food.
            SetupValidations();

            // The load runs as a monitored task that the constructor does not await, so
            // Suggestions stays an empty list until the query completes.
            TaskMonitor.Create(async () =>
            {
                // ConfigureAwait(false) lets the continuation run off the UI thread, which is why
                // the assignment below is posted back to the main thread, where bound views
                // receive PropertyChanged.
                var feedingEvents = await dailyChildEventRepository.RetrieveAllSubEvents<FeedingEvent>(PreferencesService.SelectedChildId)
                                                                   .ConfigureAwait(false);

                MainThread.BeginInvokeOnMainThread(() =>
                {
                    // Null foods become empty strings and blank ones are then dropped; duplicates
                    // are matched ignoring case in the current culture, so "Milk" and "milk" leave
                    // one entry, the first one met.
                    Suggestions = new List<string>(feedingEvents.Select(x => x.Food ?? "")
                                                                .Where(x => !string.IsNullOrWhiteSpace(x))
                                                                .Distinct(StringComparer.CurrentCultureIgnoreCase));
                });
            });
        }

        #endregion Constructors

        #region Properties

        private List<string> _Suggestions = new List<string>();
        public List<string> Suggestions
        {
            get => _Suggestions;
            set
            {
                // List<string> compares by reference here, so assigning a new list with the same
                // items still raises the change.
                if (Equals(Suggestions, value)) { return; }

                _Suggestions = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Wrapping the text in ValidatableObject lets the rules in its Validations collection be
        /// checked against the entered value.
        /// </summary>
        private ValidatableObject<string> _Food = new ValidatableObject<string>();
        public ValidatableObject<string> Food
        {
            get => _Food;
            set
            {
                if (Equals(Food, value)) { return; }

                _Food = value;
                RaisePropertyChanged();
            }
        }

        #endregion Properties

        #region Private Helper Methods

        private void SetupValidations()
        {
            Food.Validations.Add(new IsNotNullOrEmptyRule<string>());
        }

        protected override void InitializeExistingEvent(FeedingEvent existingEvent)
        {
            Notes = existingEvent.Notes;
            // The stored time is converted to local time and split, so an entry logged at 18:30
            // local gives that day at midnight plus a time of day of 18:30.
            LoggedDate = existingEvent.LoggedDate.LocalDateTime.Date;
            LoggedTime = existingEvent.LoggedDate.LocalDateTime.TimeOfDay;
            // The value goes into the constructor's object, so an edit keeps its rule.
            Food.Value = existingEvent.Food;
            Images = new ObservableCollection<string>(existingEvent.Images);
        }

        protected override void UpdateLoggedDates()
        {
            // For a new event the date and time fields are left as they are.
            if (ExistingEvent is not null)
            {
                LoggedDate = ExistingEvent.LoggedDate.LocalDateTime.Date;
                LoggedTime = ExistingEvent.LoggedDate.LocalDateTime.TimeOfDay;
            }
        }

        protected override void AddEvent(ProjectHermes.Common.Representations.DailyChildEvent.DailyChildEvent dailyChildEvent, Profile profile)
        {
            // The food text is passed as Food.Value without a check at this point.
            dailyChildEvent.AddFeeding(new FeedingEvent(LoggedDateAndTime, Food.Value, Notes, Images, profile.FullName));
        }

        protected override void DeleteEvent(ProjectHermes.Common.Representations.DailyChildEvent.DailyChildEvent dailyChildEvent, Profile profile)
        {
            if (ExistingEvent is not null)
            {
                // With no event being edited, the daily event is left unchanged.
                dailyChildEvent.DeleteFeeding(ExistingEvent.Id, profile.FullName);
            }
        }

        protected override void UpdateEvent(ProjectHermes.Common.Representations.DailyChildEvent.DailyChildEvent dailyChildEvent, Profile profile)
        {
            // The change is recorded against the existing event's Id with the form's current date,
            // food, notes, images and the profile's name.
            dailyChildEvent.UpdateFeeding(ExistingEvent.Id, LoggedDateAndTime, Food.Value, Notes, Images, profile.FullName);
        }

        /// <summary>
        /// With no event being edited, the date falls back to DateTime.MinValue.
        /// </summary>
        protected override DateTime DetermineExistingEventDate => ExistingEvent?.LoggedDate.LocalDateTime ?? DateTime.MinValue;
        protected override string LastEventAgoText => MobileResources.LastFeedingAgo;
        protected override string LastEventNowText => MobileResources.LastFeedingNow;
        /// <summary>
        /// Each read of this property opens a new confirmation dialog; the result is true when the
        /// user picks Okay.
        /// </summary>
        protected override Task<bool> DeleteConfirmation => UserDialog.ConfirmAsync(MobileResources.ConfirmDeletingFeeding,
                                                                                    MobileResources.DeleteFeedingTitle,
                                                                                    MobileResources.Okay,
                                                                                    MobileResources.Cancel);

        #endregion Private Helper Methods
    }
}
