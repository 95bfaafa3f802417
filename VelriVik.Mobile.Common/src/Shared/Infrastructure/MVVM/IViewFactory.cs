/*
 * Declares creating a page or content view for a view-model type and binding them, optionally with
 * data; pages may be made modal.
 */
using Xamarin.Forms;

namespace VelriVik.Mobile.Common.Shared.Infrastructure.MVVM
{
    public interface IViewFactory
    {
        Page CreateAndBindPageFor<TViewModel>(object data = null, bool isModal = false) where TViewModel : BasePageViewModel;

        ContentView CreateAndBindViewFor<TViewModel>(object data = null) where TViewModel : BaseViewModel;
    }
}
