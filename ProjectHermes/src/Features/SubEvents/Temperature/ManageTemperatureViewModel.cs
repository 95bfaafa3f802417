/*
 * Edits one temperature reading for the selected child. The reading is shown and entered in the
 * user's preferred unit and handed to the shared child-event base class in Celsius. The base class
 * drives the work through the overrides. A new entry is prefilled from the last completed
 * temperature event, and an existing one copies its notes, date, time, value and images into the
 * bound properties. Adding, updating and deleting act on the daily event passed in and attach the
 * current profile's full name, and every stored value comes from TemperatureInCelsius.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Humanizer;
using ProjectHermes.Common.Representations.DailyChildEvent.SubEvents;
using ProjectHermes.Common.Representations.Profile;
using ProjectHermes.Database;
using ProjectHermes.Features.SubEvents.Common;
using ProjectHermes.Infrastructure.ExtensionMethods;
using ProjectHermes.Infrastructure.Notifications;
using ProjectHermes.Rest.Services;
using ProjectHermes.Services.Platform;
using ProjectHermes.Services.Reviews;
using ProjectHermes.Services.Sync;
using VelriVik.Common.TaskMonitor;
using VelriVik.Mobile.Common.Shared.Infrastructure.MVVM;
using Xamarin.Essentials;

namespace ProjectHermes.Features.SubEvents.Temperature
{
    public class ManageTemperatureViewModel : BaseChildEventViewModel<TemperatureEvent>
    {
        /// <summary>
        /// Derived from the displayed value on each read, so it needs no field of its own; in
        /// Celsius mode the value passes through unchanged.
        /// </summary>
        private double TemperatureInCelsius => (PreferencesService.UnitOfMeasureTemperature == ProjectHermes.Common.Representations.Enums.UnitOfMeasureTemperature.Fahrenheit) ? Temperature.ToCelsius() : Temperature;

        /// <summary>
        /// The bounds follow the unit preference at read time, so they match the unit Temperature
        /// is shown in.
        /// </summary>
        public double MinimumTemperature => (PreferencesService.UnitOfMeasureTemperature == ProjectHermes.Common.Representations.Enums.UnitOfMeasureTemperature.Fahrenheit) ? Constants.Temperature.MinimumImperial : Constants.Temperature.MinimumMetric;

        public double MaximumTemperature => (PreferencesService.UnitOfMeasureTemperature == ProjectHermes.Common.Representations.Enums.UnitOfMeasureTemperature.Fahrenheit) ? Constants.Temperature.MaximumImperial : Constants.Temperature.MaximumMetric;

        private double temperature = 0;
        public double Temperature
        {
            get => temperature; 
            set
            {
                // Equal values return early, so setting the same reading again raises no change
                // notification.
                if (temperature == value)
                {
                    return;
                }
                temperature = value;
                // TemperatureInCelsius is raised as well because it is computed from this field.
                RaisePropertyChanged(nameof(TemperatureInCelsius));
                RaisePropertyChanged(nameof(Temperature));
            }
        }

        /// <summary>
        /// Unit label for the view: the preference enum turned into readable text by Humanizer.
        /// </summary>
        public string TemperatureMeasurement => PreferencesService.UnitOfMeasureTemperature.Humanize();

        public ManageTemperatureViewModel(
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
            Xamarin.Forms.IMessagingCenter messagingCenter) : base(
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
            // Starts at body temperature in the preferred unit: 98.6 for Fahrenheit or 37
            // otherwise. Since 37 × 9 / 5 + 32 is 98.6, both start at the same reading until a
            // loaded event replaces it.
            Temperature = (PreferencesService.UnitOfMeasureTemperature == ProjectHermes.Common.Representations.Enums.UnitOfMeasureTemperature.Fahrenheit) ? 98.6 : 37;
        }

        #region Overrides

        protected override void InitializeNewEvent()
        {
            TaskMonitor.Create(async () =>
            {
                // ConfigureAwait(false) lets the continuation run off the UI thread, which is why
                // the assignment below is sent back through MainThread.
                var lastEvent = await DailyChildEventRepository.RetrieveLastCompletedSubEvent<TemperatureEvent>(PreferencesService.SelectedChildId).ConfigureAwait(false);
                // With no earlier completed temperature event, the constructor's default stays in
                // place.
                if (lastEvent is not null)
                {
                    MainThread.BeginInvokeOnMainThread(() =>
                    {
                        // lastEvent.Temperature is stored in Celsius, so, like the existing-event
                        // path, it is converted to Fahrenheit when that unit is selected.
                        Temperature = lastEvent.Temperature.ToPreferredTemperature(PreferencesService.UnitOfMeasureTemperature);
                    });
                }
            });
        }

        protected override void InitializeExistingEvent(TemperatureEvent existingEvent)
        {
            Notes = existingEvent.Notes;
            LoggedDate = existingEvent.LoggedDate.LocalDateTime.Date;
            LoggedTime = existingEvent.LoggedDate.LocalDateTime.TimeOfDay;
            // Stored Celsius is converted and rounded to two decimals. For example, 38.123 gives
            // 68.6214 + 32 = 100.6214, shown as 100.62.
            Temperature = (PreferencesService.UnitOfMeasureTemperature == ProjectHermes.Common.Representations.Enums.UnitOfMeasureTemperature.Fahrenheit)
                ? Math.Round(existingEvent.Temperature * 9 / 5 + 32, 2)
                : existingEvent.Temperature;
            // A new collection is filled from the event's images, so adding or removing items here
            // does not change existingEvent.Images.
            Images = new ObservableCollection<string>(existingEvent.Images);
        }

        protected override void UpdateLoggedDates()
        {
            // Only an existing event has a logged date to restore; for a new event the date and
            // time are left as they are.
            if (ExistingEvent is not null)
            {
                LoggedDate = ExistingEvent.LoggedDate.LocalDateTime.Date;
                LoggedTime = ExistingEvent.LoggedDate.LocalDateTime.TimeOfDay;
            }
        }

        protected override void AddEvent(ProjectHermes.Common.Representations.DailyChildEvent.DailyChildEvent dailyChildEvent, Profile profile) => 
            dailyChildEvent.AddTemperature(new TemperatureEvent(TemperatureInCelsius, LoggedDateAndTime, Notes, Images, profile.FullName));

        protected override void DeleteEvent(ProjectHermes.Common.Representations.DailyChildEvent.DailyChildEvent dailyChildEvent, Profile profile)
        {
            // Without an existing event there is nothing to delete, so the call does nothing.
            if (ExistingEvent is not null)
            {
                dailyChildEvent.DeleteTemperature(ExistingEvent.Id, profile.FullName);
            }
        }

        protected override void UpdateEvent(ProjectHermes.Common.Representations.DailyChildEvent.DailyChildEvent dailyChildEvent, Profile profile) =>
            dailyChildEvent.UpdateTemperature(ExistingEvent.Id, TemperatureInCelsius, LoggedDateAndTime, Notes, Images, profile.FullName);

        /// <summary>
        /// DateTime.MinValue is returned when no existing event is set.
        /// </summary>
        protected override DateTime DetermineExistingEventDate => ExistingEvent?.LoggedDate.LocalDateTime ?? DateTime.MinValue;

        protected override string LastEventAgoText => Resources.MobileResources.LastTemperatureMeasurementAgo;

        protected override string LastEventNowText => Resources.MobileResources.LastTemperatureMeasurementNow;

        /// <summary>
        /// Resolves to true or false from the user's Okay or Cancel choice in the confirmation
        /// dialog.
        /// </summary>
        protected override Task<bool> DeleteConfirmation =>
            UserDialog.ConfirmAsync(Resources.MobileResources.ConfirmDeletingTemperature, Resources.MobileResources.DeleteTemperatureTitle, Resources.MobileResources.Okay, Resources.MobileResources.Cancel);

        #endregion
    }
}
