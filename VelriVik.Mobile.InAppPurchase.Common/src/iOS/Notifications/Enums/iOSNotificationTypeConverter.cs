/*
 * Converts NotificationType to and from the text in each member's Description attribute, such as
 * "INITIAL_BUY" for InitialBuy.
 */
using VelriVik.Common.ExtensionMethods;
using System;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace VelriVik.Mobile.InAppPurchase.Common.iOS.Notifications.Enums
{
    public class iOSNotificationTypeConverter : JsonConverter<NotificationType>
    {
        public override NotificationType Read(ref System.Text.Json.Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            string input = reader.GetString();
            // Scans every member for a matching description; an unmatched string gives the enum
            // default, Unknown.
            return ((NotificationType[])Enum.GetValues(typeof(NotificationType))).FirstOrDefault(x => x.GetDescription() == input);
        }

        /// <summary>
        /// Writes the description string in place of the number.
        /// </summary>
        public override void Write(Utf8JsonWriter writer, NotificationType notificationType, JsonSerializerOptions options)
        {
            writer.WriteStringValue(notificationType.GetDescription());
        }
    }
}
