/*
 * Holds a child's latest weight, height and head circumference, each with the date it was last
 * measured, all as preformatted strings. Every property defaults to empty, so bindings never read
 * null before values are set.
 */
namespace ProjectHermes.Features.Home.Summary.Models
{
  public class ChildSummary
  {
    public string CurrentWeight { get; set; } = "";

    public string LastWeightMeasurementDate { get; set; } = "";

    public string CurrentHeight { get; set; } = "";

    public string LastHeightMeasurementDate { get; set; } = "";

    public string CurrentHeadCircumference { get; set; } = "";

    public string LastHeadCircumferenceMeasurementDate { get; set; } = "";

    public ChildSummary()
    {

    }

    /// <summary>
    /// Takes the three current measurements first and then the three dates. This differs from the
    /// order the properties are declared in, so callers passing arguments by position must follow
    /// it.
    /// </summary>
    public ChildSummary(string currentWeight, string currentHeight, string currentHeadCircumference,
      string lastWeightMeasurementDate,
      string lastHeightMeasurementDate,
      string lastHeadCircumferenceMeasurementDate )
    {
      CurrentWeight = currentWeight;
      CurrentHeight = currentHeight;
      CurrentHeadCircumference = currentHeadCircumference;

      LastWeightMeasurementDate = lastWeightMeasurementDate;
      LastHeightMeasurementDate = lastHeightMeasurementDate;
      LastHeadCircumferenceMeasurementDate = lastHeadCircumferenceMeasurementDate;
    }
  }
}
