/*
 * Holds an account type received when the page is initialized and raises a change notification
 * when it changes. Two commands either log and open the purchase page through ReplaceWith, or
 * navigate back.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Humanizer;
using ProjectHermes.Common.Representations.Enums;
using Serilog;
using VelriVik.Mobile.Common.Shared.Infrastructure.MVVM;

namespace ProjectHermes.Features.InAppPurchases
{
    public class AccountTypeChangedViewModel : BasePageViewModel
    {
        private AccountType _accountType;

        public AccountType AccountType
        {
            get => _accountType;
            set
            {
                // Returning early on an equal value keeps bindings from being notified when
                // nothing changed.
                if (_accountType == value)
                    return;

                _accountType = value;
                RaisePropertyChanged(nameof(AccountType));
            }
        }

        public AccountTypeChangedViewModel(INavigationService navigationService) : base(navigationService)
        {
        }

        public override void Initialize(object data)
        {
            // Data that is not an AccountType is ignored, so the previous value stays in place.
            if (data is AccountType accountType)
            {
                AccountType = accountType;
            }
        }

        /// <summary>
        /// Each read of this property builds a new command through AwaitCommand.Create.
        /// </summary>
        [DoNotNotify]
        public ICommand PurchaseCommand => AwaitCommand.Create(Purchase);

        [DoNotNotify]
        public ICommand CancelCommand => AwaitCommand.Create(() => NavigationService.NavigateBack(true));

        async Task Purchase()
        {
            Log.Logger.Information("Account Type Changed - Purchase Tapped");
            // No initialization data is passed, so the purchase page does not receive the current
            // account type.
            await NavigationService.ReplaceWith<PurchaseViewModel>(null, true, true);
        }

    }
}
