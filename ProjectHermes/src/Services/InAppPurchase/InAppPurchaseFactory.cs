/*
 * Builds the two request messages sent to the server for in-app purchases: one that asks the
 * server to validate a receipt, and one that associates a purchase. Both methods detect the
 * operating system from the device platform, derive the purchase type from the product id, and
 * attach the app's package name. Only the validation request carries a profile id and a restore
 * flag.
 */
using ProjectHermes.Common.Messages;
using ProjectHermes.Common.Representations.Enums;
using ProjectHermes.Common.Representations.Profile;
using ProjectHermes.Infrastructure.ExtensionMethods;
using VelriVik.Mobile.InAppPurchase.Common;
using VelriVik.Mobile.InAppPurchase.Common.Enums;
using Xamarin.Essentials;
using OperatingSystem = VelriVik.Mobile.InAppPurchase.Common.Enums.OperatingSystem;

namespace ProjectHermes.Services.InAppPurchase
{
    public static class InAppPurchaseFactory
    {
        public static InAppPurchaseValidationRequest CreateReceiptValidationRequest(
            Profile profile,
            string productId,
            string transactionId,
            string purchaseToken,
            bool isRestorePurchase)
        {
            // Platforms other than Android and iOS are sent as Unknown, and the server decides
            // how to handle that.
            var operatingSystem = Xamarin.Essentials.DeviceInfo.Platform ==
                                  DevicePlatform.Android
                ? OperatingSystem.Android
                : DeviceInfo.Platform.Equals(DevicePlatform.iOS)
                    ? OperatingSystem.iOS
                    : OperatingSystem.Unknown;

            // A user who is not logged in sends an empty profile id, not null.
            var profileId = profile.IsLoggedIn ? profile.Id : string.Empty;

            // The purchase type comes from mapping the product id to an in-app product and asking
            // that product for its type, so the caller only supplies the id.
            var purchaseType = productId.ToInAppProduct().DetermineType();

            // The constructor arguments are positional, and three of them are strings, so a swap
            // of productId, transactionId or purchaseToken would still compile.
            return new InAppPurchaseValidationRequest(
                operatingSystem,
                profileId,
                purchaseType,
                AppInfo.PackageName,
                productId,
                transactionId,
                purchaseToken,
                isRestorePurchase);
        }

        /// <summary>
        /// Unlike the validation request, this request carries no profile id and no restore flag.
        /// </summary>
        public static AssociateInAppPurchase.Request
            CreateAssociateInAppPurchaseRequest(
                string productId,
                string transactionId,
                string purchaseToken)
        {
            var operatingSystem = Xamarin.Essentials.DeviceInfo.Platform ==
                                  DevicePlatform.Android
                ? OperatingSystem.Android
                : DeviceInfo.Platform.Equals(DevicePlatform.iOS)
                    ? OperatingSystem.iOS
                    : OperatingSystem.Unknown;

            var purchaseType = productId.ToInAppProduct().DetermineType();

            // Here transactionId comes before productId, which is the reverse of the order used in
            // the validation request.
            return new AssociateInAppPurchase.Request(
                operatingSystem,
                purchaseType,
                AppInfo.PackageName,
                transactionId,
                productId,
                purchaseToken);
        }
    }
}
