/*
 * Holds the fields of an Android purchase receipt, each mapped by JsonPropertyName to its
 * camelCase JSON key so System.Text.Json can read or write it; strings default to empty rather
 * than null.
 */
using System.Text.Json.Serialization;

namespace VelriVik.Mobile.InAppPurchase.Common.Android.InAppPurchases
{
    public class AndroidInAppPurchaseReceipt
    {
        [JsonPropertyName("orderId")]
        public string OrderId { get; set; } = "";
        [JsonPropertyName("packageName")]
        public string PackageName { get; set; } = "";
        [JsonPropertyName("productId")]
        public string ProductId { get; set; } = "";
        [JsonPropertyName("developerPayload")]
        public string DeveloperPayload { get; set; } = "";
        [JsonPropertyName("purchaseTime")]
        public long PurchaseTime { get; set; }
        /// <summary>
        /// Kept as a raw int, not the library's PurchaseState enum.
        /// </summary>
        [JsonPropertyName("purchaseState")]
        public int PurchaseState { get; set; }
        [JsonPropertyName("purchaseToken")]
        public string PurchaseToken { get; set; } = "";
        [JsonPropertyName("acknowledged")]
        public bool Acknowledged { get; set; }
    }
}
