using VelriVik.Mobile.InAppPurchase.Common.Android.Notifications;
using VelriVik.Mobile.InAppPurchase.Common.iOS.Notifications.Enums;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace VelriVik.Mobile.InAppPurchase.Common.iOS.Notifications
{
    /// <summary>
    /// App Store server-to-server notification body. The comments below say whether each field
    /// arrives always or only sometimes.
    /// </summary>
    public class iOSServerToServerNotification
    {
        /// <summary>
        /// Apple sends the type as text such as "DID_RENEW". The converter maps it through each
        /// value's Description.
        /// </summary>
        [JsonPropertyName("notification_type")]
        [JsonConverter(typeof(iOSNotificationTypeConverter))]
        public NotificationType NotificationType { get; set; }

        // Note: Docs for lates receipt doesn't include a message field
        // In addition, no Base-64 encoded data is in the message
        // So what use is it with an Application to Application notification?
        [JsonPropertyName("message")]
        public Message Message { get; set; } = new Message();

        // Always.
        [JsonPropertyName("auto_renew_adam_id")]
        public string AutoRenewAdamId { get; set; } = "";
        // Always.
        [JsonPropertyName("auto_renew_product_id")]
        public string AutoRenewProductId { get; set; } = "";
        // Always.
        [JsonPropertyName("auto_renew_status")]
        public string AutoRenewStatus { get; set; } = "";
        // Not always.
        [JsonPropertyName("auto_renew_status_change_date")]
        public string AutoRenewStatusChangeDate { get; set; } = "";
        // Not always.
        [JsonPropertyName("auto_renew_status_change_date_ms")]
        public string AutoRenewStatusChangeDateMs { get; set; } = "";
        // Not always.
        [JsonPropertyName("auto_renew_status_change_date_pst")]
        public string AutoRenewStatusChangeDatePst { get; set; } = "";
        // Always.
        // "Sandbox, 12/21/21", "Prod; 02/13/22"
        [JsonPropertyName("environment")]
        public string Environment { get; set; } = "";
        // Always.
        [JsonPropertyName("expiration_intent")]
        public int ExpirationIntent { get; set; } = -1;
        // Always
        [JsonPropertyName("password")]
        public string Password { get; set; } = "";
        // Always.
        [JsonPropertyName("unified_receipt")]
        public iOSUnifiedReceipt UnifiedReceipt { get; set; } = new iOSUnifiedReceipt();

        // Sometimes
        [JsonPropertyName("bid")]
        public string BundleId { get; set; } = "";
        // Sometimes
        [JsonPropertyName("bvrs")]
        public string BundleIdVersion { get; set; } = "";
    }
}
