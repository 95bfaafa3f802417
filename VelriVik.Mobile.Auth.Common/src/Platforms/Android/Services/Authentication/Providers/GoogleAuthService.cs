/*
 * Wraps Google Play Services sign-in on Android behind IGoogleAuthService. Initialize builds the
 * sign-in client and must run before Login or Logout, because both dereference it. Login starts
 * the sign-in intent and returns a task held in a static TaskCompletionSource. The activity passes
 * its results to HandleActivityResult, which completes that task or, through ProcessFailedSignIn,
 * cancels or faults it. Session state and the profile come from the last signed-in account, read
 * again on each access.
 */
using Android.App;
using Android.Content;
using Android.Gms.Auth.Api.SignIn;
using Android.Gms.Common.Apis;

using Java.Interop;

using Xamarin.Essentials;

using VelriVik.Mobile.Auth.Common.Shared.Services.Authentication.Providers;

[assembly: Xamarin.Forms.Dependency(typeof(VelriVik.Mobile.Auth.Common.Platforms.Android.Services.Authentication.Providers.GoogleAuthService))]

namespace VelriVik.Mobile.Auth.Common.Platforms.Android.Services.Authentication.Providers
{
    using Common = VelriVik.Mobile.Auth.Common.Shared.Localisation.Common;

    [Xamarin.Forms.Internals.Preserve(AllMembers = true)]
    public class GoogleAuthService : IGoogleAuthService
    {
        /// <summary>
        /// Tags the sign-in activity so HandleActivityResult can ignore results meant for other
        /// activities.
        /// </summary>
        private const int RequestCode = 2802;
        /// <summary>
        /// Static because HandleActivityResult is static, and each Login replaces it.
        /// </summary>
        private static System.Threading.Tasks.TaskCompletionSource<bool> _loginTaskCompletionSource = new ();

        private GoogleSignInClient? _googleSignInClient;

        public void Initialize(string serverClientId, string clientId)
        {
            // Requests both the ID token and the server auth code for the server client ID, plus
            // the email so the profile can include it.
            var signInOptions = new GoogleSignInOptions.Builder(GoogleSignInOptions.DefaultSignIn)
                .RequestIdToken(serverClientId)
                .RequestServerAuthCode(serverClientId)
                .RequestEmail()
                .Build();

            _googleSignInClient = GoogleSignIn.GetClient(Context, signInOptions);
        }

        public bool IsLoggedIn => GoogleSignIn.GetLastSignedInAccount(Context) is not null;
        /// <summary>
        /// Fetches the account a second time. If it is gone by then, the result is false rather
        /// than an exception.
        /// </summary>
        public bool IsIdTokenExpired => IsLoggedIn && (GoogleSignIn.GetLastSignedInAccount(Context)?.IsExpired ?? false);
        public string IdToken => GoogleSignIn.GetLastSignedInAccount(Context)?.IdToken ?? "";
        public string ServerAuthCode => GoogleSignIn.GetLastSignedInAccount(Context)?.ServerAuthCode ?? "";

        private static Context Context => Platform.CurrentActivity ?? Platform.AppContext;

        public System.Threading.Tasks.Task Login()
        {
            // StartActivityForResult needs an Activity, so when the context has fallen back to the
            // application context this throws.
            if (Context is not Activity activity)
                throw new System.Exception("GoogleAuthService (Android) - Context is not an Activity");

            _loginTaskCompletionSource = new System.Threading.Tasks.TaskCompletionSource<bool>();

            // Launches on the main thread. The returned task completes only when
            // HandleActivityResult runs with this request code.
            MainThread.BeginInvokeOnMainThread(() => activity.StartActivityForResult(_googleSignInClient!.SignInIntent, RequestCode));

            return _loginTaskCompletionSource.Task;
        }

        public void Logout()
        {
            // SignOut is posted to the main thread and not awaited, so IsLoggedIn may still read
            // true right after Logout returns.
            if (IsLoggedIn)
                MainThread.BeginInvokeOnMainThread(() => _googleSignInClient!.SignOut());
        }

        public AuthProfile RetrieveUserProfile()
        {
            if (!IsLoggedIn)
                throw new System.Exception("GoogleAuthService (Android) - Unable to Retrieve Android User Profile (Not Signed In)");

            var userAccount = GoogleSignIn.GetLastSignedInAccount(Context);

            // Covers the account disappearing after the IsLoggedIn check.
            return userAccount is not null ? ConvertToAuthProfile(userAccount) : throw new System.Exception("GoogleAuthService (Android) - Unable to Retrieve Android User Profile (Last Signed In Account Null)");
        }

        public static void HandleActivityResult(int requestCode, global::Android.App.Result resultCode, global::Android.Content.Intent? data)
        {
            if (requestCode != RequestCode)
                return;

            var task = GoogleSignIn.GetSignedInAccountFromIntent(data);

            if (!task.IsSuccessful)
            {
                // When the failed task carries no ApiException, one with an internal-error status
                // is built so the failure still maps to a message.
                var apiException = task?.Exception?.JavaCast<ApiException>() ?? new ApiException(Statuses.ResultInternalError);

                ProcessFailedSignIn(apiException);
            }
            else
                _loginTaskCompletionSource.TrySetResult(true);
        }

        /// <summary>
        /// A null photo URL becomes an empty string, and the other fields are copied as returned.
        /// </summary>
        private static AuthProfile ConvertToAuthProfile(GoogleSignInAccount userAccount) => new (AuthProvider.Google, userAccount.Id, userAccount.GivenName, userAccount.FamilyName, userAccount.DisplayName, userAccount.Email, userAccount.PhotoUrl?.ToString() ?? string.Empty);

        /// <summary>
        /// Each listed status code picks a localized message and faults the login task, with the
        /// ApiException as the inner exception. Code 12501 cancels the task instead, and any other
        /// code uses the unknown-error message.
        /// </summary>
        private static void ProcessFailedSignIn(ApiException apiException)
        {
            string exceptionMessage;

            switch (apiException.StatusCode)
            {
                case 8:
                    exceptionMessage = Common.GoogleInternalError;
                    break;
                case 17:
                    exceptionMessage = Common.GoogleApiNotConnected;
                    break;
                case 7:
                    exceptionMessage = Common.GoogleNetworkError;
                    break;
                case 5:
                    exceptionMessage = Common.GoogleInvalidAccount;
                    break;
                case 4:
                    exceptionMessage = Common.GoogleSignInRequired;
                    break;
                case 12500:
                    exceptionMessage = Common.GoogleSignInFailed;
                    break;
                case 12501:
                    _loginTaskCompletionSource.TrySetCanceled();
                    return;
                default:
                    exceptionMessage = Common.GoogleUnknownError;
                    break;
            }

            _loginTaskCompletionSource.TrySetException(new System.Exception(exceptionMessage, apiException));
        }
    }
}
