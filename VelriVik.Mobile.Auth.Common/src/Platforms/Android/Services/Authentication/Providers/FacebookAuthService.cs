/*
 * Wraps the Facebook Android SDK login behind IFacebookAuthService. Login opens the SDK's
 * read-permission login and returns a task held in a static TaskCompletionSource. The hosting
 * activity must pass its results to HandleActivityResult, which feeds the shared CallbackManager,
 * and that manager calls FacebookLoginCallback to complete the task. Session state is read live
 * from the SDK's current access token. RetrieveUserProfile queries the Graph API and maps the JSON
 * into an AuthProfile.
 */
using System.Text.Json.Serialization;
using System.Text.Json;

using Xamarin.Essentials;

using VelriVik.Common.Attributes;

using VelriVik.Mobile.Auth.Common.Shared.Services.Authentication.Providers;

[assembly: Xamarin.Forms.Dependency(typeof(VelriVik.Mobile.Auth.Common.Platforms.Android.Services.Authentication.Providers.FacebookAuthService))]

namespace VelriVik.Mobile.Auth.Common.Platforms.Android.Services.Authentication.Providers
{
    [Preserve(AllMembers = true)]
    public class FacebookAuthService : IFacebookAuthService
    {
        /// <summary>
        /// Static so the nested callback, which holds no instance reference, can complete whichever
        /// login is in flight. Login replaces it on each attempt.
        /// </summary>
        private static System.Threading.Tasks.TaskCompletionSource<bool> _loginTaskCompletionSource = new ();
        /// <summary>
        /// One manager for the process, so the static HandleActivityResult reaches the same
        /// instance the callback is registered on.
        /// </summary>
        private static readonly Xamarin.Facebook.ICallbackManager CallbackManager = Xamarin.Facebook.CallbackManagerFactory.Create();

        public FacebookAuthService()
        {
            Xamarin.Facebook.Login.LoginManager.Instance.RegisterCallback(CallbackManager, new FacebookLoginCallback());
        }

        /// <summary>
        /// Falls back to the application context when no activity is current, and in that case
        /// Login does nothing because it needs an Activity.
        /// </summary>
        private static global::Android.Content.Context Context => Platform.CurrentActivity ?? Platform.AppContext;

        public bool IsLoggedIn => Xamarin.Facebook.AccessToken.CurrentAccessToken is not null;
        public string IdToken => Xamarin.Facebook.AccessToken.CurrentAccessToken?.Token ?? "";
        public bool IsIdTokenExpired => Xamarin.Facebook.AccessToken.CurrentAccessToken is not null && Xamarin.Facebook.AccessToken.CurrentAccessToken.IsExpired;

        public System.Threading.Tasks.Task Login()
        {
            // If already signed in, or if there is no activity or the activity is finishing, this
            // returns a completed task without opening the login UI.
            if (!IsLoggedIn && Context is global::Android.App.Activity activity && !activity.IsFinishing)
            {
                // Replaced before the login starts, so the callback completes this attempt's task
                // and not an earlier one.
                _loginTaskCompletionSource = new System.Threading.Tasks.TaskCompletionSource<bool>();

                activity.RunOnUiThread(() => Xamarin.Facebook.Login.LoginManager.Instance.LogInWithReadPermissions(activity, new[] { "public_profile", "email" }));

                return _loginTaskCompletionSource.Task;
            }

            return System.Threading.Tasks.Task.CompletedTask;
        }

        public void Logout()
        {
            if (IsLoggedIn)
            {
                Xamarin.Facebook.Login.LoginManager.Instance.LogOut();

                // Also clears the SDK's current token, so IsLoggedIn reads false as soon as this
                // returns.
                Xamarin.Facebook.AccessToken.CurrentAccessToken = null;
            }
        }

        public async System.Threading.Tasks.Task<AuthProfile> RetrieveUserProfile()
        {
            if (!IsLoggedIn)
                throw new Java.Lang.Exception("Facebook Auth Manager - Unable to Retrieve Android User Profile (Not Signed In)");

            // ExecuteAndWait blocks, so the request runs on a pool thread. Besides the name fields
            // and email, the field list asks for a picture 512 pixels high.
            var response = await System.Threading.Tasks.Task.Run(() => new Xamarin.Facebook.GraphRequest(Xamarin.Facebook.AccessToken.CurrentAccessToken, "me?fields=id,first_name,last_name,name,email,picture.height(512)").ExecuteAndWait());

            if (string.IsNullOrWhiteSpace(response.RawResponse) || response.Error != null)
                throw new Java.Lang.Exception(response.Error!.Exception);

            // Fields missing from the reply keep the empty defaults in FacebookGraphResponse, so a
            // reply without a picture maps to an empty photo URL. A null result maps to a default
            // AuthProfile.
            var graphResponse = JsonSerializer.Deserialize<FacebookGraphResponse>(response.RawResponse);

            return graphResponse is null ? new AuthProfile() : new AuthProfile(AuthProvider.Facebook, graphResponse.Id, graphResponse.FirstName, graphResponse.LastName, graphResponse.FullName, graphResponse.Email, graphResponse.Picture.Data.Url);
        }

        /// <summary>
        /// Must be called from the activity's OnActivityResult, or the login task never completes.
        /// </summary>
        public static void HandleActivityResult(int requestCode, global::Android.App.Result resultCode, global::Android.Content.Intent? intent) => CallbackManager?.OnActivityResult(requestCode, (int)resultCode, intent);

        private class FacebookLoginCallback : Java.Lang.Object, Xamarin.Facebook.IFacebookCallback
        {
            /// <summary>
            /// The TrySet calls ignore anything after the first outcome. A cancel makes awaiting
            /// callers throw TaskCanceledException.
            /// </summary>
            public void OnCancel() => _loginTaskCompletionSource.TrySetCanceled();
            public void OnError(Xamarin.Facebook.FacebookException fbException) => _loginTaskCompletionSource.TrySetException(fbException);
            public void OnSuccess(Java.Lang.Object result) => _loginTaskCompletionSource.TrySetResult(true);
        }

        /// <summary>
        /// Matches the shape of the Graph API reply, with JSON names following the requested
        /// fields.
        /// </summary>
        [Preserve(AllMembers = true)]
        private class FacebookGraphResponse
        {
            [JsonPropertyName("id")]
            public string Id { get; set; } = "";

            [JsonPropertyName("first_name")]
            public string FirstName { get; set; } = "";

            [JsonPropertyName("last_name")]
            public string LastName { get; set; } = "";

            [JsonPropertyName("name")]
            public string FullName { get; set; } = "";

            [JsonPropertyName("email")]
            public string Email { get; set; } = "";

            [JsonPropertyName("picture")]
            public Picture Picture { get; set; } = new();
        }

        [Preserve(AllMembers = true)]
        private class Picture
        {
            [JsonPropertyName("data")]
            public Data Data { get; set; } = new();
        }

        [Preserve(AllMembers = true)]
        private class Data
        {
            [JsonPropertyName("is_silhouette")]
            public bool IsSilhouette { get; set; }

            [JsonPropertyName("url")]
            public string Url { get; set; } = "";
        }
    }
}
