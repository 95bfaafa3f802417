using VelriVik.Mobile.Common.Shared.Infrastructure.MVVM;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ProjectHermes.Features.Home.Summary
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SummaryView : CustomContentView
    {
        public SummaryView()
        {
            InitializeComponent();
        }

        protected override void OnViewAppeared()
        {
            // A binding context of any other type is ignored, so no subscriptions change.
            if (BindingContext is SummaryViewModel viewModel)
            {
                // Unregister first so that an appear without a matching disappear does not
                // register twice and deliver each message more than once.
                viewModel.UnregisterMessageSubscriptions();
                viewModel.RegisterMessageSubscriptions();
            }
        }

        protected override void OnViewDisappeared()
        {
            if (BindingContext is SummaryViewModel viewModel)
            {
                viewModel.UnregisterMessageSubscriptions();
            }
        }
    }
}
