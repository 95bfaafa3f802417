/*
 * Code-behind for a diaper statistics page that shows a bar chart or a pie chart and switches
 * between them on a tap or a swipe. On Android, a one-shot flag offsets the graph frame and
 * mini-stats grid during layout, then plays the slide calls on the first appearance. After that
 * the flag is cleared, so later appearances skip both steps. Saving passes the selected child's
 * name to whichever chart is visible.
 */
using Serilog;

using ProjectHermes.Features.Stats.SubEvents.Common.ExtensionMethods;
using ProjectHermes.Common.Representations.DailyChildEvent.SubEvents;
using VelriVik.Mobile.Common.Shared.Infrastructure.MVVM;
using VelriVik.Mobile.Common.Shared.ExtensionMethods;

using Syncfusion.SfChart.XForms;

using Xamarin.Forms.Xaml;
using Xamarin.Essentials;

using System;

namespace ProjectHermes.Features.Stats.SubEvents.Diaper
{
        [XamlCompilation(XamlCompilationOptions.Compile)]
        public partial class DiaperStatsView : BasePageView
        {
                /// <summary>
                /// Both OnSizeAllocated and OnAppearing check this flag, so clearing it after the
                /// first Android appearance stops the offsets from being applied again on later
                /// layout passes.
                /// </summary>
                private bool _needsToPlayAnimation = true;

                public DiaperStatsView()
                {
                InitializeComponent();
                // Runs after InitializeComponent because the named series and templates are only
                // assigned there; any earlier, they would still be null.
                DrySeries.TooltipTemplate = DryTooltipTemplate;
                WetSeries.TooltipTemplate = WetToolTipTemplate;
                DirtySeries.TooltipTemplate = DirtyTooltipTemplate;
                WetAndDirtySeries.TooltipTemplate = WetAndDirtyToolTipTemplate;
                }

                protected override void OnSizeAllocated(double width, double height)
                {
                if (_needsToPlayAnimation && DeviceInfo.Platform == DevicePlatform.Android)
                {
                        // The offsets come from the page's own Width and Height, not from the
                        // width and height arguments. This moves the frame one page-width right
                        // and the grid one page-height down.
                        GraphFrame.TranslationX = Page.Width;
                        MiniStatsGrid.TranslationY = Page.Height;
                }

                base.OnSizeAllocated(width, height);
                }

                protected override void OnAppearing()
                {
                base.OnAppearing();

                if (_needsToPlayAnimation && DeviceInfo.Platform == DevicePlatform.Android)
                {
                        GraphFrame.SlideIn(600, null, "Slide In");
                        MiniStatsGrid.SlideUp(600, null, "Slide Up");
                        _needsToPlayAnimation = false;
                }
                }

                private async void SaveGraph(object sender, EventArgs e)
                {
                        // Nothing happens if the binding context is another type or no child is
                        // selected. If both charts were visible, they would be saved one after the
                        // other.
                        if (BindingContext is DiaperStatsViewModel viewModel && viewModel.SelectedChild != null)
                        {
                                if (BarChart.IsVisible)
                                {
                                        await BarChart.SaveGraph<DiaperEvent>(viewModel.SelectedChild.Name);
                                }
                                if (PieChart.IsVisible)
                                {
                                        await PieChart.SaveGraph<DiaperEvent>(viewModel.SelectedChild.Name);
                                }
                        }
                }

                private void SwitchChartsTapped(object sender, EventArgs e)
                {
                        SwitchCharts();
                }

                private void OnSwiped(object sender, Xamarin.Forms.SwipedEventArgs e)
                {
                        SwitchCharts();
                }

                /// <summary>
                /// The bar chart's visibility is checked first, so it decides the direction. If
                /// neither chart is visible, nothing changes and nothing is logged.
                /// </summary>
                private void SwitchCharts()
                {
                        if (BarChart.IsVisible)
                        {
                                BarChart.FadeOut(400, null, "Fade Out");
                                PieChart.FadeIn(400, null, "Fade In");
                                Log.Logger.Information("Stats - Diaper - Pie Chart Viewed");
                        }
                        else if (PieChart.IsVisible)
                        {
                                BarChart.FadeIn(400, null, "Fade In");
                                PieChart.FadeOut(400, null, "Fade Out");
                                Log.Logger.Information("Stats - Diaper - Bar Graph Viewed");
                        }
                }
        }
}
