using System.Text.Json.Serialization;

namespace VelriVik.Mobile.InAppPurchase.Common.iOS.Notifications
{
    /// <summary>
    /// One element of Apple's unified_receipt.latest_receipt_info: one in-app purchase
    /// transaction. Apple sends every value as text; dates in milliseconds since 1970.
    /// </summary>
    public class LatestReceiptInfo
    {
        // Only when the transaction was refunded or revoked.
        [JsonPropertyName("cancellation_date_ms")]
        public string CancellationDateMs { get; set; } = "";
        // Only for auto-renewable subscriptions.
        [JsonPropertyName("expires_date_ms")]
        public string ExpiresDateMs { get; set; } = "";
        [JsonPropertyName("is_trial_period")]
        public string IsTrialPeriod { get; set; } = "";
        [JsonPropertyName("original_transaction_id")]
        public string OriginalTransactionId { get; set; } = "";
        [JsonPropertyName("product_id")]
        public string ProductId { get; set; } = "";
        [JsonPropertyName("purchase_date_ms")]
        public string PurchaseDateMs { get; set; } = "";
        [JsonPropertyName("quantity")]
        public string Quantity { get; set; } = "";
        [JsonPropertyName("transaction_id")]
        public string TransactionId { get; set; } = "";
    }
}
