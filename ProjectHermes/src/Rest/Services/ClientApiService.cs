/*
 * Sends client-sync and account-link requests to the REST API for the signed-in user. Each method
 * first gets an auth token through the inherited RetrieveEasyAuthToken. When the token is blank,
 * the method returns a failed ApiResponse and never calls the API. Otherwise it starts a
 * cancellation timer and hands the API call, as a delegate, to the inherited Call. After a sync
 * that the server rejects with 400, the stored last sync date in preferences is also reset.
 */
using Acr.UserDialogs;
using ProjectHermes.Services.Platform;
using static ProjectHermes.Common.Messages.ClientSync;
using Serilog;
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
    public class ClientApiService : HermesRestService, IClientApiService
    {
        /// <summary>
        /// The preferences service is used only to reset the last sync date after a sync that the
        /// server rejects.
        /// </summary>
        private readonly IPreferencesService _preferencesService;

        public ClientApiService(
                                IHermesApi restApi, 
                                IEasyAuthService easyAuthService,
                                IUserDialogs userDialogs,
                                INavigationService navigationService,
                                IPreferencesService preferencesService,
                                IAuthenticationManager authenticationManager
                                ) : base(restApi, easyAuthService, userDialogs, navigationService, authenticationManager)
        {
            _preferencesService = preferencesService;
        }

        /// <summary>
        /// Returns whatever Call produces, including failures, so the caller still sees a 400 even
        /// after the reset below has run.
        /// </summary>
        public async Task<ApiResponse<Response>> SyncClient(Request request)
        {
            var token = await RetrieveEasyAuthToken();
            if (string.IsNullOrWhiteSpace(token))
            {
                return new ApiResponse<Response>(false, null, null, "The Azure Session Token is Null");
            }

            var tokenSource = new CancellationTokenSource();
            
            // Set our token source to cancel after 30 seconds -> WE ULTIMATELY DON'T WANT TO FIRE OFF A THREAD THAT'S GOING TO LIVE FOREVER
            tokenSource.CancelAfter(TimeSpan.FromSeconds(30));
            
            // The lambda captures both the token and tokenSource.Token, so the request is
            // cancelled once the 30 seconds have passed.
            ApiResponse<Response> response = await Call(() => RestApi.ClientSync(request, token, tokenSource.Token));

            // The request was rejected as malformed -> Log it. Reset the last sync date.
            if (response.HttpCode == HttpStatusCode.BadRequest)
            {
                // The {@Response} placeholder makes Serilog destructure the response object into
                // the log event rather than calling ToString on it.
                Log.Logger.Debug("Client API Service - Resetting LastSyncDate - {@Response}", response);
                // Only a 400 triggers this reset; a timeout, a 401 or any other failure leaves the
                // stored date unchanged.
                _preferencesService.ResetLastSyncDate();
            }
            return response;
        }

        /// <summary>
        /// Follows the same token check as SyncClient but allows a shorter 15-second limit and does
        /// no post-processing of the result.
        /// </summary>
        public async Task<ApiResponse<ProjectHermes.Common.Messages.LinkAccount.Response>> LinkAccount(ProjectHermes.Common.Messages.LinkAccount.Request request)
        {
            var token = await RetrieveEasyAuthToken();
            if (string.IsNullOrWhiteSpace(token))
            {
                return new ApiResponse<ProjectHermes.Common.Messages.LinkAccount.Response>(false, null, null, "The Azure Session Token is Null");
            }

            var tokenSource = new CancellationTokenSource();

            // Set our token source to cancel after 15 seconds -> WE ULTIMATELY DON'T WANT TO FIRE OFF A THREAD THAT'S GOING TO LIVE FOREVER
            tokenSource.CancelAfter(TimeSpan.FromSeconds(15));

            return await Call(() => RestApi.LinkAccount(request, token, tokenSource.Token));
        }
    }
}
