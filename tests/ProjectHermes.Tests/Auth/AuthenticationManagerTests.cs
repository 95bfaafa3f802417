/*
 * Checks that AuthenticationManager signs in through the provider it is asked for and exposes that
 * provider's token and profile. After Logout it must report no provider. FakeProvider serves as
 * all three providers and signs in at once.
 */
using System;
using System.Threading.Tasks;
using VelriVik.Mobile.Auth.Common.Shared.Services.Authentication;
using VelriVik.Mobile.Auth.Common.Shared.Services.Authentication.Providers;
using Xunit;

namespace ProjectHermes.Tests.Auth
{
    public class AuthenticationManagerTests
    {
        [Fact]
        public async Task Login_GoesThroughTheProviderAskedFor()
        {
            var facebook = new FakeProvider(AuthProvider.Facebook);
            var google = new FakeProvider(AuthProvider.Google);
            var manager = new AuthenticationManager(facebook, google, new FakeProvider(AuthProvider.Apple), "server", "");

            await manager.Login(AuthProvider.Google);

            // Facebook must be untouched, and the manager's token must be the fresh one that
            // Google's Login just made.
            Assert.False(facebook.IsLoggedIn);
            Assert.Equal(AuthProvider.Google, manager.AuthProvider);
            Assert.Equal(google.IdToken, manager.IdToken);
            Assert.Equal("Google-user", (await manager.RetrieveUserProfile()).Id);

            manager.Logout();
            Assert.False(google.IsLoggedIn);
            // After Logout the manager's profile carries AuthProvider.None, and the Google fake is
            // signed out as well.
            Assert.Equal(AuthProvider.None, (await manager.RetrieveUserProfile()).AuthProvider);
        }
    }

    /// <summary>
    /// A provider that signs in at once with a fresh token.
    /// </summary>
    internal class FakeProvider : IFacebookAuthService, IGoogleAuthService, IAppleAuthService
    {
        private readonly AuthProvider _authProvider;

        public FakeProvider(AuthProvider authProvider)
        {
            _authProvider = authProvider;
        }

        public bool IsLoggedIn { get; private set; }
        public bool IsIdTokenExpired => false;
        public string IdToken { get; private set; } = "";
        /// <summary>
        /// Built from IdToken, so each Login also gives a new code.
        /// </summary>
        public string ServerAuthCode => "code-" + IdToken;
        public string RefreshToken => "";
        public string AccessToken => "";
        public bool IsUsingWebAuth => true;
        public IAppleWebAuthService AppleWebAuthService { get; set; }
        public Func<string, Task<(string refreshToken, string accessToken)>> ExchangeAuthCodeTokenFunc { get; set; }

        public void Initialize(string serverClientId, string clientId)
        {
        }

        public Task Login()
        {
            IsLoggedIn = true;
            // A new 32-hex-digit GUID on every Login, so tokens from two logins always differ.
            IdToken = Guid.NewGuid().ToString("N");
            return Task.CompletedTask;
        }

        /// <summary>
        /// The Apple interface's Login returns a profile, so it signs in through the shared Login
        /// and then builds the profile.
        /// </summary>
        async Task<AuthProfile> IAppleAuthService.Login()
        {
            await Login();
            return RetrieveUserProfile();
        }

        public void Logout() => IsLoggedIn = false;

        /// <summary>
        /// The id is the enum name followed by -user, so AuthProvider.Google gives Google-user,
        /// which the test above expects.
        /// </summary>
        public AuthProfile RetrieveUserProfile() => new AuthProfile(_authProvider, _authProvider + "-user", "", "", "", "", "");

        /// <summary>
        /// The Facebook and Apple interfaces ask for the profile as a task, and these wrap the
        /// synchronous method.
        /// </summary>
        Task<AuthProfile> IFacebookAuthService.RetrieveUserProfile() => Task.FromResult(RetrieveUserProfile());

        Task<AuthProfile> IAppleAuthService.RetrieveUserProfile() => Task.FromResult(RetrieveUserProfile());
    }
}
