// Stand-in for Plugin.LocalNotification: showing, scheduling, cancelling and tapping notifications.
using System.Threading.Tasks;

namespace Plugin.LocalNotification
{
    public delegate void NotificationTappedEventHandler(NotificationTappedEventArgs e);

    public interface INotificationService
    {
        event NotificationTappedEventHandler NotificationTapped;

        /// <summary>
        /// Shows the notification at once when its schedule gives no time, else keeps it scheduled until then.
        /// </summary>
        Task<bool> Show(NotificationRequest request);

        /// <summary>
        /// Removes the notifications, shown or scheduled.
        /// </summary>
        bool Cancel(params int[] notificationIds);
    }

    public class NotificationTappedEventArgs
    {
        public NotificationRequest Request { get; set; }
    }
}
