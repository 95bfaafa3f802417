/*
 * Picks the gradient resource for an event, or an event's Type, from the application resources. It
 * checks the same set of event types as the colour converter and adds one extra case for the
 * reminders list view model. Anything it does not recognise falls back to the diaper gradient, so
 * the result is never empty as long as that resource exists.
 */
using System;
using Xamarin.Forms;
using ProjectHermes.Common.Representations.DailyChildEvent.SubEvents;
using ProjectHermes.Common.Representations.DailyGeneralEvent.SubEvents;
using ProjectHermes.Features.Settings.Reminders;

namespace ProjectHermes.Features.Common.Converters
{
    public class EventTypeToGradientConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Handles a bound event instance and a bare Type alike. A null value leads to the
            // default gradient.
            var itemType = (value as Type) ?? value?.GetType();

            // The comparisons below match exact types only, so derived classes fall through to the
            // default.
            if(itemType != null)
            {
                if (itemType == typeof(DiaperEvent))
                    return Application.Current.Resources["DiaperGradient"];

                if (itemType == typeof(BottleEvent))
                    return Application.Current.Resources["BottleGradient"];

                if (itemType == typeof(FeedingEvent))
                    return Application.Current.Resources["FeedingGradient"];

                if (itemType == typeof(BreastFeedEvent))
                    return Application.Current.Resources["BreastFeedGradient"];

                if (itemType == typeof(SleepEvent))
                    return Application.Current.Resources["SleepGradient"];

                if (itemType == typeof(HeightEvent))
                    return Application.Current.Resources["HeightGradient"];

                if (itemType == typeof(HeadCircumferenceEvent))
                    return Application.Current.Resources["HeadCircumferenceGradient"];

                if (itemType == typeof(BathEvent))
                    return Application.Current.Resources["BathGradient"];

                if (itemType == typeof(MedicineEvent))
                    return Application.Current.Resources["MedicineGradient"];

                if (itemType == typeof(TemperatureEvent))
                    return Application.Current.Resources["TemperatureGradient"];

                if (itemType == typeof(WeightEvent))
                    return Application.Current.Resources["WeightGradient"];

                if (itemType == typeof(PumpEvent))
                    return Application.Current.Resources["PumpGradient"];

                // This is the only entry that is not an event type: a reminders list view model,
                // passed as an instance or as its Type, gets the notification gradient.
                if (itemType == typeof(ListRemindersViewModel))
                    return Application.Current.Resources["NotificationGradient"];
            }
            
            // Any other input gets the diaper gradient, not an empty value, so a layout bound to
            // this always receives a gradient.
            return Application.Current.Resources["DiaperGradient"];
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Gradients cannot be turned back into event types.
            throw new NotSupportedException();
        }
    }
}
