using System;
using System.Text.Json.Serialization;

namespace ProjectHermes.Infrastructure.Notifications.Messages
{
    /// <summary>
    /// Holds all necessary data required to restore the app to the appropriate view when user clicks a local notification
    /// </summary>
    public class LocalNotificationPayload
    {
        /// <summary>
        /// Type.GetType returns null when the stored name is empty or cannot be resolved, so
        /// callers must handle a null EventType.
        /// </summary>
        [JsonIgnore]
        public Type EventType => Type.GetType(FullyQualifiedEventType);

        public string DailyEventId { get; set; } = "";

        public string FullyQualifiedEventType { get; set; } = "";

        /// <summary>
        /// Existing and new are not complements: when only one of the two ids is set, both checks
        /// are false.
        /// </summary>
        [JsonIgnore]
        public bool IsForExistingSubEvent => !string.IsNullOrWhiteSpace(SubEventId) && !string.IsNullOrWhiteSpace(DailyEventId);

        [JsonIgnore]
        public bool IsForNewSubEvent => string.IsNullOrWhiteSpace(SubEventId) && string.IsNullOrWhiteSpace(DailyEventId);

        public string SubEventId { get; set; } = "";
        
        public string ChildId { get; set; } = "";
    }
}
