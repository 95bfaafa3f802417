/*
 * Checks each statistics view model against events written straight into a temporary AppDatabase.
 * Each test first seeds days, either through Store for child events (one DailyChildEvent record
 * per date) or through DailyGeneralEventRepository for pump events, which belong to the account.
 * It then builds the view model with Open and waits for it to publish EventData before asserting
 * on the per-day chart series and the summary strings. The constructor's preferences fix the child
 * id, account id and units that the seeded data and the view models must agree on. Decimal strings
 * are compared after swapping commas for dots, so the current culture's separator doesn't matter.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using ProjectHermes.Common.Representations;
using ProjectHermes.Common.Representations.Child;
using ProjectHermes.Common.Representations.DailyChildEvent;
using ProjectHermes.Common.Representations.DailyChildEvent.SubEvents;
using ProjectHermes.Common.Representations.DailyGeneralEvent;
using ProjectHermes.Common.Representations.DailyGeneralEvent.SubEvents;
using ProjectHermes.Common.Representations.Enums;
using ProjectHermes.Database;
using ProjectHermes.Features.Stats.SubEvents.Bath;
using ProjectHermes.Features.Stats.SubEvents.Bottle;
using ProjectHermes.Features.Stats.SubEvents.BreastFeed;
using ProjectHermes.Features.Stats.SubEvents.Common;
using ProjectHermes.Features.Stats.SubEvents.Common.Factories;
using ProjectHermes.Features.Stats.SubEvents.Diaper;
using ProjectHermes.Features.Stats.SubEvents.Feeding;
using ProjectHermes.Features.Stats.SubEvents.Pump;
using ProjectHermes.Features.Stats.SubEvents.Sleep;
using ProjectHermes.Features.Stats.SubEvents.Temperature;
using ProjectHermes.Infrastructure.IoC.Fakes;
using ProjectHermes.Resources;
using ProjectHermes.Services.Platform;
using Xamarin.Forms;
using ProjectHermes.Tests.App;
using Xunit;

namespace ProjectHermes.Tests.Stats
{
    /// <summary>
    /// Each statistics screen's figures, computed from events stored in a temporary database over
    /// the default period (the last seven days and today).
    /// </summary>
    [Collection(DeviceFolderCollection.Name)]
    public class StatsViewModelTests : IDisposable
    {
        /// <summary>
        /// Noon is used so that offsets of several hours either way, such as -4 hours (08:00) or +3
        /// hours (15:00), still fall on today's date, which is what Store and the per-day chart
        /// points key on.
        /// </summary>
        private static readonly DateTimeOffset Today = new DateTimeOffset(DateTime.Today.AddHours(12));

        /// <summary>
        /// xUnit builds a new instance of the class for every test, so each test gets its own
        /// database, and Dispose releases it afterwards.
        /// </summary>
        private readonly AppDatabase _database = new AppDatabase();

        public StatsViewModelTests()
        {
            // "child" must match the child id that Store gives to each DailyChildEvent, and
            // "account" must match the account id of the pump days and of the child created in the
            // child-switching test.
            _database.Preferences.SelectedChildId = "child";
            _database.Preferences.ActiveAccountId = "account";
            // Milliliters and Celsius make the stored numbers come back unconverted, so the
            // expected values equal the seeded ones except in the test that switches to fluid
            // ounces.
            _database.Preferences.UnitOfMeasureVolume = UnitOfMeasureVolume.Milliliter;
            _database.Preferences.UnitOfMeasureTemperature = UnitOfMeasureTemperature.Celsius;
        }

        public void Dispose() => _database.Dispose();

        [Fact]
        public async Task Bath_SplitsBathsByHairWash()
        {
            // Today holds one bath with a hair wash and one without, and yesterday holds one
            // without.
            await Store(Today, day => day.AddBath(new BathEvent(true, Today, "", new List<string>(), "Ann")));
            await Store(Today, day => day.AddBath(new BathEvent(false, Today.AddHours(1), "", new List<string>(), "Ann")));
            await Store(Today.AddDays(-1), day => day.AddBath(new BathEvent(false, Today.AddDays(-1), "", new List<string>(), "Ann")));

            var stats = await Open<BathStatsViewModel, BathEvent>();

            // Eight points, one for each of the seven previous days plus today.
            Assert.Equal(8, stats.Baths.Count);
            // Yesterday's and today's points are both 1, although today holds two baths, so Baths
            // counts only the bath without a hair wash and the hair-wash bath appears in
            // BathsWithHairWashes instead.
            Assert.Equal(new[] { 1d, 1d }, stats.Baths.TakeLast(2).Select(x => x.Amount));
            Assert.Equal(1, stats.BathsWithHairWashes.Last().Amount);
            Assert.Equal("3", stats.TotalNumberOfBaths);
            Assert.Equal("1", stats.TotalNumberOfHairWashes);
        }

        [Fact]
        public async Task Bottle_CountsByMilkTypeAndAddsUpVolumesPerDay()
        {
            // Today has two formula bottles, 100 at 09:00 and 150 at 12:00, and yesterday has one
            // 120 breast-milk bottle at 12:00.
            await Store(Today, day => day.AddBottle(new BottleEvent(100, MilkType.Formula, "", new List<string>(), Today.AddHours(-3), "Ann")));
            await Store(Today, day => day.AddBottle(new BottleEvent(150, MilkType.Formula, "", new List<string>(), Today, "Ann")));
            await Store(Today.AddDays(-1), day => day.AddBottle(new BottleEvent(120, MilkType.BreastMilk, "", new List<string>(), Today.AddDays(-1), "Ann")));

            var stats = await Open<BottleStatsViewModel, BottleEvent>();

            Assert.Equal(2, stats.FormulaBottlesDrunk.Last().Amount);
            Assert.Equal(1, stats.BreastMilkBottlesDrunk.Single(x => x.Date == Today.Date.AddDays(-1)).Amount);
            // Per-day sums: yesterday 120 and today 100 + 150 = 250.
            Assert.Equal(new[] { 120d, 250d }, stats.VolumesDrunk.TakeLast(2).Select(x => x.Amount));
            Assert.Equal("3", stats.TotalNumberBottles);
            // The expected average spreads the 370 total over 7 rather than over the 8 charted
            // days: 370 / 7 ≈ 52.857, rounded to 52.9.
            Assert.Equal(Math.Round(370 / 7d, 1).ToString(), stats.AverageAmountDrunk);
            // The gaps are yesterday 12:00 to today 09:00, which is 21 hours, and 09:00 to 12:00,
            // which is 3 hours, so the average is (21 + 3) / 2 = 12 hours.
            Assert.Equal("12", stats.AverageDurationBetweenBottles.Replace(',', '.'));
        }

        [Fact]
        public async Task BreastFeed_AddsUpMinutesPerBreastAndLeavesOutTheFeedInProgress()
        {
            // The 12:00 feed ran 600 seconds on the left and 300 on the right, so it ended at
            // 12:15, and its end time is left at MinValue.
            await Store(Today, day => day.AddBreastFeed(new BreastFeedEvent(Today, DateTimeOffset.MinValue, Breast.None, 600, 300, "", new List<string>(), "Ann")));
            // The 14:00 feed is the one the assertions leave out of the counts and durations,
            // while its start still closes the gap measured below.
            await Store(Today, day => day.AddBreastFeed(new BreastFeedEvent(Today.AddHours(2), Today.AddHours(2), Breast.Left, 60, 0, "", new List<string>(), "Ann")));

            var stats = await Open<BreastFeedStatsViewModel, BreastFeedEvent>();

            Assert.Equal(1, stats.TotalBreastFeedEvents.Last().Amount);
            // Seconds become minutes on the chart: 600 s is 10 and 300 s is 5.
            Assert.Equal(10, stats.LeftBreastDurations.Last().Amount);
            Assert.Equal(5, stats.RightBreastDurations.Last().Amount);
            Assert.Equal("1", stats.TotalNumberOfBreastFeeds);
            // From the end of the 12:00 feed (12:15) to the start of the 14:00 one.
            Assert.Equal("1.8", stats.AverageTimeBetweenBreastFeeds.Replace(',', '.'));
        }

        [Fact]
        public async Task Diaper_CountsEachStateAndSharesThemInTheDoughnut()
        {
            // Three diapers today: wet, wet and dirty together (a flag combination), and wet
            // again.
            await Store(Today, day => day.AddDiaper(new DiaperEvent(DiaperState.Wet, Today, "", new List<string>(), "Ann")));
            await Store(Today, day => day.AddDiaper(new DiaperEvent(DiaperState.Wet | DiaperState.Dirty, Today.AddHours(1), "", new List<string>(), "Ann")));
            await Store(Today, day => day.AddDiaper(new DiaperEvent(DiaperState.Wet, Today.AddHours(2), "", new List<string>(), "Ann")));

            var stats = await Open<DiaperStatsViewModel, DiaperEvent>();

            // A wet-and-dirty diaper is counted only in its own series, so WetDiapers is 2 and not
            // 3.
            Assert.Equal(2, stats.WetDiapers.Last().Amount);
            Assert.Equal(1, stats.WetAndDirtyDiapers.Last().Amount);
            Assert.Equal(0, stats.DirtyDiapers.Last().Amount);
            // Only the non-empty states reach the doughnut, wet first and then wet-and-dirty.
            Assert.Equal(new[] { 2, 1 }, stats.PieChartEvents.Select(x => x.YData));
            // The selected slice is the wet one: 2 out of 3 diapers, about 66.67%.
            Assert.Equal("66.67%", stats.SelectedDonutIndexPercentage.Replace(',', '.'));
            Assert.Equal(MobileResources.Diapers, stats.TotalDiaperSubText);
        }

        [Fact]
        public async Task Feeding_GroupsFoodsWhateverTheirCase()
        {
            // "Banana" and "banana" differ only in case and land in one slice, whose label is the
            // spelling stored first.
            await Store(Today, day => day.AddFeeding(new FeedingEvent(Today, "Banana", "", new List<string>(), "Ann")));
            await Store(Today, day => day.AddFeeding(new FeedingEvent(Today.AddHours(1), "banana", "", new List<string>(), "Ann")));
            await Store(Today.AddDays(-2), day => day.AddFeeding(new FeedingEvent(Today.AddDays(-2), "Rice", "", new List<string>(), "Ann")));

            var stats = await Open<FeedingStatsViewModel, FeedingEvent>();

            // Today's point counts both banana feeds, while rice sits two days earlier.
            Assert.Equal(2, stats.TotalFeeds.Last().Amount);
            Assert.Equal(new[] { ("Banana", 2), ("Rice", 1) }, stats.PieChartEvents.Select(x => (x.XData, x.YData)));
            Assert.Equal("3", stats.TotalNumberOfFeeds);
        }

        [Fact]
        public async Task Pump_ChartsEachBreastsVolumeForTheAccount()
        {
            // Pump events are stored in a DailyGeneralEvent under the account id rather than in
            // the child's daily record.
            var day = new DailyGeneralEvent("account", Today.Date, Today, "Ann");
            day.AddPump(new PumpEvent(Today, 80, 0, "", new List<string>(), "Ann"));
            day.AddPump(new PumpEvent(Today.AddHours(1), 40, 60, "", new List<string>(), "Ann"));
            await new DailyGeneralEventRepository(_database.Factory).CreateOrUpdate(day);

            var stats = await Open<PumpStatsViewModel, PumpEvent>();

            Assert.Equal(2, stats.TotalPumpEvents.Last().Amount);
            // Left 80 + 40 = 120 and right 0 + 60 = 60, both today.
            Assert.Equal(120, stats.LeftBreastAmounts.Last().Amount);
            Assert.Equal(60, stats.RightBreastAmounts.Last().Amount);
            Assert.Equal("2", stats.TotalNumberOfPumps);
        }

        [Fact]
        public async Task Pump_InFluidOunces_AveragesTheChartedVolumes()
        {
            // Switching to fluid ounces converts at display time: 120 ml / 29.5735 ≈ 4.06 US fluid
            // ounces.
            _database.Preferences.UnitOfMeasureVolume = UnitOfMeasureVolume.FluidOunce;
            var day = new DailyGeneralEvent("account", Today.Date, Today, "Ann");
            day.AddPump(new PumpEvent(Today, 120, 0, "", new List<string>(), "Ann"));
            await new DailyGeneralEventRepository(_database.Factory).CreateOrUpdate(day);

            var stats = await Open<PumpStatsViewModel, PumpEvent>();

            Assert.Equal(4.06, stats.LeftBreastAmounts.Last().Amount, 2);
            // The average divides by every charted day, including the empty ones, and is formatted
            // with the current culture, so the expected string is built the same way.
            Assert.Equal(Math.Round(4.06 / stats.LeftBreastAmounts.Count, 1).ToString(CultureInfo.CurrentCulture), stats.AverageLeftBreastAmount);
        }

        [Fact]
        public async Task Sleep_AddsUpHoursPerDayAndAveragesFinishedSleeps()
        {
            // 08:00 for 1 hour (ending 09:00), 12:00 for 1.5 hours (ending 13:30), 15:00 still
            // running with no duration, and yesterday 12:00 for 2 hours (ending 14:00).
            await Store(Today, day => day.AddSleep(new SleepEvent(Today.AddHours(-4), false, 3600, "", new List<string>(), "Ann")));
            await Store(Today, day => day.AddSleep(new SleepEvent(Today, false, 5400, "", new List<string>(), "Ann")));
            await Store(Today, day => day.AddSleep(new SleepEvent(Today.AddHours(3), true, 0, "", new List<string>(), "Ann")));
            await Store(Today.AddDays(-1), day => day.AddSleep(new SleepEvent(Today.AddDays(-1), false, 7200, "", new List<string>(), "Ann")));

            var stats = await Open<SleepStatsViewModel, SleepEvent>();

            // Yesterday shows 2 hours and today 1 + 1.5 = 2.5; the running sleep adds nothing.
            Assert.Equal(new[] { 2d, 2.5d }, stats.SleepDurations.TakeLast(2).Select(x => x.Amount));
            Assert.Equal("3", stats.TotalNumberOfSleeps);
            // Three finished sleeps: (1 + 1.5 + 2) / 3 = 1.5 hours.
            Assert.Equal("1.5", stats.AverageSleepDuration.Replace(',', '.'));
            // Each sleep's end to the next one's start: 13:30 to 15:00, 09:00 to 12:00, yesterday's 14:00 to 08:00.
            Assert.Equal("7.5", stats.AverageTimeBetweenSleeps.Replace(',', '.'));
        }

        [Fact]
        public async Task Temperature_KeepsEachReadingAndFindsTheHighest()
        {
            // Yesterday's 38.46 is the highest reading and is shown rounded to one decimal as
            // 38.5.
            await Store(Today, day => day.AddTemperature(new TemperatureEvent(37.2, Today, "", new List<string>(), "Ann")));
            await Store(Today.AddDays(-1), day => day.AddTemperature(new TemperatureEvent(38.46, Today.AddDays(-1), "", new List<string>(), "Ann")));

            var stats = await Open<TemperatureStatsViewModel, TemperatureEvent>();

            // Days with no reading still get a point, and the first of the eight days has none.
            Assert.Equal(8, stats.TotalTemperatureEvents.Count);
            // An empty day is charted at 35 rather than 0.
            Assert.Equal(35, stats.TotalTemperatureEvents.First().Amount);
            Assert.Equal(37.2, stats.TotalTemperatureEvents.Last().Amount);
            Assert.Equal("38.5", stats.MaximumTemperature.Replace(',', '.'));
        }

        [Fact]
        public async Task PeriodChoice_WidensTheRangeAndReloads()
        {
            await Store(Today, day => day.AddBath(new BathEvent(false, Today, "", new List<string>(), "Ann")));
            // The bath from 20 days ago lies outside the default eight-day window, so at first
            // only today's bath counts.
            await Store(Today.AddDays(-20), day => day.AddBath(new BathEvent(false, Today.AddDays(-20), "", new List<string>(), "Ann")));
            var stats = await Open<BathStatsViewModel, BathEvent>();
            Assert.Equal("1", stats.TotalNumberOfBaths);

            stats.ShowDateSelectionPopupCommand.Execute(null);
            // The view model shows its period choice through UserDialogs.Instance, so the test
            // reads the open dialog from the same shared instance and answers it there.
            var dialogs = (UserDialogsImpl)UserDialogs.Instance;
            await Until(() => dialogs.OpenDialogs.Any());
            Assert.True(dialogs.OpenDialogs.Single().Answer(MobileResources.TimePeriodLastMonth));
            // Answering starts a reload, which is awaited by polling because nothing signals when
            // it finishes.
            await Until(() => stats.TotalNumberOfBaths == "2");

            Assert.Equal(stats.EndDate.AddMonths(-1), stats.StartDate);
            Assert.Equal(Today.Date, stats.EndDate);
            // The chart holds one point per day of the range, both ends included.
            Assert.Equal((stats.EndDate - stats.StartDate).Days + 1, stats.Baths.Count);
        }

        [Fact]
        public async Task AStoredChildNoLongerActive_ShowsTheFirstActiveChildWithItsOwnEvents()
        {
            await Store(Today, day => day.AddBath(new BathEvent(false, Today, "", new List<string>(), "Ann")));
            // No Child record exists for the preferred id "child", and the only child in the
            // account is "sister".
            await new ChildRepository(_database.Factory).Create(new Child("account", "sister", "Bo", Gender.Female, Today.Date.AddDays(-30), false));

            var stats = await Open<BathStatsViewModel, BathEvent>();
            // The view switches to "sister" on its own, and her bath total is 0 because the stored
            // bath belongs to "child".
            await Until(() => stats.SelectedChild?.ChildId == "sister" && stats.TotalNumberOfBaths == "0");
        }

        /// <summary>
        /// Adds one event to the child's record for the given day and saves that record.
        /// </summary>
        private async Task Store(DateTimeOffset date, Action<DailyChildEvent> add)
        {
            var days = new DailyChildEventRepository(_database.Factory);
            // The id is built as the child id plus the date as yyyyMMdd, so a second Store for the
            // same date adds to the existing record instead of starting an empty one; if nothing
            // is found, a fresh day is created.
            var day = await days.Retrieve($"child_{date.Date:yyyyMMdd}") ?? new DailyChildEvent("child", date.Date, "Ann");
            add(day);
            await days.CreateOrUpdate(day);
        }

        /// <summary>
        /// The screen's view model as navigation builds it, once it has read the stored events.
        /// </summary>
        private async Task<T> Open<T, TEvent>() where T : BaseStatsViewModel<TEvent> where TEvent : BaseRepresentation
        {
            // The arguments must match the view model's constructor in order and type, and a
            // mismatch only shows up at run time as a missing constructor, not as a build error.
            // The first argument is passed as null.
            var stats = (T)Activator.CreateInstance(typeof(T), null, UserDialogs.Instance, new FakeBlobSignatureApiService(), new DailyChildEventRepository(_database.Factory), new ChildRepository(_database.Factory),
                _database.Preferences, MessagingCenter.Instance, new ChartEventsFactory(_database.Preferences), new DailyGeneralEventRepository(_database.Factory));
            // TrySetResult is used because EventData can change more than once, and setting an
            // already completed source would otherwise throw.
            var loaded = new TaskCompletionSource<bool>();
            stats.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == nameof(stats.EventData))
                {
                    loaded.TrySetResult(true);
                }
            };
            // The view model is expected to raise EventData once it has read the stored events,
            // and it has to do so after this handler is attached.
            await Until(() => loaded.Task.IsCompleted);
            return stats;
        }

        /// <summary>
        /// Polls up to 200 times at 25 ms intervals, which is about five seconds, and fails the
        /// test if the condition is still false at the end.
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
