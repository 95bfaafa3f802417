/*
 * Records one head-circumference measurement with its time, notes and images. The value is stored
 * as given, with no unit or range check here; the internal Update replaces all fields and then
 * stamps the acting user and the current SystemTime.
 */
using VelriVik.Common.Providers;
using System;
using System.Collections.Generic;

namespace ProjectHermes.Common.Representations.DailyChildEvent.SubEvents
{
    public class HeadCircumferenceEvent : BaseRepresentation
    {
        public HeadCircumferenceEvent()
        {
        }

        public HeadCircumferenceEvent(double headCircumference, DateTimeOffset loggedDate, string notes, IList<string> images,
            string createdBy) : base(createdBy)
        {
            HeadCircumference = headCircumference;
            LoggedDate = loggedDate;
            Notes = notes;
            Images = images;
        }

        public double HeadCircumference { get; set; }
        public DateTimeOffset LoggedDate { get; set; } = SystemTime.UtcNow;
        public string Notes { get; set; } = "";
        public IList<string> Images { get; set; } = new List<string>();

        /// <summary>
        /// Callable only inside this assembly; the images list passed in is stored itself, not
        /// copied.
        /// </summary>
        internal void Update(double headCircumference, DateTimeOffset loggedDate, string notes, IList<string> images, string userName)
        {
            HeadCircumference = headCircumference;
            LoggedDate = loggedDate;
            Notes = notes;
            Images = images;
            ChangeUpdatedBy(userName);
            ChangeUpdatedDate(SystemTime.UtcNow);
        }
    }
}
