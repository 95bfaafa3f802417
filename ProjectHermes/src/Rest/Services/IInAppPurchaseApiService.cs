/*
 * Verifies and associates in-app purchases, returning ApiResponse wrappers. Verification takes the
 * shared InAppPurchaseValidationRequest, while association uses its own message types, which are
 * fully qualified because Response is statically imported from InAppPurchaseVerification.
 */
using System.Threading.Tasks;
using static ProjectHermes.Common.Messages.InAppPurchaseVerification;
using VelriVik.Mobile.Common.Shared.Infrastructure.REST;
using VelriVik.Mobile.InAppPurchase.Common;

namespace ProjectHermes.Rest.Services
{
    public interface IInAppPurchaseApiService
    {
        Task<ApiResponse<Response>> VerifyInAppPurchase(InAppPurchaseValidationRequest request);
        Task<ApiResponse<Common.Messages.AssociateInAppPurchase.Response>> AssociateInAppPurchase(Common.Messages.AssociateInAppPurchase.Request request);
    }
}
