/*
 * Checks a purchase reported by the billing plugin against the server before the app accepts it.
 * It loads the active profile and works out the purchase token from the signed data. It then
 * builds a validation request through InAppPurchaseFactory with the restore flag set to false and
 * sends it through the API service. The tokens are stored through the purchase manager only after
 * the server accepts the purchase, and the method returns true only in that case.
 */
using System.Text.Json;
using System.Threading.Tasks;
using ProjectHermes.Database;
using ProjectHermes.Features.InAppPurchases.Managers;
using ProjectHermes.Rest.Services;
using Plugin.InAppBilling;
using VelriVik.Mobile.InAppPurchase.Common.Android.InAppPurchases;
using Xamarin.Essentials;

namespace ProjectHermes.Services.InAppPurchase
{
    /// <summary>
    /// This service is responsible for handling the iOS and Android PURCHASED verification from the IInAppManager.
    /// </summary>
    public class InAppPurchaseVerificationService : IInAppBillingVerifyPurchase
    {
        private readonly IInAppPurchaseApiService _inAppPurchaseApiService;
        private readonly IProfileRepository _profileRepository;
        private readonly IInAppPurchaseManager _inAppPurchaseManager;

        public InAppPurchaseVerificationService(
            IInAppPurchaseApiService inAppPurchaseApiService,
            IProfileRepository profileRepository,
            IInAppPurchaseManager inAppPurchaseManager)
        {
            _inAppPurchaseApiService = inAppPurchaseApiService;
            _profileRepository = profileRepository;
            _inAppPurchaseManager = inAppPurchaseManager;
        }

        /// <summary>
        /// This method is responsible for starting the validating with the server
        /// </summary>
        public async Task<bool> VerifyPurchase(
            string signedData,
            string signature,
            string productId = null,
            string transactionId = null)
        {
            // The profile is needed so that the factory can include its id when the user is logged
            // in.
            var activeProfile = await _profileRepository.RetrieveActiveProfile();

            // On platforms other than Android, the signed data is passed through unchanged as the
            // purchase token.
            var purchaseToken = signedData;

            if (DeviceInfo.Platform == DevicePlatform.Android)
            {
                // On Android the signed data is a JSON receipt. A null result or a missing token
                // becomes an empty string, while malformed JSON makes System.Text.Json throw to
                // the caller.
                purchaseToken =
                    JsonSerializer.Deserialize<AndroidInAppPurchaseReceipt>(signedData)?.PurchaseToken ?? string.Empty;
            }

            var inAppReceiptValidationRequest =
                InAppPurchaseFactory.CreateReceiptValidationRequest(activeProfile, productId, transactionId, purchaseToken,
                    false);
            var validationResponse =
                await _inAppPurchaseApiService.VerifyInAppPurchase(inAppReceiptValidationRequest);

            // Only an explicit IsValid of false rejects a successful call. If Response or IsValid
            // is null, the comparison with false is false, and the purchase is treated as
            // verified.
            if (!validationResponse.IsSuccess || validationResponse.Response?.IsValid == false)
                return false;

            // The raw signed data is stored here, not the token extracted from it.
            await _inAppPurchaseManager.SaveiOSPurchaseTokens(productId, transactionId, signedData);

            return true;
        }
    }
}
