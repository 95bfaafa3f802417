/*
 * Sends in-app purchase verification and association requests to the REST API. Verification may
 * run without a signed-in user: in that case no token is fetched and the empty starting value is
 * sent. Association always needs a token and fails early when the token is blank. Both methods
 * allow 20 seconds before cancelling. Both pass the API call through the inherited Call and return
 * its result unchanged.
 */
using Acr.UserDialogs;
using VelriVik.Mobile.Auth.Common.Shared.Services.Authentication;
using VelriVik.Mobile.Auth.Common.Shared.Services.EasyAuth;
using VelriVik.Mobile.Common.Shared.Infrastructure.MVVM;
using VelriVik.Mobile.Common.Shared.Infrastructure.REST;
using VelriVik.Mobile.InAppPurchase.Common;
using System.Threading;
using System.Threading.Tasks;
using System;
using static ProjectHermes.Common.Messages.InAppPurchaseVerification;

namespace ProjectHermes.Rest.Services
{
    public class InAppPurchaseApiService : HermesRestService, IInAppPurchaseApiService
    {
        /// <summary>
        /// Kept so that VerifyInAppPurchase can check login state before it decides whether to
        /// fetch a token.
        /// </summary>
        private readonly IAuthenticationManager _authenticationManager;

        public InAppPurchaseApiService(
                                       IHermesApi restApi,
                                       IEasyAuthService easyAuthService,
                                       IUserDialogs userDialogs,
                                       INavigationService navigationService,
                                       IAuthenticationManager authenticationManager
                                       ) : base(restApi, easyAuthService, userDialogs, navigationService, authenticationManager)
        {
            _authenticationManager = authenticationManager;
        }

        public async Task<ApiResponse<ProjectHermes.Common.Messages.InAppPurchaseVerification.Response>> VerifyInAppPurchase(InAppPurchaseValidationRequest request)
        {
            // The token starts empty so that a logged-out user's verification still goes out. An
            // early failure happens only for a logged-in user whose token comes back blank.
            var token = "";
            if (_authenticationManager.IsLoggedIn)
            { 
                token = await RetrieveEasyAuthToken();
                if (string.IsNullOrWhiteSpace(token))
                {
                    // Here Response resolves to InAppPurchaseVerification.Response through the
                    // static using, which matches the method's return type.
                    return new ApiResponse<Response>(false, null, null, "The Azure Session Token is Null");
                }
            }
            
            var tokenSource = new CancellationTokenSource();

            // Set our token source to cancel after 20 seconds
            tokenSource.CancelAfter(TimeSpan.FromSeconds(20));

            var response = await Call(() => RestApi.VerifyInAppPurchase(request, token, tokenSource.Token));

            return response;
        }

        /// <summary>
        /// Unlike verification, association does not check login state. A blank token always ends
        /// the call before any request is sent.
        /// </summary>
        public async Task<ApiResponse<ProjectHermes.Common.Messages.AssociateInAppPurchase.Response>> AssociateInAppPurchase(ProjectHermes.Common.Messages.AssociateInAppPurchase.Request request)
        {
            var token = await RetrieveEasyAuthToken();
            if (string.IsNullOrWhiteSpace(token))
            {
                return new ApiResponse<ProjectHermes.Common.Messages.AssociateInAppPurchase.Response>(false, null, null, "The Azure Session Token is Null");
            }

            var tokenSource = new CancellationTokenSource();

            // Set our token source to cancel after 20 seconds
            tokenSource.CancelAfter(TimeSpan.FromSeconds(20));

            // The response from Call is returned as is, with no status-specific handling such as
            // the 400 reset in the sync path.
            var response = await Call(() => RestApi.AssociateInAppPurchase(request, token, tokenSource.Token));

            return response;
        }
    }
}
