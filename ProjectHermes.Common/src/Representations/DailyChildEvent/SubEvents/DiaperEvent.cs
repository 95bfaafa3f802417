/*
 * Records one diaper change with its state, time, notes and images; the full constructor passes
 * the creator to the base class, and the internal Update replaces every field before stamping the
 * acting user and the current SystemTime.
 */
using ProjectHermes.Common.Representations.Enums;
using VelriVik.Common.Providers;
using System;
using System.Collections.Generic;

namespace ProjectHermes.Common.Representations.DailyChildEvent.SubEvents
{
    public class DiaperEvent : BaseRepresentation
    {
        public DiaperEvent()
        {
        }

        public DiaperEvent(DiaperState diaperState, DateTimeOffset loggedDate, string notes, IList<string> images,
            string createdBy) : base(createdBy)
        {
            DiaperState = diaperState;
            LoggedDate = loggedDate;
            Notes = notes;
            Images = images;
        }

        public DiaperState DiaperState { get; set; }
        /// <summary>
        /// Evaluated when the object is created, so a parameterless instance defaults to its
        /// creation time until overwritten.
        /// </summary>
        public DateTimeOffset LoggedDate { get; set; } = SystemTime.UtcNow;
        public string Notes { get; set; } = "";
        public IList<string> Images { get; set; } = new List<string>();

        internal void Update(DiaperState diaperState, string notes, DateTimeOffset loggedDate, IList<string> images,
            string userName)
        {
            DiaperState = diaperState;
            LoggedDate = loggedDate;
            Notes = notes;
            Images = images;
            ChangeUpdatedBy(userName);
            ChangeUpdatedDate(SystemTime.UtcNow);
        }
    }
}
