/*
 * Records a breast feed and runs its timer. StartBreastFeeding notes the breast and the current
 * SystemTime; StopBreastFeeding adds the elapsed whole seconds to that breast's total and clears
 * the timer. An InProgressBreast of None and a start time of DateTimeOffset.MinValue mark that no
 * timer runs. Both calls, like Update, stamp the acting user and time through the base class.
 */
using ProjectHermes.Common.Representations.Enums;
using VelriVik.Common.Providers;
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace ProjectHermes.Common.Representations.DailyChildEvent.SubEvents
{
    public class BreastFeedEvent : BaseRepresentation
    {
        public BreastFeedEvent()
        {
        }

        public BreastFeedEvent(DateTimeOffset loggedDate, DateTimeOffset inProgressStartTime, Breast inProgressBreast,
            int leftBreastDuration, int rightBreastDuration, string notes,
            IList<string> images, string createdBy) : base(createdBy)
        {
            LoggedDate = loggedDate;
            InProgressStartTime = inProgressStartTime;
            InProgressBreast = inProgressBreast;
            LeftBreastDuration = leftBreastDuration;
            RightBreastDuration = rightBreastDuration;
            Notes = notes;
            Images = images;
        }

        public DateTimeOffset LoggedDate { get; set; } = SystemTime.UtcNow;

        public DateTimeOffset InProgressStartTime { get; set; } =
            DateTimeOffset.MinValue;

        public Breast InProgressBreast { get; set; }
        /// <summary>
        /// Derived from the breast alone and not written to JSON, so it follows whatever
        /// InProgressBreast holds.
        /// </summary>
        [JsonIgnore] public bool IsInProgress => InProgressBreast != Breast.None;

        public int LeftBreastDuration { get; set; }

        public int RightBreastDuration { get; set; }
        public string Notes { get; set; } = "";
        public IList<string> Images { get; set; } = new List<string>();

        internal void Update(DateTimeOffset loggedDate, DateTimeOffset inProgressStartTime,
            Breast inProgressBreast, int leftBreastDuration, int rightBreastDuration, string notes,
            IList<string> images, string userName)
        {
            LoggedDate = loggedDate;
            InProgressStartTime = inProgressStartTime;
            InProgressBreast = inProgressBreast;
            LeftBreastDuration = leftBreastDuration;
            RightBreastDuration = rightBreastDuration;
            Notes = notes;
            Images = images;
            ChangeUpdatedBy(userName);
            ChangeUpdatedDate(SystemTime.UtcNow);
        }

        internal void StopBreastFeeding(string userName)
        {
            // Example: started at 10:00:00 and stopped at 10:05:30 gives 330, added to
            // LeftBreastDuration if the left breast was running. Convert.ToInt32 rounds to the
            // nearest integer and throws OverflowException beyond the int range.
            var breastTime = (SystemTime.UtcNow - InProgressStartTime).TotalSeconds;

            // Only Left and Right add time; for any other value, None included, the durations stay
            // as they are but the timer is still cleared below.
            switch (InProgressBreast)
            {
                case Breast.Left:
                    LeftBreastDuration += Convert.ToInt32(breastTime);
                    break;
                case Breast.Right:
                    RightBreastDuration += Convert.ToInt32(breastTime);
                    break;
            }

            InProgressStartTime = DateTimeOffset.MinValue;
            InProgressBreast = Breast.None;
            ChangeUpdatedBy(userName);
            ChangeUpdatedDate(SystemTime.UtcNow);
        }

        internal void StartBreastFeeding(Breast breast, string userName)
        {
            // Calling this while a timer runs replaces the start and the breast, so the earlier
            // interval is added to neither total.
            InProgressStartTime = SystemTime.UtcNow;
            InProgressBreast = breast;
            ChangeUpdatedBy(userName);
            ChangeUpdatedDate(SystemTime.UtcNow);
        }
    }
}
