/*
 * Drives the Home summary, timeline and child-switching view models over day records stored in an
 * app database that each test creates and disposes. Records are written through Store, which loads
 * or creates a child's day, applies one change and saves it. The view models load asynchronously,
 * so each check first polls with Until for up to about five seconds. The constructor sets the
 * active account and selected child in the shared preferences, which the view models read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using ProjectHermes.Common.Representations.Child;
using ProjectHermes.Common.Representations.DailyChildEvent;
using ProjectHermes.Common.Representations.DailyChildEvent.SubEvents;
using ProjectHermes.Common.Representations.DailyGeneralEvent;
using ProjectHermes.Common.Representations.Enums;
using ProjectHermes.Database;
using ProjectHermes.Features.Home;
using ProjectHermes.Features.Home.Summary;
using ProjectHermes.Features.Home.Summary.Models;
using ProjectHermes.Features.Home.Timeline;
using ProjectHermes.Features.Home.Timeline.Common;
using ProjectHermes.Features.Home.Timeline.Managers;
using ProjectHermes.Infrastructure.IoC.Fakes;
using ProjectHermes.Services.Platform;
using ProjectHermes.Services.Reviews;
using Xamarin.Forms;
using ProjectHermes.Tests.App;
using Xunit;

namespace ProjectHermes.Tests.Home
{
    /// <summary>
    /// The Home tabs (J40, J41, J33) through their view models, on events stored in a temporary
    /// database.
    /// </summary>
    [Collection(DeviceFolderCollection.Name)]
    public class HomeJobsTests : IDisposable
    {
        /// <summary>
        /// Noon of the current day, so shifting it by a few hours, such as the sleep at minus three
        /// hours, keeps an event on today's date.
        /// </summary>
        private static readonly DateTimeOffset Today = new DateTimeOffset(DateTime.Today.AddHours(12));

        /// <summary>
        /// A new database per test instance; Dispose releases it after each test.
        /// </summary>
        private readonly AppDatabase _database = new AppDatabase();

        public HomeJobsTests()
        {
            _database.Preferences.ActiveAccountId = "account";
            _database.Preferences.SelectedChildId = "ann";
        }

        public void Dispose() => _database.Dispose();

        [Fact]
        public async Task Summary_CountsTodaysFinishedEventsAndListsThoseInProgress()
        {
            // Both writes go into the same record for today; the assertions expect the sleep to
            // count as finished and the breast feed to show only as in progress.
            await Store("ann", Today, day => day.AddSleep(new SleepEvent(Today.AddHours(-3), false, 3600, "", new List<string>(), "Mum")));
            await Store("ann", Today, day => day.AddBreastFeed(new BreastFeedEvent(Today, Today, Breast.Left, 0, 0, "", new List<string>(), "Mum")));

            var summary = OpenSummary();
            // With its MessagingCenter subscriptions dropped first, the explicit Initialize call
            // is the load the checks wait on.
            summary.UnregisterMessageSubscriptions();
            summary.Initialize(null);
            await Until(() => summary.InProgressEvents.Count > 0);

            Assert.Equal(1, summary.DailySummary.TotalSleepEvents);
            Assert.Equal(0, summary.DailySummary.TotalBreastFeedEvents);
            Assert.Equal(typeof(BreastFeedEvent), Assert.Single(summary.InProgressEvents).Type);
            Assert.Equal(typeof(SleepEvent), summary.EventSummaries.First().EventType);
        }

        [Fact]
        public async Task Timeline_GroupsEventsByDayFromTheFirstLoggedDay()
        {
            // A general event two days back marks the first logged day, so the timeline covers
            // three days: that day with one diaper, yesterday with none, and today with a diaper
            // and a bath.
            await new DailyGeneralEventRepository(_database.Factory).CreateOrUpdate(new DailyGeneralEvent("account", Today.Date.AddDays(-2), Today, "Mum"));
            await Store("ann", Today.AddDays(-2), day => day.AddDiaper(new DiaperEvent(DiaperState.Wet, Today.AddDays(-2), "", new List<string>(), "Mum")));
            await Store("ann", Today, day => day.AddDiaper(new DiaperEvent(DiaperState.Dirty, Today.AddHours(-1), "", new List<string>(), "Mum")));
            await Store("ann", Today, day => day.AddBath(new BathEvent(true, Today, "", new List<string>(), "Mum")));

            var timeline = new TimelineViewModel(null, UserDialogs.Instance,
                new TimelineEventManager(new DailyGeneralEventRepository(_database.Factory), new DailyChildEventRepository(_database.Factory), _database.Preferences, new TimelineEventFactory(_database.Preferences)),
                MessagingCenter.Instance, _database.Preferences, new DailyGeneralEventRepository(_database.Factory));
            // Waits until today's entries are present as well, not only the three day slots.
            await Until(() => timeline.DailySummaries.Count == 3 && timeline.DailySummaries[2].HasTimelineEvents);

            Assert.Equal(new[] { Today.Date.AddDays(-2), Today.Date.AddDays(-1), Today.Date }, timeline.DailySummaries.Select(x => x.Date));
            Assert.Equal(new[] { 1, 0, 2 }, timeline.DailySummaries.Select(x => x.TimelineEvents.Count));
            // The bath at noon comes before the diaper logged an hour earlier, so a day's entries
            // are listed newest first.
            Assert.IsType<BathEvent>(timeline.DailySummaries[2].TimelineEvents[0].Event);
            // The current day index points at today, the last of the three days.
            Assert.Equal(2, timeline.CurrentDayIndex);
        }

        [Fact]
        public async Task SwitchingTheChild_SelectsItOnHomeAndShowsItsDay()
        {
            var children = new ChildRepository(_database.Factory);
            await children.CreateOrUpdate(new Child("account", "ann", "Ann", Gender.Female, DateTime.Today.AddMonths(-3), false));
            await children.CreateOrUpdate(new Child("account", "bob", "Bob", Gender.Male, DateTime.Today.AddMonths(-1), false));
            await Store("bob", Today, day => day.AddBath(new BathEvent(false, Today, "", new List<string>(), "Dad")));

            var home = new HomeViewModel(null, UserDialogs.Instance, new FakeBlobSignatureApiService(), children, _database.Preferences,
                new Lazy<IReviewService>(() => null), MessagingCenter.Instance, new ProfileRepository(_database.Factory, _database.Preferences, MessagingCenter.Instance), null);
            var summary = OpenSummary();
            try
            {
                // The selected child starts as the one the constructor put into the preferences.
                await Until(() => home.SelectedChild.ChildId == "ann");

                // Only the preference changes here; both the home view model and the summary,
                // which is already open, must follow it.
                _database.Preferences.SelectedChildId = "bob";

                await Until(() => home.SelectedChild.ChildId == "bob" && summary.DailySummary.TotalBathEvents == 1);
            }
            finally
            {
                // Both view models listen on the process-wide MessagingCenter.Instance, so they
                // are detached in the finally block even when a wait fails.
                await home.OnNavigatedBack();
                summary.UnregisterMessageSubscriptions();
            }
        }

        private SummaryViewModel OpenSummary()
        {
            return new SummaryViewModel(null,
                new EventSummaryFactory(new DailyChildEventRepository(_database.Factory), new DailyGeneralEventRepository(_database.Factory), _database.Preferences),
                _database.Preferences, MessagingCenter.Instance);
        }

        /// <summary>
        /// Looks the record up by the childId_yyyyMMdd id or creates one for that date, so repeated
        /// calls for the same child and day add to a single record.
        /// </summary>
        private async Task Store(string childId, DateTimeOffset date, Action<DailyChildEvent> add)
        {
            var days = new DailyChildEventRepository(_database.Factory);
            var day = await days.Retrieve($"{childId}_{date.Date:yyyyMMdd}") ?? new DailyChildEvent(childId, date.Date, "Mum");
            add(day);
            await days.CreateOrUpdate(day);
        }

        /// <summary>
        /// Polls every 25 ms for at most 200 tries, about five seconds, then asserts once more so
        /// that a timeout fails the test.
        /// </summary>
        private static async Task Until(Func<bool> condition)
        {
            for (var i = 0; i < 200 && !condition(); i++)
            {
                await Task.Delay(25);
            }

            Assert.True(condition());
        }
    }
}
