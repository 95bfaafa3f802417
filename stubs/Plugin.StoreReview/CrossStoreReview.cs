// Stand-in for Plugin.StoreReview: the in-app review prompt and the app's store page, kept as requests for
// the host to show the user (as Android's Play Store would).
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Plugin.StoreReview
{
    public static class CrossStoreReview
    {
        public static IStoreReview Current { get; } = new StoreReviewImplementation();
    }

    public interface IStoreReview
    {
        Task RequestReview(bool testMode);
        void OpenStoreReviewPage(string appId);
    }

    public class StoreReviewImplementation : IStoreReview
    {
        private readonly List<StoreReviewRequest> _requests = new List<StoreReviewRequest>();

        /// <summary>
        /// Every request so far, oldest first.
        /// </summary>
        public IReadOnlyList<StoreReviewRequest> Requests
        {
            get
            {
                lock (_requests)
                {
                    return _requests.ToArray();
                }
            }
        }

        /// <summary>
        /// Raised with each new request.
        /// </summary>
        public event EventHandler<StoreReviewRequest> Made;

        /// <summary>
        /// As on Android, the task ends once the prompt is handed over; whether the user reviewed is not told.
        /// </summary>
        public Task RequestReview(bool testMode)
        {
            Add(new StoreReviewRequest(testMode, null));
            return Task.CompletedTask;
        }

        public void OpenStoreReviewPage(string appId)
        {
            Add(new StoreReviewRequest(false, new Uri("https://play.google.com/store/apps/details?id=" + Uri.EscapeDataString(appId))));
        }

        private void Add(StoreReviewRequest request)
        {
            lock (_requests)
            {
                _requests.Add(request);
            }

            Made?.Invoke(this, request);
        }
    }

    /// <summary>
    /// The in-app review prompt (StorePage null) or the app's store page.
    /// </summary>
    public class StoreReviewRequest
    {
        public StoreReviewRequest(bool testMode, Uri storePage)
        {
            TestMode = testMode;
            StorePage = storePage;
        }

        public bool TestMode { get; }

        public Uri StorePage { get; }

        public override string ToString()
        {
            return StorePage == null ? "Rate this app (in-app review)" : "Store page: " + StorePage;
        }
    }
}
