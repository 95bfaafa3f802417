/*
 * Shared constants for custom header names, date formatting, the earliest sync date, camelCase
 * JSON options and push-notification payload keys.
 */
using System;
using System.Text.Json;

namespace ProjectHermes.Common
{
    public static class Constants
    {
        public class Headers
        {
            public const string CustomHeadersPrefix = "Hermes";

            /// <summary>
            /// Interpolation joins the prefix and DeviceType with " - " between them, spaces
            /// included.
            /// </summary>
            public readonly string DeviceType = $"{CustomHeadersPrefix} - DeviceType";
        }

        public static class Formats
        {
            /// <summary>
            /// "O" is the .NET round-trip specifier, which keeps fractional seconds and the UTC
            /// offset.
            /// </summary>
            public static string StandardDateTimeFormat = "O";
        }

        public static class Date
        {
            public static DateTimeOffset MinimumSyncDate = new DateTimeOffset(2020, 1, 1, 0, 0, 0, TimeSpan.Zero);
        }

        public static class Serialization
        {
            /// <summary>
            /// Serializers sharing these options write properties such as AccountId as accountId.
            /// </summary>
            public readonly static JsonSerializerOptions DefaultOptions = new JsonSerializerOptions()
            {
                PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
            };
        }

        public static class PushNotifications
        {
            public const string CustomDataKey = "customData";

            public const string SyncMessageKey = "Sync";
        }
    }
}
