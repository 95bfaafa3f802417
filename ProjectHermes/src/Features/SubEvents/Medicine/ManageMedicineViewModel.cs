/*
 * Drives the screen for logging, editing or deleting a child's medicine entry, on top of a shared
 * base view model for child events. The constructor first attaches a required-value rule to the
 * medicine field. It then starts a lookup of all earlier medicine sub-events for the selected
 * child, which become a distinct, case-insensitive list of name suggestions published on the main
 * thread. InitializeExistingEvent copies a loaded entry's notes, local date and time, medicine and
 * images into the bindable state. The add, update and delete overrides hand that state and the
 * acting profile's full name to the daily event aggregate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using ProjectHermes.Common.Representations.DailyChildEvent.SubEvents;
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

namespace ProjectHermes.Features.SubEvents.Medicine
{
    public class ManageMedicineViewModel : BaseChildEventViewModel<MedicineEvent>
    {
        /// <summary>
        /// Starts as an empty list so bindings never see null before the suggestion lookup
        /// finishes.
        /// </summary>
        private List<string> suggestions = new List<string>();

        public List<string> Suggestions
        {
            get => suggestions;
            set
            {
                // List<string> keeps reference equality, so assigning a freshly built list always
                // raises the change, while re-assigning the same instance is skipped.
                if (Equals(Suggestions, value))
                {
                    return;
                }

                suggestions = value;
                RaisePropertyChanged(nameof(Suggestions));
            }
        }

        /// <summary>
        /// The constructor adds the non-empty rule to this instance's Validations, so any other
        /// object assigned through the setter would carry no rules.
        /// </summary>
        private ValidatableObject<string> medicine = new ValidatableObject<string>();

        public ValidatableObject<string> Medicine
        {
            get => medicine;
            set
            {
                if (Equals(Medicine, value))
                {
                    return;
                }

                medicine = value;
                RaisePropertyChanged(nameof(Medicine));
            }
        }

        public ManageMedicineViewModel(INavigationService navigationService,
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
            // Runs before the lookup starts, so the rule is in place as soon as the field can be
            // bound.
            SetupValidations();

            // The constructor does not await this lookup, so Suggestions stays empty until it
            // completes.
            TaskMonitor.Create(async () =>
            {
                // ConfigureAwait(false) lets the continuation resume off the UI thread, which is
                // why the result is marshalled back below.
                var medicineEvents = await dailyChildEventRepository.RetrieveAllSubEvents<MedicineEvent>(PreferencesService.SelectedChildId)
                                                           .ConfigureAwait(false);

                // Null names become empty strings and are then dropped with blank ones, and names
                // differing only in case collapse to the first one seen, e.g. "Aspirin",
                // "ASPIRIN", null and " " give just ["Aspirin"].
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    // Must be on main thread because the Suggestion list is bound to the UI
                    Suggestions = new List<string>(medicineEvents.Select(x => x.Medicine ?? "")
                                                                 .Where(x => !string.IsNullOrWhiteSpace(x))
                                                                 .Distinct(StringComparer.CurrentCultureIgnoreCase));
                });
            });
        }

        private void SetupValidations()
        {
            Medicine.Validations.Add(new IsNotNullOrEmptyRule<string>());
        }

        protected override void InitializeExistingEvent(MedicineEvent existingEvent)
        {
            Notes = existingEvent.Notes;

            // The stored offset is converted to device-local time before splitting, e.g. 23:30 at
            // +00:00 viewed at +02:00 gives the next day's date and a time of 01:30.
            LoggedDate = existingEvent.LoggedDate.LocalDateTime.Date;
            LoggedTime = existingEvent.LoggedDate.LocalDateTime.TimeOfDay;

            // The value goes into the constructor's object, so an edit keeps its rule.
            Medicine.Value = existingEvent.Medicine;

            Images = new(existingEvent.Images);
        }

        /// <summary>
        /// Re-applies the loaded entry's local date and time; with no loaded entry the current
        /// values are left as they are.
        /// </summary>
        protected override void UpdateLoggedDates()
        {
            if (ExistingEvent != null)
            {
                LoggedDate = ExistingEvent.LoggedDate.LocalDateTime.Date;
                LoggedTime = ExistingEvent.LoggedDate.LocalDateTime.TimeOfDay;
            }
        }

        protected override void AddEvent(ProjectHermes.Common.Representations.DailyChildEvent.DailyChildEvent dailyChildEvent,
                                         ProjectHermes.Common.Representations.Profile.Profile profile)
        {
            // A new entry uses the combined date and time from the base, and records the acting
            // profile's full name with it.
            dailyChildEvent.AddMedicine(new MedicineEvent(LoggedDateAndTime, Medicine.Value, Notes, Images, profile.FullName));
        }

        protected override void DeleteEvent(ProjectHermes.Common.Representations.DailyChildEvent.DailyChildEvent dailyChildEvent,
                                            ProjectHermes.Common.Representations.Profile.Profile profile)
        {
            // With no loaded entry there is nothing to delete, so the aggregate is left untouched.
            if (ExistingEvent != null)
            {
                dailyChildEvent.DeleteMedicine(ExistingEvent.Id, profile.FullName);
            }
        }

        protected override void UpdateEvent(ProjectHermes.Common.Representations.DailyChildEvent.DailyChildEvent dailyChildEvent,
                                            ProjectHermes.Common.Representations.Profile.Profile profile)
        {
            // Targets the loaded entry by its Id, replacing its time, medicine, notes and images
            // and recording the profile's full name.
            dailyChildEvent.UpdateMedicine(ExistingEvent.Id, LoggedDateAndTime, Medicine.Value, Notes, Images, profile.FullName);
        }

        /// <summary>
        /// Falls back to DateTime.MinValue when no entry has been loaded.
        /// </summary>
        protected override DateTime DetermineExistingEventDate => ExistingEvent?.LoggedDate.LocalDateTime ?? DateTime.MinValue;

        protected override string LastEventAgoText => MobileResources.LastMedicineAgo;

        protected override string LastEventNowText => MobileResources.LastMedicineNow;

        /// <summary>
        /// Being expression-bodied, each read of this property opens a new confirmation dialog and
        /// returns its task, which yields true only when the user picks Okay.
        /// </summary>
        protected override Task<bool> DeleteConfirmation => UserDialog.ConfirmAsync(MobileResources.ConfirmDeletingMedicine,
                                                                                    MobileResources.DeleteMedicineTitle,
                                                                                    MobileResources.Okay,
                                                                                    MobileResources.Cancel);
    }
}
