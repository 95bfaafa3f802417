/*
 * Records one weight measurement with its time, notes and images; the full constructor passes the
 * creator to the base class, and the internal Update replaces all fields before stamping the
 * acting user and the current SystemTime.
 */
using VelriVik.Common.Providers;
using System;
using System.Collections.Generic;

namespace ProjectHermes.Common.Representations.DailyChildEvent.SubEvents
{
    public class WeightEvent : BaseRepresentation
    {
        public WeightEvent()
        {
        }

        public WeightEvent(double weight, DateTimeOffset loggedDate, string notes, IList<string> images, string createdBy) : base(
            createdBy)
        {
            Weight = weight;
            LoggedDate = loggedDate;
            Notes = notes;
            Images = images;
        }

        public double Weight { get; set; }
        public DateTimeOffset LoggedDate { get; set; } = SystemTime.UtcNow;
        public string Notes { get; set; } = "";
        public IList<string> Images { get; set; } = new List<string>();

        /// <summary>
        /// Stores the caller's images list itself, so later changes to that list show through this
        /// event.
        /// </summary>
        internal void Update(double weight, DateTimeOffset loggedDate, string notes, IList<string> images, string userName)
        {
            Weight = weight;
            LoggedDate = loggedDate;
            Notes = notes;
            Images = images;
            ChangeUpdatedBy(userName);
            ChangeUpdatedDate(SystemTime.UtcNow);
        }
    }
}
