/*
 * Records one feeding entry with the food given, time, notes and images; the internal Update
 * replaces all four and then stamps the acting user and the current SystemTime through the base
 * class.
 */
using VelriVik.Common.Providers;
using System;
using System.Collections.Generic;

namespace ProjectHermes.Common.Representations.DailyChildEvent.SubEvents
{
    public class FeedingEvent : BaseRepresentation
    {
        public FeedingEvent()
        {
        }

        /// <summary>
        /// Arguments are stored as given, so null notes or images replace the empty defaults.
        /// </summary>
        public FeedingEvent(DateTimeOffset loggedDate, string food, string notes, IList<string> images, string createdBy) : base(createdBy)
        {
            Food = food;
            LoggedDate = loggedDate;
            Notes = notes;
            Images = images;
        }

        public string Food { get; set; } = "";
        public DateTimeOffset LoggedDate { get; set; } = SystemTime.UtcNow;
        public string Notes { get; set; } = "";
        public IList<string> Images { get; set; } = new List<string>();

        internal void Update(DateTimeOffset loggedDate, string food, string notes, IList<string> images, string userName)
        {
            Food = food;
            LoggedDate = loggedDate;
            Notes = notes;
            Images = images;
            ChangeUpdatedBy(userName);
            ChangeUpdatedDate(SystemTime.UtcNow);
        }
    }
}
