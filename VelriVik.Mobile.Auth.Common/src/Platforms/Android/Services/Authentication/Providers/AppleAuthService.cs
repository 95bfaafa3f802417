/*
 * Keeps an Apple sign-in session on Android in Xamarin.Essentials SecureStorage. The profile is
 * stored as JSON and each token under its own key. Signing in is handed to AppleWebAuthService,
 * and Login saves what it returns, then reloads all four entries so the in-memory profile and
 * tokens match storage. The constructor starts that same load. Logout deletes the entries and
 * resets memory to a profile whose provider is None, which is what IsLoggedIn tests.
 */
using System;
using System.Text.Json;
using System.Threading.Tasks;

using Xamarin.Essentials;

using VelriVik.Common.Attributes;
using VelriVik.Common.Authentication;
using VelriVik.Common.TaskMonitor;

using VelriVik.Mobile.Auth.Common.Shared.Services.Authentication.Providers;

[assembly: Xamarin.Forms.Dependency(typeof(VelriVik.Mobile.Auth.Common.Platforms.Android.Services.Authentication.Providers.AppleAuthService))]

namespace VelriVik.Mobile.Auth.Common.Platforms.Android.Services.Authentication.Providers
{
    [Preserve(AllMembers = true)]
    public class AppleAuthService : IAppleAuthService
    {
        /// <summary>
        /// These are the storage keys. Renaming any of them leaves values saved under the old name
        /// unread, so LoadProfileData would see those entries as absent.
        /// </summary>
        private const string AppleAuthProfileKey = "AppleAuthProfileKey";
        private const string AppleAuthIdTokenKey = "AppleAuthIdTokenKey";
        private const string AppleAuthRefreshTokenKey = "AppleAuthRefreshTokenKey";
        private const string AppleAuthAccessTokenKey = "AppleAuthAccessTokenKey";

        private AuthProfile _authProfile;

        public AppleAuthService()
        {
            _authProfile = new AuthProfile();

            IdToken = "";
            RefreshToken = "";
            AccessToken = "";

            // Until this load finishes, the tokens read as empty and the profile is a default
            // AuthProfile.
            TaskMonitor.Create(LoadProfileData);
        }

        public IAppleWebAuthService AppleWebAuthService { get; set; }
        public Func<string, System.Threading.Tasks.Task<(string refreshToken, string accessToken)>> ExchangeAuthCodeTokenFunc { get; set; }

        /// <summary>
        /// Runs the four reads at once. A blank stored profile becomes the None profile, and stored
        /// JSON that deserializes to null becomes a default AuthProfile. Tokens take the read
        /// values as they are, so an absent key can leave a token null rather than empty.
        /// </summary>
        private async System.Threading.Tasks.Task LoadProfileData()
        {
            var profileTask = SecureStorage.GetAsync(AppleAuthProfileKey);
            var idTokenTask = SecureStorage.GetAsync(AppleAuthIdTokenKey);
            var refreshTokenTask = SecureStorage.GetAsync(AppleAuthRefreshTokenKey);
            var accessTokenTask = SecureStorage.GetAsync(AppleAuthAccessTokenKey);

            await System.Threading.Tasks.Task.WhenAll(profileTask, idTokenTask, refreshTokenTask, accessTokenTask);

            _authProfile = !string.IsNullOrWhiteSpace(profileTask.Result) ? JsonSerializer.Deserialize<AuthProfile>(profileTask.Result) ?? new AuthProfile() : new AuthProfile(AuthProvider.None, "", "", "", "", "", "");

            IdToken = idTokenTask.Result;
            RefreshToken = refreshTokenTask.Result;
            AccessToken = accessTokenTask.Result;
        }

        public bool IsUsingWebAuth => true;
        public bool IsLoggedIn => _authProfile.AuthProvider != AuthProvider.None;
        /// <summary>
        /// Decodes the ID token only when signed in, so a signed-out service never parses its empty
        /// token.
        /// </summary>
        public bool IsIdTokenExpired => IsLoggedIn && JsonWebTokenDecoder.Decode(IdToken).IsExpired;
        public string IdToken { get; private set; }
        public string RefreshToken { get; private set; }
        public string AccessToken { get; private set; }

        public async System.Threading.Tasks.Task<AuthProfile?> Login()
        {
            if (AppleWebAuthService is not null)
            {
                var (authProfile, idToken, refreshToken, accessToken) = await AppleWebAuthService.Login();

                // Saving and then reloading means a blank token from this login keeps the earlier
                // stored one. For example, an empty refreshToken leaves the previous refresh token
                // in storage, and LoadProfileData restores it.
                await SaveProfileInformation(authProfile, idToken, refreshToken, accessToken);
                await LoadProfileData();

                return authProfile;
            }

            // Without a web auth service nothing is stored, and the caller gets a default profile
            // rather than null.
            return new AuthProfile();
        }

        public void Logout()
        {
            SecureStorage.Remove(AppleAuthProfileKey);
            SecureStorage.Remove(AppleAuthIdTokenKey);
            SecureStorage.Remove(AppleAuthRefreshTokenKey);
            SecureStorage.Remove(AppleAuthAccessTokenKey);

            _authProfile = new AuthProfile(AuthProvider.None, "", "", "", "", "", "");

            IdToken = "";
            RefreshToken = "";
            AccessToken = "";
        }

        /// <summary>
        /// Returns the cached profile without reading storage. It reflects the most recent load,
        /// login or logout.
        /// </summary>
        public Task<AuthProfile> RetrieveUserProfile() => System.Threading.Tasks.Task.FromResult(_authProfile);

        /// <summary>
        /// Writes only values that are present. A null profile or a blank token skips its key and
        /// leaves any stored value in place.
        /// </summary>
        private static async System.Threading.Tasks.Task SaveProfileInformation(AuthProfile? authProfile, string idToken, string refreshToken, string accessToken)
        {
            if (authProfile is not null)
                await SecureStorage.SetAsync(AppleAuthProfileKey, JsonSerializer.Serialize(authProfile));
            if (!string.IsNullOrWhiteSpace(idToken))
                await SecureStorage.SetAsync(AppleAuthIdTokenKey, idToken);
            if (!string.IsNullOrWhiteSpace(refreshToken))
                await SecureStorage.SetAsync(AppleAuthRefreshTokenKey, refreshToken);
            if (!string.IsNullOrWhiteSpace(accessToken))
                await SecureStorage.SetAsync(AppleAuthAccessTokenKey, accessToken);
        }
    }
}
