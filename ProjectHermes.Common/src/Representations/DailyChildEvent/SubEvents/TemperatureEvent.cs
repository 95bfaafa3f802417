/*
 * Records one temperature reading with its time, notes and images; the value is stored as given
 * with no unit or range check, and the internal Update replaces every field before stamping the
 * acting user and the current SystemTime.
 */
using VelriVik.Common.Providers;
using System;
using System.Collections.Generic;

namespace ProjectHermes.Common.Representations.DailyChildEvent.SubEvents
{
    public class TemperatureEvent : BaseRepresentation
    {
        public TemperatureEvent()
        {
        }

        public TemperatureEvent(double temperature, DateTimeOffset loggedDate, string notes, IList<string> images, string createdBy) :
            base(createdBy)
        {
            Temperature = temperature;
            LoggedDate = loggedDate;
            Notes = notes;
            Images = images;
        }

        public double Temperature { get; set; }
        /// <summary>
        /// Evaluated per instance at creation, so a parameterless object defaults to the moment it
        /// was built.
        /// </summary>
        public DateTimeOffset LoggedDate { get; set; } = SystemTime.UtcNow;
        public string Notes { get; set; } = "";
        public IList<string> Images { get; set; } = new List<string>();

        internal void Update(double temperature, DateTimeOffset loggedDate, string notes, IList<string> images,
            string userName)
        {
            Temperature = temperature;
            LoggedDate = loggedDate;
            Notes = notes;
            Images = images;
            ChangeUpdatedBy(userName);
            ChangeUpdatedDate(SystemTime.UtcNow);
        }
    }
}
