/*
 * A feeding statistics page that shows either a total-feeds bar chart or a food-types pie chart,
 * each with its own mini stats grid. A tap or a swipe swaps the two sets with 400 ms fades. On
 * Android, the graph frame and totals grid are held off screen during layout until the first
 * appearance slides them in. Saving exports whichever charts are visible, named after the selected
 * child.
 */
using ProjectHermes.Common.Representations.DailyChildEvent.SubEvents;
using ProjectHermes.Features.Stats.SubEvents.Common.ExtensionMethods;
using VelriVik.Mobile.Common.Shared.ExtensionMethods;
using VelriVik.Mobile.Common.Shared.Infrastructure.MVVM;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ProjectHermes.Features.Stats.SubEvents.Feeding
{
    [global::Xamarin.Forms.Xaml.XamlCompilation(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class FeedingStatsView : BasePageView
    {
        /// <summary>
        /// Cleared only by the first Android appearance, so later rotations and appearances keep
        /// the panels where they are.
        /// </summary>
        bool _needsToPlayAnimation = true;

        public FeedingStatsView()
        {
            InitializeComponent();
            // Set after InitializeComponent, because the series exists only once the XAML is
            // loaded.
            TotalFeedsSeries.TooltipTemplate = CreateToolTipTemplate();
        }

        // Override the OnSizeAllocated method to get width and height on screen rotation
        protected override void OnSizeAllocated(double width, double height)
        {
            // Runs on every size change, including rotation; on Android both panels are pushed
            // fully off screen only while the first slide-in is still pending; Page.Width and
            // Page.Height are read rather than the width and height passed in.
            if (_needsToPlayAnimation && DeviceInfo.Platform == DevicePlatform.Android)
            {
                GraphFrame.TranslationX = Page.Width;
                TotalsMiniStatsGrid.TranslationY = Page.Height;
            }

            base.OnSizeAllocated(width, height);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Play animation on start
            if (_needsToPlayAnimation && DeviceInfo.Platform == DevicePlatform.Android)
            {
                // Both panels move in over 600 ms from the off-screen offsets set in
                // OnSizeAllocated.
                GraphFrame.SlideIn(600);
                TotalsMiniStatsGrid.SlideUp(600);
                _needsToPlayAnimation = false;
            }
        }

        private async void SaveGraph(object sender, EventArgs e)
        {
            // If the binding context is not a FeedingStatsViewModel, or no child is selected,
            // nothing is saved.
            var viewModel = BindingContext as FeedingStatsViewModel;

            if (viewModel?.SelectedChild != null)
            {
                // Each chart is checked on its own, so if both are visible they are saved one
                // after the other.
                if (TotalFeedsBarChart.IsVisible)
                {
                    // Save Entry Chart
                    await TotalFeedsBarChart.SaveGraph<FeedingEvent>(viewModel.SelectedChild.Name);
                }

                if (FoodTypesPieChart.IsVisible)
                {
                    await FoodTypesPieChart.SaveGraph<FeedingEvent>(viewModel.SelectedChild.Name);
                }
            }
        }

        private void SwitchChartsTapped(object sender, EventArgs e) => SwitchCharts();

        private void OnSwiped(object sender, SwipedEventArgs e) => SwitchCharts();

        /// <summary>
        /// Visibility picks the direction, with the bar chart checked first. If neither chart is
        /// visible, nothing changes and nothing is logged.
        /// </summary>
        private void SwitchCharts()
        {
            if (TotalFeedsBarChart.IsVisible)
            {
                TotalFeedsBarChart.FadeOut(400);
                TotalsMiniStatsGrid.FadeOut(400);

                FoodTypesPieChart.FadeIn(400);
                FoodTypesMiniStatsGrid.FadeIn(400);

                Serilog.Log.Logger.Information("Stats - Feeding - Pie Chart Viewed");
            }
            else if (FoodTypesPieChart.IsVisible)
            {
                TotalFeedsBarChart.FadeIn(400);
                TotalsMiniStatsGrid.FadeIn(400);

                FoodTypesPieChart.FadeOut(400);
                FoodTypesMiniStatsGrid.FadeOut(400);

                Serilog.Log.Logger.Information("Stats - Feeding - Bar Graph Viewed");
            }
        }
    }
}
