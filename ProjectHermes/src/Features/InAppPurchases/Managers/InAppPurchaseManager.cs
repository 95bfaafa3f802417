/*
 * Runs in-app purchase flows against the store billing service, the local profile repository and a
 * backend API. Each path that confirms a purchase sets the active profile's account type to Paid,
 * saves it and sends "AccountUpgraded" through the messaging center. Purchases still awaiting
 * payment are kept in preferences as a "|"-joined list of product ids, which ProcessPendingPayment
 * settles later. On iOS, purchase ids and tokens are kept as JSON in secure storage under one key,
 * so that AssociateInAppPurchases can report them to the backend. On Android they are read from
 * the store instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Text.Json;
using System.Threading.Tasks;
using Humanizer;
using Plugin.InAppBilling;
using ProjectHermes.Common.Representations.Enums;
using ProjectHermes.Database;
using ProjectHermes.Rest.Services;
using VelriVik.Common.ExtensionMethods;
using VelriVik.Mobile.Auth.Common.Shared.Services.Authentication;
using VelriVik.Mobile.Common.Shared.Services.InAppPurchases;
using VelriVik.Mobile.Common.Shared.ExtensionMethods;
using VelriVik.Mobile.Common.Shared.Infrastructure.MVVM;
using VelriVik.Mobile.InAppPurchase.Common.Enums;
using Xamarin.Essentials;
using Xamarin.Forms;
using ProjectHermes.Services.InAppPurchase;
using ProjectHermes.Infrastructure.ExtensionMethods;
using Serilog;
using ProjectHermes.Services.Platform;
using PurchaseState = Plugin.InAppBilling.PurchaseState;

namespace ProjectHermes.Features.InAppPurchases.Managers
{
    public class InAppPurchaseManager : IInAppPurchaseManager
    {
        /// <summary>
        /// The store and API services arrive as Lazy, so neither is created until a method first
        /// reads its Value.
        /// </summary>
        public InAppPurchaseManager(Lazy<IInAppPurchaseService> inAppPurchaseService,
                                     IProfileRepository profileRepository,
                                     IPreferencesService preferencesService,
                                     INavigationService navigationService,
                                     Lazy<IInAppPurchaseApiService> inAppPurchaseApiService,
                                     IMessagingCenter messagingCenter,
                                     IAuthenticationManager authenticationManager)
        {
            _inAppPurchaseService = inAppPurchaseService;
            _profileRepository = profileRepository;
            _preferencesService = preferencesService;
            _inAppPurchaseApiService = inAppPurchaseApiService;
            _navigationService = navigationService;
            _messagingCenter = messagingCenter;
            _authenticationManager = authenticationManager;
            // Every InAppProduct value is mapped to its description text, and that text serves as
            // the store product id. The list is built once and later decides which returned
            // purchases may upgrade the account.
            _inAppProductIds = Enum.GetValues(typeof(InAppProduct))
                                   .Cast<InAppProduct>()
                                   .Select(x => x.GetDescription())
                                   .ToList();
        }

        /// <summary>
        /// Asks the store only for products whose enum type is Subscription. A null store result
        /// becomes an empty list, so callers never receive null.
        /// </summary>
        public async Task<List<InAppBillingProduct>> RetrieveProducts()
        {
            var products = (await _inAppPurchaseService.Value.RetrieveProducts(RetrieveInAppProducts(PurchaseType.Subscription), ItemType.InAppPurchase).ConfigureAwait(false))?.ToList() ?? new List<InAppBillingProduct>();
            foreach (var currentProduct in products)
            {
                // The non-greedy pattern strips each parenthesised run and then trims, e.g.
                // "Premium Monthly (App)" becomes "Premium Monthly".
                currentProduct.Name = Regex.Replace(currentProduct.Name, @"\(.+?\)", "").Trim();
            }

            return products;
        }

        public async Task AssociateInAppPurchases()
        {
            // When no user is logged in, the method returns without reading any purchases.
            if (_authenticationManager.IsLoggedIn)
            {
                var inAppPurchases = await RetrieveStoredInAppPurchases().ConfigureAwait(false);
                // Every request is started inside the Select before anything is awaited, so all
                // association calls run concurrently.
                var associatedInAppPurchases = inAppPurchases?.Select(currentInAppPurchase => InAppPurchaseFactory.CreateAssociateInAppPurchaseRequest(currentInAppPurchase.ProductId, currentInAppPurchase.Id, currentInAppPurchase.PurchaseToken))
                                                              .Select(request => _inAppPurchaseApiService.Value.AssociateInAppPurchase(request)).ToList();
                // A null purchase list yields a null request list, and the method stops here.
                if (associatedInAppPurchases == null)
                {
                    return;
                }

                // If any association call fails, its exception surfaces from this await.
                await Task.WhenAll(associatedInAppPurchases).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Sends the store's purchases to the backend one at a time and stops at the first that
        /// validates. If there is no active profile, nothing is verified.
        /// </summary>
        public async Task RestoreAllPurchases()
        {
            var purchases = (await _inAppPurchaseService.Value.RetrievePurchases().ConfigureAwait(false))?.ToList() ?? new List<InAppBillingPurchase>();
            var activeProfile = await _profileRepository.RetrieveActiveProfile().ConfigureAwait(false);
            if (activeProfile == null)
            {
                return;
            }

            foreach (var currentPurchase in purchases)
            {
                var inAppPurchaseValidationRequest = InAppPurchaseFactory.CreateReceiptValidationRequest(activeProfile, currentPurchase.ProductId, currentPurchase.Id, currentPurchase.PurchaseToken, true);
                var inAppPurchaseVerificationResponse = await _inAppPurchaseApiService.Value.VerifyInAppPurchase(inAppPurchaseValidationRequest).ConfigureAwait(false);
                if (inAppPurchaseVerificationResponse?.Response?.IsValid == true)
                {
                    activeProfile.AccountType = AccountType.Paid;
                    var profileUpdateTask = _profileRepository.Update(activeProfile);
                    // On iOS the token must be in secure storage before AssociateInAppPurchases
                    // runs, because that method reads the stored list on that platform.
                    var notificationTask = SaveiOSPurchaseTokens(currentPurchase.ProductId, currentPurchase.Id, currentPurchase.PurchaseToken);
                    // The profile save and the token save run together, and both finish before the
                    // association step.
                    await Task.WhenAll(notificationTask, profileUpdateTask).ConfigureAwait(false);
                    await AssociateInAppPurchases().ConfigureAwait(false);
                    _messagingCenter.Send(this, "AccountUpgraded");
                    // Later purchases are not checked once one has upgraded the account.
                    break;
                }
            }
        }

        public async Task<IEnumerable<InAppBillingPurchase>> RetrieveInAppPurchases()
        {
            var allPurchases = await _inAppPurchaseService.Value.RetrievePurchases().ConfigureAwait(false);
            // A null store result becomes an empty list.
            return allPurchases ?? new List<InAppBillingPurchase>();
        }

        /// <summary>
        /// Returns true for an upgraded account and also for a pending payment. It returns false
        /// when there is no active profile, when the store returns no purchase, or when the product
        /// or state is not accepted.
        /// </summary>
        public async Task<bool> PurchaseProduct(string productId)
        {
            var activeProfile = await _profileRepository.RetrieveActiveProfile().ConfigureAwait(false);
            if (activeProfile == null)
            {
                return false;
            }

            // The product id is resolved to its enum value and purchase type, which gives the
            // store item type for the purchase call.
            var itemType = productId.ToInAppProduct()
                                    .DetermineType()
                                    .ToItemType();
            var currentPurchase = await _inAppPurchaseService.Value.PurchaseProduct(productId, itemType);
            if (currentPurchase == null)
            {
                Log.Information("In App Purchase - Failed - ProductId : {ProductId} ProductType : {ProductType}", productId, productId.ToInAppProduct().DetermineType().Humanize());
                return false;
            }

            // Upgrades only when the returned product id is one of the enum descriptions and its
            // state is FreeTrial or Purchased.
            if (_inAppProductIds.Contains(currentPurchase.ProductId) && _validPurchaseStates.Contains(currentPurchase.State))
            {
                activeProfile.AccountType = AccountType.Paid;
                await _profileRepository.Update(activeProfile).ConfigureAwait(false);
                _messagingCenter.Send(this, "AccountUpgraded");
                Log.Information("In App Purchase - Successful - ProductId : {ProductId} ProductType : {ProductType}", productId, productId.ToInAppProduct().DetermineType().Humanize());
                return true;
            }

            if (currentPurchase.State == PurchaseState.PaymentPending)
            {
                // Appends to the stored list. When the stored value is "" it splits into one empty
                // entry, so adding "a" stores "|a". ProcessPendingPayment drops that blank entry
                // when it reads the list.
                var pendingPayments = _preferencesService.PendingPayments.Split("|").ToList();
                pendingPayments.Add(currentPurchase.ProductId);
                _preferencesService.PendingPayments = String.Join("|", pendingPayments);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Does nothing when no pending ids are stored. Otherwise it settles at most one pending
        /// purchase per call.
        /// </summary>
        public async Task ProcessPendingPayment()
        {
            if (!string.IsNullOrWhiteSpace(_preferencesService.PendingPayments))
            {
                var existingPendingPayments = _preferencesService.PendingPayments.Split("|").Where(x => !string.IsNullOrWhiteSpace(x)).ToList();
                // Subscription purchases and default-type purchases are merged, so a pending id is
                // found whichever item type it was bought as.
                var allPurchases = (await _inAppPurchaseService.Value.RetrievePurchases(ItemType.Subscription).ConfigureAwait(false) ?? new List<InAppBillingPurchase>()).ToList();
                allPurchases.AddRange((await _inAppPurchaseService.Value.RetrievePurchases().ConfigureAwait(false) ?? new List<InAppBillingPurchase>()).ToList());
                // The first purchase whose product id is still pending is the one processed.
                var pendingPurchase = allPurchases.FirstOrDefault(x => existingPendingPayments.Contains(x.ProductId));
                if (pendingPurchase == null)
                {
                    // When none of the store's purchases matches a pending id, the whole pending
                    // list is cleared.
                    _preferencesService.PendingPayments = "";
                    return;
                }

                // A purchase in any other state leaves the list unchanged, so a later call checks
                // it again.
                if (pendingPurchase.State == PurchaseState.Purchased)
                {
                    var activeProfile = await _profileRepository.RetrieveActiveProfile().ConfigureAwait(false);
                    if (activeProfile == null)
                    {
                        // Returning here keeps the pending list intact for a later attempt.
                        return;
                    }

                    activeProfile.AccountType = AccountType.Paid;
                    await _profileRepository.Update(activeProfile).ConfigureAwait(false);
                    // The purchase is acknowledged only after the profile save has finished. The
                    // settled id is then removed, and the remaining ids are written back.
                    await _inAppPurchaseService.Value.AcknowledgePurchase(pendingPurchase.PurchaseToken).ConfigureAwait(false);
                    existingPendingPayments.Remove(pendingPurchase.ProductId);
                    _preferencesService.PendingPayments = String.Join("|", existingPendingPayments);
                    _messagingCenter.Send(this, "AccountUpgraded");
                    // The earlier ConfigureAwait(false) calls may resume off the UI thread, so the
                    // modal navigation is posted to the main thread.
                    MainThread.BeginInvokeOnMainThread(async () =>
                    {
                        await _navigationService.NavigateToModal<AccountTypeChangedViewModel>(activeProfile.AccountType);
                    });
                    Log.Information("In App Purchase - Pending Payment Successful : {ProductId}", pendingPurchase.ProductId);
                }
            }
        }

        /// <summary>
        /// On Android this reads the live store purchases. On other platforms it reads the JSON
        /// list kept by SaveiOSPurchaseTokens. A missing or blank stored value gives an empty list.
        /// </summary>
        public async Task<IEnumerable<InAppBillingPurchase>> RetrieveStoredInAppPurchases()
        {
            var inAppPurchases = new List<InAppBillingPurchase>() as IEnumerable<InAppBillingPurchase>;
            if (Device.RuntimePlatform == Device.Android)
            {
                inAppPurchases = await RetrieveInAppPurchases().ConfigureAwait(false);
            }
            else
            {
                var storedInAppPurchaseTokens = await SecureStorage.GetAsync(InAppPurchaseTokens).ConfigureAwait(false);
                if (!string.IsNullOrWhiteSpace(storedInAppPurchaseTokens))
                {
                    inAppPurchases = JsonSerializer.Deserialize<IList<InAppBillingPurchase>>(storedInAppPurchaseTokens) ?? new List<InAppBillingPurchase>();
                }
            }

            return inAppPurchases;
        }

        /// <summary>
        /// Runs only on iOS, and only when both productId and transactionId are non-blank. It keeps
        /// one entry per product id.
        /// </summary>
        public async Task SaveiOSPurchaseTokens(string productId, string transactionId, string purchaseToken)
        {
            if (DeviceInfo.Platform == DevicePlatform.iOS && !string.IsNullOrWhiteSpace(productId) && !string.IsNullOrWhiteSpace(transactionId))
            {
                var storedInAppPurchaseTokens = await SecureStorage.GetAsync(InAppPurchaseTokens).ConfigureAwait(false);
                var storedInAppPurchases = storedInAppPurchaseTokens == null ? new List<InAppBillingPurchase>() as IList<InAppBillingPurchase> : JsonSerializer.Deserialize<IList<InAppBillingPurchase>>(storedInAppPurchaseTokens) ?? new List<InAppBillingPurchase>();
                // Drops any earlier entry for the same product. E.g. the stored list [A:t1, B:t2]
                // saved with A:t3 becomes [B:t2, A:t3].
                storedInAppPurchases = storedInAppPurchases.Where(x => x.ProductId != productId).ToList();
                storedInAppPurchases.Add(new InAppBillingPurchase { Id = transactionId, ProductId = productId, PurchaseToken = purchaseToken });
                await SecureStorage.SetAsync(InAppPurchaseTokens, JsonSerializer.Serialize(storedInAppPurchases)).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Returns the description text of each InAppProduct value whose DetermineType matches
        /// purchaseType.
        /// </summary>
        private static IList<string> RetrieveInAppProducts(PurchaseType purchaseType)
        {
            return Enum.GetValues(typeof(InAppProduct))
                .Cast<InAppProduct>()
                .Where(x => x.DetermineType() == purchaseType).Select(x => x.GetDescription())
                .ToList();
        }

        /// <summary>
        /// The secure storage key that both the reader and the writer of the iOS token list use.
        /// </summary>
        private const string InAppPurchaseTokens = "InAppPurchaseTokens";

        private readonly Lazy<IInAppPurchaseService> _inAppPurchaseService;
        private readonly IProfileRepository _profileRepository;
        private readonly IPreferencesService _preferencesService;
        private readonly INavigationService _navigationService;
        private readonly Lazy<IInAppPurchaseApiService> _inAppPurchaseApiService;
        private readonly IMessagingCenter _messagingCenter;
        private readonly IAuthenticationManager _authenticationManager;
        private readonly IList<string> _inAppProductIds;

        /// <summary>
        /// The purchase states PurchaseProduct treats as completed. A PaymentPending state instead
        /// goes to the pending list.
        /// </summary>
        private readonly IList<PurchaseState> _validPurchaseStates = new List<PurchaseState>
        {
            PurchaseState.FreeTrial,
            PurchaseState.Purchased
        };
    }
}
