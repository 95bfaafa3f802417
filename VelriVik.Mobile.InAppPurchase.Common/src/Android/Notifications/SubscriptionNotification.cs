/*
 * Describes a subscription lifecycle event, identified by purchase token and subscription product
 * ID.
 */
using VelriVik.Mobile.InAppPurchase.Common.Android.Notifications.Enums;
using System.Text.Json.Serialization;

namespace VelriVik.Mobile.InAppPurchase.Common.Android.Notifications
{
    public class SubscriptionNotification
    {
        [JsonPropertyName("version")]
        public string Version { get; set; } = "";
        /// <summary>
        /// The JSON integer maps straight onto the enum, so for example 4 reads as Purchased and 13
        /// as Expired.
        /// </summary>
        [JsonPropertyName("notificationType")]
        public SubscriptionNotificationType NotificationType { get; set; }
        [JsonPropertyName("purchaseToken")]
        public string PurchaseToken { get; set; } = "";
        // The product ID of the subscription for which the event occurred.
        [JsonPropertyName("subscriptionId")]
        public string SubscriptionId { get; set; } = "";
    }
}
