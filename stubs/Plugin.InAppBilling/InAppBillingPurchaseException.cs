// Stand-in for Plugin.InAppBilling: the store's refusal of a request.
using System;

namespace Plugin.InAppBilling
{
    public enum PurchaseError
    {
        AppStoreUnavailable,
        BillingUnavailable,
        PaymentInvalid,
        PaymentNotAllowed,
        ItemUnavailable,
        UserCancelled,
        RestoreFailed,
        ServiceUnavailable,
        AlreadyOwned,
        NotOwned
    }

    public class InAppBillingPurchaseException : Exception
    {
        public InAppBillingPurchaseException(PurchaseError error, string message) : base(message)
        {
            PurchaseError = error;
        }

        public PurchaseError PurchaseError { get; }
    }
}
