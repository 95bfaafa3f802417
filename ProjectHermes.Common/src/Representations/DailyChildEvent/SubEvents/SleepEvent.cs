/*
 * Records a sleep with its time, running flag, duration, notes and images, and keeps the StartTime
 * field in step with the flag. The constructor and Update both set StartTime to the logged time
 * when the sleep is running and to null otherwise. IsInProgress reads true if either its own flag
 * or StartTime says so.
 */
using VelriVik.Common.Providers;
using System;
using System.Collections.Generic;

namespace ProjectHermes.Common.Representations.DailyChildEvent.SubEvents
{
    public class SleepEvent : BaseRepresentation
    {
        public SleepEvent()
        {
        }

        public SleepEvent(DateTimeOffset loggedDate, bool isInProgress, int duration, string notes, IList<string> images,
            string createdBy) : base(createdBy)
        {
            LoggedDate = loggedDate;
            IsInProgress = isInProgress;
            StartTime = isInProgress == false
                ? (DateTimeOffset?) null
                : loggedDate;
            Duration = duration;
            Notes = notes;
            Images = images;
        }

        public DateTimeOffset LoggedDate { get; set; } = SystemTime.UtcNow;
        public string Notes { get; set; } = "";
        public IList<string> Images { get; set; } = new List<string>();

        [field: Obsolete(
            "Please Use the Logged Date in combination with IsInProgress. This can be removed when no one is using < V1.3.1342")]
        public DateTimeOffset? StartTime { get; set; }

        private bool _isInProgress;

        public bool IsInProgress
        {
            // Example: data with the flag false but a StartTime value reads as running; setting
            // the flag false alone does not end a sleep while StartTime is set.
            get => _isInProgress ? true : StartTime.HasValue;
            set => _isInProgress = value;
        }

        public int Duration { get; set; }

        internal void Update(DateTimeOffset loggedDate, bool isInProgress, int duration, string notes, IList<string> images,
            string userName)
        {
            LoggedDate = loggedDate;
            IsInProgress = isInProgress;
            StartTime = isInProgress == false
                ? (DateTimeOffset?) null
                : loggedDate;
            Duration = duration;
            Notes = notes;
            Images = images;
            ChangeUpdatedBy(userName);
            ChangeUpdatedDate(SystemTime.UtcNow);
        }
    }
}
