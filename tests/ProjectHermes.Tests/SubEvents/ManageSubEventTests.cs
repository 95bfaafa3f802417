/*
 * Tests that each sub-event Manage view model, resolved from a DryIoc container wired to the app's
 * repositories, stores what its properties and commands describe. The constructor seeds
 * preferences, registrations, a profile and child "c1". Open resolves a view model, initializes it
 * and waits until it has loaded that child. Logs and the longer tests then fill fields, run a
 * save, edit, delete or timer command, and poll the repositories through Until until the expected
 * result appears, since the commands run without being awaited. Store writes a day with one event
 * beforehand, so edit and delete tests have something to open.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using DryIoc;
using ProjectHermes.Common.Representations;
using ProjectHermes.Common.Representations.Child;
using ProjectHermes.Common.Representations.DailyChildEvent;
using ProjectHermes.Common.Representations.DailyChildEvent.SubEvents;
using ProjectHermes.Common.Representations.Enums;
using ProjectHermes.Common.Representations.Profile;
using ProjectHermes.Database;
using ProjectHermes.Features.SubEvents.Bath;
using ProjectHermes.Features.SubEvents.Bottle;
using ProjectHermes.Features.SubEvents.BreastFeed;
using ProjectHermes.Features.SubEvents.Common;
using ProjectHermes.Features.SubEvents.Diaper;
using ProjectHermes.Features.SubEvents.Feeding;
using ProjectHermes.Features.SubEvents.HeadCircumference;
using ProjectHermes.Features.SubEvents.Height;
using ProjectHermes.Features.SubEvents.Medicine;
using ProjectHermes.Features.SubEvents.Pump;
using ProjectHermes.Features.SubEvents.Sleep;
using ProjectHermes.Features.SubEvents.Temperature;
using ProjectHermes.Features.SubEvents.Weight;
using ProjectHermes.Infrastructure.ExtensionMethods;
using ProjectHermes.Infrastructure.IoC.Fakes;
using ProjectHermes.Infrastructure.Notifications;
using ProjectHermes.Rest.Services;
using ProjectHermes.Services.Platform;
using ProjectHermes.Services.Reviews;
using ProjectHermes.Services.Sync;
using ProjectHermes.Tests.App;
using VelriVik.Database.LiteDB;
using VelriVik.Mobile.Common.Shared.Infrastructure.MVVM;
using Xamarin.Forms;
using Xunit;

namespace ProjectHermes.Tests.SubEvents
{
    /// <summary>
    /// The Manage screens' view models on the app's own repositories over a temporary Hermes.db.
    /// </summary>
    [Collection(DeviceFolderCollection.Name)]
    public class ManageSubEventTests : IDisposable
    {
        /// <summary>
        /// Fixed birth date of the seeded child.
        /// </summary>
        private static readonly DateTime Birth = new DateTime(2024, 1, 1);

        /// <summary>
        /// Gives both the preferences object and the LiteDB factory the repositories use; it is
        /// disposed after the container.
        /// </summary>
        private readonly AppDatabase _database = new AppDatabase();
        private readonly Container _container = new Container();
        /// <summary>
        /// Tests read its OpenDialogs and answer them, so a confirmation can be driven without a
        /// UI.
        /// </summary>
        private readonly UserDialogsImpl _dialogs = new UserDialogsImpl();

        public ManageSubEventTests()
        {
            // Units start at metric and Celsius so the plain tests compare raw numbers; individual
            // tests change a unit before opening their view model.
            var preferences = _database.Preferences;
            preferences.ActiveAccountId = "a1";
            preferences.SelectedChildId = "c1";
            preferences.UnitOfMeasureVolume = UnitOfMeasureVolume.Milliliter;
            preferences.UnitOfMeasureLength = UnitOfMeasureLength.Centimeter;
            preferences.UnitOfMeasureWeight = UnitOfMeasureWeight.Kilogram;
            preferences.UnitOfMeasureTemperature = UnitOfMeasureTemperature.Celsius;

            // One factory instance, so every repository and the tests' own reads see the same
            // database.
            _container.RegisterInstance<ILiteDbFactory>(_database.Factory);
            _container.RegisterInstance<IPreferencesService>(preferences);
            _container.RegisterInstance<IUserDialogs>(_dialogs);
            _container.RegisterInstance<IMessagingCenter>(MessagingCenter.Instance);
            // Syncing is replaced by a no-op, so saves stay local.
            _container.RegisterInstance<IClientSyncService>(new NoServer());
            // Singleton reuse gives one shared instance per container, so `Days` and the view
            // models use the same repositories.
            _container.Register<INavigationService, FakeNavigationService>(Reuse.Singleton);
            _container.Register<IBlobSignatureApiService, FakeBlobSignatureApiService>(Reuse.Singleton);
            _container.Register<IProfileRepository, ProfileRepository>(Reuse.Singleton);
            _container.Register<IChildRepository, ChildRepository>(Reuse.Singleton);
            _container.Register<IChildReminderRepository, ChildReminderRepository>(Reuse.Singleton);
            _container.Register<IDailyChildEventRepository, DailyChildEventRepository>(Reuse.Singleton);
            _container.Register<IDailyGeneralEventRepository, DailyGeneralEventRepository>(Reuse.Singleton);
            _container.Register<ILocalNotificationScheduler, LocalNotificationScheduler>(Reuse.Singleton);
            _container.Register<IReviewService, ReviewService>(Reuse.Singleton);
            // Registers each type in the features assembly whose name starts with "Manage" and
            // ends with "ViewModel" and whose namespace is under ProjectHermes.Features.SubEvents.
            // Types without a namespace fail the `== true` check. With no reuse given, DryIoc
            // resolves a new instance each time, so two Opens of one type get two view models.
            foreach (var viewModel in typeof(ManageBathViewModel).Assembly.GetTypes().Where(x => x.Name.StartsWith("Manage") && x.Namespace?.StartsWith("ProjectHermes.Features.SubEvents") == true && x.Name.EndsWith("ViewModel")))
            {
                _container.Register(viewModel, viewModel);
            }

            var now = DateTimeOffset.UtcNow;
            // The constructor cannot await, so both writes block with Wait. Account "a1" and child
            // "c1" match ActiveAccountId and SelectedChildId set above, which Open waits on.
            _container.Resolve<IProfileRepository>().CreateOrUpdate(new Profile("p1", "Google", "mum@example.org", "", "a1", "Mum", "Doe", "Mum Doe", AccountType.Free, true, false, now, now, now)).Wait();
            _container.Resolve<IChildRepository>().CreateOrUpdate(new Child("a1", "c1", "Ada", Gender.Female, Birth, false)).Wait();
        }

        public void Dispose()
        {
            // The container goes first, then the database its repositories read from.
            _container.Dispose();
            _database.Dispose();
        }

        /// <summary>
        /// Resolved on each use; the singleton registration makes it the same repository every
        /// time.
        /// </summary>
        private IDailyChildEventRepository Days => _container.Resolve<IDailyChildEventRepository>();

        [Fact]
        public async Task Bath() =>
            Assert.True((await Logs<ManageBathViewModel, BathEvent>(vm => vm.WashedHairCommand.Execute(null))).WashedHair);

        [Fact]
        public async Task Bottle_InFluidOunces_IsStoredInMillilitersWithItsPhoto()
        {
            // Set before Open, so the view model reads 4 as fluid ounces; the stored amount must
            // equal 4 fl oz in millilitres to 2 decimals.
            _database.Preferences.UnitOfMeasureVolume = UnitOfMeasureVolume.FluidOunce;
            var bottle = await Logs<ManageBottleViewModel, BottleEvent>(vm =>
            {
                vm.AmountDrunk = 4;
                vm.SelectBreastMilkCommand.Execute(null);
                vm.ImageAddedCommand.Execute("https://cdn.example/photo.jpeg");
            });

            Assert.Equal(4.0.ToMilliliter(), bottle.AmountDrunk, 2);
            // One breast-milk selection on a new bottle is expected to give Both.
            Assert.Equal(MilkType.Both, bottle.MilkType);
            Assert.Equal(new[] { "https://cdn.example/photo.jpeg" }, bottle.Images);
        }

        [Fact]
        public async Task BreastFeed() =>
            Assert.Equal(300, (await Logs<ManageBreastFeedViewModel, BreastFeedEvent>(vm => vm.LeftBreastDuration = "00:05:00")).LeftBreastDuration);

        [Fact]
        public async Task Diaper() =>
            Assert.Equal(DiaperState.Wet | DiaperState.Dirty, (await Logs<ManageDiaperViewModel, DiaperEvent>(vm => vm.SelectPooCommand.Execute(null))).DiaperState);

        [Fact]
        public async Task Feeding() =>
            Assert.Equal("Carrot", (await Logs<ManageFeedingViewModel, FeedingEvent>(vm => vm.Food.Value = "Carrot")).Food);

        [Fact]
        public async Task HeadCircumference() =>
            Assert.Equal(36.5, (await Logs<ManageHeadCircumferenceViewModel, HeadCircumferenceEvent>(vm => vm.HeadCircumference = 36.5)).HeadCircumference);

        [Fact]
        public async Task Height() =>
            Assert.Equal(55, (await Logs<ManageHeightViewModel, HeightEvent>(vm => vm.Height = 55)).Height);

        [Fact]
        public async Task Medicine() =>
            Assert.Equal("Calpol", (await Logs<ManageMedicineViewModel, MedicineEvent>(vm => vm.Medicine.Value = "Calpol")).Medicine);

        [Fact]
        public async Task Sleep_WithAnEndTime_KeepsItsDuration()
        {
            var sleep = await Logs<ManageSleepViewModel, SleepEvent>(vm =>
            {
                // 01:00 to 02:30 is 90 minutes, so Duration must be 5400 seconds.
                vm.LoggedTime = new TimeSpan(1, 0, 0);
                vm.EndTime = new TimeSpan(2, 30, 0);
            });

            Assert.Equal((int)TimeSpan.FromMinutes(90).TotalSeconds, sleep.Duration);
        }

        [Fact]
        public async Task Temperature() =>
            Assert.Equal(38.2, (await Logs<ManageTemperatureViewModel, TemperatureEvent>(vm => vm.Temperature = 38.2)).Temperature);

        [Fact]
        public async Task ANewTemperatureInFahrenheit_StartsFromTheLastReadingConverted()
        {
            // Seeds 38 °C at 09:00 today, before the switch to Fahrenheit.
            await Store((day, at) => day.AddTemperature(new TemperatureEvent(38, at, "", new List<string>(), "Mum Doe")), day => day.Temperatures[0]);
            _database.Preferences.UnitOfMeasureTemperature = UnitOfMeasureTemperature.Fahrenheit;

            var vm = await Open<ManageTemperatureViewModel>();
            // 38 × 9/5 + 32 = 100.4, so the new reading starts from the last one converted; the
            // test waits for that exact value.
            await Until(() => Task.FromResult(vm.Temperature == 100.4 ? vm : null));
            vm.SaveEventCommand.Execute(null);

            // Until needs a reference result, so "saved" just means the count reached 2. Both
            // readings must then be 38 within 2 decimals, so the 100.4 °F entry was stored back in
            // Celsius.
            await Until(async () => (await Days.RetrieveAllSubEvents<TemperatureEvent>("c1")).Count == 2 ? "saved" : null);
            Assert.All(await Days.RetrieveAllSubEvents<TemperatureEvent>("c1"), reading => Assert.Equal(38, reading.Temperature, 2));
        }

        [Fact]
        public async Task Weight() =>
            Assert.Equal(4.25, (await Logs<ManageWeightViewModel, WeightEvent>(vm => vm.Weight = 4.25)).Weight);

        [Fact]
        public async Task Pump_IsLoggedForTheAccount_WithThePhotoLeftByTheViewer()
        {
            var vm = await Open<ManagePumpViewModel>();
            vm.LeftBreastAmount = 60;
            vm.Notes = "note";
            vm.ImageAddedCommand.Execute("https://cdn.example/1.jpeg");
            vm.ImageAddedCommand.Execute("https://cdn.example/2.jpeg");
            // Returning from the image viewer with only the second URL replaces the list, so only
            // that image is saved.
            await vm.OnNavigatedBackTo(new List<string> { "https://cdn.example/2.jpeg" });
            vm.SaveEventCommand.Execute(null);

            // Pumps live on the account's general event for the logged date, not on the child's
            // day.
            var pump = await Until(async () => (await _container.Resolve<IDailyGeneralEventRepository>().RetrieveGeneralEvent("a1", vm.LoggedDate)).Pumps.SingleOrDefault());
            Assert.Equal((60.0, "note"), (pump.LeftBreastAmount, pump.Notes));
            Assert.Equal(new[] { "https://cdn.example/2.jpeg" }, pump.Images);
        }

        [Fact]
        public async Task AnOpenedBottle_SavesAsAnEditWithoutAddingOne()
        {
            // Kept so its Id can be compared after the edit.
            var stored = await Store((day, at) => day.AddBottle(new BottleEvent(120, MilkType.Formula, "first", new List<string>(), at, "Mum Doe")), day => day.Bottles[0]);

            // Passing a stored event opens the screen in edit mode.
            var vm = await Open<ManageBottleViewModel>(stored);
            Assert.True(vm.IsEditing);
            Assert.Equal((120.0, "first"), (vm.AmountDrunk, vm.Notes));

            vm.AmountDrunk = 150;
            vm.SaveEventCommand.Execute(null);

            // Waits for the 150 value, then Assert.Single checks that the save replaced the bottle
            // rather than adding a second one.
            await Until(async () => (await Days.RetrieveAllSubEvents<BottleEvent>("c1")).SingleOrDefault(x => x.AmountDrunk == 150));
            var bottle = Assert.Single(await Days.RetrieveAllSubEvents<BottleEvent>("c1"));
            Assert.Equal((stored.Id, "first"), (bottle.Id, bottle.Notes));
        }

        [Fact]
        public async Task AnOpenedDiaper_IsDeletedOnceConfirmed()
        {
            var stored = await Store((day, at) => day.AddDiaper(new DiaperEvent(DiaperState.Wet, at, "", new List<string>(), "Mum Doe")), day => day.Diapers[0]);

            var vm = await Open<ManageDiaperViewModel>(stored);
            vm.DeleteEventCommand.Execute(null);
            // Deleting first raises a confirmation; the test waits for that single dialog and
            // answers "ok", which must report true.
            Assert.True((await Until(() => Task.FromResult(_dialogs.OpenDialogs.SingleOrDefault()))).Answer("ok"));

            // The diaper is gone only after the confirmation.
            await Until(async () => (await Days.RetrieveAllSubEvents<DiaperEvent>("c1")).Count == 0 ? "deleted" : null);
        }

        [Fact]
        public async Task AnEmptyFood_IsRefusedWithItsMessage()
        {
            var vm = await Open<ManageFeedingViewModel>();
            vm.SaveEventCommand.Execute(null);

            Assert.False(vm.Food.IsValid);
            Assert.NotEmpty(vm.Food.Errors);
            // Nothing can be polled for an absence, so a fixed 300 ms gives any stray save time to
            // land before checking that no feeding was stored.
            await Task.Delay(300);
            Assert.Empty(await Days.RetrieveAllSubEvents<FeedingEvent>("c1"));
        }

        [Fact]
        public async Task ALiveTimedSleep_StopsWithTheTimeSinceItStarted()
        {
            // A start 30 minutes back makes the expected duration known.
            var start = DateTime.Now.AddMinutes(-30);
            var vm = await Open<ManageSleepViewModel>();
            (vm.LoggedDate, vm.LoggedTime) = (start.Date, start.TimeOfDay);
            // On a new sleep this starts a live timer and stores the sleep as in progress.
            vm.ChangeSleepStatusCommand.Execute(null);
            var running = await Until(async () => (await Days.RetrieveAllSubEvents<SleepEvent>("c1")).SingleOrDefault());
            Assert.True(running.IsInProgress);

            var reopened = await Open<ManageSleepViewModel>(running);
            // The same command on the reopened running sleep stops it.
            reopened.ChangeSleepStatusCommand.Execute(null);

            var stopped = await Until(async () => (await Days.RetrieveAllSubEvents<SleepEvent>("c1")).SingleOrDefault(x => !x.IsInProgress));
            // 1740 to 1860 seconds allows for time passing while the test runs.
            Assert.InRange(stopped.Duration, 29 * 60, 31 * 60);
        }

        /// <summary>
        /// Fills the view model, adds "note", saves and waits for the child's single event of that
        /// type. SingleOrDefault throws if a second one was stored, and the exception passes
        /// through Until.
        /// </summary>
        private async Task<TEvent> Logs<TViewModel, TEvent>(Action<TViewModel> fill)
            where TViewModel : BaseChildEventViewModel<TEvent> where TEvent : BaseRepresentation
        {
            var vm = await Open<TViewModel>();
            fill(vm);
            vm.Notes = "note";
            vm.SaveEventCommand.Execute(null);

            var stored = await Until(async () => (await Days.RetrieveAllSubEvents<TEvent>("c1")).SingleOrDefault());
            // TEvent is only known as BaseRepresentation, so Notes is read by reflection.
            Assert.Equal("note", typeof(TEvent).GetProperty("Notes").GetValue(stored));
            return stored;
        }

        private async Task<TViewModel> Open<TViewModel>(object data = null) where TViewModel : BasePageViewModel
        {
            var vm = _container.Resolve<TViewModel>();
            // A null argument becomes a new object, so Initialize always gets a value; a stored
            // event puts the view model into edit mode instead.
            vm.Initialize(data ?? new object());
            // SelectedChild is read by reflection, since the constraint gives no typed access to
            // it; the screen is ready once it holds "c1".
            await Until(() => Task.FromResult(((Child)typeof(TViewModel).GetProperty("SelectedChild").GetValue(vm))?.ChildId == "c1" ? vm : null));
            return vm;
        }

        private async Task<T> Store<T>(Action<DailyChildEvent, DateTimeOffset> add, Func<DailyChildEvent, T> stored)
        {
            // Today's day for "c1", with its event at 09:00 local time.
            var day = new DailyChildEvent("c1", DateTime.Today, "Mum Doe");
            add(day, new DateTimeOffset(DateTime.Today.AddHours(9)));
            await Days.CreateOrUpdate(day);
            // Returns the event from the saved day, so its Id matches what the repository holds.
            return stored(day);
        }

        /// <summary>
        /// Calls read up to 100 times, 50 ms apart, so about 5 seconds plus read time. It returns
        /// the first non-null result; the class constraint lets null mean "not yet". An exception
        /// from read ends the wait at once, and running out of tries throws TimeoutException.
        /// </summary>
        private static async Task<T> Until<T>(Func<Task<T>> read) where T : class
        {
            for (var i = 0; i < 100; i++)
            {
                if (await read() is { } value)
                {
                    return value;
                }

                await Task.Delay(50);
            }

            throw new TimeoutException();
        }

        /// <summary>
        /// No server here: saving never reaches a sync.
        /// </summary>
        private sealed class NoServer : IClientSyncService
        {
            /// <summary>
            /// Completes at once without doing anything.
            /// </summary>
            public Task SyncClient(string clientSource) => Task.CompletedTask;
        }
    }
}
