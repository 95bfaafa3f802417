/*
 * Backs the screen for logging or editing a bottle feed. It holds the amount, the milk-type
 * toggles, notes, images and the logged date, and hands them to the base view model through its
 * overrides. The amount is kept in the user's preferred volume unit for display, and AddEvent and
 * UpdateEvent pass it in milliliters. An existing event fills the fields at once in
 * InitializeExistingEvent. A new event starts from unit defaults and may later take its milk type
 * and amount from the child's last completed bottle. The toggles are turned into a MilkType by
 * DetermineMilkType at each save.
 */
using Acr.UserDialogs;
using Humanizer;
using ProjectHermes.Common.Representations.DailyChildEvent;
using ProjectHermes.Common.Representations.DailyChildEvent.SubEvents;
using ProjectHermes.Common.Representations.Enums;
using ProjectHermes.Common.Representations.Profile;
using ProjectHermes.Database;
using ProjectHermes.Features.SubEvents.Common;
using ProjectHermes.Infrastructure.ExtensionMethods;
using ProjectHermes.Infrastructure.Notifications;
using ProjectHermes.Rest.Services;
using ProjectHermes.Services.Platform;
using ProjectHermes.Services.Reviews;
using ProjectHermes.Services.Sync;
using VelriVik.Common;
using VelriVik.Common.TaskMonitor;
using VelriVik.Mobile.Common.Shared.Infrastructure.MVVM;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace ProjectHermes.Features.SubEvents.Bottle
{
    public class ManageBottleViewModel : BaseChildEventViewModel<BottleEvent>
    {
        public ManageBottleViewModel(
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
            : base(navigationService, userDialogs, blobSignatureApiService, dailyChildEventRepository, preferencesService, childRepository, profileRepository, localNotificationScheduler, clientSyncService, reviewService, messagingCenter)
        {
            // The starting amount depends on the preferred unit: 50 when milliliters are chosen,
            // otherwise 1.7. InitializeExistingEvent or the last-bottle lookup may overwrite it
            // later.
            AmountDrunk = PreferencesService.UnitOfMeasureVolume == UnitOfMeasureVolume.Milliliter ? 50.0 : 1.7;
        }

        /// <summary>
        /// This is the value that AddEvent and UpdateEvent send. With milliliters preferred it is
        /// AmountDrunk unchanged, so 120 stays 120. Otherwise AmountDrunk goes through
        /// ToMilliliter.
        /// </summary>
        double AmountDrunkInMilliliter
        {
            get
            {
                if (PreferencesService.UnitOfMeasureVolume == UnitOfMeasureVolume.Milliliter)
                    return AmountDrunk;
                else
                    return AmountDrunk.ToMilliliter();
            }
        }

        /// <summary>
        /// The bound amount, in the preferred unit. The setter ignores equal values. It also
        /// notifies AmountDrunkInMilliliter, because that property has no field of its own and is
        /// computed from this one.
        /// </summary>
        public double AmountDrunk
        {
            get => amountDrunk;
            set
            {
                if (amountDrunk == value)
                    return;

                amountDrunk = value;
                RaisePropertyChanged(nameof(AmountDrunkInMilliliter));
                RaisePropertyChanged(nameof(AmountDrunk));
            }
        }
        double amountDrunk;

        /// <summary>
        /// The setter also raises a change for SelectBreastMilkCommand. That property builds a new
        /// command object on every read, so bindings that re-read it get a fresh instance.
        /// </summary>
        public bool IsBreastMilkSelected
        {
            get => isBreastMilkSelected;
            set
            {
                if (isBreastMilkSelected == value)
                    return;

                isBreastMilkSelected = value;
                RaisePropertyChanged(nameof(SelectBreastMilkCommand));
                RaisePropertyChanged(nameof(IsBreastMilkSelected));
            }
        }
        bool isBreastMilkSelected;

        public bool IsFormulaMilkSelected
        {
            get => isFormulaMilkSelected;
            set
            {
                if (isFormulaMilkSelected == value)
                    return;

                isFormulaMilkSelected = value;
                RaisePropertyChanged(nameof(SelectFormulaCommand));
                RaisePropertyChanged(nameof(IsFormulaMilkSelected));
            }
        }
        /// <summary>
        /// Starts true, so a new event with no earlier bottle is saved as formula unless the user
        /// changes the toggles.
        /// </summary>
        bool isFormulaMilkSelected = true;

        /// <summary>
        /// The unit label comes from Humanizer and is re-read from preferences on each access.
        /// </summary>
        public string VolumeMeasurement => PreferencesService.UnitOfMeasureVolume.Humanize();

        /// <summary>
        /// These unit-dependent values pick the metric constant when milliliters are preferred and
        /// the imperial one otherwise, and they are evaluated on every read.
        /// </summary>
        public int VolumeMeasurementDecimalPoints => PreferencesService.UnitOfMeasureVolume == UnitOfMeasureVolume.Milliliter ? Constants.Volume.MetricVolumeDecimalPoints : Constants.Volume.ImperialVolumeDecimalPoints;

        public double VolumeMeasurementStepValue => PreferencesService.UnitOfMeasureVolume == UnitOfMeasureVolume.Milliliter ? Constants.Volume.MetricVolumeIncrementAmount : Constants.Volume.ImperialVolumeIncrementAmount;

        /// <summary>
        /// Limits for the amount input are 1 to 500 in milliliters and 0.1 to 17 in the other unit.
        /// AmountDrunk itself does not clamp to them.
        /// </summary>
        public double MinimumBottleAmount => PreferencesService.UnitOfMeasureVolume == UnitOfMeasureVolume.Milliliter ? 1.0 : 0.1;

        public double MaximumBottleAmount => PreferencesService.UnitOfMeasureVolume == UnitOfMeasureVolume.Milliliter ? 500 : 17;

        [DoNotNotify]
        public ICommand SelectBreastMilkCommand => AwaitCommand.Create(
                                                        () =>
                                                        {
                                                            // Each toggle flips only its own flag, so both may
                                                            // end up on or both off.
                                                            IsBreastMilkSelected = !IsBreastMilkSelected;
                                                        });

        [DoNotNotify]
        public ICommand SelectFormulaCommand => AwaitCommand.Create(
                                                        () =>
                                                        {
                                                            IsFormulaMilkSelected = !IsFormulaMilkSelected;
                                                        });

        protected override void InitializeExistingEvent(BottleEvent existingEvent)
        {
            Notes = existingEvent.Notes;
            // The stored offset date is read in local time before being split into the date and
            // time-of-day values.
            LoggedDate = existingEvent.LoggedDate.LocalDateTime.Date;
            LoggedTime = existingEvent.LoggedDate.LocalDateTime.TimeOfDay;
            // MilkType.Both turns on both toggles.
            IsFormulaMilkSelected = (existingEvent.MilkType == MilkType.Formula || existingEvent.MilkType == MilkType.Both);
            IsBreastMilkSelected = (existingEvent.MilkType == MilkType.BreastMilk || existingEvent.MilkType == MilkType.Both);
            // The stored milliliter amount is converted to the preferred unit at two decimals.
            // Unlike the new-event path, no further rounding to the unit's decimal points follows.
            AmountDrunk = existingEvent.AmountDrunk.ToPreferredVolume(PreferencesService.UnitOfMeasureVolume, 2);
            // default does not copy the list so in order to not edit underlying data we are making a copy
            Images = new System.Collections.ObjectModel.ObservableCollection<string>(existingEvent.Images);
        }

        protected override void InitializeNewEvent()
        {
            // The lookup runs as a task that is not awaited here. The form first shows the
            // defaults, and the previous bottle's values may replace them a moment later.
            TaskMonitor.Create(
                async () =>
                {
                    var lastEvent = await DailyChildEventRepository.RetrieveLastCompletedSubEvent<BottleEvent>(PreferencesService.SelectedChildId)
                                                                   .ConfigureAwait(false);
                    // With no earlier completed bottle for the selected child, the constructor and
                    // field defaults stay.
                    if (lastEvent != null)
                    {
                        // ConfigureAwait(false) lets the rest of the task run off the UI thread,
                        // so the bound properties are set through the main thread.
                        MainThread.BeginInvokeOnMainThread(
                                () =>
                                {
                                    IsFormulaMilkSelected = (lastEvent.MilkType == MilkType.Formula ||
                                                             lastEvent.MilkType == MilkType.Both);

                                    IsBreastMilkSelected = (lastEvent.MilkType == MilkType.BreastMilk ||
                                                            lastEvent.MilkType == MilkType.Both);

                                    // The amount is converted at two decimals and then rounded to
                                    // the unit's decimal points. For example, if the metric
                                    // setting were 0, 120.46 would become 120.
                                    AmountDrunk = Math.Round(lastEvent.AmountDrunk.ToPreferredVolume(PreferencesService.UnitOfMeasureVolume, 2),
                                                             PreferencesService.UnitOfMeasureVolume == UnitOfMeasureVolume.Milliliter ? Constants.Volume.MetricVolumeDecimalPoints : Constants.Volume.ImperialVolumeDecimalPoints);
                                });
                    }
                });
        }

        protected override void UpdateLoggedDates()
        {
            // For a new event there is nothing to restore, so the current logged date and time are
            // left as they are.
            if (ExistingEvent != null)
            {
                LoggedDate = ExistingEvent.LoggedDate.LocalDateTime.Date;
                LoggedTime = ExistingEvent.LoggedDate.LocalDateTime.TimeOfDay;
            }
        }

        protected override void AddEvent(DailyChildEvent dailyChildEvent,
                                         Profile profile)
        {
            // The milk type is derived from the toggles at save time, and the creator is recorded
            // as the profile's full name.
            var bottleEvent = new BottleEvent(amountDrunk: AmountDrunkInMilliliter,
                                              milkType: DetermineMilkType(),
                                              notes: Notes,
                                              images: Images,
                                              loggedDate: LoggedDateAndTime,
                                              createdBy: profile.FullName);

            dailyChildEvent.AddBottle(bottleEvent);
        }

        protected override void DeleteEvent(DailyChildEvent dailyChildEvent,
                                            Profile profile)
        {
            // Deleting applies only to an event opened for editing; with a new event nothing is
            // removed.
            if (ExistingEvent != null)
            {
                dailyChildEvent.DeleteBottle(ExistingEvent.Id, profile.FullName);
            }
        }

        protected override void UpdateEvent(DailyChildEvent dailyChildEvent,
                                            Profile profile)
        {
            // Targets the edited event by its Id, with the amount again converted to milliliters
            // and the milk type re-derived from the toggles.
            dailyChildEvent.UpdateBottle(id: ExistingEvent.Id,
                                         loggedDate: LoggedDateAndTime,
                                         amountDrunk: AmountDrunkInMilliliter,
                                         milkType: DetermineMilkType(),
                                         notes: Notes,
                                         images: Images,
                                         userName: profile.FullName);
        }

        /// <summary>
        /// Falls back to DateTime.MinValue when no event is being edited.
        /// </summary>
        protected override DateTime DetermineExistingEventDate => ExistingEvent?.LoggedDate.LocalDateTime ?? DateTime.MinValue;

        protected override string LastEventAgoText => ProjectHermes.Resources.MobileResources.LastBottleFeedAgo;
        protected override string LastEventNowText => ProjectHermes.Resources.MobileResources.LastBottleFeedNow;

        /// <summary>
        /// A new dialog is shown each time this property is read. Its result is true when the user
        /// picks Okay.
        /// </summary>
        protected override Task<bool> DeleteConfirmation => UserDialog.ConfirmAsync(ProjectHermes.Resources.MobileResources.ConfirmDeletingBottle,
                                                                                    ProjectHermes.Resources.MobileResources.DeleteBottleTitle,
                                                                                    ProjectHermes.Resources.MobileResources.Okay,
                                                                                    ProjectHermes.Resources.MobileResources.Cancel);

        /// <summary>
        /// Breast milk with formula gives Both, and breast milk alone gives BreastMilk. Any case
        /// without breast milk gives Formula, including both toggles off.
        /// </summary>
        MilkType DetermineMilkType() => IsBreastMilkSelected ? (IsFormulaMilkSelected ? MilkType.Both : MilkType.BreastMilk) : MilkType.Formula;

        /// <summary>
        /// Flips both toggles together: formula only becomes breast milk only, and both on becomes
        /// both off.
        /// </summary>
        void SwitchSelectedMilk()
        {
            IsBreastMilkSelected = !IsBreastMilkSelected;
            IsFormulaMilkSelected = !IsFormulaMilkSelected;
        }
    }
}
