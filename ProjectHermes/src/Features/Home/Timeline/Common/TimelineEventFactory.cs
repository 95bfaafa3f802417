/*
 * Turns logged child events into home timeline entries. Each Create overload maps one event type
 * to a TimelineEvent with a localized title, the event's logged date, a details sentence, its
 * notes, a has-images flag and the source event attached as data. Volume, length, temperature and
 * weight values are formatted in the unit read from the preferences service on each call, so a
 * changed preference affects entries created afterwards. Breastfeeding and sleep entries also
 * carry an in-progress flag, and while in progress their duration text is replaced. The overloads
 * share no mutable state beyond the injected preferences service.
 */
using System;
using ProjectHermes.Common.Representations.DailyChildEvent;
using ProjectHermes.Common.Representations.DailyChildEvent.SubEvents;
using ProjectHermes.Features.Home.Timeline.Models;
using ProjectHermes.Infrastructure.ExtensionMethods;
using ProjectHermes.Resources;
using ProjectHermes.Services.Platform;
using Humanizer;
using ProjectHermes.Common.Representations.DailyGeneralEvent.SubEvents;
using ProjectHermes.Common.Representations.Enums;

namespace ProjectHermes.Features.Home.Timeline.Common
{
    public class TimelineEventFactory : ITimelineEventFactory
    {
        #region Constants

        /// <summary>
        /// Passed unchanged as the third constructor argument of every TimelineEvent built here, so
        /// all event types get the same value.
        /// </summary>
        private const int DefaultImageSize = 30;

        #endregion

        /// <summary>
        /// Source of the user's preferred units; queried each time a measurement is formatted
        /// rather than cached, so entries always reflect the current setting.
        /// </summary>
        private readonly IPreferencesService _preferencesService;

        public TimelineEventFactory(IPreferencesService preferencesService)
        {
            _preferencesService = preferencesService;
        }
        
        #region ITimelineEventFactory Implementation

        public TimelineEvent Create(DiaperEvent diaperEvent)
        {
            // The switch compares exact values, so Wet | Dirty must be its own arm to get the
            // combined text; any value other than these three, including none, falls to the dry
            // text.
            var diaperState = diaperEvent.DiaperState switch
            {
                DiaperState.Wet | DiaperState.Dirty => MobileResources.DiaperWetAndDirty,
                DiaperState.Dirty => MobileResources.DiaperDirty,
                DiaperState.Wet => MobileResources.DiaperWet,
                _ => MobileResources.DiaperDry
            };
            
            // Images?.Count gives null when the list is null, and null > 0 is false, so an event
            // without an image list is reported as having no images. The state text is lowercased
            // with the current culture so it reads naturally inside the details sentence.
            return new TimelineEvent(
                MobileResources.TimelineDiaperEvent,
                diaperEvent.LoggedDate,
                DefaultImageSize,
                string.Format(MobileResources.DiaperTimelineEventDetails, diaperState.ToLower(System.Globalization.CultureInfo.CurrentCulture)),
                diaperEvent.Notes,
                diaperEvent.Images?.Count > 0,
                data: diaperEvent);
        }

        public TimelineEvent Create(BottleEvent bottleEvent)
        {
            // The milk type enum is turned into readable words by Humanizer and lowercased
            // invariantly before being inserted after the formatted amount.
            return new TimelineEvent(
                MobileResources.TimelineBottleEvent,
                bottleEvent.LoggedDate,
                DefaultImageSize,
                string.Format(MobileResources.BottleTimelineEventDrankMilk, bottleEvent.AmountDrunk.ToPreferredFormattedVolume(_preferencesService.UnitOfMeasureVolume), bottleEvent.MilkType.Humanize().ToLowerInvariant()),
                bottleEvent.Notes,
                bottleEvent.Images?.Count > 0,
                data: bottleEvent);
        }

        public TimelineEvent Create(BreastFeedEvent breastFeedEvent)
        {
            // Default text used when the feed is finished and neither side has a positive
            // duration, for example both zero.
            string durationText = MobileResources.BreastFeedingNoMilkFed;
            bool inProgress = breastFeedEvent.IsInProgress;

            // Durations are stored as seconds. Both side strings are formatted up front even
            // though only one branch uses each.
            string leftBreastDuration = TimeSpan.FromSeconds(breastFeedEvent.LeftBreastDuration).ToReadableDuration();
            string rightBreastDuration = TimeSpan.FromSeconds(breastFeedEvent.RightBreastDuration).ToReadableDuration();

            // In progress takes precedence over any recorded durations, so a partial feed never
            // shows a duration.
            if (inProgress)
            {
                durationText = MobileResources.TimeLineEventInProgress;
            }
            else if (breastFeedEvent.LeftBreastDuration > 0 && breastFeedEvent.RightBreastDuration > 0)
            {
                // Both sides are summed before formatting, so left 300 and right 600 seconds
                // become one 900-second duration in a single sentence.
                var bothDuration = TimeSpan.FromSeconds(breastFeedEvent.LeftBreastDuration + breastFeedEvent.RightBreastDuration).ToReadableDuration();
                durationText = string.Format(MobileResources.BreastFeedTimelineEventBothBreasts, bothDuration);
            }
            else if (breastFeedEvent.LeftBreastDuration > 0)
            {
                durationText = string.Format(MobileResources.BreastFeedTimelineEventLeftBreast, leftBreastDuration);
            }
            else if (breastFeedEvent.RightBreastDuration > 0)
            {
                durationText = string.Format(MobileResources.BreastFeedTimelineEventRightBreast, rightBreastDuration);
            }

            // Unlike most overloads, the in-progress flag is passed positionally ahead of the data
            // argument.
            return new TimelineEvent(
                MobileResources.TimelineBreastFeedEvent,
                breastFeedEvent.LoggedDate,
                DefaultImageSize,
                durationText,
                breastFeedEvent.Notes,
                breastFeedEvent.Images?.Count > 0,
                inProgress,
                breastFeedEvent); ;
        }

        public TimelineEvent Create(SleepEvent sleepEvent)
        {
            // Shown when the sleep is finished with a duration of zero or less.
            string durationText = MobileResources.NoSleep;
            bool inProgress = sleepEvent.IsInProgress;
            
            // Duration is in seconds and is formatted even when the in-progress or no-sleep text
            // ends up being used.
            string duration = TimeSpan.FromSeconds(sleepEvent.Duration).ToReadableDuration();
            
            if (inProgress)
            {
                durationText = MobileResources.TimeLineEventInProgress;
            }
            else if (sleepEvent.Duration > 0)
            {
                durationText = string.Format(MobileResources.SleepTimelineEvent, duration);
            }

            // In-progress state is forwarded so the entry can be shown as still running.
            return new TimelineEvent(
                MobileResources.TimelineSleepEvent,
                sleepEvent.LoggedDate,
                DefaultImageSize,
                durationText,
                sleepEvent.Notes,
                sleepEvent.Images?.Count > 0,
                inProgress,
                sleepEvent);
        }

        public TimelineEvent Create(FeedingEvent feedingEvent)
        {
            // The food value is inserted into the localized sentence as it is stored, without
            // formatting.
            return new TimelineEvent(
                MobileResources.TimelineFeedingEvent,
                feedingEvent.LoggedDate,
                DefaultImageSize,
                string.Format(MobileResources.AteFood, feedingEvent.Food),
                feedingEvent.Notes,
                feedingEvent.Images?.Count > 0,
                data: feedingEvent);
        }

        public TimelineEvent Create(HeightEvent heightEvent)
        {
            // Height is formatted with the same length preference used for head circumference.
            return new TimelineEvent(
                MobileResources.TimelineHeightEvent,
                heightEvent.LoggedDate,
                DefaultImageSize,
                string.Format(MobileResources.HeightTimelineEvent, heightEvent.Height.ToPreferredFormattedLength(_preferencesService.UnitOfMeasureLength)),
                heightEvent.Notes,
                heightEvent.Images?.Count > 0,
                data: heightEvent);
        }

        public TimelineEvent Create(MedicineEvent medicineEvent)
        {
            // The medicine value is placed directly into the localized sentence.
            return new TimelineEvent(
                MobileResources.TimelineMedicineEvent,
                medicineEvent.LoggedDate,
                DefaultImageSize,
                string.Format(MobileResources.MedicineTimelineEvent, medicineEvent.Medicine),
                medicineEvent.Notes,
                medicineEvent.Images?.Count > 0,
                data: medicineEvent);
        }

        public TimelineEvent Create(TemperatureEvent temperatureEvent)
        {
            // The stored temperature is converted to the preferred temperature unit before
            // formatting.
            return new TimelineEvent(
                MobileResources.TimelineTemperatureEvent,
                temperatureEvent.LoggedDate,
                DefaultImageSize,
                string.Format(MobileResources.TemperatureTimelineEvent, temperatureEvent.Temperature.ToPreferredFormattedTemperature(_preferencesService.UnitOfMeasureTemperature)),
                temperatureEvent.Notes,
                temperatureEvent.Images?.Count > 0,
                data: temperatureEvent);
        }

        public TimelineEvent Create(HeadCircumferenceEvent headCircumferenceEvent)
        {
            // Uses the length preference, so it shares units with height entries.
            return new TimelineEvent(
                MobileResources.TimelineHeadCircumferenceEvent,
                headCircumferenceEvent.LoggedDate,
                DefaultImageSize,
                string.Format(MobileResources.HeadCircumferenceTimelineEvent, headCircumferenceEvent.HeadCircumference.ToPreferredFormattedLength(_preferencesService.UnitOfMeasureLength)),
                headCircumferenceEvent.Notes,
                headCircumferenceEvent.Images?.Count > 0,
                data: headCircumferenceEvent);
        }

        public TimelineEvent Create(BathEvent bathEvent)
        {
            // The washed-hair flag only chooses between two fixed sentences; no values are
            // inserted.
            return new TimelineEvent(
                MobileResources.TimelineBathEvent,
                bathEvent.LoggedDate,
                DefaultImageSize,
                bathEvent.WashedHair ? MobileResources.BathAndHairWashTimelineEvent : MobileResources.BathTimelineEvent ,
                bathEvent.Notes,
                bathEvent.Images?.Count > 0,
                data: bathEvent);
        }

        public TimelineEvent Create(WeightEvent weightEvent)
        {
            // The weight is formatted in the preferred weight unit at the moment the entry is
            // built.
            return new TimelineEvent(
                MobileResources.TimelineWeightEvent,
                weightEvent.LoggedDate,
                DefaultImageSize,
                string.Format(MobileResources.WeightTimelineEvent, weightEvent.Weight.ToPreferredFormattedWeight(_preferencesService.UnitOfMeasureWeight)),
                weightEvent.Notes,
                weightEvent.Images?.Count > 0,
                data: weightEvent);
        }

        public TimelineEvent Create(PumpEvent pumpEvent)
        {
            // Default used when neither side has a positive amount, including zero or negative
            // values on both sides.
            string details = MobileResources.PumpTimelineEventNoMilk;

            // When both sides have milk, their amounts are added first and formatted once, so 40
            // and 60 become a single total of 100 in the preferred volume unit.
            if (pumpEvent.LeftBreastAmount > 0 && pumpEvent.RightBreastAmount > 0)
            {
                details = string.Format(MobileResources.PumpTimelineEventBothDetails, (pumpEvent.LeftBreastAmount + pumpEvent.RightBreastAmount).ToPreferredFormattedVolume(_preferencesService.UnitOfMeasureVolume));
            }
            else if (pumpEvent.LeftBreastAmount > 0)
            {
                details = string.Format(MobileResources.PumpTimelineEventLeftDetails, pumpEvent.LeftBreastAmount.ToPreferredFormattedVolume(_preferencesService.UnitOfMeasureVolume));
            }
            else if (pumpEvent.RightBreastAmount > 0)
            {
                details = string.Format(MobileResources.PumpTimelineEventRightDetails, pumpEvent.RightBreastAmount.ToPreferredFormattedVolume(_preferencesService.UnitOfMeasureVolume));
            }
            
            // Pump entries never pass an in-progress flag, only the data argument by name.
            return new TimelineEvent(
                MobileResources.TimelinePumpEvent,
                pumpEvent.LoggedDate,
                DefaultImageSize,
                details,
                pumpEvent.Notes,
                pumpEvent.Images?.Count > 0,
                data: pumpEvent);;
        }

        #endregion
    }
}
