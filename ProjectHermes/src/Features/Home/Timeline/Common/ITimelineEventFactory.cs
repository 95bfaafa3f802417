/*
 * Builds a TimelineEvent for each kind of child or general sub-event, with one Create overload per
 * sub-event type.
 */
using ProjectHermes.Common.Representations.DailyChildEvent.SubEvents;
using ProjectHermes.Common.Representations.DailyGeneralEvent.SubEvents;
using ProjectHermes.Features.Home.Timeline.Models;

namespace ProjectHermes.Features.Home.Timeline.Common
{
    /// <summary>
    /// The overload is chosen from the argument's static type at compile time, so each caller must
    /// hold a reference of the concrete sub-event type.
    /// </summary>
    public interface ITimelineEventFactory
    {
        TimelineEvent Create(DiaperEvent diaperEvent);
        TimelineEvent Create(BottleEvent bottleEvent);
        TimelineEvent Create(FeedingEvent feedingEvent);
        TimelineEvent Create(HeightEvent heightEvent);
        TimelineEvent Create(MedicineEvent medicineEvent);
        TimelineEvent Create(TemperatureEvent temperatureEvent);
        TimelineEvent Create(WeightEvent weightEvent);
        TimelineEvent Create(PumpEvent pumpEvent);
        TimelineEvent Create(BreastFeedEvent breastFeedEvent);
        TimelineEvent Create(SleepEvent sleepEvent);
        TimelineEvent Create(HeadCircumferenceEvent headCircumferenceEvent);
        TimelineEvent Create(BathEvent bathEvent);
    }
}
