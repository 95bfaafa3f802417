/*
 * One point on a growth curve: age in days, a month index, and the value shown rounded to two
 * decimals with its unit.
 */
namespace ProjectHermes.Features.Stats.Percentiles.Models
{
    public class PercentileModel
    {
        private readonly string _unitOfMeasure;

        public int Days { get; }
        public int Month { get; }
        public double Value { get; }

        public string FormattedValue => $"{System.Math.Round(Value, 2)} {_unitOfMeasure}";

        public PercentileModel(double days, double value, string unitOfMeasure)
        {
            _unitOfMeasure = unitOfMeasure;
            Days = (int)System.Math.Round(days);
            // Month truncates the unrounded days, while Days rounds them.
            Month = (int) (days / Constants.General.AvgNumberOfDaysInMonth);
            Value = value;
        }
    }
}
