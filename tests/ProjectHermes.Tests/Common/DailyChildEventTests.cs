/*
 * Exercises a child's day record: how its identifier and logged date come from the constructor,
 * and how diaper entries are added, updated and soft-deleted through it. Each test builds a fresh
 * day, so no state carries over between tests. The fixed morning time falls on the same calendar
 * date as that day, and the add and update checks rely on this to separate accepted entries from
 * rejected ones.
 */
using System;
using System.Collections.Generic;
using ProjectHermes.Common.Representations.DailyChildEvent;
using ProjectHermes.Common.Representations.DailyChildEvent.SubEvents;
using ProjectHermes.Common.Representations.Enums;
using Xunit;

namespace ProjectHermes.Tests.Common
{
    public class DailyChildEventTests
    {
        /// <summary>
        /// Falls on the day built by NewDay; the rejection test shifts it one day either way so
        /// that it lands outside that record.
        /// </summary>
        private static readonly DateTimeOffset Morning = new DateTimeOffset(2021, 3, 5, 9, 30, 0, TimeSpan.FromHours(2));

        /// <summary>
        /// An evening local time is passed in, yet the first test expects the logged date to be the
        /// bare date with Utc kind, so the constructor drops the time of day.
        /// </summary>
        private static DailyChildEvent NewDay() => new DailyChildEvent("child", new DateTime(2021, 3, 5, 18, 45, 0, DateTimeKind.Local), "Ann");

        [Fact]
        public void NewDay_TakesItsIdFromChildAndRowKeyAndStartsAtUtcMidnight()
        {
            var day = NewDay();

            // The id joins the child id and the date's yyyyMMdd digits with an underscore.
            Assert.Equal("child_20210305", day.Id);
            Assert.Equal(new DateTime(2021, 3, 5), day.LoggedDate);
            Assert.Equal(DateTimeKind.Utc, day.LoggedDate.Kind);
        }

        [Fact]
        public void Diaper_CanBeAddedUpdatedAndSoftDeleted()
        {
            var day = NewDay();
            var diaper = new DiaperEvent(DiaperState.Wet, Morning, "", new List<string>(), "Ann");

            day.AddDiaper(diaper);
            day.UpdateDiaper(diaper.Id, DiaperState.Wet | DiaperState.Dirty, Morning.AddHours(1), "changed", new List<string>(), "Bob");

            Assert.Same(diaper, Assert.Single(day.Diapers));
            Assert.Equal(DiaperState.Wet | DiaperState.Dirty, diaper.DiaperState);
            Assert.Equal("changed", diaper.Notes);
            Assert.Equal("Bob", day.UpdatedBy);

            // Deletion keeps the entry in the list and only marks it deleted, while the day record
            // itself stays active and takes the deleting user as its last updater.
            day.DeleteDiaper(diaper.Id, "Cat");

            Assert.Same(diaper, Assert.Single(day.Diapers));
            Assert.Equal(RepresentationState.Deleted, diaper.State);
            Assert.Equal(RepresentationState.Active, day.State);
            Assert.Equal("Cat", day.UpdatedBy);
        }

        [Fact]
        public void Diaper_IsRejectedWhenAddedTwiceOrOnAnotherDayOrUnknown()
        {
            var day = NewDay();
            var diaper = new DiaperEvent(DiaperState.Dry, Morning, "", new List<string>(), "Ann");
            day.AddDiaper(diaper);

            // Every rejected call throws the base Exception type, which Assert.Throws matches
            // exactly; the final check shows that none of them changed the list.
            Assert.Throws<Exception>(() => day.AddDiaper(diaper));
            Assert.Throws<Exception>(() => day.AddDiaper(new DiaperEvent(DiaperState.Dry, Morning.AddDays(1), "", new List<string>(), "Ann")));
            Assert.Throws<Exception>(() => day.UpdateDiaper(diaper.Id, DiaperState.Wet, Morning.AddDays(-1), "", new List<string>(), "Ann"));
            Assert.Throws<Exception>(() => day.UpdateDiaper("missing", DiaperState.Wet, Morning, "", new List<string>(), "Ann"));
            Assert.Throws<Exception>(() => day.DeleteDiaper("missing", "Ann"));
            Assert.Single(day.Diapers);
        }
    }
}
