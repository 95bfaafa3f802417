using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using Plugin.InAppBilling;
using ProjectHermes.Features.InAppPurchases.Managers;
using ProjectHermes.Resources;
using Serilog;
using VelriVik.Mobile.Common.Shared.Infrastructure.MVVM;
using Xamarin.Essentials;

namespace ProjectHermes.Features.InAppPurchases
{
    /// <summary>
    /// The Premium offer: the products the purchase manager lists, each bought through it, and the
    /// restore of what the store already holds.
    /// </summary>
    public class PurchaseViewModel : BasePageViewModel
    {
        private readonly IInAppPurchaseManager _inAppPurchaseManager;
        private readonly IUserDialogs _userDialogs;

        private IList<InAppBillingProduct> _products = new List<InAppBillingProduct>();
        public IList<InAppBillingProduct> Products
        {
            get => _products;
            set
            {
                if (Equals(_products, value))
                    return;

                _products = value;
                RaisePropertyChanged(nameof(Products));
            }
        }

        [DoNotNotify]
        public ICommand PurchaseCommand => AwaitCommand.Create<string>(Purchase, o => !IsBusy);

        [DoNotNotify]
        public ICommand RestorePurchasesCommand => AwaitCommand.Create(RestorePurchases, o => !IsBusy);

        [DoNotNotify]
        public ICommand CloseCommand => AwaitCommand.Create(() => NavigationService.NavigateBack(true));

        public PurchaseViewModel(INavigationService navigationService, IInAppPurchaseManager inAppPurchaseManager, IUserDialogs userDialogs) : base(navigationService)
        {
            _inAppPurchaseManager = inAppPurchaseManager;
            _userDialogs = userDialogs;
        }

        public override async Task OnNavigatedTo()
        {
            Products = await _inAppPurchaseManager.RetrieveProducts();
        }

        /// <summary>
        /// The manager upgrades the account only when the store reports the product bought; a
        /// refused purchase leaves the page open and the account as it was.
        /// </summary>
        private async Task Purchase(string productId)
        {
            Log.Logger.Information("Purchase - Product Tapped - {ProductId}", productId);

            IsBusy = true;
            var isPurchased = await _inAppPurchaseManager.PurchaseProduct(productId);
            IsBusy = false;

            if (isPurchased)
                await NavigationService.NavigateBack(true);
        }

        /// <summary>
        /// The store is asked only with internet; the manager upgrades the account only for a
        /// purchase the server verifies, so the page stays open either way.
        /// </summary>
        private async Task RestorePurchases()
        {
            if (Connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                await _userDialogs.AlertAsync(MobileResources.RestorePurchasesInternetRequired, MobileResources.NoInternetHeader, MobileResources.Okay);
                return;
            }

            IsBusy = true;
            await _inAppPurchaseManager.RestoreAllPurchases();
            IsBusy = false;

            await _userDialogs.AlertAsync(MobileResources.PurchasesRestoredDetails, MobileResources.PurchasesRestoredHeader, MobileResources.Okay);
        }
    }
}
