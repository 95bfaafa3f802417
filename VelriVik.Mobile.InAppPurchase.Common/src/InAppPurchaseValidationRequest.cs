/*
 * Carries what a client sends to have a purchase validated: platform, user, product type, app and
 * product IDs, transaction ID, store token, and whether it is a restore. Each property has a
 * camelCase JSON name, and InAppPurchaseVerificationResponse keeps the request as OriginalRequest.
 */
using VelriVik.Mobile.InAppPurchase.Common.Enums;
using System.Text.Json.Serialization;

namespace VelriVik.Mobile.InAppPurchase.Common
{
    public class InAppPurchaseValidationRequest
    {
        /// <summary>
        /// Lets System.Text.Json create an instance and then fill each property through its setter.
        /// </summary>
        public InAppPurchaseValidationRequest()
        {

        }

        /// <summary>
        /// Copies all eight arguments without checks; a null string argument replaces the
        /// empty-string default.
        /// </summary>
        public InAppPurchaseValidationRequest(OperatingSystem operatingSystem, string userId, PurchaseType purchaseType, string applicationId, string inAppPurchaseProductId, string transactionId, string purchaseToken, bool isRestorePurchase)
        {
            OperatingSystem = operatingSystem;
            UserId = userId;
            PurchaseType = purchaseType;
            ApplicationId = applicationId;
            InAppPurchaseProductId = inAppPurchaseProductId;
            TransactionId = transactionId;
            PurchaseToken = purchaseToken;
            IsRestorePurchase = isRestorePurchase;
        }

        [JsonPropertyName("operatingSystem")]
        public OperatingSystem OperatingSystem { get; set; }
        [JsonPropertyName("userId")]
        public string UserId { get; set; } = "";
        [JsonPropertyName("purchaseType")]
        public PurchaseType PurchaseType { get; set; }
        [JsonPropertyName("applicationId")]
        public string ApplicationId { get; set; } = "";
        [JsonPropertyName("inAppPurchaseProductId")]
        public string InAppPurchaseProductId { get; set; } = "";
        [JsonPropertyName("transactionId")]
        public string TransactionId { get; set; } = "";
        [JsonPropertyName("purchaseToken")]
        public string PurchaseToken { get; set; } = "";
        [JsonPropertyName("isRestorePurchase")]
        public bool IsRestorePurchase { get; set; }
    }
}
