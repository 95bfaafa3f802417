/*
 * Runs a breast-feed stats page that switches between a total-events bar chart and a durations bar
 * chart, each with its own summary grid. Taps and swipes both call one toggle, and the save
 * handler exports each visible chart under the selected child's name. On Android, a one-time
 * entrance animation is set up in OnSizeAllocated and played in OnAppearing, and a shared flag
 * stops it from repeating.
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

namespace ProjectHermes.Features.Stats.SubEvents.BreastFeed
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BreastFeedStatsView : BasePageView
    {
        /// <summary>
        /// Cleared after the first Android OnAppearing, so the page does not move its views
        /// off-screen or slide them in again when it reappears.
        /// </summary>
        private bool _needsToPlayAnimation = true;

        public BreastFeedStatsView()
        {
            InitializeComponent();
            // Done after InitializeComponent, since the named series field is only assigned once
            // the XAML has loaded.
            RightBreastSeries.TooltipTemplate = CreateRightBreastToolTipTemplate();
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            // Parks the chart off the right edge and the summary grid below the bottom before the
            // page shows, so SlideIn and SlideUp in OnAppearing start from off-screen. Only
            // Android plays these animations, and only until they have played.
            if(_needsToPlayAnimation && DeviceInfo.Platform == DevicePlatform.Android)
            {
                GraphFrame.TranslationX = Page.Width;
                TotalMiniStatsGrid.TranslationY = Page.Height;
            }

            base.OnSizeAllocated(width, height);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            if (_needsToPlayAnimation && DeviceInfo.Platform == DevicePlatform.Android)
            {
                GraphFrame.SlideIn();
                TotalMiniStatsGrid.SlideUp();
                // Cleared after the slides start, so a later OnSizeAllocated call, such as after a
                // rotation, leaves the views where they are.
                _needsToPlayAnimation = false;
            }
        }

        private async void SaveGraph(object sender, EventArgs e)
        {
            var viewModel = BindingContext as BreastFeedStatsViewModel;

            // No view model of this type or no selected child makes the save do nothing.
            if (viewModel?.SelectedChild != null)
            {
                if (TotalEventBarChart.IsVisible)
                {
                    await TotalEventBarChart.SaveGraph<BreastFeedEvent>(viewModel.SelectedChild.Name);
                }

                if (DurationsBarChart.IsVisible)
                {
                    await DurationsBarChart.SaveGraph<BreastFeedEvent>(viewModel.SelectedChild.Name);
                }
            }
        }

        private void SwitchBarGraphsTapped(object sender, EventArgs e)
        {
            SwitchCharts();
        }

        private void OnSwiped(object sender, SwipedEventArgs e)
        {
            SwitchCharts();
        }

        private void SwitchCharts()
        {
            // The total chart is checked first, so it decides the direction if both charts are
            // visible. If neither is visible, nothing changes.
            if (TotalEventBarChart.IsVisible)
            {
                TotalEventBarChart.FadeOut();
                TotalMiniStatsGrid.FadeOut();
                DurationsBarChart.FadeIn();
                DurationMiniStatsGrid.FadeIn();

                Log.Logger.Information("Stats - Breast Feed - Volume Bar Graph Viewed");
            }
            else if (DurationsBarChart.IsVisible)
            {
                DurationsBarChart.FadeOut();
                DurationMiniStatsGrid.FadeOut();
                TotalEventBarChart.FadeIn();
                TotalMiniStatsGrid.FadeIn();

                Log.Logger.Information("Stats - Breast Feed - Bottles Bar Graph Viewed");
            }
        }
    }
}
