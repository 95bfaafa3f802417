/*
 * Lets a user invite someone to link with their account by sharing a link through the system share
 * sheet. The constructor starts loading the active profile in the background, and the invite
 * command uses that profile. Inviting first requires premium access, then a signed-in user. Only
 * then does it encode the account id into the invite URL and share it.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using ProjectHermes.Common.Representations.Profile;
using ProjectHermes.Database;
using ProjectHermes.Features.InAppPurchases;
using ProjectHermes.Features.Login;
using ProjectHermes.Resources;
using Serilog;
using VelriVik.Common.TaskMonitor;
using VelriVik.Mobile.Auth.Common.Shared.Services.Authentication;
using VelriVik.Mobile.Common.Shared.Infrastructure.MVVM;
using Xamarin.Essentials;

namespace ProjectHermes.Features.Settings.LinkAccount
{
    public class LinkAccountViewModel : BasePageViewModel
    {
        private readonly IUserDialogs _userDialogs;
        private readonly IAuthenticationManager _authenticationManager;
        private readonly ILinkAccountManager _linkAccountManager;

        /// <summary>
        /// The command can run only while IsBusy is false, and InviteUser sets IsBusy, so repeated
        /// taps are blocked while an invite is in progress.
        /// </summary>
        [DoNotNotify]
        public ICommand InviteUserCommand => AwaitCommand.Create(InviteUser, o => !IsBusy);
        /// <summary>
        /// This holds an empty Profile until the background load replaces it, so an invite started
        /// earlier reads the default values.
        /// </summary>
        private Profile _profile = new Profile();

        public LinkAccountViewModel(INavigationService navigationService,
            IUserDialogs userDialogs,
            IProfileRepository profileRepository,
            IAuthenticationManager authenticationManager,
            ILinkAccountManager linkAccountManager)
            : base(navigationService)
        {
            _userDialogs = userDialogs;
            _authenticationManager = authenticationManager;
            _linkAccountManager = linkAccountManager;

            TaskMonitor.Create(async () =>
            {
                var profile = await profileRepository.RetrieveActiveProfile();
                _profile = profile;
            });
        }

        private async Task InviteUser()
        {
            // IsBusy is set before any check, and each early return below clears it again.
            IsBusy = true;

            // Premium is checked before login, so a user without premium goes to the purchase
            // screen whether or not they are signed in.
            if (!_profile.HasPremiumAccess)
            {
                await NavigationService.NavigateToModal<PurchaseViewModel>();
                IsBusy = false;
                return;
            }

            if (!_authenticationManager.IsLoggedIn)
            {
                // The app goes to login only if the user confirms. In either case no invite is
                // sent on this call.
                if (await _userDialogs.ConfirmAsync(MobileResources.LoginRequiredDetails, MobileResources.LoginRequiredHeader, MobileResources.Okay, MobileResources.Cancel))
                    await NavigationService.NavigateTo<LoginViewModel>();

                IsBusy = false;
                return;
            }

            var base64Id = _linkAccountManager.EncodeAccountId(_profile.AccountId);

            // Setting Port to -1 keeps a port number out of the URI text placed in the message.
            var uriBuilder = new UriBuilder(string.Format(Constants.Url.InviteUserUrl, base64Id)){Port = -1};

            var request = new ShareTextRequest
            {
                Text = string.Format(MobileResources.InviteUserShareDetails, _profile.FirstName, uriBuilder),
                Title = MobileResources.InviteUserShareHeader
            };

            // IsBusy is cleared and the log entry is written only after the share request
            // completes.
            await Share.RequestAsync(request);
            IsBusy = false;
            Log.Logger.Information("Settings - Link Account - Invite Sent");
        }
    }
}
