/*
 * Code-behind for a bottle stats page with two bar charts (bottles drunk and volume drunk), each
 * paired with a mini stats grid. The constructor attaches tooltip templates to the chart series.
 * On Android, the graph and bottles grid are parked off-screen on size allocation and then
 * animated in when the page appears, which happens once per instance. A tap or swipe toggles which
 * chart and grid pair is shown, and the save handler exports whichever chart is visible under the
 * selected child's name.
 */
using ProjectHermes.Common.Representations.DailyChildEvent.SubEvents;
using ProjectHermes.Features.Stats.SubEvents.Common.ExtensionMethods;
using Serilog;
using VelriVik.Mobile.Common.Shared.ExtensionMethods;
using VelriVik.Mobile.Common.Shared.Infrastructure.MVVM;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ProjectHermes.Features.Stats.SubEvents.Bottle
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class BottleStatsView : BasePageView
    {
        #region Fields

        /// <summary>
        /// One-shot guard: cleared once the entry animations start, so later appearances and
        /// resizes neither hide the views again nor replay the animations.
        /// </summary>
        bool _needsToPlayAnimation = true;

        #endregion

        public BottleStatsView()
        {
            InitializeComponent();
            // Named XAML elements are only set after InitializeComponent, so the templates must be
            // assigned here and not before it.
            FormulaSeries.TooltipTemplate = FormulaToolTipTemplate;
            BreastMilkSeries.TooltipTemplate = BreastMilkToolTipTemplate;
            BothSeries.TooltipTemplate = BothToolTipTemplate;
            VolumesDrunkSeries.TooltipTemplate = TotalDrunkToolTipTemplate;
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            if (_needsToPlayAnimation && DeviceInfo.Platform == DevicePlatform.Android)
            {
                // Parks the graph off-screen to the right and the mini stats below the page, so
                // SlideIn and SlideUp have a start position. This runs only until the first
                // animation has played.
                GraphFrame.TranslationX = Page.Width;
                BottlesMiniStatsGrid.TranslationY = Page.Height;
            }

            base.OnSizeAllocated(width, height);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            if (_needsToPlayAnimation && DeviceInfo.Platform == DevicePlatform.Android)
            {
                GraphFrame.SlideIn(duration: 600, animationName: "Slide In");
                BottlesMiniStatsGrid.SlideUp(duration: 600, animationName: "Slide Up");

                // Cleared only after both animations are started, so the earlier OnSizeAllocated
                // calls keep re-parking the views at the current page size until then.
                _needsToPlayAnimation = false;
            }
        }
        
        async void SaveGraph(object sender, EventArgs e)
        {
            // Does nothing if the binding context is another type or no child is selected, since
            // the child's name is needed for the saved file.
            if (BindingContext is BottleStatsViewModel viewModel && viewModel.SelectedChild != null)
            {
                // Each chart is checked on its own: both are saved if both are visible, and none
                // if neither is.
                if(BottlesDrunkBarChart.IsVisible)
                {
                    await BottlesDrunkBarChart.SaveGraph<BottleEvent>(viewModel.SelectedChild.Name);
                }

                if (VolumeDrunkBarChart.IsVisible)
                {
                    await VolumeDrunkBarChart.SaveGraph<BottleEvent>(viewModel.SelectedChild.Name);
                }
            }
        }

        void SwitchBarGraphsTapped(object sender, EventArgs e)
        {
            SwitchCharts();
        }

        /// <summary>
        /// Swipe and tap share one toggle, so either gesture flips the charts the same way.
        /// </summary>
        void OnSwiped(object sender, SwipedEventArgs e)
        {
            SwitchCharts();
        }

        void SwitchCharts()
        {
            // The branch is chosen from which chart is visible now; if neither is visible, nothing
            // fades and nothing is logged.
            if (BottlesDrunkBarChart.IsVisible)
            {
                //Switch To Bar Graph 2
                BottlesDrunkBarChart.FadeOut(duration: 400, animationName: "Fade Out");
                BottlesMiniStatsGrid.FadeOut(duration: 400, animationName: "Fade Out");

                VolumeDrunkBarChart.FadeIn(duration: 400, animationName: "Fade In");
                VolumeMiniStatsGrid.FadeIn(duration: 400, animationName: "Fade In");

                Log.Logger.Information("Stats - Bottle - Volume Bar Graph Viewed");
            }
            else if (VolumeDrunkBarChart.IsVisible)
            {
                VolumeDrunkBarChart.FadeOut(duration: 400, animationName: "Fade Out");
                VolumeMiniStatsGrid.FadeOut(duration: 400, animationName: "Fade Out");

                BottlesDrunkBarChart.FadeIn(duration: 400, animationName: "Fade In");
                BottlesMiniStatsGrid.FadeIn(duration: 400, animationName: "Fade In");

                Log.Logger.Information("Stats - Bottle - Bottles Bar Graph Viewed");
            }
        }

    }
}
