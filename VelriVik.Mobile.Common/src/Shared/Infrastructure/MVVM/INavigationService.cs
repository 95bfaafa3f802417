/*
 * Declares page navigation keyed by view-model type rather than page type: the generic methods
 * take a BasePageViewModel subtype, most with optional data for the new page or a result for the
 * page gone back to, and an animated flag defaulting to true. Menu visibility and a test for an
 * already open page matching a predicate complete it.
 */
using System;
using System.Threading.Tasks;

namespace VelriVik.Mobile.Common.Shared.Infrastructure.MVVM
{
    public interface INavigationService
    {
        Task NavigateTo<TViewModel>(object data = null, bool animated = true) where TViewModel : BasePageViewModel;

        Task NavigateToModal<TViewModel>(object data = null, bool animated = true) where TViewModel : BasePageViewModel;

        Task ReplaceWith<TViewModel>(object data = null, bool animated = true, bool isModal = false) where TViewModel : BasePageViewModel;

        Task NavigateBack(bool animated = true);

        Task NavigateBack(object result, bool animated = true);

        Task NavigateBackTo<TViewModel>(object result = null, bool animated = true) where TViewModel : BasePageViewModel;

        Task NavigateToHomePage();

        Task ReplaceMainPage<TViewModel>() where TViewModel : BasePageViewModel;

        void ChangeMenuVisibility(bool showMenu);

        bool IsPageAlreadyOpen<TViewModel>(Func<TViewModel, bool> checkIfMatchingPage) where TViewModel : BasePageViewModel;
    }
}
