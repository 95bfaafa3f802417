/*
 * Records one pumping session: when it was logged, the left and right amounts, notes and image
 * references, plus the audit fields inherited from BaseRepresentation.
 */
using VelriVik.Common.Providers;
using System;
using System.Collections.Generic;

namespace ProjectHermes.Common.Representations.DailyGeneralEvent.SubEvents
{
    public class PumpEvent : BaseRepresentation
    {
        public PumpEvent()
        {
        }

        /// <summary>
        /// base(createdBy) gives a new GUID Id, current dates and Active state, and the amounts are
        /// stored without range checks.
        /// </summary>
        public PumpEvent(DateTimeOffset loggedDate, double leftBreastAmount, double rightBreastAmount, string notes, IList<string> images, string createdBy)
            : base(createdBy)
        {
            LoggedDate = loggedDate;
            LeftBreastAmount = leftBreastAmount;
            RightBreastAmount = rightBreastAmount;
            Notes = notes;
            Images = images;
        }


        public string Notes { get; set; } = "";


        public IList<string> Images { get; set; } = new List<string>();

        public DateTimeOffset LoggedDate { get; set; }

        public double LeftBreastAmount { get; set; }

        public double RightBreastAmount { get; set; }

        /// <summary>
        /// Replaces every editable field at once, so callers must pass unchanged values too, and
        /// the images list reference is kept rather than copied.
        /// </summary>
        internal void Update(DateTimeOffset loggedDate, double leftBreastAmount, double rightBreastAmount, string notes, IList<string> images, string userName)
        {
            LoggedDate = loggedDate;
            LeftBreastAmount = leftBreastAmount;
            RightBreastAmount = rightBreastAmount;
            Notes = notes;
            Images = images;
            ChangeUpdatedBy(userName);
            ChangeUpdatedDate(SystemTime.UtcNow);
        }
    }
}
