// Stand-in for Syncfusion SfChart (Syncfusion.SfChart.XForms): the axes the stats pages set, each
// making its labels through the LabelCreated event as the real axes do.
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Syncfusion.SfChart.XForms
{
    public abstract class ChartAxis : Element
    {
        private ChartAxisLabelStyle _labelStyle;
        private ChartAxisTitle _title;

        public event EventHandler<ChartAxisLabelEventArgs> LabelCreated;

        public ChartAxisLabelStyle LabelStyle
        {
            get => _labelStyle;
            set => _labelStyle = this.Own(value);
        }

        public ChartAxisTitle Title
        {
            get => _title;
            set => _title = this.Own(value);
        }

        public ChartAxisTickStyle MajorTickStyle { get; set; }

        public ChartLineStyle AxisLineStyle { get; set; }

        public bool ShowMajorGridLines { get; set; } = true;

        public double PlotOffset { get; set; }

        /// <summary>
        /// The label the axis shows at a value: the axis's own text for it, as the LabelCreated
        /// handlers leave it.
        /// </summary>
        public string GetLabel(object value)
        {
            var args = new ChartAxisLabelEventArgs { LabelContent = FormatLabel(value) };
            LabelCreated?.Invoke(this, args);
            return args.LabelContent;
        }

        internal virtual string FormatLabel(object value) => Convert.ToString(value, CultureInfo.CurrentCulture);
    }

    public class NumericalAxis : ChartAxis
    {
        internal override string FormatLabel(object value) => value is IConvertible ? Convert.ToDouble(value, CultureInfo.InvariantCulture).ToString("0.##", CultureInfo.CurrentCulture) : base.FormatLabel(value);
    }

    public class CategoryAxis : ChartAxis
    {
    }

    public class DateTimeCategoryAxis : ChartAxis
    {
        internal override string FormatLabel(object value) => value is DateTime date ? date.ToString("d", CultureInfo.CurrentCulture) : base.FormatLabel(value);
    }

    public class ChartAxisLabelEventArgs : EventArgs
    {
        public string LabelContent { get; set; }
    }
}
