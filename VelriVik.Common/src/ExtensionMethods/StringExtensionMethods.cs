namespace VelriVik.Common.ExtensionMethods
{
    public static class StringExtensionMethods
    {
        /// <summary>
        /// Lowers the first character only, as LiteDB's camel-case field names do: "AccountId" gives
        /// "accountId".
        /// </summary>
        public static string ToCamelCase(this string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }

            return char.ToLowerInvariant(value[0]) + value.Substring(1);
        }
    }
}
