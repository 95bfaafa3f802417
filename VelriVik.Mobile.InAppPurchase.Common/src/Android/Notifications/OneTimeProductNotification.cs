/*
 * Describes a one-time product event, tied to a purchase by its token and product SKU.
 */
using VelriVik.Mobile.InAppPurchase.Common.Android.Notifications.Enums;
using System.Text.Json.Serialization;

namespace VelriVik.Mobile.InAppPurchase.Common.Android.Notifications
{
    public class OneTimeProductNotification
    {
        [JsonPropertyName("version")]
        public string Version { get; set; } = "";
        /// <summary>
        /// Read from the JSON integer; values outside the enum are kept as unnamed numbers.
        /// </summary>
        [JsonPropertyName("notificationType")]
        public OneTimeProductNotificationType NotificationType { get; set; }
        [JsonPropertyName("purchaseToken")]
        public string PurchaseToken { get; set; } = "";
        // The product SKU (A.K.A product ID) for which the event occurred.
        [JsonPropertyName("sku")]
        public string SKU { get; set; } = "";
    }
}
