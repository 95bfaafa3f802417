/*
 * Carries one day's totals for each kind of event, with counts as integers and amounts, durations
 * and the average temperature as preformatted strings. Every value is get-only and is set once, by
 * the full constructor. The parameterless constructor leaves every count at zero and every string
 * empty, which makes HasEvents false.
 */
namespace ProjectHermes.Features.Home.Summary.Models
{
  public class DailySummary
  {
    public int TotalDiaperEvents { get; }
    public int TotalWetDiapers { get; }
    public int TotalDirtyDiapers { get; }

    public int TotalBottleEvents { get; }
    public string TotalBottleDrunk { get; } = "";

    public int TotalFeedingEvents { get; }
    public int TotalMedicineEvents { get; }
    public int TotalTemperatureEvents { get; }
    public string AverageTemperature { get; } = "";

    public int TotalPumpEvents { get; }
    public string TotalAmountPumped { get; } = "";
    public int TotalBreastFeedEvents { get; }

    public string TotalBreastFedDuration { get; } = "";

    public int TotalSleepEvents { get; }
    public string TotalSleepDuration { get; } = "";

    public int TotalBathEvents { get; }

    public DailySummary()
    {
    }

    /// <summary>
    /// Copies each argument to its property unchanged; nothing is validated or recomputed, and the
    /// strings are stored exactly as given.
    /// </summary>
    public DailySummary( int totalDiaperEvents,
                    int totalWetDiapers,
                    int totalDirtyDiapers,
                    int totalBottleEvents,
                    string totalBottleDrunk,
                    int totalFeedingEvents,
                    int totalMedicineEvents,
                    int totalTemperatureEvents,
                    string averageTemperature,
                    int totalPumpEvents,
                    string totalAmountPumped,
                    int totalBreastFeedEvents,
                    string totalBreastFedDuration,
                    int totalSleepEvents,
                    string totalSleepDuration,
                    int totalBathEvents )
    {
      TotalDiaperEvents = totalDiaperEvents;
      TotalWetDiapers = totalWetDiapers;
      TotalDirtyDiapers = totalDirtyDiapers;
      TotalBottleEvents = totalBottleEvents;
      TotalBottleDrunk = totalBottleDrunk;
      TotalFeedingEvents = totalFeedingEvents;
      TotalMedicineEvents = totalMedicineEvents;
      TotalTemperatureEvents = totalTemperatureEvents;
      AverageTemperature = averageTemperature;
      TotalPumpEvents = totalPumpEvents;
      TotalAmountPumped = totalAmountPumped;
      TotalBreastFeedEvents = totalBreastFeedEvents;
      TotalBreastFedDuration = totalBreastFedDuration;
      TotalSleepEvents = totalSleepEvents;
      TotalSleepDuration = totalSleepDuration;
      TotalBathEvents = totalBathEvents;
    }
    /// <summary>
    /// True when any of the nine event-count totals is above zero. The wet and dirty diaper counts
    /// and the string totals are not checked. For example, TotalWetDiapers = 2 with
    /// TotalDiaperEvents = 0 and every other count zero gives false, while TotalBathEvents = 1
    /// alone gives true.
    /// </summary>
    public bool HasEvents =>
      TotalDiaperEvents > 0 ||
      TotalBottleEvents > 0 ||
      TotalFeedingEvents > 0 ||
      TotalMedicineEvents > 0 ||
      TotalTemperatureEvents > 0 ||
      TotalPumpEvents > 0 ||
      TotalBreastFeedEvents > 0 ||
      TotalSleepEvents > 0 ||
      TotalBathEvents > 0;
  }
}
