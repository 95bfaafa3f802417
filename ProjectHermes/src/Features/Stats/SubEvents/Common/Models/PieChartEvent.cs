/*
 * Pie chart slice with a fixed label, a settable count, and a settable percentage left for callers
 * to fill.
 */
namespace ProjectHermes.Features.Stats.SubEvents.Common.Models
{
    public class PieChartEvent
    {
        public PieChartEvent(string xData, int yData)
        {
            XData = xData;
            YData = yData;
        }

        public string XData { get; }
        public int YData { get; set; }
        public decimal Percent { get; set; }
    }
}
