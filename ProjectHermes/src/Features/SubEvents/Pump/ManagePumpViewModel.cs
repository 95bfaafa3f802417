/*
 * View model for creating, editing and deleting a pump event that records left and right breast
 * amounts. Amounts are shown and edited in the user's preferred volume unit, converted from stored
 * values when an existing event is loaded, and converted back to milliliters when the event is
 * added or updated. The protected overrides plug pump-specific behaviour into the base class and
 * work on the day's event container and the acting profile, whose full name goes with each add,
 * update or delete. Unit-dependent properties read the preference each time they are evaluated.
 */
using Humanizer;
using Acr.UserDialogs;
using ProjectHermes.Common.Representations;
using ProjectHermes.Common.Representations.DailyGeneralEvent;
using ProjectHermes.Common.Representations.DailyGeneralEvent.SubEvents;
using ProjectHermes.Common.Representations.Enums;
using ProjectHermes.Database;
using ProjectHermes.Features.SubEvents.Common;
using ProjectHermes.Infrastructure.ExtensionMethods;
using ProjectHermes.Resources;
using ProjectHermes.Rest.Services;
using ProjectHermes.Services.Platform;
using VelriVik.Mobile.Common.Shared.Infrastructure.MVVM;
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using ProjectHermes.Services.Sync;
using ProjectHermes.Services.Reviews;
using Profile = ProjectHermes.Common.Representations.Profile;

namespace ProjectHermes.Features.SubEvents.Pump
{
    public class ManagePumpViewModel : BaseGeneralEventViewModel<PumpEvent>
    {
        public double LeftBreastAmount
        {
            get => leftBreastAmount;
            set
            {
                // Exact double comparison, so only a truly unchanged value skips the
                // notifications.
                if (leftBreastAmount == value)
                    return;

                leftBreastAmount = value;
                // The milliliter name is raised too, since that value is derived from this field.
                RaisePropertyChanged(nameof(LeftBreastAmountInMilliliter));
                RaisePropertyChanged(nameof(LeftBreastAmount));
            }
        }
        private double leftBreastAmount;

        /// <summary>
        /// Fluid ounce input is converted with ToMilliliter; for any other unit the entered number
        /// is used as milliliters unchanged.
        /// </summary>
        private double LeftBreastAmountInMilliliter
        {
            get => this.PreferencesService.UnitOfMeasureVolume == UnitOfMeasureVolume.FluidOunce ? 
               LeftBreastAmount.ToMilliliter() : LeftBreastAmount;
        }

        public double RightBreastAmount
        {
            get => rightBreastAmount;
            set
            {
                if (rightBreastAmount == value)
                    return;

                rightBreastAmount = value;
                RaisePropertyChanged(nameof(RightBreastAmountInMilliliter));
                RaisePropertyChanged(nameof(RightBreastAmount));
            }
        }
        private double rightBreastAmount;

        private double RightBreastAmountInMilliliter
        {
            get => this.PreferencesService.UnitOfMeasureVolume == UnitOfMeasureVolume.FluidOunce ?
               RightBreastAmount.ToMilliliter() : RightBreastAmount;
        }

        /// <summary>
        /// The unit enum is turned into display text with Humanizer.
        /// </summary>
        public string VolumeMeasurement => ((UnitOfMeasureVolume)this.PreferencesService.UnitOfMeasureVolume).Humanize();

        /// <summary>
        /// Decimal places and the step below both follow the preferred unit, so switching units
        /// changes input precision and increment together.
        /// </summary>
        public int VolumeMeasurementDecimalPoints => this.PreferencesService.UnitOfMeasureVolume == UnitOfMeasureVolume.FluidOunce ? Constants.Volume.ImperialVolumeDecimalPoints : Constants.Volume.MetricVolumeDecimalPoints;

        public double VolumeMeasurementStepValue => this.PreferencesService.UnitOfMeasureVolume == UnitOfMeasureVolume.FluidOunce ? Constants.Volume.ImperialVolumeIncrementAmount : Constants.Volume.MetricVolumeIncrementAmount;

        /// <summary>
        /// The upper bound depends on the unit: 50 when fluid ounces are preferred, 1500 otherwise.
        /// </summary>
        public double MaximumBreastAmount => this.PreferencesService.UnitOfMeasureVolume == UnitOfMeasureVolume.FluidOunce ? 50 : 1500;
    
        protected override string LastEventText => MobileResources.LastPump;

        protected override Task<bool> DeleteConfirmation => this.UserDialog.ConfirmAsync(
            MobileResources.ConfirmDeletingPump, MobileResources.DeletePumpTitle, MobileResources.Okay, MobileResources.Cancel);

        /// <summary>
        /// With no existing event this falls back to DateTime.MinValue rather than null.
        /// </summary>
        protected override DateTime DetermineExistingEventDate => ExistingEvent?.LoggedDate.LocalDateTime ?? DateTime.MinValue;

        public ManagePumpViewModel(INavigationService navigationService, IUserDialogs userDialogs,
            IBlobSignatureApiService blobSignatureApiService, IDailyGeneralEventRepository dailyGeneralEventRepository, IPreferencesService preferencesService,
            IChildRepository childRepository, IProfileRepository profileRepository, IClientSyncService clientSyncService, IReviewService reviewService)
            : base(navigationService, userDialogs, blobSignatureApiService, dailyGeneralEventRepository, preferencesService, childRepository,
                  profileRepository, clientSyncService, reviewService)
        {
        }

        protected override void InitializeExistingEvent(PumpEvent existingEvent)
        {
            Notes = existingEvent.Notes;
            // Date and time of day are split from the local time into separate fields.
            LoggedDate = existingEvent.LoggedDate.LocalDateTime.Date;
            LoggedTime = existingEvent.LoggedDate.LocalDateTime.TimeOfDay;
            Images = new ObservableCollection<string>(existingEvent.Images);
            // The stored amount is converted to the preferred unit with 2 passed alongside it, and
            // set through the property so bindings are notified.
            LeftBreastAmount = existingEvent.LeftBreastAmount.ToPreferredVolume(this.PreferencesService.UnitOfMeasureVolume, 2);
            RightBreastAmount = existingEvent.RightBreastAmount.ToPreferredVolume(this.PreferencesService.UnitOfMeasureVolume, 2);
        }

        protected override void UpdateLoggedDates()
        {
            // For a new event the current date and time are left as they are.
            if (this.ExistingEvent != null)
            {
                LoggedDate = this.ExistingEvent.LoggedDate.LocalDateTime.Date;
                LoggedTime = this.ExistingEvent.LoggedDate.LocalDateTime.TimeOfDay;
            }
        }

        protected override void AddEvent(DailyGeneralEvent dailyGeneralEvent, Profile.Profile profile)
        {
            // Amounts are handed over in milliliters whatever unit the user typed in, together
            // with the combined logged date and time.
            var pumpEvent = new PumpEvent(this.LoggedDateAndTime, this.LeftBreastAmountInMilliliter, this.RightBreastAmountInMilliliter, this.Notes,
                this.Images, profile.FullName);

            dailyGeneralEvent.AddPump(pumpEvent);
        }

        protected override void DeleteEvent(DailyGeneralEvent dailyGeneralEvent, Profile.Profile profile)
        {
            // With no existing event there is nothing to remove, so the call does nothing.
            if (this.ExistingEvent != null)
                dailyGeneralEvent.DeletePump(this.ExistingEvent.Id, profile.FullName);
        }

        protected override void UpdateEvent(DailyGeneralEvent dailyGeneralEvent, Profile.Profile profile)
        {
            // The pump is identified by the existing event's Id, and its values are replaced with
            // the current ones, amounts again in milliliters.
            dailyGeneralEvent.UpdatePump(this.ExistingEvent.Id, this.LoggedDateAndTime, 
                this.LeftBreastAmountInMilliliter, this.RightBreastAmountInMilliliter, this.Notes, this.Images, profile.FullName);
        }
    }
}
