/*
 * Kinds of purchase; Unknown is zero, the default value.
 */
namespace VelriVik.Mobile.InAppPurchase.Common.Enums
{
    public enum PurchaseType
    {
        Unknown,
        Product,
        Subscription,
        Consumable
    }
}
