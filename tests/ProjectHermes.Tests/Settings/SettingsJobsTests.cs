/*
 * Drives the settings screens' view models against a temporary database and checks what they
 * store, schedule, show and share. Each test builds its objects on the same repositories, which
 * share one database factory. Commands run without being awaited, so most tests poll with Until
 * until the view model is no longer busy or the expected state appears. Tests that touch
 * Xamarin.Forms or the device's notification, dialog and share services read that shared state
 * back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Android.App;
using ClosedXML.Excel;
using Plugin.LocalNotification;
using ProjectHermes.Common.Representations.DailyChildEvent;
using ProjectHermes.Common.Representations.DailyChildEvent.SubEvents;
using ProjectHermes.Common.Representations.Enums;
using ProjectHermes.Database;
using ProjectHermes.Database.Services;
using ProjectHermes.Features.Children;
using ProjectHermes.Features.Children.Managers;
using ProjectHermes.Features.Home.Summary.Models;
using ProjectHermes.Features.InAppPurchases;
using ProjectHermes.Features.InAppPurchases.Managers;
using ProjectHermes.Features.Settings;
using ProjectHermes.Features.Settings.ExportData;
using ProjectHermes.Features.Settings.Reminders;
using ProjectHermes.Infrastructure.IoC.Fakes;
using ProjectHermes.Infrastructure.Notifications;
using ProjectHermes.Resources;
using ProjectHermes.Rest.Services;
using ProjectHermes.Services.Export.Excel;
using ProjectHermes.Services.Sync;
using ProjectHermes.Tests.App;
using ProjectHermes.Tests.Auth;
using VelriVik.Common.ExtensionMethods;
using VelriVik.Mobile.Auth.Common.Shared.Services.Authentication;
using VelriVik.Mobile.Auth.Common.Shared.Services.Authentication.Providers;
using VelriVik.Mobile.Common.Shared.Helpers;
using VelriVik.Mobile.Common.Shared.Infrastructure.MVVM;
using VelriVik.Mobile.Common.Shared.Services.InAppPurchases;
using VelriVik.Mobile.Common.Shared.Services.IO;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;

namespace ProjectHermes.Tests.Settings
{
    /// <summary>
    /// Children, reminders, units, export and the Premium offer, through their view models on a
    /// temporary database.
    /// </summary>
    [Collection(DeviceFolderCollection.Name)]
    public class SettingsJobsTests : IDisposable
    {
        /// <summary>
        /// Created per test instance and disposed in Dispose, so each test starts on an empty
        /// database.
        /// </summary>
        private readonly AppDatabase _database = new AppDatabase();
        private readonly ChildRepository _children;
        private readonly ProfileRepository _profiles;
        private readonly DailyChildEventRepository _childEvents;
        private readonly DailyGeneralEventRepository _generalEvents;
        private readonly ChildReminderRepository _reminders;
        private readonly LocalNotificationScheduler _scheduler;
        private readonly ChildManager _childManager;

        /// <summary>
        /// Every repository is built on the same database factory, so what one writes the others
        /// read. The reminder repository reaches the provisioning service through a Lazy.
        /// </summary>
        public SettingsJobsTests()
        {
            _children = new ChildRepository(_database.Factory);
            _profiles = new ProfileRepository(_database.Factory, _database.Preferences, MessagingCenter.Instance);
            _childEvents = new DailyChildEventRepository(_database.Factory);
            _generalEvents = new DailyGeneralEventRepository(_database.Factory);
            _reminders = new ChildReminderRepository(_database.Factory);
            _scheduler = new LocalNotificationScheduler(_children, _reminders, _generalEvents, _childEvents, _database.Preferences);
            var provisioning = new DatabaseRecordProvisioningService(_profiles, _childEvents, _generalEvents, _children, new Lazy<IChildReminderRepository>(() => _reminders), _database.Preferences);
            // The child manager gets NoSync, so creating or deleting a child triggers no sync
            // work.
            _childManager = new ChildManager(_children, _profiles, provisioning, _database.Preferences, _childEvents, _reminders, new NoSync());
        }

        public void Dispose() => _database.Dispose();

        [Fact]
        public async Task AddChild_RefusesAnEmptyNameAndStoresANamedChild_EditingRefusesItToo()
        {
            // Builds a fresh view model for each mode, so the edit check doesn't reuse state left
            // by the add check.
            ManageChildViewModel NewManageChild() => new ManageChildViewModel(new FakeNavigationService(), new UserDialogsImpl(), new FakeBlobSignatureApiService(), null,
                                                                              new ThemeHelper(new List<ResourceDictionary>(), new List<ResourceDictionary>()), _childManager);
            var manageChild = NewManageChild();
            // Initializing with null opens the screen for a new child.
            manageChild.Initialize(null);

            // Saving with the name still empty must mark the name invalid and store nothing.
            manageChild.SaveChildCommand.Execute(null);
            Assert.False(manageChild.Name.IsValid);
            Assert.Empty(await _children.RetrieveActiveChildrenForAccount(_database.Preferences.ActiveAccountId));

            manageChild.Name.Value = "Ada";
            manageChild.SaveChildCommand.Execute(null);
            // The save command is not awaited, so the test polls until the view model reports it
            // is no longer busy before reading the database.
            await Until(() => !manageChild.IsBusy);

            var stored = Assert.Single(await _children.RetrieveActiveChildrenForAccount(_database.Preferences.ActiveAccountId));
            Assert.Equal("Ada", stored.Name);

            var editChild = NewManageChild();
            // A tuple of the stored child and false opens the same screen for editing that child.
            editChild.Initialize(Tuple.Create(stored, false));
            editChild.Name.Value = "";
            editChild.SaveChildCommand.Execute(null);
            Assert.False(editChild.Name.IsValid);
            // The refused edit leaves the stored name as it was.
            Assert.Equal("Ada", Assert.Single(await _children.RetrieveActiveChildrenForAccount(_database.Preferences.ActiveAccountId)).Name);
        }

        [Fact]
        public async Task DeleteChild_RemovesItsEventsAndItsReminders_AndSelectsAnotherChild()
        {
            // Creating a child also provisions its daily events and one reminder, as the asserts
            // below check; the first child created becomes the selected one.
            var child = await _childManager.CreateChild("Ada", Gender.Female, DateTime.Today.AddDays(-2), false, "");
            var sister = await _childManager.CreateChild("Bo", Gender.Female, DateTime.Today.AddDays(-1), false, "");
            Assert.Equal(child.ChildId, _database.Preferences.SelectedChildId);
            Assert.NotEmpty(await _childEvents.Retrieve(x => x.ChildId == child.ChildId));
            Assert.Single(await _reminders.Retrieve(x => x.ChildId == child.ChildId));

            await _childManager.DeleteChild(child);

            // Deleting marks the child's days as Deleted rather than removing them, while its
            // reminders are removed outright.
            Assert.All(await _childEvents.Retrieve(x => x.ChildId == child.ChildId), day => Assert.Equal(RepresentationState.Deleted, day.State));
            Assert.Empty(await _reminders.Retrieve(x => x.ChildId == child.ChildId));
            // With the selected child gone, the selection moves to the remaining child.
            Assert.Equal(sister.ChildId, _database.Preferences.SelectedChildId);
        }

        [Fact]
        public async Task Reminder_SavedSchedulesItsNotification_SwitchedOffCancelsIt()
        {
            // The scheduler asks Xamarin.Forms for the platform, so this test runs on the stand-in device.
            OnMainThread(() => Forms.Init(new Activity(), null));
            try
            {
                var child = await _childManager.CreateChild("Ada", Gender.Female, DateTime.Today, false, "");
                var notifications = (NotificationServiceImpl)NotificationCenter.Current;
                // A notification counts as this child's when its returning data contains the
                // child's id.
                bool IsScheduled() => notifications.ScheduledNotifications.Any(x => x.Request.ReturningData.Contains(child.ChildId));
                var bath = (await _reminders.RetrieveForChild(child.ChildId)).RetrieveLocalReminder<BathEvent>();
                bath.IsEnabled = true;

                var manageReminder = new ManageRemindersViewModel(new FakeNavigationService(), new UserDialogsImpl(), _reminders, _database.Preferences, _scheduler);
                manageReminder.Initialize(bath);
                // Set after Initialize, on the same reminder object the view model now holds, so
                // the save schedules it as a one-off.
                bath.IsRepeating = false;
                manageReminder.SaveReminderCommand.Execute(null);
                // Scheduling happens inside the unawaited save command, so the test polls the
                // notification center for it.
                await Until(IsScheduled);

                var listReminders = new ListRemindersViewModel(new FakeNavigationService(), _reminders, _children, new FakeBlobSignatureApiService(), MessagingCenter.Instance, _database.Preferences, _childEvents, _generalEvents, _scheduler);
                // The list view model loads its reminders asynchronously after construction.
                await Until(() => listReminders.LocalReminders.Count > 0);
                listReminders.LocalReminders.Single(x => x.SubEventType == typeof(BathEvent)).IsEnabled = false;
                var page = new ReminderPage();
                // The switched-off reminder takes effect through the page's appearing and
                // disappearing events, as the test drives them on a page the list view model is
                // attached to.
                listReminders.AttachViewEvents(page);
                page.SendAppearing();
                page.SendDisappearing();

                await Until(() => !IsScheduled());
                // Keeps the list view model reachable until the cancellation has been seen.
                GC.KeepAlive(listReminders);
            }
            finally
            {
                // Clears the platform services Forms.Init set, so later tests in the collection
                // don't inherit them.
                Device.PlatformServices = null;
            }
        }

        [Fact]
        public async Task UnitChoice_ChangesHowAStoredWeightIsShown()
        {
            // One stored weight of 3.5 kg, for the child id that the summary is asked about below.
            var day = new DailyChildEvent("child", DateTime.Today, "mum");
            day.AddWeight(new WeightEvent(3.5, DateTimeOffset.Now, "", new string[0], "mum"));
            await _childEvents.CreateOrUpdate(day);
            var authentication = new AuthenticationManager(new FakeProvider(AuthProvider.Facebook), new FakeProvider(AuthProvider.Google), new FakeProvider(AuthProvider.Apple), "server", "");
            var settings = new SettingsViewModel(new FakeNavigationService(), new UserDialogsImpl(), _database.Preferences, null, authentication, _profiles, _children, MessagingCenter.Instance);
            settings.Initialize(null);
            // The summary factory reads the unit from the same preferences the settings view model
            // writes.
            var summaries = new EventSummaryFactory(_childEvents, _generalEvents, _database.Preferences);

            // The unit is chosen by looking up its label in the list the settings screen offers.
            settings.SelectedUnitOfMeasureWeightIndex = settings.UnitOfMeasureWeights.IndexOf("kg");
            Assert.Equal("3.5kg", (await summaries.CreateChildSummary("child")).CurrentWeight);

            settings.SelectedUnitOfMeasureWeightIndex = settings.UnitOfMeasureWeights.IndexOf("lb/oz");
            // 3.5 kg is about 7.716 lb, so 7 lb and 0.716 × 16 ≈ 11.46 oz; the summary is expected
            // to show it as 7lbs 12oz.
            Assert.Equal("7lbs 12oz", (await summaries.CreateChildSummary("child")).CurrentWeight);
        }

        [Fact]
        public async Task Export_WritesASheetPerActivityKindAndSharesIt()
        {
            await _childManager.CreateChild("Ada", Gender.Female, DateTime.Today.AddDays(-1), false, "");
            var profile = await _profiles.RetrieveActiveProfile();
            // The profile is made Paid and stored before the export view model is built.
            profile.AccountType = AccountType.Paid;
            await _profiles.Update(profile);
            var dialogs = new UserDialogsImpl();
            var export = new ExportDataViewModel(new FakeNavigationService(), dialogs, _generalEvents, _childEvents, _database.Preferences, new ExcelExportService(_children, _database.Preferences), _profiles, _children, new DatabaseFolder());
            // A selected child index of 0 shows the view model has loaded the child.
            await Until(() => export.SelectedChildIndex == 0);

            export.ExportExcelDataCommand.Execute(null);
            await Until(() => dialogs.OpenDialogs.Count == 1);
            // The export asks how to deliver the file; answering with the share option sends it to
            // the device's share request.
            dialogs.OpenDialogs[0].Answer(MobileResources.ExportShare);
            await Until(() => !export.IsBusy);

            // The most recent file share is the workbook this export wrote.
            var shared = DeviceRequests.All.OfType<ShareFileRequest>().Last();
            using var workbook = new XLWorkbook(shared.File.FullPath);
            // Names are compared sorted, so the sheets may be written in any order; one sheet per
            // activity kind, twelve in all.
            Assert.Equal(new[] { MobileResources.Baths, MobileResources.Bottles, MobileResources.BreastFeeds, MobileResources.Diapers, MobileResources.Feeds, MobileResources.HeadCircumference, MobileResources.Height, MobileResources.Medicines, MobileResources.Pumps, MobileResources.Sleeps, MobileResources.Temperature, MobileResources.Weights }.OrderBy(x => x),
                         workbook.Worksheets.Select(x => x.Name).OrderBy(x => x));
        }

        [Fact]
        public async Task Purchase_TheStoreTakesNoPayment_TheAccountStaysWithoutPremium()
        {
            var dialogs = new UserDialogsImpl();
            // The purchase API service is given as a Lazy returning null.
            var manager = new InAppPurchaseManager(new Lazy<IInAppPurchaseService>(() => new InAppPurchaseService(dialogs, null, true)), _profiles, _database.Preferences, new FakeNavigationService(),
                                                   new Lazy<IInAppPurchaseApiService>(() => null), MessagingCenter.Instance, null);
            var purchase = new PurchaseViewModel(new FakeNavigationService(), manager, dialogs);
            await purchase.OnNavigatedTo();

            // The product is passed by its description text.
            purchase.PurchaseCommand.Execute(InAppProduct.MonthlyPremium.GetDescription());
            await Until(() => !purchase.IsBusy);

            Assert.False((await _profiles.RetrieveActiveProfile()).HasPremiumAccess);
            // The failed purchase leaves the profile without premium and reports through a dialog.
            Assert.NotEmpty(dialogs.OpenDialogs);
        }

        /// <summary>
        /// Polls up to 500 times, each a 10 ms delay plus a wait for the main thread to go idle.
        /// The final assert fails the test if the condition still doesn't hold.
        /// </summary>
        private static async Task Until(Func<bool> condition)
        {
            for (var i = 0; i < 500 && !condition(); i++)
            {
                await Task.Delay(10);
                // Going through OnMainThread keeps the test thread's context after the idle wait.
                OnMainThread(new Instrumentation().WaitForIdleSync);
            }

            Assert.True(condition());
        }

        /// <summary>
        /// The thread that runs the stand-in device's main-thread queue gets that queue as its
        /// context unless it has one; the test's thread keeps its own.
        /// </summary>
        private static void OnMainThread(Action action)
        {
            // Saved before the action and set back after it, whatever context the action left.
            var context = SynchronizationContext.Current;
            action();
            SynchronizationContext.SetSynchronizationContext(context);
        }

        /// <summary>
        /// Sync that completes at once without doing anything.
        /// </summary>
        private class NoSync : IClientSyncService
        {
            public Task SyncClient(string clientSource) => Task.CompletedTask;
        }

        /// <summary>
        /// An empty page type, here only so the list view model has a page whose appearing and
        /// disappearing can be fired.
        /// </summary>
        private class ReminderPage : BasePageView
        {
        }

        /// <summary>
        /// Points the export's database and documents paths at the folder named by
        /// HERMES_DEVICE_DIR, the variable StartTests sets for its launches.
        /// </summary>
        private class DatabaseFolder : IFileService
        {
            public string DatabasePath => Environment.GetEnvironmentVariable("HERMES_DEVICE_DIR");
            public string DocumentsPath => DatabasePath;
            /// <summary>
            /// The handle is disposed right away, so the exporter can open the new empty file.
            /// </summary>
            public void CreateFile(string filePath) => File.Create(filePath).Dispose();
        }
    }
}
