/*
 * Classifies an in-app product by purchase type: yearly and monthly premium are subscriptions, and
 * lifetime premium is a one-time product.
 */
using System.Linq;

using ProjectHermes.Common.Representations.Enums;

using VelriVik.Mobile.InAppPurchase.Common.Enums;

namespace ProjectHermes.Infrastructure.ExtensionMethods
{
    public static class InAppProductExtensionsMethods
    {
        private static readonly InAppProduct[] SubscriptionTypes = { InAppProduct.YearlyPremium, InAppProduct.MonthlyPremium };
        private static readonly InAppProduct[] ProductTypes = { InAppProduct.LifetimePremium };

        public static PurchaseType DetermineType(this InAppProduct inAppProduct)
        {
            if (SubscriptionTypes.Contains(inAppProduct))
            {
                return PurchaseType.Subscription;
            }

            if (ProductTypes.Contains(inAppProduct))
            {
                return PurchaseType.Product;
            }

            // Any value absent from both arrays, checked in that order, falls through to
            // consumable.
            return PurchaseType.Consumable;
        }
    }
}
