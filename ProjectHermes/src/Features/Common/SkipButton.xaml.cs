/*
 * A tappable view that logs the onboarding skip and makes the home view model's page the app's
 * main page, using the navigation service from the app container.
 */
using DryIoc;
using ProjectHermes.Features.Home;
using Serilog;
using VelriVik.Mobile.Common.Shared.Infrastructure.MVVM;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ProjectHermes.Features.Common
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SkipButton : ContentView
    {
        public SkipButton()
        {
            InitializeComponent();
        }

        void SkipTapped(object sender, EventArgs e)
        {
            Log.Logger.Information("Onboarding - Skipped");
            // The service is resolved at tap time, so it must be registered in the container
            // before the first tap.
            App.Container.Resolve<INavigationService>().ReplaceMainPage<HomeViewModel>();
        }
    }
}
