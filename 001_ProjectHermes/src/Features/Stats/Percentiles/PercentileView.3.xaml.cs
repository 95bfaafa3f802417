namespace ProjectHermes.Features.Stats.Percentiles
{
  public partial class PercentileView
  {
  }
}
