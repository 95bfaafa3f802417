using DryIoc;

using VelriVik.Mobile.Ads.Common.Shared.Renderers;
using VelriVik.Mobile.Common.Shared.Infrastructure.MVVM;

using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ProjectHermes.Features.Home
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomeView : BasePageView
    {
        public HomeView()
        {
            InitializeComponent();
            App.Container.Resolve<IMessagingCenter>().Subscribe<HomeViewModel>(this, "LoadAdvertControl", LoadAdvertControl);
        }

        private void LoadAdvertControl(HomeViewModel homeViewModel)
        {
            // Checked once per message, so a premium user never gets a banner added.
            if (homeViewModel.HasPremiumAccess == false)
            {
                var advertControl = new AdMobView { AdUnitId = homeViewModel.AdUnitId, Margin = 0d };
                // The binding has no explicit source, so it resolves against the banner's
                // inherited BindingContext; once HasPremiumAccess turns true the inverted value
                // hides the banner without removing it.
                advertControl.SetBinding(VisualElement.IsVisibleProperty, new Binding(nameof(HomeViewModel.HasPremiumAccess), converter: new Xamarin.CommunityToolkit.Converters.InvertedBoolConverter()));
                // Row 2 of MainGrid is the bottom row that holds the banner.
                Grid.SetRow(advertControl, 2);
                MainGrid.Children.Add(advertControl);
            }
        }
    }
}
