// Stand-in for Xamarin.Facebook.Login.Android and Xamarin.Facebook.Core: Facebook login and the Graph "me" request, with the stand-in device's account.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json;
using Android;
using Android.App;
using Android.Content;

namespace Xamarin.Facebook
{
    public interface ICallbackManager
    {
        bool OnActivityResult(int requestCode, int resultCode, Intent data);
    }

    public interface IFacebookCallback
    {
        void OnCancel();

        void OnError(FacebookException error);

        void OnSuccess(Java.Lang.Object result);
    }

    public static class CallbackManagerFactory
    {
        public static ICallbackManager Create() => new CallbackManager();
    }

    /// <summary>
    /// Passes each activity result to the handler registered for its request code.
    /// </summary>
    internal sealed class CallbackManager : ICallbackManager
    {
        private readonly Dictionary<int, Action<int, Intent>> _handlers = new Dictionary<int, Action<int, Intent>>();

        internal void Register(int requestCode, Action<int, Intent> handler) => _handlers[requestCode] = handler;

        public bool OnActivityResult(int requestCode, int resultCode, Intent data)
        {
            if (!_handlers.TryGetValue(requestCode, out var handler))
            {
                return false;
            }

            handler(resultCode, data);
            return true;
        }
    }

    public class FacebookException : Java.Lang.RuntimeException
    {
        public FacebookException(string message) : base(message)
        {
        }
    }

    /// <summary>
    /// The signed-in user's token, kept on the device until log-out, as the SDK keeps it.
    /// </summary>
    public sealed class AccessToken : Java.Lang.Object
    {
        private const string TokenFile = "facebook";
        private readonly Dictionary<string, string> _values;

        private AccessToken(Dictionary<string, string> values)
        {
            _values = values;
        }

        /// <summary>
        /// Each get reads the kept file anew and builds a new token object, where the SDK holds the
        /// current token in memory, so two gets here never give the same instance.
        /// </summary>
        public static AccessToken CurrentAccessToken
        {
            get
            {
                var values = DeviceAccount.Load(TokenFile);
                return values == null ? null : new AccessToken(values);
            }
            set => DeviceAccount.Save(TokenFile, value?._values);
        }

        public string Token => _values["Token"];

        public bool IsExpired => DateTimeOffset.UtcNow.ToUnixTimeSeconds() >= long.Parse(_values["Expires"], CultureInfo.InvariantCulture);

        internal string UserId => _values["UserId"];

        internal IEnumerable<string> Permissions => _values["Permissions"].Split(',');

        /// <summary>
        /// A new token for the device's account with the permissions asked for, valid for 60 days: an
        /// unsigned JWT naming the user, as the server stand-in cannot ask Facebook whose it is.
        /// </summary>
        internal static AccessToken Issue(IEnumerable<string> permissions) => new AccessToken(new Dictionary<string, string>
        {
            ["Token"] = DeviceAccount.UnsignedJwt(new { sub = DeviceAccount.Id("facebook"), jti = DeviceAccount.NewSecret() }),
            ["UserId"] = DeviceAccount.Id("facebook"),
            ["Permissions"] = string.Join(",", permissions),
            ["Expires"] = DateTimeOffset.UtcNow.AddDays(60).ToUnixTimeSeconds().ToString(CultureInfo.InvariantCulture),
        });
    }

    public sealed class GraphRequest : Java.Lang.Object
    {
        private readonly AccessToken _accessToken;
        private readonly string _graphPath;

        public GraphRequest(AccessToken accessToken, string graphPath)
        {
            _accessToken = accessToken;
            _graphPath = graphPath;
        }

        /// <summary>
        /// Answers "me" with the fields asked for (email only with that permission); the user has
        /// no profile picture, so picture is the silhouette.
        /// </summary>
        public GraphResponse ExecuteAndWait()
        {
            if (_accessToken == null || _accessToken.IsExpired)
            {
                return new GraphResponse(null, new FacebookRequestError("Error validating access token."));
            }

            var parts = _graphPath.Split('?');
            if (parts[0] != "me")
            {
                return new GraphResponse(null, new FacebookRequestError("Unknown path components: /" + parts[0]));
            }

            var fields = parts.Length > 1 && parts[1].StartsWith("fields=")
                ? parts[1].Substring("fields=".Length).Split(',').Select(f => f.Split('.')[0])
                : new[] { "id", "name" };
            var user = new Dictionary<string, object>
            {
                ["id"] = _accessToken.UserId,
                ["first_name"] = DeviceAccount.Name,
                ["last_name"] = "",
                ["name"] = DeviceAccount.Name,
                ["picture"] = new { data = new { is_silhouette = true, url = "" } },
            };
            if (_accessToken.Permissions.Contains("email"))
            {
                user["email"] = DeviceAccount.Email;
            }

            var answer = fields.Where(user.ContainsKey).Distinct().ToDictionary(f => f, f => user[f]);
            return new GraphResponse(JsonSerializer.Serialize(answer), null);
        }
    }

    public sealed class GraphResponse : Java.Lang.Object
    {
        internal GraphResponse(string rawResponse, FacebookRequestError error)
        {
            RawResponse = rawResponse;
            Error = error;
        }

        public string RawResponse { get; }

        public FacebookRequestError Error { get; }
    }

    public sealed class FacebookRequestError : Java.Lang.Object
    {
        internal FacebookRequestError(string message)
        {
            Exception = new FacebookException(message);
        }

        public FacebookException Exception { get; }
    }
}

namespace Xamarin.Facebook.Login
{
    public sealed class LoginManager : Java.Lang.Object
    {
        /// <summary>
        /// The SDK's request code for its login activity.
        /// </summary>
        private const int LoginRequestCode = 64206;

        private LoginManager()
        {
        }

        public static LoginManager Instance { get; } = new LoginManager();

        /// <summary>
        /// Ok with a token signs in and reports success; Canceled reports a cancel.
        /// </summary>
        public void RegisterCallback(ICallbackManager callbackManager, IFacebookCallback callback) =>
            ((CallbackManager)callbackManager).Register(LoginRequestCode, (resultCode, data) =>
            {
                if (resultCode == (int)Result.Ok && data?.Result is AccessToken token)
                {
                    AccessToken.CurrentAccessToken = token;
                    // Success hands over the AccessToken itself; the SDK hands its callback a
                    // LoginResult that holds the token along with the granted and declined
                    // permissions.
                    callback.OnSuccess(token);
                }
                else if (resultCode == (int)Result.Canceled)
                {
                    callback.OnCancel();
                }
                else
                {
                    callback.OnError(new FacebookException("Login failed"));
                }
            });

        public void LogInWithReadPermissions(Activity activity, ICollection<string> permissions) =>
            activity.StartActivityForResult(new Intent { Answer = () => new Intent { Result = AccessToken.Issue(permissions) } }, LoginRequestCode);

        /// <summary>
        /// Only the kept token is deleted; the SDK's log-out also clears the current profile.
        /// </summary>
        public void LogOut() => AccessToken.CurrentAccessToken = null;
    }
}
