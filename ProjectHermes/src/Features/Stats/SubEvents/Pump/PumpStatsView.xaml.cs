/*
 * Runs the pump statistics page: it attaches tooltip templates to three chart series, plays a
 * one-time entrance animation on Android, saves the visible bar charts, and toggles between two
 * bar charts. The first layout pass moves the graph frame and totals grid off screen. OnAppearing
 * then animates them back once. Tapping or swiping swaps whichever chart and its mini-stats grid
 * is shown for the other pair.
 */
using Plugin.InAppBilling;
using ProjectHermes.Features.Stats.SubEvents.Common;
using ProjectHermes.Features.Stats.SubEvents.Common.ExtensionMethods;
using Sharpnado.MaterialFrame;
using Syncfusion.SfChart.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using VelriVik.Mobile.Common.Shared.ExtensionMethods;
using Xamarin.Essentials;
using VelriVik.Mobile.Common.Shared.Infrastructure.MVVM;
using Serilog;
using System;

namespace ProjectHermes.Features.Stats.SubEvents.Pump
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PumpStatsView : BasePageView
    {
        /// <summary>
        /// Stays true until the Android entrance animation has started, so later resizes or
        /// reappearances do not move the views off screen again.
        /// </summary>
        private bool _needsToPlayAnimation = true;

        public PumpStatsView()
        {
            InitializeComponent();
            TotalPumpsSeries.TooltipTemplate = TotalToolTipTemplate;
            LeftBreastSeries.TooltipTemplate = LeftBreastToolTipTemplate;
            // Unlike the other two series, this template is built at run time by a loader that is
            // handed this page as its parent value.
            RightBreastSeries.TooltipTemplate = new DataTemplate(new RightBreastToolTipLoader { parentValues = new object[] { this } }.LoadDataTemplate);
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            if (_needsToPlayAnimation && DeviceInfo.Platform == DevicePlatform.Android)
            {
                // The offsets are set before the base call, leaving the frame one page width to
                // the right and the grid one page height below until OnAppearing animates them.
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
                _needsToPlayAnimation = false;
            }
        }

        private async void SaveGraph(object sender, System.EventArgs e)
        {
            var viewModel = BindingContext as PumpStatsViewModel;
            // Nothing is saved unless the binding context is a PumpStatsViewModel with a selected
            // child, whose name is passed to each save.
            if (viewModel?.SelectedChild != null)
            {
                if (TotalEventBarChart.IsVisible)
                {
                    await TotalEventBarChart.SaveGraph<ProjectHermes.Common.Representations.DailyGeneralEvent.SubEvents.PumpEvent>(viewModel.SelectedChild.Name);
                }
                if (VolumesBarChart.IsVisible)
                {
                    await VolumesBarChart.SaveGraph<ProjectHermes.Common.Representations.DailyGeneralEvent.SubEvents.PumpEvent>(viewModel.SelectedChild.Name);
                }
            }
        }

        private void SwitchBarGraphsTapped(object sender, System.EventArgs e) => SwitchCharts();

        private void OnSwiped(object sender, SwipedEventArgs e) => SwitchCharts();

        private void SwitchCharts()
        {
            // The visible chart decides the direction, and nothing happens if neither is visible.
            // The fades are not awaited, so all four start together.
            if (TotalEventBarChart.IsVisible)
            {
                TotalEventBarChart.FadeOut(400);

                TotalMiniStatsGrid.FadeOut(400);
                VolumesBarChart.FadeIn(400);

                DurationMiniStatsGrid.FadeIn(400);
                Log.Logger.Information($"Stats - Breast Feed - Volume Bar Graph Viewed");
            }
            else if (VolumesBarChart.IsVisible)
            {
                VolumesBarChart.FadeOut(400);
                DurationMiniStatsGrid.FadeOut(400);

                TotalEventBarChart.FadeIn(400);
                TotalMiniStatsGrid.FadeIn(400);
                Log.Logger.Information($"Stats - Breast Feed - Bottles Bar Graph Viewed");
            }
        }
    }
}
