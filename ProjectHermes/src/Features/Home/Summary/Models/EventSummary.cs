/*
 * Describes the latest event of one type for a summary row, and derives whether the row is shown
 * and how its time reads.
 */
using System;
using ProjectHermes.Infrastructure.ExtensionMethods;
using ProjectHermes.Resources;
using VelriVik.Common.Providers;

namespace ProjectHermes.Features.Home.Summary.Models
{
    public class EventSummary
    {
        public EventSummary(Type eventType, string eventImage, DateTimeOffset lastEventTime, string lastEventDetails)
        {
            EventType = eventType;
            EventImage = eventImage;
            LastEventTime = lastEventTime;
            LastEventDetails = lastEventDetails;
        }
        public Type EventType { get; }

        public string EventImage { get; }

        public DateTimeOffset LastEventTime { get; }

        public string LastEventDetails { get; }

        /// <summary>
        /// Visible only if the event happened at or after one day before the time given by
        /// SystemTime. At 18:00, an event at 19:00 yesterday shows, and one at 17:00 yesterday is
        /// hidden.
        /// </summary>
        public bool IsVisible => LastEventTime >= SystemTime.UtcNow.LocalDateTime.AddDays( -1 );

        public string ReadableLastEventTime
        {
            get
            {
                // The humanized duration is returned alone when it equals the "now" resource;
                // otherwise it is placed into the "ago" format string.
                var humanized = LastEventTime.LocalDateTime.ToReadableDuration();
                return humanized == MobileResources.Now 
                       ? humanized 
                       : string.Format( MobileResources.EventSummaryAgo, humanized );
            }
        }
    }
}
