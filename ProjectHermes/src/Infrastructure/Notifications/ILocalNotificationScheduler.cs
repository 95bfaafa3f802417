/*
 * Schedules and cancels local notifications tied to a child's sub-events. Each operation comes
 * twice: once taking the sub-event Type at runtime, and once as a generic method taking it as T.
 * Scheduling returns a Task, while cancelling is synchronous.
 */
using System;
using System.Threading.Tasks;

namespace ProjectHermes.Infrastructure.Notifications
{
    public interface ILocalNotificationScheduler
    {
        Task RescheduleAllLocalNotifications();

        Task ScheduleForNewSubEvent(Type type, string childId, bool showImmediately = false, bool ongoing = false);

        Task ScheduleForNewSubEvent<T>(string childId, bool showImmediately = false, bool ongoing = false);

        Task ScheduleForExistingSubEvent(Type type, string dailyEventId, string subEventId, string childId, bool showImmediately = false, bool ongoing = false);

        Task ScheduleForExistingSubEvent<T>(string dailyEventId, string subEventId, string childId, bool showImmediately = false, bool ongoing = false);

        void CancelNotification(Type subEventType, string childId = "", string subEventId = "");

        void CancelNotification<T>(string childId = "", string subEventId = "");
    }
}
