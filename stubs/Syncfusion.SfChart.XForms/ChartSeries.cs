// Stand-in for Syncfusion SfChart (Syncfusion.SfChart.XForms): the series kinds the stats pages
// use (columns, bars, lines, doughnuts), each reading its points from ItemsSource through
// XBindingPath and YBindingPath.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using Xamarin.Forms;

namespace Syncfusion.SfChart.XForms
{
    public abstract class ChartSeries : Element
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(object), typeof(ChartSeries));

        public static readonly BindableProperty LabelProperty = BindableProperty.Create(nameof(Label), typeof(string), typeof(ChartSeries));

        public static readonly BindableProperty ColorProperty = BindableProperty.Create(nameof(Color), typeof(Color), typeof(ChartSeries), Color.Default);

        public object ItemsSource
        {
            get => GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public string Label
        {
            get => (string)GetValue(LabelProperty);
            set => SetValue(LabelProperty, value);
        }

        public Color Color
        {
            get => (Color)GetValue(ColorProperty);
            set => SetValue(ColorProperty, value);
        }

        public string XBindingPath { get; set; }

        public string YBindingPath { get; set; }

        public ChartColorModel ColorModel { get; set; }

        public double AnimationDuration { get; set; }

        public bool EnableAnimation { get; set; }

        public bool EnableTooltip { get; set; }

        public DataTemplate TooltipTemplate { get; set; }

        /// <summary>
        /// The points the series draws: one per item of ItemsSource, X and Y read through the
        /// binding paths (dotted paths go through nested properties). A missing Y is NaN.
        /// </summary>
        public IList<ChartDataPoint> GetDataPoints()
        {
            var points = new List<ChartDataPoint>();
            if (ItemsSource is IEnumerable items)
            {
                foreach (var item in items)
                {
                    var y = ReadPath(item, YBindingPath);
                    points.Add(new ChartDataPoint(ReadPath(item, XBindingPath), y == null ? double.NaN : Convert.ToDouble(y, CultureInfo.InvariantCulture)));
                }
            }

            return points;
        }

        private static object ReadPath(object item, string path)
        {
            foreach (var name in (path ?? string.Empty).Split('.', StringSplitOptions.RemoveEmptyEntries))
            {
                item = item?.GetType().GetProperty(name)?.GetValue(item);
            }

            return item;
        }
    }

    public class ChartDataPoint
    {
        public ChartDataPoint(object xValue, double yValue)
        {
            XValue = xValue;
            YValue = yValue;
        }

        public object XValue { get; }

        public double YValue { get; }
    }

    public class LineSeries : ChartSeries
    {
    }

    public class StackingColumnSeries : ChartSeries
    {
    }

    public class BarSeries : ChartSeries
    {
        public Color StrokeColor { get; set; }

        public double Spacing { get; set; }
    }

    /// <summary>
    /// One ring of slices, one per item, each the item's share of the total; the selected slice
    /// is the one the user last tapped (-1 for none).
    /// </summary>
    public class DoughnutSeries : ChartSeries
    {
        public static readonly BindableProperty SelectedDataPointIndexProperty = BindableProperty.Create(nameof(SelectedDataPointIndex), typeof(int), typeof(DoughnutSeries), -1);

        public int SelectedDataPointIndex
        {
            get => (int)GetValue(SelectedDataPointIndexProperty);
            set => SetValue(SelectedDataPointIndexProperty, value);
        }

        public bool EnableDataPointSelection { get; set; }
    }
}
