/*
 * Exposes typed settings stored in Xamarin.Essentials Preferences, with each property backed by
 * one string key. Getters fall back to a default when the key is absent, and nothing is cached
 * here, so every read goes to the platform store. Dates are written as text in a standard format
 * under the invariant culture and parsed back. Enums are stored as ints, and the in-progress
 * notification ids are kept as one comma-joined string. The setters for the selected child and the
 * language also send a MessagingCenter message from this instance after the new value is stored.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using ProjectHermes.Common;
using ProjectHermes.Common.Representations.Enums;
using Serilog;
using VelriVik.Common.Providers;
using ProjectHermes.Features.Settings.Language;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace ProjectHermes.Services.Platform
{
    public class PreferencesService : IPreferencesService
    {
        private readonly IMessagingCenter _messagingCenter;

        private const string LastSyncDateSetting = "LastSyncDate";
        private const string SelectedChildIdSetting = "SelectedChildId";
        private const string CurrentAccountIdSetting = "CurrentAccountId";
        private const string UnitOfMeasureVolumeSetting = "UnitOfMeasureVolume";
        private const string UnitOfMeasureLengthSetting = "UnitOfMeasureLength";
        private const string UnitOfMeasureWeightSetting = "UnitOfMeasureWeight";
        private const string UnitOfMeasureTemperatureSetting = "UnitOfMeasureTemperature";
        private const string LanguageSetting = "Language";
        private const string EventsSavedSinceLastReviewPromptSetting = "EventsSavedSinceLastReviewPrompt";
        private const string LastReviewPromptDateSetting = "LastReviewPromptDate";
        private const string PendingPaymentsSetting = "PendingPayments";
        private const string DeviceIdSetting = "DeviceId";
        /// <summary>
        /// This key is public, unlike the others, so code outside the class can refer to the same
        /// stored key.
        /// </summary>
        public const string SyncPushNotificationTokenSetting = "SyncPushNotificationToken";
        private const string InProgressNotificationsSetting = "InProgressNotifications";

        public PreferencesService(IMessagingCenter messagingCenter)
        {
            _messagingCenter = messagingCenter;
        }

        /// <summary>
        /// Writes the minimum sync date, which is the same value the getter returns when the stored
        /// text cannot be parsed.
        /// </summary>
        public void ResetLastSyncDate()
        {
            LastSyncDate = Common.Constants.Date.MinimumSyncDate;
        }

        public DateTimeOffset LastSyncDate
        {
            get
            {
                // With nothing stored, the default is the current UTC time formatted as text, so a
                // first read returns roughly now rather than the minimum sync date.
                var lastSyncDateString = Preferences.Get(LastSyncDateSetting, SystemTime.UtcNow.ToString(Common.Constants.Formats.StandardDateTimeFormat, CultureInfo.InvariantCulture));
                var result = DateTimeOffset.TryParse(lastSyncDateString, out var lastSyncDate);
                if (!result)
                {
                    Log.Logger.Debug("Preferences Service - Resetting LastSyncDate - {lastSyncDateString}", lastSyncDateString);
                }
                // An unparseable value is logged and replaced by the minimum sync date only in the
                // returned value; nothing is written back, so the same text is parsed again on the
                // next read.
                return result ? lastSyncDate : Common.Constants.Date.MinimumSyncDate;
            }
            set => Preferences.Set(LastSyncDateSetting, value.ToString(Common.Constants.Formats.StandardDateTimeFormat, CultureInfo.InvariantCulture));
        }

        public string SelectedChildId
        {
            get => Preferences.Get(SelectedChildIdSetting, "");
            set
            {
                Preferences.Set(SelectedChildIdSetting, value);
                // The message goes out after the write, so a subscriber that reads SelectedChildId
                // sees the new value; it is sent even when the value did not change.
                _messagingCenter.Send(this, "SelectedChildChanged");
            }
        }

        public string ActiveAccountId
        {
            get => Preferences.Get(CurrentAccountIdSetting, "");
            set => Preferences.Set(CurrentAccountIdSetting, value);
        }

        public UnitOfMeasureVolume UnitOfMeasureVolume
        {
            // The enum is stored as its int and cast back without a range check, so a stored
            // number that matches no member comes back as that raw value. The defaults are fluid
            // ounce here, then inch, pound and ounce, and Fahrenheit below.
            get => (UnitOfMeasureVolume)Preferences.Get(UnitOfMeasureVolumeSetting, (int)UnitOfMeasureVolume.FluidOunce);
            set => Preferences.Set(UnitOfMeasureVolumeSetting, (int)value);
        }

        public UnitOfMeasureLength UnitOfMeasureLength
        {
            get => (UnitOfMeasureLength)Preferences.Get(UnitOfMeasureLengthSetting, (int)UnitOfMeasureLength.Inch);
            set => Preferences.Set(UnitOfMeasureLengthSetting, (int)value);
        }

        public UnitOfMeasureWeight UnitOfMeasureWeight
        {
            get => (UnitOfMeasureWeight)Preferences.Get(UnitOfMeasureWeightSetting, (int)UnitOfMeasureWeight.PoundAndOunce);
            set => Preferences.Set(UnitOfMeasureWeightSetting, (int)value);
        }

        public UnitOfMeasureTemperature UnitOfMeasureTemperature
        {
            get => (UnitOfMeasureTemperature)Preferences.Get(UnitOfMeasureTemperatureSetting, (int)UnitOfMeasureTemperature.Fahrenheit);
            set => Preferences.Set(UnitOfMeasureTemperatureSetting, (int)value);
        }

        public SupportedLanguages Language
        {
            get => (SupportedLanguages)Preferences.Get(LanguageSetting, (int)SupportedLanguages.English);
            set
            {
                Preferences.Set(LanguageSetting, (int)value);
                // The value is stored before the message is sent and the choice is logged, so
                // subscribers reload text in the new language.
                _messagingCenter.Send(this, "LanguageChanged");
                Log.Logger.Information("Settings - Language Used - {Language}", value.ToString());
            }
        }

        public int EventsSavedSinceLastReviewPrompt
        {
            get => Preferences.Get(EventsSavedSinceLastReviewPromptSetting, 0);
            set => Preferences.Set(EventsSavedSinceLastReviewPromptSetting, value);
        }

        public DateTimeOffset LastReviewPromptDate
        {
            get
            {
                // With nothing stored, the default is one minute before the current UTC time. This
                // default is never saved, so each such read derives it again from the clock.
                var lastReviewPromptDate = Preferences.Get(LastReviewPromptDateSetting, SystemTime.UtcNow.AddMinutes(-1).ToString(Common.Constants.Formats.StandardDateTimeFormat, CultureInfo.InvariantCulture));
                var result = DateTimeOffset.TryParse(lastReviewPromptDate, out var parsedReviewPromptDate);
                if (!result)
                {
                    Log.Logger.Debug("Preferences Service - Resetting LastReviewPromptDate - {LastReviewPromptDate}", lastReviewPromptDate);
                }
                // A value that fails to parse yields the current UTC time, which is not written
                // back.
                return result ? parsedReviewPromptDate : SystemTime.UtcNow;
            }
            set => Preferences.Set(LastReviewPromptDateSetting, value.ToString(Common.Constants.Formats.StandardDateTimeFormat, CultureInfo.InvariantCulture));
        }

        public string PendingPayments
        {
            get => Preferences.Get(PendingPaymentsSetting, "");
            set => Preferences.Set(PendingPaymentsSetting, value);
        }

        public string DeviceId
        {
            get
            {
                // An empty or whitespace value triggers creation of a new GUID, which is stored at
                // once. Every later read, including the one made during push registration, then
                // returns the same id.
                var deviceId = Preferences.Get(DeviceIdSetting, "");
                if (string.IsNullOrWhiteSpace(deviceId))
                {
                    var newDeviceId = Guid.NewGuid().ToString();
                    Preferences.Set(DeviceIdSetting, newDeviceId);
                    deviceId = newDeviceId;
                }

                return deviceId;
            }
        }

        public bool SyncPushNotificationToken
        {
            // The default is false, so nothing is pending until some caller sets it.
            get => Preferences.Get(SyncPushNotificationTokenSetting, false);
            set => Preferences.Set(SyncPushNotificationTokenSetting, value);
        }

        public IList<int> InProgressNotifications
        {
            get
            {
                // Empty storage splits into one empty entry that fails to parse, giving an empty
                // list. Any entry that is not an int is dropped; for example, "3,abc,7" yields [3,
                // 7].
                var notificationsString = Preferences.Get(InProgressNotificationsSetting, string.Empty).Split(",");
                // A new list is built on each read, so changing the returned list does not change
                // storage; assign the property to persist.
                var inProgressNotifications = new List<int>();
                foreach (var notification in notificationsString)
                {
                    if (int.TryParse(notification, NumberStyles.Any, CultureInfo.CurrentCulture, out var result))
                    {
                        inProgressNotifications.Add(result);
                    }
                }

                return inProgressNotifications;
            }
            // Values are joined with commas and no spaces, so [3, 7] is stored as "3,7".
            set => Preferences.Set(InProgressNotificationsSetting, string.Join(",", value));
        }
    }
}
