/*
 * Provides view-model-first navigation on Xamarin.Forms. A caller names a view model type, the
 * view factory builds and binds its page, and the service pushes, pops or swaps pages on the main
 * page's navigation, or on the detail's navigation when the main page is a FlyoutPage. Stack
 * changes run on the main thread. Afterwards, lifecycle hooks are raised on both the page's
 * delegates and its BasePageViewModel: OnNavigatedTo for a shown page, OnNavigatedBack for each
 * leaving page, and OnNavigatedBackTo with a result for the uncovered page. A null result or null
 * data becomes a new object.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Serilog;
using VelriVik.Mobile.Common.Shared.Infrastructure.Pages;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace VelriVik.Mobile.Common.Shared.Infrastructure.MVVM
{
    /// <inheritdoc cref="INavigationService" />
    /// <summary>
    /// A service which provides navigation in the app
    /// </summary>
    public class NavigationService : INavigationService
    {
        private readonly IHaveMainPage _presentationRoot;
        private readonly IViewFactory _viewLocator;

        public NavigationService(IHaveMainPage presentationRoot,
            IViewFactory viewLocator)
        {
            _presentationRoot = presentationRoot;
            _viewLocator = viewLocator;
        }

        /// <summary>
        /// Evaluated on every use, so it follows replacements of MainPage or Detail. With a
        /// FlyoutPage it targets the detail's navigation; otherwise it targets the main page's own
        /// navigation.
        /// </summary>
        private INavigation Navigator =>
            (_presentationRoot.MainPage as FlyoutPage)?.Detail.Navigation
            ?? _presentationRoot.MainPage.Navigation;

        public async Task NavigateTo<TViewModel>(object data = null, bool animated = true)
            where TViewModel : BasePageViewModel
        {
            await Push<TViewModel>(data, animated, isModal: false);
        }

        public async Task NavigateToModal<TViewModel>(object data = null, bool animated = true)
            where TViewModel : BasePageViewModel
        {
            await Push<TViewModel>(data, animated, isModal: true);
        }

        public async Task ReplaceWith<TViewModel>(object data = null, bool animated = true, bool isModal = false)
            where TViewModel : BasePageViewModel
        {
            // The pop is unanimated and carries a throwaway result, so the uncovered page receives
            // OnNavigatedBackTo before the new page is pushed.
            await Pop(new object(), false);
            await Push<TViewModel>(data, animated, isModal);
        }

        public async Task NavigateBack(bool animated = true)
        {
            await NavigateBack(null, animated);
        }

        public async Task NavigateBack(object result, bool animated = true)
        {
            await Pop(result ?? new object(), animated);
        }

        public async Task NavigateBackTo<TViewModel>(object result = null, bool animated = true)
            where TViewModel : BasePageViewModel
        {
            await MainThread.InvokeOnMainThreadAsync(async () =>
            {
                // NavigationStack is ordered from the root, so this finds the TViewModel page
                // closest to the root.
                var targetPage = Navigator.NavigationStack.FirstOrDefault(p => p.BindingContext is TViewModel);

                if (targetPage == null)
                {
                    // If no such page is open, a new one is inserted at index 1, directly above
                    // the root, so that it becomes the return target. With only a root page on the
                    // stack, nothing is inserted and targetPage stays null.
                    var previousPage = Navigator.NavigationStack.Skip(1).FirstOrDefault();

                    if (previousPage != null)
                    {
                        targetPage = _viewLocator.CreateAndBindPageFor<TViewModel>();
                        Navigator.InsertPageBefore(targetPage, previousPage);
                    }
                }

                // ToArray snapshots the stack from the top down, so removing pages does not
                // disturb the loop. The top page is skipped because the final Pop removes it with
                // animation.
                var navigationStack = Navigator.NavigationStack.Reverse().ToArray();

                foreach (var page in navigationStack.Skip(1))
                {
                    if (page == targetPage)
                        break;

                    await RaiseOnNavigatedBack(page);

                    Navigator.RemovePage(page);
                }
            });

            // After the removals, the target sits directly below the original top page, so this
            // single pop animates straight to it and delivers the result there.
            await Pop(result ?? new object(), animated);
        }

        public async Task NavigateToHomePage()
        {
            await MainThread.InvokeOnMainThreadAsync(async () =>
            {
                // Only pages above the root that are bound to a BasePageViewModel are notified.
                // The root stays and receives no OnNavigatedBackTo.
                var pagesToRemove = Navigator.NavigationStack.Skip(1).Where(x => x.BindingContext is BasePageViewModel).ToArray();

                foreach (var page in pagesToRemove)
                {
                    await RaiseOnNavigatedBack(page);
                }

                await Navigator.PopToRootAsync();
            });
        }

        public async Task ReplaceMainPage<TViewModel>() where TViewModel : BasePageViewModel
        {
            var replacementPage = _viewLocator.CreateAndBindPageFor<TViewModel>();

            if (_presentationRoot.MainPage is FlyoutPage flyoutPage)
            {
                // The old detail page is passed, so the handler gets the replaced page's binding
                // context, not the flyout's own.
                await RaiseOnNavigatedBack((flyoutPage.Detail as NavigationPage)?.RootPage ?? flyoutPage.Detail);

                flyoutPage.Detail = new CustomNavigationPage(replacementPage);

                // Hides the flyout menu so the new detail is visible.
                ChangeMenuVisibility(false);
            }
            else
            {
                // When the main page is neither a FlyoutPage nor a NavigationPage, the old page
                // receives no OnNavigatedBack.
                if (_presentationRoot.MainPage is NavigationPage navigationPage)
                {
                    await RaiseOnNavigatedBack(navigationPage.RootPage);
                }

                _presentationRoot.MainPage = new CustomNavigationPage(replacementPage);
            }

            await RaiseOnNavigatedTo(replacementPage);
        }

        public void ChangeMenuVisibility(bool showMenu)
        {
            if (_presentationRoot.MainPage is FlyoutPage flyoutPage)
            {
                // The posted call is fire-and-forget. Off the main thread, this method can return
                // before IsPresented changes.
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    flyoutPage.IsPresented = showMenu;
                });
            }
        }

        public bool IsPageAlreadyOpen<TViewModel>(Func<TViewModel, bool> checkIfMatchingPage) where TViewModel : BasePageViewModel
        {
            // Only the first matching view model, counted from the root, is tested. If the
            // predicate rejects it, the method returns false without checking later instances or
            // the modal stack.
            var openPage = Navigator.NavigationStack.Select(x => x.BindingContext).OfType<TViewModel>().FirstOrDefault();

            if (openPage != null)
            {
                return checkIfMatchingPage(openPage);
            }

            openPage = Navigator.ModalStack.Select(x => x.BindingContext).OfType<TViewModel>().FirstOrDefault();

            if (openPage != null)
            {
                return checkIfMatchingPage(openPage);
            }

            return false;
        }

        private async Task Push<TViewModel>(object data, bool animated, bool isModal) where TViewModel : BasePageViewModel
        {
            Log.Information("Page Navigation - Navigate To {PageName}", typeof(TViewModel).Name);

            // The modal flag is passed on so the view model knows how it is presented. Creation
            // happens before switching to the main thread.
            var page = _viewLocator.CreateAndBindPageFor<TViewModel>(data ?? new object(), isModal);

            await MainThread.InvokeOnMainThreadAsync(async () =>
            {
                if (isModal)
                {
                    await Navigator.PushModalAsync(page, animated);
                }
                else
                {
                    await Navigator.PushAsync(page, animated);
                }
            });

            // OnNavigatedTo fires only after the push has completed.
            await RaiseOnNavigatedTo(page);
        }

        /// <summary>
        /// Finds the page a pop will uncover, along with which stack to pop. With modals open, it
        /// is the modal under the top one, or the top of the navigation stack when only one modal
        /// is open. For example, modals [M1] over stack [A, B] gives (B, true). Without modals, it
        /// is the page below the top of the navigation stack, or null for a lone root.
        /// </summary>
        private (Page Page, bool IsModal) GetPreviousPage()
        {
            var isModal = Navigator.ModalStack.Any();
            var navigationStack = Navigator.NavigationStack;

            if (isModal)
            {
                var page = Navigator.ModalStack.Reverse().Skip(1).FirstOrDefault() ?? navigationStack.LastOrDefault();
                return (page, isModal);
            }

            return (navigationStack.Reverse().Skip(1).FirstOrDefault(), isModal);
        }

        private async Task Pop(object result, bool animated)
        {
            Page previousPage = null;
            Page page = null;

            await MainThread.InvokeOnMainThreadAsync(async () =>
            {
                (previousPage, var isModal) = GetPreviousPage();
                page = isModal ? await Navigator.PopModalAsync(animated) : await Navigator.PopAsync(animated);
            });

            // The popped page returned by the navigation call receives OnNavigatedBack first, then
            // the uncovered page receives the result.
            await RaiseOnNavigatedBack(page);

            await RaiseOnNavigatedBackTo(previousPage, result ?? new object());

            Log.Information("Page Navigation - Navigate Back to {PageName}", previousPage?.BindingContext?.GetType()?.Name ?? "Unknown Page");
        }

        /// <summary>
        /// With no modal open, removes the page below the top without showing it. With modals open,
        /// it pops the top modal instead. In both cases, OnNavigatedBack goes to the page chosen by
        /// GetPreviousPage.
        /// </summary>
        private async Task RemovePreviousPage()
        {
            Page previousPage = null;

            await MainThread.InvokeOnMainThreadAsync(async () =>
            {
                (previousPage, var isModal) = GetPreviousPage();

                if (isModal)
                {
                    await Navigator.PopModalAsync();
                }
                else
                {
                    Navigator.RemovePage(previousPage);
                }
            });

            await RaiseOnNavigatedBack(previousPage);
        }
        
        /// <summary>
        /// Raises the view's delegate first, then the view model's async hook, then
        /// DetachViewEvents unhooks the view model from the page. A null page or a
        /// non-BasePageViewModel context skips the view-model steps.
        /// </summary>
        private static async Task RaiseOnNavigatedBack(Page page)
        {
            if (page is BasePageView pageView)
            {
                pageView.OnNavigatedBack?.Invoke();
            }

            var viewModel = page?.BindingContext as BasePageViewModel;

            if (viewModel != null)
            {
                await viewModel.OnNavigatedBack();
                viewModel.DetachViewEvents(page as BasePageView);
            }
        }

        private static async Task RaiseOnNavigatedTo(Page page)
        {
            // Container pages are unwrapped first, so the visible content page and its view model
            // receive the event.
            var pageToRaiseEventOn = GetPageToRaiseEventOn(page);

            pageToRaiseEventOn?.OnNavigatedTo?.Invoke();

            var viewModel = (pageToRaiseEventOn as Page)?.BindingContext as BasePageViewModel;

            if (viewModel != null)
            {
                await viewModel.OnNavigatedTo();
            }
        }
        
        private static async Task RaiseOnNavigatedBackTo(Page page, object result)
        {
            // The result travels to both the page's delegate and its view model's
            // OnNavigatedBackTo.
            var pageToRaiseEventOn = GetPageToRaiseEventOn(page);

            pageToRaiseEventOn?.OnNavigatedBackTo?.Invoke(result);

            var viewModel = (pageToRaiseEventOn as Page)?.BindingContext as BasePageViewModel;

            if (viewModel != null)
            {
                await viewModel.OnNavigatedBackTo(result);
            }
        }

        /// <summary>
        /// Descends through containers to the page actually on screen: a NavigationPage to its
        /// CurrentPage, a TabbedPage to its selected page, and a FlyoutPage to its Detail,
        /// repeating until a non-container is reached. For example, a FlyoutPage whose Detail is a
        /// NavigationPage resolves to that navigation's top page. Returns null if the final page is
        /// not an IBasePageView.
        /// </summary>
        private static IBasePageView GetPageToRaiseEventOn(Page page)
        {
            while (true)
            {
                if (page == null)
                    return null;

                switch (page)
                {
                    case NavigationPage np:
                        page = np.CurrentPage;
                        continue;
                    case TabbedPage tp:
                        page = tp.CurrentPage;
                        continue;
                    case FlyoutPage fp:
                        page = fp.Detail;
                        continue;
                }

                break;
            }

            return page as IBasePageView;
        }
    }
}
