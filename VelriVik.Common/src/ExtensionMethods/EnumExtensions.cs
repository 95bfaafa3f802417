/*
 * Reads attributes off enum members by reflection. Each value's name is looked up as a field of
 * its enum type, and the Description, StringValue or LanguageCode attribute on that field supplies
 * the text. GetDescriptions passes each GetValues result through GetDescription, in Enum.GetValues
 * order.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using VelriVik.Common.Attributes;

namespace VelriVik.Common.ExtensionMethods
{
    public static class EnumExtensions
    {
        /// <summary>
        /// The member's Description, else its StringValue, else its name.
        /// </summary>
        public static string GetDescription(this Enum value)
        {
            // For a value with no member of its own, such as an undefined number, ToString gives
            // digits and GetField returns null, so the result falls back to that ToString text.
            var field = value.GetType().GetField(value.ToString());

            return field?.GetCustomAttribute<DescriptionAttribute>()?.Description
                ?? field?.GetCustomAttribute<StringValueAttribute>()?.Value
                ?? value.ToString();
        }

        public static IEnumerable<string> GetDescriptions<T>() where T : Enum
        {
            return GetValues<T>().Select(x => x.GetDescription());
        }

        public static IEnumerable<T> GetValues<T>() where T : Enum
        {
            return Enum.GetValues(typeof(T)).Cast<T>();
        }

        /// <summary>
        /// The member's LanguageCode, or null when it has none.
        /// </summary>
        public static string GetLanguageCode(this Enum value)
        {
            return value.GetType().GetField(value.ToString())?.GetCustomAttribute<LanguageCodeAttribute>()?.Code;
        }
    }
}
