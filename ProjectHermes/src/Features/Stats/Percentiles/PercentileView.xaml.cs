/*
 * Code-behind for a percentile chart page that plays a one-time scale animation on Android,
 * rewrites the chart's axis labels and exports the chart. X-axis labels arrive as day counts and
 * are rewritten as months and years text. Y-axis labels are turned back into metric values and
 * then formatted in the user's preferred unit, picked by the bound view model's category. Saving
 * uses the same category to pick the event type, and names the export after the selected child.
 * Unit preferences come from a service resolved from the app container in the constructor.
 */
using System;
using System.Globalization;
using DryIoc;
using ProjectHermes.Common.Representations.Enums;
using ProjectHermes.Features.Stats.Percentiles.Models;
using ProjectHermes.Features.Stats.SubEvents.Common.ExtensionMethods;
using ProjectHermes.Resources;
using ProjectHermes.Services.Platform;
using VelriVik.Mobile.Common.Shared.ExtensionMethods;
using VelriVik.Mobile.Common.Shared.Infrastructure.MVVM;
using Syncfusion.SfChart.XForms;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ProjectHermes.Infrastructure.ExtensionMethods;

namespace ProjectHermes.Features.Stats.Percentiles {

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public sealed partial class PercentileView : BasePageView {

        /// <summary>
        /// Resolved once at construction and read again for each Y-axis label, so a changed
        /// preference shows up on the next label pass.
        /// </summary>
        private readonly IPreferencesService _preferencesService;

        /// <summary>
        /// Cleared after the first Android appearance so returning to the page does not replay the
        /// animation.
        /// </summary>
        private bool _needsToPlayAnimation = true;

        public PercentileView() {
            InitializeComponent();
            _preferencesService = App.Container.Resolve<IPreferencesService>();
        }

        protected override void OnAppearing() {
            base.OnAppearing();
            if (_needsToPlayAnimation && DeviceInfo.Platform == DevicePlatform.Android) {
                DetailsFrame.ScaleOut(600);
                _needsToPlayAnimation = false;
            }
        }

        void OnXAxisLabelCreated(object sender, ChartAxisLabelEventArgs e) {
            // Labels that do not parse as an integer day count are left unchanged.
            if (!int.TryParse(e.LabelContent, NumberStyles.Any, CultureInfo.CurrentCulture, out var axisDayAmount)) {
                return;
            }

            // Days are rounded to whole months before splitting, so 13 months gives years 1 and
            // remainingMonths 1, while 24 months gives years 2 and remainingMonths 0.
            var months = Math.Round((double)axisDayAmount / Constants.General.AvgNumberOfDaysInMonth);
            var years = Math.Floor(months / 12);
            var remainingMonths = months % 12;

            // Anything under a year, including a zero-day label, shows months only.
            if (years <= 0) {
                e.LabelContent = string.Format(
                    MobileResources.StatsXAxisLabelMonths,
                    remainingMonths
                );
            } else if (remainingMonths <= 0) {
                // Exact whole years drop the months part.
                e.LabelContent = string.Format(
                    MobileResources.StatsXAxisLabelYears,
                    years
                );
            } else {
                e.LabelContent = string.Format(
                    MobileResources.StatsXAxisLabelYearsAndMonths,
                    years,
                    remainingMonths
                );
            }
        }

        void OnYAxisLabelCreated(object sender, ChartAxisLabelEventArgs e) {
            if (!double.TryParse(e.LabelContent, NumberStyles.Any, CultureInfo.CurrentCulture, out var axisAmount)) {
                return;
            }

            // If the binding context is not this view model, or the category is unlisted, the raw
            // label stays.
            if (BindingContext is PercentileViewModel viewModel) {
                switch (viewModel.Category) {
                    case PercentileCategory.Weight: e.LabelContent = DetermineWeightLabel(axisAmount); break;

                    case PercentileCategory.Height: e.LabelContent = DetermineHeightLabel(axisAmount); break;

                    case PercentileCategory.HeadCircumference: e.LabelContent = DetermineHeadCircumferenceLabel(axisAmount); break;

                    default:
                        break;
                }
            }
        }

        string DetermineHeightLabel(double axisAmount) {
            if (_preferencesService.UnitOfMeasureLength == UnitOfMeasureLength.Inch) {
                // 0.393701 is inches per centimetre, so 20 in becomes about 50.8 cm before the
                // formatter converts back for display.
                axisAmount /= 0.393701; //convert back to CM since its converted in the ViewModel
            }
            return axisAmount.ToPreferredFormattedLength(_preferencesService.UnitOfMeasureLength);
        }

        string DetermineWeightLabel(double axisAmount) {
            if (_preferencesService.UnitOfMeasureWeight == UnitOfMeasureWeight.PoundAndOunce) {
                // 0.45359237 is kilograms per pound, so 10 lb becomes 4.5359237 kg before
                // formatting.
                axisAmount *= 0.45359237; //convert back to KG since its converted in the ViewModel
            }
            return axisAmount.ToPreferredFormattedWeight(_preferencesService.UnitOfMeasureWeight);
        }

        string DetermineHeadCircumferenceLabel(double axisAmount) {
            if (_preferencesService.UnitOfMeasureLength == UnitOfMeasureLength.Inch) {
                axisAmount /= 0.393701; //convert back to CM since its converted in the ViewModel
            }
            return axisAmount.ToPreferredFormattedLength(_preferencesService.UnitOfMeasureLength);
        }

        /// <summary>
        /// Nothing happens without a selected child; the generic type passed to the chart's save
        /// must match the category.
        /// </summary>
        async void SaveGraph(object sender, EventArgs e) {
            if (BindingContext is PercentileViewModel viewModel && viewModel.SelectedChild != null) {
                switch (viewModel.Category) {
                    case PercentileCategory.Weight:
                        await PercentileChart.SaveGraph<ProjectHermes.Common.Representations.DailyChildEvent.SubEvents.WeightEvent>(viewModel.SelectedChild.Name);
                        break;

                    case PercentileCategory.Height: await PercentileChart.SaveGraph<ProjectHermes.Common.Representations.DailyChildEvent.SubEvents.HeightEvent>(viewModel.SelectedChild.Name); break;

                    case PercentileCategory.HeadCircumference: await PercentileChart.SaveGraph<ProjectHermes.Common.Representations.DailyChildEvent.SubEvents.HeadCircumferenceEvent>(viewModel.SelectedChild.Name); break;

                    default:
                        // An exception here escapes an async void handler, so it is not caught by
                        // any caller.
                        throw new Exception($"Unable to Save Graph for SubEvent - {viewModel.Category}");
                }
            }
        }
    }

}
