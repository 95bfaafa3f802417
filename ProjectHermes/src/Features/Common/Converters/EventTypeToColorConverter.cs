/*
 * Maps an event, or an event's Type, to the colour resource for that kind of event, and falls back
 * to the general text colour for anything it does not recognise. Both the instance and the Type
 * form go through the same chain of checks. Each branch looks up a named entry in the
 * application-wide resources, so every key used here has to be defined there.
 */
using System;
using Xamarin.Forms;
using ProjectHermes.Common.Representations.DailyChildEvent.SubEvents;
using ProjectHermes.Common.Representations.DailyGeneralEvent.SubEvents;

namespace ProjectHermes.Features.Common.Converters
{
    public class EventTypeToColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A binding may pass either an event object or a Type, and this yields a Type in both
            // cases. A null value leaves itemType null and goes straight to the fallback.
            var itemType = (value as Type) ?? value?.GetType();

            if (itemType != null)
            {
                // The == check on Type matches only the exact class, so a class derived from one
                // of these events is not matched and gets the fallback colour.
                if (itemType == typeof(DiaperEvent))
                    return Application.Current.Resources["DiaperColor"];

                if (itemType == typeof(BottleEvent))
                    return Application.Current.Resources["BottleColor"];

                if (itemType == typeof(FeedingEvent))
                    return Application.Current.Resources["FeedingColor"];

                if (itemType == typeof(BreastFeedEvent))
                    return Application.Current.Resources["BreastFeedColor"];

                if (itemType == typeof(SleepEvent))
                    return Application.Current.Resources["SleepColor"];

                if (itemType == typeof(HeightEvent))
                    return Application.Current.Resources["HeightColor"];

                if (itemType == typeof(HeadCircumferenceEvent))
                    return Application.Current.Resources["HeadCircumferenceColor"];

                if (itemType == typeof(BathEvent))
                    return Application.Current.Resources["BathColor"];

                if (itemType == typeof(MedicineEvent))
                    return Application.Current.Resources["MedicineColor"];

                if (itemType == typeof(TemperatureEvent))
                    return Application.Current.Resources["TemperatureColor"];

                if (itemType == typeof(WeightEvent))
                    return Application.Current.Resources["WeightColor"];

                if (itemType == typeof(PumpEvent))
                    return Application.Current.Resources["PumpColor"];
            }

            // Covers null, unknown types and any subclass of the listed events.
            return Application.Current.Resources["TextColor"];
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The binding can only go one way, from event to colour.
            throw new NotSupportedException();
        }
    }
}
