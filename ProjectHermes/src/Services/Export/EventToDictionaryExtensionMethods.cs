/*
 * Flattens each logged child or general event into a dictionary of localised column header to text
 * value, one dictionary per export row. Every overload first checks that the event is Active, and
 * breast feeds and sleeps must also be finished. It then adds the logged date, the event's own
 * fields and finally the shared audit fields through AddBaseRepresentationFields. All dates pass
 * through FormatDate. Overloads for measured values take the caller's preferred unit. That unit is
 * named in the column header and used to convert and round the value.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Humanizer;
using ProjectHermes.Common.ExtensionMethods;
using ProjectHermes.Common.Representations;
using ProjectHermes.Common.Representations.DailyChildEvent.SubEvents;
using ProjectHermes.Common.Representations.DailyGeneralEvent.SubEvents;
using ProjectHermes.Common.Representations.Enums;
using ProjectHermes.Infrastructure.ExtensionMethods;
using ProjectHermes.Resources;
using static VelriVik.Common.ExtensionMethods.EnumExtensions;

namespace ProjectHermes.Services.Export
{
    /// <summary>
    /// Turns each logged event into one export row keyed by localised column names; disabled events
    /// give an empty dictionary, so callers should skip empty rows.
    /// </summary>
    public static class EventToDictionaryExtensionMethods
    {
        /// <summary>
        /// Bath rows hold the washed-hair flag and the notes between the date and audit columns.
        /// </summary>
        public static IDictionary<string, string> MapToDictionary(this BathEvent subEvent)
        {
            // Keys come from resource strings, so two resources with the same text would make Add
            // throw for a duplicate key.
            IDictionary<string, string> dictionaryData = new Dictionary<string, string>();

            // Any state other than Active skips every Add, so the caller gets an empty dictionary
            // back rather than null.
            if (subEvent.State == RepresentationState.Active)
            {
                // The logged date column is always added first, followed by the event's own
                // fields.
                dictionaryData.Add(MobileResources.ExportLoggedDateColumn, FormatDate(subEvent.LoggedDate));
                // The flag is written as the localised Yes or No text, so the cell changes with
                // the app language just as the headers do.
                dictionaryData.Add(MobileResources.ExportWashHairColumn, subEvent.WashedHair ? MobileResources.Yes : MobileResources.No);
                // Notes are copied as entered. A null note gives a null value, which Dictionary
                // accepts because only keys must be non-null.
                dictionaryData.Add(MobileResources.ExportNotesColumn, subEvent.Notes);

                // The shared audit columns are appended last, so they come after the
                // event-specific ones in each row.
                dictionaryData = AddBaseRepresentationFields(subEvent, dictionaryData);
            }

            return dictionaryData;
        }

        /// <summary>
        /// The unit argument sets both the text of the amount header and the unit the stored amount
        /// is converted into, so two exports with different units give different column names.
        /// </summary>
        public static IDictionary<string, string> MapToDictionary(this BottleEvent subEvent, UnitOfMeasureVolume preferredVolumeMeasurement)
        {
            IDictionary<string, string> dictionaryData = new Dictionary<string, string>();

            if (subEvent.State == RepresentationState.Active)
            {
                dictionaryData.Add(MobileResources.ExportLoggedDateColumn, FormatDate(subEvent.LoggedDate));
                // The header includes the unit name and the value is rounded to 2 places in that
                // unit, formatted with the current culture, so decimal separators follow the
                // device locale.
                dictionaryData.Add(string.Format(MobileResources.ExportAmountDrunkColumn, preferredVolumeMeasurement.GetDescription()), subEvent.AmountDrunk.ToPreferredVolume(preferredVolumeMeasurement, 2).ToString(CultureInfo.CurrentCulture));
                // Humanize turns the enum member name into spaced sentence-case words, or uses its
                // description attribute if the member has one.
                dictionaryData.Add(MobileResources.ExportMilkTypeColumn, subEvent.MilkType.Humanize());
                dictionaryData.Add(MobileResources.ExportNotesColumn, subEvent.Notes);

                dictionaryData = AddBaseRepresentationFields(subEvent, dictionaryData);
            }

            return dictionaryData;
        }

        /// <summary>
        /// Breast feed rows give each side its own duration column and have no total column.
        /// </summary>
        public static IDictionary<string, string> MapToDictionary(this BreastFeedEvent subEvent)
        {
            IDictionary<string, string> dictionaryData = new Dictionary<string, string>();

            // Feeds still in progress are left out because their durations are not final yet.
            if (subEvent.State == RepresentationState.Active &&
                !subEvent.IsInProgress)
            {
                dictionaryData.Add(MobileResources.ExportLoggedDateColumn, FormatDate(subEvent.LoggedDate));
                // Durations use the default TimeSpan format, for example 00:12:30 for twelve and a
                // half minutes.
                dictionaryData.Add(MobileResources.ExportLeftBreastDurationColumn, subEvent.LeftBreastDuration.ToString());
                // Each side is formatted on its own, so a feed of five minutes left and seven
                // right shows 00:05:00 and 00:07:00. Default TimeSpan text also keeps any
                // fractional seconds, for example 00:05:00.5000000.
                dictionaryData.Add(MobileResources.ExportRightBreastDurationColumn, subEvent.RightBreastDuration.ToString());
                dictionaryData.Add(MobileResources.ExportNotesColumn, subEvent.Notes);

                dictionaryData = AddBaseRepresentationFields(subEvent, dictionaryData);
            }

            return dictionaryData;
        }

        /// <summary>
        /// Diaper rows hold only the diaper state and notes besides the date and audit columns.
        /// </summary>
        public static IDictionary<string, string> MapToDictionary(this DiaperEvent subEvent)
        {
            IDictionary<string, string> dictionaryData = new Dictionary<string, string>();

            if (subEvent.State == RepresentationState.Active)
            {
                dictionaryData.Add(MobileResources.ExportLoggedDateColumn, FormatDate(subEvent.LoggedDate));
                // The diaper state goes through ToReadableString rather than Humanize, so its
                // wording follows different rules from the milk type column.
                dictionaryData.Add(MobileResources.ExportDiaperStateColumn, subEvent.DiaperState.ToReadableString());
                dictionaryData.Add(MobileResources.ExportNotesColumn, subEvent.Notes);

                dictionaryData = AddBaseRepresentationFields(subEvent, dictionaryData);
            }

            return dictionaryData;
        }

        /// <summary>
        /// Feeding rows copy the food text as entered, with no conversion or localisation of the
        /// value.
        /// </summary>
        public static IDictionary<string, string> MapToDictionary(this FeedingEvent subEvent)
        {
            IDictionary<string, string> dictionaryData = new Dictionary<string, string>();

            if (subEvent.State == RepresentationState.Active)
            {
                dictionaryData.Add(MobileResources.ExportLoggedDateColumn, FormatDate(subEvent.LoggedDate));
                dictionaryData.Add(MobileResources.ExportFoodColumn, subEvent.Food);
                dictionaryData.Add(MobileResources.ExportNotesColumn, subEvent.Notes);

                dictionaryData = AddBaseRepresentationFields(subEvent, dictionaryData);
            }

            return dictionaryData;
        }

        /// <summary>
        /// Head circumference rows take the caller's length unit, which is named in the header and
        /// used for the converted value.
        /// </summary>
        public static IDictionary<string, string> MapToDictionary(this HeadCircumferenceEvent subEvent, UnitOfMeasureLength preferredLengthMeasurement)
        {
            IDictionary<string, string> dictionaryData = new Dictionary<string, string>();

            if (subEvent.State == RepresentationState.Active)
            {
                dictionaryData.Add(MobileResources.ExportLoggedDateColumn, FormatDate(subEvent.LoggedDate));
                // The value is rounded in ToPreferredLength before ToString, so a converted 45.678
                // is written as 45.68, or as 45,68 on a device whose culture uses a decimal comma.
                dictionaryData.Add(string.Format(MobileResources.ExportHeadCircumference, preferredLengthMeasurement.GetDescription()), subEvent.HeadCircumference.ToPreferredLength(preferredLengthMeasurement, 2).ToString(CultureInfo.CurrentCulture));
                dictionaryData.Add(MobileResources.ExportNotesColumn, subEvent.Notes);

                dictionaryData = AddBaseRepresentationFields(subEvent, dictionaryData);
            }

            return dictionaryData;
        }

        /// <summary>
        /// Height rows follow the same pattern as head circumference, with the same length unit in
        /// the header and in the conversion.
        /// </summary>
        public static IDictionary<string, string> MapToDictionary(this HeightEvent subEvent, UnitOfMeasureLength preferredLengthMeasurement)
        {
            IDictionary<string, string> dictionaryData = new Dictionary<string, string>();

            if (subEvent.State == RepresentationState.Active)
            {
                dictionaryData.Add(MobileResources.ExportLoggedDateColumn, FormatDate(subEvent.LoggedDate));
                // Because the unit is part of the key, a caller that merges rows exported with
                // different length units gets two separate height columns, not one.
                dictionaryData.Add(string.Format(MobileResources.ExportHeightColumn, preferredLengthMeasurement.GetDescription()), subEvent.Height.ToPreferredLength(preferredLengthMeasurement, 2).ToString(CultureInfo.CurrentCulture));
                dictionaryData.Add(MobileResources.ExportNotesColumn, subEvent.Notes);

                dictionaryData = AddBaseRepresentationFields(subEvent, dictionaryData);
            }

            return dictionaryData;
        }

        /// <summary>
        /// Medicine rows copy the medicine text as entered, next to the notes and audit columns.
        /// </summary>
        public static IDictionary<string, string> MapToDictionary(this MedicineEvent subEvent)
        {
            IDictionary<string, string> dictionaryData = new Dictionary<string, string>();

            if (subEvent.State == RepresentationState.Active)
            {
                dictionaryData.Add(MobileResources.ExportLoggedDateColumn, FormatDate(subEvent.LoggedDate));
                dictionaryData.Add(MobileResources.ExportMedicineColumn, subEvent.Medicine);
                dictionaryData.Add(MobileResources.ExportNotesColumn, subEvent.Notes);

                dictionaryData = AddBaseRepresentationFields(subEvent, dictionaryData);
            }

            return dictionaryData;
        }

        /// <summary>
        /// Pump rows split the amount into left and right columns. Both columns use the one volume
        /// unit passed in.
        /// </summary>
        public static IDictionary<string, string> MapToDictionary(this PumpEvent subEvent, UnitOfMeasureVolume preferredVolumeMeasurement)
        {
            IDictionary<string, string> dictionaryData = new Dictionary<string, string>();

            if (subEvent.State == RepresentationState.Active)
            {
                dictionaryData.Add(MobileResources.ExportLoggedDateColumn, FormatDate(subEvent.LoggedDate));
                // Each side is converted and rounded on its own, so the two cells need not add up
                // to the total of the unrounded sum once rounding to two places has been applied.
                dictionaryData.Add(string.Format(MobileResources.ExportPumpLeftBreastColumn, preferredVolumeMeasurement.GetDescription()), subEvent.LeftBreastAmount.ToPreferredVolume(preferredVolumeMeasurement, 2).ToString(CultureInfo.CurrentCulture));
                dictionaryData.Add(string.Format(MobileResources.ExportPumpRightBreastColumn, preferredVolumeMeasurement.GetDescription()), subEvent.RightBreastAmount.ToPreferredVolume(preferredVolumeMeasurement, 2).ToString(CultureInfo.CurrentCulture));
                dictionaryData.Add(MobileResources.ExportNotesColumn, subEvent.Notes);

                dictionaryData = AddBaseRepresentationFields(subEvent, dictionaryData);
            }

            return dictionaryData;
        }

        /// <summary>
        /// Sleep rows hold one duration column and are only written once the sleep has ended.
        /// </summary>
        public static IDictionary<string, string> MapToDictionary(this SleepEvent subEvent)
        {
            IDictionary<string, string> dictionaryData = new Dictionary<string, string>();

            // Sleeps still in progress are left out because their duration is not final yet.
            if (subEvent.State == RepresentationState.Active &&
                !subEvent.IsInProgress)
            {
                dictionaryData.Add(MobileResources.ExportLoggedDateColumn, FormatDate(subEvent.LoggedDate));
                // Like the breast durations, this uses the default TimeSpan text. A sleep of a day
                // or longer gains a day part, for example 1.02:00:00 for twenty-six hours.
                dictionaryData.Add(MobileResources.ExportSleepColumn, subEvent.Duration.ToString());
                dictionaryData.Add(MobileResources.ExportNotesColumn, subEvent.Notes);

                dictionaryData = AddBaseRepresentationFields(subEvent, dictionaryData);
            }

            return dictionaryData;
        }

        /// <summary>
        /// Temperature rows take the caller's temperature unit, which is named in the header and
        /// used to convert the stored value.
        /// </summary>
        public static IDictionary<string, string> MapToDictionary(this TemperatureEvent subEvent, UnitOfMeasureTemperature preferredTemperatureMeasurement)
        {
            IDictionary<string, string> dictionaryData = new Dictionary<string, string>();

            if (subEvent.State == RepresentationState.Active)
            {
                dictionaryData.Add(MobileResources.ExportLoggedDateColumn, FormatDate(subEvent.LoggedDate));
                // The header is formatted with the unit description before the value is converted,
                // so a resource string without a placeholder would drop the unit name but still
                // give a converted value.
                dictionaryData.Add(string.Format(MobileResources.ExportTemperatureColumn, preferredTemperatureMeasurement.GetDescription()), subEvent.Temperature.ToPreferredTemperature(preferredTemperatureMeasurement, 2).ToString(CultureInfo.CurrentCulture));
                dictionaryData.Add(MobileResources.ExportNotesColumn, subEvent.Notes);

                dictionaryData = AddBaseRepresentationFields(subEvent, dictionaryData);
            }

            return dictionaryData;
        }

        /// <summary>
        /// Weight rows take the caller's weight unit and round the converted value to two places,
        /// like the other measured events.
        /// </summary>
        public static IDictionary<string, string> MapToDictionary(this WeightEvent subEvent, UnitOfMeasureWeight preferredWeightMeasurement)
        {
            IDictionary<string, string> dictionaryData = new Dictionary<string, string>();

            if (subEvent.State == RepresentationState.Active)
            {
                dictionaryData.Add(MobileResources.ExportLoggedDateColumn, FormatDate(subEvent.LoggedDate));
                dictionaryData.Add(string.Format(MobileResources.ExportWeightColumn, preferredWeightMeasurement.GetDescription()), subEvent.Weight.ToPreferredWeight(preferredWeightMeasurement, 2).ToString(CultureInfo.CurrentCulture));
                dictionaryData.Add(MobileResources.ExportNotesColumn, subEvent.Notes);

                dictionaryData = AddBaseRepresentationFields(subEvent, dictionaryData);
            }

            return dictionaryData;
        }

        /// <summary>
        /// Adds the id, creator, creation and update columns; these keys must not clash with any
        /// event column, or Add will throw.
        /// </summary>
        private static IDictionary<string, string> AddBaseRepresentationFields(BaseRepresentation baseRepresentation, IDictionary<string, string> dictionaryData)
        {
            // The id and both user fields are written as stored on the representation. No lookup
            // or formatting is applied to them.
            dictionaryData.Add(MobileResources.ExportIdColumn, baseRepresentation.Id);
            dictionaryData.Add(MobileResources.ExportCreatedByColumn, baseRepresentation.CreatedBy);
            // The creation and update dates use the same local-time format as the logged date, so
            // all three date columns in a row share one zone and layout.
            dictionaryData.Add(MobileResources.ExportCreationDateColumn, FormatDate(baseRepresentation.CreationDate));
            dictionaryData.Add(MobileResources.ExportLastUpdatedByColumn, baseRepresentation.UpdatedBy);
            dictionaryData.Add(MobileResources.ExportLastUpdatedDateColumn, FormatDate(baseRepresentation.UpdatedDate));

            // The same dictionary instance that was passed in is returned. Callers reassign it
            // only for readability, since the additions are already in place.
            return dictionaryData;
        }

        /// <summary>
        /// Converts to device local time before formatting, for example 03 Feb 2024 14:05:09.
        /// Colons are escaped so they stay literal instead of becoming the culture's time
        /// separator, but the month name still follows the current culture.
        /// </summary>
        private static string FormatDate(DateTimeOffset dateTimeOffset)
        {
            // The printed text carries no offset, so the original zone is lost. An instant of
            // 13:05:09 UTC exported on a device one hour ahead of UTC reads 14:05:09, and the same
            // event exported on another device may show a different hour.
            return dateTimeOffset.LocalDateTime.ToString("dd MMM yyyy HH\\:mm\\:ss");
        }
    }
}
