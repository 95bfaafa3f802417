using System.Text.Json.Serialization;

namespace VelriVik.Mobile.InAppPurchase.Common.Android.Notifications
{
    /// <summary>
    /// From https://developer.android.com/google/play/billing/rtdn-reference
    /// </summary>
    public class GoogleRealTimeDeveloperNotification
    {
        /// <summary>
        /// Pub/Sub envelope around the base64 developer notification.
        /// </summary>
        [JsonPropertyName("message")]
        public Message Message { get; set; } = new Message();
        // The ID of the subscription in Google Cloud Pub/Sub
        [JsonPropertyName("subscription")]
        public string Subscription { get; set; } = "";
    }
}
