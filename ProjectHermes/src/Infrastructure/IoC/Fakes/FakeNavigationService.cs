/*
 * Navigation service that changes no pages: every navigation method returns an already completed
 * task, so awaiting callers continue at once.
 */
using System.Threading.Tasks;

using VelriVik.Mobile.Common.Shared.Infrastructure.MVVM;

namespace ProjectHermes.Infrastructure.IoC.Fakes
{
    public class FakeNavigationService : INavigationService
    {
        /// <summary>
        /// The data argument is ignored, so nothing passed here, such as a sub-event to edit, is
        /// delivered anywhere.
        /// </summary>
        public Task NavigateTo<TViewModel>(object data = null, bool animated = true) where TViewModel : BasePageViewModel
        {
            return Task.CompletedTask;
        }

        public Task NavigateToModal<TViewModel>(object data = null, bool animated = true)
            where TViewModel : BasePageViewModel
        {
            return Task.CompletedTask;
        }

        public Task ReplaceWith<TViewModel>(object data = null, bool animated = true, bool isModal = false) where TViewModel : BasePageViewModel
        {
            return Task.CompletedTask;
        }

        public Task NavigateBack(bool animated = true)
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// The result object is discarded, so nothing is returned to a previous page.
        /// </summary>
        public Task NavigateBack(object result, bool animated = true)
        {
            return Task.CompletedTask;
        }

        public Task NavigateBackTo<TViewModel>(object result = null, bool animated = true) where TViewModel : BasePageViewModel
        {
            return Task.CompletedTask;
        }

        public Task NavigateToHomePage()
        {
            // Home-page navigation likewise completes without effect.
            return Task.CompletedTask;
        }

        public Task ReplaceMainPage<TViewModel>() where TViewModel : BasePageViewModel
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Menu visibility requests are ignored.
        /// </summary>
        public void ChangeMenuVisibility(bool showMenu)
        {
        }

        /// <summary>
        /// Always returns false without calling the checkIfMatchingPage predicate, so any side
        /// effects in it do not run.
        /// </summary>
        public bool IsPageAlreadyOpen<TViewModel>(System.Func<TViewModel, bool> checkIfMatchingPage) where TViewModel : BasePageViewModel
        {
            return false;
        }
    }
}
