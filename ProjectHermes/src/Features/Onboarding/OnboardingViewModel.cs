/*
 * Drives the onboarding page: one command loads the active account's active children and opens the
 * child-management page with the first of them, another opens the login page, and Android back
 * handling is overridden to return false.
 */
using ProjectHermes.Common.Representations.Child;
using ProjectHermes.Database;
using ProjectHermes.Features.Children;
using ProjectHermes.Features.Login;
using ProjectHermes.Services.Platform;
using VelriVik.Mobile.Common.Shared.Infrastructure.MVVM;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace ProjectHermes.Features.Onboarding
{
    public class OnboardingViewModel : BasePageViewModel
    {
        private readonly IChildRepository _childRepository;
        private readonly IPreferencesService _preferencesService;

        [DoNotNotify]
        public ICommand LetsGoCommand => AwaitCommand.Create(LetsGo, o => !IsBusy);

        [DoNotNotify]
        public ICommand LoginCommand => AwaitCommand.Create(() => NavigationService.NavigateTo<LoginViewModel>(true, true), null);

        public OnboardingViewModel(INavigationService navigationService, IChildRepository childRepository, IPreferencesService preferencesService) : base(navigationService)
        {
            _childRepository = childRepository;
            _preferencesService = preferencesService;
        }

        private async Task LetsGo()
        {
            // The account id is read from preferences when the command runs, not when the view
            // model is built.
            var children = await _childRepository.RetrieveActiveChildrenForAccount(_preferencesService.ActiveAccountId);
            // FirstOrDefault passes null in the tuple when the account has no active children.
            await NavigationService.NavigateTo<ManageChildViewModel>(new Tuple<Child, bool>(children.FirstOrDefault(), true), true);
        }

        protected override bool OnAndroidBackButtonPressed()
        {
            return false;
        }
    }
}
