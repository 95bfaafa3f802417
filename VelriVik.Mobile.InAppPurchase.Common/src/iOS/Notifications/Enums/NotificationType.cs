using System.ComponentModel;

namespace VelriVik.Mobile.InAppPurchase.Common.iOS.Notifications.Enums
{
    /// <summary>
    /// Unknown has no Description, so the converter returns it only as the fallback. Every other
    /// value's Description must match Apple's notification_type text exactly.
    /// </summary>
    public enum NotificationType
    {
        Unknown,
        // If an Apple Support canceled a user’s subscription, “Cancel” appears in cancellation_reason. A refund
        // will be initiated. /// "most likely user didn't buy it themselves (email receipt uh-oh?). Details @ https://developer.apple.com/documentation/appstorereceipts/cancellation_reason
        [Description("CANCEL")]
        Cancel,
        [Description("DID_CHANGE_RENEWAL_PREF")]
        DidChangeRenewalPreference,
        [Description("DID_CHANGE_RENEWAL_STATUS")]
        DidChangeRenewalStatus,
        [Description("DID_FAIL_TO_RENEW")]
        DidFailToRenew,
        [Description("DID_RECOVER")]
        DidRecover,
        [Description("DID_RENEW")]
        DidRenew,
        [Description("INITIAL_BUY")]
        InitialBuy,
        [Description("INTERACTIVE_RENEWAL")]
        InteractiveRenewal,
        [Description("RENEWAL")]
        Renewal,
        // Note: Undocumetned?
        [Description("REFUND")]
        Refund,
    }
}
