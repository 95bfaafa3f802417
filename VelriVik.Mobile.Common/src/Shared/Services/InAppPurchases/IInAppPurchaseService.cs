/*
 * Declares store operations over Plugin.InAppBilling types: listing products by id, buying one,
 * listing purchases, acknowledging a purchase token and consuming one. Every call is asynchronous,
 * and a purchase defaults to not consumable.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Plugin.InAppBilling;

namespace VelriVik.Mobile.Common.Shared.Services.InAppPurchases
{
    public interface IInAppPurchaseService
    {
        Task<IEnumerable<InAppBillingProduct>> RetrieveProducts(IList<string> productIds, ItemType itemType);
        Task<InAppBillingPurchase> PurchaseProduct(string productId, ItemType itemType, bool isConsumable = false);
        Task<IEnumerable<InAppBillingPurchase>> RetrievePurchases(ItemType itemType = ItemType.InAppPurchase);
        Task<bool> AcknowledgePurchase(string purchaseToken);
        Task<bool> ConsumePurchase(string productId, string purchaseToken);
    }
}
