// Stand-in for Plugin.LocalNotification: the notifications of the stand-in device. Shown ones stay until
// cancelled or tapped away; scheduled ones show when their time comes (local time), repeating ones again
// each day or week.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Plugin.LocalNotification
{
    public class NotificationServiceImpl : INotificationService
    {
        private readonly object _lock = new object();
        private readonly List<NotificationRequest> _shown = new List<NotificationRequest>();
        private readonly List<ScheduledNotification> _scheduled = new List<ScheduledNotification>();

        public event NotificationTappedEventHandler NotificationTapped;

        #region Host

        /// <summary>
        /// The notifications showing, oldest first.
        /// </summary>
        public IReadOnlyList<NotificationRequest> ShownNotifications
        {
            get
            {
                lock (_lock)
                {
                    ShowDue();
                    return _shown.ToArray();
                }
            }
        }

        /// <summary>
        /// The notifications waiting for their time, with the time each shows next.
        /// </summary>
        public IReadOnlyList<(NotificationRequest Request, DateTime NotifyTime)> ScheduledNotifications
        {
            get
            {
                lock (_lock)
                {
                    ShowDue();
                    return _scheduled.Select(scheduled => (scheduled.Request, scheduled.NotifyTime)).ToArray();
                }
            }
        }

        /// <summary>
        /// The user taps a shown notification: NotificationTapped is raised with its request. False when
        /// no notification with that id is showing.
        /// </summary>
        public bool Tap(int notificationId)
        {
            var request = TakeTapped(notificationId);
            if (request == null)
            {
                return false;
            }

            RaiseTapped(request);
            return true;
        }

        #endregion

        public Task<bool> Show(NotificationRequest request)
        {
            lock (_lock)
            {
                Remove(request.NotificationId);
                var notifyTime = request.Schedule?.NotifyTime;
                if (notifyTime == null)
                {
                    _shown.Add(request);
                }
                else
                {
                    _scheduled.Add(new ScheduledNotification { Request = request, NotifyTime = notifyTime.Value });
                }
            }

            return Task.FromResult(true);
        }

        public bool Cancel(params int[] notificationIds)
        {
            lock (_lock)
            {
                foreach (var notificationId in notificationIds)
                {
                    Remove(notificationId);
                }
            }

            return true;
        }

        /// <summary>
        /// Finds the shown notification the user taps; a tap removes it unless its Android options say
        /// otherwise.
        /// </summary>
        internal NotificationRequest TakeTapped(int notificationId)
        {
            lock (_lock)
            {
                ShowDue();
                var request = _shown.FirstOrDefault(shown => shown.NotificationId == notificationId);
                if (request != null && (request.Android?.AutoCancel ?? true))
                {
                    _shown.Remove(request);
                }

                return request;
            }
        }

        internal void RaiseTapped(NotificationRequest request) =>
            NotificationTapped?.Invoke(new NotificationTappedEventArgs { Request = request });

        private void Remove(int notificationId)
        {
            _shown.RemoveAll(shown => shown.NotificationId == notificationId);
            _scheduled.RemoveAll(scheduled => scheduled.Request.NotificationId == notificationId);
        }

        private void ShowDue()
        {
            var now = DateTime.Now;
            foreach (var scheduled in _scheduled.Where(scheduled => scheduled.NotifyTime <= now).ToList())
            {
                _shown.RemoveAll(shown => shown.NotificationId == scheduled.Request.NotificationId);
                _shown.Add(scheduled.Request);

                var repeat = scheduled.Request.Schedule.Repeats switch
                {
                    NotificationRepeat.Daily => TimeSpan.FromDays(1),
                    NotificationRepeat.Weekly => TimeSpan.FromDays(7),
                    _ => TimeSpan.Zero
                };

                if (repeat == TimeSpan.Zero)
                {
                    _scheduled.Remove(scheduled);
                    continue;
                }

                while (scheduled.NotifyTime <= now)
                {
                    scheduled.NotifyTime += repeat;
                }
            }
        }

        private sealed class ScheduledNotification
        {
            public NotificationRequest Request { get; set; }
            public DateTime NotifyTime { get; set; }
        }
    }
}
