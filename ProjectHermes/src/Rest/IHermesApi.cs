/*
 * Describes the backend HTTP endpoints as a Refit interface; Refit generates the client, building
 * each request from the route template and the parameter attributes. Body parameters are
 * serialized as the request content, and the caller supplies the X-ZUMO-AUTH header value on each
 * call. Each CancellationToken aborts the request it is passed to. Every method returns a Task of
 * a response type nested in a Common.Messages class.
 */
using System.Threading;
using System.Threading.Tasks;
using ProjectHermes.Common.Messages.Enums;
using Refit;
using VelriVik.Mobile.InAppPurchase.Common;

namespace ProjectHermes.Rest
{
    public interface IHermesApi
    {
        #region Client
        /// <summary>
        /// Body(true) asks Refit to buffer the serialized body before sending, so the request
        /// carries a known content length instead of being streamed.
        /// </summary>
        [Post("/api/client/sync")]
        Task<Common.Messages.ClientSync.Response> ClientSync([Body(true)] Common.Messages.ClientSync.Request request, [Header("X-ZUMO-AUTH")] string authHeader, CancellationToken cancellationToken);

        [Post("/api/client/linkaccount")]
        Task<Common.Messages.LinkAccount.Response> LinkAccount([Body(true)] Common.Messages.LinkAccount.Request request, [Header("X-ZUMO-AUTH")] string authHeader, CancellationToken cancellationToken);
        #endregion

        #region Profile
        [Post("/api/profile/sync")]
        Task<Common.Messages.ProfileSync.Response> SyncProfile([Body(true)] Common.Messages.ProfileSync.Request request, [Header("X-ZUMO-AUTH")] string authHeader, CancellationToken cancellationToken);

        [Get("/api/profile")]
        Task<Common.Messages.RetrieveProfile.Response> RetrieveProfile([Header("X-ZUMO-AUTH")] string authHeader, CancellationToken cancellationToken);
        #endregion

        #region Storage
        /// <summary>
        /// The enum and the file name fill the route placeholders by matching parameter names, so
        /// renaming a parameter breaks the route. Refit URL-encodes the values. Neither blob
        /// endpoint takes the auth header.
        /// </summary>
        [Get("/api/blob/signature/createwrite/{blobContainerType}/{fileName}")]
        Task<Common.Messages.CreateBlobWriteSignature.Response> GetBlobWriteAccessSignature(BlobContainerType blobContainerType, string fileName, CancellationToken cancellationToken);

        [Get("/api/blob/signature/createread/{blobContainerType}")]
        Task<Common.Messages.CreateBlobReadSignature.Response> GetBlobReadAccessSignature(BlobContainerType blobContainerType, CancellationToken cancellationToken);
        #endregion

        #region InAppPurchase
        [Post("/api/inapppurchase/verify")]
        Task<Common.Messages.InAppPurchaseVerification.Response> VerifyInAppPurchase([Body(true)] InAppPurchaseValidationRequest inAppPurchaseValidationRequest, [Header("X-ZUMO-AUTH")] string authHeader, CancellationToken cancellationToken);

        [Post("/api/inapppurchase/associate")]
        Task<Common.Messages.AssociateInAppPurchase.Response> AssociateInAppPurchase([Body(true)] Common.Messages.AssociateInAppPurchase.Request inAppPurchaseRequest, [Header("X-ZUMO-AUTH")] string authHeader, CancellationToken cancellationToken);
        #endregion

        #region PushNotification
        [Post("/api/pushnotification/register")]
        Task<Common.Messages.PushNotificationRegister.Response> PushNotificationRegister([Body(true)] Common.Messages.PushNotificationRegister.Request registerRequest, [Header("X-ZUMO-AUTH")] string authHeader, CancellationToken cancellationToken);

        [Post("/api/pushnotification/unregister")]
        Task<Common.Messages.PushNotificationUnregister.Response> PushNotificationUnregister([Body(true)] Common.Messages.PushNotificationUnregister.Request unregisterRequest, [Header("X-ZUMO-AUTH")] string authHeader, CancellationToken cancellationToken);
        #endregion

        #region Auth
        /// <summary>
        /// Neither parameter appears in the route, so Refit sends both as query-string values named
        /// by AliasAs; authCode therefore goes out as code.
        /// </summary>
        [Get("/api/auth/apple/tokenExchange")]
        Task<Common.Messages.AppleAuthTokenExchange.Response> ExchangeAppleToken([AliasAs("authenticationFlow")] AuthenticationFlow authenticationFlow, [AliasAs("code")] string authCode, CancellationToken cancellationToken);
        #endregion
    }
}
