// Stand-in for Syncfusion SfChart (Syncfusion.SfChart.XForms): titles, label and line styles,
// legend, colour model and behaviours, holding the values the stats pages set.
using System.Collections.Generic;
using Xamarin.Forms;

namespace Syncfusion.SfChart.XForms
{
    public class ChartTitle : Element
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(ChartTitle));

        public static readonly BindableProperty TextColorProperty = BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(ChartTitle), Color.Default);

        public static readonly BindableProperty BackgroundColorProperty = BindableProperty.Create(nameof(BackgroundColor), typeof(Color), typeof(ChartTitle), Color.Default);

        public static readonly BindableProperty BorderColorProperty = BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(ChartTitle), Color.Default);

        public static readonly BindableProperty FontSizeProperty = BindableProperty.Create(nameof(FontSize), typeof(double), typeof(ChartTitle), 14d);

        public static readonly BindableProperty MarginProperty = BindableProperty.Create(nameof(Margin), typeof(Thickness), typeof(ChartTitle), default(Thickness));

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public Color TextColor
        {
            get => (Color)GetValue(TextColorProperty);
            set => SetValue(TextColorProperty, value);
        }

        public Color BackgroundColor
        {
            get => (Color)GetValue(BackgroundColorProperty);
            set => SetValue(BackgroundColorProperty, value);
        }

        public Color BorderColor
        {
            get => (Color)GetValue(BorderColorProperty);
            set => SetValue(BorderColorProperty, value);
        }

        public double FontSize
        {
            get => (double)GetValue(FontSizeProperty);
            set => SetValue(FontSizeProperty, value);
        }

        public Thickness Margin
        {
            get => (Thickness)GetValue(MarginProperty);
            set => SetValue(MarginProperty, value);
        }

        public FontAttributes FontAttributes { get; set; }
    }

    public class ChartAxisTitle : ChartTitle
    {
    }

    public class ChartFontSizeConverter : FontSizeConverter
    {
    }

    public class ChartLabelStyle : Element
    {
        public static readonly BindableProperty TextColorProperty = BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(ChartLabelStyle), Color.Default);

        public Color TextColor
        {
            get => (Color)GetValue(TextColorProperty);
            set => SetValue(TextColorProperty, value);
        }
    }

    public class ChartAxisLabelStyle : ChartLabelStyle
    {
        public double MaxWidth { get; set; }

        public ChartAxisLabelAlignment WrappedLabelAlignment { get; set; }
    }

    public class ChartLegendLabelStyle : ChartLabelStyle
    {
    }

    public class ChartLineStyle : BindableObject
    {
        public Color StrokeColor { get; set; }
    }

    public class ChartAxisTickStyle : ChartLineStyle
    {
    }

    public class ChartLegend : Element
    {
        private ChartLegendLabelStyle _labelStyle;

        public ChartLegendLabelStyle LabelStyle
        {
            get => _labelStyle;
            set => _labelStyle = this.Own(value);
        }

        public LegendPlacement DockPosition { get; set; }

        public ChartLegendOverflowMode OverflowMode { get; set; }

        public double MaxWidth { get; set; }

        public double OffsetX { get; set; }

        public double OffsetY { get; set; }
    }

    public class ChartColorModel
    {
        public ChartColorPalette Palette { get; set; }

        public IList<Color> CustomBrushes { get; set; }
    }

    public class ChartColorCollection : List<Color>
    {
    }

    public abstract class ChartBehavior
    {
    }

    /// <summary>
    /// Only holds the two flags: this stub adds no double-tap zoom or panning, unlike Syncfusion's
    /// behaviour, which adds those gestures to the chart.
    /// </summary>
    public class ChartZoomPanBehavior : ChartBehavior
    {
        public bool EnableDoubleTap { get; set; }

        public bool EnablePanning { get; set; }
    }

    /// <summary>
    /// Duration is only stored and no tooltip is ever shown, whereas in Syncfusion it sets how long
    /// a tooltip stays on screen.
    /// </summary>
    public class ChartTooltipBehavior : ChartBehavior
    {
        public int Duration { get; set; }
    }

    public abstract class ChartAnnotation : Element
    {
        public static readonly BindableProperty Y1Property = BindableProperty.Create(nameof(Y1), typeof(double), typeof(ChartAnnotation), 0d);

        public double Y1
        {
            get => (double)GetValue(Y1Property);
            set => SetValue(Y1Property, value);
        }
    }

    public abstract class ShapeAnnotation : ChartAnnotation
    {
        public static readonly BindableProperty StrokeColorProperty = BindableProperty.Create(nameof(StrokeColor), typeof(Color), typeof(ShapeAnnotation), Color.Default);

        public Color StrokeColor
        {
            get => (Color)GetValue(StrokeColorProperty);
            set => SetValue(StrokeColorProperty, value);
        }
    }

    public class HorizontalLineAnnotation : ShapeAnnotation
    {
        public bool ShowAxisLabel { get; set; }
    }

    /// <summary>
    /// Only Metro and Custom exist here; Syncfusion's palette enum also offers further built-in
    /// palettes.
    /// </summary>
    public enum ChartColorPalette
    {
        Metro,
        Custom
    }

    public enum LegendPlacement
    {
        Bottom,
        Floating
    }

    /// <summary>
    /// Only Scroll exists here; Syncfusion's enum also has Wrap.
    /// </summary>
    public enum ChartLegendOverflowMode
    {
        Scroll
    }

    /// <summary>
    /// Only End exists here; Syncfusion's enum also has Start and Center.
    /// </summary>
    public enum ChartAxisLabelAlignment
    {
        End
    }
}
