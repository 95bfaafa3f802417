// Stand-in for Plugin.LocalNotification (Android): a notification channel to create.
using Android.App;

namespace Plugin.LocalNotification.Platform.Droid
{
    public class NotificationChannelRequest
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string Sound { get; set; }
        public long[] VibrationPattern { get; set; }
        public NotificationImportance Importance { get; set; } = NotificationImportance.Default;
        public bool EnableVibration { get; set; } = true;
    }
}
