/*
 * Purchase outcomes; only Purchased and Pending count as valid responses.
 */
namespace VelriVik.Mobile.InAppPurchase.Common.Enums
{
    public enum PurchaseState
    {
        Invalid,
        Purchased,
        Expired,
        Pending,
        Refunded
    }
}
