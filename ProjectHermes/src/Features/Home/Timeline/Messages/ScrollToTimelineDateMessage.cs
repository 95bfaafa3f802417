/*
 * Carries the day the timeline should scroll to, sent under "ScrollToTimelineDate".
 */
using System;

namespace ProjectHermes.Features.Home.Timeline.Messages
{
    public class ScrollToTimelineDateMessage
    {
        public DateTime Date { get; }

        public ScrollToTimelineDateMessage(DateTime date)
        {
            Date = date;
        }
    }
}
