/*
 * Tests the app's repositories for daily child events, children and child reminders by saving
 * records and reading them back. Each test gets a fresh AppDatabase, because xUnit builds a new
 * instance of the class for every test, and Dispose closes it afterwards. Day builds a
 * DailyChildEvent by running the Diaper and Bottle actions in the order given. Each test then
 * stores through a repository built on the database's Factory and checks the queries: by day, by
 * range, counts, soft deletion, the last completed sleep, and removal of children and reminders.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ProjectHermes.Common.Representations.Child;
using ProjectHermes.Common.Representations.DailyChildEvent;
using ProjectHermes.Common.Representations.DailyChildEvent.SubEvents;
using ProjectHermes.Common.Representations.Enums;
using ProjectHermes.Database;
using ProjectHermes.Database.Entities.Notifications;
using Xunit;

namespace ProjectHermes.Tests.App
{
    /// <summary>
    /// Belongs to the device-folder collection, whose DisableParallelization keeps it from running
    /// alongside other tests.
    /// </summary>
    [Collection(DeviceFolderCollection.Name)]
    public class RepositoryTests : IDisposable
    {
        private static readonly DateTime Day1 = new DateTime(2024, 3, 10);
        /// <summary>
        /// The following day, so a Day1 to Day2 range query must take in both ends.
        /// </summary>
        private static readonly DateTime Day2 = Day1.AddDays(1);

        private readonly AppDatabase _database = new AppDatabase();

        public void Dispose() => _database.Dispose();

        /// <summary>
        /// Runs each action on one shared DailyChildEvent, so naming Diaper twice adds two diapers.
        /// </summary>
        internal static DailyChildEvent Day(string childId, DateTime day, params Action<DailyChildEvent, DateTimeOffset>[] events)
        {
            var dailyChildEvent = new DailyChildEvent(childId, day, "mum");
            foreach (var add in events)
            {
                // Every sub-event is stamped 09:00 of its day with a zero offset.
                add(dailyChildEvent, new DateTimeOffset(day.AddHours(9), TimeSpan.Zero));
            }

            return dailyChildEvent;
        }

        internal static readonly Action<DailyChildEvent, DateTimeOffset> Diaper = (day, at) => day.AddDiaper(new DiaperEvent(DiaperState.Wet, at, "wet", new List<string>(), "mum"));
        internal static readonly Action<DailyChildEvent, DateTimeOffset> Bottle = (day, at) => day.AddBottle(new BottleEvent(120, MilkType.Formula, "bottle", new List<string>(), at.AddHours(1), "mum"));

        [Fact]
        public async Task DailyChildEvents_TwoKindsOnTwoDays_ReadBackByDayAndByRange()
        {
            var repository = new DailyChildEventRepository(_database.Factory);
            // All three days are saved in one call. c2's Day1 diaper must never show up in c1's
            // results.
            await repository.CreateOrUpdate(new[] { Day("c1", Day1, Diaper, Bottle), Day("c1", Day2, Diaper), Day("c2", Day1, Diaper) });

            // The lookup is made at 15:00 of Day1 and still finds the 09:00 record, so it matches
            // on the day rather than the exact time.
            var day1 = await repository.RetrieveDailyEvent(Day1.AddHours(15), "c1");
            Assert.Equal((1, 1), (day1.Diapers.Count, day1.Bottles.Count));
            Assert.Single(await repository.RetrieveFilteredSubEvents<DiaperEvent>("c1", Day1));
            Assert.Single(await repository.RetrieveFilteredSubEvents<BottleEvent>("c1", Day1));

            // The order is not asserted, so the dates are sorted before comparing.
            Assert.Equal(new[] { Day1, Day2 }, (await repository.RetrieveDailyEvents(Day1, Day2, "c1")).Select(x => x.LoggedDate.Date).OrderBy(x => x));
            // Counts one diaper on each of c1's two days; c2's diaper is left out.
            Assert.Equal(2, (await repository.RetrieveFilteredSubEvents<DiaperEvent>("c1", Day1, Day2)).Count);
            Assert.Single(await repository.RetrieveFilteredSubEvents<DiaperEvent>("c1", Day2, Day2));
            // Counts across all of c1's days with no range given: 2.
            Assert.Equal(2, await repository.CountSubEvent<DiaperEvent>("c1"));
        }

        [Fact]
        public async Task SoftDeletedEvents_AreNotReturned()
        {
            var repository = new DailyChildEventRepository(_database.Factory);
            var day = Day("c1", Day1, Diaper, Diaper, Bottle);
            // Soft-deletes the first diaper by its id before the day is saved.
            day.DeleteDiaper(day.Diapers[0].Id, "mum");
            await repository.CreateOrUpdate(day);

            var diaper = Assert.Single(await repository.RetrieveFilteredSubEvents<DiaperEvent>("c1", Day1));
            Assert.Equal(day.Diapers[1].Id, diaper.Id);
            Assert.Equal(1, await repository.CountSubEvent<DiaperEvent>("c1"));

            // After deleting all of c1's events, neither the day query nor the all-events query
            // returns anything.
            await repository.DeleteEventsForChild("c1", "mum");
            Assert.Empty(await repository.RetrieveFilteredSubEvents<BottleEvent>("c1", Day1));
            Assert.Empty(await repository.RetrieveAllSubEvents<DiaperEvent>("c1"));
        }

        [Fact]
        public async Task LastCompletedSleep_SkipsALaterSleepInProgress()
        {
            var repository = new DailyChildEventRepository(_database.Factory);
            var completed = new DateTimeOffset(Day1.AddHours(9), TimeSpan.Zero);
            var day = new DailyChildEvent("c1", Day1, "mum");
            day.AddSleep(new SleepEvent(completed, false, 60, "", new List<string>(), "mum"));
            // This later sleep, built with true and 0, is the one the test name calls in progress.
            // The expected result is therefore the earlier sleep's time.
            day.AddSleep(new SleepEvent(completed.AddHours(3), true, 0, "", new List<string>(), "mum"));
            await repository.CreateOrUpdate(day);

            Assert.Equal(completed, await repository.RetrieveLastCompletedSubEventDate<SleepEvent>("c1"));
        }

        [Fact]
        public async Task Children_AreKeptAndDeleted()
        {
            var repository = new ChildRepository(_database.Factory);
            var child = new Child("a1", "c1", "Ada", Gender.Female, Day1, false);
            await repository.CreateOrUpdate(child);
            Assert.Equal("Ada", (await repository.RetrieveChild("c1")).Name);

            child.Delete("mum");
            await repository.CreateOrUpdate(child);

            // A deleted child still comes back as an object, but its ChildId is null.
            Assert.Null((await repository.RetrieveChild("c1")).ChildId);
            Assert.Empty(await repository.RetrieveActiveChildrenForAccount("a1"));
            // The deleted child is dropped from the active list but stays in the full list for the
            // account.
            Assert.Single(await repository.RetrieveAllChildrenForAccount("a1"));
        }

        [Fact]
        public async Task ChildReminders_AreKeptAndDeleted()
        {
            var repository = new ChildReminderRepository(_database.Factory);
            await repository.CreateOrUpdate(new ChildReminder("c1"));
            await repository.CreateOrUpdate(new ChildReminder("c2"));

            var reminder = await repository.RetrieveForChild("c1");
            Assert.Equal("c1", reminder.ChildId);
            // A newly made reminder already holds a diaper reminder with a non-empty type name.
            Assert.NotEmpty(reminder.RetrieveLocalReminder<DiaperEvent>().SubEventTypeAssemblyQualifiedName);

            await repository.DeleteForChild("c1");
            // After deletion, the lookup returns a reminder whose ChildId is empty rather than
            // null.
            Assert.Equal("", (await repository.RetrieveForChild("c1")).ChildId);
            // Asking for both ids returns only c2's reminder.
            Assert.Equal("c2", Assert.Single(await repository.RetrieveForChildren(new[] { "c1", "c2" })).ChildId);
        }
    }
}
