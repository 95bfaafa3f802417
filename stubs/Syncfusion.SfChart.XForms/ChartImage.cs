// Stand-in for Syncfusion SfChart (Syncfusion.SfChart.XForms): SaveAsImage's drawing, done with
// SkiaSharp: title, axes with their labels, every series' points, annotation lines and legend;
// a doughnut series as its slices.
using System;
using System.IO;
using System.Linq;
using SkiaSharp;
using Xamarin.Forms;

namespace Syncfusion.SfChart.XForms
{
    internal static class ChartImage
    {
        /// <summary>
        /// Every image is 800 by 600 with fixed margins here, whatever the chart's size on screen,
        /// where Syncfusion's SaveAsImage captures the chart as it is drawn.
        /// </summary>
        private const int Width = 800;
        private const int Height = 600;
        private const float Left = 70;
        private const float Top = 50;
        private const float Right = Width - 20;
        private const float Bottom = Height - 80;

        private static readonly SKColor[] MetroColors =
        {
            new SKColor(0x1B, 0xA1, 0xE2), new SKColor(0xA0, 0x50, 0x00), new SKColor(0x33, 0x99, 0x33), new SKColor(0xA2, 0xC1, 0x39),
            new SKColor(0xD8, 0x00, 0x73), new SKColor(0xF0, 0x96, 0x09), new SKColor(0xE6, 0x71, 0xB8), new SKColor(0xA2, 0x00, 0xFF)
        };

        /// <summary>
        /// X values are categories in the order the series first give them; stacking columns add
        /// up per category, bars of several series sit side by side.
        /// </summary>
        internal static void Save(SfChart chart, string path)
        {
            if (chart.Series.OfType<DoughnutSeries>().FirstOrDefault() is DoughnutSeries doughnut)
            {
                SaveDoughnut(chart, doughnut, path);
                return;
            }

            var series = chart.Series.Select(x => (Series: x, Points: x.GetDataPoints().Where(p => !double.IsNaN(p.YValue)).ToList())).ToList();
            var categories = series.SelectMany(x => x.Points.Select(p => p.XValue)).Distinct().ToList();
            var stacks = categories.Select(c => series.Where(x => x.Series is StackingColumnSeries).Sum(x => x.Points.Where(p => Equals(p.XValue, c)).Sum(p => p.YValue))).ToList();
            var values = series.SelectMany(x => x.Points.Select(p => p.YValue)).Concat(stacks).Concat(chart.ChartAnnotations.Select(x => x.Y1)).DefaultIfEmpty(0).ToList();
            var minimum = Math.Min(0, values.Min());
            var maximum = Math.Max(minimum + 1, values.Max());
            var slot = (Right - Left) / Math.Max(1, categories.Count);

            float X(object category) => Left + slot * (categories.IndexOf(category) + 0.5f);
            float Y(double value) => (float)(Bottom - (value - minimum) / (maximum - minimum) * (Bottom - Top));

            using var bitmap = new SKBitmap(Width, Height);
            using var canvas = new SKCanvas(bitmap);
            using var font = new SKFont(SKTypeface.Default, 14);
            using var paint = new SKPaint { IsAntialias = true, StrokeWidth = 2, Color = SKColors.Black };
            canvas.Clear(ToSkia(chart.BackgroundColor, SKColors.White));

            canvas.DrawText(chart.Title?.Text ?? string.Empty, Width / 2f, 30, SKTextAlign.Center, font, paint);
            canvas.DrawLine(Left, Top, Left, Bottom, paint);
            canvas.DrawLine(Left, Bottom, Right, Bottom, paint);
            // Only three value labels, at bottom, middle and top, and no grid lines whatever
            // ShowMajorGridLines says; Syncfusion's axis picks its own interval and draws the
            // grid.
            foreach (var value in new[] { minimum, (minimum + maximum) / 2, maximum })
            {
                canvas.DrawText(chart.SecondaryAxis?.GetLabel(value) ?? value.ToString("0.##"), Left - 5, Y(value) + 5, SKTextAlign.Right, font, paint);
            }

            var step = Math.Max(1, categories.Count / 8);
            for (var i = 0; i < categories.Count; i += step)
            {
                canvas.DrawText(chart.PrimaryAxis?.GetLabel(categories[i]) ?? Convert.ToString(categories[i]), X(categories[i]), Bottom + 20, SKTextAlign.Center, font, paint);
            }

            var bars = series.Where(x => x.Series is BarSeries).ToList();
            var stackBase = new double[categories.Count];
            for (var i = 0; i < series.Count; i++)
            {
                var (current, points) = series[i];
                paint.Color = SeriesColor(chart, current, i);
                paint.Style = SKPaintStyle.Fill;
                foreach (var point in points)
                {
                    var index = categories.IndexOf(point.XValue);
                    if (current is StackingColumnSeries)
                    {
                        canvas.DrawRect(SKRect.Create(X(point.XValue) - slot * 0.35f, Y(stackBase[index] + point.YValue), slot * 0.7f, Y(stackBase[index]) - Y(stackBase[index] + point.YValue)), paint);
                        stackBase[index] += point.YValue;
                    }
                    else if (current is BarSeries)
                    {
                        var width = slot * 0.7f / bars.Count;
                        var x = X(point.XValue) - slot * 0.35f + width * bars.FindIndex(b => b.Series == current);
                        canvas.DrawRect(SKRect.Create(x, Y(Math.Max(0, point.YValue)), width, Math.Abs(Y(0) - Y(point.YValue))), paint);
                    }
                }

                // Series of any other type get only a legend entry here, where Syncfusion's chart
                // draws each of them.
                if (current is LineSeries)
                {
                    paint.Style = SKPaintStyle.Stroke;
                    canvas.DrawPoints(SKPointMode.Polygon, points.Select(p => new SKPoint(X(p.XValue), Y(p.YValue))).ToArray(), paint);
                }

                paint.Style = SKPaintStyle.Fill;
                // A legend entry is drawn for each series here whether or not the chart has a
                // Legend set, where Syncfusion's chart shows one only when it does.
                var legendX = Left + i % 5 * 140;
                var legendY = Height - 45 + i / 5 * 20;
                canvas.DrawRect(SKRect.Create(legendX, legendY, 12, 12), paint);
                paint.Color = SKColors.Black;
                canvas.DrawText(current.Label ?? string.Empty, legendX + 16, legendY + 11, SKTextAlign.Left, font, paint);
            }

            // Only horizontal line annotations are drawn; other kinds are skipped here, where
            // Syncfusion's chart draws them too.
            foreach (var line in chart.ChartAnnotations.OfType<HorizontalLineAnnotation>())
            {
                paint.Color = ToSkia(line.StrokeColor, SKColors.Red);
                canvas.DrawLine(Left, Y(line.Y1), Right, Y(line.Y1), paint);
            }

            Encode(bitmap, path);
        }

        /// <summary>
        /// A doughnut chart: one slice per point, sized by its share of the total, clockwise from
        /// the top, with the selected slice pulled out and a legend of the slices' names.
        /// </summary>
        private static void SaveDoughnut(SfChart chart, DoughnutSeries series, string path)
        {
            var points = series.GetDataPoints().Where(p => !double.IsNaN(p.YValue) && p.YValue > 0).ToList();
            var total = points.Sum(p => p.YValue);

            using var bitmap = new SKBitmap(Width, Height);
            using var canvas = new SKCanvas(bitmap);
            using var font = new SKFont(SKTypeface.Default, 14);
            using var paint = new SKPaint { IsAntialias = true, Color = SKColors.Black };
            var background = ToSkia(chart.BackgroundColor, SKColors.White);
            canvas.Clear(background);
            canvas.DrawText(chart.Title?.Text ?? string.Empty, Width / 2f, 30, SKTextAlign.Center, font, paint);

            var start = -90f;
            for (var i = 0; i < points.Count; i++)
            {
                var sweep = (float)(points[i].YValue / total * 360);
                var middle = (start + sweep / 2) * Math.PI / 180;
                var offset = i == series.SelectedDataPointIndex ? 15 : 0;
                var centre = new SKPoint(Width / 2f + (float)Math.Cos(middle) * offset, 280 + (float)Math.Sin(middle) * offset);
                paint.Color = SeriesColor(chart, series, i);
                canvas.DrawArc(new SKRect(centre.X - 200, centre.Y - 200, centre.X + 200, centre.Y + 200), start, sweep, true, paint);

                var legendX = Left + i % 5 * 140;
                var legendY = Height - 45 + i / 5 * 20;
                canvas.DrawRect(SKRect.Create(legendX, legendY, 12, 12), paint);
                paint.Color = SKColors.Black;
                canvas.DrawText(Convert.ToString(points[i].XValue), legendX + 16, legendY + 11, SKTextAlign.Left, font, paint);
                start += sweep;
            }

            paint.Color = background;
            canvas.DrawCircle(Width / 2f, 280, 100, paint);
            Encode(bitmap, path);
        }

        private static void Encode(SKBitmap bitmap, string path)
        {
            var png = string.Equals(Path.GetExtension(path), ".png", StringComparison.OrdinalIgnoreCase);
            using var file = File.Create(path);
            bitmap.Encode(file, png ? SKEncodedImageFormat.Png : SKEncodedImageFormat.Jpeg, 90);
        }

        /// <summary>
        /// A series' own colour wins; otherwise the colour model's custom brushes (series first,
        /// then chart) or the default palette, by the series' place.
        /// </summary>
        private static SKColor SeriesColor(SfChart chart, ChartSeries series, int index)
        {
            var model = series.ColorModel ?? chart.ColorModel;
            var custom = model?.Palette == ChartColorPalette.Custom && model.CustomBrushes?.Count > 0 ? model.CustomBrushes[index % model.CustomBrushes.Count] : Color.Default;
            return ToSkia(series.Color != Color.Default ? series.Color : custom, MetroColors[index % MetroColors.Length]);
        }

        private static SKColor ToSkia(Color color, SKColor fallback) => color == Color.Default ? fallback : new SKColor((byte)(color.R * 255), (byte)(color.G * 255), (byte)(color.B * 255), (byte)(color.A * 255));
    }
}
