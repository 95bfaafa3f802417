/*
 * Backs the weight-entry page for a child's daily events by holding one entered weight in the
 * user's preferred unit and handing it to the base class's add, update and delete flow. Weight is
 * the only stored value. In imperial mode the pound and ounce properties are computed from it and
 * write back through it, so each change raises notifications for all of them. The weight is
 * converted to kilograms only when a WeightEvent is built or updated. It is pre-filled from the
 * event being edited or, for a new event, from the selected child's last completed weight event.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using Acr.UserDialogs;
using ProjectHermes.Common.Representations.DailyChildEvent;
using ProjectHermes.Common.Representations.DailyChildEvent.SubEvents;
using ProjectHermes.Common.Representations.Enums;
using ProjectHermes.Common.Representations.Profile;
using ProjectHermes.Database;
using ProjectHermes.Features.SubEvents.Common;
using ProjectHermes.Infrastructure;
using ProjectHermes.Infrastructure.ExtensionMethods;
using ProjectHermes.Infrastructure.Notifications;
using ProjectHermes.Resources;
using ProjectHermes.Rest.Services;
using ProjectHermes.Services.Platform;
using ProjectHermes.Services.Reviews;
using ProjectHermes.Services.Sync;
using VelriVik.Common.TaskMonitor;
using VelriVik.Mobile.Common.Shared.Infrastructure.MVVM;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace ProjectHermes.Features.SubEvents.Weight
{
    /// <summary>
    /// The view model for the weight page. Handles the view related actions 
    /// and data used in the <see cref="ManageWeightView"/>
    /// </summary>
    public class ManageWeightViewModel : BaseChildEventViewModel<WeightEvent>
    {
        #region Fields

        /// <summary>
        /// Backing value in the preferred unit. In imperial mode it is pounds with a fractional
        /// part, as the pound and ounce getters read it.
        /// </summary>
        private double _weight;

        #endregion

        #region Properties

        /// <summary>
        /// Always stores it in Kilograms
        /// </summary>
        private double WeightInKilograms => PreferencesService.UnitOfMeasureWeight == UnitOfMeasureWeight.Kilogram
            ? Weight
            : Weight.ToKilograms();

        /// <summary>
        /// The weight value entered by the user which can be pounds, ounces, or kilograms
        /// </summary>
        public double Weight
        {
            get => _weight;
            set
            {
                // Stops repeat notifications when a setter writes back a value that is already
                // stored.
                if (_weight == value)
                    return;

                _weight = value;

                // The derived properties are raised before Weight itself, but all of them read
                // from the already updated field, so any order gives bindings the new value.
                RaisePropertyChanged(() => WeightInKilograms);
                RaisePropertyChanged(() => ImperialWeightPound);
                RaisePropertyChanged(() => ImperialWeightOunce);

                RaisePropertyChanged(() => Weight);
            }
        }

        /// <summary>
        /// The weight in pounds
        /// </summary>
        public int ImperialWeightPound
        {
            // In imperial mode Weight holds pounds with a fractional part, and the pound count is
            // taken after rounding to whole ounces, e.g. 7.7 gives 7 and 7.98 gives 8.
            get => (int)Math.Round(Weight * 16, MidpointRounding.AwayFromZero) / 16;
            set
            {
                // Compares against the rounded pound count, so choosing the pound number already
                // shown leaves the fraction untouched.
                if (ImperialWeightPound == value)
                    return;

                // Keeps the fractional part while swapping whole pounds: 7.7 shows 7, so setting 9
                // gives 9.7. When the getter rounded up (7.98 shows 8), the fraction is -0.02 and
                // setting 9 gives 8.98, which still reads as 9 lb 0 oz.
                var decimalWeight = Weight - ImperialWeightPound;
                Weight = decimalWeight + value;
                RaisePropertyChanged(() => ImperialWeightPound);
            }
        }

        /// <summary>
        /// The non-remainded weight in ounces
        /// </summary>
        public int ImperialWeightOunce
        {
            // The fraction of a pound times 16, rounded to whole ounces, e.g. 7.7 gives 0.7 * 16 =
            // 11.2, so 11. A fraction of 0.97 or more carries over to the next pound and gives 0.
            get => (int)Math.Round(Weight * 16, MidpointRounding.AwayFromZero) % 16;
            set
            {
                // Compares against the rounded ounce count, so re-selecting the shown value does
                // not drop the sub-ounce remainder.
                if (ImperialWeightOunce == value)
                    return;

                // Rebuilds the weight from whole pounds plus ounces over 16, with 16d forcing
                // floating division. For example, 7 lb 11 oz gives 7.6875. Any sub-ounce remainder
                // is discarded, and 16 ounces rolls into the next pound.
                Weight = ImperialWeightPound + (value / 16d);
                RaisePropertyChanged(() => ImperialWeightOunce);
            }
        }

        /// <embed src="ManageWeightViewModel.xml" path="Doc/Property[@Name='UnitOfMeasurement']/*"/>
        public UnitOfMeasureWeight UnitOfMeasurement => PreferencesService.UnitOfMeasureWeight;

        /// <embed src="ManageWeightViewModel.xml" path="Doc/Property[@Name='MaximumWeight']/*"/>
        public double MaximumWeight => PreferencesService.UnitOfMeasureWeight == UnitOfMeasureWeight.Kilogram ? 50 : 109;

        #endregion

        #region Methods

        /// <embed src="ManageWeightViewModel.xml" path="Doc/Constructor/*"/>
        public ManageWeightViewModel(INavigationService navigationService,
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
            : base(navigationService,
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
            // By default we are going to wweight 8 pounds or 3.5 kilograms
            Weight = PreferencesService.UnitOfMeasureWeight == UnitOfMeasureWeight.Kilogram ? 3.5 : 7.7;
        }

        /// <inheritdoc />
        protected override void InitializeNewEvent()
            => TaskMonitor.Create(async () =>
            {
                // ConfigureAwait(false) lets the rest of the code run off the UI thread. This is
                // why the assignment below is sent back to the main thread, since setting Weight
                // raises property changes that bound controls observe.
                var lastEvent = await DailyChildEventRepository.RetrieveLastCompletedSubEvent<WeightEvent>(PreferencesService.SelectedChildId)
                                                               .ConfigureAwait(false);
                // With no earlier weight for this child, the unit-based default from the
                // constructor stays in place.
                if (lastEvent is null)
                    return;

                MainThread.BeginInvokeOnMainThread(() =>
                {
                    // The stored value is in kilograms and is converted to the preferred unit
                    // before it becomes the entered weight.
                    Weight = lastEvent.Weight.ToPreferredWeight(PreferencesService.UnitOfMeasureWeight, 2);
                });
            });

        /// <inheritdoc />
        protected override void InitializeExistingEvent(WeightEvent existingEvent)
        {
            Notes = existingEvent.Notes;
            // The stored offset is split into local date and time-of-day for the separate date and
            // time inputs.
            LoggedDate = existingEvent.LoggedDate.LocalDateTime.Date;
            LoggedTime = existingEvent.LoggedDate.LocalDateTime.TimeOfDay;
            // Copies the image list into a new collection, so adding or removing images on the
            // page does not change the list held by the existing event.
            Weight = existingEvent.Weight.ToPreferredWeight(PreferencesService.UnitOfMeasureWeight, 2);
            Images = new ObservableCollection<string>(existingEvent.Images);
        }

        /// <inheritdoc />
        protected override void UpdateLoggedDates()
        {
            // For a new event there is no stored date to restore, so the current date and time
            // inputs are left as they are.
            if (ExistingEvent is null)
                return;

            LoggedDate = ExistingEvent.LoggedDate.LocalDateTime.Date;
            LoggedTime = ExistingEvent.LoggedDate.LocalDateTime.TimeOfDay;
        }

        /// <inheritdoc />
        protected override void AddEvent(DailyChildEvent dailyChildEvent, Profile profile)
            => dailyChildEvent.AddWeight(new WeightEvent(WeightInKilograms,
                                                         LoggedDateAndTime,
                                                         Notes,
                                                         Images,
                                                         profile.FullName));

        /// <inheritdoc />
        protected override void DeleteEvent(DailyChildEvent dailyChildEvent, Profile profile)
        {
            // Deleting only applies when editing. For a new event the call does nothing.
            if (ExistingEvent is null)
                return;

            dailyChildEvent.DeleteWeight(ExistingEvent.Id, profile.FullName);
        }

        /// <inheritdoc />
        protected override void UpdateEvent(DailyChildEvent dailyChildEvent, Profile profile)
            => dailyChildEvent.UpdateWeight(ExistingEvent.Id,
                                            WeightInKilograms,
                                            LoggedDateAndTime,
                                            Notes,
                                            Images,
                                            profile.FullName);

        /// <summary>
        /// DateTime.MinValue stands in for the missing date when no event is being edited.
        /// </summary>
        protected override DateTime DetermineExistingEventDate => ExistingEvent?.LoggedDate.LocalDateTime ?? DateTime.MinValue;

        /// <summary>
        /// Weight-specific wording for the base class's last-event text when the last measurement
        /// was some time ago.
        /// </summary>
        protected override string LastEventAgoText => MobileResources.LastWeightMeasurementAgo;

        /// <summary>
        /// Weight-specific wording for the base class's last-event text when the last measurement
        /// was just now.
        /// </summary>
        protected override string LastEventNowText => MobileResources.LastWeightMeasurementNow;

        /// <summary>
        /// The property opens a new confirmation dialog on each read. It resolves to true only when
        /// the user picks the Okay button.
        /// </summary>
        protected override Task<bool> DeleteConfirmation =>
            UserDialog.ConfirmAsync(MobileResources.ConfirmDeletingWeight,
                MobileResources.DeleteWeightTitle,
                MobileResources.Okay,
                MobileResources.Cancel);
        #endregion
    }
}
