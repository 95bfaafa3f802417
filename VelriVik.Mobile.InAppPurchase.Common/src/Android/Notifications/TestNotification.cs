/*
 * Carries only a version string for a test developer notification.
 */
using System.Text.Json.Serialization;

namespace VelriVik.Mobile.InAppPurchase.Common.Android.Notifications
{
    public class TestNotification
    {
        [JsonPropertyName("version")]
        public string Version { get; set; } = "";
    }
}
