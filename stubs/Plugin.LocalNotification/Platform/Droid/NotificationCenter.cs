// Stand-in for Plugin.LocalNotification (Android): notification channels, and taps that reach the app's
// activity in the intent that starts it.
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Android.Content;
using Plugin.LocalNotification.Platform.Droid;

namespace Plugin.LocalNotification
{
    public static partial class NotificationCenter
    {
        private static readonly List<NotificationChannelRequest> _channels = new List<NotificationChannelRequest>();
        private static readonly ConditionalWeakTable<Intent, NotificationRequest> _tapIntents = new ConditionalWeakTable<Intent, NotificationRequest>();

        /// <summary>
        /// Host: the channels created, oldest first.
        /// </summary>
        public static IReadOnlyList<NotificationChannelRequest> Channels
        {
            get
            {
                lock (_channels)
                {
                    return _channels.ToArray();
                }
            }
        }

        /// <summary>
        /// As on Android 8+, creating a channel that exists changes only its name and description; its sound,
        /// vibration and importance stay.
        /// </summary>
        public static bool CreateNotificationChannel(NotificationChannelRequest request)
        {
            lock (_channels)
            {
                var existing = _channels.FirstOrDefault(channel => channel.Id == request.Id);
                if (existing == null)
                {
                    _channels.Add(request);
                }
                else
                {
                    existing.Name = request.Name;
                    existing.Description = request.Description;
                }
            }

            return true;
        }

        /// <summary>
        /// Host: the user taps a shown notification and Android starts the app's activity with this intent;
        /// the activity hands it to NotifyNotificationTapped. Null when no notification with that id is showing.
        /// </summary>
        public static Intent CreateTapIntent(int notificationId)
        {
            var request = ((NotificationServiceImpl)Current).TakeTapped(notificationId);
            if (request == null)
            {
                return null;
            }

            var intent = new Intent();
            _tapIntents.AddOrUpdate(intent, request);
            return intent;
        }

        /// <summary>
        /// Raises NotificationTapped when the intent carries a tap; false for any other intent.
        /// </summary>
        public static bool NotifyNotificationTapped(Intent intent)
        {
            if (intent == null || !_tapIntents.TryGetValue(intent, out var request))
            {
                return false;
            }

            ((NotificationServiceImpl)Current).RaiseTapped(request);
            return true;
        }
    }
}
