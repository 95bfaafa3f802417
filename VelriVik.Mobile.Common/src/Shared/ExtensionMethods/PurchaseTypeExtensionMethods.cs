/*
 * Maps the app's PurchaseType onto the billing plugin's ItemType: subscriptions stay subscriptions
 * and products become one-time in-app purchases.
 */
using System;
using Plugin.InAppBilling;
using VelriVik.Mobile.InAppPurchase.Common.Enums;

namespace VelriVik.Mobile.Common.Shared.ExtensionMethods
{
    public static class PurchaseTypeExtensionMethods
    {
        public static ItemType ToItemType(this PurchaseType purchaseType)
        {
            switch (purchaseType)
            {
                case PurchaseType.Subscription:
                    return ItemType.Subscription;
                case PurchaseType.Product:
                    return ItemType.InAppPurchase;
                default:
                    // Any value not listed above, including an undefined cast integer, throws
                    // instead of picking a billing type.
                    throw new Exception($"PurchaseTypeExtensionMethods - Unable to convert from PurchaseType -{purchaseType} to ItemType");
            }
        }
    }
}
