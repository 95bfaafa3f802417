/*
 * Builds Polly policies for LiteDB calls. One retries after a fixed delay between attempts; the
 * other replaces any failure with a set value. Both log each exception through Serilog at error
 * level.
 */
using System;
using System.Threading.Tasks;
using LiteDB;
using Polly;
using Serilog;
using ILogger = Serilog.ILogger;

namespace VelriVik.Database.LiteDB.Infrastructure
{
    public static class LiteDbPolicies
    {
        /// <summary>
        /// With the defaults, a failing call runs up to four times (the first try plus 3 retries),
        /// waiting 150 ms before each retry, about 450 ms of waiting in all. The delay ignores the
        /// attempt number, so it never grows. onRetry receives the exception and the 1-based retry
        /// number before the error is logged.
        /// </summary>
        public static IAsyncPolicy CreateRetryPolicy(int maxRetries = 3, int retryMilliseconds = 150, Func<Exception, int, Task> onRetry = null)
        {
            return Policy.Handle<Exception>()
                .WaitAndRetryAsync(maxRetries,
                    retryAttempt => TimeSpan.FromMilliseconds(retryMilliseconds),
                    async (exception, timespan, retryCount, context) =>
                    {
                        if (onRetry != null)
                        {
                            await onRetry(exception, retryCount);
                        }

                        Log.Logger.Error(exception, "LiteDB Retry Policy Invoked - {Message} {RetryCount}",
                            exception.Message, retryCount);
                    });
        }

        public static IAsyncPolicy<T> CreateFallbackPolicy<T>(T fallbackValue)
        {
            // No result handler is set, so the fallback fires only on an exception.
            // result.Exception is therefore set when it is logged.
            return Policy<T>.Handle<Exception>()
                .FallbackAsync(fallbackValue,
                    result =>
                    {
                        Log.Logger.Error(result.Exception, "LiteDB Fallback Policy Invoked - {Message}",
                            result.Exception);

                        return Task.CompletedTask;
                    });
        }
    }
}
