/*
 * Builds the temperature statistics page in code: a profile toolbar as the navigation title, a
 * date selector, a zoomable line chart of temperature readings with a tap-to-save label, and two
 * tiles for total measurements and maximum temperature. Every value binds by property name to the
 * page's binding context. Style lookups check the page's resources, merged with StatsStyles,
 * before the application's, so Resources must be set before any lookup.
 */
using ProjectHermes.Features.Common.Profile;
using ProjectHermes.Features.Stats.SubEvents.Common;
using ProjectHermes.Features.Stats.SubEvents.Common.Models;
using ProjectHermes.Resources;
using Serilog;
using VelriVik.Mobile.Common.Shared.Infrastructure.MVVM;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using Syncfusion.SfChart.XForms;
using Sharpnado.MaterialFrame;
using System.Collections.Generic;

namespace ProjectHermes.Features.Stats.SubEvents.Temperature
{
	public partial class TemperatureStatsView : BasePageView
	{
		/// <summary>
		/// These fields are set only at the end of InitializeComponent and stay null until then.
		/// </summary>
		private TemperatureStatsView Page;
		private MaterialFrame GraphFrame;
		private SfChart TotalEventBarChart;
		private Grid TotalMiniStatsGrid;

		private void InitializeComponent()
		{
			var resources = new ResourceDictionary();
			Resources = resources;
			resources.MergedDictionaries.Add(new StatsStyles());
			ControlTemplate = GetStaticResource<ControlTemplate>("FullGradientPage");

			var profileToolbar = new ProfileToolbar();
			profileToolbar.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsBusy", converter: GetStaticResource<IValueConverter>("InvertedBoolConverter")));
			profileToolbar.HorizontalOptions = LayoutOptions.FillAndExpand;
			profileToolbar.SetBinding(ProfileToolbar.ChildrenCollectionProperty, new Binding("Children"));
			profileToolbar.SetBinding(ProfileToolbar.CurrentChildProperty, new Binding("SelectedChild", BindingMode.TwoWay));
			profileToolbar.SetBinding(ProfileToolbar.SASTokenProperty, new Binding("SASToken"));
			profileToolbar.SetDynamicResource(ProfileToolbar.TextColorProperty, "TextColor");
			NavigationPage.SetTitleView(this, profileToolbar);

			var mainGrid = new Grid
			{
				RowDefinitions =
				{
					new RowDefinition { Height = GridLength.Auto },
					new RowDefinition { Height = GridLength.Star },
					new RowDefinition { Height = GridLength.Auto }
				}
			};

			var dateSelector = new DateSelector
			{
				Margin = new Thickness(15, 60, 10, 5),
				HorizontalOptions = LayoutOptions.Start
			};
			dateSelector.SetBinding(DateSelector.EndDateProperty, new Binding("EndDate"));
			dateSelector.SetBinding(DateSelector.StartDateProperty, new Binding("StartDate"));
			dateSelector.SetBinding(DateSelector.ShowDateSelectionPopupCommandProperty, new Binding("ShowDateSelectionPopupCommand", BindingMode.OneTime));
			mainGrid.Children.Add(dateSelector);

			var graphFrame = new MaterialFrame();
			Grid.SetRow(graphFrame, 1);
			graphFrame.Style = GetStaticResource<Style>("AcrylicMaterialFrame");
			graphFrame.Margin = new Thickness(10);
			graphFrame.Padding = new Thickness(5, 0, 5, 5);

			var graphGrid = new Grid
			{
				ColumnDefinitions =
				{
					new ColumnDefinition { Width = GridLength.Auto },
					new ColumnDefinition { Width = GridLength.Star },
					new ColumnDefinition { Width = GridLength.Auto }
				},
				RowDefinitions =
				{
					new RowDefinition { Height = GridLength.Auto },
					new RowDefinition { Height = GridLength.Star }
				}
			};

			var chart = new SfChart();
			Grid.SetRow(chart, 0);
			Grid.SetRowSpan(chart, 2);
			Grid.SetColumn(chart, 0);
			Grid.SetColumnSpan(chart, 3);
			chart.IsVisible = true;
			chart.SetDynamicResource(VisualElement.BackgroundColorProperty, "BackgroundColor");

			var chartTitle = new ChartTitle { Margin = new Thickness(35, 5, 35, 15) };
			ApplyDynamicResource(chartTitle, ChartTitle.BackgroundColorProperty, "BackgroundColor");
			ApplyDynamicResource(chartTitle, ChartTitle.BorderColorProperty, "BackgroundColor");
			chartTitle.FontSize = 20;
			ApplyDynamicResource(chartTitle, ChartTitle.TextColorProperty, "TextColor");
			chartTitle.SetBinding(ChartTitle.TextProperty, new Binding("TemperatureChartHeader", BindingMode.OneTime));
			chart.Title = chartTitle;

			var temperatureLine = new HorizontalLineAnnotation { ShowAxisLabel = true };
			ApplyDynamicResource(temperatureLine, ShapeAnnotation.StrokeColorProperty, "TemperatureColor");
			temperatureLine.SetBinding(ChartAnnotation.Y1Property, new Binding("TemperatureLineYValue", BindingMode.OneTime));
			chart.ChartAnnotations.Add(temperatureLine);

			var lineSeries = new LineSeries
			{
				AnimationDuration = GetStaticResource<double>("ChartSeriesAnimationDuration"),
				EnableAnimation = true,
				EnableTooltip = true,
				XBindingPath = "Date",
				YBindingPath = "Amount"
			};
			ApplyDynamicResource(lineSeries, ChartSeries.ColorProperty, "TemperatureColor");
			lineSeries.SetBinding(ChartSeries.ItemsSourceProperty, new Binding("TotalTemperatureEvents"));
			lineSeries.TooltipTemplate = CreateToolTipTemplate();
			chart.Series.Add(lineSeries);

			chart.ChartBehaviors.Add(new ChartZoomPanBehavior { EnableDoubleTap = true, EnablePanning = true });
			chart.ChartBehaviors.Add(new ChartTooltipBehavior { Duration = 5 });

			var primaryLabelStyle = new ChartAxisLabelStyle { MaxWidth = 35 };
			ApplyDynamicResource(primaryLabelStyle, ChartLabelStyle.TextColorProperty, "TextColor");
			primaryLabelStyle.WrappedLabelAlignment = ChartAxisLabelAlignment.End;
			chart.PrimaryAxis = new DateTimeCategoryAxis { LabelStyle = primaryLabelStyle };

			var secondaryLabelStyle = new ChartAxisLabelStyle { MaxWidth = 35 };
			ApplyDynamicResource(secondaryLabelStyle, ChartLabelStyle.TextColorProperty, "TextColor");
			secondaryLabelStyle.WrappedLabelAlignment = ChartAxisLabelAlignment.End;
			chart.SecondaryAxis = new NumericalAxis { LabelStyle = secondaryLabelStyle };

			graphGrid.Children.Add(chart);

			var saveGraphLabel = new Label();
			Grid.SetRow(saveGraphLabel, 0);
			Grid.SetColumn(saveGraphLabel, 2);
			saveGraphLabel.Style = GetStaticResource<Style>("SaveGraphLabel");
			var saveGraphTap = new TapGestureRecognizer();
			saveGraphTap.Tapped += SaveGraph;
			saveGraphLabel.GestureRecognizers.Add(saveGraphTap);
			graphGrid.Children.Add(saveGraphLabel);

			graphFrame.Content = graphGrid;
			mainGrid.Children.Add(graphFrame);

			var miniStatsGrid = new Grid();
			Grid.SetRow(miniStatsGrid, 2);
			miniStatsGrid.IsVisible = true;
			miniStatsGrid.HeightRequest = 130;
			miniStatsGrid.HorizontalOptions = LayoutOptions.Center;
			miniStatsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
			miniStatsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

			var totalLabel = new Label();
			Grid.SetColumn(totalLabel, 1);
			totalLabel.Style = GetStaticResource<Style>("SubEventMiniStatsBaseLabel");
			var totalAmountSpan = new Span { Style = GetStaticResource<Style>("SubEventMiniStatsAmount") };
			totalAmountSpan.SetDynamicResource(Span.TextColorProperty, "TemperatureColor");
			totalAmountSpan.SetBinding(Span.TextProperty, new Binding("TotalNumberOfMeasurements"));
			totalLabel.FormattedText = new FormattedString
			{
				Spans =
				{
					new Span { Style = GetStaticResource<Style>("SubEventMiniStatsTitle"), Text = MobileResources.StatsTotal },
					new Span { Text = Environment.NewLine },
					totalAmountSpan,
					new Span { Text = Environment.NewLine },
					new Span { Style = GetStaticResource<Style>("SubEventMiniStatsSubTitle"), Text = MobileResources.StatsMiniStatsTemperatureMeasurements }
				}
			};

			var totalFrame = CreateMiniStatsFrame(totalLabel);
			Grid.SetColumn(totalFrame, 0);
			totalFrame.HeightRequest = 130;
			miniStatsGrid.Children.Add(totalFrame);

			var maximumLabel = new Label();
			Grid.SetColumn(maximumLabel, 1);
			maximumLabel.Margin = new Thickness(10);
			maximumLabel.HorizontalTextAlignment = TextAlignment.Center;
			maximumLabel.VerticalTextAlignment = TextAlignment.Center;
			var maximumAmountSpan = new Span { Style = GetStaticResource<Style>("SubEventMiniStatsAmount") };
			maximumAmountSpan.SetDynamicResource(Span.TextColorProperty, "TemperatureColor");
			maximumAmountSpan.SetBinding(Span.TextProperty, new Binding("MaximumTemperature"));
			var maximumFormatSpan = new Span { Style = GetStaticResource<Style>("SubEventMiniStatsSubTitle") };
			maximumFormatSpan.SetBinding(Span.TextProperty, new Binding("TemperaturePreferredFormat", BindingMode.OneTime));
			maximumLabel.FormattedText = new FormattedString
			{
				Spans =
				{
					new Span { Style = GetStaticResource<Style>("SubEventMiniStatsTitle"), Text = MobileResources.StatsMax },
					new Span { Text = Environment.NewLine },
					maximumAmountSpan,
					new Span { Text = Environment.NewLine },
					maximumFormatSpan
				}
			};

			var maximumFrame = CreateMiniStatsFrame(maximumLabel);
			Grid.SetColumn(maximumFrame, 1);
			miniStatsGrid.Children.Add(maximumFrame);

			mainGrid.Children.Add(miniStatsGrid);

			Page = this;
			GraphFrame = graphFrame;
			TotalEventBarChart = chart;
			TotalMiniStatsGrid = miniStatsGrid;

			Content = mainGrid;
		}

		private MaterialFrame CreateMiniStatsFrame(Label statsLabel)
		{
			var outerFrame = new MaterialFrame { Style = GetStaticResource<Style>("SubEventMiniStatsFrame") };
			var clippingFrame = new Frame { Style = GetStaticResource<Style>("ClippingMaterialFrame") };

			var contentGrid = new Grid
			{
				ColumnDefinitions =
				{
					new ColumnDefinition { Width = new GridLength(7) },
					new ColumnDefinition { Width = GridLength.Star }
				}
			};

			var colorBar = new BoxView();
			Grid.SetColumn(colorBar, 0);
			colorBar.SetDynamicResource(VisualElement.BackgroundColorProperty, "TemperatureColor");
			contentGrid.Children.Add(colorBar);

			// The label keeps the column its caller set. Both callers use column 1, so the label
			// shares that column with the width filler.
			contentGrid.Children.Add(statsLabel);

			var widthFiller = new BoxView();
			Grid.SetColumn(widthFiller, 1);
			widthFiller.Style = GetStaticResource<Style>("SubEventMiniStatsWidthFiller");
			contentGrid.Children.Add(widthFiller);

			clippingFrame.Content = contentGrid;
			outerFrame.Content = clippingFrame;
			return outerFrame;
		}

		private T GetStaticResource<T>(string key)
		{
			// An unknown key throws KeyNotFoundException, and a value of the wrong type fails at
			// the cast.
			if (Resources.TryGetValue(key, out var value)
				|| (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value)))
			{
				return (T)value;
			}

			throw new KeyNotFoundException($"StaticResource not found for key {key}");
		}

		private static void ApplyDynamicResource(BindableObject target, BindableProperty property, string key)
		{
			((IDynamicResourceHandler)target).SetDynamicResource(property, key);
		}
	}
}
