/*
 * Builds pages and content views for view models by naming convention. The view type is found by
 * rewriting the view model's assembly-qualified name and is created through its parameterless
 * constructor. The view model is resolved from the DryIoc container and initialized with the data,
 * or a new object when the data is null. It is then set as the binding context. Pages also receive
 * the modal flag before Initialize, and the view model is attached to the page's events after
 * binding.
 */
using System;
using DryIoc;
using Xamarin.Forms;

namespace VelriVik.Mobile.Common.Shared.Infrastructure.MVVM
{
    public class ViewFactory : IViewFactory
    {
        private readonly IContainer _container;

        public ViewFactory(IContainer container)
        {
            _container = container;
        }

        public Page CreateAndBindPageFor<TViewModel>(object data = null, bool isModal = false) where TViewModel : BasePageViewModel
        {
            // Activator.CreateInstance needs a public parameterless constructor. The cast throws
            // when the found type is not a BasePageView.
            var page = (BasePageView)Activator.CreateInstance(FindViewForViewModel<TViewModel>());
            var viewModel = _container.Resolve<TViewModel>();

            viewModel.SetIsModal(isModal);
            viewModel.Initialize(data ?? new object());

            page.BindingContext = viewModel;
            // Attaching after binding lets the view model hook the page's events.
            // NavigationService detaches them again when the page is navigated away from.
            viewModel.AttachViewEvents(page);

            return page;
        }

        public ContentView CreateAndBindViewFor<TViewModel>(object data = null) where TViewModel : BaseViewModel
        {
            var view = (ContentView)Activator.CreateInstance(FindViewForViewModel<TViewModel>());
            var viewModel = _container.Resolve<TViewModel>();

            viewModel.Initialize(data ?? new object());

            view.BindingContext = viewModel;

            return view;
        }

        protected virtual Type FindViewForViewModel<TViewModel>() where TViewModel : BaseViewModel
        {
            // Replace rewrites every "ViewModel" in the assembly-qualified name, including
            // namespace parts. For example, "Shop.ViewModels.CartViewModel, Shop" becomes
            // "Shop.Views.CartView, Shop". The fallback would instead give "Shop.s.Cart, Shop".
            var viewType = DetermineViewForViewModel<TViewModel>("ViewModel", "View");

            if (viewType is null)
            {
                viewType = DetermineViewForViewModel<TViewModel>("ViewModel", "");
            }

            // Type.GetType returns null rather than throwing when the name resolves to no type, so
            // both failed attempts end here.
            if (viewType is null)
                throw new ArgumentException("Unable to find View for ViewModel " + typeof(TViewModel).Name);

            return viewType;
        }

        private static Type DetermineViewForViewModel<TViewModel>(string suffix, string replacementSuffix) where TViewModel : BaseViewModel
        {
            var type = typeof(TViewModel).AssemblyQualifiedName?.Replace(suffix, replacementSuffix);

            if (type != null)
            {
                return Type.GetType(type);
            }

            // Reached only when the view model type has no assembly-qualified name.
            throw new ArgumentException("Unable to find the name of the View for the ViewModel " + typeof(TViewModel).Name);
        }
    }
}
