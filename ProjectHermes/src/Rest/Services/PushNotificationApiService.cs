/*
 * Registers and unregisters push notifications through the REST API. Both methods follow one
 * sequence: get the auth token from the base class, and return a bare failed ApiResponse if it is
 * blank. Otherwise they hand the API call to the base Call wrapper under a 15-second cancellation
 * timeout.
 */
using Acr.UserDialogs;
using VelriVik.Mobile.Auth.Common.Shared.Services.Authentication;
using VelriVik.Mobile.Auth.Common.Shared.Services.EasyAuth;
using VelriVik.Mobile.Common.Shared.Infrastructure.MVVM;
using VelriVik.Mobile.Common.Shared.Infrastructure.REST;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace ProjectHermes.Rest.Services
{
    public class PushNotificationApiService : HermesRestService, IPushNotificationApiService
    {
        public PushNotificationApiService(IHermesApi restApi, IEasyAuthService easyAuthService, IUserDialogs userDialogs, INavigationService navigationService, IAuthenticationManager authenticationManager) : base(restApi, easyAuthService, userDialogs, navigationService, authenticationManager)
        {
        }

        public async Task<ApiResponse<ProjectHermes.Common.Messages.PushNotificationRegister.Response>> Register(ProjectHermes.Common.Messages.PushNotificationRegister.Request request)
        {
            var token = await RetrieveEasyAuthToken();

            // A null, empty or whitespace-only token skips the request entirely.
            if (string.IsNullOrWhiteSpace(token))
            {
                // Unlike the profile methods, this failure sets only the success flag to false, so
                // callers get no message saying that the token was missing.
                return new ApiResponse<ProjectHermes.Common.Messages.PushNotificationRegister.Response>(false);
            }

            CancellationTokenSource tokenSource = new CancellationTokenSource();
            // CancelAfter starts the clock immediately, and the token is signalled 15 seconds from
            // here even if the request is still pending.
            tokenSource.CancelAfter(TimeSpan.FromSeconds(15));

            // Call receives a lambda rather than a started task, so the request is sent only when
            // Call invokes it.
            return await Call<ProjectHermes.Common.Messages.PushNotificationRegister.Response>(() => RestApi.PushNotificationRegister(request, token, tokenSource.Token));
        }

        public async Task<ApiResponse<ProjectHermes.Common.Messages.PushNotificationUnregister.Response>> Unregister(ProjectHermes.Common.Messages.PushNotificationUnregister.Request request)
        {
            var token = await RetrieveEasyAuthToken();

            if (string.IsNullOrWhiteSpace(token))
            {
                // Same bare failure as Register, with no message or status attached.
                return new ApiResponse<ProjectHermes.Common.Messages.PushNotificationUnregister.Response>(false);
            }

            CancellationTokenSource tokenSource = new CancellationTokenSource();
            tokenSource.CancelAfter(TimeSpan.FromSeconds(15));

            // Mirrors Register but targets the unregister endpoint, with the same captured token
            // and timeout.
            return await Call<ProjectHermes.Common.Messages.PushNotificationUnregister.Response>(() => RestApi.PushNotificationUnregister(request, token, tokenSource.Token));
        }
    }
}
