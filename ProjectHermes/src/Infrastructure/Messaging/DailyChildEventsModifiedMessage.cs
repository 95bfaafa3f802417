/*
 * Carries modified daily child event dates as a dictionary from string keys to date lists, stored
 * as given.
 */
using System;
using System.Collections.Generic;

namespace ProjectHermes.Infrastructure.Messaging
{
    public class DailyChildEventsModifiedMessage
    {
        public DailyChildEventsModifiedMessage(IDictionary<string, List<DateTime>> modifiedEventDates)
        {
            ModifiedEventDates = modifiedEventDates;
        }

        public IDictionary<string, List<DateTime>> ModifiedEventDates { get; }
    }
}
