/*
 * Holds one reminder setting for a single kind of sub-event, with the type stored as an
 * assembly-qualified name and resolved on demand. A reminder either repeats, becoming due
 * RepeatInterval after LastEventDate, or fires once at OnceOffDate. Each setter returns early when
 * the value is unchanged; otherwise it raises change notifications for the computed properties
 * that depend on it, so bound views refresh ReadableNextExecutionTime, SubEventIcon and
 * SubEventName. Computed and runtime-only members carry JsonIgnore and BsonIgnore, which keeps
 * them out of JSON and LiteDB documents.
 */
using PropertyChanged;
using System;
using System.Text.Json.Serialization;
using Humanizer;
using LiteDB;
using ProjectHermes.Common.Representations.DailyChildEvent.SubEvents;
using ProjectHermes.Common.Representations.DailyGeneralEvent.SubEvents;
using ProjectHermes.Infrastructure.ExtensionMethods;
using ProjectHermes.Resources;
using VelriVik.Common.Providers;
using VelriVik.Mobile.Common.Shared.Infrastructure.MVVM;

namespace ProjectHermes.Database.Entities.Notifications
{
    [AddINotifyPropertyChangedInterface]
    public class LocalReminder : ObservableObject
    {
        private string _subEventTypeAssemblyQualifiedName = "";
        /// <summary>
        /// Cache for the type resolved from the stored name; it is filled on the first read of
        /// SubEventType.
        /// </summary>
        private Type _subEventType;
        private bool _isEnabled;
        private bool _isRepeating;
        private DateTimeOffset _lastEventDate;
        private TimeSpan _repeatInterval;
        private DateTimeOffset _onceOffDate;

        /// <summary>
        /// Leaves every field at its default, including a zero RepeatInterval, because the
        /// three-hour substitution happens only in the other constructor.
        /// </summary>
        public LocalReminder()
        { }

        public LocalReminder(
            string subEventTypeAssemblyQualifiedName,
            bool isEnabled = false,
            bool isRepeating = true,
            TimeSpan repeatInterval = new(),
            DateTimeOffset onceOffDate = new())
        {
            SubEventTypeAssemblyQualifiedName = subEventTypeAssemblyQualifiedName;
            IsEnabled = isEnabled;
            // A zero interval becomes three hours: passing the default TimeSpan gives 03:00:00,
            // while passing 90 minutes keeps 01:30:00.
            RepeatInterval = repeatInterval == new TimeSpan() ? new TimeSpan(3, 0, 0) : repeatInterval;
            OnceOffDate = onceOffDate;
            IsRepeating = isRepeating;
            // MinValue marks that no event has been recorded, so the next due time falls in the
            // past and ReadableNextExecutionTime shows the not-scheduled text.
            LastEventDate = DateTimeOffset.MinValue;
        }

        public string SubEventTypeAssemblyQualifiedName
        {
            get => _subEventTypeAssemblyQualifiedName;
            set
            {
                if (string.Equals(_subEventTypeAssemblyQualifiedName, value, StringComparison.Ordinal))
                {
                    return;
                }

                _subEventTypeAssemblyQualifiedName = value;
                // Dependent properties are announced before the name itself, so a listener sees
                // the icon and name change along with the type.
                RaisePropertyChanged(nameof(SubEventType));
                RaisePropertyChanged(nameof(SubEventIcon));
                RaisePropertyChanged(nameof(SubEventName));
                RaisePropertyChanged(nameof(SubEventTypeAssemblyQualifiedName));
            }
        }

        [JsonIgnore]
        [BsonIgnore]
        public Type SubEventType
        {
            get
            {
                if (_subEventType == null)
                {
                    // Type.GetType returns null when the name can't be resolved, and that null
                    // then falls through to the empty-string case in SubEventIcon and
                    // SubEventName.
                    _subEventType = Type.GetType(SubEventTypeAssemblyQualifiedName);
                }

                return _subEventType;
            }
        }

        [JsonIgnore]
        [BsonIgnore]
        public string SubEventIcon => SubEventType switch
        {
            var type when type == typeof(DiaperEvent) => "\uE905",
            var type when type == typeof(BottleEvent) => "\uE900",
            var type when type == typeof(FeedingEvent) => "\uE909",
            var type when type == typeof(BreastFeedEvent) => "\uE921",
            var type when type == typeof(SleepEvent) => "\uE90C",
            var type when type == typeof(HeightEvent) => "\uE90A",
            var type when type == typeof(HeadCircumferenceEvent) => "\uE91D",
            var type when type == typeof(BathEvent) => "\uE90D",
            var type when type == typeof(MedicineEvent) => "\uE90B",
            var type when type == typeof(WeightEvent) => "\uE902",
            var type when type == typeof(TemperatureEvent) => "\uE904",
            var type when type == typeof(PumpEvent) => "\uE908",
            _ => ""
        };

        /// <summary>
        /// Localized header text for each known sub-event type, with the same set of types as
        /// SubEventIcon.
        /// </summary>
        [JsonIgnore]
        [BsonIgnore]
        public string SubEventName => SubEventType switch
        {
            var type when type == typeof(DiaperEvent) => MobileResources.DiaperReminderHeader,
            var type when type == typeof(BottleEvent) => MobileResources.BottleReminderHeader,
            var type when type == typeof(FeedingEvent) => MobileResources.FeedingReminderHeader,
            var type when type == typeof(BreastFeedEvent) => MobileResources.BreastFeedingReminderHeader,
            var type when type == typeof(SleepEvent) => MobileResources.SleepReminderHeader,
            var type when type == typeof(HeightEvent) => MobileResources.HeightReminderHeader,
            var type when type == typeof(HeadCircumferenceEvent) => MobileResources.HeadCircumferenceReminderHeader,
            var type when type == typeof(BathEvent) => MobileResources.BathReminderHeader,
            var type when type == typeof(MedicineEvent) => MobileResources.MedicineReminderHeader,
            var type when type == typeof(WeightEvent) => MobileResources.WeightReminderHeader,
            var type when type == typeof(TemperatureEvent) => MobileResources.TemperatureReminderHeader,
            var type when type == typeof(PumpEvent) => MobileResources.BreastPumpReminderHeader,
            _ => ""
        };

        public bool IsEnabled
        {
            get => _isEnabled;
            set
            {
                if (_isEnabled == value)
                {
                    return;
                }

                _isEnabled = value;
                RaisePropertyChanged(nameof(ReadableNextExecutionTime));
                RaisePropertyChanged(nameof(IsEnabled));
            }
        }

        public bool IsRepeating
        {
            get => _isRepeating;
            set
            {
                if (_isRepeating == value)
                {
                    return;
                }

                _isRepeating = value;
                RaisePropertyChanged(nameof(ReadableNextExecutionTime));
                RaisePropertyChanged(nameof(IsRepeating));
            }
        }

        /// <summary>
        /// Not persisted, so it has to be set at runtime, for example from the last logged
        /// sub-event, before the repeating schedule text is meaningful.
        /// </summary>
        [JsonIgnore]
        [BsonIgnore]
        public DateTimeOffset LastEventDate
        {
            get => _lastEventDate;
            set
            {
                if (DateTimeOffset.Equals(_lastEventDate, value))
                {
                    return;
                }

                _lastEventDate = value;
                RaisePropertyChanged(nameof(ReadableNextExecutionTime));
                RaisePropertyChanged(nameof(LastEventDate));
            }
        }

        public TimeSpan RepeatInterval
        {
            get => _repeatInterval;
            set
            {
                if (TimeSpan.Equals(_repeatInterval, value))
                {
                    return;
                }

                _repeatInterval = value;
                RaisePropertyChanged(nameof(ReadableNextExecutionTime));
                RaisePropertyChanged(nameof(RepeatInterval));
            }
        }

        public DateTimeOffset OnceOffDate
        {
            get => _onceOffDate;
            set
            {
                if (DateTimeOffset.Equals(_onceOffDate, value))
                {
                    return;
                }

                _onceOffDate = value;
                RaisePropertyChanged(nameof(ReadableNextExecutionTime));
                RaisePropertyChanged(nameof(OnceOffDate));
            }
        }

        [JsonIgnore]
        [BsonIgnore]
        public string ReadableNextExecutionTime
        {
            get
            {
                // The disabled check runs first, so a disabled reminder never reports an expired
                // or scheduled state.
                if (!IsEnabled)
                {
                    return MobileResources.NotEnabled;
                }

                if (!IsRepeating)
                {
                    // DateTime.Now converts implicitly to a DateTimeOffset; a date at or before
                    // now reads as expired, otherwise it is shown in local time with the short "g"
                    // date-and-time format.
                    return OnceOffDate <= DateTime.Now ? MobileResources.ReminderExpired : OnceOffDate.ToLocalTime().ToString("g");
                }

                // Humanizes the interval with up to three units, capped at days, so 26 hours reads
                // as one day and two hours.
                var readableInterval = RepeatInterval.Humanize(3, maxUnit: TimeUnit.Day);
                // Example: last event at 10:00 UTC with a 3-hour interval gives 13:00; if it is
                // now 11:30 UTC, the next branch reports the time remaining.
                var nextEventDate = LastEventDate.Add(RepeatInterval);

                if (nextEventDate > SystemTime.UtcNow)
                {
                    var time = SystemTime.UtcNow.DateTime.ToReadableDuration(nextEventDate.DateTime);

                    // When the readable duration equals the localized Now text, the shorter format
                    // that carries only the interval is used.
                    return time != MobileResources.Now ? string.Format(MobileResources.ReminderScheduleWithInterval, readableInterval, time) : string.Format(MobileResources.ReminderScheduleWithIntervalNow, readableInterval);
                }

                // Reached when the next due time is at or before now, which includes the MinValue
                // case from the constructor.
                return string.Format(MobileResources.ReminderScheduleNotScheduled, readableInterval);
            }
        }

        /// <summary>
        /// Shallow copy; every field is a value type, a string or a Type, so changing the clone's
        /// properties leaves the original unchanged.
        /// </summary>
        public LocalReminder Clone() => (LocalReminder)MemberwiseClone();
    }
}
