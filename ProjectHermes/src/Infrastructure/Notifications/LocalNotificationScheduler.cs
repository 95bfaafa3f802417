/*
 * Schedules and cancels device-local notifications for a child's activity reminders and for breast
 * feeds and sleeps that are still in progress. Public entry points build a payload, work out a
 * fire time from the child's reminder settings and the last recorded activity, then hand a request
 * to NotificationCenter on the main thread. Notification ids are a hash of the sub-event type
 * name, child id and sub-event id, so cancelling needs the same three values that were used when
 * scheduling. RescheduleAllLocalNotifications runs the reminder pass and the in-progress pass
 * together. The in-progress pass keeps the list of shown ids in preferences and compares against
 * it on each run.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using Plugin.LocalNotification;
using ProjectHermes.Common.Helpers;
using ProjectHermes.Common.Representations.Child;
using ProjectHermes.Common.Representations.DailyChildEvent;
using ProjectHermes.Common.Representations.DailyChildEvent.SubEvents;
using ProjectHermes.Common.Representations.DailyGeneralEvent;
using ProjectHermes.Common.Representations.DailyGeneralEvent.SubEvents;
using ProjectHermes.Database;
using ProjectHermes.Database.Entities.Notifications;
using ProjectHermes.Infrastructure.Notifications.Messages;
using ProjectHermes.Resources;
using ProjectHermes.Services.Platform;
using Serilog;
using VelriVik.Common.Providers;
using Xamarin.Essentials;
using Device = Xamarin.Forms.Device;

namespace ProjectHermes.Infrastructure.Notifications
{
    public class LocalNotificationScheduler : ILocalNotificationScheduler
    {
        /// <summary>
        /// Used for both the small and large Android icons on every request built here.
        /// </summary>
        private const string AndroidIconName = "app_icon";
        
        private readonly IChildRepository _childRepository;
        private readonly IChildReminderRepository _childReminderRepository;
        private readonly IDailyGeneralEventRepository _dailyGeneralEventRepository;
        private readonly IDailyChildEventRepository _dailyChildEventRepository;
        /// <summary>
        /// Supplies the active account id, used to load children and general events, and the
        /// persisted list of in-progress notification ids.
        /// </summary>
        private readonly IPreferencesService _preferencesService;

        public LocalNotificationScheduler(
            IChildRepository childRepository,
            IChildReminderRepository childReminderRepository,
            IDailyGeneralEventRepository dailyGeneralEventRepository,
            IDailyChildEventRepository dailyChildEventRepository,
            IPreferencesService preferencesService)
        {
            _childRepository = childRepository;
            _childReminderRepository = childReminderRepository;
            _dailyGeneralEventRepository = dailyGeneralEventRepository;
            _dailyChildEventRepository = dailyChildEventRepository;
            _preferencesService = preferencesService;
        }

        /// <summary>
        /// Generic shorthand that passes typeof(T) to the overload below.
        /// </summary>
        public void CancelNotification<T>(string childId = "", string subEventId = "") =>
            CancelNotification(typeof(T), childId, subEventId);

        /// <summary>
        /// The id is rebuilt from the same inputs CreateNotification uses, so the arguments must
        /// match those used when scheduling or a different id is cancelled.
        /// </summary>
        public void CancelNotification(Type subEventType, string childId = "", string subEventId = "")
        {
            var notificationId = GenerateNotificationId(subEventType, childId, subEventId);
            NotificationCenter.Current.Cancel(notificationId);
            Log.Logger.Debug("Cancelling Notification - {NotificationId}", notificationId);
        }

        public async Task RescheduleAllLocalNotifications()
        {
            // Only children that are active for the current account get notifications; the result
            // feeds both passes below.
            var activeChildren = await _childRepository
                .RetrieveActiveChildrenForAccount(_preferencesService.ActiveAccountId).ConfigureAwait(false);
            // Both tasks are started before either is awaited, so the reminder and in-progress
            // passes run at the same time.
            var reminderTask = ScheduleReminderNotifications(activeChildren);
            var inProgressTask = ScheduleInProgressNotifications(activeChildren);

            await Task.WhenAll(inProgressTask, reminderTask).ConfigureAwait(false);
        }

        /// <summary>
        /// Generic shorthand that passes typeof(T) to the overload below.
        /// </summary>
        public async Task ScheduleForExistingSubEvent<T>(
            string dailyEventId,
            string subEventId,
            string childId,
            bool showImmediately = false,
            bool ongoing = false) =>
            await ScheduleForExistingSubEvent(
                typeof(T),
                dailyEventId,
                subEventId,
                childId,
                showImmediately,
                ongoing).ConfigureAwait(false);

        /// <summary>
        /// Schedules for a sub-event that already has an id, so the notification id includes the
        /// sub-event id and each sub-event gets its own notification.
        /// </summary>
        public async Task ScheduleForExistingSubEvent(
            Type type,
            string dailyEventId,
            string subEventId,
            string childId,
            bool showImmediately = false,
            bool ongoing = false)
        {
            // The assembly-qualified type name and ids are serialised into the notification's
            // returning data so the sub-event can be found again from the notification.
            var localNotificationPayload = new LocalNotificationPayload
            {
                FullyQualifiedEventType = type.AssemblyQualifiedName,
                DailyEventId = dailyEventId,
                SubEventId = subEventId,
                ChildId = childId
            };

            // Null means "show now": CreateNotification leaves NotifyTime empty in that case.
            DateTimeOffset? notificationDate = null;

            if (!showImmediately)
            {
                notificationDate = await DetermineNotificationDate(type, childId).ConfigureAwait(false);

                // DetermineNotificationDate returns DateTimeOffset.MinValue when there is nothing
                // to schedule, such as a disabled reminder or a time already passed, and that
                // value fails this check, so no notification is created.
                if (notificationDate <= SystemTime.UtcNow)
                    return;
            }

            await CreateNotification(type, notificationDate, localNotificationPayload, ongoing).ConfigureAwait(false);
        }

        /// <summary>
        /// Generic shorthand that passes typeof(T) to the overload below.
        /// </summary>
        public async Task ScheduleForNewSubEvent<T>(string childId, bool showImmediately = false, bool ongoing = false) =>
            await ScheduleForNewSubEvent(typeof(T), childId, showImmediately, ongoing);

        /// <summary>
        /// Used when no sub-event exists yet. With no sub-event id, the notification id depends
        /// only on type and child, so one id is computed per type per child.
        /// </summary>
        public async Task ScheduleForNewSubEvent(
            Type type,
            string childId,
            bool showImmediately = false,
            bool ongoing = false)
        {
            var localNotificationPayload = new LocalNotificationPayload
            {
                FullyQualifiedEventType = type.AssemblyQualifiedName,
                ChildId = childId
            };

            DateTimeOffset? notificationDate = null;

            if (!showImmediately)
            {
                notificationDate = await DetermineNotificationDate(type, childId)
                    .ConfigureAwait(false);

                // Same skip rule as the existing-sub-event path: a MinValue or past date means no
                // notification.
                if (notificationDate <= SystemTime.UtcNow)
                    return;
            }

            await CreateNotification(type, notificationDate, localNotificationPayload, ongoing).ConfigureAwait(false);
        }

        /// <summary>
        /// Builds and shows one notification. The id comes from the child id returned by the
        /// repository rather than the one in the payload.
        /// </summary>
        private async Task CreateNotification(
            Type subEventType,
            DateTimeOffset? notificationDate,
            LocalNotificationPayload localNotificationPayload,
            bool ongoing)
        {
            // When the payload has no child id or no child matches, both values come back empty,
            // so the id is derived from type and sub-event id alone and the description is
            // formatted with an empty name.
            var (childId, childName) = await RetrieveChildInformation(localNotificationPayload).ConfigureAwait(false);
            var notificationId = GenerateNotificationId(subEventType, childId, localNotificationPayload.SubEventId);

            Log.Logger.Debug("Cancelling Notification - {NotificationId}", notificationId);

            // Title, description and channel all throw for sub-event types outside the twelve
            // handled, so an unsupported type fails here before anything is shown.
            var request = new NotificationRequest
            {
                NotificationId = notificationId,
                Title = DetermineSubEventTitle(subEventType, ongoing),
                Description = DetermineSubEventDescription(subEventType, childName, ongoing),
                ReturningData = JsonSerializer.Serialize(localNotificationPayload),
                Sound = Device.RuntimePlatform == "Android" ? "LocalNotificationSound" : "LocalNotificationSound.m4r",
                BadgeNumber = 1,
                Schedule = new NotificationRequestSchedule
                {
                    NotifyTime = notificationDate?.ToLocalTime().DateTime,
                    Repeats = NotificationRepeat.No
                },
                Android = new AndroidOptions
                {
                    IconSmallName = AndroidIconName,
                    IconLargeName = AndroidIconName,
                    Color = Color.FromArgb(255, 224, 125, 130).ToInt(),
                    Ongoing = false,
                    AutoCancel = false,
                    ChannelId = DetermineChannelId(subEventType, ongoing)
                }
            };

            // Show is queued to the main thread and not awaited, so this method can return and log
            // before the notification is actually shown.
            MainThread.BeginInvokeOnMainThread(() =>
            {
                Log.Logger.Debug("Showing Notification - {NotificationId}", request.NotificationId);
                NotificationCenter.Current.Show(request);
            });

            Log.Logger.Information(
                "Reminder Created - SubEventType : {SubEventType} - Show Immediately : {ShowImmediately}",
                subEventType.Name,
                notificationDate == null);
        }

        /// <summary>
        /// Breast feed and sleep move to the in-progress channel when ongoing. Every other handled
        /// type, including pump, always uses the reminder channel. Unknown types throw.
        /// </summary>
        private static string DetermineChannelId(Type subEventType, bool ongoing) =>
            subEventType switch
            {
                { } when subEventType == typeof(DiaperEvent) => "ActivityReminders",
                { } when subEventType == typeof(BottleEvent) => "ActivityReminders",
                { } when subEventType == typeof(FeedingEvent) => "ActivityReminders",
                { } when subEventType == typeof(BreastFeedEvent) => ongoing ? "InProgressActivities" : "ActivityReminders",
                { } when subEventType == typeof(SleepEvent) => ongoing ? "InProgressActivities" : "ActivityReminders",
                { } when subEventType == typeof(HeightEvent) => "ActivityReminders",
                { } when subEventType == typeof(MedicineEvent) => "ActivityReminders",
                { } when subEventType == typeof(WeightEvent) => "ActivityReminders",
                { } when subEventType == typeof(TemperatureEvent) => "ActivityReminders",
                { } when subEventType == typeof(HeadCircumferenceEvent) => "ActivityReminders",
                { } when subEventType == typeof(BathEvent) => "ActivityReminders",
                { } when subEventType == typeof(PumpEvent) => "ActivityReminders",
                _ => throw new Exception($"Unable to Determine Channel Id for Type - {subEventType}")
            };

        /// <summary>
        /// Breast feed, sleep and pump have separate in-progress titles. The other types ignore the
        /// ongoing flag.
        /// </summary>
        private static string DetermineSubEventTitle(Type subEventType, bool ongoing) =>
            subEventType switch
            {
                { } when subEventType == typeof(DiaperEvent) => MobileResources.ReminderDiaperTitle,
                { } when subEventType == typeof(BottleEvent) => MobileResources.ReminderBottleTitle,
                { } when subEventType == typeof(FeedingEvent) => MobileResources.ReminderFeedTitle,
                { } when subEventType == typeof(BreastFeedEvent) => ongoing ? MobileResources.ReminderBreastFeedInProgressTitle : MobileResources.ReminderBreastFeedTitle,
                { } when subEventType == typeof(SleepEvent) => ongoing ? MobileResources.ReminderSleepInProgressTitle : MobileResources.ReminderSleepTitle,
                { } when subEventType == typeof(HeightEvent) => MobileResources.ReminderHeightTitle,
                { } when subEventType == typeof(MedicineEvent) => MobileResources.ReminderMedicineTitle,
                { } when subEventType == typeof(WeightEvent) => MobileResources.ReminderWeightTitle,
                { } when subEventType == typeof(TemperatureEvent) => MobileResources.ReminderTemperatureTitle,
                { } when subEventType == typeof(HeadCircumferenceEvent) => MobileResources.ReminderHeadCircumferenceTitle,
                { } when subEventType == typeof(BathEvent) => MobileResources.ReminderBathTitle,
                { } when subEventType == typeof(PumpEvent) => ongoing ? MobileResources.ReminderPumpInProgressTitle : MobileResources.ReminderPumpTitle,
                _ => throw new Exception($"Unable to Determine Sub Event Title for Type - {subEventType}")
            };
        
        /// <summary>
        /// Most descriptions put the child's name into a resource format string. The in-progress
        /// breast feed and sleep texts and both pump texts are used as they are, without the name.
        /// </summary>
        private static string DetermineSubEventDescription(Type subEventType, string childName, bool ongoing) =>
            subEventType switch
            {
                { } when subEventType == typeof(DiaperEvent) => string.Format(MobileResources.ReminderDiaperDescription, childName),
                { } when subEventType == typeof(BottleEvent) => string.Format(MobileResources.ReminderBottleDescription, childName),
                { } when subEventType == typeof(FeedingEvent) => string.Format(MobileResources.ReminderFeedingDescription, childName),
                { } when subEventType == typeof(BreastFeedEvent) => ongoing ? MobileResources.ReminderBreastFeedInProgressDescription : string.Format(MobileResources.ReminderBreastFeedDescription, childName),
                { } when subEventType == typeof(SleepEvent) => ongoing ? MobileResources.ReminderSleepInProgressDescription : string.Format(MobileResources.ReminderSleepDescription, childName),
                { } when subEventType == typeof(HeightEvent) => string.Format(MobileResources.ReminderHeightDescription, childName),
                { } when subEventType == typeof(MedicineEvent) => string.Format(MobileResources.ReminderMedicineDescription, childName),
                { } when subEventType == typeof(WeightEvent) => string.Format(MobileResources.ReminderWeightDescription, childName),
                { } when subEventType == typeof(TemperatureEvent) => string.Format(MobileResources.ReminderTemperatureDescription, childName),
                { } when subEventType == typeof(HeadCircumferenceEvent) => string.Format(MobileResources.ReminderHeadCircumferenceDescription, childName),
                { } when subEventType == typeof(BathEvent) => string.Format(MobileResources.ReminderBathDescription, childName),
                { } when subEventType == typeof(PumpEvent) => ongoing ? MobileResources.ReminderPumpInProgressDescription : MobileResources.ReminderPumpDescription,
                _ => throw new Exception($"Unable to Determine Sub Event Description for Type - {subEventType}")
            };

        /// <summary>
        /// Returns the next fire time, or DateTimeOffset.MinValue as the "nothing to schedule"
        /// result that callers test against the current time.
        /// </summary>
        private async Task<DateTimeOffset> DetermineNotificationDate(Type subEventType, string childId)
        {
            var childReminder = await _childReminderRepository.RetrieveForChild(childId).ConfigureAwait(false);

            // A child with no reminder settings gets no scheduled notification.
            if (childReminder == null)
                return DateTimeOffset.MinValue;

            var localReminder = childReminder.RetrieveLocalReminder(subEventType);

            if (!localReminder.IsEnabled)
                return DateTimeOffset.MinValue;

            // A one-off reminder fires at its fixed date only while that date is still in the
            // future.
            if (!localReminder.IsRepeating)
                return localReminder.OnceOffDate > SystemTime.UtcNow ? localReminder.OnceOffDate : DateTimeOffset.MinValue;

            // Repeating reminders count from the last matching activity. Child events are looked
            // up by child, and general events by account, so for general types every child on the
            // account shares the same last date.
            var parentType = ParentTypeHelper.DetermineParentType(subEventType);
            var lastEventDate = parentType switch
            {
                { } when parentType == typeof(DailyChildEvent) =>
                await _dailyChildEventRepository.RetrieveLastCompletedSubEventDate(subEventType, childId)
                    .ConfigureAwait(false),
                { } when parentType == typeof(DailyGeneralEvent) =>
                await _dailyGeneralEventRepository.RetrieveLastSubEventDate(
                    _preferencesService.ActiveAccountId,
                    subEventType).ConfigureAwait(false),
                _ => throw new Exception($"Unable to Determine Parent Type for Type - {subEventType}")
            };

            // Example: last event at 08:00 UTC with a 3-hour interval gives 11:00. At 10:00 that
            // is returned; at 12:00 MinValue is returned and nothing is scheduled.
            var nextRepeatDate = lastEventDate.Add(localReminder.RepeatInterval);

            return nextRepeatDate > SystemTime.UtcNow ? nextRepeatDate : DateTimeOffset.MinValue;
        }

        /// <summary>
        /// Looks up the child named in the payload so the real child id and display name can be
        /// used. Empty strings stand for "not found".
        /// </summary>
        private async Task<(string childId, string childName)> RetrieveChildInformation(
            LocalNotificationPayload localNotificationPayload)
        {
            var childName = "";
            var childId = "";

            if (!string.IsNullOrWhiteSpace(localNotificationPayload.ChildId))
            {
                var possibleChild =
                    await _childRepository.Retrieve(x => x.ChildId == localNotificationPayload.ChildId)
                        .ConfigureAwait(false);
                if (possibleChild != null)
                {
                    // The lookup returns a collection; only the first match is used.
                    var child = possibleChild.FirstOrDefault();
                    childId = child?.ChildId ?? "";
                    childName = child?.Name ?? "";
                }
            }

            return (childId, childName);
        }


        /// <summary>
        /// The id is the absolute value of the string hash of the type name, child id and sub-event
        /// id joined together. Any two calls with the same three strings give the same id.
        /// </summary>
        private static int GenerateNotificationId(Type subEventType, string childId, string subEventId) =>
            Math.Abs((subEventType.Name + childId + subEventId).GetHashCode());

        /// <summary>
        /// Keeps one ongoing notification for each in-progress breast feed and sleep. New ones are
        /// shown, and ids stored from an earlier run that are no longer in progress are cancelled.
        /// </summary>
        private async Task ScheduleInProgressNotifications(IEnumerable<Child> activeChildren)
        {
            var newInProgressNotifications = new List<int>();
            // Ids stored in preferences by the previous run; they decide what is new and what must
            // be withdrawn.
            var existingInProgressNotifications = _preferencesService.InProgressNotifications.ToList();
            var inProgressDailyEvents = activeChildren
                .Select(x => _dailyChildEventRepository.RetrieveDailyEventsWithInProgressSubEvents(x.ChildId))
                .ToList();

            // Every lookup finishes here, so reading Result below does not block.
            await Task.WhenAll(inProgressDailyEvents).ConfigureAwait(false);

            // The same daily event can come back from more than one child query; grouping by Id
            // keeps one copy so its sub-events are not counted twice.
            var allInProgressDailyEvents = inProgressDailyEvents
                .SelectMany(inProgressDailyEvent => inProgressDailyEvent.Result)
                .GroupBy(x => x.Id)
                .Select(x => x.First())
                .ToList();

            var notificationsToSchedule = new List<Task>();

            foreach (var currentDailyChildEvent in allInProgressDailyEvents)
            {
                // Every in-progress id is recorded, including ones already shown, so the stored
                // list reflects the current state and not only what changed.
                newInProgressNotifications.AddRange(currentDailyChildEvent.BreastFeedings
                    .Where(x => x.IsInProgress)
                    .Select(x => GenerateNotificationId(x.GetType(), currentDailyChildEvent.ChildId, x.Id)));

                newInProgressNotifications.AddRange(currentDailyChildEvent.Sleeps
                    .Where(x => x.IsInProgress)
                    .Select(x => GenerateNotificationId(x.GetType(), currentDailyChildEvent.ChildId, x.Id)));

                // Only sub-events whose id is not already stored get a notification, which avoids
                // showing the same ongoing notification again on every reschedule. These are shown
                // immediately and flagged ongoing.
                notificationsToSchedule.AddRange(currentDailyChildEvent.BreastFeedings
                    .Where(x => x.IsInProgress &&
                                !existingInProgressNotifications.Contains(GenerateNotificationId(x.GetType(),
                                    currentDailyChildEvent.ChildId, x.Id)))
                    .Select(x => ScheduleForExistingSubEvent(x.GetType(), currentDailyChildEvent.Id, x.Id,
                        currentDailyChildEvent.ChildId, true, true)));

                notificationsToSchedule.AddRange(currentDailyChildEvent.Sleeps
                    .Where(x => x.IsInProgress &&
                                !existingInProgressNotifications.Contains(GenerateNotificationId(x.GetType(),
                                    currentDailyChildEvent.ChildId, x.Id)))
                    .Select(x => ScheduleForExistingSubEvent(x.GetType(), currentDailyChildEvent.Id, x.Id,
                        currentDailyChildEvent.ChildId, true, true)));
            }

            // Stored ids that are not in progress now belong to activities that have finished or
            // been removed.
            var notificationsToWithdraw =
                existingInProgressNotifications.Except(newInProgressNotifications);

            foreach (var notification in notificationsToWithdraw)
                NotificationCenter.Current.Cancel(notification);

            // The new list is saved before the scheduling tasks are awaited, so it is stored even
            // if one of those tasks later throws.
            _preferencesService.InProgressNotifications = newInProgressNotifications;

            await Task.WhenAll(notificationsToSchedule).ConfigureAwait(false);
        }

        /// <summary>
        /// Schedules a reminder for each configured sub-event type of each active child. Disabled
        /// or past reminders are dropped by the date check in ScheduleForNewSubEvent.
        /// </summary>
        private async Task ScheduleReminderNotifications(IEnumerable<Child> activeChildren)
        {
            // Reminder settings for all active children are fetched in one call; children without
            // settings produce no entries.
            var childReminders = await _childReminderRepository.RetrieveForChildren(
                activeChildren.Select(x => x.ChildId).ToList()).ConfigureAwait(false);

            var notificationsToSchedule = new List<Task>();

            foreach (var currentChildReminder in childReminders)
                notificationsToSchedule.AddRange(currentChildReminder.LocalReminders.Select(currentLocalSettings =>
                    ScheduleForNewSubEvent(
                        currentLocalSettings.SubEventType,
                        currentChildReminder.ChildId)));
            
            // All reminders are scheduled at the same time, and this completes only when every one
            // has finished or failed.
            await Task.WhenAll(notificationsToSchedule).ConfigureAwait(false);
        }
    }
}
