/*
 * Pairs an arbitrary sub-event with its runtime type. The parameterless constructor leaves Type as
 * object and SubEvent as a new empty object.
 */
using System;

namespace ProjectHermes.Features.Home.Summary.Models
{
    public class InProgressEventSummary
    {
        public InProgressEventSummary()
        {
        }

        public InProgressEventSummary(object subEvent)
        {
            // A null subEvent throws NullReferenceException here.
            Type = subEvent.GetType();
            SubEvent = subEvent;
        }

        public Type Type { get; } = typeof(object);
        public object SubEvent { get; } = new object();
    }
}
