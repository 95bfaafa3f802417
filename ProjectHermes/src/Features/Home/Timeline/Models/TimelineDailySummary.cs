/*
 * Models the main timeline, with one TimelineDailySummary per calendar day holding that day's
 * TimelineEvent items, plus display helpers for whether the day is today and whether it has
 * events. Setting Date or TimelineEvents also raises change notifications for IsToday or
 * HasTimelineEvents, whose values follow from them.
 */
using VelriVik.Common.ExtensionMethods;
using VelriVik.Common.Providers;
using VelriVik.Mobile.Common.Shared.Infrastructure.MVVM;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ProjectHermes.Features.Home.Timeline.Models
{
    public class TimelineDailySummary : ObservableObject, IComparable<TimelineDailySummary>
    {
        public TimelineDailySummary(DateTime date, IList<TimelineEvent> timelineEvents)
        {
            Date = date;
            // The constructor sorts a copy newest first, but the TimelineEvents setter stores
            // lists as given, so callers that set it must sort first, as TimelineViewModel does.
            TimelineEvents = new List<TimelineEvent>(timelineEvents.OrderByDescending(x => x.EventTime));
        }

        private DateTime _date;
        public DateTime Date
        {
            get
            {
                return _date;
            }
            set
            {
                if (DateTime.Equals(_date, value))
                {
                    return;
                }

                _date = value;
                RaisePropertyChanged(nameof(IsToday));
                RaisePropertyChanged(nameof(Date));
            }
        }

        /// <summary>
        /// Compares calendar days in local time; no change notification fires when the clock passes
        /// midnight, only when Date itself changes.
        /// </summary>
        public bool IsToday => Date.Date == SystemTime.UtcNow.LocalDateTime.Date;
        public bool HasTimelineEvents => !TimelineEvents.IsNullOrEmpty();

        private List<TimelineEvent> _timelineEvents = new List<TimelineEvent>();
        public List<TimelineEvent> TimelineEvents
        {
            get
            {
                return _timelineEvents;
            }
            set
            {
                if (Equals(TimelineEvents, value))
                {
                    return;
                }

                _timelineEvents = value;
                RaisePropertyChanged(nameof(HasTimelineEvents));
                RaisePropertyChanged(nameof(TimelineEvents));
            }
        }

        public int CompareTo(TimelineDailySummary other)
        {
            if (this == other)
            {
                return 0;
            }

            if (other is null)
            {
                return 1;
            }

            // Ascending by date, so earlier days sort first.
            return Date.CompareTo(other.Date);
        }
    }

    /// <summary>
    /// Immutable description of one event on the timeline; Event carries the underlying item, which
    /// TimelineViewModel passes to navigation when the event is viewed.
    /// </summary>
    public class TimelineEvent
    {
        private const string TimeFormat = "hh:mm tt";

        public TimelineEvent(string eventName, DateTimeOffset eventTime, int eventImageSize, string details, string notes, bool hasImages, bool isInProgress = false, object data = null)
        {
            EventName = eventName;
            EventTime = eventTime;
            EventImageSize = eventImageSize;
            Details = details;
            Notes = notes;
            HasImages = hasImages;
            IsInProgress = isInProgress;
            Event = data;
        }

        public string EventName { get; }
        public DateTimeOffset EventTime { get; }
        /// <summary>
        /// Twelve-hour local time with an AM/PM designator: 14:05 local becomes "02:05 PM" in an
        /// English culture.
        /// </summary>
        public string FormattedEventTime => EventTime.LocalDateTime.ToString(TimeFormat);
        public int EventImageSize { get; }

        public string Details { get; }
        public string Notes { get; }

        public bool HasImages { get; }
        public bool IsInProgress { get; }

        public object Event { get; }
    }
}
