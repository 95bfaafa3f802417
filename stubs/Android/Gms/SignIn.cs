// Stand-in for Xamarin.GooglePlayServices.Auth, .Base and .Tasks: Google sign-in with the stand-in device's account.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Gms.Common.Apis;

namespace Android.Gms.Auth.Api.SignIn
{
    public sealed class GoogleSignInOptions : Java.Lang.Object
    {
        private GoogleSignInOptions(string serverClientId, string authCodeClientId, bool email)
        {
            ServerClientId = serverClientId;
            AuthCodeClientId = authCodeClientId;
            Email = email;
        }

        public static GoogleSignInOptions DefaultSignIn { get; } = new GoogleSignInOptions(null, null, false);

        internal string ServerClientId { get; }

        internal string AuthCodeClientId { get; }

        internal bool Email { get; }

        public sealed class Builder : Java.Lang.Object
        {
            private string _serverClientId;
            private string _authCodeClientId;
            private bool _email;

            public Builder(GoogleSignInOptions googleSignInOptions)
            {
                _serverClientId = googleSignInOptions.ServerClientId;
                _authCodeClientId = googleSignInOptions.AuthCodeClientId;
                _email = googleSignInOptions.Email;
            }

            public Builder RequestIdToken(string serverClientId)
            {
                _serverClientId = serverClientId;
                return this;
            }

            /// <summary>
            /// RequestIdToken and RequestServerAuthCode may name different client ids here, and an
            /// empty id is kept, where the real builder throws on an empty id or on two different
            /// server client ids.
            /// </summary>
            public Builder RequestServerAuthCode(string serverClientId)
            {
                _authCodeClientId = serverClientId;
                return this;
            }

            public Builder RequestEmail()
            {
                _email = true;
                return this;
            }

            public GoogleSignInOptions Build() => new GoogleSignInOptions(_serverClientId, _authCodeClientId, _email);
        }
    }

    public static class GoogleSignIn
    {
        private const string AccountFile = "google";

        /// <summary>
        /// The context is ignored, and each call gives a new client holding the given options.
        /// </summary>
        public static GoogleSignInClient GetClient(Context context, GoogleSignInOptions options) => new GoogleSignInClient(options);

        /// <summary>
        /// The account of the last sign-in, kept on the device until sign-out.
        /// </summary>
        public static GoogleSignInAccount GetLastSignedInAccount(Context context)
        {
            var values = DeviceAccount.Load(AccountFile);
            return values == null ? null : new GoogleSignInAccount(values);
        }

        /// <summary>
        /// Succeeds with the account the sign-in activity handed back; with none, the user
        /// cancelled (status 12501).
        /// </summary>
        public static Android.Gms.Tasks.Task GetSignedInAccountFromIntent(Intent data) =>
            data?.Result is GoogleSignInAccount
                ? new Android.Gms.Tasks.Task(null)
                : new Android.Gms.Tasks.Task(new ApiException(new Statuses(12501)));

        /// <summary>
        /// Signs the device's account in: an ID token (an unsigned JWT, for the client id asked
        /// for) valid for an hour, and a one-off server auth code, each only when asked for. The code is an
        /// unsigned JWT naming the user, as the server stand-in cannot exchange it with Google.
        /// </summary>
        internal static GoogleSignInAccount SignIn(GoogleSignInOptions options)
        {
            var id = DeviceAccount.Id("google");
            var expires = DateTimeOffset.UtcNow.AddHours(1);
            var values = new Dictionary<string, string>
            {
                ["Id"] = id,
                ["GivenName"] = DeviceAccount.Name,
                ["FamilyName"] = "",
                ["DisplayName"] = DeviceAccount.Name,
                ["Email"] = options.Email ? DeviceAccount.Email : null,
                ["ServerAuthCode"] = options.AuthCodeClientId == null ? null : DeviceAccount.UnsignedJwt(new { aud = options.AuthCodeClientId, sub = id, jti = DeviceAccount.NewSecret() }),
                ["Expires"] = expires.ToUnixTimeSeconds().ToString(),
            };
            if (options.ServerClientId != null)
            {
                var claims = new Dictionary<string, object>
                {
                    ["iss"] = "https://accounts.google.com",
                    ["aud"] = options.ServerClientId,
                    ["sub"] = id,
                    ["email"] = values["Email"],
                    ["name"] = DeviceAccount.Name,
                    ["given_name"] = DeviceAccount.Name,
                    ["iat"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds(),
                    ["exp"] = expires.ToUnixTimeSeconds(),
                };
                values["IdToken"] = DeviceAccount.UnsignedJwt(claims);
            }

            DeviceAccount.Save(AccountFile, values);
            return new GoogleSignInAccount(values);
        }

        internal static void SignOut() => DeviceAccount.Save(AccountFile, null);
    }

    public sealed class GoogleSignInClient : Java.Lang.Object
    {
        private readonly GoogleSignInOptions _options;

        internal GoogleSignInClient(GoogleSignInOptions options)
        {
            _options = options;
        }

        /// <summary>
        /// No account chooser is shown: the account is signed in only when the intent's Answer
        /// runs, and the answer intent carries that account in Result.
        /// </summary>
        public Intent SignInIntent => new Intent { Answer = () => new Intent { Result = GoogleSignIn.SignIn(_options) } };

        /// <summary>
        /// Signs out before returning, so the task is already complete and successful, where the
        /// real task completes later.
        /// </summary>
        public Android.Gms.Tasks.Task SignOut()
        {
            GoogleSignIn.SignOut();
            return new Android.Gms.Tasks.Task(null);
        }
    }

    public sealed class GoogleSignInAccount : Java.Lang.Object
    {
        private readonly Dictionary<string, string> _values;

        internal GoogleSignInAccount(Dictionary<string, string> values)
        {
            _values = values;
        }

        public string Id => Value("Id");

        public string GivenName => Value("GivenName");

        public string FamilyName => Value("FamilyName");

        public string DisplayName => Value("DisplayName");

        public string Email => Value("Email");

        public string IdToken => Value("IdToken");

        public string ServerAuthCode => Value("ServerAuthCode");

        /// <summary>
        /// Always null here, where the real account gives the profile photo's URI when the user has
        /// one.
        /// </summary>
        public Android.Net.Uri PhotoUrl => null;

        public bool IsExpired => DateTimeOffset.UtcNow.ToUnixTimeSeconds() >= long.Parse(Value("Expires"));

        private string Value(string key) => _values.TryGetValue(key, out var value) ? value : null;
    }
}

namespace Android.Gms.Common.Apis
{
    public sealed class Statuses : Java.Lang.Object
    {
        internal Statuses(int statusCode)
        {
            StatusCode = statusCode;
        }

        public static Statuses ResultInternalError { get; } = new Statuses(8);

        public int StatusCode { get; }
    }

    public class ApiException : Java.Lang.Exception
    {
        public ApiException(Statuses status) : base(status.StatusCode + ": ")
        {
            StatusCode = status.StatusCode;
        }

        public int StatusCode { get; }
    }
}

namespace Android.Gms.Tasks
{
    public class Task : Java.Lang.Object
    {
        internal Task(Java.Lang.Exception exception)
        {
            Exception = exception;
        }

        public bool IsSuccessful => Exception == null;

        public Java.Lang.Exception Exception { get; }
    }
}
