/*
 * Immutable chart point that pairs a date with a numeric amount, such as a daily count or total.
 */
using System;

namespace ProjectHermes.Features.Stats.SubEvents.Common.Models
{
    public class ChartEvent
    {
        public ChartEvent(DateTime date, double amount)
        {
            Date = date;
            Amount = amount;
        }

        public DateTime Date { get; }
        public double Amount { get; }
    }
}
