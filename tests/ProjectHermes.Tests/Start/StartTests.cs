/*
 * Launches the whole app as Android would and checks start-up, lifecycle, notifications, links,
 * sync, banners and review prompts. Each scenario runs through StartTests.Process: a fresh
 * AssemblyLoadContext loads the test assembly again, so the app's static container and Launch's
 * static fields start empty. A dedicated thread then invokes the scenario, and Launch.End closes
 * the app's database. Launches within a test share one folder through HERMES_DEVICE_DIR, so a
 * later launch sees what an earlier one stored. Scenarios return strings, which the tests assert
 * on.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Runtime.Loader;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using Acr.UserDialogs;
using Android.App;
using Android.Content;
using Android.OS;
using DryIoc;
using Firebase.Messaging;
using Lottie.Forms;
using Plugin.InAppBilling;
using Plugin.LocalNotification;
using Plugin.StoreReview;
using ProjectHermes.Common.Representations.DailyChildEvent;
using ProjectHermes.Common.Representations.DailyChildEvent.SubEvents;
using ProjectHermes.Common.Representations.Enums;
using ProjectHermes.Database;
using ProjectHermes.Droid.Service;
using ProjectHermes.Features.Children.Managers;
using ProjectHermes.Features.Common.Profile;
using ProjectHermes.Features.Home;
using ProjectHermes.Features.InAppPurchases;
using ProjectHermes.Features.Login;
using ProjectHermes.Features.Onboarding;
using ProjectHermes.Features.Settings.LinkAccount;
using ProjectHermes.Features.SubEvents.Bath;
using ProjectHermes.Features.SubEvents.Bottle;
using ProjectHermes.Infrastructure.Notifications.Messages;
using ProjectHermes.Rest.Services;
using ProjectHermes.Services.Platform;
using ProjectHermes.Services.Sync;
using VelriVik.Database.LiteDB;
using VelriVik.Mobile.Ads.Common.Shared.Renderers;
using VelriVik.Mobile.Auth.Common.Platforms.Android.Services.Authentication.Providers;
using VelriVik.Mobile.Auth.Common.Shared.Services.Authentication;
using VelriVik.Mobile.Auth.Common.Shared.Services.Authentication.Providers;
using VelriVik.Mobile.Common.Shared.Infrastructure.MVVM;
using VelriVik.Mobile.Common.Shared.Infrastructure.REST;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;
using static ProjectHermes.Common.Messages.ClientSync;
using Link = ProjectHermes.Common.Messages.LinkAccount;

namespace ProjectHermes.Tests.Start
{
    /// <summary>
    /// The app started as the example starts it, each launch in a process of its own (a load context
    /// and main thread of its own, as Android starts a process per launch) on the test's device.
    /// </summary>
    [Collection(DeviceFolderCollection.Name)]
    public class StartTests : IDisposable
    {
        /// <summary>
        /// A new folder under the temp path per test instance, so no test sees another's data.
        /// </summary>
        private readonly string _folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;

        /// <summary>
        /// The variable is process-wide, so tests that set it belong to one xUnit collection, which
        /// keeps them from running in parallel.
        /// </summary>
        public StartTests() => System.Environment.SetEnvironmentVariable("HERMES_DEVICE_DIR", _folder);

        public void Dispose() => DeviceFolderCollection.Delete(_folder);

        [Fact]
        public void FirstLaunch_ShowsOnboarding_ALaterLaunchHome()
        {
            // Both launches share the folder: the first finds no data and shows onboarding; the
            // second finds what the first stored and shows Home.
            Assert.Equal(nameof(OnboardingView), InNewProcess(nameof(Launch.TopPage)));
            Assert.Equal(nameof(HomeView), InNewProcess(nameof(Launch.TopPage)));
        }

        [Fact]
        public void Sleep_SendsItsMessage_ResumeSendsItsAndSyncs() =>
            Assert.Equal("AppSleeping, AppResumed, synced", InNewProcess(nameof(Launch.SleepAndResume)));

        [Fact]
        public void Banner_ShownToAFreeUser_NotOnceTheAccountIsPaid()
        {
            // A first launch gets past onboarding, so the next launch reaches Home. That launch
            // shows one banner and then marks the account Paid, and the launch after it shows
            // none.
            InNewProcess(nameof(Launch.TopPage));
            Assert.Equal("1", InNewProcess(nameof(Launch.CountBannersThenPay)));
            Assert.Equal("0", InNewProcess(nameof(Launch.CountBannersThenPay)));
        }

        [Theory]
        [InlineData(19, 0)]
        [InlineData(20, 1)]
        public void ReviewPrompt_OnReturningHome_After20EventsAnd5Days(int events, int prompts)
        {
            InNewProcess(nameof(Launch.TopPage));
            // With the last prompt 5 days ago, 19 saved events must give no prompt and 20 one; the
            // first launch gets past onboarding.
            Assert.Equal(prompts.ToString(), InNewProcess(nameof(Launch.ReturnHomeAfterEvents), events.ToString()));
        }

        [Fact]
        public void TappedReminder_OpensTheScreenItsPayloadNames() =>
            Assert.Equal(nameof(ManageBottleView), InNewProcess(nameof(Launch.TapBottleReminder)));

        [Fact]
        public void InviteLink_ReachesTheLinkAccountManager_WhichAsksToLinkTheInvitersAccount()
        {
            var inviter = Guid.NewGuid().ToString();
            // The scenario returns the account id the server was asked to link, so equality shows
            // the id survived encoding into the link and decoding by the app.
            Assert.Equal(inviter, InNewProcess(nameof(Launch.OpenInviteLink), inviter));
        }

        [Fact]
        public void PushAskingForASync_SyncsInTheBackground_PuttingBackTheChildsDeletedDays() =>
            Assert.Matches(@"^([1-9]\d*) > 0 > \1$", InNewProcess(nameof(Launch.PushAskingForASync)));

        [Fact]
        public void Sync_ADayBothDevicesHave_IsKeptOnceWithBothDevicesEntries() =>
            Assert.Equal("1: Dad, Mum", InNewProcess(nameof(Launch.SyncSharedDay)));

        internal static string InNewProcess(string scenario, string argument = null) =>
            Process.Run(typeof(Launch), scenario, argument);

        internal sealed class Process : AssemblyLoadContext
        {
            /// <summary>
            /// Resolves dependencies from the test assembly's own dependency file, so they load
            /// into this context too.
            /// </summary>
            private readonly AssemblyDependencyResolver _resolver = new AssemblyDependencyResolver(typeof(Process).Assembly.Location);

            /// <summary>
            /// Runs a scenario (a static method of the type given) on a main thread of its own in a
            /// new process, then ends the app it launched; an exception it throws is rethrown here.
            /// </summary>
            internal static string Run(Type scenarios, string scenario, params object[] arguments)
            {
                // Each call makes a new load context, so statics loaded in it start fresh.
                var process = new Process();
                string result = null;
                Exception error = null;
                var mainThread = new Thread(() =>
                {
                    // Reflection-driven loads on this thread go into this context rather than the
                    // default one.
                    using (process.EnterContextualReflection())
                    {
                        try
                        {
                            // Loads the scenario type's assembly into this context, so the method
                            // invoked runs on this context's copies of the app and Launch, not the
                            // test's own.
                            var type = process.LoadFromAssemblyPath(scenarios.Assembly.Location).GetType(scenarios.FullName);
                            result = (string)type.GetMethod(scenario).Invoke(null, arguments);
                        }
                        catch (TargetInvocationException e)
                        {
                            // Invoke wraps what the scenario throws; keeping the inner exception
                            // lets the assertion or error surface as itself.
                            error = e.InnerException;
                        }
                        finally
                        {
                            // Runs in finally, so the database is closed even after a failure and
                            // the next launch can open it.
                            process.End();
                        }
                    }
                });
                mainThread.Start();
                // Waits for the scenario and End to finish before reading result or error.
                mainThread.Join();
                if (error != null)
                {
                    // Rethrows on the test's thread with the original stack trace kept.
                    ExceptionDispatchInfo.Throw(error);
                }

                return result;
            }

            /// <summary>
            /// Ends the app launched in this process (Launch.End), on its main thread.
            /// </summary>
            internal void End() =>
                LoadFromAssemblyPath(typeof(Launch).Assembly.Location).GetType(typeof(Launch).FullName).GetMethod(nameof(Launch.End), BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);

            protected override Assembly Load(AssemblyName assemblyName)
            {
                var path = _resolver.ResolveAssemblyToPath(assemblyName);
                // Returning null hands assemblies the resolver can't place to the default context.
                return path == null ? null : LoadFromAssemblyPath(path);
            }
        }
    }

    /// <summary>
    /// Android's part, as the example plays it (the activity forwards sign-in results as MainActivity
    /// does), and what the user or the device does; runs inside the new process.
    /// </summary>
    public class Launch : FormsAppCompatActivity
    {
        /// <summary>
        /// One instrumentation per load context, used to drive the activity's lifecycle and pump
        /// the main loop.
        /// </summary>
        private static readonly Instrumentation Phone = new Instrumentation();

        /// <summary>
        /// The app's static container, as set up by the app this context launched.
        /// </summary>
        private static IContainer Container => ProjectHermes.App.Container;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Essentials and Forms are initialized with the activity before the app is created and
            // loaded, since the app needs Forms at start-up.
            Xamarin.Essentials.Platform.Init(this, savedInstanceState);
            Forms.Init(this, savedInstanceState);
            LoadApplication(new ProjectHermes.App());
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            // Each result goes to both sign-in services.
            GoogleAuthService.HandleActivityResult(requestCode, resultCode, data);
            FacebookAuthService.HandleActivityResult(requestCode, resultCode, data);
        }

        public static string TopPage(string _)
        {
            Start();
            return Top;
        }

        public static string TapBottleReminder(string _)
        {
            Start();
            var child = Run(Container.Resolve<IChildManager>().CreateChild("Ada", Gender.Female, DateTime.Today, false, ""));
            // The payload names the child and the bottle event type; its JSON is the
            // notification's returning data.
            var payload = new LocalNotificationPayload { ChildId = child.ChildId, FullyQualifiedEventType = typeof(BottleEvent).AssemblyQualifiedName };
            var notifications = (NotificationServiceImpl)NotificationCenter.Current;
            notifications.Show(new NotificationRequest { NotificationId = 1, ReturningData = JsonSerializer.Serialize(payload) });

            // Tapping the id shown above hands the payload back to the app, which navigates to the
            // screen the event type names.
            notifications.Tap(1);
            Until(() => Top == nameof(ManageBottleView));
            return Top;
        }

        public static string OpenInviteLink(string inviter)
        {
            var activity = Start();
            var server = SignedInWith(new Server());
            // The invite link carries the inviter's account id encoded by the app's own link
            // manager.
            var invite = string.Format(Constants.Url.InviteUserUrl, Container.Resolve<ILinkAccountManager>().EncodeAccountId(inviter));

            // Delivered as a view intent to the running activity, as Android does when a link
            // opens an app already started.
            Phone.CallActivityOnNewIntent(activity, new Intent().SetAction(Intent.ActionView).SetData(Android.Net.Uri.Parse(invite)));
            Until(() => server.LinkedAccountId != null);
            return server.LinkedAccountId;
        }

        /// <summary>
        /// Signs in with Apple in the browser, which follows Apple's page and the server's redirects
        /// to the app's link; Android opens the activity with it.
        /// </summary>
        public static string SignInWithAppleInTheBrowser(string _)
        {
            var activity = Start();
            var login = Container.Resolve<LoginViewModel>();
            login.LoginCommand.Execute(AuthProvider.Apple);
            Until(() => DeviceRequests.All.OfType<Uri>().Any());
            // The app's request to open the browser is the one Uri the device received.
            var link = DeviceRequests.All.OfType<Uri>().Single();
            // Redirects are turned off, so each hop is read from its Location header and followed
            // by hand.
            using (var browser = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false }))
            {
                // Stops at the first link whose scheme isn't http, which is then handed to the
                // activity. A relative Location is resolved against the current link.
                while (link.Scheme == Uri.UriSchemeHttp)
                {
                    link = new Uri(link, browser.GetAsync(link).Result.Headers.Location);
                }
            }

            Phone.CallActivityOnNewIntent(activity, new Intent().SetAction(Intent.ActionView).SetData(Android.Net.Uri.Parse(link.ToString())));
            Until(() => !login.IsBusy);
            return login.LoggedInAuthProvider + " " + login.IsLoggedIn;
        }

        /// <summary>
        /// Signs in with Google on Home, then taps the sync icon of Home's toolbar, which shows the
        /// sync running.
        /// </summary>
        public static string SignInThenTapSync(string _)
        {
            Start();
            SignInOnTheLoginScreen(AuthProvider.Google);
            // Home's title view is a ProfileToolbar; its sync icon is the animation named
            // SyncButton.
            var syncIcon = ((ProfileToolbar)NavigationPage.GetTitleView(((NavigationPage)Xamarin.Forms.Application.Current.MainPage).CurrentPage)).FindByName<AnimationView>("SyncButton");
            var seen = new List<bool>();
            // Records each change of the animating flag, so starting and stopping appear in order.
            syncIcon.PropertyChanged += (_, e) =>
            {
                if (e.PropertyName == nameof(AnimationView.IsAnimating))
                {
                    seen.Add(syncIcon.IsAnimating);
                }
            };

            // The tap recognizer sits on the icon's parent frame, not on the icon.
            var syncFrame = (View)syncIcon.Parent;
            syncFrame.GestureRecognizers.OfType<TapGestureRecognizer>().Single().SendTapped(syncFrame);
            // Two changes: the animation starting, then stopping.
            Until(() => seen.Count == 2);
            return string.Join(", ", seen);
        }

        /// <summary>
        /// A data message asking for a sync reaches the app's messaging service, on a background
        /// thread as Android hands it; the sync its work runs puts back the child's later days
        /// deleted from the device.
        /// </summary>
        public static string PushAskingForASync(string _)
        {
            Start();
            var synced = false;
            // Subscribed before the child is created, so the sync the creation triggers is seen.
            MessagingCenter.Subscribe<ClientSyncService, bool>(Phone, "ClientSyncStatusChanged", (_, syncing) => synced = !syncing);
            var child = Run(Container.Resolve<IChildManager>().CreateChild("Ada", Gender.Female, DateTime.Today, false, ""));
            Until(() => synced);
            var days = Container.Resolve<IDailyChildEventRepository>();
            // Only the child's days after today are counted; the count taken before deleting them
            // is the number to restore.
            Func<List<DailyChildEvent>> laterDays = () => Run(days.Retrieve(x => x.ChildId == child.ChildId)).Where(x => x.LoggedDate.Date > DateTime.Today).ToList();
            var before = laterDays();
            before.ForEach(x => Run(days.Delete(x.Id)));
            // Expected to be 0 once the later days are deleted.
            var deleted = laterDays().Count;

            var message = new RemoteMessage.Builder("app").AddData("Sync", "true").Build();
            // Run on the thread pool, as Android hands data messages to the service off the main
            // thread.
            Run(Task.Run(() => new PushNotificationHandlerService().OnMessageReceived(message)));
            var restored = 0;
            // Keeps the last count seen, so the result shows the count actually reached.
            Until(() => (restored = laterDays().Count) == before.Count);
            return before.Count + " > " + deleted + " > " + restored;
        }

        /// <summary>
        /// Signs in with Google to an account the server keeps as Paid, then closes the notice of
        /// the change.
        /// </summary>
        public static string SignInToAPremiumAccount(string _)
        {
            Start();
            var login = Container.Resolve<LoginViewModel>();
            login.LoginCommand.Execute(AuthProvider.Google);
            // Read afresh on each call, since the modal stack changes while the scenario waits.
            Func<IReadOnlyList<Page>> modals = () => Xamarin.Forms.Application.Current.MainPage.Navigation.ModalStack;
            Until(() => modals().Any());
            // The notice's binding context tells which account type the app reports.
            var notice = (AccountTypeChangedViewModel)modals().Single().BindingContext;
            var shown = modals().Single().GetType().Name + " " + notice.AccountType;
            notice.CancelCommand.Execute(null);
            Until(() => !modals().Any());
            // The count after cancelling shows whether the notice closed.
            return shown + " | " + modals().Count;
        }

        /// <summary>
        /// The store holds the device user's purchase of the product given (set by the test: the
        /// store stand-in takes no payment); the user signs in with Facebook.
        /// </summary>
        public static string SignInWithAStorePurchase(string productId)
        {
            Start();
            var purchase = new InAppBillingPurchase { Id = "GPA.0001", ProductId = productId, PurchaseToken = "purchase-token", State = PurchaseState.Purchased };
            ((InAppBillingImplementation)CrossInAppBilling.Current).SetOwnedForTest(ItemType.InAppPurchase, purchase);
            return SignInOnTheLoginScreen(AuthProvider.Facebook).IsLoggedIn.ToString();
        }

        /// <summary>
        /// Signs in with Google to a Premium account and invites a partner from Settings: the link
        /// shared names the account.
        /// </summary>
        public static string ShareAnInvite(string _)
        {
            Start();
            SignInOnTheLoginScreen(AuthProvider.Google);
            var invite = Container.Resolve<LinkAccountViewModel>();
            // Gives the Settings invite screen a second to load before the tap.
            UserLooks();
            invite.InviteUserCommand.Execute(null);
            Until(() => DeviceRequests.All.OfType<ShareTextRequest>().Any());
            // The first https address in the shared text is the invite link.
            var link = new Uri(Regex.Match(DeviceRequests.All.OfType<ShareTextRequest>().Single().Text, @"https://\S+").Value);
            var inviteId = HttpUtility.ParseQueryString(link.Query)["inviteId"];
            var account = Run(Container.Resolve<IProfileRepository>().RetrieveActiveProfile()).AccountId;
            // Returns the link without its query, plus whether the inviteId decodes to the
            // signed-in account.
            return link.GetLeftPart(UriPartial.Path) + " " + (Container.Resolve<ILinkAccountManager>().DecodeAccountId(inviteId) == account);
        }

        /// <summary>
        /// Signs in with Facebook and accepts the invite to the account given, as a link would.
        /// </summary>
        public static string AcceptInviteWithFacebook(string accountId)
        {
            Start();
            SignInOnTheLoginScreen(AuthProvider.Facebook);
            var links = Container.Resolve<ILinkAccountManager>();
            // Encodes the id as a link would carry it, then links the account through the same
            // manager.
            Run(links.LinkAccount(links.EncodeAccountId(accountId)));
            return Run(Container.Resolve<IProfileRepository>().RetrieveActiveProfile()).AccountType.ToString();
        }

        public static string LogOut(string _)
        {
            Start();
            var login = Container.Resolve<LoginViewModel>();
            // The app's dialog service, whose open dialogs the scenario answers.
            var dialogs = (UserDialogsImpl)UserDialogs.Instance;
            login.LogoutCommand.Execute(null);
            Until(() => dialogs.OpenDialogs.Any());
            // Confirms the logout question.
            dialogs.OpenDialogs.Single().Answer("ok");
            Until(() => !login.IsLoggedIn && !login.IsBusy);
            return login.IsLoggedIn.ToString();
        }

        public static string SyncSharedDay(string _)
        {
            Start();
            var child = Run(Container.Resolve<IChildManager>().CreateChild("Ada", Gender.Female, DateTime.Today, false, ""));
            // The server merges the other phone's entries of a day into this phone's copy of that day.
            SignedInWith(new Server
            {
                Answer = request => request.ChildEvents.Where(x => x.Baths.Any()).Select(x =>
                {
                    // Each of this phone's days with a bath comes back with a second bath, made by
                    // the other phone's user.
                    x.AddBath(new BathEvent(false, DateTimeOffset.Now, "", new string[0], "Dad"));
                    return x;
                }).ToList()
            });
            var profiles = Container.Resolve<IProfileRepository>();
            var profile = Run(profiles.RetrieveActiveProfile());
            // The account is made Paid before the day is edited and synced.
            profile.AccountType = AccountType.Paid;
            Run(profiles.Update(profile));
            var days = Container.Resolve<IDailyChildEventRepository>();
            var today = Run(days.Retrieve(x => x.ChildId == child.ChildId)).Single(x => x.LoggedDate.Date == DateTime.Today);
            // Adds this phone's entry to today's day, then saves it, so the sync request carries a
            // day with a bath.
            today.AddBath(new BathEvent(true, DateTimeOffset.Now, "", new string[0], "Mum"));
            Run(days.CreateOrUpdate(today));

            Run(Container.Resolve<IClientSyncService>().SyncClient("Test"));

            // All of today's days are read back. The result gives their count, then every bath's
            // author sorted, so order doesn't matter.
            var kept = Run(days.Retrieve(x => x.ChildId == child.ChildId)).Where(x => x.LoggedDate.Date == DateTime.Today).ToList();
            return kept.Count + ": " + string.Join(", ", kept.SelectMany(x => x.Baths).Select(x => x.CreatedBy).OrderBy(x => x));
        }

        public static string SleepAndResume(string _)
        {
            var activity = Start();
            var seen = new List<string>();
            foreach (var message in new[] { Constants.Messages.AppSleeping, Constants.Messages.AppResumed })
            {
                // Subscribed after Start, so only messages from the stop and start below are
                // recorded.
                MessagingCenter.Subscribe<ProjectHermes.App>(Phone, message, app => seen.Add(message));
            }

            // An empty entry is added when a sync starts and "synced" when one ends.
            MessagingCenter.Subscribe<ClientSyncService, bool>(Phone, "ClientSyncStatusChanged", (_, syncing) => seen.Add(syncing ? "" : "synced"));

            // Stopping and starting the activity moves the app to sleep and back.
            Phone.CallActivityOnStop(activity);
            Phone.CallActivityOnStart(activity);
            Until(() => seen.Contains("synced"));
            return string.Join(", ", seen);
        }

        public static string CountBannersThenPay(string _)
        {
            var loaded = false;
            // Subscribed before Start, since Home asks for its advert during start-up.
            MessagingCenter.Subscribe<HomeViewModel>(Phone, Constants.Messages.LoadAdvertControl, _ => loaded = true);
            Start();
            Until(() => loaded);
            // Gives the main loop 100 ms to add the banner before counting.
            Phone.RunMainLoopFor(TimeSpan.FromMilliseconds(100));
            // Banners are counted across the whole logical tree of the main page.
            var banners = Descendants(Xamarin.Forms.Application.Current.MainPage).OfType<AdMobView>().Count();
            var profiles = Container.Resolve<IProfileRepository>();
            var profile = Run(profiles.RetrieveActiveProfile());
            profile.AccountType = AccountType.Paid;
            // Marks the account Paid only after counting, so the next launch in the same folder
            // starts as a paid account.
            Run(profiles.Update(profile));
            return banners.ToString();
        }

        public static string ReturnHomeAfterEvents(string events)
        {
            Start();
            var preferences = Container.Resolve<IPreferencesService>();
            preferences.EventsSavedSinceLastReviewPrompt = int.Parse(events);
            // Sets the review counters as if the last prompt were 5 days ago.
            preferences.LastReviewPromptDate = DateTimeOffset.UtcNow.AddDays(-5);
            var navigation = Container.Resolve<INavigationService>();

            // Leaving Home for the bath screen and coming back is the return to Home that may
            // prompt for a review.
            Run(navigation.NavigateTo<ManageBathViewModel>());
            Run(navigation.NavigateBack());
            return ((StoreReviewImplementation)CrossStoreReview.Current).Requests.Count.ToString();
        }

        internal static IEnumerable<Element> Descendants(Element element) =>
            element.LogicalChildren.SelectMany(Descendants).Prepend(element);

        /// <summary>
        /// Assumes the main page is a NavigationPage.
        /// </summary>
        private static string Top => ((NavigationPage)Xamarin.Forms.Application.Current.MainPage).CurrentPage.GetType().Name;

        /// <summary>
        /// Launches the app and waits for its start-up maintenance to end with its sync.
        /// </summary>
        internal static Launch Start()
        {
            var synced = false;
            // Becomes true on the first message with syncing false and stays true.
            MessagingCenter.Subscribe<ClientSyncService, bool>(Phone, "ClientSyncStatusChanged", (_, syncing) => synced |= !syncing);
            var activity = new Launch();
            // Create then start, the order Android runs an activity's lifecycle.
            Phone.CallActivityOnCreate(activity, null);
            Phone.CallActivityOnStart(activity);
            // Returns only after start-up's sync has finished, so scenarios begin on a settled
            // app.
            Until(() => synced);
            return activity;
        }

        /// <summary>
        /// Signs in through the login screen's command (J17), which also syncs the profile and the
        /// data with the server.
        /// </summary>
        private static LoginViewModel SignInOnTheLoginScreen(AuthProvider provider)
        {
            var login = Container.Resolve<LoginViewModel>();
            login.LoginCommand.Execute(provider);
            Until(() => !login.IsBusy);
            return login;
        }

        /// <summary>
        /// Signs in with Google on the device's account; the test's server answers the app's calls.
        /// </summary>
        private static Server SignedInWith(Server server)
        {
            // Registered before signing in, so sign-in's calls already reach this server.
            Container.UseInstance<IClientApiService>(server);
            Run(Container.Resolve<IAuthenticationManager>().Login(AuthProvider.Google));
            return server;
        }

        private static void Run(Task task)
        {
            // Pumps the main loop rather than blocking, so work the task posts back to the main
            // thread can run. GetResult then rethrows a failure as itself.
            Until(() => task.IsCompleted);
            task.GetAwaiter().GetResult();
        }

        private static T Run<T>(Task<T> task)
        {
            Run((Task)task);
            // Reached only after Run returned without a failure.
            return task.Result;
        }

        /// <summary>
        /// Ends the app as Android ends its process before the next launch: the work it posts back
        /// settles and its database is closed, so the next launch opens the file alone.
        /// </summary>
        internal static void End()
        {
            // 200 ms of the main loop lets posted work finish before the database closes.
            Phone.RunMainLoopFor(TimeSpan.FromMilliseconds(200));
            // The container is null if the scenario failed before the app started.
            ProjectHermes.App.Container?.Resolve<ILiteDbFactory>().CloseDatabase();
        }

        /// <summary>
        /// The user looks at the screen for a second before tapping, while it loads.
        /// </summary>
        internal static void UserLooks() => Phone.RunMainLoopFor(TimeSpan.FromSeconds(1));

        /// <summary>
        /// Pumps the main loop in 20 ms steps, at most 500 times, about 10 seconds. It never
        /// asserts; the scenario's result shows whether the condition was met.
        /// </summary>
        internal static void Until(Func<bool> condition)
        {
            for (var i = 0; i < 500 && !condition(); i++)
            {
                Phone.RunMainLoopFor(TimeSpan.FromMilliseconds(20));
            }
        }

        private sealed class Server : IClientApiService
        {
            /// <summary>
            /// Builds the day list for a sync answer from the request; with no function set, the
            /// answer holds no days.
            /// </summary>
            public Func<Request, List<DailyChildEvent>> Answer { get; set; }

            public string LinkedAccountId { get; private set; }

            /// <summary>
            /// Always succeeds, sending the request's children back unchanged with the days Answer
            /// gives.
            /// </summary>
            public Task<ApiResponse<Response>> SyncClient(Request request) =>
                Task.FromResult(new ApiResponse<Response>(true, new Response { ChildEvents = Answer?.Invoke(request) ?? new List<DailyChildEvent>(), Children = request.Children }));

            public Task<ApiResponse<Link.Response>> LinkAccount(Link.Request request)
            {
                // Records the id asked for, which OpenInviteLink reads, then answers with an
                // unsuccessful response.
                LinkedAccountId = request.AccountId;
                return Task.FromResult(new ApiResponse<Link.Response>(false));
            }
        }
    }
}
