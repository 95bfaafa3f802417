/*
 * Exposes the Apple authorization-code exchange to the rest of the app. It passes the
 * authentication flow and code to the API through the base class's Call wrapper and returns the
 * resulting ApiResponse unchanged.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Acr.UserDialogs;
using static ProjectHermes.Common.Messages.AppleAuthTokenExchange;
using VelriVik.Mobile.Auth.Common.Shared.Services.EasyAuth;
using VelriVik.Mobile.Common.Shared.Infrastructure.MVVM;
using VelriVik.Mobile.Common.Shared.Infrastructure.REST;
using Serilog;
using ProjectHermes.Common.Messages.Enums;
using VelriVik.Mobile.Auth.Common.Shared.Services.Authentication;

namespace ProjectHermes.Rest.Services
{
    public class AuthApiService : HermesRestService, IAuthApiService
    {
        public AuthApiService(IHermesApi restApi, 
                              IEasyAuthService easyAuthService, 
                              IUserDialogs userDialogs, 
                              INavigationService navigationService,
                              IAuthenticationManager authenticationManager) 
            : base(restApi, easyAuthService, userDialogs, navigationService, authenticationManager)
        {
        }
        
        public async Task<ApiResponse<Response>> ExchangeAppleToken(AuthenticationFlow authenticationFlow, string authCode)
        {
            return await Call(() => 
            {
                // The source is created inside the delegate, so the 30-second limit starts when
                // Call invokes it, not when ExchangeAppleToken is entered; once the limit passes,
                // the request's token is cancelled.
                var tokenSource = new CancellationTokenSource();
                tokenSource.CancelAfter(TimeSpan.FromSeconds(30));

                return RestApi.ExchangeAppleToken(authenticationFlow, authCode, tokenSource.Token);
            });
        }
    }
}
