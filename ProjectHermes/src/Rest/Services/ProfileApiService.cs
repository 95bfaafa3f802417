/*
 * Sends profile sync and profile retrieval requests to the REST API. Each method first gets an
 * auth token from the base class. If the token is missing it returns a failed ApiResponse with a
 * message. Otherwise it passes the API call to the base Call wrapper with a cancellation token
 * that fires after 15 seconds.
 */
using Acr.UserDialogs;
using VelriVik.Mobile.Auth.Common.Shared.Services.Authentication;
using VelriVik.Mobile.Auth.Common.Shared.Services.EasyAuth;
using VelriVik.Mobile.Common.Shared.Infrastructure.MVVM;
using VelriVik.Mobile.Common.Shared.Infrastructure.REST;
using System;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

namespace ProjectHermes.Rest.Services
{
    public class ProfileApiService : HermesRestService, IProfileApiService
    {
        public ProfileApiService(IHermesApi restApi, IEasyAuthService easyAuthService, IUserDialogs userDialogs, INavigationService navigationService, IAuthenticationManager authenticationManager) : base(restApi, easyAuthService, userDialogs, navigationService, authenticationManager)
        {
        }

        public async Task<ApiResponse<ProjectHermes.Common.Messages.ProfileSync.Response>> SyncProfile(ProjectHermes.Common.Messages.ProfileSync.Request request)
        {
            var token = await RetrieveEasyAuthToken();

            // A null, empty or whitespace-only token ends the method here, and the API is never
            // contacted.
            if (string.IsNullOrWhiteSpace(token))
            {
                // No request was sent, so the result has no body and no HTTP status; the message
                // is its only diagnostic.
                return new ApiResponse<ProjectHermes.Common.Messages.ProfileSync.Response>(false, default, default(HttpStatusCode?), "The Azure Session Token is Null");
            }

            var tokenSource = new CancellationTokenSource();
            // The 15-second timer starts now, before Call runs, so any time Call spends before
            // sending also counts toward the limit.
            tokenSource.CancelAfter(TimeSpan.FromSeconds(15));

            // The lambda delays the request until Call invokes it, and captures the request, token
            // and tokenSource from this method.
            return await Call<ProjectHermes.Common.Messages.ProfileSync.Response>(() => RestApi.SyncProfile(request, token, tokenSource.Token));
        }

        public async Task<ApiResponse<ProjectHermes.Common.Messages.RetrieveProfile.Response>> RetrieveProfile()
        {
            var token = await RetrieveEasyAuthToken();

            if (string.IsNullOrWhiteSpace(token))
            {
                return new ApiResponse<ProjectHermes.Common.Messages.RetrieveProfile.Response>(false, default, default(HttpStatusCode?), "The Azure Session Token is Null");
            }

            var tokenSource = new CancellationTokenSource();
            tokenSource.CancelAfter(TimeSpan.FromSeconds(15));

            // Same pattern as SyncProfile, but with no request body, only the token and the
            // timeout.
            return await Call<ProjectHermes.Common.Messages.RetrieveProfile.Response>(() => RestApi.RetrieveProfile(token, tokenSource.Token));
        }
    }
}
