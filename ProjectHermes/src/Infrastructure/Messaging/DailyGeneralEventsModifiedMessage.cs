/*
 * Carries the list of modified daily general event dates, stored exactly as passed in.
 */
using System;
using System.Collections.Generic;

namespace ProjectHermes.Infrastructure.Messaging
{
    public class DailyGeneralEventsModifiedMessage
    {
        public DailyGeneralEventsModifiedMessage(IList<DateTime> modifiedEventDates)
        {
            ModifiedEventDates = modifiedEventDates;
        }

        public IList<DateTime> ModifiedEventDates { get; }
    }
}
