/*
 * Shows medicine statistics as either a bar chart of totals with its mini-stats grid or a pie
 * chart of medicine types with its own grid. Tapping or swiping cross-fades one pair out and the
 * other in, and logs which chart is now shown. On Android the graph frame and totals grid are
 * parked off-screen while the page is sized, then slid in the first time it appears. Saving hands
 * each visible chart to SaveGraph with the selected child's name from the bound view model.
 */
using System;
using ProjectHermes.Common.Representations.DailyChildEvent.SubEvents;
using ProjectHermes.Features.Stats.SubEvents.Common;
using ProjectHermes.Features.Stats.SubEvents.Common.ExtensionMethods;
using VelriVik.Mobile.Common.Shared.ExtensionMethods;
using VelriVik.Mobile.Common.Shared.Infrastructure.MVVM;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ExtensionMethods = ProjectHermes.Features.Stats.SubEvents.Common.ExtensionMethods;

namespace ProjectHermes.Features.Stats.SubEvents.Medicine
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MedicineStatsView : BasePageView
    {
        /// <summary>
        /// Shared by OnSizeAllocated and OnAppearing and never set back to true, so the Android
        /// slide-in plays at most once per page instance.
        /// </summary>
        private bool _needsToPlayAnimation = true;
        
        public MedicineStatsView()
        {
            InitializeComponent();
            // Set after InitializeComponent, because the series is created by the XAML.
            TotalMedicinesSeries.TooltipTemplate = CreateToolTipTemplate();
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            // On Android the panels are parked just off-screen by the page's full width and height
            // so the slide-in in OnAppearing starts from outside the view. This only happens while
            // the slide-in is still pending, so later resizes leave the panels in place.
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

            if (_needsToPlayAnimation && DeviceInfo.Platform == DevicePlatform.Android)
            {
                // These animations start from the off-screen offsets set in OnSizeAllocated.
                GraphFrame.SlideIn();
                TotalsMiniStatsGrid.SlideUp();
            
                // Once cleared, later size changes no longer push the panels off-screen again.
                _needsToPlayAnimation = false;
            }
        }

        private async void SaveGraph(object sender, EventArgs e)
        {
            // Without this view model or a selected child nothing is saved, since the child's name
            // is needed.
            if (BindingContext is MedicineStatsViewModel viewModel && viewModel.SelectedChild != null)
            {
                if (TotalMedicinesBarChart.IsVisible)
                {
                    await TotalMedicinesBarChart.SaveGraph<MedicineEvent>(viewModel.SelectedChild.Name);
                }
                
                // Checked independently of the bar chart, so each chart that is visible at that
                // moment is saved in turn.
                if (MedicineTypesPieChart.IsVisible)
                {
                    await MedicineTypesPieChart.SaveGraph<MedicineEvent>(viewModel.SelectedChild.Name);
                }
            }
        }

        private void SwitchChartsTapped(object sender, EventArgs e)
        {
            SwitchCharts();
        }

        private void OnSwiped(object sender, SwipedEventArgs e)
        {
            SwitchCharts();
        }

        private void SwitchCharts()
        {
            // If neither chart is visible, nothing changes and nothing is logged.
            if (TotalMedicinesBarChart.IsVisible)
            {
                TotalMedicinesBarChart.FadeOut();
                TotalsMiniStatsGrid.FadeOut();

                MedicineTypesPieChart.FadeIn();
                TypesMiniStatsGrid.FadeIn();
                
                Serilog.Log.Logger.Information("Stats - Medicine - Pie Chart Viewed");
            }
            else if (MedicineTypesPieChart.IsVisible)
            {
                TotalMedicinesBarChart.FadeIn();
                TotalsMiniStatsGrid.FadeIn();
                
                MedicineTypesPieChart.FadeOut();
                TypesMiniStatsGrid.FadeOut();
                
                Serilog.Log.Logger.Information("Stats - Medicine - Bar Graph Viewed");
            }
        }
    }
}
