/*
 * Models a decoded Google Play developer notification, which Message.DeveloperNotification
 * produces by deserializing the decoded data of a Pub/Sub message.
 */
using VelriVik.Mobile.InAppPurchase.Common.Enums;
using System;
using System.Text.Json.Serialization;

namespace VelriVik.Mobile.InAppPurchase.Common.Android.Notifications
{
    public class DeveloperNotification
    {
        [JsonPropertyName("version")]
        public string Version { get; set; } = "";

        // The package name of the app the notification refers to
        [JsonPropertyName("packageName")]
        public string PackageName { get; set; } = "";
        [JsonPropertyName("eventTimeMillis")]
        public string EventTimeMillis { get; set; } = "";

        /// <summary>
        /// The three nested notifications have no initializer, so any one missing from the JSON
        /// stays null and must be null-checked before use.
        /// </summary>
        [JsonPropertyName("oneTimeProductNotification")]
        public OneTimeProductNotification OneTimeProductNotification { get; set; }

        [JsonPropertyName("subscriptionNotification")]
        public SubscriptionNotification SubscriptionNotification { get; set; }
        [JsonPropertyName("testNotification")]
        public TestNotification TestNotification { get; set; }
    }
}
