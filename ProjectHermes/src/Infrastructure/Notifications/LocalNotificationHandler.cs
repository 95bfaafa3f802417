/*
 * Routes a tapped local notification to the matching event screen. The notification's
 * ReturningData JSON is read into a payload, which is dropped unless its ChildId is among the
 * active children of the active account. That child then becomes the selected child. If the
 * payload marks a new sub-event, a blank manage page for its event type opens. If it marks an
 * existing sub-event, the record is loaded first and passed to the page. Eleven child event types
 * use the daily child repository, while PumpEvent uses the general one, and an unmapped type
 * throws.
 */
using Plugin.LocalNotification;
using ProjectHermes.Database;
using ProjectHermes.Features.SubEvents.Bottle;
using ProjectHermes.Features.SubEvents.Common;
using ProjectHermes.Features.SubEvents.Feeding;
using ProjectHermes.Features.SubEvents.Height;
using ProjectHermes.Features.SubEvents.Medicine;
using ProjectHermes.Features.SubEvents.Weight;
using ProjectHermes.Infrastructure.Notifications.Messages;
using ProjectHermes.Services.Platform;
using Serilog;
using VelriVik.Mobile.Common.Shared.Infrastructure.MVVM;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using ProjectHermes.Common.Representations;
using ProjectHermes.Common.Representations.DailyChildEvent.SubEvents;
using ProjectHermes.Common.Representations.DailyGeneralEvent.SubEvents;
using ProjectHermes.Features.SubEvents.Pump;
using ProjectHermes.Common.Representations.Enums;
using ProjectHermes.Common.Representations.Child;
using ProjectHermes.Features.SubEvents.Temperature;
using ProjectHermes.Features.SubEvents.Bath;
using ProjectHermes.Features.SubEvents.BreastFeed;
using ProjectHermes.Features.SubEvents.Diaper;
using ProjectHermes.Features.SubEvents.Sleep;
using ProjectHermes.Features.SubEvents.HeadCircumference;

namespace ProjectHermes.Infrastructure.Notifications
{
    /// <summary>
    /// Keeps no per-notification state: each call to HandleNotification reads the preferences and
    /// repositories again, so the only lasting effect besides navigation is the SelectedChildId it
    /// writes.
    /// </summary>
    public class LocalNotificationHandler : INotificationHandler
    {
        #region Private Readonly Attributes

        private readonly INavigationService _navigationService;
        private readonly IDailyChildEventRepository _dailyChildEventRepository;
        private readonly IDailyGeneralEventRepository _dailyGeneralEventRepository;
        /// <summary>
        /// Supplies ActiveAccountId for the ownership check and receives SelectedChildId when a
        /// notification is acted on.
        /// </summary>
        private readonly IPreferencesService _preferencesService;
        private readonly IChildRepository _childRepository;

        #endregion

        #region CTOR

        public LocalNotificationHandler(INavigationService navigationService,
        IDailyChildEventRepository dailyChildEventRepository,
        IDailyGeneralEventRepository dailyGeneralEventRepository,
        IPreferencesService preferencesService,
        IChildRepository childRepository)
        {
            _navigationService = navigationService;
            _dailyChildEventRepository = dailyChildEventRepository;
            _dailyGeneralEventRepository = dailyGeneralEventRepository;
            _preferencesService = preferencesService;
            _childRepository = childRepository;
        }

        #endregion

        #region INotificationHandler

        /// <summary>
        /// Entry point for a tapped notification. Processing stops early on missing data, an
        /// unreadable event type or a child outside the active account, and in those cases nothing
        /// is navigated or logged.
        /// </summary>
        public async Task HandleNotification(NotificationRequest notificationRequest)
        {
            // Notifications without returning data carry nothing to route on.
            if (string.IsNullOrWhiteSpace(notificationRequest.ReturningData))
            {
                return;
            }

            // A JSON literal of null gives a null payload, which the next check rejects. Malformed
            // JSON makes the serializer throw, and that exception leaves this method.
            LocalNotificationPayload? localNotification = JsonSerializer.Deserialize<LocalNotificationPayload>(notificationRequest.ReturningData);

            // Builds the allowed child ids for the current account, treating each ChildId as
            // non-null.
            List<string> childrenIds = (await _childRepository.RetrieveActiveChildrenForAccount(_preferencesService.ActiveAccountId)).Select(x => x.ChildId!).ToList();

            // Verify Notification is not from someone else's child (happens when you logout and back in as  different user)
            if (localNotification?.EventType is null || childrenIds.Contains(localNotification.ChildId!) is false)
            {
                return;
            }

            // Runs before either branch so the screen opens with the notification's child
            // selected; SetSelectedChild queries the active children again rather than reusing
            // childrenIds.
            await SetSelectedChild(localNotification!);

            // IsForNewSubEvent is checked first, so it wins if both flags are true. If neither is
            // true, nothing opens but the tap is still logged below.
            if (localNotification!.IsForNewSubEvent is true)
            {
                await ProcessNewEventNotification(localNotification);
            }
            else if (localNotification.IsForExistingSubEvent is true)
            {
                await ProcessExistingEventNotification(localNotification);
            }

            // Logged only after navigation returns, so a throw from an unmapped type skips this
            // entry.
            Log.Logger.Information("Reminder Tapped - SubEventType : {SubEventType}", localNotification.EventType.Name);
        }

        #endregion

        #region Navigation

        /// <summary>
        /// Loads the sub-event named by DailyEventId and SubEventId and opens its page. It returns
        /// without navigating when the record is missing or marked deleted.
        /// </summary>
        private async Task ProcessExistingEventNotification(LocalNotificationPayload localNotificationPayload)
        {
            // Each branch calls the generic repository method with the concrete type, because the
            // payload only holds a runtime Type. A type added here must also be added to
            // NavigateToPage, or loading succeeds and navigation throws.
            object? existingEvent = localNotificationPayload.EventType switch
            {
                Type _ when localNotificationPayload.EventType == typeof(DiaperEvent) => await _dailyChildEventRepository.RetrieveSubEvent<DiaperEvent>(localNotificationPayload.DailyEventId!, localNotificationPayload.SubEventId!),
                Type _ when localNotificationPayload.EventType == typeof(BottleEvent) => await _dailyChildEventRepository.RetrieveSubEvent<BottleEvent>(localNotificationPayload.DailyEventId!, localNotificationPayload.SubEventId!),
                Type _ when localNotificationPayload.EventType == typeof(FeedingEvent) => await _dailyChildEventRepository.RetrieveSubEvent<FeedingEvent>(localNotificationPayload.DailyEventId!, localNotificationPayload.SubEventId!),
                Type _ when localNotificationPayload.EventType == typeof(BreastFeedEvent) => await _dailyChildEventRepository.RetrieveSubEvent<BreastFeedEvent>(localNotificationPayload.DailyEventId!, localNotificationPayload.SubEventId!),
                Type _ when localNotificationPayload.EventType == typeof(SleepEvent) => await _dailyChildEventRepository.RetrieveSubEvent<SleepEvent>(localNotificationPayload.DailyEventId!, localNotificationPayload.SubEventId!),
                Type _ when localNotificationPayload.EventType == typeof(HeightEvent) => await _dailyChildEventRepository.RetrieveSubEvent<HeightEvent>(localNotificationPayload.DailyEventId!, localNotificationPayload.SubEventId!),
                Type _ when localNotificationPayload.EventType == typeof(MedicineEvent) => await _dailyChildEventRepository.RetrieveSubEvent<MedicineEvent>(localNotificationPayload.DailyEventId!, localNotificationPayload.SubEventId!),
                Type _ when localNotificationPayload.EventType == typeof(WeightEvent) => await _dailyChildEventRepository.RetrieveSubEvent<WeightEvent>(localNotificationPayload.DailyEventId!, localNotificationPayload.SubEventId!),
                Type _ when localNotificationPayload.EventType == typeof(TemperatureEvent) => await _dailyChildEventRepository.RetrieveSubEvent<TemperatureEvent>(localNotificationPayload.DailyEventId!, localNotificationPayload.SubEventId!),
                Type _ when localNotificationPayload.EventType == typeof(HeadCircumferenceEvent) => await _dailyChildEventRepository.RetrieveSubEvent<HeadCircumferenceEvent>(localNotificationPayload.DailyEventId!, localNotificationPayload.SubEventId!),
                Type _ when localNotificationPayload.EventType == typeof(BathEvent) => await _dailyChildEventRepository.RetrieveSubEvent<BathEvent>(localNotificationPayload.DailyEventId!, localNotificationPayload.SubEventId!),
                Type _ when localNotificationPayload.EventType == typeof(PumpEvent) => await _dailyGeneralEventRepository.RetrieveSubEvent<PumpEvent>(localNotificationPayload.DailyEventId!, localNotificationPayload.SubEventId!),
                _ => throw new Exception($"Unable to Load SubEvent for Type - {localNotificationPayload.EventType}")
            };

            // A reminder can outlive its record; this is logged as an error with both ids, and the
            // tap is otherwise ignored.
            if (existingEvent is null)
            {
                Log.Logger.Error(new Exception("LocalNotificationHandler - Existing Event Not Found"), "LocalNotificationHandler - Existing Event Not Found. DailyEventId - {DailyEventId} SubEventId {SubEventId}", localNotificationPayload.DailyEventId, localNotificationPayload.SubEventId);
                return;
            }

            // Deleted records are kept with a Deleted state instead of being removed, so a found
            // record may still need to be ignored.
            if (existingEvent is BaseRepresentation r && r.State == RepresentationState.Deleted)
            {
                return;// Bail out as the event has been deleted
            }

            // Writes the selected child without the account lookup SetSelectedChild does;
            // HandleNotification has already confirmed this ChildId belongs to the account.
            if (string.IsNullOrWhiteSpace(localNotificationPayload.ChildId) is false)
            {
                _preferencesService.SelectedChildId = localNotificationPayload.ChildId;
            }

            // The loaded record goes through as navigation data, and PerformChildNavigation or
            // PerformGeneralNavigation also uses it to detect an already open page.
            await NavigateToPage(localNotificationPayload.EventType!, existingEvent);
        }

        /// <summary>
        /// No record is passed, so the already-open check never runs and a new manage page is
        /// always pushed.
        /// </summary>
        private async Task ProcessNewEventNotification(LocalNotificationPayload localNotificationPayload)
        {
            await NavigateToPage(localNotificationPayload.EventType!);
        }

        /// <summary>
        /// Changes SelectedChildId only when the payload names a child that is active for the
        /// current account; otherwise the selection is left as it was.
        /// </summary>
        private async Task SetSelectedChild(LocalNotificationPayload localNotification)
        {
            if (string.IsNullOrWhiteSpace(localNotification.ChildId) is false)
            {
                if ((await _childRepository.RetrieveActiveChildrenForAccount(_preferencesService.ActiveAccountId)).Any(x => x.ChildId == localNotification.ChildId))
                {
                    _preferencesService.SelectedChildId = localNotification.ChildId;
                }
            }
        }

        /// <summary>
        /// Maps each event type to its manage view model. PumpEvent is the only type that uses the
        /// general-event path, and any type missing from this switch throws.
        /// </summary>
        private async Task NavigateToPage(Type eventType, object? data = null)
        {
            switch (eventType)
            {
                case Type _ when eventType == typeof(DiaperEvent):
                    await PerformChildNavigation<DiaperEvent, ManageDiaperViewModel>(data);
                    break;
                case Type _ when eventType == typeof(BottleEvent):
                    await PerformChildNavigation<BottleEvent, ManageBottleViewModel>(data);
                    break;
                case Type _ when eventType == typeof(FeedingEvent):
                    await PerformChildNavigation<FeedingEvent, ManageFeedingViewModel>(data);
                    break;
                case Type _ when eventType == typeof(BreastFeedEvent):
                    await PerformChildNavigation<BreastFeedEvent, ManageBreastFeedViewModel>(data);
                    break;
                case Type _ when eventType == typeof(SleepEvent):
                    await PerformChildNavigation<SleepEvent, ManageSleepViewModel>(data);
                    break;
                case Type _ when eventType == typeof(HeightEvent):
                    await PerformChildNavigation<HeightEvent, ManageHeightViewModel>(data);
                    break;
                case Type _ when eventType == typeof(MedicineEvent):
                    await PerformChildNavigation<MedicineEvent, ManageMedicineViewModel>(data);
                    break;
                case Type _ when eventType == typeof(WeightEvent):
                    await PerformChildNavigation<WeightEvent, ManageWeightViewModel>(data);
                    break;
                case Type _ when eventType == typeof(TemperatureEvent):
                    await PerformChildNavigation<TemperatureEvent, ManageTemperatureViewModel>(data);
                    break;
                case Type _ when eventType == typeof(HeadCircumferenceEvent):
                    await PerformChildNavigation<HeadCircumferenceEvent, ManageHeadCircumferenceViewModel>(data);
                    break;
                case Type _ when eventType == typeof(BathEvent):
                    await PerformChildNavigation<BathEvent, ManageBathViewModel>(data);
                    break;
                // General
                case Type _ when eventType == typeof(PumpEvent):
                    await PerformGeneralNavigation<PumpEvent, ManagePumpViewModel>(data);
                    break;
                default:
                    throw new Exception($"Unable to navigate to View Model - {eventType}");
            }
        }

        /// <summary>
        /// Skips navigation when a page of TViewModel already shows the same event. For example,
        /// tapping a reminder for a diaper event with Id "a1" while ManageDiaperViewModel has
        /// ExistingEvent.Id "a1" open pushes nothing.
        /// </summary>
        private async Task PerformChildNavigation<TModel, TViewModel>(object? data)
            where TViewModel : BaseChildEventViewModel<TModel>
            where TModel : BaseRepresentation
        {
            bool alreadyOpen = false;

            // Only loaded records have an Id to compare; for new-event taps data is null and
            // alreadyOpen stays false.
            if (data is BaseRepresentation baseRepresentation)
            {
                alreadyOpen = _navigationService.IsPageAlreadyOpen<TViewModel>(x => x.ExistingEvent?.Id == baseRepresentation.Id);
            }

            if (alreadyOpen is false)
            {
                // data is null for new-event navigation despite the null-forgiving operator, so
                // the target view model receives no existing event.
                await _navigationService.NavigateTo<TViewModel>(data!, true);
            }
        }

        /// <summary>
        /// Same flow as PerformChildNavigation, but the view model must derive from
        /// BaseGeneralEventViewModel, which is used for events not tied to a child.
        /// </summary>
        private async Task PerformGeneralNavigation<TModel, TViewModel>(object? data)
            where TViewModel : BaseGeneralEventViewModel<TModel>
            where TModel : BaseRepresentation
        {
            bool alreadyOpen = false;

            if (data is BaseRepresentation baseRepresentation)
            {
                // Compares by Id, so a different pump event opens a new page even when one pump
                // page is already open.
                alreadyOpen = _navigationService.IsPageAlreadyOpen<TViewModel>(x => x.ExistingEvent?.Id == baseRepresentation.Id);
            }

            if (alreadyOpen is false)
            {
                await _navigationService.NavigateTo<TViewModel>(data!, true);
            }
        }

        #endregion
    }
}
