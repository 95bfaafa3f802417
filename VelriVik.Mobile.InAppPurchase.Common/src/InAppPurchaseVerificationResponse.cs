/*
 * Reports a validation result for a request, which it carries back as OriginalRequest. IsValid
 * derives from PurchaseState, so setting the state is what decides validity.
 */
using VelriVik.Mobile.InAppPurchase.Common.Enums;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace VelriVik.Mobile.InAppPurchase.Common
{
    public class InAppPurchaseVerificationResponse
    {
        static readonly IList<PurchaseState> ValidPurchaseStates = new List<PurchaseState> { PurchaseState.Purchased, PurchaseState.Pending };

        /// <summary>
        /// The only constructor; System.Text.Json can use it by matching originalRequest to the
        /// OriginalRequest property.
        /// </summary>
        public InAppPurchaseVerificationResponse(InAppPurchaseValidationRequest originalRequest)
        {
            OriginalRequest = originalRequest;
        }

        [JsonPropertyName("purchaseState")]
        public PurchaseState PurchaseState { get; set; } = PurchaseState.Purchased;

        [JsonPropertyName("purchaseDateMs")]
        public string PurchaseDateMs { get; set; } = "";

        /// <summary>
        /// Not serialized; recomputed from PurchaseState, so Expired or Refunded gives false.
        /// </summary>
        [JsonIgnore]
        public bool IsValid { get { return ValidPurchaseStates.Contains(PurchaseState); } }

        [JsonPropertyName("originalRequest")]
        public InAppPurchaseValidationRequest OriginalRequest { get; set; }

        [JsonPropertyName("error")]
        public string Error { get; set; } = "";

        /// <summary>
        /// When a purchase is restored, mapping the old subscription/product ID to the new transaction ID
        /// </summary>
        [JsonPropertyName("transactionId")]
        public string TransactionId { get; set; } = "";
    }
}
