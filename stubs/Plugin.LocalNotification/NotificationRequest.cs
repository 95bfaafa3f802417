// Stand-in for Plugin.LocalNotification: a notification to show, its schedule and Android options.
using System;

namespace Plugin.LocalNotification
{
    public class NotificationRequest
    {
        public int NotificationId { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }

        /// <summary>
        /// Handed back with the tap.
        /// </summary>
        public string ReturningData { get; set; }

        public string Sound { get; set; }
        public int BadgeNumber { get; set; }
        public NotificationRequestSchedule Schedule { get; set; } = new NotificationRequestSchedule();
        public AndroidOptions Android { get; set; } = new AndroidOptions();
    }

    public class NotificationRequestSchedule
    {
        public DateTime? NotifyTime { get; set; }
        public NotificationRepeat Repeats { get; set; }
    }

    public enum NotificationRepeat
    {
        No,
        Daily,
        Weekly
    }

    public class AndroidOptions
    {
        public string IconSmallName { get; set; }
        public string IconLargeName { get; set; }
        public int? Color { get; set; }
        public bool Ongoing { get; set; }

        /// <summary>
        /// Whether a tap removes the notification.
        /// </summary>
        public bool AutoCancel { get; set; } = true;

        public string ChannelId { get; set; }
    }
}
