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
            // The as-cast yields null when BindingContext is unset or another type, so
            // registration is silently skipped instead of throwing.
            var vm = BindingContext as SettingsViewModel;
            vm?.RegisterMessageSubscriptions();
        }

        protected override void OnViewDisappeared()
        {
            // Mirrors the appear step so subscriptions never outlive the visible view.
            var vm = BindingContext as SettingsViewModel;
            vm?.UnregisterMessageSubscriptions();
        }
    }
}
