/*
 * Base for the app's REST services that fetches the EasyAuth session token and turns token
 * failures into user prompts. A NotLoggedIn failure posts a login prompt to the main thread
 * without waiting for it. A TokenExpired failure waits for the prompt, and if the user accepts, it
 * logs in again with the current provider and fetches a fresh token. Any other failure reason
 * yields an empty string, and exceptions other than AuthorisationTokenException reach the caller.
 */
using System;
using System.Threading.Tasks;
using Acr.UserDialogs;
using ProjectHermes.Resources;
using Serilog;
using VelriVik.Mobile.Auth.Common.Shared.Services.Authentication;
using VelriVik.Mobile.Auth.Common.Shared.Services.Authentication.Exceptions;
using VelriVik.Mobile.Auth.Common.Shared.Services.EasyAuth;
using VelriVik.Mobile.Common.Shared.Infrastructure.MVVM;
using VelriVik.Mobile.Common.Shared.Infrastructure.REST;
using Xamarin.Essentials;
using ProjectHermes.Features.Login;
using Refit;

namespace ProjectHermes.Rest
{
    public class HermesRestService : BaseRestService<IHermesApi>
    {
        private readonly IEasyAuthService _easyAuthService;
        private readonly IUserDialogs _userDialogs;
        private readonly INavigationService _navigationService;
        private readonly IAuthenticationManager _authenticationManager;

        protected const string EasyAuthTokenNull = "The Azure Session Token is Null";
        
        protected HermesRestService(IHermesApi restApi, 
                                    IEasyAuthService easyAuthService, 
                                    IUserDialogs userDialogs, 
                                    INavigationService navigationService,
                                    IAuthenticationManager authenticationManager) 
            : base(restApi)
        {
            _easyAuthService = easyAuthService;
            _userDialogs = userDialogs;
            _navigationService = navigationService;
            _authenticationManager = authenticationManager;
        }

        protected async Task<string> RetrieveEasyAuthToken()
        {
            try
            {
                return await _easyAuthService.RetrieveToken();
            }
            catch(AuthorisationTokenException ex)
            {
                if(ex.FailureReason == AuthorisationTokenFailureReason.NotLoggedIn)
                {
                    // Fire-and-forget: the dialog and any navigation to LoginViewModel happen
                    // after this method has already returned an empty token, so the current
                    // request goes on without one.
                    MainThread.BeginInvokeOnMainThread(async () => 
                    {
                        var userWantsToLogin = await _userDialogs.ConfirmAsync(MobileResources.NotLoggedIn, MobileResources.LoginRequired, MobileResources.Login, MobileResources.Cancel);
                        if(userWantsToLogin)
                        {
                            await _navigationService.NavigateTo<LoginViewModel>();
                        }
                    });
                }

                if(ex.FailureReason == AuthorisationTokenFailureReason.TokenExpired)
                {
                    // Awaited, unlike the NotLoggedIn branch, so the caller receives the refreshed
                    // token; the dialog itself runs on the main thread.
                    return await MainThread.InvokeOnMainThreadAsync(async () => 
                    {
                        var userWantsToLogin = await _userDialogs.ConfirmAsync(MobileResources.LoginRequiredTokenExpired, MobileResources.LoginRequired, MobileResources.Login, MobileResources.Cancel);
                        var expiredToken = "";
                        if(userWantsToLogin)
                        {
                            // Login or retrieval errors are logged, not thrown, and leave the
                            // result as an empty string, which is the same value returned when the
                            // user cancels.
                            try
                            {
                                await _authenticationManager.Login(_authenticationManager.AuthProvider);
                                expiredToken = await _easyAuthService.RetrieveToken();
                            }
                            catch(Exception e)
                            {
                                Log.Logger.Error(e, "Hermes Rest Service - Error Refreshing Expired Token {Message}", e.Message);
                            }
                        }
                        return expiredToken;
                    });
                }

                // Reached after a NotLoggedIn failure and for any failure reason other than
                // TokenExpired.
                return "";
            }
        }
    }
}
