/*
 * Wraps the in-app billing plugin so that every operation runs through ProcessRequest, which
 * checks internet access, connects, runs the request and disconnects in finally. Caught failures
 * become localised alerts queued on the main thread, most are logged via Serilog, and callers get
 * the type's default value (null or false). PurchaseProduct also finishes a completed purchase by
 * consuming or acknowledging it, which goes through ProcessRequest again with its own connection.
 * It alerts the user when a payment is pending.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Plugin.InAppBilling;
using Serilog;
using Xamarin.Essentials;

namespace VelriVik.Mobile.Common.Shared.Services.InAppPurchases
{
    using Common = VelriVik.Mobile.Common.Shared.Localisation.Common;

    public class InAppPurchaseService : IInAppPurchaseService
    {
        private readonly IUserDialogs _userDialogs;
        private readonly IInAppBillingVerifyPurchase _inAppBillingPurchaseVerification;
        private readonly bool _enablePendingPurchases;
        /// <summary>
        /// These errors are left out of the log, but the switch below still maps them to an alert,
        /// so the user sees a message for them.
        /// </summary>
        private readonly IList<PurchaseError> _purchaseErrorsToNotLog = new List<PurchaseError>
        {
            PurchaseError.AlreadyOwned,
            PurchaseError.UserCancelled,
        };

        public InAppPurchaseService(IUserDialogs userDialogs,
            IInAppBillingVerifyPurchase inAppBillingPurchaseVerification,
            bool enablePendingPurchases)
        {
            _userDialogs = userDialogs;
            _inAppBillingPurchaseVerification = inAppBillingPurchaseVerification;
            _enablePendingPurchases = enablePendingPurchases;
        }

        public async Task<IEnumerable<InAppBillingProduct>> RetrieveProducts(IList<string> productIds, ItemType itemType)
        {
            return await ProcessRequest(async billing =>
            {
                return await billing.GetProductInfoAsync(itemType, productIds.ToArray());
            });
        }

        public async Task<InAppBillingPurchase> PurchaseProduct(string productId, ItemType itemType, bool isConsumable)
        {
            return await ProcessRequest(async billing =>
            {
                var purchaseResult = await billing.PurchaseAsync(productId, itemType, _inAppBillingPurchaseVerification);

                // A null result matches no case and is returned as null. States other than
                // Purchased and Pending are returned unchanged with no follow-up.
                switch (purchaseResult?.State)
                {
                    case PurchaseState.Purchased:
                        // Consume or acknowledge runs a nested ProcessRequest that connects and
                        // disconnects before this request ends. If ProcessPurchase throws, the
                        // outer catch shows the general error and the caller gets null even though
                        // the store reported a purchase.
                        await ProcessPurchase(productId, itemType, purchaseResult, isConsumable);
                        break;
                    case PurchaseState.Pending:
                        // The alert is queued on the UI thread and not awaited, so the pending
                        // purchase is returned at once.
                        MainThread.BeginInvokeOnMainThread(async () =>
                        {
                            await _userDialogs.AlertAsync(Common.InAppPurchasePaymentPendingDetails, Common.InAppPurchasePaymentPendingHeader, Common.Ok);
                        });
                        break;
                }

                return purchaseResult;
            });
        }

        public async Task<IEnumerable<InAppBillingPurchase>> RetrievePurchases(ItemType itemType)
        {
            return await ProcessRequest(async billing =>
            {
                return await billing.GetPurchasesAsync(itemType);
            });
        }

        public async Task<bool> AcknowledgePurchase(string purchaseToken)
        {
            return await ProcessRequest(async billing =>
            {
                return await billing.AcknowledgePurchaseAsync(purchaseToken);
            });
        }

        public async Task<bool> ConsumePurchase(string productId, string purchaseToken)
        {
            return await ProcessRequest(async billing =>
            {
                return await billing.ConsumePurchaseAsync(productId, purchaseToken);
            });
        }

        /// <summary>
        /// Every public call runs through here in the same order: offline check, connect, request,
        /// exception-to-alert mapping, disconnect.
        /// </summary>
        private async Task<T> ProcessRequest<T>(Func<IInAppBilling, Task<T>> request)
        {
            // Anything short of full internet access, such as constrained or local-only access, is
            // rejected before a connection is opened.
            if (Connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                MainThread.BeginInvokeOnMainThread(async () =>
                {
                    await _userDialogs.AlertAsync(Common.InternetRequiredForInAppPurchases, Common.NoInternet, Common.Ok);
                });
                return default;
            }

            var billing = CrossInAppBilling.Current;
            var isSuccess = false;
            T result = default;

            try
            {
                var connected = await billing.ConnectAsync(_enablePendingPurchases);

                if (!connected)
                {
                    MainThread.BeginInvokeOnMainThread(async () =>
                    {
                        await _userDialogs.AlertAsync(Common.InAppPurchaseUnableToConnect, Common.InAppPurchaseErrorHeader, Common.Ok);
                    });
                    // Returning inside the try still runs finally, so DisconnectAsync is called
                    // after a failed connect too.
                    return default;
                }

                result = await request(billing);
                // This is set only when the request completes without throwing, so every catch
                // path leaves it false.
                isSuccess = true;
            }
            catch (TaskCanceledException)
            {
            }
            catch (InAppBillingPurchaseException purchaseException)
            {
                if (!_purchaseErrorsToNotLog.Contains(purchaseException.PurchaseError))
                {
                    Log.Logger.Error(purchaseException, "In App Purchase Error - {PurchaseError}", purchaseException.PurchaseError);
                }

                // Any error not listed falls back to the general message.
                var message = purchaseException.PurchaseError switch
                {
                    PurchaseError.AppStoreUnavailable => Common.InAppPurchaseAppStoreUnavailable,
                    PurchaseError.BillingUnavailable => Common.InAppPurchaseBillingUnavailable,
                    PurchaseError.PaymentInvalid => Common.InAppPurchasePaymentInvalid,
                    PurchaseError.PaymentNotAllowed => Common.InAppPurchasePaymentNotAllowed,
                    PurchaseError.ItemUnavailable => Common.InAppPurchaseItemNotAvailable,
                    PurchaseError.UserCancelled => Common.InAppPurchaseUserCancelled,
                    PurchaseError.RestoreFailed => Common.InAppPurchaseRestoreFailed,
                    PurchaseError.ServiceUnavailable => Common.InAppPurchaseServiceUnavailable,
                    PurchaseError.AlreadyOwned => Common.InAppPurchaseAlreadyOwned,
                    PurchaseError.NotOwned => Common.InAppPurchaseNotOwned,
                    _ => Common.InAppPurchaseGeneralError,
                };

                MainThread.BeginInvokeOnMainThread(async () =>
                {
                    await _userDialogs.AlertAsync(message, Common.InAppPurchaseErrorHeader, Common.Ok);
                });
            }
            catch (Exception exception)
            {
                // Every other exception lands here, including the ArgumentException from
                // ProcessPurchase. It is logged with its message and shown as the general error.
                Log.Logger.Error(exception, "In App Purchase Error - Unknown Error {ErrorMessage}", exception.Message);

                MainThread.BeginInvokeOnMainThread(async () =>
                {
                    await _userDialogs.AlertAsync(Common.InAppPurchaseGeneralError, Common.InAppPurchaseErrorHeader, Common.Ok);
                });
            }
            finally
            {
                // Because this is awaited in finally, an exception thrown while disconnecting
                // propagates to the caller in place of the result.
                await billing.DisconnectAsync();
            }

            // Cancellation is swallowed without a log or alert and ends here like the other
            // failures. It yields null for products, purchases and purchase lists, and false for
            // acknowledge and consume.
            return isSuccess ? result : default;
        }

        private async Task ProcessPurchase(string productId, ItemType itemType, InAppBillingPurchase inAppBillingPurchase, bool isConsumable)
        {
            // This check runs before any store call, so the invalid combination never reaches
            // consume or acknowledge.
            if (itemType == ItemType.Subscription && isConsumable)
            {
                throw new ArgumentException($"In App Purchase Service - A Subscription cannot be consumable");
            }

            // A purchase the store already marks acknowledged needs no call. An unacknowledged
            // non-consumable is acknowledged by its token, and a consumable one is consumed by
            // product id and token.
            if (!inAppBillingPurchase.IsAcknowledged)
            {
                if (isConsumable)
                {
                    await ConsumePurchase(productId, inAppBillingPurchase.PurchaseToken);
                }
                else
                {
                    await AcknowledgePurchase(inAppBillingPurchase.PurchaseToken);
                }
            }
        }
    }
}
