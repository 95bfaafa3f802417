/*
 * Subscription event codes carry explicit numbers because, with no converter attached,
 * System.Text.Json reads and writes this enum as its integer value.
 */
namespace VelriVik.Mobile.InAppPurchase.Common.Android.Notifications.Enums
{
    public enum SubscriptionNotificationType
    {
        Unknown = 0,
        Recovered = 1,
        Renewed = 2,
        Canceled = 3,
        Purchased = 4,
        OnHold = 5,
        InGracePeriod = 6,
        Restarted = 7,
        PriceChangeConfirmed = 8,
        Deferred = 9,
        Paused = 10,
        PauseScheduleChanged = 11,
        Revoked = 12,
        Expired = 13
    }
}
