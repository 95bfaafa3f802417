/*
 * Runs end-to-end user scenarios by handing the name of a static JobScenarios method to
 * StartTests.Process.Run and comparing the string it returns. Each test points HERMES_DEVICE_DIR
 * at a new temporary folder, so several scenarios run one after another within a test share that
 * folder's stored data and preferences, and Dispose deletes the folder. Inside a scenario, the app
 * is launched with Launch.Start and then driven through view models, commands, gestures and
 * services resolved from its container, waiting with Until for the app's asynchronous work to
 * show.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using DryIoc;
using Lottie.Forms;
using Plugin.InAppBilling;
using Plugin.LocalNotification;
using Plugin.StoreReview;
using ProjectHermes.Common.Representations.Child;
using ProjectHermes.Common.Representations.DailyChildEvent.SubEvents;
using ProjectHermes.Common.Representations.Enums;
using ProjectHermes.Database;
using ProjectHermes.Features.Children;
using ProjectHermes.Features.Children.Managers;
using ProjectHermes.Features.Common.Profile;
using ProjectHermes.Features.Home;
using ProjectHermes.Features.Home.Summary;
using ProjectHermes.Features.Home.Timeline;
using ProjectHermes.Features.InAppPurchases;
using ProjectHermes.Features.Login;
using ProjectHermes.Features.Onboarding;
using ProjectHermes.Features.Settings;
using ProjectHermes.Features.Settings.Language;
using ProjectHermes.Features.Settings.Reminders;
using ProjectHermes.Features.Settings.WhatsNew;
using ProjectHermes.Features.Stats;
using ProjectHermes.Features.Stats.SubEvents.Diaper;
using ProjectHermes.Resources;
using ProjectHermes.Services.Platform;
using ProjectHermes.Services.Sync;
using ProjectHermes.Tests.Start;
using VelriVik.Common.ExtensionMethods;
using VelriVik.Mobile.Common.Shared.Infrastructure.Caching;
using VelriVik.Mobile.Common.Shared.Infrastructure.MVVM;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;
using static ProjectHermes.Tests.Start.Launch;

namespace ProjectHermes.Tests.Jobs
{
    /// <summary>
    /// Jobs of jobs.md no other test covers, each on the app launched as Start/StartTests launches it.
    /// </summary>
    [Collection(DeviceFolderCollection.Name)]
    public class JobsTests : IDisposable
    {
        /// <summary>
        /// A new folder per test instance; xUnit creates one instance per test, so no two tests
        /// share device data.
        /// </summary>
        private readonly string _folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;

        /// <summary>
        /// Set before any scenario runs; the collection keeps other tests that set this variable
        /// from running at the same time.
        /// </summary>
        public JobsTests() => Environment.SetEnvironmentVariable("HERMES_DEVICE_DIR", _folder);

        public void Dispose() => DeviceFolderCollection.Delete(_folder);

        [Fact]
        public void Maintenance_RestoresAChildsMissingFutureDaysAndReminders()
        {
            // The first run returns how many day records the new child got, then keeps only the
            // three earliest and deletes every reminder; the second launch is expected to restore
            // the same number of days and exactly one reminder.
            var days = InNewProcess(nameof(JobScenarios.AddChildThenDropItsLaterDaysAndReminders));
            Assert.Equal(days + ",1", InNewProcess(nameof(JobScenarios.CountDaysAndReminders)));
        }

        /// <summary>
        /// One in-progress notification after the first sync, none after the sleep has ended and a
        /// second sync ran.
        /// </summary>
        [Fact]
        public void SleepInProgress_ShowsItsInProgressNotification_WithdrawnOnceItEnds() =>
            Assert.Equal("1,0", InNewProcess(nameof(JobScenarios.SleepInProgressThenEnded)));

        /// <summary>
        /// Before the rename the list reads in descending name order; the child renamed from the
        /// end of the list to a later name moves to the front.
        /// </summary>
        [Fact]
        public void ChildList_SortedByNameDescending_ShowsAChildRenamedFromIt() =>
            Assert.Equal("Bea, Ada | Cy, Bea", InNewProcess(nameof(JobScenarios.RenameFromTheList)));

        [Fact]
        public void Theme_ChosenInSettings_SwapsTheThemeDictionaries() =>
            Assert.Equal("DarkTheme | LightTheme", InNewProcess(nameof(JobScenarios.ChooseDarkThenLight)));

        [Fact]
        public void ContactUs_ComposesAMailToSupportWithTheAppVersion() =>
            Assert.Equal("support@contact.example: True, Contact Us (v<version>)", InNewProcess(nameof(JobScenarios.ContactSupport)));

        /// <summary>
        /// Each step of the result is recorded along the way: the first page, the saved child's
        /// name, the login page's onboarding flag, and the page finally shown.
        /// </summary>
        [Fact]
        public void Onboarding_WalksFromAddingAChildThroughSettingsAndSignInToHome() =>
            Assert.Equal("OnboardingView > Ada > True > HomeView", InNewProcess(nameof(JobScenarios.WalkThroughOnboarding)));

        /// <summary>
        /// The saved picture's file name starts with the child's name and the chart kind, followed
        /// by an underscore.
        /// </summary>
        [Fact]
        public void SaveGraph_DrawsTheChartIntoTheDevicesPictures_AndSaysSo() =>
            Assert.Equal(MobileResources.StatsImageSave + ": AdaDiaper", InNewProcess(nameof(JobScenarios.SaveDiaperChart)));

        /// <summary>
        /// Choosing the language already in use closes the modal list, which leaves no modal pages.
        /// </summary>
        [Fact]
        public void Language_TheOneInUseChosen_ClosesTheList() =>
            Assert.Equal("LanguagesView | English, 0", InNewProcess(nameof(JobScenarios.ChooseTheLanguageInUse)));

        [Fact]
        public void Reminder_SwitchedOnInTheList_IsStoredOnLeaving_AnEditBackedOutOfIsNot()
        {
            // Adding a child first makes the next launch open Home instead of onboarding, which a
            // launch with no child stored shows.
            InNewProcess(nameof(JobScenarios.AddAChild));
            Assert.Equal("interval kept True | False > True", InNewProcess(nameof(JobScenarios.SwitchOnAReminder)));
        }

        [Fact]
        public void RestorePurchases_OnTheUnpaidStore_SaysRestored_AndTheAccountStaysFree()
        {
            InNewProcess(nameof(JobScenarios.AddAChild));
            // With nothing bought in this process, the restore dialog still shows its restored
            // header while the account type stays Free.
            Assert.Equal(MobileResources.PurchasesRestoredHeader + ": Free", InNewProcess(nameof(JobScenarios.RestorePurchases)));
        }

        [Fact]
        public void WhatsNew_PlaysItsAnimationAndCloses() =>
            Assert.Equal("True, 0", InNewProcess(nameof(JobScenarios.OpenAndCloseWhatsNew)));

        /// <summary>
        /// The expected store page is built from the configured Android app id.
        /// </summary>
        [Fact]
        public void RateUs_OpensTheAppsStorePage() =>
            Assert.Equal("https://play.google.com/store/apps/details?id=" + AppSettings.Application.AndroidAppId, InNewProcess(nameof(JobScenarios.RateTheApp)));

        [Fact]
        public void Premium_ShownOnHomeAndSettings_OnceTheProfileIsPaid()
        {
            InNewProcess(nameof(JobScenarios.AddAChild));
            // The premium flags read false on Home and Settings before the profile is paid, and
            // true on both afterwards.
            Assert.Equal("False, False | True, True", InNewProcess(nameof(JobScenarios.PayWithHomeShown)));
        }

        [Fact]
        public void SyncIcon_TappedByAFreeUser_OpensThePaywall()
        {
            InNewProcess(nameof(JobScenarios.AddAChild));
            // A free account's tap on the sync icon is expected to open the purchase view as a
            // modal.
            Assert.Equal(nameof(PurchaseView), InNewProcess(nameof(JobScenarios.TapSync)));
        }

        [Fact]
        public void PendingPayment_CompletedByTheStore_MakesTheAccountPaidAtStart()
        {
            InNewProcess(nameof(JobScenarios.AddAChild));
            // Start-up is expected to show the account-type-changed modal, make the profile Paid,
            // acknowledge the purchase and clear the pending-payments preference.
            Assert.Equal("AccountTypeChangedView Paid, acknowledged, no payment pending", InNewProcess(nameof(JobScenarios.StartWithACompletedPendingPayment)));
        }

        [Fact]
        public void StatsHome_CountsADiaperLoggedWhileShown_AndOpensItsStatistics()
        {
            InNewProcess(nameof(JobScenarios.AddAChild));
            // Zero diapers before logging, one after, and then the diaper statistics page.
            Assert.Equal("0 > 1 > DiaperStatsView", InNewProcess(nameof(JobScenarios.LogADiaperWithStatsShown)));
        }

        [Fact]
        public void FilteredTimeline_FromTheSummary_ShowsOnlyThatActivity()
        {
            InNewProcess(nameof(JobScenarios.AddAChild));
            Assert.Equal("FilteredTimelineView: BathEvent", InNewProcess(nameof(JobScenarios.FilterTheTimelineToBaths)));
        }

        [Fact]
        public void Start_EmptiesTheExpiredCacheEntries_KeepsTheLiveOnes()
        {
            // Right after caching, both entries exist, including the one that is already expired;
            // only the next launch's start-up removes the expired entry.
            Assert.Equal("True, True", InNewProcess(nameof(JobScenarios.CacheAnExpiredAndALiveEntry)));
            Assert.Equal("False, True", InNewProcess(nameof(JobScenarios.FindTheCachedEntries)));
        }

        [Fact]
        public void Timeline_ShowsAnEventLoggedOnItsDay()
        {
            InNewProcess(nameof(JobScenarios.AddAChild));
            // The timeline shows zero baths for today before one is logged and one afterwards.
            Assert.Equal("0 > 1", InNewProcess(nameof(JobScenarios.LogABathWithTheTimelineShown)));
        }

        private static string InNewProcess(string scenario) =>
            StartTests.Process.Run(typeof(JobScenarios), scenario);
    }

    /// <summary>
    /// What the user or the device does, inside the new process; the launch and the main loop are
    /// Start/StartTests' own.
    /// </summary>
    public static class JobScenarios
    {
        /// <summary>
        /// A single subscriber key, so each helper unsubscribes exactly what it subscribed on the
        /// shared MessagingCenter.
        /// </summary>
        private static readonly object Phone = new object();

        /// <summary>
        /// Read on each access, so it always gives the container of the app launched in this
        /// process.
        /// </summary>
        private static IContainer Container => ProjectHermes.App.Container;

        /// <summary>
        /// Expects the main page to be a NavigationPage and returns the top of its stack; modal
        /// pages are read separately through Modals.
        /// </summary>
        private static Page TopPage => ((NavigationPage)Xamarin.Forms.Application.Current.MainPage).CurrentPage;

        private static string Top => TopPage.GetType().Name;

        /// <summary>
        /// The modal stack, kept apart from the navigation stack that TopPage reads.
        /// </summary>
        private static IReadOnlyList<Page> Modals => Xamarin.Forms.Application.Current.MainPage.Navigation.ModalStack;

        public static string AddChildThenDropItsLaterDaysAndReminders()
        {
            Launch.Start();
            var child = NewChild("Ada");
            var days = Container.Resolve<IDailyChildEventRepository>();
            // Ordering by logged date makes Skip(3) keep the three earliest days and delete the
            // rest.
            var all = Run(days.Retrieve(x => x.ChildId == child.ChildId)).OrderBy(x => x.LoggedDate).ToList();
            foreach (var day in all.Skip(3))
            {
                Run(days.Delete(day.Id));
            }

            var reminders = Container.Resolve<IChildReminderRepository>();
            foreach (var reminder in Run(reminders.RetrieveAll()))
            {
                Run(reminders.Delete(reminder.Id));
            }

            // The count goes back to the test, which expects the next launch to recreate exactly
            // this many days.
            return all.Count.ToString();
        }

        public static string CountDaysAndReminders()
        {
            Launch.Start();
            var reminders = Container.Resolve<IChildReminderRepository>();
            var days = Container.Resolve<IDailyChildEventRepository>();
            // Waits until start-up has written a reminder back and holds more than the three kept
            // days; the counts returned are then compared by the test.
            Until(() => Run(reminders.RetrieveAll()).Any() && Run(days.RetrieveAll()).Count > 3);
            return Run(days.RetrieveAll()).Count + "," + Run(reminders.RetrieveAll()).Count;
        }

        public static string SleepInProgressThenEnded()
        {
            Launch.Start();
            var child = NewChild("Ada");
            var days = Container.Resolve<IDailyChildEventRepository>();
            // The new child's records include one for today, which the sleep is added to.
            var today = Run(days.Retrieve(x => x.ChildId == child.ChildId)).Single(x => x.LoggedDate.Date == DateTime.Today);
            // Started now with a true flag and a zero duration; the test expects the sync to treat
            // this sleep as in progress.
            var sleep = new SleepEvent(DateTimeOffset.Now, true, 0, "", new string[0], "Mum");
            today.AddSleep(sleep);
            Run(days.CreateOrUpdate(today));
            var sync = Container.Resolve<IClientSyncService>();
            var notifications = (NotificationServiceImpl)NotificationCenter.Current;
            // Counts the shown notifications on the in-progress channel, and is read after each
            // sync.
            Func<int> ongoing = () => notifications.ShownNotifications.Count(x => x.Android.ChannelId == "InProgressActivities");

            // The notification follows the sync, so the day is saved first and the count is read
            // afterwards.
            Run(sync.SyncClient("Test"));
            var shown = ongoing();
            // The false flag and a duration of 30 end the sleep; the next sync is expected to
            // withdraw its notification.
            today.UpdateSleep(sleep.Id, false, 30, sleep.LoggedDate, "", new string[0], "Mum");
            Run(days.CreateOrUpdate(today));
            Run(sync.SyncClient("Test"));
            return shown + "," + ongoing();
        }

        public static string RenameFromTheList()
        {
            Launch.Start();
            NewChild("Ada");
            NewChild("Bea");
            // Opens the child list through the navigation service instead of a tap.
            Run(Container.Resolve<INavigationService>().NavigateTo<ListChildrenViewModel>());
            var list = (ListChildrenViewModel)TopPage.BindingContext;
            Until(() => list.Children.Count == 2);
            var before = string.Join(", ", list.Children.Select(x => x.Name));

            // The last entry of the descending list has the earliest name; it is opened and
            // renamed to a name that sorts first.
            list.ViewChildCommand.Execute(list.Children.Last());
            Until(() => Top == nameof(ManageChildView));
            var child = (ManageChildViewModel)TopPage.BindingContext;
            child.Name.Value = "Cy";
            // The collection shown now is kept so that the wait below can tell when saving has
            // replaced it.
            var shown = list.Children;
            Execute(child.SaveChildCommand);
            Until(() => Top == nameof(ListChildrenView) && list.Children != shown);
            return before + " | " + string.Join(", ", list.Children.Select(x => x.Name));
        }

        public static string AddAChild()
        {
            Launch.Start();
            // The child's name gives the process some output; later scenarios in the same test
            // rely on the stored child.
            return NewChild("Ada").Name;
        }

        public static string WalkThroughOnboarding()
        {
            Launch.Start();
            // With no child stored, the first page after launch is onboarding.
            var steps = Top;
            Execute(((OnboardingViewModel)TopPage.BindingContext).LetsGoCommand);
            Until(() => Top == nameof(ManageChildView));
            var child = (ManageChildViewModel)TopPage.BindingContext;
            child.Name.Value = "Ada";
            Execute(child.SaveChildCommand);
            Until(() => Top == nameof(OnboardingSettingsView));
            var preferences = Container.Resolve<IPreferencesService>();
            // Reads the saved child back for the preferences' active account, which proves that
            // saving stored it.
            steps += " > " + Run(Container.Resolve<IChildRepository>().RetrieveActiveChildrenForAccount(preferences.ActiveAccountId)).Single().Name;
            Execute(((OnboardingSettingsViewModel)TopPage.BindingContext).NextCommand);
            Until(() => Top == nameof(LoginView));
            var login = (LoginViewModel)TopPage.BindingContext;
            // The login page reached from onboarding reports that it is part of onboarding.
            steps += " > " + login.IsOnboarding;
            Execute(login.OnboardingDoneCommand);
            Until(() => Top == nameof(HomeView));
            return steps + " > " + Top;
        }

        public static string SaveDiaperChart()
        {
            Launch.Start();
            NewChild("Ada");
            Run(Container.Resolve<INavigationService>().NavigateTo<DiaperStatsViewModel>());
            Until(() => ((DiaperStatsViewModel)TopPage.BindingContext).SelectedChild?.Name == "Ada");
            // The save label is found by its style, looked up in the page's resources.
            TopPage.Resources.TryGetValue("SaveGraphLabel", out var saveGraphStyle);
            var saveGraph = Descendants(TopPage).OfType<Label>().Single(x => x.Style == saveGraphStyle);
            var dialogs = (UserDialogsImpl)UserDialogs.Instance;

            ((TapGestureRecognizer)saveGraph.GestureRecognizers.Single()).SendTapped(saveGraph);
            // Saving finishes asynchronously, and a toast marks its end.
            Until(() => dialogs.Toasts.Any());
            // Exactly one file is expected in the Pictures folder under the device folder.
            var picture = Directory.GetFiles(Path.Combine(Environment.GetEnvironmentVariable("HERMES_DEVICE_DIR"), "Pictures")).Single();
            // Only the part of the file name before the first underscore is compared, which is the
            // child's name joined to the chart kind.
            return dialogs.Toasts.Single() + ": " + Path.GetFileName(picture).Split('_')[0];
        }

        public static string ChooseTheLanguageInUse()
        {
            Launch.Start();
            // The settings view model comes from the container, and its command opens the language
            // list as a modal.
            Execute(Container.Resolve<SettingsViewModel>().ChangeLanguageCommand);
            Until(() => Modals.Any());
            var shown = Modals.Last().GetType().Name;
            var languages = (LanguagesViewModel)Modals.Last().BindingContext;
            // Picks the entry whose value equals English's description, the language in use at
            // launch.
            languages.ChangeLanguageCommand.Execute(languages.SupportedLanguages.Single(x => (string)x.Value == SupportedLanguages.English.GetDescription()));
            Until(() => !Modals.Any());
            // Zero modal pages shows that choosing a language closed the list.
            return shown + " | " + Container.Resolve<IPreferencesService>().Language + ", " + Modals.Count;
        }

        public static string SwitchOnAReminder()
        {
            // Keeps what Launch.Start returns so that its back button can be pressed later.
            var phone = Launch.Start();
            // Index 3 is the settings tab.
            var settings = ShownTab<SettingsView, SettingsViewModel>(3);
            UserLooks();
            Execute(settings.ManageRemindersCommand);
            Until(() => Top == nameof(ListRemindersView));
            var list = (ListRemindersViewModel)TopPage.BindingContext;
            Until(() => list.LocalReminders.Any());
            var reminder = list.LocalReminders.First();
            var reminders = Container.Resolve<IChildReminderRepository>();
            var childIds = new List<string> { Container.Resolve<IPreferencesService>().SelectedChildId };
            // Reads the stored enabled flag of the reminder with the same sub-event type, for the
            // selected child, from exactly one stored reminder set.
            Func<bool> stored = () => Run(reminders.RetrieveForChildren(childIds)).Single().LocalReminders.Single(x => x.SubEventType == reminder.SubEventType).IsEnabled;
            var before = stored();

            // The editor's interval changed, then backed out of with the phone's back button.
            var interval = reminder.RepeatInterval;
            Execute(list.ManageReminderCommand, reminder);
            Until(() => Modals.Any());
            ((ManageRemindersViewModel)Modals.Last().BindingContext).LocalReminder.RepeatInterval = TimeSpan.FromHours(7);
            // The back button closes the editor without saving, so the interval is expected to
            // stay as it was.
            phone.OnBackPressed();
            Until(() => !Modals.Any());
            // Read from the list again after the editor has closed.
            reminder = list.LocalReminders.First();
            var kept = reminder.RepeatInterval == interval;

            // The reminder is switched on in the list only; storing it is expected to happen when
            // the page is left.
            reminder.IsEnabled = true;
            // Leaving the page is what stores the change, and the wait below depends on it.
            Run(Container.Resolve<INavigationService>().NavigateBack());
            Until(stored);
            return "interval kept " + kept + " | " + before + " > " + stored();
        }

        public static string OpenAndCloseWhatsNew()
        {
            Launch.Start();
            Execute(Container.Resolve<SettingsViewModel>().WhatsNewCommand);
            Until(() => Modals.Any());
            // Exactly one animation view is expected in the What's New modal; the wait treats its
            // being hidden as the end of playback.
            var animation = Descendants(Modals.Last()).OfType<AnimationView>().Single();
            Until(() => !animation.IsVisible);
            Execute(((WhatsNewViewModel)Modals.Last().BindingContext).CloseCommand);
            Until(() => !Modals.Any());
            return !animation.IsVisible + ", " + Modals.Count;
        }

        public static string RestorePurchases()
        {
            Launch.Start();
            // Opened directly as a modal through navigation.
            Run(Container.Resolve<INavigationService>().NavigateToModal<PurchaseViewModel>());
            var dialogs = (UserDialogsImpl)UserDialogs.Instance;

            Execute(((PurchaseViewModel)Modals.Last().BindingContext).RestorePurchasesCommand);
            Until(() => dialogs.OpenDialogs.Any());
            // The title of the last open dialog, followed by the active profile's account type.
            return dialogs.OpenDialogs.Last().Title + ": " + Run(Container.Resolve<IProfileRepository>().RetrieveActiveProfile()).AccountType;
        }

        public static string RateTheApp()
        {
            Launch.Start();
            Execute(Container.Resolve<SettingsViewModel>().RateUsCommand);
            // The store page recorded by the review implementation for the single request made.
            return ((StoreReviewImplementation)CrossStoreReview.Current).Requests.Single().StorePage.ToString();
        }

        public static string PayWithHomeShown()
        {
            Launch.Start();
            // With a child stored, the top page after launch is Home.
            var home = (HomeViewModel)TopPage.BindingContext;
            var settings = ShownTab<SettingsView, SettingsViewModel>(3);
            var before = home.HasPremiumAccess + ", " + settings.HasPremiumAccess;
            var profiles = Container.Resolve<IProfileRepository>();
            var profile = Run(profiles.RetrieveActiveProfile());
            // Only the stored profile changes; both view models have to pick it up from the
            // repository update.
            profile.AccountType = AccountType.Paid;
            Run(profiles.CreateOrUpdate(profile));
            Until(() => home.HasPremiumAccess && settings.HasPremiumAccess);
            return before + " | " + home.HasPremiumAccess + ", " + settings.HasPremiumAccess;
        }

        public static string TapSync()
        {
            Launch.Start();
            // The sync button is an animation view inside the profile toolbar in the title view,
            // and its parent frame carries the tap recognizer.
            var syncFrame = (View)((ProfileToolbar)NavigationPage.GetTitleView(TopPage)).FindByName<AnimationView>("SyncButton").Parent;
            syncFrame.GestureRecognizers.OfType<TapGestureRecognizer>().Single().SendTapped(syncFrame);
            Until(() => Modals.Any());
            return Modals.Last().GetType().Name;
        }

        public static string StartWithACompletedPendingPayment()
        {
            // Left by a purchase the store took as pending and has since completed (set by the test:
            // the store stand-in takes no payment).
            var product = InAppProduct.MonthlyPremium.GetDescription();
            // Set before launch so that start-up finds the pending product in the preferences.
            Preferences.Set("PendingPayments", product);
            var store = (InAppBillingImplementation)CrossInAppBilling.Current;
            var purchase = new InAppBillingPurchase { Id = "GPA.0002", ProductId = product, PurchaseToken = "pending-token", State = PurchaseState.Purchased };
            // Registers the purchased subscription as owned, for the store to report at start-up.
            store.SetOwnedForTest(ItemType.Subscription, purchase);

            Launch.Start();
            Until(() => Modals.Any());
            var profile = Run(Container.Resolve<IProfileRepository>().RetrieveActiveProfile());
            var pending = Container.Resolve<IPreferencesService>().PendingPayments;
            // Lists the modal shown, the new account type, whether start-up acknowledged the
            // purchase, and whether the pending preference was emptied.
            return Modals.Last().GetType().Name + " " + profile.AccountType + (purchase.IsAcknowledged ? ", acknowledged" : "") + (pending == "" ? ", no payment pending" : ", pending " + pending);
        }

        public static string LogADiaperWithStatsShown()
        {
            Launch.Start();
            var stats = ShownTab<StatsHomeView, StatsHomeViewModel>(2);
            // The diaper entry's value in the stats summaries, or null until they have loaded.
            Func<string> diapers = () => stats.StatsSummaries?.SingleOrDefault(x => x.EventType == typeof(DiaperEvent))?.Value;
            Until(() => diapers() != null);
            var before = diapers();
            var days = Container.Resolve<IDailyChildEventRepository>();
            var today = Run(days.RetrieveDailyEvent(DateTime.Today, Container.Resolve<IPreferencesService>().SelectedChildId));
            today.AddDiaper(new DiaperEvent(DiaperState.Wet, DateTimeOffset.Now, "", new List<string>(), "Mum"));
            Run(days.CreateOrUpdate(today));
            // Waits for the shown value to change once the day is saved, without refreshing the
            // tab.
            Until(() => diapers() != before);
            var after = diapers();

            // Given the event type as its parameter, the command opens that event's statistics
            // page.
            stats.ViewEventStatsCommand.Execute(typeof(DiaperEvent));
            Until(() => Top == nameof(DiaperStatsView));
            return before + " > " + after + " > " + Top;
        }

        public static string FilterTheTimelineToBaths()
        {
            Launch.Start();
            var days = Container.Resolve<IDailyChildEventRepository>();
            var today = Run(days.RetrieveDailyEvent(DateTime.Today, Container.Resolve<IPreferencesService>().SelectedChildId));
            today.AddBath(new BathEvent(true, DateTimeOffset.Now, "", new List<string>(), "Mum"));
            today.AddDiaper(new DiaperEvent(DiaperState.Wet, DateTimeOffset.Now, "", new List<string>(), "Mum"));
            Run(days.CreateOrUpdate(today));

            // Index 0 is the summary tab; filtering to baths is expected to leave out the diaper
            // logged alongside it.
            ShownTab<SummaryView, SummaryViewModel>(0).ViewFilteredEventsCommand.Execute(typeof(BathEvent));
            Until(() => Top == nameof(FilteredTimelineView));
            var filtered = (FilteredTimelineViewModel)TopPage.BindingContext;
            Until(() => filtered.FilteredSummaries.Any());
            // Flattens the events of every filtered day into type names, so a single bath gives
            // one name.
            return Top + ": " + string.Join(", ", filtered.FilteredSummaries.SelectMany(x => x.Events).Select(x => x.Event.GetType().Name));
        }

        public static string CacheAnExpiredAndALiveEntry()
        {
            Launch.Start();
            var cache = Container.Resolve<ICacheProvider>();
            // A negative lifetime makes the entry expired on arrival, yet the scenario expects it
            // still to exist until the next start-up.
            cache.Add("expired", "a", TimeSpan.FromSeconds(-1));
            cache.Add("live", "b", TimeSpan.FromDays(1));
            return FindTheCachedEntriesNow();
        }

        public static string FindTheCachedEntries()
        {
            Launch.Start();
            return FindTheCachedEntriesNow();
        }

        public static string LogABathWithTheTimelineShown()
        {
            Launch.Start();
            var timeline = ShownTab<TimelineView, TimelineViewModel>(1);
            // Waits for today's day on the timeline before counting its baths.
            Until(() => timeline.DailySummaries.Any(x => x.IsToday));
            Func<int> baths = () => timeline.DailySummaries.Single(x => x.IsToday).TimelineEvents.Count(x => x.Event is BathEvent);
            var before = baths();
            var days = Container.Resolve<IDailyChildEventRepository>();
            var today = Run(days.RetrieveDailyEvent(DateTime.Today, Container.Resolve<IPreferencesService>().SelectedChildId));
            today.AddBath(new BathEvent(true, DateTimeOffset.Now, "", new string[0], "Mum"));
            Run(days.CreateOrUpdate(today));
            Until(() => baths() > before);
            return before + " > " + baths();
        }

        public static string ChooseDarkThenLight()
        {
            Launch.Start();
            var settings = Container.Resolve<SettingsViewModel>();
            // Each call returns the theme dictionaries after its choice, so the result shows the
            // dark dictionary and then the light one.
            return ChooseTheme(settings, MobileResources.ThemeDark) + " | " + ChooseTheme(settings, MobileResources.ThemeLight);
        }

        public static string ContactSupport()
        {
            Launch.Start();
            Execute(Container.Resolve<SettingsViewModel>().ContactUsCommand);
            // Waits until an email request has been recorded among the device requests.
            Until(() => DeviceRequests.All.OfType<EmailMessage>().Any());
            var mail = DeviceRequests.All.OfType<EmailMessage>().Single();
            // The version in the subject is replaced by a placeholder so the expected text holds
            // for any version; the body only has to contain it.
            return string.Join(", ", mail.To) + ": " + mail.Body.Contains(AppInfo.VersionString) + ", " + mail.Subject.Replace(AppInfo.VersionString, "<version>");
        }

        private static string ChooseTheme(SettingsViewModel settings, string theme)
        {
            var changed = false;
            // Subscribed before the command runs, so the ThemeChanged message cannot be missed.
            MessagingCenter.Subscribe<SettingsViewModel>(Phone, "ThemeChanged", _ => changed = true);
            var dialogs = (UserDialogsImpl)UserDialogs.Instance;
            Execute(settings.ChangeThemeCommand);
            Until(() => dialogs.OpenDialogs.Any());
            // Answers the theme dialog with the given label.
            dialogs.OpenDialogs.Last().Answer(theme);
            Until(() => changed);
            MessagingCenter.Unsubscribe<SettingsViewModel>(Phone, "ThemeChanged");
            // Keeps only the merged dictionaries whose type names end in Theme, so just the active
            // theme shows in the result.
            return string.Join(", ", Xamarin.Forms.Application.Current.Resources.MergedDictionaries.Select(x => x.GetType().Name).Where(x => x.EndsWith("Theme")));
        }

        private static string FindTheCachedEntriesNow()
        {
            var cache = Container.Resolve<ICacheProvider>();
            // True or False for each key, expired entry first.
            return cache.Exists("expired") + ", " + cache.Exists("live");
        }

        /// <summary>
        /// Home's tab, selected as its tab bar selects it.
        /// </summary>
        private static TViewModel ShownTab<TView, TViewModel>(int index)
        {
            ((HomeViewModel)TopPage.BindingContext).SelectedViewModelIndex = index;
            // The tab's view appears asynchronously after the index changes, so the wait comes
            // before the lookup; the scenarios use 0 for summary, 1 for timeline, 2 for stats and
            // 3 for settings.
            Until(() => Descendants(TopPage).OfType<TView>().Any());
            // Exactly one view of the type must exist, and its binding context is the tab's view
            // model.
            return (TViewModel)Descendants(TopPage).OfType<TView>().Cast<BindableObject>().Single().BindingContext;
        }

        /// <summary>
        /// Adds a child as Settings does and waits for the sync that follows.
        /// </summary>
        private static Child NewChild(string name)
        {
            var synced = false;
            // Subscribed before the child is created so that a quick sync is still seen; the flag
            // latches on the first message saying syncing is false.
            MessagingCenter.Subscribe<ClientSyncService, bool>(Phone, "ClientSyncStatusChanged", (_, syncing) => synced |= !syncing);
            // The child is created born two days ago; the returned child is the stored one.
            var child = Run(Container.Resolve<IChildManager>().CreateChild(name, Gender.Female, DateTime.Today.AddDays(-2), false, ""));
            Until(() => synced);
            MessagingCenter.Unsubscribe<ClientSyncService, bool>(Phone, "ClientSyncStatusChanged");
            return child;
        }

        private static void Execute(ICommand command, object parameter = null) => command.Execute(parameter);

        /// <summary>
        /// Waits on the task first, so reading Result no longer blocks.
        /// </summary>
        private static T Run<T>(Task<T> task)
        {
            Run((Task)task);
            return task.Result;
        }

        private static void Run(Task task)
        {
            // Waits through Until instead of blocking on the task; GetResult then rethrows the
            // task's own exception rather than an AggregateException.
            Until(() => task.IsCompleted);
            task.GetAwaiter().GetResult();
        }
    }
}
