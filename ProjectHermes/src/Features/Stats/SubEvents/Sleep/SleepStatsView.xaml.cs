/*
 * Code-behind for the sleep statistics page. It gives the two chart series their tooltip templates
 * and, on Android only, plays a one-time entry animation: OnSizeAllocated pushes the views
 * off-screen and OnAppearing slides them in. A tap or a swipe toggles between the totals chart and
 * the durations chart, each with its mini-stats grid. SaveGraph saves whichever charts are visible
 * under the selected child's name.
 */
using ProjectHermes.Common.Representations.DailyChildEvent.SubEvents;
using ProjectHermes.Features.Stats.SubEvents.Common.ExtensionMethods;
using VelriVik.Mobile.Common.Shared.ExtensionMethods;

using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ProjectHermes.Features.Stats.SubEvents.Sleep
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SleepStatsView
    {
        /// <summary>
        /// Cleared after the first Android OnAppearing, so later appearances skip both the
        /// off-screen offset and the animation; on other platforms it stays true but is never acted
        /// on.
        /// </summary>
        private bool _needsToPlayAnimation = true;
        public SleepStatsView()
        {
            InitializeComponent();
            TotalSleepsSeries.TooltipTemplate = new DataTemplate(CreateTotalSleepsToolTip);
            SleepDurationsSeries.TooltipTemplate = new DataTemplate(CreateSleepDurationToolTip);
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            if(_needsToPlayAnimation && DeviceInfo.Platform == DevicePlatform.Android)
            {
                // On Android, the frame and grid are pushed off-screen by the page's width and
                // height on each size allocation until the entry animation has run, so the
                // slide-in animations start outside the visible area.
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
                // Both animations start from the offsets applied in OnSizeAllocated, so they rely
                // on that running before OnAppearing.
                GraphFrame.SlideIn();
                TotalMiniStatsGrid.SlideUp();

                _needsToPlayAnimation = false;
            }
        }

        async void SaveGraph(object sender, System.EventArgs e)
        {
            // Nothing is saved if the binding context is not a SleepStatsViewModel or no child is
            // selected.
            var viewModel = this.BindingContext as SleepStatsViewModel;

            if (viewModel?.SelectedChild is not null)
            {
                // The two visibility checks are independent, so each visible chart is saved in
                // turn.
                if(TotalEventBarChart.IsVisible)
                    await this.TotalEventBarChart.SaveGraph<SleepEvent>(viewModel.SelectedChild.Name);

                if (DurationsBarChart.IsVisible)
                    await this.DurationsBarChart.SaveGraph<SleepEvent>(viewModel.SelectedChild.Name);
            }
        }

        void SwitchBarGraphsTapped(object sender, System.EventArgs e) => SwitchCharts();

        void OnSwiped(object sender, SwipedEventArgs e) => SwitchCharts();

        void SwitchCharts()
        {
            // The toggle is keyed on which chart is visible. If totals is showing, it fades to
            // durations and logs that view. If neither is visible, nothing changes and nothing is
            // logged.
            if (TotalEventBarChart.IsVisible)
            {
                TotalEventBarChart.FadeOut();
                TotalMiniStatsGrid.FadeOut();

                DurationsBarChart.FadeIn();
                DurationMiniStatsGrid.FadeIn();

                Serilog.Log.Logger.Information("Stats - Sleep - Duration Bar Graph Viewed");
            }
            else if (DurationsBarChart.IsVisible)
            {
                DurationsBarChart.FadeOut();
                DurationMiniStatsGrid.FadeOut();

                TotalEventBarChart.FadeIn();
                TotalMiniStatsGrid.FadeIn();

                Serilog.Log.Logger.Information("Stats - Sleep - Sleeps Bar Graph Viewed");
            }
        }
    }
}
