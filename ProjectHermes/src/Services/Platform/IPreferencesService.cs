/*
 * Exposes app settings and state as properties: the last sync date, the selected child and active
 * account, units of measure, and language. It also holds review-prompt counters, pending payments,
 * a push token sync flag and a list of in-progress notification ids.
 */
using System;
using System.Collections.Generic;
using ProjectHermes.Common.Representations.Enums;
using ProjectHermes.Features.Settings.Language;

namespace ProjectHermes.Services.Platform
{
    public interface IPreferencesService
    {
        DateTimeOffset LastSyncDate { get; set; }
        string SelectedChildId { get; set; }
        string ActiveAccountId { get; set; }
        UnitOfMeasureVolume UnitOfMeasureVolume { get; set; }
        UnitOfMeasureLength UnitOfMeasureLength { get; set; }
        UnitOfMeasureWeight UnitOfMeasureWeight { get; set; }
        UnitOfMeasureTemperature UnitOfMeasureTemperature { get; set; }
        SupportedLanguages Language { get; set; }
        int EventsSavedSinceLastReviewPrompt { get; set; }
        DateTimeOffset LastReviewPromptDate { get; set; }
        string PendingPayments { get; set; }
        /// <summary>
        /// DeviceId has only a getter, so callers cannot assign it.
        /// </summary>
        string DeviceId { get; }
        bool SyncPushNotificationToken { get; set; }
        IList<int> InProgressNotifications { get; set; }

        void ResetLastSyncDate();
    }
}
