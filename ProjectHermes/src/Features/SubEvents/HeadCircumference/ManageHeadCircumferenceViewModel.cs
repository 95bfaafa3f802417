/*
 * Adds, edits and deletes a head circumference sub-event for the selected child. The user enters
 * the value in their preferred length unit, and HeadCircumferenceInCentimeter converts it back to
 * centimeters before AddEvent or UpdateEvent writes it to the daily event. The class overrides
 * hooks of BaseChildEventViewModel. A new event starts from a unit-dependent default, which is
 * then replaced asynchronously with the child's last completed measurement.
 */
using System;
using Humanizer;
using ProjectHermes.Common.Representations.DailyChildEvent.SubEvents;
using ProjectHermes.Common.Representations.Enums;
using ProjectHermes.Database;
using ProjectHermes.Features.SubEvents.Common;
using ProjectHermes.Infrastructure.ExtensionMethods;
using ProjectHermes.Infrastructure.Notifications;
using ProjectHermes.Resources;
using ProjectHermes.Rest.Services;
using ProjectHermes.Services.Platform;
using ProjectHermes.Services.Reviews;
using ProjectHermes.Services.Sync;
using Acr.UserDialogs;
using VelriVik.Mobile.Common.Shared.Infrastructure.MVVM;
using Xamarin.Essentials;
using Xamarin.Forms;
using TaskMonitor = VelriVik.Common.TaskMonitor;

namespace ProjectHermes.Features.SubEvents.HeadCircumference
{
    public class ManageHeadCircumferenceViewModel : BaseChildEventViewModel<HeadCircumferenceEvent>
    {
        /// <summary>
        /// Held in the user's preferred unit, not necessarily centimeters.
        /// </summary>
        private double headCircumference;

        private double HeadCircumferenceInCentimeter
        {
            // With centimeters preferred, the value is returned as is; otherwise it is converted
            // with ToCentimeter, so the stored value is always centimeter-based.
            get => PreferencesService.UnitOfMeasureLength == UnitOfMeasureLength.Centimeter ?
                HeadCircumference : HeadCircumference.ToCentimeter();
        }
        
        public double HeadCircumference
        {
            get => headCircumference;
            set
            {
                // Unchanged values skip both notifications.
                if (headCircumference == value)
                    return;

                headCircumference = value;
                // The centimeter property is derived from this field, so its change is announced
                // too.
                RaisePropertyChanged(nameof(HeadCircumferenceInCentimeter));
                RaisePropertyChanged();
            }
        }

        public string HeadCircumferenceMeasurement => PreferencesService.UnitOfMeasureLength.Humanize();
        
        /// <summary>
        /// Centimeters use 0 decimals and the other unit 2, the same precision used when rounding
        /// in InitializeNewEvent.
        /// </summary>
        public int HeadCircumferenceMeasurementDecimalPoints => PreferencesService.UnitOfMeasureLength ==
                                                        UnitOfMeasureLength.Centimeter ? 0 : 2;
        
        /// <summary>
        /// Bounds are in the displayed unit: 15 to 50 for centimeters, 6 to 20 for the other unit.
        /// </summary>
        public double MinimumHeadCircumference => PreferencesService.UnitOfMeasureLength ==
            UnitOfMeasureLength.Centimeter ? 15.0 : 6.0;
        
        public double MaximumHeadCircumference => PreferencesService.UnitOfMeasureLength ==
            UnitOfMeasureLength.Centimeter ? 50.0 : 20.0;
        
        public ManageHeadCircumferenceViewModel(INavigationService navigationService, IUserDialogs userDialogs, IBlobSignatureApiService blobSignatureApiService, IDailyChildEventRepository dailyChildEventRepository, IPreferencesService preferencesService, IChildRepository childRepository, IProfileRepository profileRepository, ILocalNotificationScheduler localNotificationScheduler, IClientSyncService clientSyncService, IReviewService reviewService, IMessagingCenter messagingCenter) : base(navigationService, userDialogs, blobSignatureApiService, dailyChildEventRepository, preferencesService, childRepository, profileRepository, localNotificationScheduler, clientSyncService, reviewService, messagingCenter)
        {
            // The default is 30 or 12 depending on unit. Either initialize hook may later replace
            // it.
            HeadCircumference = PreferencesService.UnitOfMeasureLength == UnitOfMeasureLength.Centimeter ? 30.0 : 12.0;
        }
        
        protected override void InitializeNewEvent()
        {
            TaskMonitor.TaskMonitor.Create(async () =>
            {
                // ConfigureAwait(false) lets the continuation run off the UI thread, which is why
                // the property is set through BeginInvokeOnMainThread.
                var lastEvent = await DailyChildEventRepository.RetrieveLastCompletedSubEvent<HeadCircumferenceEvent>(PreferencesService.SelectedChildId).ConfigureAwait(false);
                // With no earlier measurement, the constructor default stays.
                if (lastEvent is not null)
                {
                    // The stored value is converted to the preferred unit and rounded. For
                    // example, 34.6 in centimeters becomes 35, while the other unit keeps 2
                    // decimals.
                    MainThread.BeginInvokeOnMainThread(() => HeadCircumference =
                        Math.Round(lastEvent.HeadCircumference.ToPreferredLength(PreferencesService.UnitOfMeasureLength), PreferencesService.
                            UnitOfMeasureLength == UnitOfMeasureLength.Centimeter ? 0 : 2));
                }
            });
        }
        
        protected override void InitializeExistingEvent(HeadCircumferenceEvent existingEvent)
        {
            Notes = existingEvent.Notes;
            LoggedDate = existingEvent.LoggedDate.LocalDateTime.Date;
            LoggedTime = existingEvent.LoggedDate.LocalDateTime.TimeOfDay;
            // Unlike the new-event path, this converted value is not rounded.
            HeadCircumference = existingEvent.HeadCircumference.ToPreferredLength(PreferencesService.UnitOfMeasureLength);
            // Builds a new collection from the event's images rather than reusing the event's own
            // instance.
            Images = new(existingEvent.Images);
        }
        
        protected override void UpdateLoggedDates()
        {
            // Only an edited event has its date and time reset; a new event keeps the current
            // values.
            if(ExistingEvent is not null)
            {
                LoggedDate = ExistingEvent.LoggedDate.LocalDateTime.Date;
                LoggedTime = ExistingEvent.LoggedDate.LocalDateTime.TimeOfDay;
            }
        }

        protected override void AddEvent(ProjectHermes.Common.Representations.DailyChildEvent.DailyChildEvent dailyChildEvent, ProjectHermes.Common.Representations.Profile.Profile profile)
        {
            // Writes centimeters whatever the display unit, recording the profile's full name with
            // the entry.
            dailyChildEvent.AddHeadCircumference(new(HeadCircumferenceInCentimeter, LoggedDateAndTime, Notes, Images, profile.FullName));
        }
        
        protected override void DeleteEvent(ProjectHermes.Common.Representations.DailyChildEvent.DailyChildEvent dailyChildEvent, ProjectHermes.Common.Representations.Profile.Profile profile)
        {
            // Without an existing event there is nothing to delete, so the call is skipped.
            if(ExistingEvent is not null)
                dailyChildEvent.DeleteHeadCircumference(ExistingEvent.Id, profile.FullName);
        }

        protected override void UpdateEvent(ProjectHermes.Common.Representations.DailyChildEvent.DailyChildEvent dailyChildEvent,
            ProjectHermes.Common.Representations.Profile.Profile profile)
        {
            // Replaces the existing event's values by its Id, again passing centimeters.
            dailyChildEvent.UpdateHeadCircumference(ExistingEvent.Id, HeadCircumferenceInCentimeter, LoggedDateAndTime,
                Notes, Images, profile.FullName);
        }


        /// <summary>
        /// DateTime.MinValue stands for the case with no existing event.
        /// </summary>
        protected override DateTime DetermineExistingEventDate => ExistingEvent?.LoggedDate.LocalDateTime ?? DateTime.MinValue;
        protected override string LastEventAgoText => MobileResources.LastHeadCircumferenceMeasurementAgo;
        protected override string LastEventNowText => MobileResources.LastHeadCircumferenceMeasurementNow;
        /// <summary>
        /// Acr.UserDialogs resolves this task to true when the Okay button is chosen.
        /// </summary>
        protected override System.Threading.Tasks.Task<bool> DeleteConfirmation => UserDialog.ConfirmAsync(MobileResources.ConfirmDeletingHeadCircumference,
            MobileResources.DeleteHeadCircumferenceTitle, MobileResources.Okay, MobileResources.Cancel);
    }
}
