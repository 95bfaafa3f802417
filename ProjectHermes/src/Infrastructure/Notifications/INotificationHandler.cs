/*
 * Handles a Plugin.LocalNotification NotificationRequest asynchronously through a single method.
 */
using System.Threading.Tasks;
using Plugin.LocalNotification;

namespace ProjectHermes.Infrastructure.Notifications
{
    public interface INotificationHandler
    {
        Task HandleNotification(NotificationRequest notificationRequest);
    }
}
