/*
 * Content view that turns changes of its Renderer property into appear and disappear hooks, using
 * a flag to pair each appearance with one disappearance.
 */
using Xamarin.Forms;

namespace VelriVik.Mobile.Common.Shared.Infrastructure.MVVM
{
    public class CustomContentView : ContentView
    {
        private const string RendererPropertyName = "Renderer";
        private bool _didAppear;

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            if (propertyName == RendererPropertyName)
            {
                if (IsVisible && !_didAppear)
                {
                    _didAppear = true;
                    OnViewAppeared();
                }
                else if (_didAppear && Application.Current.MainPage is NavigationPage)
                {
                    OnViewDisappeared();
                    _didAppear = false;
                }
            }
        }

        protected virtual void OnViewAppeared()
        {

        } 

        protected virtual void OnViewDisappeared()
        {
        }
    }
}
