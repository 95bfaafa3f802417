/*
 * Records one bath with whether hair was washed, when it happened, notes and image references; the
 * base class holds the creator and the audit stamps.
 */
using VelriVik.Common.Providers;
using System;
using System.Collections.Generic;

namespace ProjectHermes.Common.Representations.DailyChildEvent.SubEvents
{
    public class BathEvent : BaseRepresentation
    {
        public BathEvent()
        {
        }

        public BathEvent(bool washedHair, DateTimeOffset loggedDate, string notes, IList<string> images, string createdBy) : base(createdBy)
        {
            WashedHair = washedHair;
            LoggedDate = loggedDate;
            Notes = notes;
            Images = images;
        }

        public bool WashedHair { get; set; }
        public DateTimeOffset LoggedDate { get; set; } = SystemTime.UtcNow;
        public string Notes { get; set; } = "";
        public IList<string> Images { get; set; } = new List<string>();

        /// <summary>
        /// Replaces every field, storing the caller's image list itself rather than a copy, then
        /// stamps the user and the current SystemTime as the last change.
        /// </summary>
        internal void Update(bool washedHair, string notes, DateTimeOffset loggedDate, IList<string> images,
            string userName)
        {
            WashedHair = washedHair;
            LoggedDate = loggedDate;
            Notes = notes;
            Images = images;
            ChangeUpdatedBy(userName);
            ChangeUpdatedDate(SystemTime.UtcNow);
        }
    }
}
