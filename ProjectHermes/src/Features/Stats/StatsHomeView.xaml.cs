/*
 * Registers the stats view model's message subscriptions when the view appears and unregisters
 * them when it disappears, tying them to the view's visibility.
 */
using Xamarin.Forms.Xaml;
using VelriVik.Mobile.Common.Shared.Infrastructure.MVVM;

namespace ProjectHermes.Features.Stats
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StatsHomeView : CustomContentView
    {
        public StatsHomeView()
        {
            InitializeComponent();
        }

        protected override void OnViewAppeared()
        {
            // When the binding context is null or another type, nothing is registered.
            if (BindingContext is StatsHomeViewModel viewModel)
            {
                viewModel.RegisterMessageSubscriptions();
            }
        }

        protected override void OnViewDisappeared()
        {
            // Same type check as on appearing, so unregistering happens only for a stats view
            // model.
            if (BindingContext is StatsHomeViewModel viewModel)
            {
                viewModel.UnregisterMessageSubscriptions();
            }
        }
    }
}
