using ProjectHermes.Features.Common.Profile;
using ProjectHermes.Features.Stats.SubEvents.Common;
using ProjectHermes.Resources;
using Syncfusion.SfChart.XForms;
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using Xamarin.Forms;

namespace ProjectHermes.Features.Stats.SubEvents.Bath
{
    public partial class BathStatsView : VelriVik.Mobile.Common.Shared.Infrastructure.MVVM.BasePageView
    {
        private BathStatsView Page;
        private Sharpnado.MaterialFrame.MaterialFrame GraphFrame;
        private SfChart TotalEventBarChart;
        private Grid TotalMiniStatsGrid;

        [GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private void InitializeComponent()
        {
            Page = this;
            Resources = new ResourceDictionary();
            Resources.MergedDictionaries.Add(new StatsStyles());
            ControlTemplate = (Xamarin.Forms.ControlTemplate)GetStaticResource("FullGradientPage");

            var profileToolbar = new ProfileToolbar();
            profileToolbar.HorizontalOptions = LayoutOptions.FillAndExpand;
            profileToolbar.SetBinding(ProfileToolbar.ChildrenCollectionProperty, "Children");
            profileToolbar.SetBinding(ProfileToolbar.CurrentChildProperty, "SelectedChild", BindingMode.TwoWay);
            profileToolbar.SetBinding(ProfileToolbar.SASTokenProperty, "SASToken");
            ApplyDynamicResource(profileToolbar, ProfileToolbar.TextColorProperty, "TextColor");
            NavigationPage.SetTitleView(this, profileToolbar);

            var mainGrid = new Grid();
            mainGrid.RowDefinitions = new RowDefinitionCollection { new RowDefinition() { Height = new GridLength(0, GridUnitType.Auto) }, new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) }, new RowDefinition() { Height = new GridLength(0, GridUnitType.Auto) } };

            var dateSelector = new DateSelector();
            dateSelector.Margin = new Thickness(15, 60, 10, 5);
            dateSelector.HorizontalOptions = LayoutOptions.Start;
            dateSelector.SetBinding(DateSelector.EndDateProperty, "EndDate");
            dateSelector.SetBinding(DateSelector.StartDateProperty, "StartDate");
            dateSelector.SetBinding(DateSelector.ShowDateSelectionPopupCommandProperty, "ShowDateSelectionPopupCommand", BindingMode.OneTime);
            mainGrid.Children.Add(dateSelector);

            var graphFrame = new Sharpnado.MaterialFrame.MaterialFrame();
            GraphFrame = graphFrame;
            Grid.SetRow(graphFrame, 1);
            graphFrame.Style = (Xamarin.Forms.Style)GetStaticResource("AcrylicMaterialFrame");
            graphFrame.Margin = new Thickness(10);
            graphFrame.Padding = new Thickness(5, 0, 5, 5);

            var graphGrid = new Grid();
            graphGrid.ColumnDefinitions = new ColumnDefinitionCollection { new ColumnDefinition() { Width = new GridLength(0, GridUnitType.Auto) }, new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) }, new ColumnDefinition() { Width = new GridLength(0, GridUnitType.Auto) } };
            graphGrid.RowDefinitions = new RowDefinitionCollection { new RowDefinition() { Height = new GridLength(0, GridUnitType.Auto) }, new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) } };

            var totalEventBarChart = new SfChart();
            TotalEventBarChart = totalEventBarChart;
            Grid.SetRow(totalEventBarChart, 0);
            Grid.SetRowSpan(totalEventBarChart, 2);
            Grid.SetColumn(totalEventBarChart, 0);
            Grid.SetColumnSpan(totalEventBarChart, 3);
            totalEventBarChart.IsVisible = true;
            ApplyDynamicResource(totalEventBarChart, VisualElement.BackgroundColorProperty, "BackgroundColor");

            var chartTitle = new ChartTitle();
            chartTitle.SetValue(ChartTitle.MarginProperty, new Thickness(35, 5, 35, 15));
            ApplyDynamicResource(chartTitle, ChartTitle.BackgroundColorProperty, "BackgroundColor");
            ApplyDynamicResource(chartTitle, ChartTitle.BorderColorProperty, "BackgroundColor");
            chartTitle.SetValue(ChartTitle.FontSizeProperty, new ChartFontSizeConverter().ConvertFromInvariantString("20"));
            ApplyDynamicResource(chartTitle, ChartTitle.TextColorProperty, "TextColor");
            chartTitle.SetValue(ChartTitle.TextProperty, MobileResources.StatsBaths);
            totalEventBarChart.Title = chartTitle;

            var colorModel = new ChartColorModel();
            colorModel.CustomBrushes = (IList<Color>)GetStaticResource("ChartColors");
            colorModel.Palette = ChartColorPalette.Custom;
            totalEventBarChart.ColorModel = colorModel;

            var bathsSeries = new StackingColumnSeries();
            bathsSeries.AnimationDuration = (double)GetStaticResource("ChartSeriesAnimationDuration");
            bathsSeries.EnableAnimation = true;
            bathsSeries.EnableTooltip = true;
            bathsSeries.Label = MobileResources.StatsBaths;
            bathsSeries.XBindingPath = "Date";
            bathsSeries.YBindingPath = "Amount";
            bathsSeries.SetBinding(ChartSeries.ItemsSourceProperty, "Baths");
            bathsSeries.TooltipTemplate = CreateBathsToolTipTemplate();
            totalEventBarChart.Series.Add(bathsSeries);

            var bathsWithHairWashesSeries = new StackingColumnSeries();
            bathsWithHairWashesSeries.AnimationDuration = (double)GetStaticResource("ChartSeriesAnimationDuration");
            bathsWithHairWashesSeries.EnableAnimation = true;
            bathsWithHairWashesSeries.EnableTooltip = true;
            bathsWithHairWashesSeries.Label = MobileResources.StatsBathsAndHairWash;
            bathsWithHairWashesSeries.XBindingPath = "Date";
            bathsWithHairWashesSeries.YBindingPath = "Amount";
            bathsWithHairWashesSeries.SetBinding(ChartSeries.ItemsSourceProperty, "BathsWithHairWashes");
            bathsWithHairWashesSeries.TooltipTemplate = CreateBathsAndHairWashToolTipTemplate();
            totalEventBarChart.Series.Add(bathsWithHairWashesSeries);

            var legend = new ChartLegend();
            legend.DockPosition = LegendPlacement.Bottom;
            legend.OverflowMode = ChartLegendOverflowMode.Scroll;
            var legendLabelStyle = new ChartLegendLabelStyle();
            ApplyDynamicResource(legendLabelStyle, ChartLegendLabelStyle.TextColorProperty, "TextColor");
            legend.LabelStyle = legendLabelStyle;
            totalEventBarChart.Legend = legend;

            totalEventBarChart.ChartBehaviors.Add(new ChartZoomPanBehavior { EnableDoubleTap = true, EnablePanning = true });
            totalEventBarChart.ChartBehaviors.Add(new ChartTooltipBehavior { Duration = 5 });

            var primaryAxisLabelStyle = new ChartAxisLabelStyle();
            primaryAxisLabelStyle.MaxWidth = 35;
            ApplyDynamicResource(primaryAxisLabelStyle, ChartLabelStyle.TextColorProperty, "TextColor");
            primaryAxisLabelStyle.WrappedLabelAlignment = ChartAxisLabelAlignment.End;
            totalEventBarChart.PrimaryAxis = new DateTimeCategoryAxis { LabelStyle = primaryAxisLabelStyle };

            var secondaryAxisLabelStyle = new ChartAxisLabelStyle();
            secondaryAxisLabelStyle.MaxWidth = 35;
            ApplyDynamicResource(secondaryAxisLabelStyle, ChartLabelStyle.TextColorProperty, "TextColor");
            secondaryAxisLabelStyle.WrappedLabelAlignment = ChartAxisLabelAlignment.End;
            totalEventBarChart.SecondaryAxis = new NumericalAxis { LabelStyle = secondaryAxisLabelStyle };

            graphGrid.Children.Add(totalEventBarChart);

            var saveGraphLabel = new Label();
            Grid.SetRow(saveGraphLabel, 0);
            Grid.SetColumn(saveGraphLabel, 2);
            saveGraphLabel.Style = (Xamarin.Forms.Style)GetStaticResource("SaveGraphLabel");
            var saveGraphTap = new TapGestureRecognizer();
            saveGraphTap.Tapped += SaveGraph;
            saveGraphLabel.GestureRecognizers.Add(saveGraphTap);
            graphGrid.Children.Add(saveGraphLabel);

            graphFrame.Content = graphGrid;
            mainGrid.Children.Add(graphFrame);

            var miniStats = new Grid();
            TotalMiniStatsGrid = miniStats;
            Grid.SetRow(miniStats, 2);
            miniStats.IsVisible = true;
            miniStats.HeightRequest = 130;
            miniStats.HorizontalOptions = LayoutOptions.Center;
            miniStats.ColumnDefinitions = new ColumnDefinitionCollection { new ColumnDefinition() { Width = new GridLength(0, GridUnitType.Auto) }, new ColumnDefinition() { Width = new GridLength(0, GridUnitType.Auto) } };

            var subeventMiniStatsFrameBath = new Sharpnado.MaterialFrame.MaterialFrame();
            Grid.SetColumn(subeventMiniStatsFrameBath, 0);
            subeventMiniStatsFrameBath.Style = (Xamarin.Forms.Style)GetStaticResource("SubEventMiniStatsFrame");
            subeventMiniStatsFrameBath.HeightRequest = 130;

            var bathsClippingFrame = new Frame();
            bathsClippingFrame.Style = (Xamarin.Forms.Style)GetStaticResource("ClippingMaterialFrame");

            var bathsGrid = new Grid();
            bathsGrid.ColumnDefinitions = new ColumnDefinitionCollection { new ColumnDefinition() { Width = new GridLength(7, GridUnitType.Absolute) }, new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) } };

            var bathsBox = new BoxView();
            Grid.SetColumn(bathsBox, 0);
            ApplyDynamicResource(bathsBox, VisualElement.BackgroundColorProperty, "BathColor");
            bathsGrid.Children.Add(bathsBox);

            var bathsLabel = new Label();
            Grid.SetColumn(bathsLabel, 1);
            bathsLabel.Style = (Xamarin.Forms.Style)GetStaticResource("SubEventMiniStatsBaseLabel");
            var totalBathsSpan = new Span { Style = (Xamarin.Forms.Style)GetStaticResource("SubEventMiniStatsAmount") };
            ApplyDynamicResource(totalBathsSpan, Span.TextColorProperty, "BathColor");
            totalBathsSpan.SetBinding(Span.TextProperty, "TotalNumberOfBaths");
            bathsLabel.FormattedText = new FormattedString
            {
                Spans =
                {
                    new Span { Style = (Xamarin.Forms.Style)GetStaticResource("SubEventMiniStatsTitle"), Text = MobileResources.StatsTotal },
                    new Span { Text = Environment.NewLine },
                    totalBathsSpan,
                    new Span { Text = Environment.NewLine },
                    new Span { Style = (Xamarin.Forms.Style)GetStaticResource("SubEventMiniStatsSubTitle"), Text = MobileResources.Baths }
                }
            };
            bathsGrid.Children.Add(bathsLabel);

            var bathsWidthFiller = new BoxView();
            Grid.SetColumn(bathsWidthFiller, 1);
            bathsWidthFiller.Style = (Xamarin.Forms.Style)GetStaticResource("SubEventMiniStatsWidthFiller");
            bathsGrid.Children.Add(bathsWidthFiller);

            bathsClippingFrame.Content = bathsGrid;
            subeventMiniStatsFrameBath.Content = bathsClippingFrame;
            miniStats.Children.Add(subeventMiniStatsFrameBath);

            var subeventMiniStatsFrameWashes = new Sharpnado.MaterialFrame.MaterialFrame();
            Grid.SetColumn(subeventMiniStatsFrameWashes, 1);
            subeventMiniStatsFrameWashes.Style = (Xamarin.Forms.Style)GetStaticResource("SubEventMiniStatsFrame");
            subeventMiniStatsFrameWashes.HeightRequest = 130;

            var washesClippingFrame = new Frame();
            washesClippingFrame.Style = (Xamarin.Forms.Style)GetStaticResource("ClippingMaterialFrame");

            var washesGrid = new Grid();
            washesGrid.ColumnDefinitions = new ColumnDefinitionCollection { new ColumnDefinition() { Width = new GridLength(7, GridUnitType.Absolute) }, new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) } };

            var washesBox = new BoxView();
            Grid.SetColumn(washesBox, 0);
            ApplyDynamicResource(washesBox, VisualElement.BackgroundColorProperty, "BathColor");
            washesGrid.Children.Add(washesBox);

            var washesLabel = new Label();
            Grid.SetColumn(washesLabel, 1);
            washesLabel.Style = (Xamarin.Forms.Style)GetStaticResource("SubEventMiniStatsBaseLabel");
            var totalHairWashesSpan = new Span { Style = (Xamarin.Forms.Style)GetStaticResource("SubEventMiniStatsAmount") };
            ApplyDynamicResource(totalHairWashesSpan, Span.TextColorProperty, "BathColor");
            totalHairWashesSpan.SetBinding(Span.TextProperty, "TotalNumberOfHairWashes");
            washesLabel.FormattedText = new FormattedString
            {
                Spans =
                {
                    new Span { Style = (Xamarin.Forms.Style)GetStaticResource("SubEventMiniStatsTitle"), Text = MobileResources.StatsTotal },
                    new Span { Text = Environment.NewLine },
                    totalHairWashesSpan,
                    new Span { Text = Environment.NewLine },
                    new Span { Style = (Xamarin.Forms.Style)GetStaticResource("SubEventMiniStatsSubTitle"), Text = MobileResources.HairWashes }
                }
            };
            washesGrid.Children.Add(washesLabel);

            var washesWidthFiller = new BoxView();
            Grid.SetColumn(washesWidthFiller, 1);
            washesWidthFiller.Style = (Xamarin.Forms.Style)GetStaticResource("SubEventMiniStatsWidthFiller");
            washesGrid.Children.Add(washesWidthFiller);

            washesClippingFrame.Content = washesGrid;
            subeventMiniStatsFrameWashes.Content = washesClippingFrame;
            miniStats.Children.Add(subeventMiniStatsFrameWashes);

            mainGrid.Children.Add(miniStats);
            Content = mainGrid;
        }

        private object GetStaticResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            throw new KeyNotFoundException($"StaticResource not found for key {key}");
        }

        private static void ApplyDynamicResource(BindableObject target, BindableProperty property, string key)
        {
            ((Xamarin.Forms.Internals.IDynamicResourceHandler)target).SetDynamicResource(property, key);
        }
    }
}
