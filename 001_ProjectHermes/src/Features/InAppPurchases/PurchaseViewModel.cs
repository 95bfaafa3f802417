using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Plugin.InAppBilling;
using ProjectHermes.Features.InAppPurchases.Managers;
using Serilog;
using VelriVik.Mobile.Common.Shared.Infrastructure.MVVM;

namespace ProjectHermes.Features.InAppPurchases
{
    /// <summary>
    /// The Premium offer: the products the purchase manager lists, each bought through it.
    /// </summary>
    public class PurchaseViewModel : BasePageViewModel
    {
        private readonly IInAppPurchaseManager _inAppPurchaseManager;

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
        public ICommand CloseCommand => AwaitCommand.Create(() => NavigationService.NavigateBack(true));

        public PurchaseViewModel(INavigationService navigationService, IInAppPurchaseManager inAppPurchaseManager) : base(navigationService)
        {
            _inAppPurchaseManager = inAppPurchaseManager;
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
    }
}
