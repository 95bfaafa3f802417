/*
 * Records one height measurement with its time, notes and images; the value carries no unit or
 * range check here, and the internal Update replaces all fields before stamping the acting user
 * and the current SystemTime.
 */
using VelriVik.Common.Providers;
using System;
using System.Collections.Generic;

namespace ProjectHermes.Common.Representations.DailyChildEvent.SubEvents
{
    public class HeightEvent : BaseRepresentation
    {
        public HeightEvent()
        {
        }

        public HeightEvent(double height, DateTimeOffset loggedDate, string notes, IList<string> images, string createdBy) :
            base(createdBy)
        {
            Height = height;
            Notes = notes;
            Images = images;
            LoggedDate = loggedDate;
        }

        public double Height { get; set; }
        /// <summary>
        /// Set when the object is created; the full constructor and Update overwrite it with the
        /// logged time passed in.
        /// </summary>
        public DateTimeOffset LoggedDate { get; set; } = SystemTime.UtcNow;
        public string Notes { get; set; } = "";
        public IList<string> Images { get; set; } = new List<string>();

        internal void Update(double height, DateTimeOffset loggedDate, string notes, IList<string> images, string userName)
        {
            Height = height;
            LoggedDate = loggedDate;
            Notes = notes;
            Images = images;
            ChangeUpdatedBy(userName);
            ChangeUpdatedDate(SystemTime.UtcNow);
        }
    }
}
