using System.Collections.Generic;
using System.Threading.Tasks;
using Plugin.InAppBilling;

namespace ProjectHermes.Features.InAppPurchases.Managers
{
    /// <summary>
    /// Wraps Plugin.InAppBilling for product lookup, purchasing and restoring.
    /// </summary>
    public interface IInAppPurchaseManager
    {
        /// <summary>
        /// Retrieve in-app billing products.
        /// </summary>
        Task<List<InAppBillingProduct>> RetrieveProducts();

        /// <summary>
        /// Retrieves a list of in-app purchases associated with the user.
        /// </summary>
        Task<IEnumerable<InAppBillingPurchase>> RetrieveInAppPurchases();

        /// <summary>
        /// Restores all the purchases for the user.
        /// </summary>
        Task RestoreAllPurchases();

        /// <summary>
        /// Purchases a product.
        /// </summary>
        /// <param name="productId">Product Identifier.</param>
        Task<bool> PurchaseProduct(string productId);

        /// <summary>
        /// Pending-payment handling, stored purchases, iOS token storage and account association
        /// sit alongside the main calls.
        /// </summary>
        Task ProcessPendingPayment();
        Task<IEnumerable<InAppBillingPurchase>> RetrieveStoredInAppPurchases();
        /// <summary>
        /// iOS purchase tokens are saved per product and transaction.
        /// </summary>
        Task SaveiOSPurchaseTokens(string productId, string transactionId, string purchaseToken);
        Task AssociateInAppPurchases();
    }
}
