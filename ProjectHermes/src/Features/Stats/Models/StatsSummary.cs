/*
 * Holds one stats summary entry with an event type, its value text and unit, and two sort keys
 * derived from them.
 */
using System;
using ProjectHermes.Common.Representations.DailyChildEvent.SubEvents;

namespace ProjectHermes.Features.Stats.Models
{
    public class StatsSummary
    {
        public Type EventType { get; }
        public string Value { get; }
        public string ValueMeasurement { get; }
        /// <summary>
        /// Weight, head circumference and height events get group -1 and every other type gets 0.
        /// </summary>
        public int OrderGroup => EventType == typeof(WeightEvent) || EventType == typeof(HeadCircumferenceEvent) || EventType == typeof(HeightEvent) ? -1 : 0;
        /// <summary>
        /// Non-numeric text such as "n/a" yields -1; "12" yields 12.
        /// </summary>
        public int OrderValue => !int.TryParse(Value, out int value) ? -1 : value;

        public StatsSummary(Type eventType, string value, string valueMeasurement)
        {
            EventType = eventType;
            Value = value;
            ValueMeasurement = valueMeasurement;
        }
    }
}
