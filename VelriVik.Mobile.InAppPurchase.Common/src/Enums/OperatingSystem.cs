/*
 * Client platforms of a purchase; Unknown is zero and the default.
 */
namespace VelriVik.Mobile.InAppPurchase.Common.Enums
{
    public enum OperatingSystem
    {
        Unknown,
        Android,
        iOS
    }
}
