// Stand-in for Plugin.InAppBilling: a store on which no payment can be made. It lists a product for each id
// asked, owns nothing, and refuses every purchase; only a test's own call sets a purchase as owned.
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Plugin.InAppBilling
{
    public class InAppBillingImplementation : IInAppBilling
    {
        private readonly object _lock = new object();
        private readonly List<(ItemType ItemType, InAppBillingPurchase Purchase)> _owned = new List<(ItemType, InAppBillingPurchase)>();

        public Task<bool> ConnectAsync(bool enablePendingPurchases = true) => Task.FromResult(true);

        public Task DisconnectAsync() => Task.CompletedTask;

        /// <summary>
        /// Each product is named by its id.
        /// </summary>
        public Task<IEnumerable<InAppBillingProduct>> GetProductInfoAsync(ItemType itemType, params string[] productIds) =>
            Task.FromResult<IEnumerable<InAppBillingProduct>>(productIds.Select(id => new InAppBillingProduct { ProductId = id, Name = id }).ToList());

        /// <summary>
        /// No payment can be made here, so the store refuses: an owned product as already owned, any
        /// other with PaymentNotAllowed.
        /// </summary>
        public Task<InAppBillingPurchase> PurchaseAsync(string productId, ItemType itemType, IInAppBillingVerifyPurchase verifyPurchase = null)
        {
            lock (_lock)
            {
                return Task.FromException<InAppBillingPurchase>(_owned.Any(owned => owned.Purchase.ProductId == productId)
                    ? new InAppBillingPurchaseException(PurchaseError.AlreadyOwned, $"{productId} is already owned.")
                    : new InAppBillingPurchaseException(PurchaseError.PaymentNotAllowed, "This device can make no payments."));
            }
        }

        public Task<IEnumerable<InAppBillingPurchase>> GetPurchasesAsync(ItemType itemType)
        {
            lock (_lock)
            {
                return Task.FromResult<IEnumerable<InAppBillingPurchase>>(_owned.Where(owned => owned.ItemType == itemType).Select(owned => owned.Purchase).ToList());
            }
        }

        /// <summary>
        /// False when no owned purchase has the token.
        /// </summary>
        public Task<bool> AcknowledgePurchaseAsync(string purchaseToken)
        {
            lock (_lock)
            {
                var owned = _owned.Select(entry => entry.Purchase).FirstOrDefault(purchase => purchase.PurchaseToken == purchaseToken);
                if (owned != null)
                {
                    owned.IsAcknowledged = true;
                }

                return Task.FromResult(owned != null);
            }
        }

        /// <summary>
        /// Consuming gives the product up, so it can be bought again; false when it isn't owned.
        /// </summary>
        public Task<bool> ConsumePurchaseAsync(string productId, string purchaseToken)
        {
            lock (_lock)
            {
                return Task.FromResult(_owned.RemoveAll(owned => owned.Purchase.ProductId == productId && owned.Purchase.PurchaseToken == purchaseToken) > 0);
            }
        }

        /// <summary>
        /// For tests only: sets a purchase as owned, as if it had been bought elsewhere.
        /// </summary>
        public void SetOwnedForTest(ItemType itemType, InAppBillingPurchase purchase)
        {
            lock (_lock)
            {
                _owned.Add((itemType, purchase));
            }
        }
    }
}
