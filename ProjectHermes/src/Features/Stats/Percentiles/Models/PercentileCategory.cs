/*
 * Names the growth measurement that a percentile refers to; Unknown is first, so it is the default
 * value 0.
 */
namespace ProjectHermes.Features.Stats.Percentiles.Models
{
    public enum PercentileCategory
    {
        Unknown,
        Weight,
        Height,
        HeadCircumference
    }
}
