/*
 * Logs a breast feed for the selected child. It keeps whole seconds per breast and a start time
 * for whichever breast is currently timed. Each tap through ChangeBreastStatusCommand starts,
 * stops or switches the timer and adds the elapsed seconds to that breast's total. It then calls
 * UpdateEvent or CreateEvent, depending on IsEditing. While the view is visible, a once-a-second
 * loop re-raises the running breast's duration so its display ticks, and disappearing cancels that
 * loop.
 */
using VelriVik.Common.TaskMonitor;
using VelriVik.Common.Providers;
using ProjectHermes.Common.Representations.DailyChildEvent.SubEvents;
using ProjectHermes.Common.Representations.Enums;
using ProjectHermes.Resources;
using ProjectHermes.Services.Platform;
using ProjectHermes.Rest.Services;
using VelriVik.Mobile.Common.Shared.Infrastructure.MVVM;
using System;
using System.Text.Json.Serialization;
using System.Threading;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using ProjectHermes.Features.SubEvents.Common;
using ProjectHermes.Database;
using ProjectHermes.Infrastructure.Notifications;
using ProjectHermes.Services.Sync;
using Acr.UserDialogs;
using VelriVik.Mobile.Common.Shared.Infrastructure;
using ProjectHermes.Services.Reviews;

namespace ProjectHermes.Features.SubEvents.BreastFeed
{
	public class ManageBreastFeedViewModel : BaseChildEventViewModel<BreastFeedEvent>
	{
		public string LastBreastFedFrom
		{
			get { return _lastBreastFedFrom; }
			set
			{
				if (StringComparer.Ordinal.Equals(_lastBreastFedFrom, value))
				{
					return;
				}

				_lastBreastFedFrom = value;
				RaisePropertyChanged(nameof(LastBreastFedFrom));
			}
		}

		/// <summary>
		/// Both duration getters read this value, so changing it re-raises them as well as the
		/// command.
		/// </summary>
		public Breast InProgressBreast
		{
			get { return _inProgressBreast; }
			set
			{
				if (_inProgressBreast == value)
				{
					return;
				}

				_inProgressBreast = value;

				RaisePropertyChanged(nameof(LeftBreastDuration));
				RaisePropertyChanged(nameof(RightBreastDuration));
				RaisePropertyChanged(nameof(ChangeBreastStatusCommand));
				RaisePropertyChanged(nameof(InProgressBreast));
			}
		}

		/// <summary>
		/// The getter is computed on every read from the stored total plus live elapsed time. The
		/// setter parses the text, and when parsing fails the notification makes bindings re-read
		/// the unchanged total.
		/// </summary>
		public string LeftBreastDuration
		{
			get { return DetermineBreastDuration(Breast.Left); }
			set
			{
				if (StringComparer.Ordinal.Equals(LeftBreastDuration, value))
				{
					return;
				}

				UpdateBreastDuration(value, Breast.Left);
				RaisePropertyChanged(nameof(LeftBreastDuration));
			}
		}

		public string RightBreastDuration
		{
			get { return DetermineBreastDuration(Breast.Right); }
			set
			{
				if (StringComparer.Ordinal.Equals(RightBreastDuration, value))
				{
					return;
				}

				UpdateBreastDuration(value, Breast.Right);
				RaisePropertyChanged(nameof(RightBreastDuration));
			}
		}

		/// <summary>
		/// Each read builds a new command around ChangeBreastStatus.
		/// </summary>
		[DoNotNotify]
		public ICommand ChangeBreastStatusCommand
		{
			get { return AwaitCommand.Create<Breast>(ChangeBreastStatus); }
		}

		public ManageBreastFeedViewModel(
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
			// This runs in the background and assigns LastBreastFedFrom only after the last
			// completed feed for the selected child has loaded.
			TaskMonitor.Create(async () => LastBreastFedFrom =
				DetermineLastBreastFedFrom(await DailyChildEventRepository.RetrieveLastCompletedSubEvent<BreastFeedEvent>(PreferencesService.SelectedChildId)));
		}

		protected override void ViewIsAppearing(object sender, EventArgs e)
		{
			// The loop is restarted on every appearance, and RefreshDurations cancels any earlier
			// loop first.
			TaskMonitor.Create(RefreshDurations());
		}

		protected override void ViewIsDisappearing(object sender, EventArgs e)
		{
			// The token source is static, so it is shared by all instances, and this cancels
			// whichever loop created it last.
			_updateDurationCancellationTokenSource?.Cancel();
		}

		/// <summary>
		/// The durations go straight into the backing fields, so they bypass the text-parsing
		/// setters.
		/// </summary>
		protected override void InitializeExistingEvent(BreastFeedEvent existingEvent)
		{
			Notes = existingEvent.Notes;
			LoggedDate = existingEvent.LoggedDate.LocalDateTime.Date;
			LoggedTime = existingEvent.LoggedDate.LocalDateTime.TimeOfDay;
			Images = new ObservableCollection<string>(existingEvent.Images);

			InProgressBreast = existingEvent.InProgressBreast;
			_leftBreastDuration = existingEvent.LeftBreastDuration;
			_rightBreastDuration = existingEvent.RightBreastDuration;
			_inProgressStartTime = existingEvent.InProgressStartTime;
		}

		/// <summary>
		/// With no existing event, the current logged date and time are left as they are.
		/// </summary>
		protected override void UpdateLoggedDates()
		{
			if (ExistingEvent != null)
			{
				LoggedDate = ExistingEvent.LoggedDate.LocalDateTime.Date;
				LoggedTime = ExistingEvent.LoggedDate.LocalDateTime.TimeOfDay;
			}
		}

		protected override void AddEvent(ProjectHermes.Common.Representations.DailyChildEvent.DailyChildEvent dailyChildEvent, ProjectHermes.Common.Representations.Profile.Profile profile)
		{

			var newBreastFeed = new BreastFeedEvent(LoggedDateAndTime, _inProgressStartTime, InProgressBreast,
				_leftBreastDuration, _rightBreastDuration, Notes, Images, profile.FullName);
			dailyChildEvent.AddBreastFeed(newBreastFeed);
			// The new event is kept so that later UpdateEvent and DeleteEvent calls can use its
			// Id.
			ExistingEvent = newBreastFeed;

		}

		protected override void DeleteEvent(ProjectHermes.Common.Representations.DailyChildEvent.DailyChildEvent dailyChildEvent, ProjectHermes.Common.Representations.Profile.Profile profile)
		{
			if (ExistingEvent != null)
			{
				dailyChildEvent.DeleteBreastFeed(ExistingEvent.Id, profile.FullName);

				// Any scheduled local notification for the deleted event is dropped as well.
				LocalNotificationScheduler.CancelNotification<BreastFeedEvent>(SelectedChild.ChildId, ExistingEvent.Id);
			}
		}

		protected override void UpdateEvent(ProjectHermes.Common.Representations.DailyChildEvent.DailyChildEvent dailyChildEvent, ProjectHermes.Common.Representations.Profile.Profile profile)
		{
			dailyChildEvent.UpdateBreastFeed(ExistingEvent.Id, LoggedDateAndTime,
				_inProgressStartTime, InProgressBreast,
				_leftBreastDuration, _rightBreastDuration, Notes, Images, profile.FullName);
		}

		/// <summary>
		/// With no existing event this yields DateTime.MinValue.
		/// </summary>
		protected override DateTime DetermineExistingEventDate => ExistingEvent?.LoggedDate.LocalDateTime ?? DateTime.MinValue;
		protected override string LastEventAgoText => MobileResources.LastBreastFeedAgo;
		protected override string LastEventNowText => MobileResources.LastBreastFeedNow;
		protected override Task<bool> DeleteConfirmation => UserDialog.ConfirmAsync(MobileResources.ConfirmDeletingBreastFeed,
			MobileResources.DeleteBreastFeedTitle, MobileResources.Okay, MobileResources.Cancel);

		private static CancellationTokenSource _updateDurationCancellationTokenSource = new CancellationTokenSource();

		async Task RefreshDurations()
		{
			try
			{
				// Replacing the source ensures only one refresh loop ticks at a time.
				_updateDurationCancellationTokenSource.Cancel();
				_updateDurationCancellationTokenSource = new CancellationTokenSource();

				while (true)
				{
					// Only the running breast is refreshed, and with Breast.None the loop keeps
					// waiting without raising anything.
					switch (InProgressBreast)
					{
						case Breast.Left:
							RaisePropertyChanged(nameof(LeftBreastDuration));
							break;
						case Breast.Right:
							RaisePropertyChanged(nameof(RightBreastDuration));
							break;
					}

					// Cancelling makes Delay throw TaskCanceledException, which the empty catch
					// turns into a normal end of the loop.
					await Task.Delay(TimeSpan.FromSeconds(1), _updateDurationCancellationTokenSource.Token);
				}
			}
			catch (TaskCanceledException)
			{
			}
		}

		/// <summary>
		/// For example, Left has been running for 90 s. Tapping Left adds 90 to the left total,
		/// sets the breast to None and resets the start to MinValue. Tapping Right instead adds the
		/// same 90 and restarts the timer on Right.
		/// </summary>
		void ChangeBreastStatus(Breast selectedBreast)
		{
			if (InProgressBreast == Breast.None)
			{
				_inProgressStartTime = SystemTime.UtcNow;
				InProgressBreast = selectedBreast;
			}
			else
			{
				switch (InProgressBreast)
				{
					case Breast.Left:
						// Convert.ToInt32 rounds to the nearest second, so 89.6 s adds 90.
						_leftBreastDuration += Convert.ToInt32((SystemTime.UtcNow -
						                                        _inProgressStartTime).TotalSeconds);
						break;
					case Breast.Right:
						_rightBreastDuration += Convert.ToInt32((SystemTime.UtcNow -
						                                         _inProgressStartTime).TotalSeconds);
						break;
				}

				if (InProgressBreast == selectedBreast)
				{
					InProgressBreast = Breast.None;
					_inProgressStartTime = DateTimeOffset.MinValue;
				}
				else
				{
					_inProgressStartTime = SystemTime.UtcNow;
					// The new breast comes from flipping the running one, not from selectedBreast.
					InProgressBreast = InProgressBreast switch
					{
						Breast.Left => Breast.Right,
						Breast.Right => Breast.Left,
						_ => InProgressBreast
					};
				}
			}

			// Every tap is persisted immediately.
			if (IsEditing)
			{
				UpdateEvent();
			}
			else
			{
				CreateEvent();
			}
		}

		/// <summary>
		/// For example, a stored left total of 120 s with Left running for 35 s gives "00:02:35".
		/// Because the "hh" format shows only the hours component, 25 hours would display as
		/// "01:…".
		/// </summary>
		string DetermineBreastDuration(Breast breast)
		{
			var duration = breast switch
			{
				Breast.Left => TimeSpan.FromSeconds(_leftBreastDuration) +
				               (InProgressBreast == Breast.Left
					               ? SystemTime.UtcNow - _inProgressStartTime
					               : TimeSpan.Zero),
				Breast.Right => TimeSpan.FromSeconds(_rightBreastDuration) +
				               (InProgressBreast == Breast.Right
					               ? SystemTime.UtcNow - _inProgressStartTime
					               : TimeSpan.Zero),
				_ => TimeSpan.FromSeconds(0),
			};

			// A negative duration, for instance when the clock is behind the start time, shows as
			// an empty string.
			return duration.TotalSeconds >= 0 ? duration.ToString(@"hh\:mm\:ss") : "";
		}

		void UpdateBreastDuration(string value, Breast breast)
		{
			// If the text fails to parse, the stored total is left unchanged. On success,
			// fractional seconds are dropped by the int cast.
			if (TimeSpan.TryParse(value, out var timespan))
			{
				switch (breast)
				{
					case Breast.Left:
						_leftBreastDuration = (int)timespan.TotalSeconds;

						break;
					case Breast.Right:
						_rightBreastDuration = (int)timespan.TotalSeconds;
						break;
				}
			}
		}

		/// <summary>
		/// Both totals above zero gives "both", one above zero names that breast, and null or two
		/// zero totals give an empty string.
		/// </summary>
		static string DetermineLastBreastFedFrom(BreastFeedEvent breastFeedEvent)
		{
			if (breastFeedEvent == null)
			{
				return "";
			}

			if (breastFeedEvent.LeftBreastDuration > 0 && breastFeedEvent.RightBreastDuration > 0)
			{
				return $"({MobileResources.BothBreasts})";
			}

			if (breastFeedEvent.LeftBreastDuration > 0)
			{
				return $"({MobileResources.LeftBreast})";
			}

			if (breastFeedEvent.RightBreastDuration > 0)
			{
				return $"({MobileResources.RightBreast})";
			}

			return "";
		}

		private int _leftBreastDuration;
		private int _rightBreastDuration;
		/// <summary>
		/// MinValue marks that no breast is being timed.
		/// </summary>
		private DateTimeOffset _inProgressStartTime = DateTimeOffset.MinValue;
		private string _lastBreastFedFrom = "";
		private Breast _inProgressBreast;
	}
}
