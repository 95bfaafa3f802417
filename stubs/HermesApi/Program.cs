// Stand-in for the Hermes server (Azure Functions behind App Service authentication): serves every route of
// IHermesApi and IEasyAuthApi on 127.0.0.1, keeping what it is sent in HermesStore, and Apple's sign-in page.
// Options: --port N, --store file.json, --blobConnectionString "...;AccountName=..;AccountKey=..;BlobEndpoint=..",
// --blobContainer photos, --cdnHostName host, --sessionSeconds 3600, --refreshWindowSeconds 259200.
using System;
using System.Linq;
using System.Threading.Tasks;
using FluentValidation.Results;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.IdentityModel.JsonWebTokens;
using ProjectHermes.Common.Messages;
using ProjectHermes.Common.Messages.Enums;
using VelriVik.Mobile.InAppPurchase.Common;

namespace HermesApi
{
    public static class Program
    {
        private const string SessionHeader = "X-ZUMO-AUTH";
        private const string SessionItem = "HermesApi.Session";
        private const string AppleCallbackUri = "nuborntracker://appleauth";

        public static void Main(string[] args)
        {
            var builder = WebApplication.CreateBuilder(args);
            var configuration = builder.Configuration;
            if (!string.IsNullOrWhiteSpace(configuration["port"]))
            {
                builder.WebHost.UseUrls($"http://127.0.0.1:{configuration["port"]}");
            }

            var app = builder.Build();
            var store = new HermesStore(configuration["store"]);
            var sessions = new SessionTokens(TimeSpan.FromSeconds(configuration.GetValue("sessionSeconds", 3600)),
                                             TimeSpan.FromSeconds(configuration.GetValue("refreshWindowSeconds", 259200)));
            var blobs = string.IsNullOrWhiteSpace(configuration["blobConnectionString"])
                ? null
                : new BlobSignatures(configuration["blobConnectionString"], configuration["blobContainer"] ?? "photos", configuration["cdnHostName"] ?? "");

            MapEasyAuth(app, sessions);
            MapHermesApi(app, store, sessions, blobs);
            app.Run();
        }

        #region EasyAuth

        private static void MapEasyAuth(WebApplication app, SessionTokens sessions)
        {
            app.MapPost("/.auth/login/google", (ProviderLoginRequest request) => Login(sessions, "google", request.AuthorizationCode));
            app.MapPost("/.auth/login/facebook", (ProviderLoginRequest request) => Login(sessions, "facebook", request.AccessToken));
            app.MapPost("/.auth/login/apple", (ProviderLoginRequest request) => Login(sessions, "apple", string.IsNullOrWhiteSpace(request.IdToken) ? request.AuthorizationCode : request.IdToken));
            app.MapPost("/.auth/login/appleweb", (ProviderLoginRequest request) => Login(sessions, "apple", string.IsNullOrWhiteSpace(request.IdToken) ? request.AuthorizationCode : request.IdToken));

            app.MapGet("/.auth/refresh", async (HttpRequest request) =>
            {
                var token = await sessions.Read(request.Headers[SessionHeader], true);
                return token == null
                    ? Results.Unauthorized()
                    : TokenResponse(sessions.Issue(token.Subject, token.GetPayloadValue<string>("idp"), token.GetPayloadValue<string>("sid")), token.Subject);
            });

            app.MapPost("/.auth/logout", async (HttpRequest request) =>
            {
                var token = await sessions.Read(request.Headers[SessionHeader], true);
                if (token == null)
                {
                    return Results.Unauthorized();
                }

                sessions.LogOut(token);
                return Results.Ok();
            });
        }

        private static IResult Login(SessionTokens sessions, string provider, string providerToken)
        {
            // Any non-empty provider token is accepted without asking the provider. App Service
            // authentication checks the token with the provider and refuses one the provider
            // rejects.
            if (string.IsNullOrWhiteSpace(providerToken))
            {
                return Results.Unauthorized();
            }

            var userId = sessions.UserIdFromProviderToken(providerToken);
            return TokenResponse(sessions.Issue(userId, provider), userId);
        }

        private static IResult TokenResponse(string sessionToken, string userId)
        {
            return Results.Ok(new { authenticationToken = sessionToken, user = new { userId } });
        }

        #endregion

        private static void MapHermesApi(WebApplication app, HermesStore store, SessionTokens sessions, BlobSignatures blobs)
        {
            // Every route here needs a live session token, as App Service refuses one without it.
            var secured = app.MapGroup("/api").AddEndpointFilter(async (context, next) =>
            {
                var token = await sessions.Read(context.HttpContext.Request.Headers[SessionHeader]);
                if (token == null)
                {
                    return Results.Unauthorized();
                }

                context.HttpContext.Items[SessionItem] = token;
                return await next(context);
            });

            #region Client

            secured.MapPost("/client/sync", (ClientSync.Request request, HttpContext context) =>
            {
                var profile = store.RetrieveProfile(UserId(context));
                if (profile == null || !profile.HasPremiumAccess)
                {
                    return Results.Problem(detail: "Sync needs a Premium account", statusCode: StatusCodes.Status403Forbidden);
                }

                var validation = new ClientSync.Validator().Validate(request);
                return validation.IsValid ? Results.Ok(store.Sync(profile.AccountId, request)) : Invalid(validation);
            });

            secured.MapPost("/client/linkaccount", (LinkAccount.Request request, HttpContext context) =>
            {
                var validation = new LinkAccount.Validator().Validate(request);
                return validation.IsValid ? Results.Ok(new LinkAccount.Response(store.LinkAccount(UserId(context), request.AccountId))) : Invalid(validation);
            });

            #endregion

            #region Profile

            secured.MapPost("/profile/sync", (ProfileSync.Request request, HttpContext context) =>
            {
                if (request.Profile == null)
                {
                    return Results.Problem(detail: "The profile cannot be empty", statusCode: StatusCodes.Status400BadRequest);
                }

                return Results.Ok(new ProfileSync.Response { Profile = store.SyncProfile(UserId(context), Session(context).GetPayloadValue<string>("idp"), request.Profile) });
            });

            secured.MapGet("/profile", (HttpContext context) =>
            {
                var profile = store.RetrieveProfile(UserId(context));
                return profile == null
                    ? Results.Problem(detail: "The profile has not been synced", statusCode: StatusCodes.Status404NotFound)
                    : Results.Ok(new RetrieveProfile.Response { Profile = profile });
            });

            #endregion

            #region Storage

            app.MapGet("/api/blob/signature/createwrite/{blobContainerType}/{fileName}", async (string blobContainerType, string fileName) =>
            {
                if (blobs == null)
                {
                    return NoBlobStorage();
                }

                var validation = new CreateBlobWriteSignature.Validator().Validate(new CreateBlobWriteSignature.Request { BlobContainerType = ParseContainerType(blobContainerType), FileName = fileName });
                return validation.IsValid ? Results.Ok(await blobs.CreateWrite(fileName)) : Invalid(validation);
            });

            app.MapGet("/api/blob/signature/createread/{blobContainerType}", (string blobContainerType) =>
            {
                if (blobs == null)
                {
                    return NoBlobStorage();
                }

                var validation = new CreateBlobReadSignature.Validator().Validate(new CreateBlobReadSignature.Request { BlobContainerType = ParseContainerType(blobContainerType) });
                return validation.IsValid ? Results.Ok(blobs.CreateRead()) : Invalid(validation);
            });

            #endregion

            #region InAppPurchase

            // The app sends an empty session header here when logged out; a token that is sent must be live.
            app.MapPost("/api/inapppurchase/verify", async (InAppPurchaseValidationRequest request, HttpRequest httpRequest) =>
            {
                var header = (string)httpRequest.Headers[SessionHeader];
                var token = await sessions.Read(header);
                if (!string.IsNullOrWhiteSpace(header) && token == null)
                {
                    return Results.Unauthorized();
                }

                store.AddPurchase(new Purchase { UserId = token?.Subject ?? request.UserId, ProductId = request.InAppPurchaseProductId, TransactionId = request.TransactionId, PurchaseToken = request.PurchaseToken, ApplicationId = request.ApplicationId });
                return Results.Ok(new InAppPurchaseVerification.Response(false));
            });

            secured.MapPost("/inapppurchase/associate", (AssociateInAppPurchase.Request request, HttpContext context) =>
            {
                var validation = new AssociateInAppPurchase.Validator().Validate(request);
                if (!validation.IsValid)
                {
                    return Invalid(validation);
                }

                // The app puts the product id in BundleId.
                store.AddPurchase(new Purchase { UserId = UserId(context), ProductId = request.BundleId, TransactionId = request.TransactionId, PurchaseToken = request.PurchaseToken, ApplicationId = request.ApplicationId });
                return Results.Ok(new AssociateInAppPurchase.Response());
            });

            #endregion

            #region PushNotification

            secured.MapPost("/pushnotification/register", (PushNotificationRegister.Request request, HttpContext context) =>
            {
                var validation = new PushNotificationRegister.Validator().Validate(request);
                if (!validation.IsValid)
                {
                    return Invalid(validation);
                }

                store.RegisterInstallation(UserId(context), request);
                return Results.Ok(new PushNotificationRegister.Response());
            });

            secured.MapPost("/pushnotification/unregister", (PushNotificationUnregister.Request request, HttpContext context) =>
            {
                var validation = new PushNotificationUnregister.Validator().Validate(request);
                if (!validation.IsValid)
                {
                    return Invalid(validation);
                }

                store.UnregisterInstallation(UserId(context), request.InstallationId);
                return Results.Ok(new PushNotificationUnregister.Response());
            });

            #endregion

            #region Auth

            app.MapPost("/api/auth/apple/generateUrl", (AppleAuthUrlGenerator.Request request, HttpRequest httpRequest) =>
            {
                var validation = new AppleAuthUrlGenerator.Validator().Validate(request);
                if (!validation.IsValid)
                {
                    return Invalid(validation);
                }

                return Results.Ok(new AppleAuthUrlGenerator.Response($"{httpRequest.Scheme}://{httpRequest.Host}/appleid/authorize?state={Uri.EscapeDataString(request.State)}&nonce={Uri.EscapeDataString(request.Nonce)}"));
            });

            // Stand-in for Apple's sign-in page: it signs in a new Apple user at each visit and sends
            // the browser back with an authorisation code to the token exchange, server directed.
            app.MapGet("/appleid/authorize", (string state) =>
                Results.Redirect($"/api/auth/apple/tokenExchange?authenticationFlow={AuthenticationFlow.ServerDirected}&code={Guid.NewGuid():N}&state={Uri.EscapeDataString(state)}"));

            app.MapGet("/api/auth/apple/tokenExchange", (HttpRequest httpRequest) =>
            {
                var request = new AppleAuthTokenExchange.Request
                {
                    AuthenticationFlow = Enum.TryParse<AuthenticationFlow>(httpRequest.Query["authenticationFlow"], true, out var flow) ? flow : AuthenticationFlow.Unknown,
                    AuthorisationCode = httpRequest.Query["code"].ToString(),
                    State = httpRequest.Query["state"].ToString(),
                };
                var validation = new AppleAuthTokenExchange.Validator().Validate(request);
                if (!validation.IsValid)
                {
                    return Invalid(validation);
                }

                var tokens = sessions.IssueAppleTokens(sessions.UserIdFromProviderToken(request.AuthorisationCode));
                var response = new AppleAuthTokenExchange.Response(AppleCallbackUri, tokens.RefreshToken, tokens.AccessToken, tokens.IdToken);
                return request.AuthenticationFlow == AuthenticationFlow.ServerDirected ? Results.Redirect(response.ResponseUrl) : Results.Ok(response);
            });

            #endregion
        }

        private static JsonWebToken Session(HttpContext context)
        {
            return (JsonWebToken)context.Items[SessionItem];
        }

        private static string UserId(HttpContext context)
        {
            return Session(context).Subject;
        }

        /// <summary>
        /// Routes carry the enum's name (or number); a name the enum lacks reads as Unknown.
        /// </summary>
        private static BlobContainerType ParseContainerType(string value)
        {
            return Enum.TryParse<BlobContainerType>(value, true, out var type) ? type : BlobContainerType.Unknown;
        }

        private static IResult NoBlobStorage()
        {
            return Results.Problem(detail: "No blob storage was given (--blobConnectionString)", statusCode: StatusCodes.Status503ServiceUnavailable);
        }

        private static IResult Invalid(ValidationResult validation)
        {
            return Results.Problem(detail: string.Join(" ", validation.Errors.Select(x => x.ErrorMessage)), statusCode: StatusCodes.Status400BadRequest);
        }
    }

    /// <summary>
    /// The login bodies of IEasyAuthApi: Google's authorizationCode, Facebook's accessToken, Apple's
    /// idToken and authorizationCode.
    /// </summary>
    public class ProviderLoginRequest
    {
        public string AuthorizationCode { get; set; }
        public string AccessToken { get; set; }
        public string IdToken { get; set; }
    }
}
