using System;
using System.Net;
using System.Net.Http;
using Polly;
using Refit;
using Serilog;

namespace VelriVik.Common.Polly.Refit
{
    public static class RefitPolicyFactory
    {
        /// <summary>
        /// Retries twice, 250 ms then 500 ms apart, when the server can't be reached or answers
        /// with a server error, 408 or 429; after the last try the exception is rethrown. Client
        /// errors (validation included) and cancellations are not retried.
        /// </summary>
        public static IAsyncPolicy CreateStandardRetryPolicy()
        {
            return Policy.Handle<HttpRequestException>()
                .Or<ApiException>(e => (int)e.StatusCode >= 500
                    || e.StatusCode == HttpStatusCode.RequestTimeout
                    || e.StatusCode == HttpStatusCode.TooManyRequests)
                .WaitAndRetryAsync(2,
                    retryAttempt => TimeSpan.FromMilliseconds(250 * retryAttempt),
                    (exception, timespan, retryCount, context) =>
                    {
                        Log.Logger.Warning(exception, "Refit Retry Policy Invoked - {Message} {RetryCount}",
                            exception.Message, retryCount);
                    });
        }
    }
}
