using DryIoc;
using VelriVik.Mobile.Common.Shared.Infrastructure.MVVM;

namespace ProjectHermes.Features.Home.Controls
{
    /* Using this custom view avoids the issue with using ActivityState
         * in the LazyView. For some reason when state stops using a source (e.g. a FFImage Image)
         * the fast renderers do not always play nice and they frequently get rendered as null */
    public class CustomLazyView<TViewModel>: AbstractLazyView
        where TViewModel: BaseViewModel
    {
        public override void LoadView()
        {
            // Resolved through the container at load time, so the view and its bound view model
            // are only built when the tab is first shown; an unregistered factory throws.
            Content = (Xamarin.Forms.View)((IViewFactory) App.Container.Resolve(typeof (IViewFactory), IfUnresolved.Throw)).CreateAndBindViewFor<TViewModel>();
            // Set after Content is assigned so anyone reacting to IsLoaded sees the real view, not
            // the activity indicator.
            IsLoaded = true;
        }
    }
}
