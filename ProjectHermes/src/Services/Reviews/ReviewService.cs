/*
 * ReviewService counts saved events in preferences and shows the platform store review prompt once
 * at least 20 events have been saved and at least 5 days have passed since the last prompt. After
 * a prompt it resets the date and the counter.
 */
using System;
using System.Threading.Tasks;
using Serilog;
using VelriVik.Common.Providers;
using ProjectHermes.Services.Platform;
using Plugin.StoreReview;
using Xamarin.Essentials;

namespace ProjectHermes.Services.Reviews
{
    public class ReviewService : IReviewService
    {
        private const int MinimumNumberOfEvents = 20;
        private const int MinimumNumberOfDays = 5;

        private readonly IPreferencesService _preferencesService;

        public ReviewService(IPreferencesService preferencesService)
        {
            _preferencesService = preferencesService;
        }

        public void IncrementEventCounter()
        {
            // Reads the stored count and writes back one more; the value lives only in
            // preferences.
            _preferencesService.EventsSavedSinceLastReviewPrompt += 1;
        }

        public async Task AttemptShowReviewPrompt()
        {
            // TotalDays is fractional, so 4.9 days since the last prompt fails the five-day check.
            var numberOfDaysSinceLastReview = (SystemTime.UtcNow - _preferencesService.LastReviewPromptDate).TotalDays;

            if (_preferencesService.EventsSavedSinceLastReviewPrompt >= MinimumNumberOfEvents && numberOfDaysSinceLastReview >= MinimumNumberOfDays)
            {
                Log.Logger.Information("Review Service - Prompted for Review");

                try
                {
                    // The request runs on the main thread. Only cancellation is ignored; any other
                    // exception propagates and skips the reset.
                    await MainThread.InvokeOnMainThreadAsync(() => CrossStoreReview.Current.RequestReview(false));
                }
                catch (TaskCanceledException)
                {
                    // Not Required
                }

                // The reset runs whenever a request was made, since the code cannot tell whether
                // the prompt was actually shown.
                ResetPreferences();
            }
        }

        private void ResetPreferences()
        {
            _preferencesService.LastReviewPromptDate = SystemTime.UtcNow;
            _preferencesService.EventsSavedSinceLastReviewPrompt = 0;
        }
    }
}
