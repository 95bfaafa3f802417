/*
 * Records one bottle feed: amount drunk, milk type, time, notes and images. The two-argument
 * constructor logs only the time, leaving the amount at 0, the milk type at Formula and notes and
 * images empty. The internal Update later replaces every field and stamps the acting user and
 * time.
 */
using ProjectHermes.Common.Representations.Enums;
using VelriVik.Common.Providers;
using System;
using System.Collections.Generic;

namespace ProjectHermes.Common.Representations.DailyChildEvent.SubEvents
{
    public class BottleEvent : BaseRepresentation
    {
        public BottleEvent()
        {
        }

        public BottleEvent(DateTimeOffset loggedDate, string createdBy) : base(createdBy)
        {
            LoggedDate = loggedDate;
        }

        public BottleEvent(double amountDrunk, MilkType milkType, string notes, IList<string> images,
            DateTimeOffset loggedDate, string createdBy) : base(createdBy)
        {
            AmountDrunk = amountDrunk;
            MilkType = milkType;
            Notes = notes;
            Images = images;
            LoggedDate = loggedDate;
        }

        /// <summary>
        /// Unlike the other fields this has no initialiser, so the parameterless constructor leaves
        /// it at DateTimeOffset.MinValue.
        /// </summary>
        public DateTimeOffset LoggedDate { get; set; }
        public double AmountDrunk { get; set; }
        public MilkType MilkType { get; set; } = MilkType.Formula;
        public string Notes { get; set; } = "";
        public IList<string> Images { get; set; } = new List<string>();

        internal void Update(DateTimeOffset loggedDate, double amountDrunk, MilkType milkType, string notes,
            IList<string> images, string userName)
        {
            AmountDrunk = amountDrunk;
            MilkType = milkType;
            Notes = notes;
            Images = images;
            LoggedDate = loggedDate;
            ChangeUpdatedBy(userName);
            ChangeUpdatedDate(SystemTime.UtcNow);
        }
    }
}
