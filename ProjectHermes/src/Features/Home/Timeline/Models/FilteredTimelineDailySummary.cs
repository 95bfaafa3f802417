/*
 * Holds one day's timeline events, kept newest first, and raises change notifications when the day
 * or its event list is replaced. Its CompareTo puts later days ahead of earlier ones, the opposite
 * of TimelineDailySummary.
 */
using VelriVik.Mobile.Common.Shared.Infrastructure.MVVM;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ProjectHermes.Features.Home.Timeline.Models
{
    public class FilteredTimelineDailySummary : ObservableObject, IComparable<FilteredTimelineDailySummary>
    {
        public FilteredTimelineDailySummary(DateTime date)
        {
            Date = date;
        }

        public FilteredTimelineDailySummary(DateTime date, IList<TimelineEvent> events)
        {
            Date = date;
            // Goes through the Events setter, so the passed list is sorted and copied rather than
            // stored as given.
            Events = events;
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
                RaisePropertyChanged(nameof(Date));
            }
        }

        private IList<TimelineEvent> _events = new List<TimelineEvent>();
        public IList<TimelineEvent> Events
        {
            get
            {
                return _events;
            }
            set
            {
                if (Equals(Events, value))
                {
                    return;
                }

                // Stores a new list sorted by EventTime descending, so later edits to the passed
                // list don't appear here.
                _events = value.OrderByDescending(x => x.EventTime).ToList();
                RaisePropertyChanged(nameof(Events));
            }
        }

        public int CompareTo(FilteredTimelineDailySummary other)
        {
            if (this == other)
            {
                return 0;
            }

            if (other is null)
            {
                return 1;
            }

            // Arguments are reversed for a descending order: with this on the 2nd and other on the
            // 1st, other.Date.CompareTo(Date) is negative, so this day sorts first.
            return other.Date.CompareTo(Date);
        }
    }
}
