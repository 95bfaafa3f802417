/*
 * Builds the percentile page in code: page resources with a tooltip template built on demand, a
 * profile toolbar as title view, and a framed grid holding a two-line title, a save-graph link and
 * a chart. The chart gets eight fixed percentile line series plus one for the selected child, each
 * bound to an indexed entry of ChartData. Resources must be assigned before any series is created,
 * because each series looks up TooltipTemplate through the page's Resources.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Sharpnado.MaterialFrame;
using Syncfusion.SfChart.XForms;
using ProjectHermes.Features.Common.Profile;
using ProjectHermes.Features.Stats.Percentiles.Converters;
using ProjectHermes.Features.Stats.SubEvents.Common;
using ProjectHermes.Resources;
using VelriVik.Mobile.Common.Shared.Infrastructure.MVVM;

namespace ProjectHermes.Features.Stats.Percentiles
{
    public partial class PercentileView : BasePageView
    {
        private PercentileView Page;
        private MaterialFrame DetailsFrame;
        private SfChart PercentileChart;

        /// <summary>
        /// The local lookup searches the page's Resources first, then the application's, and throws
        /// KeyNotFoundException if neither has the key. OnPlatformValue returns 0 on platforms
        /// other than Android and iOS.
        /// </summary>
        private void InitializeComponent()
        {
            object FindStaticResource(string key)
            {
                if (Resources != null && Resources.TryGetValue(key, out var value))
                    return value;
                if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
                    return value;
                throw new KeyNotFoundException($"StaticResource not found for key {key}");
            }

            double OnPlatformValue(double android, double iOS)
            {
                switch (Device.RuntimePlatform)
                {
                    case Device.Android:
                        return android;
                    case Device.iOS:
                        return iOS;
                    default:
                        return default;
                }
            }

            LineSeries CreateSeries(string itemsSourcePath)
            {
                var series = new LineSeries
                {
                    AnimationDuration = (double)FindStaticResource("ChartSeriesAnimationDuration"),
                    EnableAnimation = true,
                    EnableTooltip = true,
                    TooltipTemplate = (DataTemplate)FindStaticResource("TooltipTemplate"),
                    XBindingPath = "Days",
                    YBindingPath = "Value"
                };
                series.SetBinding(ChartSeries.ItemsSourceProperty, itemsSourcePath);
                return series;
            }

            NumericalAxis CreateAxis(EventHandler<ChartAxisLabelEventArgs> labelCreated)
            {
                var axis = new NumericalAxis();
                axis.LabelCreated += labelCreated;
                var labelStyle = new ChartAxisLabelStyle
                {
                    MaxWidth = 35,
                    WrappedLabelAlignment = ChartAxisLabelAlignment.End
                };
                ((Xamarin.Forms.Internals.IDynamicResourceHandler)labelStyle).SetDynamicResource(ChartLabelStyle.TextColorProperty, "TextColor");
                axis.LabelStyle = labelStyle;
                return axis;
            }

            // Page resources
            var resources = new ResourceDictionary();
            resources.MergedDictionaries.Add(new StatsStyles());
            resources.Add("PercentileDaysConverter", new PercentileDaysConverter());
            var tooltipTemplate = new DataTemplate();
            var tooltipTemplateLoader = new TooltipTemplateLoader
            {
                parentValues = new object[] { tooltipTemplate, resources, this },
                root = this
            };
            ((Xamarin.Forms.Internals.IDataTemplate)tooltipTemplate).LoadTemplate = tooltipTemplateLoader.LoadDataTemplate;
            resources.Add("TooltipTemplate", tooltipTemplate);

            Page = this;
            StyleId = StyleId ?? "Page";
            Resources = resources;
            ControlTemplate = (ControlTemplate)FindStaticResource("FullGradientPage");

            // Title view
            var profileToolbar = new ProfileToolbar();
            profileToolbar.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsBusy", converter: (IValueConverter)FindStaticResource("InvertedBoolConverter")));
            profileToolbar.HorizontalOptions = LayoutOptions.FillAndExpand;
            profileToolbar.SetBinding(ProfileToolbar.ChildrenCollectionProperty, new Binding("Children"));
            profileToolbar.SetBinding(ProfileToolbar.CurrentChildProperty, new Binding("SelectedChild", BindingMode.TwoWay));
            profileToolbar.SetBinding(ProfileToolbar.SASTokenProperty, new Binding("SASToken"));
            profileToolbar.SetDynamicResource(ProfileToolbar.TextColorProperty, "TextColor");
            NavigationPage.SetTitleView(this, profileToolbar);

            // Details frame
            DetailsFrame = new MaterialFrame
            {
                Style = (Style)FindStaticResource("AcrylicMaterialFrame"),
                Margin = new Thickness(10, 60, 10, 10),
                Padding = new Thickness(5, 0, 5, 5)
            };
            DetailsFrame.StyleId = DetailsFrame.StyleId ?? "DetailsFrame";

            var grid = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Star }
                }
            };

            // Chart title
            var titleSpan = new Span { FontSize = 18 };
            titleSpan.SetBinding(Span.TextProperty, new Binding("ChartTitle"));
            var messageSpan = new Span { FontSize = 12 };
            messageSpan.SetBinding(Span.TextProperty, new Binding("ChildPercentileMessage"));
            var formattedTitle = new FormattedString();
            formattedTitle.Spans.Add(titleSpan);
            formattedTitle.Spans.Add(new Span { Text = Environment.NewLine });
            formattedTitle.Spans.Add(messageSpan);
            var titleLabel = new Label
            {
                Margin = new Thickness(5),
                HorizontalTextAlignment = TextAlignment.Center,
                LineHeight = 1.2,
                FormattedText = formattedTitle
            };
            grid.Children.Add(titleLabel);

            // Save graph link
            var saveGraphLabel = new Label
            {
                Style = (Style)FindStaticResource("SaveGraphLabel"),
                HorizontalTextAlignment = TextAlignment.End
            };
            Grid.SetRow(saveGraphLabel, 0);
            var saveGraphTap = new TapGestureRecognizer();
            saveGraphTap.Tapped += SaveGraph;
            saveGraphLabel.GestureRecognizers.Add(saveGraphTap);
            grid.Children.Add(saveGraphLabel);

            // Chart
            PercentileChart = new SfChart();
            PercentileChart.StyleId = PercentileChart.StyleId ?? "PercentileChart";
            Grid.SetRow(PercentileChart, 1);
            PercentileChart.SetDynamicResource(VisualElement.BackgroundColorProperty, "BackgroundColor");
            PercentileChart.ColorModel = new ChartColorModel
            {
                CustomBrushes = (IList<Color>)FindStaticResource("ChartColors"),
                Palette = ChartColorPalette.Custom
            };

            foreach (var percentile in new[] { 3, 10, 25, 50, 75, 85, 95, 99 })
            {
                var series = CreateSeries($"ChartData[{percentile}]");
                series.Label = $"{percentile}%";
                PercentileChart.Series.Add(series);
            }

            var childSeries = CreateSeries("ChartData[Child]");
            childSeries.SetBinding(ChartSeries.LabelProperty, new Binding("SelectedChild.Name"));
            PercentileChart.Series.Add(childSeries);

            var legendLabelStyle = new ChartLegendLabelStyle();
            ((Xamarin.Forms.Internals.IDynamicResourceHandler)legendLabelStyle).SetDynamicResource(ChartLegendLabelStyle.TextColorProperty, "TextColor");
            PercentileChart.Legend = new ChartLegend
            {
                DockPosition = LegendPlacement.Floating,
                MaxWidth = 180,
                OffsetX = OnPlatformValue(125, 50),
                OffsetY = OnPlatformValue(20, 10),
                OverflowMode = ChartLegendOverflowMode.Scroll,
                LabelStyle = legendLabelStyle
            };

            PercentileChart.ChartBehaviors.Add(new ChartZoomPanBehavior
            {
                EnableDoubleTap = true,
                EnablePanning = true
            });
            PercentileChart.ChartBehaviors.Add(new ChartTooltipBehavior
            {
                Duration = 5
            });

            PercentileChart.PrimaryAxis = CreateAxis(OnXAxisLabelCreated);
            PercentileChart.SecondaryAxis = CreateAxis(OnYAxisLabelCreated);

            grid.Children.Add(PercentileChart);
            DetailsFrame.Content = grid;
            Content = DetailsFrame;
        }

        /// <summary>
        /// The chart's tooltip for one PercentileModel: the age, then the chart title and the
        /// formatted value.
        /// </summary>
        private sealed class TooltipTemplateLoader
        {
            /// <summary>
            /// Holds the template, the page's resource dictionary and the page, in that order.
            /// FindStaticResource searches only the ResourceDictionary entries.
            /// </summary>
            internal object[] parentValues;
            internal PercentileView root;

            internal object LoadDataTemplate()
            {
                var daysSpan = new Span();
                daysSpan.SetBinding(Span.TextProperty, new Binding("Days", converter: (IValueConverter)FindStaticResource("PercentileDaysConverter")));
                var ageLabel = new Label
                {
                    FormattedText = new FormattedString
                    {
                        Spans = { new Span { Text = MobileResources.StatsAgeLabel }, new Span { Text = " : " }, daysSpan }
                    }
                };

                var chartTitleSpan = new Span();
                // Sourced from root so the text comes from the page's BindingContext, not from the
                // tooltip's own context.
                chartTitleSpan.SetBinding(Span.TextProperty, new Binding("BindingContext.ChartTitle", source: root));
                var valueSpan = new Span();
                valueSpan.SetBinding(Span.TextProperty, new Binding("FormattedValue"));
                var valueLabel = new Label
                {
                    FormattedText = new FormattedString
                    {
                        Spans = { chartTitleSpan, new Span { Text = " : " }, valueSpan }
                    }
                };

                return new StackLayout
                {
                    Orientation = StackOrientation.Vertical,
                    Children = { ageLabel, valueLabel }
                };
            }

            /// <summary>
            /// On a miss this returns null instead of throwing, and it never checks application
            /// resources. A null converter leaves Days shown unconverted.
            /// </summary>
            private object FindStaticResource(string key)
            {
                foreach (var parent in parentValues)
                {
                    if (parent is ResourceDictionary resources && resources.TryGetValue(key, out var value))
                    {
                        return value;
                    }
                }

                return null;
            }
        }
    }
}
