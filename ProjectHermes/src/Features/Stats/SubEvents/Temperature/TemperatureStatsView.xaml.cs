using ProjectHermes.Common.Representations.DailyChildEvent.SubEvents;
using ProjectHermes.Features.Stats.SubEvents.Common.ExtensionMethods;
using VelriVik.Mobile.Common.Shared.ExtensionMethods;
using VelriVik.Mobile.Common.Shared.Infrastructure.MVVM;
using System;
using Xamarin.Essentials;
using Xamarin.Forms.Xaml;

namespace ProjectHermes.Features.Stats.SubEvents.Temperature
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TemperatureStatsView : BasePageView
    {
        /// <summary>
        /// Starts true so the slide-in plays on the first Android appearance only; OnAppearing
        /// clears it after starting the animations.
        /// </summary>
        bool _needsToPlayAnimation = true;
        public TemperatureStatsView()
        {
            InitializeComponent();
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            //Pointless to animate it on iOS, since it isn't visible on load.
            if (DeviceInfo.Platform == DevicePlatform.Android && _needsToPlayAnimation)
            {
                // Parks the chart one page width to the right and the figures one page height
                // below, so the slide animations start off screen. This runs only while the
                // animation has not yet played.
                this.GraphFrame.TranslationX = Page.Width;
                this.TotalMiniStatsGrid.TranslationY = Page.Height;
            }
            base.OnSizeAllocated(width, height);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            if (_needsToPlayAnimation)
            {
                //Pointless to animate it on iOS, since it isn't visible on load.
                if (DeviceInfo.Platform == DevicePlatform.Android)
                {
                    // Both animations run for 600 ms and start together.
                    this.GraphFrame.SlideIn(300 + 300, null, "Slide In");
                    this.TotalMiniStatsGrid.SlideUp(300 + 300, null, "Slide Up");
                    _needsToPlayAnimation = false;
                }
            }
        }

        async void SaveGraph(object sender, EventArgs e)
        {
            // Saves nothing unless the binding context is a TemperatureStatsViewModel.
            if (BindingContext is TemperatureStatsViewModel temperatureStatsViewModel && temperatureStatsViewModel.SelectedChild != null)
                await this.TotalEventBarChart.SaveGraph<TemperatureEvent>(temperatureStatsViewModel.SelectedChild.Name);
        }
    }
}
