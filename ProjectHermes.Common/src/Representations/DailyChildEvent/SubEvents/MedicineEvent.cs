/*
 * Records a medicine entry with its name as free text, time, notes and images; the full
 * constructor passes the creator to the base class and the internal Update replaces every field
 * before stamping the acting user and the current SystemTime.
 */
using VelriVik.Common.Providers;
using System;
using System.Collections.Generic;

namespace ProjectHermes.Common.Representations.DailyChildEvent.SubEvents
{
    public class MedicineEvent : BaseRepresentation
    {
        public MedicineEvent()
        {
        }

        public MedicineEvent(DateTimeOffset loggedDate, string medicine, string notes, IList<string> images, string createdBy) : base(
            createdBy)
        {
            LoggedDate = loggedDate;
            Medicine = medicine;
            Notes = notes;
            Images = images;
        }

        public DateTimeOffset LoggedDate { get; set; } = SystemTime.UtcNow;
        public string Medicine { get; set; } = "";
        public string Notes { get; set; } = "";
        public IList<string> Images { get; set; } = new List<string>();

        /// <summary>
        /// Null arguments are stored as given and replace the empty-string and empty-list defaults.
        /// </summary>
        internal void Update(DateTimeOffset loggedDate, string medicine, string notes, IList<string> images, string userName)
        {
            Medicine = medicine;
            Notes = notes;
            Images = images;
            LoggedDate = loggedDate;
            ChangeUpdatedBy(userName);
            ChangeUpdatedDate(SystemTime.UtcNow);
        }
    }
}
