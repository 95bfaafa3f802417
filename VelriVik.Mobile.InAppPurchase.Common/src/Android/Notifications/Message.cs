/*
 * Wraps a Pub/Sub message whose Data holds a base64-encoded developer notification, decoded on
 * demand.
 */
using System;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace VelriVik.Mobile.InAppPurchase.Common.Android.Notifications
{
    public class Message
    {
        /// <summary>
        /// Decodes Data on each read, base64 then UTF-8 then JSON; a JSON null yields an empty
        /// instance, while malformed base64 or JSON throws.
        /// </summary>
        [JsonIgnore]
        public DeveloperNotification DeveloperNotification { get { return JsonSerializer.Deserialize<DeveloperNotification>(Encoding.UTF8.GetString(Convert.FromBase64String(Data))) ?? new DeveloperNotification(); } }
        // The message. A developer notification is a base64 sting.
        [JsonPropertyName("data")]
        public string Data { get; set; } = "";
        [JsonPropertyName("messageId")]
        public string MessageId { get; set; } = "";
        [JsonPropertyName("publishTime")]
        public DateTime PublishTime { get; set; } = DateTime.MinValue;
    }
}
