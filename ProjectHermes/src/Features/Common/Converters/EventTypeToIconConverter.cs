/*
 * Returns a fixed one-character string for each event type, so that a label bound to an event, or
 * to its Type, shows that type's icon character. Types it does not recognise, including null and
 * subclasses of the listed events, get an empty string, so the label shows nothing.
 */
using System;
using ProjectHermes.Common.Representations.DailyChildEvent.SubEvents;
using ProjectHermes.Common.Representations.DailyGeneralEvent.SubEvents;
using Xamarin.Forms;

namespace ProjectHermes.Features.Common.Converters
{
    public class EventTypeToIconConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Accepts an event instance or a Type. A null value skips every check below.
            var itemType = (value as Type) ?? value?.GetType();

            // Each check is an exact Type comparison, and each returns its own escaped character.
            if (itemType != null)
            {
                if (itemType == typeof(DiaperEvent))
                    return "\uE905";

                if (itemType == typeof(BottleEvent))
                    return "\uE900";

                if (itemType == typeof(FeedingEvent))
                    return "\uE909";

                if (itemType == typeof(BreastFeedEvent))
                    return "\uE921";

                if (itemType == typeof(SleepEvent))
                    return "\uE90C";

                if (itemType == typeof(HeightEvent))
                    return "\uE90A";

                if (itemType == typeof(HeadCircumferenceEvent))
                    return "\uE91D";

                if (itemType == typeof(BathEvent))
                    return "\uE90D";

                if (itemType == typeof(MedicineEvent))
                    return "\uE90B";

                if (itemType == typeof(TemperatureEvent))
                    return "\uE904";

                if (itemType == typeof(WeightEvent))
                    return "\uE902";

                if (itemType == typeof(PumpEvent))
                {
                    return "\uE908";
                }
            }

            // An empty string leaves the label blank instead of showing the wrong icon.
            return string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The binding only goes one way.
            throw new NotSupportedException();
        }
    }
}
