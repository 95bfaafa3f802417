/*
 * The view model backs a screen for logging, editing and deleting a child's height measurement. It
 * holds the height in the user's preferred length unit, while the event objects it builds or
 * updates get centimetres. The constructor sets a default height; for a new entry, the child's
 * last completed height, if one exists, replaces it once loaded in the background. For an existing
 * entry, its notes, date, time, images and height fill the fields instead. AddEvent, UpdateEvent
 * and DeleteEvent apply the result to a DailyChildEvent under the current profile's full name.
 */
using System;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Humanizer;
using ProjectHermes.Common.Representations.DailyChildEvent.SubEvents;
using ProjectHermes.Common.Representations.Profile;
using ProjectHermes.Database;
using ProjectHermes.Features.SubEvents.Common;
using ProjectHermes.Infrastructure.ExtensionMethods;
using ProjectHermes.Infrastructure.Notifications;
using ProjectHermes.Resources;
using ProjectHermes.Rest.Services;
using ProjectHermes.Services.Platform;
using ProjectHermes.Services.Reviews;
using ProjectHermes.Services.Sync;
using Serilog;
using VelriVik.Common.TaskMonitor;
using VelriVik.Mobile.Common.Shared.Infrastructure.MVVM;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace ProjectHermes.Features.SubEvents.Height
{
	public class ManageHeightViewModel : BaseChildEventViewModel<HeightEvent>
	{
		#region Bindable Properties

		/// <summary>
		/// Used for binding where we make sure it is in CM.
		/// </summary>
		double HeightInCentimeter => PreferencesService.UnitOfMeasureLength == ProjectHermes.Common.Representations.Enums.UnitOfMeasureLength.Inch ? Height.ToCentimeter() : Height;

		/// <summary>
		/// Holds the height in the preferred unit, inches or centimetres, as shown to the user.
		/// </summary>
		double _height;
		public double Height
		{
			get => _height;
			set
			{
				// Skips both notifications when the value is unchanged.
				if (_height == value) return;

				_height = value;

				// HeightInCentimeter is derived from Height, so its change is raised too, keeping
				// anything bound to it in step.
				RaisePropertyChanged(nameof(HeightInCentimeter));
				RaisePropertyChanged(nameof(Height));
			}
		}

		/// <summary>
		/// Returns the measurement we should be using.
		/// </summary>
		public string HeightMeasurement => PreferencesService.UnitOfMeasureLength.Humanize();
		/// <summary>
		/// Decimal places used for display, matching the rounding applied when the last measurement
		/// is loaded.
		/// </summary>
		public int HeightMeasurementDecimalPoints => PreferencesService.UnitOfMeasureLength == ProjectHermes.Common.Representations.Enums.UnitOfMeasureLength.Inch ? Constants.Height.ImperialHeightDecimalPoints : Constants.Height.MetricHeightDecimalPoints;
		#endregion End Bindable Properties

		#region Properties

		/// <summary>
		/// Bounds are in the preferred unit: 6 to 99 inches, or 15 to 250 centimetres.
		/// </summary>
		public double MinimumHeight => PreferencesService.UnitOfMeasureLength == ProjectHermes.Common.Representations.Enums.UnitOfMeasureLength.Inch ? 6 : 15;
		public double MaximumHeight => PreferencesService.UnitOfMeasureLength == ProjectHermes.Common.Representations.Enums.UnitOfMeasureLength.Inch ? 99 : 250;
		#endregion End Properties

		#region Constructor

		public ManageHeightViewModel(INavigationService navigationService, IUserDialogs userDialogs, IBlobSignatureApiService blobSignatureApiService, IDailyChildEventRepository dailyChildEventRepository, 
			IPreferencesService preferencesService, IChildRepository childRepository, IProfileRepository profileRepository, ILocalNotificationScheduler localNotificationScheduler, IClientSyncService clientSyncService,
			IReviewService reviewService, IMessagingCenter messagingCenter) : base(navigationService, userDialogs, blobSignatureApiService, dailyChildEventRepository, preferencesService, childRepository,
				profileRepository, localNotificationScheduler, clientSyncService, reviewService, messagingCenter)
		{
			// Default starting value of 20 inches or 50 centimetres, used until a previous
			// measurement is loaded.
			Height = PreferencesService.UnitOfMeasureLength == ProjectHermes.Common.Representations.Enums.UnitOfMeasureLength.Inch ? 20 : 50;
		}

		#endregion End Constructor
		protected override void InitializeNewEvent()
		{
			TaskMonitor.Create
			(
				async () =>
				{
					// ConfigureAwait(false) lets the continuation run off the UI thread, so the
					// property is set later through the main thread.
					var lastEvent = await DailyChildEventRepository.RetrieveLastCompletedSubEvent<HeightEvent>(PreferencesService.SelectedChildId).ConfigureAwait(false);

					// With no earlier measurement, the constructor's default height stays in
					// place.
					if (lastEvent != null)
					{
						MainThread.BeginInvokeOnMainThread(() =>
						{
							// Converts the stored height into the preferred unit and rounds it to
							// the same number of decimal places the display uses.
							Height = Math.Round(lastEvent.Height.ToPreferredLength(PreferencesService.UnitOfMeasureLength), PreferencesService.UnitOfMeasureLength == ProjectHermes.Common.Representations.Enums.UnitOfMeasureLength.Inch ? Constants.Height.ImperialHeightDecimalPoints : Constants.Height.MetricHeightDecimalPoints);
						});
					}
				}
			);
		}

		protected override void InitializeExistingEvent(HeightEvent existingEvent)
		{
			Notes = existingEvent.Notes;
			// The logged moment is split into a local date and a local time of day for the
			// separate pickers.
			LoggedDate = existingEvent.LoggedDate.LocalDateTime.Date;
			LoggedTime = existingEvent.LoggedDate.LocalDateTime.TimeOfDay;

			// Converted to the preferred unit but, unlike the new-event path, not rounded.
			Height = existingEvent.Height.ToPreferredLength(PreferencesService.UnitOfMeasureLength);
			Images = new System.Collections.ObjectModel.ObservableCollection<string>(existingEvent.Images);
		}

		protected override void UpdateLoggedDates()
		{
			// A new event has no ExistingEvent, so the dates are left as they are.
			if (ExistingEvent != null)
			{
				LoggedDate = ExistingEvent.LoggedDate.LocalDateTime.Date;
				LoggedTime = ExistingEvent.LoggedDate.LocalDateTime.TimeOfDay;
			}
		}

		protected override void AddEvent(ProjectHermes.Common.Representations.DailyChildEvent.DailyChildEvent dailyChildEvent, Profile profile)
		{
			// Passes HeightInCentimeter so the event is always stored in centimetres; with inches
			// selected and Height 20, it receives 20.ToCentimeter().
			dailyChildEvent.AddHeight(new HeightEvent(HeightInCentimeter, LoggedDateAndTime, Notes, Images, profile.FullName));
		}

		protected override void DeleteEvent(ProjectHermes.Common.Representations.DailyChildEvent.DailyChildEvent dailyChildEvent, Profile profile)
		{
			if (ExistingEvent != null)
				dailyChildEvent.DeleteHeight(ExistingEvent.Id, profile.FullName);
		}

		protected override void UpdateEvent(ProjectHermes.Common.Representations.DailyChildEvent.DailyChildEvent dailyChildEvent, Profile profile)
		{
			// Replaces the existing event's values by its Id, again with the height in
			// centimetres.
			dailyChildEvent.UpdateHeight(ExistingEvent.Id, HeightInCentimeter, LoggedDateAndTime, Notes, Images, profile.FullName);
		}
		#region Implementation

		/// <summary>
		/// Falls back to DateTime.MinValue when no existing event is loaded.
		/// </summary>
		protected override DateTime DetermineExistingEventDate => ExistingEvent?.LoggedDate.LocalDateTime ?? DateTime.MinValue;

		protected override string LastEventAgoText => MobileResources.LastHeightMeasurementAgo;

		protected override string LastEventNowText => MobileResources.LastHeightMeasurementNow;

		/// <summary>
		/// Shows a confirm dialog with Okay and Cancel; the task yields true when the user
		/// confirms.
		/// </summary>
		protected override Task<bool> DeleteConfirmation => UserDialog.ConfirmAsync(MobileResources.ConfirmDeletingHeight, MobileResources.DeleteHeightTitle, MobileResources.Okay, MobileResources.Cancel);
		#endregion End Implementation
	}
}
