/*
 * Maps an event type to the container type that holds it. The eleven child sub-event types map to
 * DailyChildEvent, and PumpEvent maps to DailyGeneralEvent. The generic overload only forwards
 * typeof(T) to the Type overload, which walks a chain of exact type-equality checks. Any other
 * type throws, including a subclass of a listed type.
 */
using System;

namespace ProjectHermes.Common.Helpers
{
    public static class ParentTypeHelper
    {
        /// <summary>
        /// Lets callers write DetermineParentType&lt;BathEvent&gt;() instead of passing typeof
        /// themselves; the result and the failure behaviour are those of the Type overload.
        /// </summary>
        public static Type DetermineParentType<T>()
        {
            return ParentTypeHelper.DetermineParentType(typeof(T));
        }

        /// <summary>
        /// Comparison uses == on Type, so only the exact runtime type matches. A null argument
        /// matches no branch and reaches the throw, with an empty type name in the message.
        /// </summary>
        public static Type DetermineParentType(Type type)
        {
            // This check and the next ten, through TemperatureEvent, all resolve to
            // DailyChildEvent; only the order of the checks differs.
            if (type == typeof(ProjectHermes.Common.Representations.DailyChildEvent.SubEvents.DiaperEvent))
            {
                return typeof(ProjectHermes.Common.Representations.DailyChildEvent.DailyChildEvent);
            }

            if (type == typeof(ProjectHermes.Common.Representations.DailyChildEvent.SubEvents.BottleEvent))
            {
                return typeof(ProjectHermes.Common.Representations.DailyChildEvent.DailyChildEvent);
            }

            if (type == typeof(ProjectHermes.Common.Representations.DailyChildEvent.SubEvents.FeedingEvent))
            {
                return typeof(ProjectHermes.Common.Representations.DailyChildEvent.DailyChildEvent);
            }

            if (type == typeof(ProjectHermes.Common.Representations.DailyChildEvent.SubEvents.BreastFeedEvent))
            {
                return typeof(ProjectHermes.Common.Representations.DailyChildEvent.DailyChildEvent);
            }

            if (type == typeof(ProjectHermes.Common.Representations.DailyChildEvent.SubEvents.SleepEvent))
            {
                return typeof(ProjectHermes.Common.Representations.DailyChildEvent.DailyChildEvent);
            }

            if (type == typeof(ProjectHermes.Common.Representations.DailyChildEvent.SubEvents.HeightEvent))
            {
                return typeof(ProjectHermes.Common.Representations.DailyChildEvent.DailyChildEvent);
            }

            if (type == typeof(ProjectHermes.Common.Representations.DailyChildEvent.SubEvents.HeadCircumferenceEvent))
            {
                return typeof(ProjectHermes.Common.Representations.DailyChildEvent.DailyChildEvent);
            }

            if (type == typeof(ProjectHermes.Common.Representations.DailyChildEvent.SubEvents.BathEvent))
            {
                return typeof(ProjectHermes.Common.Representations.DailyChildEvent.DailyChildEvent);
            }

            if (type == typeof(ProjectHermes.Common.Representations.DailyChildEvent.SubEvents.MedicineEvent))
            {
                return typeof(ProjectHermes.Common.Representations.DailyChildEvent.DailyChildEvent);
            }

            if (type == typeof(ProjectHermes.Common.Representations.DailyChildEvent.SubEvents.WeightEvent))
            {
                return typeof(ProjectHermes.Common.Representations.DailyChildEvent.DailyChildEvent);
            }

            if (type == typeof(ProjectHermes.Common.Representations.DailyChildEvent.SubEvents.TemperatureEvent))
            {
                return typeof(ProjectHermes.Common.Representations.DailyChildEvent.DailyChildEvent);
            }

            // The only sub-event that resolves to DailyGeneralEvent rather than DailyChildEvent.
            if (type == typeof(ProjectHermes.Common.Representations.DailyGeneralEvent.SubEvents.PumpEvent))
            {
                return typeof(ProjectHermes.Common.Representations.DailyGeneralEvent.DailyGeneralEvent);
            }

            // Unmapped types fail with a plain Exception that names the type, so a new sub-event
            // type needs its own branch here before callers can resolve its parent.
            throw new Exception($"Unable to determine Parent Type for Event - {type}");
        }
    }
}
