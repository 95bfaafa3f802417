/*
 * Runs whole user journeys through the app's own services against servers started on this machine:
 * two phones syncing one child's day, joining an account by invite, uploading a photo and reading
 * it back through a signed address, session refresh and expiry, logging out, and several full app
 * launches in separate processes. Each Phone carries its own device folder and container, and the
 * app's async work is run through the owning phone's Run so its folder and server address are the
 * current ones. PremiumPhone builds a signed-in Paid user, OnAFreshDevice sets up an empty device
 * for launches, and Until polls a condition. Tests that read a server's store or sign in the
 * Facebook user make their own HermesServers rather than using the shared fixture.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Acr.UserDialogs;
using ProjectHermes.Common.Messages.Enums;
using ProjectHermes.Common.Representations.DailyChildEvent;
using ProjectHermes.Common.Representations.DailyChildEvent.SubEvents;
using ProjectHermes.Common.Representations.Enums;
using ProjectHermes.Database;
using ProjectHermes.Features.Children.Managers;
using ProjectHermes.Features.Login;
using ProjectHermes.Features.Settings.LinkAccount;
using ProjectHermes.Resources;
using ProjectHermes.Rest.Services;
using ProjectHermes.Services.Media;
using ProjectHermes.Services.Sync;
using ProjectHermes.Tests.Start;
using SkiaSharp;
using VelriVik.Common.ExtensionMethods;
using VelriVik.Mobile.Auth.Common.Shared.Services.Authentication;
using VelriVik.Mobile.Auth.Common.Shared.Services.Authentication.Providers;
using VelriVik.Mobile.Auth.Common.Shared.Services.EasyAuth;
using VelriVik.Mobile.Common.Shared.Converters;
using Xamarin.Essentials;
using Xunit;
using static ProjectHermes.Common.Messages.ProfileSync;

namespace ProjectHermes.Tests.Server
{
    /// <summary>
    /// Sync, account linking, photos and sessions (J05, J17, J27, J38, J06) through the app's own
    /// services, against the Hermes server stand-in and Azurite on this machine.
    /// </summary>
    [Collection(DeviceFolderCollection.Name)]
    public class ServerJobsTests : IClassFixture<HermesServers>
    {
        /// <summary>
        /// The class fixture is created once for all tests in this class and disposed after the
        /// last, which stops the servers it started.
        /// </summary>
        private readonly HermesServers _servers;

        public ServerJobsTests(HermesServers servers)
        {
            _servers = servers;
        }

        [Fact]
        public void DayLoggedOnOnePhone_ReachesTheOther_AndTheOthersEntryComesBack()
        {
            using var first = PremiumPhone();
            // The child's birth date is three days back; the returned child's id keys every later
            // read and write of its day.
            var child = first.Run(() => first.Resolve<IChildManager>().CreateChild("Ada", Gender.Female, DateTime.Today.AddDays(-3), false, ""));
            // Waits for the sync the new child started, as a user does not log within its run: an
            // entry logged between its check for changes and its new sync date is never sent.
            first.Run(() => first.Resolve<IClientSyncService>().SyncClient("Test"));
            // Log reads today's record, adds the diaper and saves it locally; the next sync sends
            // it.
            Log(first, child.ChildId, day => day.AddDiaper(new DiaperEvent(DiaperState.Wet, DateTimeOffset.Now, "", new List<string>(), "Mum")));
            first.Run(() => first.Resolve<IClientSyncService>().SyncClient("Test"));

            // Asking Start again for the same Premium user id returns the cached address, which is
            // how this phone reaches the first phone's server.
            using var second = PremiumPhone();
            // Only the sign-in inside PremiumPhone has run on this phone, yet the diaper is
            // already here.
            Assert.Single(Today(second, child.ChildId).Diapers);
            Log(second, child.ChildId, day => day.AddBath(new BathEvent(true, DateTimeOffset.Now, "", new List<string>(), "Dad")));
            second.Run(() => second.Resolve<IClientSyncService>().SyncClient("Test"));

            // Single on both lists shows the first phone gains the bath without its own diaper
            // coming back as a second copy.
            first.Run(() => first.Resolve<IClientSyncService>().SyncClient("Test"));
            var day = Today(first, child.ChildId);
            Assert.Single(day.Diapers);
            Assert.Single(day.Baths);
        }

        [Fact]
        public void InviteAccepted_JoinsTheInviteeToTheAccountAndItsChildren()
        {
            // Servers of its own, stopped at the end of this test, keep the invitee's Facebook
            // account off the shared fixture's server.
            using var servers = new HermesServers();
            using var inviter = PremiumPhone(servers);
            var child = inviter.Run(() => inviter.Resolve<IChildManager>().CreateChild("Bea", Gender.Female, DateTime.Today, false, ""));
            inviter.Run(() => inviter.Resolve<IClientSyncService>().SyncClient("Test"));
            // The inviter's account id is what the invite carries and what the invitee should end
            // up on.
            var account = inviter.Run(() => inviter.Resolve<IProfileRepository>().RetrieveActiveProfile()).AccountId;

            // The invitee is an ordinary phone, not Paid, pointed at the inviter's server before
            // it first calls it.
            using var invitee = new Phone { ApiUrl = inviter.ApiUrl };
            invitee.Login(AuthProvider.Facebook);
            var links = invitee.Resolve<ILinkAccountManager>();
            // EncodeAccountId turns the id into the code an invite holds, and LinkAccount takes
            // that code.
            invitee.Run(() => links.LinkAccount(links.EncodeAccountId(account)));

            var profile = invitee.Run(() => invitee.Resolve<IProfileRepository>().RetrieveActiveProfile());
            Assert.Equal((account, AccountType.Linked), (profile.AccountId, profile.AccountType));
            // Linking must also bring the inviter's children into the invitee's database under the
            // shared account.
            Assert.Contains(invitee.Run(() => invitee.Resolve<IChildRepository>().RetrieveActiveChildrenForAccount(account)), x => x.ChildId == child.ChildId);
        }

        [Fact]
        public void PhotoUploaded_IsReadBackThroughItsSignedUrl()
        {
            using var phone = PremiumPhone();
            // The photo is written where the picker will point to, before the upload asks for it.
            var photo = Path.Combine(FileSystem.CacheDirectory, "picked.jpg");
            using (var bitmap = new SKBitmap(400, 200))
            using (var data = bitmap.Encode(SKEncodedImageFormat.Jpeg, 90))
            {
                File.WriteAllBytes(photo, data.ToArray());
            }

            // The upload is started but not awaited, so this code can answer the picker's pending
            // request with the file; only then does it await the upload's result, the blob's
            // address.
            var url = phone.Run(async () =>
            {
                var upload = phone.Resolve<IPhotoUploadService>().UploadPhotoFromGallery(CancellationToken.None);
                await Until(() => MediaPicker.Pending != null);
                MediaPicker.Pending.Answer(photo);
                return await upload;
            });
            var signature = phone.Run(() => phone.Resolve<IBlobSignatureApiService>().GetBlobReadAccessSignature(BlobContainerType.Profile));
            // SASTokenConverter joins the blob address and the read signature into one address for
            // the storage service.
            var signedUrl = (string)new SASTokenConverter { SASToken = signature }.Convert(url, typeof(string), null, CultureInfo.InvariantCulture);

            using var http = new HttpClient();
            // The bare address must be refused, which shows reading needs the signature.
            Assert.False(http.GetAsync(url).Result.IsSuccessStatusCode);
            using var read = SKBitmap.Decode(http.GetByteArrayAsync(signedUrl).Result);
            // The 400 by 200 picture is expected back at 200 by 100, half its size on each side.
            Assert.Equal((200, 100), (read.Width, read.Height));
        }

        [Fact]
        public void ExpiredSession_IsRefreshedOnce_ThenRefused()
        {
            // A server from the shared fixture with no Paid user, with the session and refresh
            // times cut to 2 and 3 seconds so the test can wait them out.
            using var phone = new Phone { ApiUrl = _servers.Start(null, "--sessionSeconds", "2", "--refreshWindowSeconds", "3") };
            phone.Login(AuthProvider.Google);
            var profiles = phone.Resolve<IProfileApiService>();
            var request = new Request { Profile = phone.Run(() => phone.Resolve<IProfileRepository>().RetrieveActiveProfile()) };
            var session = phone.Resolve<IEasyAuthService>();
            // RetrieveToken is passed as a method group, so Run calls it on the phone's turn; the
            // token read here is compared after the refresh.
            var first = phone.Run(session.RetrieveToken);

            // Session tokens expire on a whole second: 2.5 s after sign-in the token has expired, and
            // 5.5 s after its refresh the refreshed one is past its 3 s refresh window too.
            Thread.Sleep(2500);
            Assert.True(phone.Run(() => profiles.SyncProfile(request)).IsSuccess);
            // A different token shows the call renewed the session rather than using the old one.
            Assert.NotEqual(first, phone.Run(session.RetrieveToken));

            Thread.Sleep(5500);
            var dialogs = (UserDialogsImpl)UserDialogs.Instance;
            // The call is started without awaiting so the login-required dialog it raises can be
            // answered with cancel.
            var refused = phone.Run(async () =>
            {
                var call = profiles.SyncProfile(request);
                // Until gives up after about 10 s; if no such dialog has opened, First then throws
                // and fails the test.
                await Until(() => dialogs.OpenDialogs.Any(x => x.Message == MobileResources.LoginRequiredTokenExpired));
                dialogs.OpenDialogs.First(x => x.Message == MobileResources.LoginRequiredTokenExpired).Answer("cancel");
                return await call;
            });
            Assert.False(refused.IsSuccess);
        }

        [Fact]
        public void AccountScreen_ShowsWhoIsSignedIn_AndLogOutEndsTheSession()
        {
            using var phone = PremiumPhone();
            var account = phone.Resolve<LoginViewModel>();
            var session = phone.Run(phone.Resolve<IEasyAuthService>().RetrieveToken);
            var dialogs = (UserDialogsImpl)UserDialogs.Instance;
            var shown = phone.Run(async () =>
            {
                // The snapshot waits for the premium flag so it shows the loaded account, and is
                // taken before logout runs.
                await Until(() => account.HasPremiumAccount);
                var shown = (account.FullName, account.LoggedInAuthProvider, account.HasPremiumAccount);
                account.LogoutCommand.Execute(null);
                // Logout asks for confirmation; answering "ok" lets it go on, and waiting for
                // IsBusy to drop lets it finish inside Run.
                await Until(() => dialogs.OpenDialogs.Any(x => x.Message == MobileResources.LogoutDetails));
                dialogs.OpenDialogs.First(x => x.Message == MobileResources.LogoutDetails).Answer("ok");
                await Until(() => !account.IsBusy);
                return shown;
            });

            // The expected full name is the operating-system user name of the machine running the
            // tests.
            Assert.Equal((Environment.UserName, AuthProvider.Google, true), shown);
            Assert.False(account.IsLoggedIn);
            using var http = new HttpClient();
            // The session token from before logout is sent in the X-ZUMO-AUTH header; a 401 shows
            // the server ended the session, not only the app.
            http.DefaultRequestHeaders.Add("X-ZUMO-AUTH", session);
            Assert.Equal(HttpStatusCode.Unauthorized, http.GetAsync(new Uri(new Uri(phone.ApiUrl), "api/profile")).Result.StatusCode);
        }

        [Fact]
        public void AppleSignInInTheBrowser_CompletesThroughTheAppLinkItEndsAt() =>
            Assert.Equal("Apple True", OnAFreshDevice(_servers.Start(null), () => StartTests.InNewProcess(nameof(Launch.SignInWithAppleInTheBrowser))));

        [Fact]
        public void SyncIcon_TappedByAPremiumUser_SyncsAndAnimatesMeanwhile()
        {
            using var phone = PremiumPhone();
            // Two launches share one device folder: the first opens the top page, the second signs
            // in and taps the sync icon, and only the second's result is compared.
            Assert.Equal("True, False", OnAFreshDevice(phone.ApiUrl, () =>
            {
                StartTests.InNewProcess(nameof(Launch.TopPage));
                return StartTests.InNewProcess(nameof(Launch.SignInThenTapSync));
            }));
        }

        [Fact]
        public void SignInToAPaidAccount_ShowsTheChangeOfAccountType_UntilClosed()
        {
            using var phone = PremiumPhone();
            Assert.Equal("AccountTypeChangedView Paid | 0", OnAFreshDevice(phone.ApiUrl, () => StartTests.InNewProcess(nameof(Launch.SignInToAPremiumAccount))));
        }

        [Fact]
        public void Invite_SharedFromAPremiumAccount_LinksToTheAccount()
        {
            using var phone = PremiumPhone();
            // The invite page is the invite address up to its query string; the launch's result is
            // expected to begin with it.
            var page = Constants.Url.InviteUserUrl.Split('?')[0];
            Assert.Equal(page + " True", OnAFreshDevice(phone.ApiUrl, () => StartTests.InNewProcess(nameof(Launch.ShareAnInvite))));
        }

        [Fact]
        public void StorePurchase_IsAttachedToTheAccountAtSignIn()
        {
            using var servers = new HermesServers();
            // Own servers, so the store read below holds only this test's purchase.
            using var phone = PremiumPhone(servers);
            var product = InAppProduct.LifetimePremium.GetDescription();
            Assert.Equal("True", OnAFreshDevice(phone.ApiUrl, () => StartTests.InNewProcess(nameof(Launch.SignInWithAStorePurchase), product)));
            // Each purchase the server saved is read as its product id and purchase token joined
            // by a space.
            var attached = servers.Store(phone.ApiUrl).GetProperty("purchases").EnumerateArray().Select(x => x.GetProperty("productId").GetString() + " " + x.GetProperty("purchaseToken").GetString());
            Assert.Equal(new[] { product + " purchase-token" }, attached);
        }

        [Fact]
        public void PushToken_OfADeviceLinkedToAPremiumAccount_IsRegisteredUntilLogOut()
        {
            using var servers = new HermesServers();
            using var inviter = PremiumPhone(servers);
            var account = inviter.Run(() => inviter.Resolve<IProfileRepository>().RetrieveActiveProfile()).AccountId;
            // The count is read from the store file at each call, so it reflects the server's
            // state after each launch.
            Func<int> installations = () => servers.Store(inviter.ApiUrl).GetProperty("installations").GetArrayLength();

            var seen = OnAFreshDevice(inviter.ApiUrl, () =>
            {
                var linked = StartTests.InNewProcess(nameof(Launch.AcceptInviteWithFacebook), account) + " " + installations();
                return linked + " | " + StartTests.InNewProcess(nameof(Launch.LogOut)) + " " + installations();
            });

            // One registration after the invite is accepted, and none after logout.
            Assert.Equal("Linked 1 | False 0", seen);
        }

        /// <summary>
        /// A phone signed in with Google, whose user the server keeps as Paid. A test that signs the
        /// device's Facebook user in gives servers of its own, as that user is one account on a server.
        /// </summary>
        private Phone PremiumPhone(HermesServers servers = null)
        {
            var phone = new Phone();
            var authentication = phone.Resolve<IAuthenticationManager>();
            phone.Run(() => authentication.Login(AuthProvider.Google));
            // The first sign-in only finds the user id; the server is started with that id as
            // Paid, and only then is ApiUrl set so the second sign-in syncs with it.
            phone.ApiUrl = (servers ?? _servers).Start(phone.Run(authentication.RetrieveUserProfile).Id);
            phone.Login(AuthProvider.Google);
            return phone;
        }

        /// <summary>
        /// Launches of the app as Start/StartTests launches it, on a fresh device talking to the
        /// server at apiUrl.
        /// </summary>
        private static T OnAFreshDevice<T>(string apiUrl, Func<T> launches)
        {
            var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
            // A process started from here inherits these variables, so the launches use this
            // folder and server.
            Environment.SetEnvironmentVariable("HERMES_DEVICE_DIR", folder);
            Environment.SetEnvironmentVariable("HERMES_API_URL", apiUrl);
            try
            {
                return launches();
            }
            finally
            {
                // Clearing the address in finally keeps a failed launch from leaving it for later
                // tests; the folder is then deleted.
                Environment.SetEnvironmentVariable("HERMES_API_URL", null);
                DeviceFolderCollection.Delete(folder);
            }
        }

        private static DailyChildEvent Today(Phone phone, string childId) =>
            phone.Run(() => phone.Resolve<IDailyChildEventRepository>().RetrieveDailyEvent(DateTime.Today, childId));

        /// <summary>
        /// Read, change and save are three separate Run calls on the same phone, so the saved day
        /// is the one just read.
        /// </summary>
        private static void Log(Phone phone, string childId, Action<DailyChildEvent> change)
        {
            var day = Today(phone, childId);
            change(day);
            phone.Run(() => phone.Resolve<IDailyChildEventRepository>().CreateOrUpdate(day));
        }

        private static async Task Until(Func<bool> condition)
        {
            // At most 1000 checks 10 ms apart, about 10 s; on timeout it returns quietly and the
            // caller's next step fails instead.
            for (var i = 0; i < 1000 && !condition(); i++)
            {
                await Task.Delay(10);
            }
        }
    }
}
