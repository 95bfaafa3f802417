/*
 * Ties the settings view model's message subscriptions to the view's visibility, registering them
 * when the view appears and removing them when it disappears.
 */
using VelriVik.Mobile.Common.Shared.Infrastructure.MVVM;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ProjectHermes.Features.Settings
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingsView : CustomContentView
    {
        public SettingsView()
        {
            InitializeComponent();
        }

        protected override void OnViewAppeared()
        {
            // If the binding context is unset or not a SettingsViewModel, the cast yields null and
            // no subscriptions are registered.
            var vm = BindingContext as SettingsViewModel;
            vm?.RegisterMessageSubscriptions();
        }

        protected override void OnViewDisappeared()
        {
            var vm = BindingContext as SettingsViewModel;
            vm?.UnregisterMessageSubscriptions();
        }
    }
}
