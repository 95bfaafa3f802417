using System.Text.Json.Serialization;

namespace VelriVik.Mobile.InAppPurchase.Common.iOS.Notifications
{
    /// <summary>
    /// One element of Apple's unified_receipt.pending_renewal_info: the renewal state of an
    /// auto-renewable subscription. Apple sends every value as text, e.g. "0" and "1".
    /// </summary>
    public class PendingRenewalInfo
    {
        [JsonPropertyName("auto_renew_product_id")]
        public string AutoRenewProductId { get; set; } = "";
        [JsonPropertyName("auto_renew_status")]
        public string AutoRenewStatus { get; set; } = "";
        // Only for an expired subscription.
        [JsonPropertyName("expiration_intent")]
        public string ExpirationIntent { get; set; } = "";
        // Only for an expired subscription.
        [JsonPropertyName("is_in_billing_retry_period")]
        public string IsInBillingRetryPeriod { get; set; } = "";
        [JsonPropertyName("original_transaction_id")]
        public string OriginalTransactionId { get; set; } = "";
        [JsonPropertyName("product_id")]
        public string ProductId { get; set; } = "";
    }
}
