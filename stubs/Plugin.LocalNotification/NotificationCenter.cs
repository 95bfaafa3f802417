// Stand-in for Plugin.LocalNotification: the entry point to the device's notifications.
namespace Plugin.LocalNotification
{
    public static partial class NotificationCenter
    {
        public static INotificationService Current { get; } = new NotificationServiceImpl();
    }
}
