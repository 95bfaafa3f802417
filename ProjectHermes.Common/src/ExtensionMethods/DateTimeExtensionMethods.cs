/*
 * Formats a DateTime as an eight-digit year-month-day string; for example, 5 March 2021 becomes
 * 20210305.
 */
using System;

namespace ProjectHermes.Common.ExtensionMethods
{
    public static class DateTimeExtensionMethods
    {
        public static string ToRowKeyFormat(this DateTime dateTime)
        {
            return dateTime.ToString("yyyyMMdd");
        }
    }
}
