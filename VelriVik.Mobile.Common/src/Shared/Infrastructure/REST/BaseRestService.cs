/*
 * Base for REST clients that runs calls on a typed API object under a retry policy and turns
 * failures into ApiResponse values instead of letting exceptions escape. The generic Call first
 * checks for internet access and then runs the delegate. Validation errors return the server's
 * detail and problem type, and other API errors are logged and return the status code.
 * Cancellations map to a timeout message. The non-generic Call adapts a void delegate to the
 * generic path.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Polly;
using Refit;
using Serilog;
using VelriVik.Common.Polly.Refit;
using VelriVik.Mobile.Common.Shared.Localisation;
using Xamarin.Essentials;

namespace VelriVik.Mobile.Common.Shared.Infrastructure.REST
{
    public abstract class BaseRestService<T>
    {
        protected readonly T RestApi;

        protected BaseRestService(T restApi)
        {
            RestApi = restApi;
        }

        protected async Task<ApiResponse> Call(Func<Task> execute)
        {
            return await Call<string>(async () =>
            {
                // A string result is produced only so the delegate fits the generic overload,
                // whose TResponse must be a class.
                await RefitPolicyFactory.CreateStandardRetryPolicy().ExecuteAsync(execute);
                return "";
            });
        }

        protected async Task<ApiResponse<TResponse>> Call<TResponse>(Func<Task<TResponse>> execute) where TResponse : class
        {
            try
            {
                // Without internet access no request is attempted; the result carries no status
                // code, only the no-internet message.
                if (Connectivity.NetworkAccess != NetworkAccess.Internet)
                {
                    return new ApiResponse<TResponse>(false, null, null, Localisation.Common.NoInternet);
                }

                var result = await RefitPolicyFactory.CreateStandardRetryPolicy().ExecuteAsync(execute);
                return new ApiResponse<TResponse>(true, result);
            }
            catch(ValidationApiException validationApiException)
            {
                // Takes the server's problem detail when present and falls back to the generic
                // failure text.
                return new ApiResponse<TResponse>(false, null, validationApiException.StatusCode, validationApiException.Content?.Detail ?? Localisation.Common.GenericFailure, validationApiException.Content?.Type);
            }
            catch (ApiException e)
            {
                Log.Error(e, "BaseRESTService - Call - API Exception: {@Content} {HttpMethod} {ReasonPhrase} {RequestUri}", e.Content, e.HttpMethod.Method, e.ReasonPhrase, e.RequestMessage.RequestUri.ToString());
                return new ApiResponse<TResponse>(false, null, e.StatusCode, Localisation.Common.GenericFailure);
            }
            catch (Exception e) when (e is TaskCanceledException || e is OperationCanceledException)
            {
                return new ApiResponse<TResponse>(false, null, null, Localisation.Common.TimeoutFailure);
            }
            catch (Exception e)
            {
                if (ShouldLogException(e))
                {
                    Log.Error(e, "BaseRESTService - Call - Exception: {Message}", e.Message);
                }

                return new ApiResponse<TResponse>(false, null, null, Localisation.Common.GenericFailure);
            }
        }

        #region private helpers

        private static bool ShouldLogException(Exception exception)
        {
            // HttpRequestExceptions whose text contains this marker still yield a failure result
            // but are not logged; all others are logged.
            if (exception is HttpRequestException httpRequestException && httpRequestException.ToString().Contains("NSURLErrorDomain Code=-1009"))
            {
                return false;
            }

            return true;
        }

        #endregion
    }
}
