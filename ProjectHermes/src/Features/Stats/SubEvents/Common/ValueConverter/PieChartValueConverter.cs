/*
 * Xamarin.Forms binding converter that lets a chart bound to a collection also accept a single
 * slice.
 */
using ProjectHermes.Features.Stats.SubEvents.Common.Models;
using System;
using System.Collections.Generic;
using System.Globalization;
using Xamarin.Forms;

namespace ProjectHermes.Features.Stats.SubEvents.Common.ValueConverter
{
    public class PieChartValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var pieChartEvents = new List<PieChartEvent>();

            // A lone PieChartEvent is wrapped in a one-item list; null becomes an empty list and
            // any other value passes through unchanged.
            if (value is PieChartEvent pieChartEvent)
            {
                pieChartEvents.Add(pieChartEvent);
                return pieChartEvents;
            }

            return value ?? pieChartEvents;
        }

        /// <summary>
        /// Returns the value untouched, so no reverse conversion takes place.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}
